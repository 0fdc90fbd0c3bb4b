/*
 * Hit-tests the mouse against a vector map stored as flat per-level int arrays, tests geographic
 * points against polygons, chooses a level of detail, and renders square map tiles.
 * FunctionSelectingObjects converts the visible rectangle and the mouse into map units using
 * MetrsPerPix = StepY/(MeinZoom·π) and the DeltaMouse pan. It then scans points, polylines and
 * polygons of the current level in that order, and a hit of one kind stops the later scans.
 * Selection indexes and the level they belong to are kept in SettingsForMaps between calls so that
 * a second hit on the same object toggles. PartitionMap derives a Web Mercator tile's bounds,
 * builds its own configuration through ZoomConverter and SetParameters, and draws through DrawMap
 * with a 70-pixel margin.
 */
using System;
using System.Drawing;
using App.Loader;
using Maler;

namespace Maler
{
    public partial class HandleMap : HandleMapAbstract
    {
        /// <summary>
        /// Метод FunctionSelectingObjects сравнивает координаты объектов карты и координату курсов мыши.
        /// Выводит лист формата string с информацией об объектах, если курсор попал внутрь объекта.
        /// </summary>
        /// <param name="bmpWidth">Ширина карты</param>
        /// <param name="bmpHeight">Высота карты</param>
        /// <param name="MouseX">Текущая позиция мыши</param>
        /// <param name="MouseY">Текущая позиция мыши</param>
        /// <param name="ObjectsInfo">Информация об объектах</param>
        /// <param name="CurrentConfigurationMap">Конфигурация карты</param>
        /// <returns></returns>
        public override bool FunctionSelectingObjects(int bmpWidth, int bmpHeight,
            int MouseX, int MouseY, out string ObjectsInfo,SettingsForMaps CurrentConfigurationMap)
        {
            // ObjectsInfo is assigned first because it is an out parameter and the method can
            // return early just below.
            ObjectsInfo = "";
            // Map units per screen pixel; every conversion below multiplies pixels by this value
            // or divides map coordinates by it. Only an exactly zero result stops the search.
            double MetrsPerPix = StepY / (CurrentConfigurationMap.MeinZoom * Math.PI);
            if (MetrsPerPix == 0)
                return false;

            // The level of detail indexes every per-level array used below.
            var typeMoveMap = CurrentConfigurationMap.levelOfDetail;
            int deltaX = CurrentConfigurationMap.DeltaMouseX;
            int deltaY = CurrentConfigurationMap.DeltaMouseY;
            int screenMouseX = MouseX;
            int screenMouseY = MouseY;

            // minMetrsPerPix ends up as the count of leading SectionLengths entries that are at
            // least MetrsPerPix, never below 1; the scan stops at the first smaller entry.
            // Example: entries 500, 200, 50 and MetrsPerPix 100 give 2. Objects whose palette
            // Metrs exceeds this value are skipped.
            var minMetrsPerPix = 1;
            for (var i = 0; i < 13; i++)
                if (MetrsPerPix <= SectionLengths[i])
                    minMetrsPerPix = i+1;
                else
                    break;
            // In 3D mode the threshold is fixed at 20 instead.
            if (CurrentConfigurationMap.Flag3DMap)
                minMetrsPerPix = 20;

            var flagObjectFound = false;

            // The bitmap rectangle is shifted by the pan and scaled into map units so it can be
            // compared with stored coordinates directly. Example: deltaX 100, MetrsPerPix 2 and
            // width 800 give left -200 and right 1400.
            long leftBorder = 0, topBorder = 0, rightBorder = bmpWidth, bottomBorder = bmpHeight;

            leftBorder -= deltaX;
            leftBorder = (long) (leftBorder*MetrsPerPix);

            rightBorder -= deltaX;
            rightBorder = (long) (rightBorder*MetrsPerPix);

            topBorder -= deltaY;
            topBorder = (long) (topBorder*MetrsPerPix);

            bottomBorder -= deltaY;
            bottomBorder = (long) (bottomBorder*MetrsPerPix);

            // The mouse is converted the same way for the polygon bounding-box test;
            // screenMouseX/Y keep the pixel values used by the hit tests in screen space.
            MouseX -= deltaX;
            MouseX = (int) (MouseX*MetrsPerPix);

            MouseY -= deltaY;
            MouseY = (int) (MouseY*MetrsPerPix);

            // Indexes selected by the previous call, read before the config fields are reset
            // below.
            int iPointArrayInfo = CurrentConfigurationMap.iPointArrayInfo;
            int iPolylineArrayInfo = CurrentConfigurationMap.iPolylineArrayInfo;
            int iPolygoneArrayInfo = CurrentConfigurationMap.iPolygoneArrayInfo;

            var FunctionPointInfo = false;
            var FunctionPolylineInfo = false;
            var FunctionPolygoneInfo = false;

            // A stored selection of any kind is cleared in the config and its flag starts true, so
            // if nothing of that kind is hit now the caller still gets true.
            if (CurrentConfigurationMap.iPointArrayInfo > -1)
            {
                CurrentConfigurationMap.iPointArrayInfo = -1;
                FunctionPointInfo = true;
            }

            if (CurrentConfigurationMap.iPolylineArrayInfo > -1)
            {
                CurrentConfigurationMap.iPolylineArrayInfo = -1;
                FunctionPolylineInfo = true;
            }

            if (CurrentConfigurationMap.iPolygoneArrayInfo > -1)
            {
                CurrentConfigurationMap.iPolygoneArrayInfo = -1;
                FunctionPolygoneInfo = true;
            }

            // A previous index only counts for toggling when it was recorded on the same level;
            // otherwise it is forced to -1 so it cannot match.
            if (CurrentConfigurationMap.iCurrentPointObjectArrayInfo != typeMoveMap)
                iPointArrayInfo = -1;

            if (CurrentConfigurationMap.iCurrentPolylineObjectArrayInfo != typeMoveMap)
                iPolylineArrayInfo = -1;

            if (CurrentConfigurationMap.iCurrentPolygoneObjectArrayInfo != typeMoveMap)
                iPolygoneArrayInfo = -1;

            // Records the current level so the next call can make the check above.
            CurrentConfigurationMap.iCurrentPolygoneObjectArrayInfo = typeMoveMap;
            CurrentConfigurationMap.iCurrentPolylineObjectArrayInfo = typeMoveMap;
            CurrentConfigurationMap.iCurrentPointObjectArrayInfo = typeMoveMap;

            string buf;

            ///////////////////////////////////////////// Просмотр пунктуальных объектов

            var strPointName = "";

            // Point records are 10 ints each: ID at offset 0, type in the low 16 bits of offset 2,
            // map x and y at offsets 8 and 9. j/10 is the point's index into the per-point lists.
            int PointOffset = LayerSizes[typeMoveMap];

            if (CurrentConfigurationMap.PointVisualization)
            {
                var points = ThirdIndexes[typeMoveMap];
                var typesObjects = TertiaryLists[typeMoveMap];
                var isPointSelected = false;
                // Every branch advances j by 10. flagObjectFound is only set after this loop, so
                // all points are scanned and the last one hit decides the text and the index.
                for (var j = 0; j < PointOffset;)
                {
                    if (flagObjectFound)
                        break;

                    // The palette entry gives both the scale threshold (Metrs) and the name that
                    // heads the text.
                    PaletteInfo point = PaletteInfoArray.PointPalItems[typesObjects[j / 10].typePalette];

                    if (point.Metrs > minMetrsPerPix)
                    {
                        j += 10;
                        continue;
                    }

                    int x = points[j + 8];
                    int y = points[j + 9];
                    // Points outside the visible rectangle in map units are dropped before any
                    // pixel conversion.
                    if ((!(x >= leftBorder) || !(x <= rightBorder) || (!(y >= topBorder) || !(y <= bottomBorder))))
                    {
                        j += 10;
                        continue;
                    }

                    // Back to screen pixels: map value / MetrsPerPix + pan, the inverse of the
                    // border conversion.
                    x = (int) (x/MetrsPerPix) + deltaX;
                    y = (int) (y/MetrsPerPix) + deltaY;

                    // The hit box is open on every side: the cursor must be less than 8 pixels
                    // from the point on both axes.
                    if (screenMouseX <= x - 8 || screenMouseX >= x + 8 || (screenMouseY <= y - 8 || screenMouseY >= y + 8))
                    {
                        j += 10;
                        continue;
                    }

                    isPointSelected = true;

                    // Toggle: hitting the point index that was shown last time on this level
                    // clears the flag; any other hit sets it.
                    if (FunctionPointInfo && iPointArrayInfo == j / 10)
                    {
                        FunctionPointInfo = false;
                    }
                    else
                    {
                        FunctionPointInfo = true;
                    }

                    iPointArrayInfo = j / 10;

                    // An exception while building the text leaves strPointName empty, but the
                    // selection index is still recorded.
                    try
                    {
                        strPointName = String.Format("Объект: {0}\nID = {1}\n", point.NameObject,
                            points[j]);
                        if (StyleTexts[typeMoveMap][j/10].Length > 0)
                            strPointName += string.Format("{0}\n", StyleTexts[typeMoveMap][j/10]);
                        if (TryResolvePath(GroupTexts[typeMoveMap][j/10], "Throughput", out buf))
                            strPointName += string.Format("{0}\n", buf);
                        if (TryResolvePath(GroupTexts[typeMoveMap][j/10], "Description", out buf))
                            strPointName += string.Format("{0}\n", buf);
                        if (TryResolvePath(GroupTexts[typeMoveMap][j/10], "CategoryRus", out buf))
                            strPointName += string.Format("{0}\n", buf);
                        if (TryResolvePath(GroupTexts[typeMoveMap][j/10], "NameObject", out buf))
                            strPointName += string.Format("{0}\n", buf);
                        // The low 16 bits of the type word select the label text appended by
                        // GetLabelText.
                        var typeObject = (points[j + 2] & 0xffff);
                        GetLabelText(typeObject, ref strPointName);
                        // The atlas link is added only when MapHeader exists and the object has a
                        // LinkOnMap value; a failure there appends an error line instead of
                        // dropping the whole text.
                        if (MapHeader != null)
                            if (TryResolvePath(GroupTexts[typeMoveMap][j/10], "LinkOnMap", out buf))
                                try
                                {
                                    buf = MapHeader.LinkOnMap(AltNameText, "Atlas", "Point", buf);
                                    if (!String.IsNullOrEmpty(buf))
                                        strPointName += string.Format("{0}\n", buf);
                                }
                                catch
                                {
                                    strPointName += string.Format("{0}\n", "Ошибка связи с Атласом");
                                }
                    }
                    catch
                    {
                        strPointName = "";
                    }
                    j += 10;
                }

                // Only now does a point hit stop the polyline and polygon scans.
                if (isPointSelected)
                {
                    CurrentConfigurationMap.iPointArrayInfo = iPointArrayInfo;
                    flagObjectFound = true;
                }
            }

            ///////////////////////////////////////////// Просмотр линейных объектов

            var strPolylineName = "";
            // Polyline record: ID at j, vertex count at j+1, type at j+2, bounding box x1,y1,x2,y2
            // at j+4..j+7, vertices as x,y pairs from j+8. p counts records and indexes the
            // per-polyline lists.
            int PolylineOffset = LayerOffsets[typeMoveMap];
            var isPolylineSelected = false;

            var polylines = SecondIndexes[typeMoveMap];
            var polylineTypes = SecondaryLists[typeMoveMap];
            int p = 0, selectedPolyline = 0, selectedPolylineOffset = 0;
            int polyline_length, x1, x2, y1, y2;
            double tempMinimalDistance;
            for (var j = 0; j < PolylineOffset; p++)
            {
                if (flagObjectFound)
                    break;

                polyline_length = polylines[j + 1];
                PaletteInfo polyline = PaletteInfoArray.PolylinePalItems[polylineTypes[p].typePalette];
                // Filtered polylines still advance j at the bottom of the loop.
                if (polyline.Metrs <= minMetrsPerPix)
                {
                    x1 = polylines[j + 4];
                    y1 = polylines[j + 5];
                    x2 = polylines[j + 6];
                    y2 = polylines[j + 7];
                    // Bounding-box overlap with the visible rectangle, in map units.
                    if ((x1 <= rightBorder && x2 >= leftBorder && (y1 <= bottomBorder && y2 >= topBorder)))
                    {
                        int x1k = polylines[j + 8];
                        int y1k = polylines[j + 9];
                        // Outcode of the first vertex: bit 1 left of, 4 right of, 2 above, 8 below
                        // the visible rectangle.
                        int coordFlag = 0;
                        if (x1k < leftBorder)
                            coordFlag |= 1;
                        else if (x1k >= rightBorder)
                            coordFlag |= 4;
                        if (y1k < topBorder)
                            coordFlag |= 2;
                        else if (y1k >= bottomBorder)
                            coordFlag |= 8;

                        x1k = (int) (x1k/MetrsPerPix) + deltaX;
                        y1k = (int) (y1k/MetrsPerPix) + deltaY;

                        for (var i = 1; i < polyline_length; i++)
                        {
                            if (flagObjectFound)
                                break;
                            int x2k = polylines[j + 8 + i*2];
                            int y2k = polylines[j + 9 + i*2];

                            int coordFlag2 = 0;
                            if (x2k < leftBorder)
                                coordFlag2 |= 1;
                            else if (x2k >= rightBorder)
                                coordFlag2 |= 4;
                            if (y2k < topBorder)
                                coordFlag2 |= 2;
                            else if (y2k >= bottomBorder)
                                coordFlag2 |= 8;

                            x2k = (int) (x2k/MetrsPerPix) + deltaX;
                            y2k = (int) (y2k/MetrsPerPix) + deltaY;

                            // A segment is tested only when its endpoints share no outside bit;
                            // two ends both left of the screen give a nonzero AND and are skipped.
                            if ((coordFlag & coordFlag2) == 0)
                            {
                                // Threshold is half the line width plus 3 pixels, squared;
                                // LinePixWidth 4 gives (2+3)² = 25. Later hits overwrite earlier
                                // ones, so the last matching segment wins.
                                tempMinimalDistance = (polyline.LinePixWidth/2 + 3)*
                                                      (polyline.LinePixWidth/2 + 3);
                                if (
                                    (tempMinimalDistance >
                                     ComputeDistance(x1k, y1k, x2k, y2k,
                                         screenMouseX, screenMouseY)))
                                {
                                    isPolylineSelected = true;
                                    selectedPolyline = p;
                                    selectedPolylineOffset = j;
                                }
                            }

                            // The current end becomes the next segment's start, with its pixel
                            // coordinates and outcode.
                            x1k = x2k;
                            y1k = y2k;
                            coordFlag = coordFlag2;
                        }
                    }
                }
                // Record stride is 8 header ints plus 3 ints per vertex; 5 vertices give 23.
                j += polyline_length*3 + 8;
            }

            // Same toggle rule as for points, keyed on the polyline index.
            if (isPolylineSelected)
            {
                PaletteInfo polyline = PaletteInfoArray.PolylinePalItems[polylineTypes[selectedPolyline].typePalette];
                {
                    CurrentConfigurationMap.iPolylineArrayInfo = selectedPolyline;
                    flagObjectFound = true;

                    if (FunctionPolylineInfo && iPolylineArrayInfo == selectedPolyline)
                    {
                        FunctionPolylineInfo = false;
                    }
                    else
                    {
                        FunctionPolylineInfo = true;
                    }
                }
                try
                {
                    strPolylineName = String.Format("Объект: {0}\nID = {1}\n", polyline.NameObject,
                        polylines[selectedPolylineOffset]);
                    // Polylines take their texts from NameTexts and ClassTexts, where points used
                    // StyleTexts and GroupTexts.
                    if (NameTexts[typeMoveMap][selectedPolyline].Length > 0)
                        strPolylineName += string.Format("{0}\n", NameTexts[typeMoveMap][selectedPolyline]);
                    if (TryResolvePath(ClassTexts[typeMoveMap][selectedPolyline], "NameObject", out buf))
                        strPolylineName += string.Format("{0}\n", buf);
                    var typeObject = (polylines[selectedPolylineOffset + 2] & 0xffff);
                    GetLabelText(typeObject, ref strPolylineName);
                    if (MapHeader != null)
                        if (TryResolvePath(ClassTexts[typeMoveMap][selectedPolyline], "LinkOnMap", out buf))
                            try
                            {
                                buf = MapHeader.LinkOnMap(AltNameText, "Atlas", "Polyline", buf);
                                if (!String.IsNullOrEmpty(buf))
                                    strPolylineName += string.Format("{0}\n", buf);
                            }
                            catch
                            {
                                strPolylineName += string.Format("{0}\n", "Ошибка связи с Атласом");
                            }
                }
                catch
                {
                    strPolylineName = "";
                }
            }

            ///////////////////////////////////////////// Просмотр полигональных объектов

            var strPolygonName = "";

            // Polygon record: ID at offset, vertex count at offset+1, type at offset+2, bounding
            // box at offset+4..offset+7; stride is 8 plus 2 ints per vertex. i is the polygon
            // index.
            int PolygoneOffset = LayerCounts[typeMoveMap];
            var isPolygonSelected = false;
            var polygoneArrayInfo = 0;
            var polygonArrayInfoMemory = 0;

            var polygones = FirstIndexes[typeMoveMap];
            var polygoneTypes = PrimaryLists[typeMoveMap];

            // Both branches apply the same filters and differ only in which hit is kept.
            if (IsLoaded)
            {
                // plainPolygone starts at PolygoneOffset, a value no index reaches here, meaning
                // no unfilled polygon has been remembered yet.
                int plainPolygone = PolygoneOffset;
                int plainPolygoneOffset = 0;
                int polygone_length = 0;
                int x1min, y1min, x2max, y2max;

                for (int i = 0, offset = 0; offset < PolygoneOffset; i++, offset += polygone_length*2 + 8)
                {
                    if (flagObjectFound)
                        break;

                    polygone_length = polygones[offset + 1];
                    PaletteInfo polygone = PaletteInfoArray.PolygonePalItems[polygoneTypes[i].typePalette];

                    if (polygone.Metrs > minMetrsPerPix)
                        continue;

                    x1min = polygones[offset + 4];
                    y1min = polygones[offset + 5];
                    x2max = polygones[offset + 6];
                    y2max = polygones[offset + 7];

                    // если полигон лежит вне экрана, то пропускаем
                    if (!((x1min <= rightBorder) && (x2max >= leftBorder) && (y1min <= bottomBorder) &&
                          (y2max >= topBorder)))
                        continue;

                    // The cursor must lie strictly inside the bounding box in map units.
                    if (MouseX <= x1min || MouseX >= x2max || MouseY <= y1min || MouseY >= y2max)
                        continue;

                    // Polygons whose box is at most 10 pixels in both directions are not
                    // selectable.
                    x1min = (int) (x1min/MetrsPerPix);
                    x2max = (int) (x2max/MetrsPerPix);
                    y1min = (int) (y1min/MetrsPerPix);
                    y2max = (int) (y2max/MetrsPerPix);

                    if (x2max - x1min <= 10 && y2max - y1min <= 10)
                        continue;

                    // если курсор внутри полигона, то записываем его номер
                    if (BuildTileInfo(screenMouseX, screenMouseY, offset, polygone_length, polygones,
                        CurrentConfigurationMap) == HitResult.Outside)
                        continue;

                    // An unfilled hit is selected and is also remembered as plainPolygone when a
                    // next record exists and is unfilled too; the bounds check keeps
                    // polygoneTypes[i + 1] from reading past the last record.
                    if (!polygoneTypes[i].hasFill)
                    {
                        isPolygonSelected = true;
                        polygoneArrayInfo = i;
                        polygonArrayInfoMemory = offset;
                        if (offset + polygone_length*2 + 8 < PolygoneOffset && !polygoneTypes[i + 1].hasFill)
                        {
                            plainPolygone = i;
                            plainPolygoneOffset = offset;
                        }
                    }
                    else if (plainPolygone == PolygoneOffset)
                    {
                        // A filled polygon hit clears the selection when no unfilled polygon was
                        // remembered; otherwise the remembered one is selected in its place.
                        isPolygonSelected = false;
                    }
                    else
                    {
                        isPolygonSelected = true;
                        polygoneArrayInfo = plainPolygone;
                        polygonArrayInfoMemory = plainPolygoneOffset;
                    }
                }
            }
            else
            {
                int polygone_length = 0;
                int x1min, y1min, x2max, y2max;

                // Here the last polygon whose outline contains the cursor wins.
                for (int i = 0, offset = 0; offset < PolygoneOffset; i++, offset += polygone_length*2 + 8)
                {
                    if (flagObjectFound)
                        break;

                    polygone_length = polygones[offset + 1];
                    PaletteInfo polygone = PaletteInfoArray.PolygonePalItems[polygoneTypes[i].typePalette];
                    if (polygone.Metrs > minMetrsPerPix)
                        continue;

                    x1min = polygones[offset + 4];
                    y1min = polygones[offset + 5];
                    x2max = polygones[offset + 6];
                    y2max = polygones[offset + 7];
                    if (!((x1min <= rightBorder) && (x2max >= leftBorder) && (y1min <= bottomBorder) &&
                          (y2max >= topBorder)))
                        continue;

                    if (MouseX <= x1min || MouseX >= x2max || MouseY <= y1min || MouseY >= y2max)
                        continue;

                    x1min = (int) (x1min/MetrsPerPix);
                    x2max = (int) (x2max/MetrsPerPix);
                    y1min = (int) (y1min/MetrsPerPix);
                    y2max = (int) (y2max/MetrsPerPix);

                    if (x2max - x1min <= 10 && y2max - y1min <= 10)
                        continue;

                    if (BuildTileInfo(screenMouseX, screenMouseY, offset, polygone_length, polygones,
                        CurrentConfigurationMap) != HitResult.Outside)
                    {
                        isPolygonSelected = true;
                        polygoneArrayInfo = i;
                        polygonArrayInfoMemory = offset;
                    }
                }
            }

            // Same toggle rule, keyed on the polygon index.
            if (isPolygonSelected)
            {
                if (FunctionPolygoneInfo && iPolygoneArrayInfo == polygoneArrayInfo)
                    FunctionPolygoneInfo = false;
                else
                    FunctionPolygoneInfo = true;

                CurrentConfigurationMap.iPolygoneArrayInfo = polygoneArrayInfo;

                PaletteInfo polygone =
                    PaletteInfoArray.PolygonePalItems[
                        polygoneTypes[polygoneArrayInfo].typePalette];

                try
                {
                    // Holds the record offset of the selected polygon, set first so an exception
                    // while building the text does not skip it.
                    RoutingBlockIndex = polygonArrayInfoMemory;

                    strPolygonName = String.Format("Объект: {0}\nID = {1}\n", polygone.NameObject,
                        polygones[polygonArrayInfoMemory]);
                    if (LabelTexts[typeMoveMap][polygoneArrayInfo].Length > 0)
                        strPolygonName += string.Format("{0}\n",
                            LabelTexts[typeMoveMap][polygoneArrayInfo]);
                    if (TryResolvePath(ExtraTexts[typeMoveMap][polygoneArrayInfo], "Throughput", out buf))
                        strPolygonName += string.Format("{0}\n", buf);
                    if (TryResolvePath(ExtraTexts[typeMoveMap][polygoneArrayInfo], "CategoryRus", out buf))
                        strPolygonName += string.Format("{0}\n", buf);
                    if (TryResolvePath(ExtraTexts[typeMoveMap][polygoneArrayInfo], "NameObject", out buf))
                        strPolygonName += string.Format("{0}\n", buf);
                    var typeObject = (polygones[polygonArrayInfoMemory + 2] & 0xffff);
                    GetLabelText(typeObject, ref strPolygonName);
                    if (MapHeader != null)
                        if (TryResolvePath(ExtraTexts[typeMoveMap][polygoneArrayInfo], "LinkOnMap", out buf))
                            try
                            {
                                buf = MapHeader.LinkOnMap(AltNameText, "Atlas", "Polygone", buf);
                                if (!String.IsNullOrEmpty(buf))
                                    strPolygonName += string.Format("{0}\n", buf);
                            }
                            catch
                            {
                                strPolygonName += string.Format("{0}\n", "Ошибка связи с Атласом");
                            }
                }
                catch
                {
                    strPolygonName = "";
                }
            }

            // A hit of one kind stops the later scans, so at most one of these texts is non-empty.
            ObjectsInfo = "";
            if (0 < strPointName.Length) ObjectsInfo += strPointName;
            if (0 < strPolylineName.Length) ObjectsInfo += strPolylineName;
            if (0 < strPolygonName.Length) ObjectsInfo += strPolygonName;

            // False only when each kind had no previous selection and no hit, or was hit on the
            // same object it showed before.
            if (!FunctionPointInfo && !(FunctionPolylineInfo) && !(FunctionPolygoneInfo))
                return false;
            return true;
        }


