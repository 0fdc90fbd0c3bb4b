using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using GeoClasses;

namespace Maler
{
	/// <summary>
	/// Данный класс описывает структуру хранения объектов карты в текущей области
	/// </summary>
	public abstract class VectorMapAbstract
	{
		/// <summary>
		/// Derived angle constants, worked out once so that projection code multiplies instead of
		/// dividing. PiDev180 turns degrees into radians, so 90 * PiDev180 gives about 1.5708, and
		/// GradDevPi turns radians back into degrees.
		/// </summary>
		internal const double PiDev2 = 0.5 * Math.PI;
		internal const double PiDev180 = Math.PI / 180.0;
		/// <summary>
		/// Half of PiDev180. It suits formulas that take half a latitude in radians, such as the
		/// Mercator term tan(pi/4 + lat/2), where lat * PiDev360 is that half angle.
		/// </summary>
		internal const double PiDev360 = Math.PI / 360.0;
		/// <summary>
		/// Quarter turn used with PiDev360 in the Mercator term. For a latitude of 0 the sum is
		/// exactly PiDev4, and tan of it is 1, so the log is 0.
		/// </summary>
		internal const double PiDev4 = 0.25 * Math.PI;
		internal const double GradDevPi = 180.0 / Math.PI;
		internal const double TwoPi = 2 * Math.PI;

		#region Constants array define

		/// <summary>
		/// Slot indices into the per-object integer records. Each record starts with type, counter,
		/// city index and new flag, then the bounding box (MinX, MinY, MaxX, MaxY), then the first
		/// coordinate pairs. Changing any of these values changes how every stored record is read.
		/// </summary>
		internal const int DefineConstType = 0;
		internal const int DefineConstCounter = 1;
		internal const int DefineCityIdx = 2;
		internal const int DefineNewFlag = 3;
		internal const int DefineConstMinX = 4;
		internal const int DefineConstMinY = 5;
		internal const int DefineConstMaxX = 6;
		internal const int DefineConstMaxY = 7;
		/// <summary>
		/// X0 and Y0 sit at slots 8 and 9, right after the bounding box, so the coordinate pairs
		/// start at offset 8 and the Nth pair is at 8 + 2N and 9 + 2N.
		/// </summary>
		internal const int DefineConstX0 = 8;
		internal const int DefineConstY0 = 9;
		internal const int DefineConstX1 = 10;
		internal const int DefineConstY1 = 11;

		/// <summary>
		/// Header length per object kind. Polygons and polylines use 8 slots, which ends after
		/// MaxY. Pointers use 10, which also covers one X0/Y0 pair, because a pointer carries a
		/// single position.
		/// </summary>
		internal const int DefineCountPolygone = 8;
		internal const int DefineCountPolyline = 8;
		internal const int DefineCountPointers = 10;

		#endregion

		/// <summary>
		/// Divisor between the stored integer coordinates and degrees. It gives seven decimal
		/// places, so a stored 375000000 means 37.5 degrees. Values past about 214.7 degrees would
		/// overflow an int at this scale.
		/// </summary>
		internal const int DefineDelMn = 10000000;
		/// <summary>
		/// Number of map levels. Every per-level array below is sized by it, so valid level indices
		/// run from 0 to 9. MinMpLavel starts at this upper bound and MaxMpLavel starts at 0, so
		/// that loading a level can narrow the range from both ends.
		/// </summary>
		internal const int MAX_LEVEL_MP = 10;
		/// <summary>
		/// Smallest offset, in the same units as the drawing coordinates, that a line must move
		/// before it is treated as a separate segment.
		/// </summary>
		internal const Int32 minimumOffsetLine = 2;

		#region Variables for working prog

		/// <summary>
		/// Per-level counts of entries in the string arrays. These are sized by a literal 10, which
		/// must stay equal to MAX_LEVEL_MP.
		/// </summary>
		internal int[] CounterStringPolygone = new int[10];
		internal int[] CounterStringPolyline = new int[10];
		internal int[] CounterStringPointers = new int[10];
		/// <summary>
		/// Highest level seen so far. It starts at 0, and together with MinMpLavel = 9 it means
		/// that before any load the minimum is above the maximum.
		/// </summary>
		internal int MaxMpLavel = 0;
		/// <summary>
		/// Bounds of the loaded map. MinLng, MaxLng, MinLat and MaxLat expose these values
		/// directly, and the latitude comments describe them as Mercator-based.
		/// </summary>
		internal double HandleInXmax, HandleInYmax, HandleInXmin, HandleInYmin;
		internal double HandleCentrX, HandleCentrY;
		/// <summary>
		/// Integer scale factor for the current view. It is passed as NewCoefficient into the
		/// geo-to-array conversions.
		/// </summary>
		internal int CoefficientMass;
		/// <summary>
		/// Cosine of the reference latitude. It shortens longitude spacing so that the map keeps
		/// its proportions away from the equator.
		/// </summary>
		internal double CosinusAlfa;
		internal double CoefficientZoom;
		/// <summary>
		/// Cached products of the scale, the cosine and GradDevPi. They are recomputed together,
		/// and each must be refreshed whenever CoefficientMass or CosinusAlfa changes, or screen
		/// and geographic conversions drift apart.
		/// </summary>
		internal double CoefficientMassZoom;
		internal double CoefficientMassAndCos;
		internal double CoefficientZoomDividePi;
		/// <summary>
		/// Projected top edge of the map, kept once for the spherical and once for the elliptic
		/// Mercator form. Each is subtracted from projected Y so that screen Y runs from 0 at the
		/// top.
		/// </summary>
		internal double MercatorHandleInYmax;
		internal double MercatorEllipticHandleInYmax;
		internal double CoefficientMassAndCosAndGradDevPi;
		internal double CosinusAlfaAndGradDevPi;
		/// <summary>
		/// Set when the map holds inner polygons. Point-in-polygon and drawing code use it to
		/// decide whether holes must be considered.
		/// </summary>
		internal bool EstVnutrenniiPolygoni;
		/// <summary>
		/// Two access flags. FormatAccses reports true if either one is set.
		/// </summary>
		internal bool SecureFormatMein;
		internal bool SecureFormat;

