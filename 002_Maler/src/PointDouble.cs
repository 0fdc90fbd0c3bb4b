namespace GeoClasses
{
	/// <summary>
	/// Точка: широта и долгота (или экранные Y и X)
	/// </summary>
	public class PointDouble
	{
		public double Latitude;
		public double Longitude;
	}
}
