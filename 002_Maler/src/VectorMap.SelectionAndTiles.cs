using System;
using System.Drawing;
using GeoClasses;

namespace Maler
{
    public partial class VectorMap
    {
        #region Выбор объектов, зона карты, уровень детализации, плитки

        /// <summary>
        /// Метод FunctionSelectingObjects сравнивает координаты объектов карты и координату курсора мыши.
        /// Выводит строку с информацией об объекте, если курсор попал на объект.
        /// </summary>
        public override bool FunctionSelectingObjects(int bmpWidth, int bmpHeight, int MouseX, int MouseY, out string ObjectsInfo, SettingsVectorMaps CurrentConfigurationMap)
        {
            ObjectsInfo = "";
            // Data units per pixel, as in DrawMap; a zero scale ends the search before anything is
            // changed.
            double MetrsPerPix = CoefficientZoom / CurrentConfigurationMap.ZoomPi;
            if (MetrsPerPix == 0)
                return false;

            int typeMoveMap = CurrentConfigurationMap.levelOfDetail;
            int deltaX = CurrentConfigurationMap.DeltaMouseX;
            int deltaY = CurrentConfigurationMap.DeltaMouseY;
            int screenMouseX = MouseX;
            int screenMouseY = MouseY;

            // The same zoom index DrawMap uses: objects whose palette ZoomType is above it are not
            // drawn and so cannot be picked. The automatic level mode draws everything up to 20.
            int minMetrsPerPix = 1;
            for (int i = 0; i < MassZoom.Length; i++)
                if (MetrsPerPix <= MassZoom[i])
                    minMetrsPerPix = i + 1;
                else
                    break;
            if (CurrentConfigurationMap.AvtoMpRegim)
                minMetrsPerPix = 20;

            bool flagObjectFound = false;

            // The screen rectangle and the mouse in map units: map = (screen - delta) * MetrsPerPix.
            long leftBorder = (long)((0 - deltaX) * MetrsPerPix), rightBorder = (long)((bmpWidth - deltaX) * MetrsPerPix);
            long topBorder = (long)((0 - deltaY) * MetrsPerPix), bottomBorder = (long)((bmpHeight - deltaY) * MetrsPerPix);
            MouseX = (int)((MouseX - deltaX) * MetrsPerPix);
            MouseY = (int)((MouseY - deltaY) * MetrsPerPix);

            int iPointArrayInfo = CurrentConfigurationMap.IndexSelectPointers;
            int iPolylineArrayInfo = CurrentConfigurationMap.IndexSelectPolyline;
            int iPolygoneArrayInfo = CurrentConfigurationMap.IndexSelectPolygone;

            bool FunctionPointInfo = false;
            bool FunctionPolylineInfo = false;
            bool FunctionPolygoneInfo = false;

            // The stored selection is cleared; it is written back only for the object found now.
            if (CurrentConfigurationMap.IndexSelectPointers > -1)
            {
                CurrentConfigurationMap.IndexSelectPointers = -1;
                FunctionPointInfo = true;
            }
            if (CurrentConfigurationMap.IndexSelectPolyline > -1)
            {
                CurrentConfigurationMap.IndexSelectPolyline = -1;
                FunctionPolylineInfo = true;
            }
            if (CurrentConfigurationMap.IndexSelectPolygone > -1)
            {
                CurrentConfigurationMap.IndexSelectPolygone = -1;
                FunctionPolygoneInfo = true;
            }

            // A selection made on another detail level points into other arrays.
            if (CurrentConfigurationMap.LevelSelectPointers != typeMoveMap)
                iPointArrayInfo = -1;
            if (CurrentConfigurationMap.LevelSelectPolyline != typeMoveMap)
                iPolylineArrayInfo = -1;
            if (CurrentConfigurationMap.LevelSelectPolygone != typeMoveMap)
                iPolygoneArrayInfo = -1;

            CurrentConfigurationMap.LevelSelectPolygone = typeMoveMap;
            CurrentConfigurationMap.LevelSelectPolyline = typeMoveMap;
            CurrentConfigurationMap.LevelSelectPointers = typeMoveMap;

            ///////////////////////////////////////////// Просмотр точечных объектов

            string strPointName = "";
            int PointOffset = CounterIntMassPointers[typeMoveMap];

            if (CurrentConfigurationMap.EnableDisableMalerPoi)
            {
                int[] points = IntArrayPointers[typeMoveMap];
                InfoObject[] typesObjects = DataInfPointers[typeMoveMap];
                bool isPointSelected = false;
                // Point records are DefineCountPointers (10) ints each, so j/10 is the object index.
                for (int j = 0; j < PointOffset; j += DefineCountPointers)
                {
                    if (flagObjectFound)
                        break;

                    PaletteInfo point = PaletteInfoArray.PointPalItems[typesObjects[j / 10].IndexObject];
                    if (point.ZoomType > minMetrsPerPix)
                        continue;

                    int x = points[j + 8];
                    int y = points[j + 9];
                    if (!(x >= leftBorder) || !(x <= rightBorder) || !(y >= topBorder) || !(y <= bottomBorder))
                        continue;

                    x = (int)(x / MetrsPerPix) + deltaX;
                    y = (int)(y / MetrsPerPix) + deltaY;

                    // The hit box is strictly inside 8 pixels of the symbol centre on each axis.
                    if (screenMouseX <= x - 8 || screenMouseX >= x + 8 || screenMouseY <= y - 8 || screenMouseY >= y + 8)
                        continue;

                    isPointSelected = true;

                    // A second click on the shown object toggles its info off.
                    FunctionPointInfo = !(FunctionPointInfo && iPointArrayInfo == j / 10);
                    iPointArrayInfo = j / 10;
                    strPointName = SelectedObjectInfo(point, points, j, StringArrayPointers[typeMoveMap], AllInfArrayPointers[typeMoveMap], j / 10, MassCharFROMPointers);
                }

                if (isPointSelected)
                {
                    CurrentConfigurationMap.IndexSelectPointers = iPointArrayInfo;
                    flagObjectFound = true;
                }
            }

            ///////////////////////////////////////////// Просмотр линейных объектов

            string strPolylineName = "";
            int PolylineOffset = CounterIntMassPolyline[typeMoveMap];
            bool isPolylineSelected = false;

            int[] polylines = IntArrayPolyline[typeMoveMap];
            InfoObject[] polylineTypes = DataInfPolyline[typeMoveMap];
            int p = 0, selectedPolyline = 0, selectedPolylineOffset = 0;
            for (int j = 0; j < PolylineOffset; p++)
            {
                if (flagObjectFound)
                    break;

                int polyline_length = polylines[j + 1];
                PaletteInfo polyline = PaletteInfoArray.PolylinePalItems[polylineTypes[p].IndexObject];
                if (polyline.ZoomType <= minMetrsPerPix)
                {
                    int x1 = polylines[j + 4];
                    int y1 = polylines[j + 5];
                    int x2 = polylines[j + 6];
                    int y2 = polylines[j + 7];
                    if (x1 <= rightBorder && x2 >= leftBorder && y1 <= bottomBorder && y2 >= topBorder)
                    {
                        int x1k = polylines[j + 8];
                        int y1k = polylines[j + 9];
                        // Side codes of the visible box: 1 left, 4 right, 2 top, 8 bottom. A segment
                        // is tested only when its two ends share no side.
                        int coordFlag = 0;
                        if (x1k < leftBorder) coordFlag |= 1; else if (x1k >= rightBorder) coordFlag |= 4;
                        if (y1k < topBorder) coordFlag |= 2; else if (y1k >= bottomBorder) coordFlag |= 8;

                        x1k = (int)(x1k / MetrsPerPix) + deltaX;
                        y1k = (int)(y1k / MetrsPerPix) + deltaY;

                        for (int i = 1; i < polyline_length; i++)
                        {
                            int x2k = polylines[j + 8 + i * 2];
                            int y2k = polylines[j + 9 + i * 2];

                            int coordFlag2 = 0;
                            if (x2k < leftBorder) coordFlag2 |= 1; else if (x2k >= rightBorder) coordFlag2 |= 4;
                            if (y2k < topBorder) coordFlag2 |= 2; else if (y2k >= bottomBorder) coordFlag2 |= 8;

                            x2k = (int)(x2k / MetrsPerPix) + deltaX;
                            y2k = (int)(y2k / MetrsPerPix) + deltaY;

                            if ((coordFlag & coordFlag2) == 0)
                            {
                                // The hit threshold (squared) grows with the drawn line width.
                                double tempMinimalDistance = (polyline.Width / 2 + 3) * (polyline.Width / 2 + 3);
                                if (tempMinimalDistance > DistanceFromPointToLineSegment(x1k, y1k, x2k, y2k, screenMouseX, screenMouseY))
                                {
                                    // The last hit in data order wins.
                                    isPolylineSelected = true;
                                    selectedPolyline = p;
                                    selectedPolylineOffset = j;
                                }
                            }

                            x1k = x2k;
                            y1k = y2k;
                            coordFlag = coordFlag2;
                        }
                    }
                }
                // A polyline record takes 3 ints per point plus the 8-int header, as in DrawPolyLine.
                j += polyline_length * 3 + 8;
            }

            if (isPolylineSelected)
            {
                PaletteInfo polyline = PaletteInfoArray.PolylinePalItems[polylineTypes[selectedPolyline].IndexObject];
                CurrentConfigurationMap.IndexSelectPolyline = selectedPolyline;
                flagObjectFound = true;
                FunctionPolylineInfo = !(FunctionPolylineInfo && iPolylineArrayInfo == selectedPolyline);
                strPolylineName = SelectedObjectInfo(polyline, polylines, selectedPolylineOffset, StringArrayPolyline[typeMoveMap], AllInfArrayPolyline[typeMoveMap], selectedPolyline, MassCharFROMPolyline);
            }

            ///////////////////////////////////////////// Просмотр полигональных объектов

            string strPolygonName = "";
            int PolygoneOffset = CounterIntMassPolygone[typeMoveMap];
            bool isPolygonSelected = false;
            int polygoneArrayInfo = 0;
            int polygonArrayInfoMemory = 0;

            int[] polygones = IntArrayPolygone[typeMoveMap];
            InfoObject[] polygoneTypes = DataInfPolygone[typeMoveMap];

            int plainPolygone = PolygoneOffset;
            int plainPolygoneOffset = 0;
            int polygone_length = 0;
            // Polygon records: 8 header ints, then polygone_length coordinate pairs.
            for (int i = 0, offset = 0; offset < PolygoneOffset; i++, offset += polygone_length * 2 + 8)
            {
                if (flagObjectFound)
                    break;

                polygone_length = polygones[offset + 1];
                PaletteInfo polygone = PaletteInfoArray.PolygonePalItems[polygoneTypes[i].IndexObject];
                if (polygone.ZoomType > minMetrsPerPix)
                    continue;

                int x1min = polygones[offset + 4];
                int y1min = polygones[offset + 5];
                int x2max = polygones[offset + 6];
                int y2max = polygones[offset + 7];
                // если полигон лежит вне экрана, то пропускаем
                if (!(x1min <= rightBorder && x2max >= leftBorder && y1min <= bottomBorder && y2max >= topBorder))
                    continue;
                if (MouseX <= x1min || MouseX >= x2max || MouseY <= y1min || MouseY >= y2max)
                    continue;

                // Polygons 10 pixels or smaller in both directions do not capture the cursor.
                if ((int)(x2max / MetrsPerPix) - (int)(x1min / MetrsPerPix) <= 10 && (int)(y2max / MetrsPerPix) - (int)(y1min / MetrsPerPix) <= 10)
                    continue;

                // если курсор внутри полигона, то записываем его номер
                if (pointInsidePolygon(screenMouseX, screenMouseY, offset, polygone_length, polygones, CurrentConfigurationMap) == ePointToPoly.OUTSIDE)
                    continue;

                if (!EstVnutrenniiPolygoni)
                {
                    isPolygonSelected = true;
                    polygoneArrayInfo = i;
                    polygonArrayInfoMemory = offset;
                }
                // With inner polygons on the map, a hit on an outer polygon selects it (and is
                // remembered when the next record is outer too); a hit on an inner polygon falls back
                // to the remembered one, or clears the selection. Later hits override earlier ones.
                else if (!polygoneTypes[i].innerPolygon)
                {
                    isPolygonSelected = true;
                    polygoneArrayInfo = i;
                    polygonArrayInfoMemory = offset;
                    if (offset + polygone_length * 2 + 8 < PolygoneOffset && !polygoneTypes[i + 1].innerPolygon)
                    {
                        plainPolygone = i;
                        plainPolygoneOffset = offset;
                    }
                }
                else if (plainPolygone == PolygoneOffset)
                {
                    isPolygonSelected = false;
                }
                else
                {
                    isPolygonSelected = true;
                    polygoneArrayInfo = plainPolygone;
                    polygonArrayInfoMemory = plainPolygoneOffset;
                }
            }

            if (isPolygonSelected)
            {
                FunctionPolygoneInfo = !(FunctionPolygoneInfo && iPolygoneArrayInfo == polygoneArrayInfo);
                CurrentConfigurationMap.IndexSelectPolygone = polygoneArrayInfo;
                PaletteInfo polygone = PaletteInfoArray.PolygonePalItems[polygoneTypes[polygoneArrayInfo].IndexObject];
                strPolygonName = SelectedObjectInfo(polygone, polygones, polygonArrayInfoMemory, StringArrayPolygone[typeMoveMap], AllInfArrayPolygone[typeMoveMap], polygoneArrayInfo, MassCharFROMPolygone);
            }

            // Only one kind is found in practice: flagObjectFound stops the later searches.
            ObjectsInfo = strPointName + strPolylineName + strPolygonName;

            // false only when every kind of info is toggled off.
            if (!FunctionPointInfo && !FunctionPolylineInfo && !FunctionPolygoneInfo)
                return false;
            return true;
        }