		#endregion

		#region Private variables described by MAP information

		internal int MinMpLavel = 9;
		/// <summary>
		/// -1 means no node has been registered yet. The first real id becomes the maximum.
		/// </summary>
		internal int MaxNodeId = -1;
		internal int NumberOfLayers;
		internal string NameMapMpRead = "";
		internal string PravaMpRead = "";
		internal string[] NameSity;
		/// <summary>
		/// Parallel name/index pairs. City i belongs to region IndexSityInRegions[i], and region j
		/// belongs to country IndexRegionInCountries[j]. Each Count field is the number of slots
		/// that are actually used, and it can be smaller than the array length.
		/// </summary>
		internal int[] IndexSityInRegions;
		internal int CountNameSity;
		internal string[] NameRegions;
		internal int[] IndexRegionInCountries;
		internal int CountNameRegions;
		internal string[] NameCountry;
		internal int CountNameCountry;
		/// <summary>
		/// Only the first CountIntTraffPoints entries are meaningful.
		/// </summary>
		internal int[] IntTraffPoints;
		internal int CountIntTraffPoints;

		#endregion

		#region String array for all visual objects

		/// <summary>
		/// Outer index is the map level (0 to MAX_LEVEL_MP-1). The inner arrays stay null until a
		/// level is loaded, so a reader must check for null.
		/// </summary>
		internal string[][] StringArrayPolygone = new string[MAX_LEVEL_MP][];
		internal string[][] StringArrayPolyline = new string[MAX_LEVEL_MP][];
		internal string[][] StringArrayPointers = new string[MAX_LEVEL_MP][];

		#endregion

		#region All info array for all visual objects

		/// <summary>
		/// Full attribute text per object, at the same level and object index as the string arrays
		/// above.
		/// </summary>
		internal string[][] AllInfArrayPolygone = new string[MAX_LEVEL_MP][];
		internal string[][] AllInfArrayPolyline = new string[MAX_LEVEL_MP][];
		internal string[][] AllInfArrayPointers = new string[MAX_LEVEL_MP][];
		
		#endregion

		#region Integer arrays for all visual objects

		/// <summary>
		/// Flat integer storage per level. Objects are laid out one after another, each with the
		/// header slots defined above followed by coordinates. CounterIntMass* gives the number of
		/// slots in use.
		/// </summary>
		internal int[][] IntArrayPolygone = new int[MAX_LEVEL_MP][];
		internal int[][] IntArrayPolyline = new int[MAX_LEVEL_MP][];
		internal int[][] IntArrayPointers = new int[MAX_LEVEL_MP][];

		#endregion

		#region Some enum structure arrays

		internal InfoObject[][] DataInfPolygone = new InfoObject[MAX_LEVEL_MP][];
		internal InfoObject[][] DataInfPolyline = new InfoObject[MAX_LEVEL_MP][];
		internal InfoObject[][] DataInfPointers = new InfoObject[MAX_LEVEL_MP][];
		
		#endregion

		#region Arrays of line and cube edits

		/// <summary>
		/// Per-level boundary segments. Only the first CountBoundaryMaps[level] entries are valid.
		/// </summary>
		internal int[][] MassBoundaryMaps = new int[MAX_LEVEL_MP][];
		internal int[] CountBoundaryMaps = new int[MAX_LEVEL_MP];

		#endregion

		#region Number the elements in the array

		/// <summary>
		/// Used length of each IntArray* level. Reads must stop here, not at the array length.
		/// </summary>
		internal int[] CounterIntMassPolygone = new int[MAX_LEVEL_MP];
		internal int[] CounterIntMassPolyline = new int[MAX_LEVEL_MP];
		internal int[] CounterIntMassPointers = new int[MAX_LEVEL_MP];

		#endregion

		/// <summary>
		/// Current projection. ChangeProjection and TranslationMaps switch it, and the
		/// projection-specific conversion is chosen from this flag.
		/// </summary>
		internal GeoClasses.MapProjection ProjectionMercatorFlag = PaletteInfoArray.ProjectionMercator;
		/// <summary>
		/// One entry per zoom step, 13 steps in all, filled by InitZoomArray.
		/// </summary>
		internal int[] MassZoom = new int[13];
		internal int[] MassNumberOfLayers = new int[MAX_LEVEL_MP];

		internal string strPathSQLite = "";
		internal string GlobalKey = "";

		/// <summary>
		/// Starts at 1. It is exposed unchanged through MaxZoomNonPositiveOffset.
		/// </summary>
		internal double maxZoomNonPositiveOffset = 1;

		#region Public variables for showing data of MAP ==============================================

		#region Photo map

		/// <summary>
		/// загловок карты вершина левая
		/// </summary>
		public string lpMapName { get { return NameMapMpRead; } }

		/// <summary>
		/// загловок карты правая нижняя
		/// </summary>
		public string lpMapCopyright { get { return PravaMpRead; } }

		/// <summary>
		/// левая граница
		/// </summary>
		public double MinLng { get { return HandleInXmin; } }

		/// <summary>
		/// нижняя граница based mercator
		/// </summary>
		public double MinLat { get { return HandleInYmin; } }

		/// <summary>
		/// Правая граница
		/// </summary>
		public double MaxLng { get { return HandleInXmax; } }

		/// <summary>
		/// Верхняя граница based mercator
		/// </summary>
		public double MaxLat { get { return HandleInYmax; } }

