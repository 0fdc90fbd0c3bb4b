/*
 * Turns the current map state into a saved map file and draws the map into a bitmap, and converts
 * points between geographic and pixel coordinates. SaveToFile packs bounds, counts, string sizes
 * and per-layer index arrays into a fixed 210-slot int header and hands it, with the optional
 * graph as ints, to WriteMapFile. DrawMap works out which screen strips need redrawing, turns them
 * into map units, then runs seven drawing passes in a fixed order that share three object lists.
 * All drawing and conversion methods use the same scale, StepY / (MeinZoom * π), together with the
 * DeltaMouseX/DeltaMouseY offset from the settings.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Security.Cryptography;
using App.Loader;

#pragma warning disable 659

namespace Maler
{
    public partial class HandleMap : HandleMapAbstract
    {
        /// <summary>
        /// Bracketed names are section headers, each paired with an [END-...] closer where one
        /// exists. Names ending in '=' are key prefixes that include the separator.
        /// </summary>
        const string PolygonSection = "[POLYGON]";
        const string PolylineSection = "[POLYLINE]";
        const string PoiSection = "[POI]";
        const string Rgn80Section = "[RGN80]";
        const string Rgn40Section = "[RGN40]";
        const string Rgn10Section = "[RGN10]";
        const string EndRgn80Section = "[END-RGN80]";
        const string EndRgn40Section = "[END-RGN40]";
        const string EndRgn10Section = "[END-RGN10]";
        const string EndSection = "[END]";
        const string TypeKey = "Type=";
        const string DataSection = "Data";
        const string OriginKey = "Origin";
        const string LabelKey = "Label=";
        const string HouseNumberKey = "HouseNumber=";
        const string StreetDescKey = "StreetDesc=";
        const string ExtDbIdxKey = "ExtDbIdx=";
        const string CityIdxKey = "CityIdx=";
        const string TextKey = "Text=";
        const string NameKey = "Name=";
        const string ImgIdSection = "[IMG ID]";
        const string EndImgIdSection = "[END-IMG ID]";
        const string CopyrightKey = "Copyright=";
        const string LevelKey = "Level";

        const string CitiesSection = "[Cities]";
        const string EndCitiesSection = "[END-Cities]";
        const string CityKey = "City";
        const string RouteParamKey = "RouteParam";
        const string RestrictSection = "[Restrict]";
        const string EndRestrictSection = "[END-Restrict]";
        const string NodKey = "Nod";
        const string TraffPointsKey = "TraffPoints=";

        const string RegionIdxKey = "RegionIdx";
        const string RegionsSection = "[Regions]";
        const string EndRegionsSection = "[END-Regions]";
        const string RegionKey = "Region";

        const string CountryIdxKey = "CountryIdx";
        const string CountriesSection = "[Countries]";
        const string EndCountriesSection = "[END-Countries]";
        const string CountryKey = "Country";

        const string EndLevelKey = "EndLevel=";
        const string MarkKey = "Mark=";

        /// <summary>
        /// The polygon store name is spelled "PolygoneDb", which differs from the constant's name,
        /// so any code that matches on it must use this exact value.
        /// </summary>
        const string ObjectInfoKey = "ObjectInfo";
        const string PolygonDb = "PolygoneDb";
        const string PolylineDb = "PolylineDb";
        const string PointersDb = "PointersDb";

        public HandleMap()
        {
        }

        internal override void ComputeKeyHash(byte[] data, byte[] hash)
        {
            MD5 md5 = MD5.Create();
            hash = md5.ComputeHash(data);
        }

        /// <summary>
        /// Сохранить карту изображения в файл
        /// </summary>
        /// <param name="lpMapFileName">Имя файла</param>
        /// <param name="graph">Класс граффа</param>
        /// <param name="PutKeyBin">Путь к файлу с ключем</param>
        public override bool SaveToFile(string lpMapFileName, Graf graph, string PutKeyBin, bool Shifrovka)
        {
            // Returns false at once while AccessGranted is set. The same check runs again just
            // before the file is written.
            if (AccessGranted) return false;

            // The header is always 210 ints. Slots written in order below are filled through the
            // cursor i, and the rest are zeroed at the end.
            int[] gMapArrayParams = new int[210];
            int i;

            // Shifrovka chooses both the extension and the value in slot 0. ChangeExtension
            // replaces any existing extension, so "city.map" becomes "city.gsm" or "city.gmap".
            if (Shifrovka)
            {
                lpMapFileName = Path.ChangeExtension(lpMapFileName, ".gsm");
                gMapArrayParams[0] = 24218;
            }
            else
            {
                lpMapFileName = Path.ChangeExtension(lpMapFileName, ".gmap");
                gMapArrayParams[0] = 24233;
            }
            // Slots 1 and 2 hold fixed values, so the layer indices start at slot 3.
            i = 1;
            gMapArrayParams[i] = 0; i++;
            gMapArrayParams[i] = -1985229329; i++;

            // Each call appends one array at the cursor and advances i by ref. The order of these
            // calls fixes the file layout, and moving one shifts every later slot.
            WriteLayerIndex(gMapArrayParams, ref i, LayerCounts);
            WriteLayerIndex(gMapArrayParams, ref i, LayerOffsets);
            WriteLayerIndex(gMapArrayParams, ref i, LayerSizes);
            WriteLayerIndex(gMapArrayParams, ref i, TypeIds);
            WriteLayerIndex(gMapArrayParams, ref i, SubtypeIds);
            WriteLayerIndex(gMapArrayParams, ref i, LevelIds);
            WriteLayerIndex(gMapArrayParams, ref i, GroupCounts);
            WriteLayerIndex(gMapArrayParams, ref i, LabelTexts);
            WriteLayerIndex(gMapArrayParams, ref i, ExtraTexts);
            WriteLayerIndex(gMapArrayParams, ref i, NameTexts);
            WriteLayerIndex(gMapArrayParams, ref i, ClassTexts);
            WriteLayerIndex(gMapArrayParams, ref i, StyleTexts);
            WriteLayerIndex(gMapArrayParams, ref i, GroupTexts);

            // Bounds and centre are stored as fixed-point ints scaled by 10^7, e.g. 37.6173
            // becomes 376173000. Convert.ToInt32 rounds to the nearest value, with ties going to
            // even, and throws OverflowException when the product leaves the int range, which
            // happens beyond about ±214.7.
            gMapArrayParams[i] = MinZoomLevel; i++;
            gMapArrayParams[i] = MaxZoomLevel; i++;
            gMapArrayParams[i] = Convert.ToInt32(EastBound * 10000000); i++;
            gMapArrayParams[i] = Convert.ToInt32(NorthBound * 10000000); i++;
            gMapArrayParams[i] = Convert.ToInt32(WestBound * 10000000); i++;
            gMapArrayParams[i] = Convert.ToInt32(SouthBound * 10000000); i++;
            gMapArrayParams[i] = Convert.ToInt32(CenterLongitude * 10000000); i++;
            gMapArrayParams[i] = Convert.ToInt32(CenterLatitude * 10000000); i++;

            // This slot is the sum of the first entries of the counts, offsets and sizes arrays.
            gMapArrayParams[i] = LayerCounts[0] + LayerOffsets[0] + LayerSizes[0]; i++;

            // String sizes are byte counts in UTF-16 with room for a terminator: a 5-character
            // name gives (5 + 1) * 2 = 12.
            gMapArrayParams[i] = (MapNameText.Length + 1) * 2; i++;
            gMapArrayParams[i] = (MapCopyrightText.Length + 1) * 2; i++;

            gMapArrayParams[i] = DrawFlags; i++;
            gMapArrayParams[i] = (int)DefaultProjection; i++;
            gMapArrayParams[i] = ObjectCount; i++;
            gMapArrayParams[i] = StreetCount; i++;
            // The name and info totals come from CountNames rather than from a collection's Count,
            // unlike ObjectFlags.Count two lines below.
            gMapArrayParams[i] = CountNames(ObjectNames); i++;
            gMapArrayParams[i] = ObjectFlags.Count; i++;
            gMapArrayParams[i] = DefaultZoomIndex; i++;
            gMapArrayParams[i] = EdgeCount; i++;
            gMapArrayParams[i] = CountNames(ObjectInfos); i++;
            gMapArrayParams[i] = NodeCount; i++;
            gMapArrayParams[i] = CountNames(StreetNames); i++;

            // The graph is optional. With null graph, byte_graph stays null and the size slot is
            // written as 0.
            int[] byte_graph = null; int size_graph = 0;
            if (graph != null)
            {
                byte_graph = graph.ToIntArray();
                size_graph = byte_graph.Length;
            }
            gMapArrayParams[i] = size_graph; i++;

            // Zero-fills whatever slots remain after the last written value, up to the fixed
            // length of 210.
            for (; i < 210; i++)
                gMapArrayParams[i] = 0;
            if (Shifrovka)
            {
                return false;
            }

            if (AccessGranted) return false;

            // WriteMapFile receives the name with the replaced extension, the full header and the
            // graph array, which may be null. A false result from it becomes the method's result.
            if (!WriteMapFile(lpMapFileName, gMapArrayParams, byte_graph))
                return false;

            return true;
        }

        /// <summary>
        /// Отрисовка карты в BMP из файла
        /// </summary>
        /// <param name="bmp">Битмап</param>
        /// <returns>Возщращает true в случае успешной отрисовки карты</returns>
        public override bool DrawMap(Bitmap bmp, int DeltaMapX, int DeltaMapY, SettingsForMaps CurrentConfigurationMap)
        {
            // A buffer size of -1 means "not set". Each of the three is taken from the settings
            // only when levelOfDetail equals the matching DetailLevel value.
            int SizeBuffer_FRpolygoneDb = -1;
            int SizeBuffer_FRpolylineDb = -1;
            int SizeBuffer_FRpointersDb = -1;

            if (CurrentConfigurationMap.levelOfDetail == CurrentConfigurationMap.DetailLevel10)
                SizeBuffer_FRpointersDb = CurrentConfigurationMap.sizeBufferPointersDb;

            if (CurrentConfigurationMap.levelOfDetail == CurrentConfigurationMap.DetailLevel40)
                SizeBuffer_FRpolylineDb = CurrentConfigurationMap.sizeBufferPolylineDb;

            if (CurrentConfigurationMap.levelOfDetail == CurrentConfigurationMap.DetailLevel80)
                SizeBuffer_FRpolygoneDb = CurrentConfigurationMap.sizeBufferPlygoneDb;

            int DeltaMouseX = CurrentConfigurationMap.DeltaMouseX;
            int DeltaMouseY = CurrentConfigurationMap.DeltaMouseY;

            int ScanLevelByZoom = 1;
            // ZoomRatio is the number of map units per pixel. Every conversion below divides or
            // multiplies by it, so a zero result aborts the draw.
            double ZoomRatio = StepY / (CurrentConfigurationMap.MeinZoom * Math.PI);
            if (ZoomRatio == 0) return false;

            // The scan level is the count of leading SectionLengths entries that are at least
            // ZoomRatio, from 1 to 13. If only the first three entries are ≥ ZoomRatio, the level
            // is 3. If even the first is smaller, the level stays 1.
            for (int j = 0; j < 13; j++) { if (ZoomRatio <= SectionLengths[j]) ScanLevelByZoom = j + 1; else break; }

            // The computed level is kept for the symbol, text and area passes. SmoothScroll forces
            // level 20 only for the four passes that take ScanLevelByZoom.
            int ScanLevelByZoom_real = ScanLevelByZoom;
            if (CurrentConfigurationMap.SmoothScroll) ScanLevelByZoom = 20;

            // These lists are filled by the first four passes and read by the last three, so the
            // pass order in DrawMap matters.
            List<DrawableObject> LooadedPolylines = new List<DrawableObject>();
            List<DrawableObject> LooadedPolygons = new List<DrawableObject>();
            List<DrawableObject> LooadedPoints = new List<DrawableObject>();

            long nRight = 0, nTop = 0, nLeft = 0, nBottom = 0, nRight1 = 0, nTop1 = 0, nLeft1 = 0, nBottom1 = 0;
            int DeltaWidth = bmp.Width;
            int DeltaHeight = bmp.Height;

            // Two screen rectangles are built in pixels. nRight..nTop is the x range and
            // nLeft..nBottom the y range of the first; the fields ending in 1 form the second.
            // With no pan, both cover the whole bitmap.
            if ((DeltaMapX == 0) && (DeltaMapY == 0))
            {
                nRight = nLeft = nRight1 = nLeft1 = 0;
                nTop = nTop1 = DeltaWidth;
                nBottom = nBottom1 = DeltaHeight;
            }
            else
            {
                // A pan to the left exposes the right edge: with width 800 and DeltaMapX -50, x
                // runs from 750 to 800. Otherwise x runs from 0 to DeltaMapX. The first rectangle
                // always spans the full height.
                if (DeltaMapX < 0)
                {
                    nRight = DeltaWidth + DeltaMapX; nLeft = 0;
                    nTop = DeltaWidth; nBottom = DeltaHeight;
                }
                else
                {
                    nRight = 0; nLeft = 0; nTop = DeltaMapX; nBottom = DeltaHeight;
                }

                // The second rectangle spans the full width. A negative DeltaMapY gives y from
                // height + DeltaMapY to height; otherwise y runs from 0 to DeltaMapY.
                if (DeltaMapY < 0)
                {
                    nRight1 = 0; nLeft1 = DeltaHeight + DeltaMapY;
                    nTop1 = DeltaWidth; nBottom1 = DeltaHeight;
                }
                else
                {
                    nRight1 = 0; nLeft1 = 0; nTop1 = DeltaWidth; nBottom1 = DeltaMapY;
                }
            }

            // The rectangles are shifted by the mouse offset and then scaled into map units. This
            // is the same conversion InversePoint applies to a single pixel.
            nRight -= DeltaMouseX; nRight1 -= DeltaMouseX;
            nTop -= DeltaMouseX; nTop1 -= DeltaMouseX;

            nLeft -= DeltaMouseY; nLeft1 -= DeltaMouseY;
            nBottom -= DeltaMouseY; nBottom1 -= DeltaMouseY;

            nRight = (long)(nRight * ZoomRatio); nRight1 = (long)(nRight1 * ZoomRatio);
            nTop = (long)(nTop * ZoomRatio); nTop1 = (long)(nTop1 * ZoomRatio);
            nLeft = (long)(nLeft * ZoomRatio); nLeft1 = (long)(nLeft1 * ZoomRatio);
            nBottom = (long)(nBottom * ZoomRatio); nBottom1 = (long)(nBottom1 * ZoomRatio);

            // The Graphics object is disposed when the using block ends, including on each early
            // return from a failed pass.
            using (Graphics g = Graphics.FromImage(bmp))
            {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TextRenderingHint = TextRenderingHint.AntiAlias;
            g.PixelOffsetMode = PixelOffsetMode.HighSpeed;

            bool flModeIsometry = false;
            bool flModePerspective = false;
            switch (CurrentConfigurationMap.typeMode3D)
            {
                case TypeMode3D.ModeIsometry: flModeIsometry = true; break;
                case TypeMode3D.ModePerspective: flModePerspective = true; break;
            }
            // All three values scale OffsetX by 1 / ZoomRatio. If OffsetX / ZoomRatio is 0.002,
            // TrueScale is (int)2, which is below 3, so both 3D modes are switched off and the map
            // is drawn flat.
            int TrueScale = (int)(1000 * OffsetX / ZoomRatio);
            int BaseScale = (int)(300 * OffsetX / ZoomRatio);
            double BaseZoom = 3 * OffsetX / ZoomRatio;
            int BaseWidth = bmp.Width / 2;
            int BaseHeight = bmp.Height / 2;

            if (TrueScale < 3)
            {
                flModeIsometry = false;
                flModePerspective = false;
            }

            // Passes run in a fixed order and stop at the first false, which leaves the bitmap
            // partly drawn. The three loading passes take the map-unit rectangles and a buffer
            // size; DrawLayerBasic takes the buffer size but no rectangles.
            if (!DrawLayerFull(g, ScanLevelByZoom, ZoomRatio, CurrentConfigurationMap, LooadedPolylines, BaseWidth, BaseHeight, BaseZoom, flModeIsometry, flModePerspective, TrueScale, BaseScale, nRight, nTop, nLeft, nBottom, nRight1, nTop1, nLeft1, nBottom1, SizeBuffer_FRpolylineDb)) return false;
            if (!DrawLayerBounds(g, ScanLevelByZoom, ZoomRatio, CurrentConfigurationMap, LooadedPolygons, nRight, nTop, nLeft, nBottom, nRight1, nTop1, nLeft1, nBottom1, SizeBuffer_FRpolygoneDb)) return false;
            if (!DrawLayerBasic(g, ScanLevelByZoom, ZoomRatio, CurrentConfigurationMap, LooadedPolylines, BaseWidth, BaseHeight, BaseZoom, flModeIsometry, flModePerspective, TrueScale, BaseScale, SizeBuffer_FRpolylineDb)) return false;
            if (!DrawLayerTiles(g, ScanLevelByZoom, ScanLevelByZoom_real, ZoomRatio, CurrentConfigurationMap, LooadedPoints, nRight, nTop, nLeft, nBottom, nRight1, nTop1, nLeft1, nBottom1, SizeBuffer_FRpointersDb)) return false;
            if (!DrawSymbolLayer(g, ScanLevelByZoom_real, CurrentConfigurationMap, LooadedPolylines)) return false;
            if (!DrawTextLayer(g, ScanLevelByZoom_real, CurrentConfigurationMap, LooadedPolygons)) return false;
            if (!DrawAreaLayer(g, ScanLevelByZoom_real, CurrentConfigurationMap, LooadedPoints)) return false;
            return true;
            }
        }

        /// <summary>
        /// Конвертирование координат точек из картографических в пиксельные заранее зная ширину карты
        /// </summary>
        /// <param name="InPoints">Входные координаты точек картографическия</param>
        /// <param name="OutPoints">Выходные координаты точек пиксельные</param>
        /// <returns>true - успешно, если координаты входят в карту, false - координаты не входят</returns>
        public override bool PointInMap(PointDouble InPoints, PointDouble OutPoints, SettingsForMaps CurrentConfigurationMap)
        {
            // Projects the point relative to the WestBound/NorthBound corner, divides by ZoomRatio
            // and adds the mouse offset. The result is true for any point once ZoomRatio is
            // nonzero, because no bounds test is made.
            double Lng = InPoints.Longitude;
            double Lat = InPoints.Latitude;

            double ZoomRatio = StepY / (CurrentConfigurationMap.MeinZoom * Math.PI);
            if (ZoomRatio == 0) return false;
            // ConvertToProjection overwrites the local copies Lng and Lat in place through ref;
            // the input object is only read.
            ConvertToProjection(ref Lng, ref Lat, 0, 0, WestBound, NorthBound, VectorMapProjection.LatLonProjection);
            OutPoints.Longitude = Lng / ZoomRatio + CurrentConfigurationMap.DeltaMouseX;
            OutPoints.Latitude = Lat / ZoomRatio + CurrentConfigurationMap.DeltaMouseY;

            return true;
        }

        /// <summary>
        /// Конвертирование координат точек из картографических в пиксельные заранее зная ширину карты
        /// </summary>
        /// <param name="Lng">Входные координаты точек картографическия</param>
        /// <param name="OutPoints">Выходные координаты точек пиксельные</param>
        /// <returns>true - успешно, если координаты входят в карту, false - координаты не входят</returns>
        public override bool PointInMap(double Lat, double Lng, PointDouble OutPoints, SettingsForMaps CurrentConfigurationMap)
        {
            // The latitude comes before the longitude in this signature. Both are value
            // parameters, so the projection changes only local copies.
            double ZoomRatio = StepY / (CurrentConfigurationMap.MeinZoom * Math.PI);
            if (ZoomRatio == 0) return false;
            ConvertToProjection(ref Lng, ref Lat, 0, 0, WestBound, NorthBound, VectorMapProjection.LatLonProjection);
            OutPoints.Longitude = Lng / ZoomRatio + CurrentConfigurationMap.DeltaMouseX;
            OutPoints.Latitude = Lat / ZoomRatio + CurrentConfigurationMap.DeltaMouseY;

            return true;
        }

        /// <summary>
        /// Конвертирование координат точек из картографических в пиксельные заранее зная ширину карты
        /// </summary>
        /// <param name="Lng">Входные координаты точек картографическия</param>
        /// <param name="OutPoints">Выходные координаты точек пиксельные</param>
        /// <returns>true - успешно, если координаты входят в карту, false - координаты не входят</returns>
        public override bool PointInMap(double Lat, double Lng, ref PointF OutPoints, SettingsForMaps CurrentConfigurationMap)
        {
            // Writes through a ref PointF, so the double result is narrowed to float precision.
            double ZoomRatio = StepY / (CurrentConfigurationMap.MeinZoom * Math.PI);
            if (ZoomRatio == 0) return false;
            ConvertToProjection(ref Lng, ref Lat, 0, 0, WestBound, NorthBound, VectorMapProjection.LatLonProjection);
            OutPoints.X = (float)(Lng / ZoomRatio + CurrentConfigurationMap.DeltaMouseX);
            OutPoints.Y = (float)(Lat / ZoomRatio + CurrentConfigurationMap.DeltaMouseY);

            return true;
        }

        /// <summary>
        /// Конвертирование координат точек из картографических в пиксельные заранее зная ширину карты
        /// </summary>
        /// <param name="Lng">Входные координаты точек картографическия</param>
        /// <returns>true - успешно, если координаты входят в карту, false - координаты не входят</returns>
        public override bool PointInMap(double Lat, double Lng, ref double X, ref double Y, SettingsForMaps CurrentConfigurationMap)
        {
            // Results are returned through the ref X and Y parameters; on a false return they are
            // left unchanged.
            double ZoomRatio = StepY / (CurrentConfigurationMap.MeinZoom * Math.PI);
            if (ZoomRatio == 0) return false;
            ConvertToProjection(ref Lng, ref Lat, 0, 0, WestBound, NorthBound, VectorMapProjection.LatLonProjection);
            X = Lng / ZoomRatio + CurrentConfigurationMap.DeltaMouseX;
            Y = Lat / ZoomRatio + CurrentConfigurationMap.DeltaMouseY;

            return true;
        }

        /// <summary>
        /// Reverses the PointInMap scaling: subtract the mouse offset, multiply by ZoomRatio, then
        /// pass the values to NormalizeLatLng. For pixel x 400, DeltaMouseX 100 and ZoomRatio 0.5,
        /// the value before normalization is (400 - 100) * 0.5 = 150. The first parameter receives
        /// the result.
        /// </summary>
        public override bool InversePoint(PointDouble OutPoints, PointDouble InPoints, SettingsForMaps CurrentConfigurationMap)
        {
            double ZoomRatio = StepY / (CurrentConfigurationMap.MeinZoom * Math.PI);
            if (ZoomRatio == 0) return false;

            double Lng = (InPoints.Longitude - CurrentConfigurationMap.DeltaMouseX) * ZoomRatio;
            double Lat = (InPoints.Latitude - CurrentConfigurationMap.DeltaMouseY) * ZoomRatio;

            NormalizeLatLng(ref Lng, ref Lat);

            OutPoints.Longitude = Lng;
            OutPoints.Latitude = Lat;

            return true;
        }

        /// <summary>
        /// InX and InY are reused as the working values. The pixel x becomes the longitude and the
        /// pixel y becomes the latitude.
        /// </summary>
        public override bool InversePoint(PointDouble OutPoints, double InX, double InY, SettingsForMaps CurrentConfigurationMap)
        {
            double ZoomRatio = StepY / (CurrentConfigurationMap.MeinZoom * Math.PI);
            if (ZoomRatio == 0) return false;

            InX = (InX - CurrentConfigurationMap.DeltaMouseX) * ZoomRatio;
            InY = (InY - CurrentConfigurationMap.DeltaMouseY) * ZoomRatio;
            NormalizeLatLng(ref InX, ref InY);
            OutPoints.Longitude = InX;
            OutPoints.Latitude = InY;

            return true;
        }

        /// <summary>
        /// Lat is declared before Lng, but Lng receives the x-derived value and Lat the y-derived
        /// one.
        /// </summary>
        public override bool InversePoint(ref double Lat, ref double Lng, double InX, double InY, SettingsForMaps CurrentConfigurationMap)
        {
            double ZoomRatio = StepY / (CurrentConfigurationMap.MeinZoom * Math.PI);
            if (ZoomRatio == 0) return false;

            InX = (InX - CurrentConfigurationMap.DeltaMouseX) * ZoomRatio;
            InY = (InY - CurrentConfigurationMap.DeltaMouseY) * ZoomRatio;
            NormalizeLatLng(ref InX, ref InY);
            Lng = InX;
            Lat = InY;
            return true;
        }
    }
}