        /// <summary>
        /// Метод InsideCard определяет, находится ли точка внутри полигонов карты
        /// </summary>
        /// <param name="InPoints">Координаты точки</param>
        /// <param name="CurrentConfigurationMap">Конфигурация карты</param>
        /// <returns></returns>
        public override byte InsideCard(PointDouble InPoints, SettingsForMaps CurrentConfigurationMap)
        {
            // Return codes: 1 inside a polygon, 0 outside every polygon tested, 2 for a zero scale
            // or when no level has group polygons.
            double longitude = InPoints.Longitude;
            double latitude = InPoints.Latitude;
            var MetrsPerPix = StepY/(CurrentConfigurationMap.MeinZoom*Math.PI);
            if (MetrsPerPix == 0)
                return 2;
            // The level is clamped to [MinZoomLevel, MaxZoomLevel] before indexing the per-level
            // arrays.
            int levelOfDetail = CurrentConfigurationMap.levelOfDetail;
            if (MaxZoomLevel < levelOfDetail) levelOfDetail = MaxZoomLevel;
            if (MinZoomLevel > levelOfDetail) levelOfDetail = MinZoomLevel;

            int k = GroupCounts[levelOfDetail];
            // The point is projected relative to the map's west/north corner, then turned into
            // screen pixels with the drawing's scale and pan, matching the pixel coordinates
            // BuildTileInfo receives in FunctionSelectingObjects.
            ConvertToProjection(ref longitude, ref latitude, 0, 0.0,
                WestBound, NorthBound, VectorMapProjection.LatLonProjection);
            longitude = longitude/MetrsPerPix + CurrentConfigurationMap.DeltaMouseX;
            latitude = latitude/MetrsPerPix + CurrentConfigurationMap.DeltaMouseY;
            // GroupIndexes[level] holds GroupCounts[level] record offsets into
            // FirstIndexes[level]; each record's vertex count sits at offset+1.
            if (k != 0)
            {
                var levelAllPoint = FirstIndexes[levelOfDetail];
                var levelOffsets = GroupIndexes[levelOfDetail];
                for (var j = 0; j < k; j++)
                {
                    var offset = levelOffsets[j]; // смещение слоя в данных
                    if (BuildTileInfo(longitude,
                        latitude,
                        offset,                          // смещение полигона
                        levelAllPoint[offset + 1],      // длина полигона
                        levelAllPoint,                       // все объекты
                        CurrentConfigurationMap) != HitResult.Outside) return 1;
                }
                return 0;
            }
            
            // With no groups on the chosen level, the highest level from MaxZoomLevel down to
            // MinZoomLevel that has groups is tested, and its answer is returned.
            levelOfDetail = MaxZoomLevel;
            for (; MinZoomLevel <= levelOfDetail; levelOfDetail--)
            {
                k = GroupCounts[levelOfDetail];
                if (k != 0)
                {
                    var levelAllPoint = FirstIndexes[levelOfDetail];
                    var levelOffsets = GroupIndexes[levelOfDetail];
                    for (var j = 0; j < k; j++)
                    {
                        var offset = levelOffsets[j];
                        if (BuildTileInfo(longitude,
                            latitude,
                            offset,
                            levelAllPoint[offset + 1],
                            levelAllPoint,
                            CurrentConfigurationMap) != HitResult.Outside) return 1;
                    }
                    return 0;
                }
            }
            return 2;
        }