		/// <summary>
		/// Минимальный коэффициент масштабирования карты
		/// </summary>
		public int MinMpZoom { get { return MinMpLavel; } }

		/// <summary>
		/// Максимальный коэффициент масштабирования карты
		/// </summary>
		public int MaxMpZoom { get { return MaxMpLavel; } }

		/// <summary>
		/// Билиошная переменая, для проверки ключа
		/// </summary>
		public bool FormatAccses { get { return (SecureFormatMein || SecureFormat); } }

		/// <summary>
		/// Тип проекции карты
		/// </summary>
		public GeoClasses.MapProjection TypeFormatProjection { get { return ProjectionMercatorFlag; } }
		
		#endregion
		
		#region Info of nodes on map

		/// <summary>
		/// Количество координат всех Нодов
		/// </summary>
		public int LayerCount { get { return NumberOfLayers; } }

		/// <summary>
		/// Информация о городах всех Нодов
		/// </summary>
		public string[] AllInfCity { get { return NameSity; } }

		#endregion

		/// <summary>
		/// Наполнение графа
		/// </summary>
		public Graph InsideMapGraph { get { return insidegraph; } }
		
		#endregion

		#region Company information =============================================================

		/// <summary>
		/// Имя компании
		/// </summary>
		public string lpCompanyName { get { return "ООО \"ГеоПример\""; } }

		/// <summary>
		/// Контроллер масштабирования для нулевого смещения
		/// </summary>
		public double MaxZoomNonPositiveOffset { get { return maxZoomNonPositiveOffset; } }

		#endregion

		#region ARRAYS Converting coordinates

		/// <summary>
		/// One converter per projection kind, 3 in all, matching the LatLon, Elliptic and Spherical
		/// conversion methods. The projection flag selects the slot, so the order must match
		/// MapProjection.
		/// </summary>
		internal ConvertGeoCoordinatesToDataArray[] cGeoCoordinatesToDataArray = new ConvertGeoCoordinatesToDataArray[3];
		internal ConvertGeoCoordinatesToDataArrayWithCoefficient[] cGeoCoordinatesToDataArrayWithCoefficient = new ConvertGeoCoordinatesToDataArrayWithCoefficient[3];
		internal ConvertDataArrayToGeoCoordinates[] cDataArrayToGeoCoordinates = new ConvertDataArrayToGeoCoordinates[3];

		#endregion


		#region Основные функции преобразования и расчётов

		/// <summary>
		/// NewFlag chooses between a fresh allocation and reuse of the existing per-level arrays.
		/// </summary>
		internal abstract bool InitMass(bool NewFlag);
		internal abstract bool InitializeCoefficientsArrays(double NewCosinusAlfa);
		/// <summary>
		/// Searches the priority table for the entry that matches Priority. It returns false when
		/// none is found, and i then holds the position it reached.
		/// </summary>
		internal abstract bool AlgorithmSuccessiveApproximation(InfoPriority[] Struktura, int StrukturaNum, int Priority, out int i);

		/// <summary>
		/// These overloads take explicit scale, cosine and origin, so that another map's parameters
		/// can be used, as in TranslationMaps. The overloads without those arguments use the cached
		/// fields of this map.
		/// </summary>
		internal abstract void convertGeoCoordinatesToDataArrayLatLon(ref Double PositioningX, ref Double PositioningY, int NewCoefficient, double NewCosinusAlfa, double NewMinLng, double NewMaxLat);
		internal abstract void convertGeoCoordinatesToDataArrayElliptic(ref Double PositioningX, ref Double PositioningY, int NewCoefficient, double NewCosinusAlfa, double NewMinLng, double NewMaxLat);
		internal abstract void convertGeoCoordinatesToDataArraySpherical(ref Double PositioningX, ref Double PositioningY, int NewCoefficient, double NewCosinusAlfa, double NewMinLng, double NewMaxLat);

		internal abstract void convertGeoCoordinatesToDataArrayLatLon(ref Double PositioningX, ref Double PositioningY);
		internal abstract void convertGeoCoordinatesToDataArrayElliptic(ref Double PositioningX, ref Double PositioningY);
		internal abstract void convertGeoCoordinatesToDataArraySpherical(ref Double PositioningX, ref Double PositioningY);

		/// <summary>
		/// Checks the loaded data. NewLoad tells whether this is the first check after a load.
		/// </summary>
		internal abstract bool CheckingIntegrityFormat(bool NewLoad);

		/// <summary>
		/// Geometric primitives for point-in-polygon. classify places a point against a directed
		/// edge, and edgeType reports how an edge relates to a ray from the point.
		/// </summary>
		internal abstract ClassifyEnum classify(double x0, double y0, double x1, double y1, double x2, double y2);
		internal abstract edgeTypeEnum edgeType(double xv, double yv, double xw, double yw, double xa, double ya);
		/// <summary>
		/// i is the start offset of the polygon in array, and counter is its length in slots.
		/// </summary>
		internal abstract ePointToPoly pointInsidePolygon(double X, double Y, int i, int counter, int[] array, SettingsVectorMaps CurrentConfigurationMap);
		
		#endregion

		#region Взаимодействие с картой на среднем уровне

		/// <summary>
		/// Отображение карты в растр
		/// </summary>
		/// <param name="bmp">Битмап карты</param>
		/// <param name="DeltaMapX">Ширина отображаемой карты в пикселах</param>
		/// <param name="DeltaMapY">Высота отображаемой карты в пикселах</param>
		/// <param name="CurrentConfigurationMap">Слои отображения</param>
		/// <returns>Результат операции</returns>
		public abstract bool DrawMap(System.Drawing.Bitmap bmp, int DeltaMapX, int DeltaMapY, SettingsVectorMaps CurrentConfigurationMap);
		/// <summary>
		/// Fills MassZoom. It must run before any zoom lookup.
		/// </summary>
		internal abstract void InitZoomArray();

