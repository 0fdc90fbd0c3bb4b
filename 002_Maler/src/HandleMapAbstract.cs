/*
 * Abstract base for a map handle. It holds the state a map needs as internal fields: geographic
 * bounds, view and tile values, zoom limits, access flags, the routing graph, per-layer tables and
 * name lists. A few read-only public properties expose that state. Every parsing, loading,
 * drawing, projection, routing, map-matching and saving operation is declared abstract, so a
 * concrete subclass supplies all behaviour and fills the fields these properties read.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using App.Loader;

namespace Maler
{
    /// <summary>
    /// Subclasses see all fields directly because they are internal, and so does any other type in
    /// the same assembly; nothing here guards their consistency, so whoever writes them must keep
    /// the bounds, counts and arrays in step.
    /// </summary>
    public abstract class HandleMapAbstract
    {
        /// <summary>
        /// Equals pi/180; multiplying an angle in degrees by it gives radians, so 180 * DegToRad is
        /// pi.
        /// </summary>
        internal const double DegToRad = 0.017453292519943295;
        /// <summary>
        /// Equals pi/4, the angle of 45 degrees in radians.
        /// </summary>
        internal const double QuarterPi = 0.7853981633974483;
        /// <summary>
        /// Equals 180/pi, the inverse of DegToRad, so 1 radian times RadToDeg is about 57.3
        /// degrees.
        /// </summary>
        internal const double RadToDeg = 57.29577951308232;
        /// <summary>
        /// Object-type codes run from TypeUnknown at 0 up to TypeOther at 10 with no gaps between
        /// them.
        /// </summary>
        internal const int TypeUnknown = 0;
        internal const int TypePoint = 1;
        internal const int TypeLine = 2;
        internal const int TypePolygon = 3;
        internal const int TypeText = 4;
        internal const int TypeIcon = 5;
        internal const int TypeArea = 6;
        internal const int TypeRoute = 7;
        internal const int TypeBorder = 8;
        internal const int TypeSymbol = 9;
        internal const int TypeOther = 10;
        /// <summary>
        /// TypeLast is one greater than TypeOther, the highest object-type code.
        /// </summary>
        internal const int TypeLast = 11;
        /// <summary>
        /// MaxLevelCount and DefaultLevelCount hold the same value, 8.
        /// </summary>
        internal const int MaxLevelCount = 8;
        internal const int DefaultLevelCount = 8;
        /// <summary>
        /// Its value, 10, matches the outer length of every per-layer array declared further down,
        /// though those arrays are sized with the literal rather than this constant.
        /// </summary>
        internal const int ArraySizeLimit = 10;
        internal const int MaxRecordCount = 10000000;

        /// <summary>
        /// Has no initializer, so it is 0 until a subclass sets it; MaxMpZoom returns it unchanged.
        /// </summary>
        internal int MaxZoomLevel;
        /// <summary>
        /// The four bounds back the public MinLng, MinLat, MaxLng and MaxLat properties: West and
        /// East are the longitude limits, South and North the latitude limits, and all stay 0 until
        /// set.
        /// </summary>
        internal double EastBound;
        internal double NorthBound;
        internal double WestBound;
        internal double SouthBound;
        internal double CenterLatitude;
        internal double CenterLongitude;
        internal int DrawFlags;
        internal double StepX;
        internal double StepY;
        internal double OffsetX;
        internal double OffsetY;
        internal double ViewWest;
        internal double ViewNorth;
        internal double ViewEast;
        internal double ViewSouth;
        internal double ViewScale;
        internal int TileCount;
        internal int PartCount;
        internal int PartX;
        internal int PartY;
        internal int PartZoom;
        internal int ShiftKey;
        internal int ColorCount;
        internal int BlockCount;
        /// <summary>
        /// False for a new instance; only subclass or assembly code can set it.
        /// </summary>
        internal bool IsLoaded;
        /// <summary>
        /// Read together with AccessGranted by FormatAccses; when this is true, AccessGranted is
        /// ignored.
        /// </summary>
        internal bool AccessRequired;
        internal int ObjectCount;
        internal int StreetCount;
        internal int NodeCount;
        internal int EdgeCount;
        internal long FileLength;
        internal int RoutingBlockIndex;
        internal bool AccessGranted;
        /// <summary>
        /// Null until assigned, so InsideMapGraph returns null for a handle whose graph was never
        /// built.
        /// </summary>
        internal Graf RoutingGraph;
        /// <summary>
        /// The field shares its name with its type, so inside this class a bare MapHeader refers to
        /// the field unless the context needs the type.
        /// </summary>
        internal MapHeader MapHeader;

        /// <summary>
        /// Every member from here to SaveCaches is abstract, so a non-abstract subclass must
        /// override each one, including every overload.
        /// </summary>
        internal abstract bool TryParseRecord(string text, string separator, ref int position, int limit);
        internal abstract bool ApplyFlag(bool flag);
        internal abstract bool IsValidCoordinate(double value);
        internal abstract bool FindPolygonIndex(IndexedVertex[] vertices, int count, int key, out int index);
        internal abstract bool LoadMapData(string fileName, TypeTheObject objectType, int level, string label, string name, int typeCode, int subtypeCode, bool isClosed, GeoBounds bounds, int first, int second, int third, List<MapLabel> labels, List<string>[] primaryNames, List<string>[] secondaryNames, List<int>[] values);
        internal abstract void ConvertToProjection(ref double x, ref double y, int zone, double param1, double param2, double param3, VectorMapProjection projection);
        internal abstract bool ApplyOption(bool flag);
        internal abstract MapRectangle CreateRectangle(double x1, double y1, double x2, double y2, double x3, double y3);
        internal abstract IntersectionKind CreatePointPair(double x1, double y1, double x2, double y2, double x3, double y3);
        internal abstract HitResult BuildTileInfo(double x, double y, int width, int height, int[] indexes, SettingsForMaps settings);
        public abstract bool DrawMap(Bitmap bmp, int DeltaMapX, int DeltaMapY, SettingsForMaps CurrentConfigurationMap);
        internal abstract void ClearCaches();
        /// <summary>
        /// The four PointInMap overloads differ only in how the input and output points are passed:
        /// as PointDouble objects, or as separate latitude and longitude with the result written to
        /// a PointDouble, a ref PointF or two ref doubles.
        /// </summary>
        public abstract bool PointInMap(PointDouble InPoints, PointDouble OutPoints, SettingsForMaps CurrentConfigurationMap);
        public abstract bool PointInMap(double Lat, double Lng, PointDouble OutPoints, SettingsForMaps CurrentConfigurationMap);
        public abstract bool PointInMap(double Lat, double Lng, ref PointF OutPoints, SettingsForMaps CurrentConfigurationMap);
        public abstract bool PointInMap(double Lat, double Lng, ref double X, ref double Y, SettingsForMaps CurrentConfigurationMap);
        /// <summary>
        /// InversePoint overloads take the output first and the input after it, the reverse of
        /// PointInMap, and likewise accept PointDouble objects or separate doubles.
        /// </summary>
        public abstract bool InversePoint(PointDouble OutPoints, PointDouble InPoints, SettingsForMaps CurrentConfigurationMap);
        public abstract bool InversePoint(PointDouble OutPoints, double InX, double InY, SettingsForMaps CurrentConfigurationMap);
        public abstract bool InversePoint(ref double Lat, ref double Lng, double InX, double InY, SettingsForMaps CurrentConfigurationMap);
        internal abstract void NormalizeLatLng(ref double lat, ref double lng);
        public abstract bool FunctionSelectingObjects(int bmpWidth, int bmpHeight, int MouseX, int MouseY, out string ObjectsInfo, SettingsForMaps CurrentConfigurationMap);
        /// <summary>
        /// The second ComputeDistance overload adds two out flags, so an override must assign both
        /// before returning.
        /// </summary>
        internal abstract double ComputeDistance(double x1, double y1, double x2, double y2, double x3, double y3);
        internal abstract double ComputeDistance(double x1, double y1, double x2, double y2, double x3, double y3, out bool beforeStart, out bool afterEnd);
        internal abstract bool TryResolvePath(string directory, string fileName, out string path);
        internal abstract bool VerifyChecksum(byte[] data, bool strict);
        internal abstract void TransformBytes(byte[] data, byte[] key);
        public abstract byte InsideCard(PointDouble InPoints, SettingsForMaps CurrentConfigurationMap);
        public abstract bool SetParameters(SettingsForMaps CurrentConfigurationMap);
        public abstract bool PartitionMap(int PartX, int PartY, int PartZoom, Bitmap PartImage, SettingsForMaps settingsForMaps);
        public abstract double ZoomConverter(double GradNaPix);
        internal abstract bool ReadHeaderStream(Stream stream);
        internal abstract bool ReadIndexStream(Stream stream);
        public abstract bool ChangePriority();
        internal abstract void WriteIntArray(int[] values, byte[] buffer, ref int offset);
        internal abstract void WriteByteList(List<byte> bytes, bool flag);
        internal abstract void ReadStringTable(byte[] data, out string value, ref int offset, int length);
        internal abstract void ReadIntTable(byte[] data, List<int> values, int count, ref int offset, int length);
        internal abstract void ReadStringTable(byte[] data, List<string> values, int count, ref int offset, int length);
        internal abstract void ReadStringTable(byte[] data, string[] values, int start, int count, ref int offset, int length);
        internal abstract void ReadIntTable(byte[] data, int[] values, int start, int count, ref int offset, int length);
        internal abstract bool CheckSignature(byte[] data, bool flag);
        internal abstract bool ReadNameTable(byte[] data, List<string> names, int count, int start, ref int offset, int length, uint[] hashA, uint[] hashB);
        internal abstract bool ReadNameTable(byte[] data, string[] names, int start, int count, int limit, ref int offset, int length, uint[] hashA, uint[] hashB);
        internal abstract int CountNames(List<string> names);
        internal abstract int CountNames(string[] names);
        internal abstract int WriteNameTable(FileStream stream, List<string> names, int count, uint[] hashA, uint[] hashB);
        internal abstract int WriteNameTable(FileStream stream, string[] names, int count, uint[] hashA, uint[] hashB);
        /// <summary>
        /// This overload of saving takes the graph to write, a key-file path and an encryption
        /// switch, and reports success as a bool.
        /// </summary>
        public abstract bool SaveToFile(string lpMapFileName, Graf graph, string PutKeyBin, bool Shifrovka);
        internal abstract void WriteLayerIndex(int[] buffer, ref int offset, int[] values);
        internal abstract void WriteLayerIndex(int[] buffer, ref int offset, string[][] values);
        internal abstract bool BuildIndexTable(string key, int[] first, int[] second);
        internal abstract void WriteIntList(FileStream stream, int[] values, int count);
        internal abstract void WriteIntList(FileStream stream, List<int> values, int count);
        internal abstract void WriteString(FileStream stream, string value);
        internal abstract void ReadStringValue(byte[] data, out string value, ref int offset, int length);
        internal abstract bool ReadNameTableWithChecksum(byte[] data, List<string> names, int count, int start, ref int offset, int length, uint[] hashA, uint[] hashB);
        internal abstract bool ReadNameTableWithChecksum(byte[] data, string[] names, int start, int count, ref int offset, int length, uint[] hashA, uint[] hashB);
        internal abstract bool ValidateProjection(int zone, double param1, double param2, double param3, double param4, double param5, VectorMapProjection projection);
        internal abstract void ConvertProjectedCoords(ref double x, ref double y, int zone, double param1, double param2, double param3, double param4, double param5, VectorMapProjection projection);
        public abstract bool LoadGpxFileDll(string InFile);
        public abstract bool ChangeProjection(VectorMapProjection TypeProjections);
        public abstract bool MapsAddFunc(HandleMap NewH);
        public abstract bool HKEdition(string PathFile);
        public abstract bool HKEdition(string PathFile, bool shifr);
        public abstract Graf RoutingOnTheMapGetGraf(SettingsForMaps CurrentConfigurationMap, bool TimePath);
        public abstract PointDouble[] RoutingOnTheMapDrawPath(Graf graf, double Lng1, double Lat1, double Lng2, double Lat2);
        internal abstract bool InitializeRouting();
        internal abstract double ScaleDistance(double distance);
        public abstract bool MapMatchingAlgorithmNoFilterCrossing(PointDouble[] Track, double deviation, SettingsForMaps CurrentConfigurationMap);
        public abstract bool MapMatchingAlgorithm(PointDouble[] Track, double deviation, SettingsForMaps CurrentConfigurationMap);
        public abstract bool MapMatchingAlgorithm(PointDouble[] Track, double deviation, List<ReportStreets> MassReportStreet, SettingsForMaps CurrentConfigurationMap);
        internal abstract void ProjectPoint(double x1, double y1, double x2, double y2, out double x, out double y);
        internal abstract int CalculateTileIndex(long left, long top, long right, long bottom, double x, double y);
        internal abstract int CalculateTileIndexExtended(long left, long top, long right, long bottom, double x1, double y1, double x2, double y2);
        internal abstract void GetLabelText(int index, ref string text);
        internal abstract bool DrawLayerRange(Graphics graphics, int layer, double scale, SettingsForMaps settings, List<DrawableObject> objects, long minX, long minY, long maxX, long maxY, long tileMinX, long tileMinY, long tileMaxX, long tileMaxY, int level);
        internal abstract bool DrawLayerFull(Graphics graphics, int layer, double scale, SettingsForMaps settings, List<DrawableObject> objects, int width, int height, double zoom, bool firstFlag, bool secondFlag, int offsetX, int offsetY, long minX, long minY, long maxX, long maxY, long tileMinX, long tileMinY, long tileMaxX, long tileMaxY, int level);
        internal abstract bool DrawLayerBasic(Graphics graphics, int layer, double scale, SettingsForMaps settings, List<DrawableObject> objects, int width, int height, double zoom, bool firstFlag, bool secondFlag, int offsetX, int offsetY, int level);
        internal abstract bool DrawLayerTiles(Graphics graphics, int layer, int level, double scale, SettingsForMaps settings, List<DrawableObject> objects, long minX, long minY, long maxX, long maxY, long tileMinX, long tileMinY, long tileMaxX, long tileMaxY, int count);
        internal abstract bool DrawSymbolLayer(Graphics graphics, int layer, SettingsForMaps settings, List<DrawableObject> objects);
        internal abstract bool DrawTextLayer(Graphics graphics, int layer, SettingsForMaps settings, List<DrawableObject> objects);
        internal abstract bool DrawAreaLayer(Graphics graphics, int layer, SettingsForMaps settings, List<DrawableObject> objects);
        internal abstract bool CheckRoutePoints(HandleEntry[] entries, int first, int second);
        internal abstract bool EncodeBlock(byte[] data, int length, string key, bool flag);
        internal abstract bool BuildHashTable(string key, uint[] hashA, uint[] hashB);
        internal abstract bool ComputeHashes(uint[] hashA, uint[] hashB, byte[] data);
        public abstract void SaveGrafInFile(SettingsForMaps CurrentConfigurationMap, Graf graf);
        internal abstract int FindSplitIndex(int value, int[] starts, int[] ends, int count);
        internal abstract int ComputeRouteCost(int node, List<int> path, int first, int second, int third, int fourth, int fifth, double x1, double y1, double x2, double y2);
        internal abstract void ComputeRouteCost(List<int> path, int first, int second, int third, int fourth, int fifth, int sixth, int seventh, int eighth);
        internal abstract bool LoadCaches();
        internal abstract bool SaveCaches();

        /// <summary>
        /// The per-layer tables below all have an outer length of 10. In the jagged arrays each
        /// inner element starts as null, and in the flat int arrays each slot starts at 0, until a
        /// subclass fills them, so code reading a layer must handle a null inner array.
        /// </summary>
        internal int[] TypeIds = new int[10];
        internal int[] SubtypeIds = new int[10];
        internal int[] LevelIds = new int[10];
        internal string[][] LabelTexts = new string[10][];
        internal string[][] NameTexts = new string[10][];
        internal string[][] StyleTexts = new string[10][];
        internal string[][] ExtraTexts = new string[10][];
        internal string[][] ClassTexts = new string[10][];
        internal string[][] GroupTexts = new string[10][];
        internal int[][] FirstIndexes = new int[10][];
        internal int[][] SecondIndexes = new int[10][];
        internal int[][] ThirdIndexes = new int[10][];
        internal PolylineEntry[][] PrimaryLists = new PolylineEntry[10][];
        internal PolylineEntry[][] SecondaryLists = new PolylineEntry[10][];
        internal PolylineEntry[][] TertiaryLists = new PolylineEntry[10][];
        /// <summary>
        /// LayerCounts, LayerOffsets and LayerSizes are parallel arrays with one slot for each of
        /// the same 10 layers.
        /// </summary>
        internal int[] LayerCounts = new int[10];
        internal int[] LayerOffsets = new int[10];
        internal int[] LayerSizes = new int[10];
        /// <summary>
        /// Starts at 9 while MaxZoomLevel starts at 0, so MinMpZoom is greater than MaxMpZoom until
        /// a subclass sets the maximum.
        /// </summary>
        internal int MinZoomLevel = 9;
        /// <summary>
        /// Starts at -1, outside any valid array index, until a subclass assigns a real index.
        /// </summary>
        internal int DefaultZoomIndex = -1;
        internal string MapNameText = "";
        internal string MapCopyrightText = "";
        /// <summary>
        /// PolygonGroups, PolylineGroups and GroupIndexes are jagged with null inner arrays, and
        /// GroupCounts holds one count for each of the same 10 slots.
        /// </summary>
        internal IndexedVertex[][] PolygonGroups = new IndexedVertex[10][];
        internal IndexedVertex[][] PolylineGroups = new IndexedVertex[10][];
        internal int[][] GroupIndexes = new int[10][];
        internal int[] GroupCounts = new int[10];
        /// <summary>
        /// The static PaletteInfoArray.Projection is read once, when each instance is constructed;
        /// a later change to that static does not change this field on an existing handle.
        /// </summary>
        internal VectorMapProjection DefaultProjection = PaletteInfoArray.Projection;
        /// <summary>
        /// SectionLengths has 13 slots while SectionOffsets has 10, so the two arrays cannot be
        /// indexed in parallel past slot 9.
        /// </summary>
        internal int[] SectionLengths = new int[13];
        internal int[] SectionOffsets = new int[10];
        /// <summary>
        /// ObjectNames and ObjectOffsets, and likewise StreetNames and StreetOffsets, are paired
        /// lists; each list starts empty rather than null.
        /// </summary>
        internal List<string> ObjectNames = new List<string>();
        internal List<int> ObjectOffsets = new List<int>();
        internal List<string> StreetNames = new List<string>();
        internal List<int> StreetOffsets = new List<int>();
        internal List<string> ObjectInfos = new List<string>();
        internal List<byte> RawBytes = new List<byte>();
        internal List<int> ObjectFlags = new List<int>();
        internal string AltNameText = "";
        internal string AltCopyrightText = "";

        /// <summary>
        /// Protected, so only subclasses can call it; it adds no work of its own, and the field
        /// initializers above run before its body.
        /// </summary>
        protected HandleMapAbstract()
        {
        }

        /// <summary>
        /// Returns the backing field directly, with no copy and no fallback to AltNameText.
        /// </summary>
        public string lpMapName
        {
            get { return MapNameText; }
        }

        public string lpMapCopyright
        {
            get { return MapCopyrightText; }
        }

        /// <summary>
        /// The Min and Max longitude properties read WestBound and EastBound directly, with no
        /// check that west is less than east.
        /// </summary>
        public double MinLng
        {
            get { return WestBound; }
        }

        /// <summary>
        /// MinLat reads SouthBound and MaxLat reads NorthBound, again with no ordering check.
        /// </summary>
        public double MinLat
        {
            get { return SouthBound; }
        }

        public double MaxLng
        {
            get { return EastBound; }
        }

        public double MaxLat
        {
            get { return NorthBound; }
        }

        /// <summary>
        /// Returns MinZoomLevel, which is 9 unless a subclass changes it.
        /// </summary>
        public int MinMpZoom
        {
            get { return MinZoomLevel; }
        }

        public int MaxMpZoom
        {
            get { return MaxZoomLevel; }
        }

        /// <summary>
        /// The result equals AccessRequired || AccessGranted: for example, AccessRequired false
        /// with AccessGranted true gives true, and it is false only when both flags are false.
        /// </summary>
        public bool FormatAccses
        {
            get
            {
                if (AccessRequired)
                {
                    return true;
                }
                return AccessGranted;
            }
        }

        /// <summary>
        /// Returns the projection captured at construction, or whatever a subclass later assigned
        /// to DefaultProjection.
        /// </summary>
        public VectorMapProjection TypeFormatProjection
        {
            get { return DefaultProjection; }
        }

        /// <summary>
        /// Exposes the same graph reference stored in RoutingGraph, so a caller holds that object
        /// and not a copy.
        /// </summary>
        public Graf InsideMapGraph
        {
            get { return RoutingGraph; }
        }
    }
}