        /// <summary>
        /// Метод SetParameters устанавливает выбранный уровень детализации.
        /// </summary>
        /// <param name="CurrentConfigurationMap">Конфигурация карты</param>
        /// <returns></returns>
        public override bool SetParameters(SettingsForMaps CurrentConfigurationMap)
        {
            // Computed before any change; only a zero value makes the result false, and the level
            // is set either way.
            var MetrsPerPix = StepY/(CurrentConfigurationMap.MeinZoom*Math.PI);
            // Levels 0..9 are kept and turn 3D mode off; any other value (PartitionMap passes -1)
            // turns 3D mode on and replaces the level.
            if (0 > CurrentConfigurationMap.levelOfDetail 
                || CurrentConfigurationMap.levelOfDetail > 9)
            {
                CurrentConfigurationMap.Flag3DMap = true;
                if (MinZoomLevel == MaxZoomLevel)
                    CurrentConfigurationMap.levelOfDetail = MinZoomLevel;
                else
                {
                    CurrentConfigurationMap.levelOfDetail = MinZoomLevel;
                    // Scans from the highest index down and takes the first SectionOffsets entry
                    // not above InMertrPerSm, clamped to the level range; if none qualifies the
                    // level stays at MinZoomLevel. Example: entries 0, 100, 400 with InMertrPerSm
                    // 250 pick 1.
                    for (var i = ObjectCount - 1; 0 <= i; i--)
                        if (SectionOffsets[i] <= CurrentConfigurationMap.InMertrPerSm)
                        {
                            var level = i;
                            if (MaxZoomLevel < level)
                                level = MaxZoomLevel;
                            if (MinZoomLevel > level)
                                level = MinZoomLevel;
                            CurrentConfigurationMap.levelOfDetail = level;
                            break;
                        }
                }
            }
            else CurrentConfigurationMap.Flag3DMap = false;

            if (MetrsPerPix == 0)
                return false;
            return true;
        }