		/// <summary>
		/// Конвертация географических Lat Lon точек в экранные с учётом текущих координат и масштабов
		/// </summary>
		/// <param name="InPoints"></param>
		/// <param name="OutPoints"></param>
		/// <param name="CurrentConfigurationMap"></param>
		/// <returns></returns>
		public abstract bool GeoToScreen(PointDouble InPoints, PointDouble OutPoints, SettingsVectorMaps CurrentConfigurationMap);

		/// <summary>
		/// Конвертация географических Lat Lon точек в экранные с учётом текущих координат и масштабов
		/// </summary>
		/// <param name="Lat">Географическая широта</param>
		/// <param name="Lng">Географическая долгота</param>
		/// <param name="CurrentConfigurationMap">Текущие настройки отображения слоёв карты</param>
		/// <param name="OutPoints">Координаты на экране</param>
		public abstract bool GeoToScreen(double Lat, double Lng, PointDouble OutPoints, SettingsVectorMaps CurrentConfigurationMap);

		/// <summary>
		/// Конвертация географических Lat Lon точек в экранные с учётом текущих координат и масштабов
		/// </summary>
		/// <param name="Lat">Географическая широта</param>
		/// <param name="Lng">Географическая долгота</param>
		/// <param name="CurrentConfigurationMap">Текущие настройки отображения слоёв карты</param>
		/// <param name="OutPoints">Координаты на экране</param>
		public abstract bool GeoToScreen(double Lat, double Lng, ref PointF OutPoints, SettingsVectorMaps CurrentConfigurationMap);

		/// <summary>
		/// Конвертация географических Lat Lon точек в экранные с учётом текущих координат и масштабов
		/// </summary>
		/// <param name="Lat">Географическая широта</param>
		/// <param name="Lng">Географическая долгота</param>
		/// <param name="CurrentConfigurationMap">Текущие настройки отображения слоёв карты</param>
		/// <param name="X">X координата на экране</param>
		/// <param name="Y">Y координата на экране</param>
		public abstract bool GeoToScreen(double Lat, double Lng, ref double X, ref double Y, SettingsVectorMaps CurrentConfigurationMap);


		/// <summary>
		/// Конвертация экранных точек в географические Lat Lon с учётом текущих координат и масштабов
		/// </summary>
		/// <param name="OutPoints"></param>
		/// <param name="InPoints"></param>
		/// <param name="CurrentConfigurationMap"></param>
		/// <returns></returns>
		public abstract bool ScreenToGeo(PointDouble OutPoints, PointDouble InPoints, SettingsVectorMaps CurrentConfigurationMap);

		/// <summary>
		/// Конвертация экранных точек в географические Lat Lon с учётом текущих координат и масштабов
		/// </summary>
		/// <param name="OutPoints"></param>
		/// <param name="InX"></param>
		/// <param name="InY"></param>
		/// <param name="CurrentConfigurationMap"></param>
		/// <returns></returns>
		public abstract bool ScreenToGeo(PointDouble OutPoints, double InX, double InY, SettingsVectorMaps CurrentConfigurationMap);

		/// <summary>
		/// Конвертация экранных точек в географические Lat Lon с учётом текущих координат и масштабов
		/// </summary>
		/// <param name="Lat"></param>
		/// <param name="Lng"></param>
		/// <param name="InX"></param>
		/// <param name="InY"></param>
		/// <param name="CurrentConfigurationMap"></param>
		/// <returns></returns>
		public abstract bool ScreenToGeo(ref double Lat, ref double Lng, double InX, double InY, SettingsVectorMaps CurrentConfigurationMap);


		/// <summary>
		/// Inverse of the geo-to-array conversions, one per projection. It must use the same cached
		/// coefficients as the forward direction.
		/// </summary>
		internal abstract void convertDataArrayToGeoPositioningLatLon(ref Double PositioningX, ref Double PositioningY);
		internal abstract void convertDataArrayToGeoPositioningSpherical(ref Double PositioningX, ref Double PositioningY);
		internal abstract void convertDataArrayToGeoPositioningElliptic(ref Double PositioningX, ref Double PositioningY);
		
		#endregion

		#region Доп функции (Вспомогательные)

		/// <summary>
		/// Массив информации об объектах по координатам нажатия Курсор в редакторе
		/// </summary>
		/// <param name="bmpWidth">Ширина битмапа</param>
		/// <param name="bmpHeight">Высота битмапа</param>
		/// <param name="MouseX">Координата Х "Курсора"</param>
		/// <param name="MouseY">Координата Y "Курсора"</param>
		/// <param name="ObjectsInfo">Возвращаемый параметр, информация об обьекте</param>
		/// <param name="CurrentConfigurationMap">Слои</param>
		public abstract bool FunctionSelectingObjects(int bmpWidth, int bmpHeight, int MouseX, int MouseY, out string ObjectsInfo, SettingsVectorMaps CurrentConfigurationMap);

		/// <summary>
		/// The overload with out parameters also reports the two flags res1 and res2 for the
		/// segment ends (x1,y1) and (x2,y2).
		/// </summary>
		internal abstract double DistanceFromPointToLineSegment(double x1, double y1, double x2, double y2, double xpoint, double ypoint);
		internal abstract double DistanceFromPointToLineSegment(double x1, double y1, double x2, double y2, double xpoint, double ypoint, out bool res1, out bool res2);
		/// <summary>
		/// Gets a named component from a record string. It returns false when the component is
		/// absent, and reciver then holds no usable value.
		/// </summary>
		internal abstract bool ExtractNameComponent(string mas, string component, out string reciver);

