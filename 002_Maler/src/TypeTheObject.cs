namespace Maler
{
	/// <summary>
	///   Варианты GIS-объекта
	/// </summary>
	public enum TypeTheObject
	{
		/// <summary>
		///   Набор линий
		/// </summary>
		POLYLINE,

		/// <summary>
		///   Замкнутые полигоны
		/// </summary>
		POLYGONE,

		/// <summary>
		///   Объекты привязанные к координатам
		/// </summary>
		POINTERS
	};
}