        /// <summary>
        /// Text of a picked object: palette name, label, the record's StreetDesc/Text/Mark, the city
        /// of the record and the object's row of the map's SQLite base (ExtDbIdx). Any failure gives
        /// an empty text.
        /// </summary>
        private string SelectedObjectInfo(PaletteInfo palette, int[] data, int offset, string[] labels, string[] allInfs, int index, string tableDb)
        {
            string info, buf;
            try
            {
                string label = labels[index], allInf = allInfs[index];
                info = String.Format("Объект: {0}", palette.Label);
                if (label.Length > 0)
                    info += String.Format("\n{0}", TrimOverhead(label));
                if (ExtractNameComponent(allInf, MassCharStreetDesc, out buf))
                    info += String.Format("\n{0}", buf);
                if (ExtractNameComponent(allInf, MassCharText, out buf))
                    info += String.Format("\n{0}", buf);
                if (ExtractNameComponent(allInf, MassCharMark, out buf))
                    info += String.Format("\n{0}", buf);
                // The low 16 bits of the third header int are the city index.
                info = AddCityIndexstring(data[offset + DefineCityIdx] & 0xffff, info);
                if (ExtractNameComponent(allInf, MassCharExtDbIdx, out buf) && abstractDBLoader != null)
                {
                    info += String.Format("\nID = {0}", buf);
                    buf = abstractDBLoader.GetInfoByObjectId(strPathSQLite, MassCharSELECT, tableDb, buf);
                    if (!String.IsNullOrEmpty(buf))
                        info += String.Format("\n{0}", buf);
                }
                return info + "\n";
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Метод InsideCard определяет, находится ли точка внутри полигонов границы карты (тип 75):
        /// 1 - внутри, 0 - снаружи, 2 - у карты нет таких полигонов или масштаб нулевой.
        /// </summary>
        public override int InsideCard(double Lat, double Lon, SettingsVectorMaps CurrentConfigurationMap)
        {
            double longitude = 0, latitude = 0;
            // The point in screen pixels, the space pointInsidePolygon works in.
            if (!GeoToScreen(Lat, Lon, ref longitude, ref latitude, CurrentConfigurationMap))
                return 2;
            int levelOfDetail = CurrentConfigurationMap.levelOfDetail;
            // The level is clamped into MinMpLavel..MaxMpLavel before indexing.
            if (MaxMpLavel < levelOfDetail) levelOfDetail = MaxMpLavel;
            if (MinMpLavel > levelOfDetail) levelOfDetail = MinMpLavel;

            // If the current level has no boundary, the most detailed level that has one answers.
            if (CountBoundaryMaps[levelOfDetail] == 0)
                for (levelOfDetail = MaxMpLavel; MinMpLavel <= levelOfDetail && CountBoundaryMaps[levelOfDetail] == 0; levelOfDetail--) ;
            if (levelOfDetail < MinMpLavel)
                return 2;

            int[] levelAllPoint = IntArrayPolygone[levelOfDetail];
            int[] levelOffsets = MassBoundaryMaps[levelOfDetail];
            for (int j = 0; j < CountBoundaryMaps[levelOfDetail]; j++)
            {
                int offset = levelOffsets[j]; // смещение полигона в данных
                if (pointInsidePolygon(longitude, latitude, offset, levelAllPoint[offset + 1], levelAllPoint, CurrentConfigurationMap) != ePointToPoly.OUTSIDE)
                    return 1;
            }
            return 0;
        }

        /// <summary>
        /// Точка внутри габаритов карты (границы строгие, как в MapMatchingAlgorithmReportStreets).
        /// </summary>
        public override bool InsideCard(double Lat, double Lon)
        {
            return HandleInXmax > Lon && Lon > HandleInXmin && Lat > HandleInYmin && Lat < HandleInYmax;
        }

        /// <summary>
        /// Метод SetParameters устанавливает выбранный уровень детализации. Уровень вне 0..9 включает
        /// автоматический режим: берётся уровень, масштаб которого (MassNumberOfLayers, метры в
        /// сантиметре) не крупнее MeterPerCentimeter.
        /// </summary>
        public override bool SetParameters(SettingsVectorMaps CurrentConfigurationMap)
        {
            double MetrsPerPix = CoefficientZoom / CurrentConfigurationMap.ZoomPi;
            if (0 > CurrentConfigurationMap.levelOfDetail || CurrentConfigurationMap.levelOfDetail > 9)
            {
                CurrentConfigurationMap.AvtoMpRegim = true;
                CurrentConfigurationMap.levelOfDetail = MinMpLavel;
                if (MinMpLavel != MaxMpLavel)
                {
                    // The search runs from the last level down and takes the first one not above
                    // MeterPerCentimeter, clamped into the loaded range.
                    for (int i = NumberOfLayers - 1; 0 <= i; i--)
                        if (MassNumberOfLayers[i] <= CurrentConfigurationMap.MeterPerCentimeter)
                        {
                            int level = i;
                            if (MaxMpLavel < level) level = MaxMpLavel;
                            if (MinMpLavel > level) level = MinMpLavel;
                            CurrentConfigurationMap.levelOfDetail = level;
                            break;
                        }
                }
            }
            else CurrentConfigurationMap.AvtoMpRegim = false;

            // The level is already set when this returns false; false reports only a zero scale.
            return MetrsPerPix != 0;
        }

        /// <summary>
        /// Метод DrawTileMap рисует плитку PartX, PartY уровня PartZoom (сферический Меркатор, 2^PartZoom
        /// плиток по оси) в PartImage.
        /// </summary>
        public override bool DrawTileMap(int PartX, int PartY, int PartZoom, Bitmap PartImage, SettingsVectorMaps settingsForMaps)
        {
            bool res = false;
            if (PartZoom < 1)
                return res;

            // div = 2^PartZoom tiles per axis.
            int div = 1;
            for (int zoom = 0; zoom < PartZoom; zoom++)
                div *= 2;
            if ((PartX > div) || (PartY > div))
                return res;

            double I = div * PartImage.Width;
            double J = div * PartImage.Height;
            double leftBorder = 360.0 / div * PartX - 180;
            double rightBorder = 360.0 / div * (PartX + 1) - 180;
            // Tile rows to latitudes with the inverse Mercator formula lat = 2*atan(exp(y)) - π/2.
            double bottomBorder = (J / 2d - (PartY + 1) * PartImage.Height) / (I / TwoPi);
            bottomBorder = (2 * Math.Atan(Math.Exp(bottomBorder)) - PiDev2) * GradDevPi;
            double topBorder = (J / 2d - PartY * PartImage.Height) / (I / TwoPi);
            topBorder = (2 * Math.Atan(Math.Exp(topBorder)) - PiDev2) * GradDevPi;

            Graphics graph = Graphics.FromImage(PartImage);
            graph.Clear(Color.White);
            // Tiles outside the map stay white and report false.
            if ((leftBorder > HandleInXmax) || (rightBorder < HandleInXmin) || (bottomBorder > HandleInYmax) || (topBorder < HandleInYmin))
                return res;

            double coefGradInM = (rightBorder - leftBorder) / PartImage.Width;

            // The map is drawn 70 pixels larger on every side and placed at -70,-70, so objects
            // crossing the tile edges match the neighbouring tiles.
            Bitmap secondPart = new Bitmap(PartImage.Width + 2 * 70, PartImage.Height + 2 * 70);

            // PointIndices (metres per centimetre of tile zooms 20..1) is indexed by 20 - PartZoom.
            if (PartZoom < 21)
            {
                SettingsVectorMaps config = new SettingsVectorMaps();
                config.typeMode3D = settingsForMaps.typeMode3D;
                config.DeltaMouseX = 0;
                config.DeltaMouseY = 0;
                config.Zoom = ZoomConverter(coefGradInM);
                config.MeterPerCentimeter = PaletteInfoArray.PointIndices[20 - PartZoom];
                // A level of -1 makes SetParameters choose the level from MeterPerCentimeter.
                config.levelOfDetail = -1;
                SetParameters(config);

                PointDouble mouse = new PointDouble();
                GeoToScreen(new PointDouble() { Longitude = leftBorder, Latitude = topBorder }, mouse, config);

                // The tile's top-left corner lands at pixel (70,70) of the enlarged image.
                config.DeltaMouseX -= (int)mouse.Longitude - 70;
                config.DeltaMouseY -= (int)mouse.Latitude - 70;
                config.EnableDisableMalerPoi = true;

                res = DrawMap(secondPart, 0, 0, config);
            }
            graph.DrawImage(secondPart, -70, -70);
            return res;
        }

        /// <summary>
        /// Метод ZoomConverter переводит количество градусов долготы на пиксел в зум карты.
        /// </summary>
        public override double ZoomConverter(double GradNaPix)
        {
            double longitude = HandleInXmax;
            double latitude = HandleInYmax;
            cGeoCoordinatesToDataArray[(int)MapProjection.LatLonProjection](ref longitude, ref latitude);

            // Inverse of units per pixel = CoefficientZoom/(zoom*π), with the map's data units per
            // degree of longitude times GradNaPix.
            return (HandleInXmax - HandleInXmin) * CoefficientZoom / longitude / GradNaPix / Math.PI;
        }

        /// <summary>
        /// Градусы долготы на пиксел при текущем зуме (обратное к ZoomConverter(double)).
        /// </summary>
        public override double GetDegreePerPixel(SettingsVectorMaps CurrentConfigurationMap)
        {
            double longitude = HandleInXmax;
            double latitude = HandleInYmax;
            cGeoCoordinatesToDataArray[(int)MapProjection.LatLonProjection](ref longitude, ref latitude);

            return (HandleInXmax - HandleInXmin) * CoefficientZoom / CurrentConfigurationMap.ZoomPi / longitude;
        }

        /// <summary>
        /// Зум, при котором полоса широт LatMin..LatMax занимает Pix пикселов в текущей проекции.
        /// </summary>
        public override double ZoomConverter(double LatMin, double LatMax, double Pix)
        {
            double x1 = HandleInXmin, y1 = LatMin, x2 = HandleInXmin, y2 = LatMax;
            cGeoCoordinatesToDataArray[(int)ProjectionMercatorFlag](ref x1, ref y1);
            cGeoCoordinatesToDataArray[(int)ProjectionMercatorFlag](ref x2, ref y2);

            double dy = Math.Abs(y1 - y2);
            if (dy == 0)
                return 0;
            // Screen distance = data distance * zoom * π / CoefficientZoom (see GeoToScreen).
            return CoefficientZoom * Pix / (dy * Math.PI);
        }

        #endregion

        #region Экранные координаты в географические, смена проекции

        public override bool ScreenToGeo(PointDouble OutPoints, double InX, double InY, SettingsVectorMaps CurrentConfigurationMap)
        {
            double temp = CoefficientZoom / CurrentConfigurationMap.ZoomPi;
            if (temp == 0) return false;

            // InX and InY are by-value parameters reused as scratch.
            InX = (InX - CurrentConfigurationMap.DeltaMouseX) * temp;
            InY = (InY - CurrentConfigurationMap.DeltaMouseY) * temp;
            cDataArrayToGeoCoordinates[(int)ProjectionMercatorFlag](ref InX, ref InY);
            OutPoints.Longitude = InX;
            OutPoints.Latitude = InY;
            return true;
        }

        /// <summary>
        /// Lat and Lng are assigned only after the scale check; on false they keep the caller's values.
        /// </summary>
        public override bool ScreenToGeo(ref double Lat, ref double Lng, double InX, double InY, SettingsVectorMaps CurrentConfigurationMap)
        {
            double temp = CoefficientZoom / CurrentConfigurationMap.ZoomPi;
            if (temp == 0) return false;

            InX = (InX - CurrentConfigurationMap.DeltaMouseX) * temp;
            InY = (InY - CurrentConfigurationMap.DeltaMouseY) * temp;
            cDataArrayToGeoCoordinates[(int)ProjectionMercatorFlag](ref InX, ref InY);
            Lng = InX;
            Lat = InY;
            return true;
        }

        /// <summary>
        /// Установить новый тип проекции карты: данные пересчитываются с прежними масштабом и границами.
        /// </summary>
        public override bool ChangeProjection(MapProjection TypeProjections)
        {
            return TranslationMaps(CoefficientMass, CosinusAlfa, HandleInXmin, HandleInYmax, TypeProjections);
        }

        #endregion
    }
}