		/// <summary>
		/// Writes the MD5 digest of pBuf into cReturnStr. MD5 produces 16 bytes, so cReturnStr must
		/// hold at least 16.
		/// </summary>
		internal abstract void MD5(byte[] pBuf, byte[] cReturnStr);

		/// <summary>
		/// Проверка нахождения точки в зоне карты
		/// </summary>
		/// <param name="Lat">Широта</param>
		/// <param name="Lon">Долгота</param>
		/// <param name="CurrentConfigurationMap">Краты</param>
		/// <returns>Если нет пересечения - IntPtr.Zero, при пересечении полигона, сам полигон, приближённое карты - Сам код полигона</returns>
		public abstract int InsideCard(double Lat, double Lon, SettingsVectorMaps CurrentConfigurationMap);

		/// <summary>
		/// Проверка нахождения точки в зоне карты
		/// </summary>
		/// <param name="Lat">Широта</param>
		/// <param name="Lon">Долгота</param>
		/// <returns>ПЕреьчение полигонов с точкой</returns>
		public abstract bool InsideCard(double Lat, double Lon);
		
		#endregion

		#region Основные функции взаимодействия с картой

		/// <summary>
		/// Принудительная установка параметров перед отображением
		/// </summary>
		/// <param name="CurrentConfigurationMap"></param>
		/// <returns></returns>
		public abstract bool SetParameters(SettingsVectorMaps CurrentConfigurationMap);
		
		/// <summary>
		/// Отображение карты в плитке 256 на 256
		/// </summary>
		/// <param name="PartX">Номер плитки по Х</param>
		/// <param name="PartY">Номер плитки по У</param>
		/// <param name="PartZoom">Номер Зума</param>
		/// <param name="settingsForMaps">Слои для карты</param>
		/// <returns>Картинка 256 на 256 пикселей</returns>
		public abstract bool DrawTileMap(int PartX, int PartY, int PartZoom, System.Drawing.Bitmap PartImage, SettingsVectorMaps settingsForMaps);

		/// <summary>
		/// Конвертация градусов на пиксель в зум для тайла
		/// </summary>
		/// <param name="GradNaPix">Градусы на пиксель</param>
		/// <returns>Зум для тайла</returns>
		public abstract double ZoomConverter(double GradNaPix);
		#endregion
		
		#region Преобразования

		/// <summary>
		/// Изменить приоретет
		/// </summary>
		/// <returns>Результат операции</returns>
		public abstract bool ChangePriority();

		/// <summary>
		/// Converts every stored coordinate to a new scale, cosine, origin and projection.
		/// TransformationParametersHandle does the same for a single point.
		/// </summary>
		internal abstract bool TranslationMaps(int NewCoefficientMass, double NewCosinusAlfa, double NewMinLng, double NewMaxLat, MapProjection NewProjection);
		internal abstract void TransformationParametersHandle(ref double Ax, ref double Ay, int NewCoefficientMass, double NewCosinusAlfa, double NewMinLng, double NewMaxLat, MapProjection NewProjection);
		public abstract bool ChangeProjection(GeoClasses.MapProjection TypeProjections);
		/// <summary>
		/// Merges another map into this one.
		/// </summary>
		public abstract VectorMap AddMap(VectorMap NewH);

		#endregion

		#region Адресация BASE

		/// <summary>
		/// Load database in NetOs format SQLite
		/// </summary>
		/// <param name="PathFile">Путь к файлу базы данных</param>
		/// <returns>Результат операции</returns>
		public abstract bool GetAddressBase(string PathFile);

		/// <summary>
		/// Load database in NetOs format SQLite
		/// </summary>
		/// <param name="PathFile">Путь к файлу базы данных</param>
		/// <param name="IsAgap">режим GAP</param>
		/// <returns>Результат операции</returns>
		public abstract bool GetAddressBase(string PathFile, bool IsAgap);

		/// <summary>
		/// Loader filled by GetAddressBase from an SQLite file.
		/// </summary>
		internal AbstractDBLoader abstractDBLoader;

		#endregion
		
		#region Функции Маршрутизации

		/// <summary>
		/// Создать граф для последующих расчётов мар
		/// </summary>
		/// <param name="CurrentConfigurationMap">Конфигурация слоёв</param>
		/// <param name="TimePath">Режим работы (время / расстояние)</param>
		/// <returns>Полученный граф</returns>
		public abstract Graph RoutingOnTheMapGetGraf(SettingsVectorMaps CurrentConfigurationMap, bool TimePath);

		/// <summary>
		/// Функция построения маршрута между двумя точками и получения массива точек 
		/// </summary>
		/// <param name="graf">Граф для расчёта</param>
		/// <param name="Lng1">Широта Стартовой точки</param>
		/// <param name="Lat1">Долгота Стартовой точки</param>
		/// <param name="Lng2">Широта Финишной точки</param>
		/// <param name="Lat2">Долгота Финишной точки</param>
		/// <returns>Массив точек маршрута</returns>
		public abstract PointDouble[] RoutingOnTheMapDrawPath(Graph graf, double Lng1, double Lat1, double Lng2, double Lat2);

		#endregion

		#region MapMatching functions

		/// <summary>
		/// Inverse hyperbolic tangent, the inverse of the Mercator latitude term. It is defined
		/// only for |X| &lt; 1.
		/// </summary>
		internal abstract double ArcTanh(double X);
		
		/// <summary>
		/// Matches the track without filtering at crossings. deviation is the corridor width, and
		/// generateString asks for the result as text.
		/// </summary>
		public abstract string MapMatchingAlgorithmNoFilterCrossing(PointDouble[] Track, double deviation, bool generateString, SettingsVectorMaps CurrentConfigurationMap);

