namespace GeoClasses
{
	/// <summary>
	/// Поддерживаемые проекции
	/// </summary>
	public enum MapProjection
	{
		/// <summary>
		/// Линейная интерполяция между точками, сфера не учитывается
		/// </summary>
		LatLonProjection,

		/// <summary>
		/// Сферическая Меркатора
		/// </summary>
		SphericalProjection,

		/// <summary>
		/// Ellipsoidal Mercator
		/// </summary>
		EllipticProjection
	}
}
