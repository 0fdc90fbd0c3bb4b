namespace Maler
{
	/// <summary>
	/// Режим отображения мира: трехмерный или двухмерный
	/// </summary>
	public enum TypeMode3D
	{
		/// <summary>
		/// Двумерный режим отображения
		/// </summary>
		Disable3D = 0,

		/// <summary>
		/// Трехмерный режим с естественной перспективой
		/// </summary>
		ModeIsometry = 1,

		/// <summary>
		/// Трехмерный режим с обратной перспективой
		/// </summary>
		ModePerspective = 2
	};
}