		/// <summary>
		/// Функция согласования трека по карте с запоминанием улиц прохождения
		/// </summary>
		/// <param name="Track">Трек любой длинны</param>
		/// <param name="deviation">Коридор</param>
		/// <param name="CurrentConfigurationMap">Конфигурация слоёв</param>
		/// <returns>Результат операции</returns>
		public abstract bool MapMatchingAlgorithm(PointDouble[] Track, double deviation, SettingsVectorMaps CurrentConfigurationMap);

		/// <summary>
		/// Функция согласования трека по карте с записью улиц
		/// </summary>
		/// <param name="Track">Трек любой длинны</param>
		/// <param name="deviation">Ширина коридора</param>
		/// <param name="CurrentConfigurationMap">Слои</param>
		/// <returns>Отчёт о согласовании</returns>
		public abstract List<ReportStreets> MapMatchingAlgorithmReportStreets(PointDouble[] Track, double deviation, SettingsVectorMaps CurrentConfigurationMap);

		#endregion

		#region Функции отображения карты

		/// <summary>
		/// Функция обратного Vincenty
		/// Вычисление координат конечной точки координат стартовой, азимута и расстояния
		/// </summary>
		/// <param name="Lat1">Стартовые координаты широта</param>
		/// <param name="Lon1">Стартовые координаты долгота</param>
		/// <param name="distance">Расстояние</param>
		/// <param name="azimuth">Азимут</param>
		/// <param name="Lat2">Результат операции широта</param>
		/// <param name="Lon2">Результат операции Долгота</param>
		internal abstract void BackVincenty(double Lat1, double Lon1, double distance, double azimuth, out double Lat2, out double Lon2);

		#region Родзинки Кистера для широт

		//Ниже представлении методы расчитывающие широту с высокой скоростью и точностью
		// если некорректный расчёт будут введены на вход обходы и другие функции с зацикливанием
		//широт, базирующиеся на метода расчёта широт:

		/// <summary>
		/// Расчёт прямого Vincenty функция которая генерирует маску состояния и возвращает байт
		/// Маска при расчётах состояния точек
		/// </summary>
		/// <param name="x_min">Минимальная координата X для OutCode</param>
		/// <param name="y_min">Минимальная координата Y для OutCode</param>
		/// <param name="x_max">Максимальная координата X для OutCode</param>
		/// <param name="y_max">Максимальная координата Y для OutCode</param>
		/// <param name="x">Координата X нужную для OutCode</param>
		/// <param name="y">Координата Y нужную для OutCode</param>
		/// <returns>Байт для определения попадания в уч. то его возвращает функция</returns>
		internal abstract int vcode(long x_min, long y_min, long x_max, long y_max, double x, double y);

		/// <summary>
		/// Отсечение по Cохен Сазерленда отличный от классического - интегрированный в проект и 
		/// обрабатывающий данные с координат на карте
		/// </summary>
		/// <param name="x_min">Минимальная координата X для Cохен Сазерленда</param>
		/// <param name="y_min">Минимальная координата Y для Cохен Сазерленда</param>
		/// <param name="x_max">Максимальная координата X для Cохен Сазерленда</param>
		/// <param name="y_max">Максимальная координата Y для Cохен Сазерленда</param>
		/// <param name="ax">Координата A X для Cохен Сазерленда</param>
		/// <param name="ay">Координата A Y для Cохен Сазерленда</param>
		/// <param name="bx">Координата B X для Cохен Сазерленда</param>
		/// <param name="by">Координата B Y для Cохен Сазерленда</param>
		/// <returns>Результат отсечения</returns>
		internal abstract int cohen_sutherland(long x_min, long y_min, long x_max, long y_max, double ax, double ay, double bx, double by);

		#endregion

		/// <summary>
		/// Adds the city name for Idx into InOutStr and returns the result.
		/// </summary>
		internal abstract string AddCityIndexstring(int Idx, string InOutStr);

		/// <summary>
		/// Рисует линии
		/// </summary>
		/// <failuer cref="Exception">Выбрасывает исключение InvalidOperationException</failuer>
		/// <param name="grBack"></param>
		/// <param name="ZoomInput">Зум на входе</param>
		/// <param name="ZoomInputText">Зум на входе для текста</param>
		/// <param name="CurrentConfigurationMap">Конфигурация слоёв в указываемое координаты x1 y1 x2 y2 без учёта начала координат</param>
		/// <param name="DinamicTempMassLine">Центры вновь появившихся линий на экране</param>
		/// <param name="u11x">Координата x начала отсечения для внешних линий</param>
		/// <param name="u12x">Координата x окончания отсечения для внешних линий</param>
		/// <param name="u11y">Координата y начала отсечения для внешних линий</param>
		/// <param name="u12y">Координата y окончания отсечения для внешних линий</param>
		/// <param name="u21x">Координата x начала отсечения для внутренних линий (А не срезанных)</param>
		/// <param name="u22x">Координата x окончания отсечения для внутренних линий (А не срезанных)</param>
		/// <param name="u21y">Координата y начала отсечения для внутренних линий (А не срезанных)</param>
		/// <param name="u22y">Координата y окончания отсечения для внутренних линий (А не срезанных)</param>
		/// <param name="IndexSelectPolyline">Текущий выбранный элемент для редактора</param>
		/// <returns>Результат отображения</returns>
		internal abstract bool DrawPolyLine(Graphics grBack, int ZoomInput, int ZoomInputText, double zoom, SettingsVectorMaps CurrentConfigurationMap,
				List<DinamicTextObj> DinamicTempMassLine,
				long u11x, long u12x, long u11y, long u12y,
				long u21x, long u22x, long u21y, long u22y,
				int IndexSelectPolyline);

