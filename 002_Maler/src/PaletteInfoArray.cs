/*
 * Holds static state shared by every caller in the process: palette entry arrays for polygons,
 * polylines and points, each beside an int field, plus a map projection, a loaded flag, index and
 * speed arrays, and double-valued parameters. None of these fields has an initializer, so arrays
 * start null, numbers zero and flags false until something assigns them.
 */
namespace Maler
{
    public partial class PaletteInfoArray
    {
        public static PaletteInfo[] PolygonePalItems;

        internal static int PolygonPalCount;

        public static PaletteInfo[] PolylinePalItems;

        internal static int PolylinePalCount;

        public static PaletteInfo[] PointPalItems;

        internal static int PointPalCount;

        internal static GeoClasses.MapProjection ProjectionMercator;

        internal static bool IsLoaded;

        internal static int[] ArrayLayersMp;

        internal static int[] PolylineIndices;

        internal static string[] PaletteNames;

        internal static int[] PointIndices;

        internal static double[] ArraySpeedLimit;

        internal static double MainAxis;

        internal static double OriginY;

        internal static double eccentricity;

        internal static double ExtentEast;

        internal static double ExtentSouth;

        internal static double ExtentNorth;

        internal static double ViewScale;

        internal static double Rotation;

        internal static double OffsetX;

        internal static double N2;

        internal static double N4;

        internal static double N6;

        internal static double N8;

        /// <summary>
        /// Being const, its value is compiled into each use rather than read at run time.
        /// </summary>
        internal const int MaxPluginsZoom = 10;

        internal static bool FlagOfTheTextOnTheLine;
    }
}