        /// <summary>
        /// Метод PartitionMap разбивает большой Bitmap на части
        /// </summary>
        /// <param name="PartX">Часть Х</param>
        /// <param name="PartY">Часть У</param>
        /// <param name="PartZoom">Уровень масштабирования</param>
        /// <param name="PartImage">Bitmap</param>
        /// <param name="settingsForMaps">Конфигурация карты</param>
        /// <returns></returns>
        public override bool PartitionMap(int PartX, int PartY, int PartZoom, Bitmap PartImage,
            SettingsForMaps settingsForMaps)
        {
            var res = false;

            // Zoom 0 and below produce no tile.
            if (PartZoom < 1)
                return res;

            // div = 2^PartZoom tiles per side; PartZoom 3 gives 8.
            int div = 1, zoom = 0;
            while (zoom < PartZoom)
            {
                div *= 2;
                zoom++;
            }
            if ((PartX > div) || (PartY > div))
                return res;

            var I = div*PartImage.Width;
            var J = div*PartImage.Height;
            // Longitude edges split 360 degrees evenly: zoom 1 with PartX 1 gives 0 to 180.
            var leftBorder = 360.0/div*PartX - 180;
            var rightBorder = 360.0/div*(PartX + 1) - 180;
            // Latitude edges use the inverse Mercator formula lat = 2·atan(e^y) − π/2, with y the
            // pixel distance above the world centre divided by I/(2π). Zoom 1, 256-pixel tiles,
            // PartY 0: top y = 256/(512/2π) = π, about 85.05°; bottom y = 0, i.e. 0°.
            var bottomBorder =
                ((J/2d - (PartY + 1)*PartImage.Height)/(I/(2*Math.PI)));
            bottomBorder = (2 * Math.Atan(Math.Exp(bottomBorder)) - Math.PI / 2 )* 180 / Math.PI;
            var topBorder = ((J/2d - PartY*PartImage.Height)/(I/(2*Math.PI)));
            topBorder = (2*Math.Atan(Math.Exp(topBorder)) - Math.PI/2)*180/Math.PI;

            // включаем графику, в которой будем рисовать
            Graphics graph = Graphics.FromImage(PartImage);

            // Tiles that do not overlap the map's bounds come back white with false.
            if ((leftBorder > EastBound) || (rightBorder < WestBound)
                || (bottomBorder > NorthBound) || (topBorder < SouthBound))
            {
                graph.Clear(Color.White);
                return res;
            }
            graph.Clear(Color.White);
            
            // Degrees of longitude per tile pixel, the input ZoomConverter expects.
            var coefGradInM = (rightBorder - leftBorder)/PartImage.Width;
            
            // Drawing area with 70 extra pixels on every side, cropped off when copied at
            // (-70,-70).
            var secondPart = new Bitmap(PartImage.Width + 2 * 70, PartImage.Height + 2 * 70);

            // Zooms of 21 and above draw nothing into secondPart, so the tile stays white and
            // false is returned.
            if (PartZoom < 21 && PartZoom > 0)
            {
                var config = new SettingsForMaps();
                config.typeMode3D = settingsForMaps.typeMode3D;
                config.DeltaMouseX = 0;
                config.DeltaMouseY = 0;
                config.MeinZoom = ZoomConverter(coefGradInM);
                // PartZoom 1..20 selects PointIndices[19] down to PointIndices[0].
                config.InMertrPerSm = PaletteInfoArray.PointIndices[20 - PartZoom];
                // -1 lies outside 0..9, so SetParameters sets Flag3DMap and picks the level from
                // InMertrPerSm.
                config.levelOfDetail = -1;
                bool cardInternal = SetParameters(config);

                var mouse = new PointDouble();
                // The tile's top-left corner is converted with zero pan; the position read back
                // from mouse is where that corner would land.
                var card = PointInMap(new PointDouble()
                {Longitude = leftBorder, Latitude = topBorder}, mouse, config);

                // The pan is shifted so that corner lands at pixel (70,70) of secondPart, which
                // becomes (0,0) of the tile after the -70 copy.
                config.DeltaMouseX -= (int) mouse.Longitude - 70;
                config.DeltaMouseY -= (int) mouse.Latitude - 70;

                // Points are drawn whatever the caller's own setting is.
                config.PointVisualization = true;

                res = DrawMap(secondPart, 0, 0, config);
            }
            graph.DrawImage(secondPart, -70, -70);
            return res;
        }

        /// <summary>
        /// Метод ZoomConverter переводит количество градусов на пиксел в увеличение изображения
        /// </summary>
        /// <param name="GradNaPix">Градусов на пиксел</param>
        /// <returns></returns>
        public override double ZoomConverter(double GradNaPix)
        {
            var res = 0d;

            // Projecting the east/north corner relative to the west/north corner leaves the map's
            // projected width in longitude.
            var longitude = EastBound;
            var latitude = NorthBound;
            ConvertToProjection(ref longitude, ref latitude, 0, 0.0,
                WestBound, NorthBound, VectorMapProjection.LatLonProjection);

            // Chosen so that StepY/(res·π), the MetrsPerPix formula used elsewhere, equals
            // projected width × GradNaPix / (EastBound − WestBound). Example: 10 degrees spanning
            // 1,000,000 units at 0.001 degrees per pixel gives 100 units per pixel.
            res = (EastBound - WestBound)*StepY/longitude/GradNaPix/Math.PI;
            return res;
        }
    }
}