		/// <summary>
		/// Рисует обычные полигоны
		/// </summary>
		/// <failuer cref="Exception">Выбрасывает исключение InvalidOperationException</failuer>
		/// <param name="grBack"></param>
		/// <param name="ZoomInput">Зум на входе</param>
		/// <param name="ZoomInputText">Зум на входе для текста</param>
		/// <param name="CurrentConfigurationMap">Конфигурация слоёв в указываемое координаты x1 y1 x2 y2 без учёта начала координат</param>
		/// <param name="DinamicTempMassPolg">Центры вновь появившихся линий на экране</param>
		/// <param name="CenterSymmetryX">Координата x центра симметрии</param>
		/// <param name="CenterSymmetryY">Координата y центра симметрии</param>
		/// <param name="ConstVisot">Константа повышения высоты</param>
		/// <param name="typeMode3D">Режим отображения</param>
		/// <param name="VisotaDoma">Указанная высота дома</param>
		/// <param name="NaklonDoma">Указанный Наклон дома</param>
		/// <param name="u11x">Координата x1 начала отсечения для пересекающихся полигонов</param>
		/// <param name="u12x">Координата x1 окончания отсечения для пересекающихся полигонов</param>
		/// <param name="u11y">Координата y1 начала отсечения для пересекающихся полигонов</param>
		/// <param name="u12y">Координата y1 окончания отсечения для пересекающихся полигонов</param>
		/// <param name="u21x">Координата x2 начала отсечения для внешних полигонов (А не срезанных)</param>
		/// <param name="u22x">Координата x2 окончания отсечения для внешних полигонов (А не срезанных)</param>
		/// <param name="u21y">Координата y2 начала отсечения для внешних полигонов (А не срезанных)</param>
		/// <param name="u22y">Координата y2 окончания отсечения для внешних полигонов (А не срезанных)</param>
		/// <param name="IndexSelectPolygone">Текущий выбранный элемент для редактора</param>
		internal abstract bool DrawPolygons(Graphics grBack, int ZoomInput, int ZoomInputText, double zoom, SettingsVectorMaps CurrentConfigurationMap,
			 List<DinamicTextObj> DinamicTempMassPolg,
			 int CenterSymmetryX,
			 int CenterSymmetryY,
			 double ConstVisot,
			 TypeMode3D typeMode3D,
			 int VisotaDoma,
			 int NaklonDoma,
			 long u11x, long u12x, long u11y, long u12y,
			 long u21x, long u22x, long u21y, long u22y,
			 int IndexSelectPolygone);


		/// <summary>
		/// Рисует 3D домики
		/// </summary>
		/// <failuer cref="Exception">Выбрасывает исключение InvalidOperationException</failuer>
		/// <param name="grBack"></param>
		/// <param name="ZoomInput">Зум на входе</param>
		/// <param name="CurrentConfigurationMap">Конфигурация слоёв в указываемое координаты x1 y1 x2 y2 без учёта начала координат</param>
		/// <param name="DinamicTempMassPolg">Центры вновь появившихся линий на экране</param>
		/// <param name="CenterSymmetryX">Координата x центра симметрии</param>
		/// <param name="CenterSymmetryY">Координата y центра симметрии</param>
		/// <param name="ConstVisot">Константа повышения высоты</param>
		/// <param name="typeMode3D">Режим отображения</param>
		/// <param name="VisotaDoma">Указанная высота дома</param>
		/// <param name="NaklonDoma">Указанный Наклон дома</param>
		/// <param name="IndexSelectPolygone">Текущий выбранный элемент для редактора</param>
		internal abstract bool Draw3DPolygon(Graphics grBack, int ZoomInput, double zoom, SettingsVectorMaps CurrentConfigurationMap,
			 List<DinamicTextObj> DinamicTempMassPolg,
			 int CenterSymmetryX,
			 int CenterSymmetryY,
			 double ConstVisot,
			 TypeMode3D typeMode3D,
			 int VisotaDoma,
			 int NaklonDoma,
			 int IndexSelectPolygone);

		/// <summary>
		/// Рисует точки
		/// </summary>
		/// <failuer cref="Exception">Выбрасывает исключение InvalidOperationException</failuer>
		/// <param name="grBack"></param>
		/// <param name="ZoomInput">Зум на входе</param>
		/// <param name="ZoomInputText">Зум на входе для текста</param>
		/// <param name="CurrentConfigurationMap">Конфигурация слоёв в указываемое координаты x1 y1 x2 y2 без учёта начала координат</param>
		/// <param name="DinamicTempMassPoit">Центры вновь появившихся линий на экране</param>
		/// <param name="u11x">Координата x начала отсечения</param>
		/// <param name="u12x">Координата x окончания отсечения</param>
		/// <param name="u11y">Координата y начала отсечения</param>
		/// <param name="u12y">Координата y окончания отсечения</param>
		/// <param name="u21x">Координата x начала отсечения для внешних линий (А не срезанных)</param>
		/// <param name="u22x">Координата x окончания отсечения для внешних линий (А не срезанных)</param>
		/// <param name="u21y">Координата y начала отсечения для внешних линий (А не срезанных)</param>
		/// <param name="u22y">Координата y окончания отсечения для внешних линий (А не срезанных)</param>
		/// <param name="IndexSelectPointers">Текущий выбранный элемент для редактора</param>
		internal abstract bool DrawPointers(Graphics grBack, int ZoomInput, int ZoomInputText, double zoom, SettingsVectorMaps CurrentConfigurationMap,
				List<DinamicTextObj> DinamicTempMassPoit,
				long u11x, long u12x, long u11y, long u12y, long u21x, long u22x, long u21y, long u22y,
				int IndexSelectPointers);

		/// <summary>
		/// Рисует текст на полигонах
		/// </summary>
		/// <failuer cref="Exception">Выбрасывает исключение InvalidOperationException</failuer>
		/// <param name="grBack"></param>
		/// <param name="ZoomInput"></param>
		/// <param name="CurrentConfigurationMap">Указываемые координаты x1 y1 x2 y2 без учёта начала координат</param>
		/// <param name="DinamicTempMassPolg"></param>
		internal abstract bool DrawTextPolygon(Graphics grBack, int ZoomInput, SettingsVectorMaps CurrentConfigurationMap,
					List<DinamicTextObj> DinamicTempMassPolg);

