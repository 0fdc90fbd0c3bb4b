namespace Maler
{
    public partial class PaletteInfoArray
    {
        /// <summary>
        /// Every member is static, so all renderers in the process share one set of palettes and
        /// view settings. The public palette arrays can be replaced or altered by any caller.
        /// </summary>
        public static PaletteInfo[] PolygonePalItems;

        /// <summary>
        /// Counts are stored apart from their arrays, so nothing here keeps them equal to the array
        /// lengths.
        /// </summary>
        internal static int PolygonPalCount;

        public static PaletteInfo[] PolylinePalItems;

        internal static int PolylinePalCount;

        public static PaletteInfo[] PointPalItems;

        internal static int PointPalCount;

        internal static VectorMapProjection Projection;

        internal static bool IsLoaded;

        internal static int[] PolygonIndices;

        internal static int[] PolylineIndices;

        internal static string[] PaletteNames;

        internal static int[] PointIndices;

        internal static double[] Scales;

        internal static double DegreeFactor;

        internal static double OriginY;

        internal static double ExtentWest;

        internal static double ExtentEast;

        internal static double ExtentSouth;

        internal static double ExtentNorth;

        internal static double ViewScale;

        internal static double Rotation;

        internal static double OffsetX;

        internal static double OffsetY;

        internal static double MinLatitude;

        internal static double MaxLatitude;

        internal static double MinLongitude;
    }
}