		/// <summary>
		/// Рисует текст на линиях
		/// </summary>
		/// <failuer cref="Exception">Выбрасывает исключение InvalidOperationException</failuer>
		/// <param name="grBack"></param>
		/// <param name="CurrentConfigurationMap">Указываемые координаты x1 y1 x2 y2 без учёта начала координат</param>
		/// <param name="DinamicTempMassLine"></param>
		internal abstract bool DrawTextLine(Graphics grBack, SettingsVectorMaps CurrentConfigurationMap,
					List<DinamicTextObj> DinamicTempMassLine);

		#region Функции работы с текстом

		/// <summary>
		/// Рисует текст на точках
		/// </summary>
		/// <failuer>Выбрасывает исключение InvalidOperationException</failuer>
		/// <param name="grBack"></param>
		/// <param name="CurrentConfigurationMap">Указываемые координаты x1 y1 x2 y2 без учёта начала координат</param>
		/// <param name="DinamicTempMassPoit"></param>
		internal abstract bool DrawTextPoi(Graphics grBack, int ZoomInput, SettingsVectorMaps CurrentConfigurationMap,
		  List<DinamicTextObj> DinamicTempMassPoit);

		#endregion

		#endregion

		#region Internal function for routing

		/// <summary>
		/// Функция сравнения перекрёстков
		/// </summary>
		/// <param name="MassInt">Массив с объектами для сравнения</param>
		/// <param name="z">Позиция перекресток обхода</param>
		/// <param name="PrI">Позиция перекресток найдённый в массиве </param>
		/// <returns>Результат сравнения</returns>
		internal abstract bool ComparisonOfTheCrossroads(SectionAndCrossingTrack[] MassInt, int z, int PrI);

		/// <summary>
		/// The graph built for routing. InsideMapGraph exposes it, and it stays null until a graph
		/// is built.
		/// </summary>
		internal Graph insidegraph;

		#endregion


		#region FUNCTIONS FOR ENCIPHERMENT AND DECRIPTHERMENT KEY

		/// <summary>
		/// Encrypt in ECB mode with PKCS7 padding
		/// </summary>
		/// <failuer>Выбрасывает исключение InvalidOperationException</failuer>
		/// <param name="array"></param>
		/// <param name="PutKeyBin"></param>
		/// <param name="IsEncrypt"></param>
		/// <returns></returns>
		internal abstract byte[] FunctionEncryptByteArray(byte[] array, string PutKeyBin, bool IsEncrypt);

		/// <summary>
		/// Fills iv and key from PutKeyBin. It returns false on failure.
		/// </summary>
		internal abstract bool SetBinaryKeyFile(string PutKeyBin, uint[] iv, uint[] key);

		/// <summary>
		/// Выяснить уникальный ключ для продукции, которая дана текущей компании
		/// </summary>
		/// <failuer>Выбрасывает исключение InvalidOperationException</failuer>
		/// <param name="iv"></param>
		/// <param name="key"></param>
		/// <param name="TempKey"></param>
		/// <returns></returns>
		internal abstract bool GetTheKeyInAllWays(uint[] iv, uint[] key, byte[] TempKey);

		#endregion

		#region Router function and routines

		/// <summary>
		/// Сохранить маршрут в файл
		/// </summary>
		/// <param name="CurrentConfigurationMap"></param>
		/// <param name="graf"></param>
		public abstract void SaveGrafInFile(SettingsVectorMaps CurrentConfigurationMap, Graph graf);
		#endregion

		#region Функции Модификации объектов (для редактора)

		/// <summary>
		/// функция перевешивания реальных объектов на точки
		/// </summary>
		/// <param name="position"></param>
		/// <param name="HandleArrayReceiver"></param>
		/// <param name="HandleArraySource"></param>
		/// <param name="i"></param>
		/// <returns>Результат операции</returns>
		internal abstract int ChangeTitleObject(int position, int[] HandleArrayReceiver, int[] HandleArraySource, int i);

		/// <summary>
		/// функция обрезки лишнего в конце
		/// </summary>
		/// <param name="trimStr"></param>
		/// <returns>Результат операции</returns>
		internal abstract string TrimOverhead(string trimStr);
		
		#endregion

		#region Отображение карты

		/// <summary>
		/// Works out the largest usable scale coefficient from the current map bounds, so it
		/// depends on SettingBoundariesMap having run first.
		/// </summary>
		internal abstract void GetMaxCoefficient();
		/// <summary>
		/// Stores new map bounds. The cached Mercator tops and the coefficients that depend on them
		/// must be rebuilt afterwards.
		/// </summary>
		internal abstract void SettingBoundariesMap(double Xmax, double Ymax, double Xmin, double Ymin);

		/// <summary>
		/// Получить максимальный коэффициент
		/// </summary>
		/// <returns>Максимальный коэффициент зума</returns>
		internal abstract double GetMaxZoom();

		/// <summary>
		/// Узнать градусы на пиксель отображения
		/// </summary>
		/// <param name="CurrentConfigurationMap"></param>
		/// <returns></returns>
		public abstract double GetDegreePerPixel(SettingsVectorMaps CurrentConfigurationMap);

		/// <summary>
		///  Convert degrees on pixels to zoom
		/// </summary>
		/// <param name="LatMin"></param>
		/// <param name="LatMax"></param>
		/// <param name="Pix"></param>
		/// <returns>Zoom value</returns>
		public abstract double ZoomConverter(double LatMin, double LatMax, double Pix);

		#endregion

	}
}
