/*
 * Snaps each GPS track point onto the nearest visible street polyline of the configured level of
 * detail, and can also name the street, or the streets meeting at a crossing, under the last
 * point. Snapping reads flat integer polyline records. CheckingIntegrityFormat converts their
 * coordinates and bounding boxes into map units with the same projection converters, and
 * InitializeCoefficientsArrays derives the projection constants. Matching rewrites the caller's
 * Track array in place. It keeps one SectionAndCrossingTrack per point, which lists every
 * candidate segment found near that point. Both loader methods report problems by returning false
 * and catch any exception instead of letting it escape.
 */
using System;
using System.Globalization;
using GeoClasses;

namespace Maler
{
    public partial class VectorMap : VectorMapAbstract
    {
        #region Map Matching

        /// <summary>
        /// Метод маплинга точек трека на улицы.
        /// </summary>
        /// <param name="Track"> Массив точек трека </param> 
        /// <param name="deviation">случайное отклонение в метрах</param> 
        /// <param name="generateString">Генерирование строки </param> 
        /// <param name="CurrentConfigurationMap">текущая конфигурация отображения</param> 
        /// <returns></returns>
        public override string MapMatchingAlgorithmNoFilterCrossing(PointDouble[] Track, double deviation, bool generateString, SettingsVectorMaps CurrentConfigurationMap)
        {
            // All three arrays are taken for the level of detail named in the configuration, so
            // matching only sees the streets stored at that level. NumberInt is the count of ints
            // in use in the flat polyline array, and Inf holds one InfoObject per polyline in
            // record order.
            int NumberInt = CounterIntMassPolyline[CurrentConfigurationMap.levelOfDetail];
            int[] IntArray = IntArrayPolyline[CurrentConfigurationMap.levelOfDetail];
            InfoObject[] Inf = DataInfPolyline[CurrentConfigurationMap.levelOfDetail];

            // One record per track point, at the same index as Track. MasterItems > -1 marks a
            // point that was matched to a segment, and StatPoint collects every candidate segment
            // found inside that point's search square.
            SectionAndCrossingTrack[] MassSctackForStreet = new SectionAndCrossingTrack[Track.Length];

            // Ближайший отрезок: первая точка и вторая точка.
            double nearestX1 = 0;
            double nearestY1 = 0;
            // x1d/y1d hold the other end of the winning segment, so nearest and x1d/y1d together
            // define the line used for perpendicular projection. These values change only when a
            // closer segment is found.
            double x1d = 0;
            double y1d = 0;

            // Точка пересечения улиц.
            double x1_theCrossing = -1d;
            // -1 in both coordinates is the "no crossing" marker tested before naming streets. The
            // marker is set whenever a point is matched and read only after the loop.
            double y1_theCrossing = -1d;

            // Предыдущая точка полилинии.
            double linex1 = 0;
            // linex1/liney1 and LastCod carry the previous polyline vertex and its outcode across
            // polylines and track points. The j > 0 guard below makes sure a segment is only ever
            // formed from two consecutive vertices of the same polyline.
            double liney1 = 0;

            int LastCod = 0;

            // Holds the last snapped geographic position. A repeated input point receives this
            // value, and it is also written to Track[k] when the projection step is skipped for a
            // degenerate segment.
            double oldTrackLongitude = -360d;
            double oldTrackLatitude = -360d;

            double minDistance;
            // Remembers the raw input of the last point that was fully searched. Starting at 360
            // puts it outside the longitude range, so the repeat test cannot pass at k = 0 and
            // MassSctackForStreet[k - 1] is only read after an earlier point.
            double lastLongitude = 360d;
            double lastLatitude = 360d;

            // The converters are chosen by ProjectionMercatorFlag, the same choice
            // CheckingIntegrityFormat uses when converting the map. This keeps the search frame
            // and the polyline coordinates in one coordinate space.
            ConvertDataArrayToGeoCoordinates toGeo = cDataArrayToGeoCoordinates[(int)ProjectionMercatorFlag];
            ConvertGeoCoordinatesToDataArray toData = cGeoCoordinatesToDataArray[(int)ProjectionMercatorFlag];

            for (int k = 0; k < Track.Length; k++)
            {
                // Raw geographic input. TrackLongitude/TrackLatitude are converted to map units
                // further down, while Track[k] keeps geographic values until a result is written
                // back.
                double TrackLongitude = Track[k].Longitude;
                double TrackLatitude = Track[k].Latitude;
                bool snapToPoint = false;

                // The comparisons are strict, so a point lying exactly on a HandleIn bound is
                // treated as outside. Such points get a fresh, empty record and keep their
                // original coordinates.
                if (HandleInXmax > TrackLongitude && TrackLongitude > HandleInXmin && TrackLatitude > HandleInYmin && TrackLatitude < HandleInYmax)
                {
                    // An exact repeat of the previous raw input copies the earlier record and
                    // takes the previous snapped position, which skips the search. The condition
                    // on k - 1 requires that earlier point to have been matched; if it was not,
                    // the repeat is searched again.
                    if (TrackLongitude == lastLongitude && TrackLatitude == lastLatitude && MassSctackForStreet[k - 1].MasterItems > -1)
                    {
                        // Точка совпадает с предыдущей - повторяем результат.
                        MassSctackForStreet[k] = new SectionAndCrossingTrack(MassSctackForStreet[k - 1]);
                        Track[k].Longitude = oldTrackLongitude;
                        Track[k].Latitude = oldTrackLatitude;
                    }
                    else
                    {
                        // Fresh record whose StatPoint list fills during the polyline scan below.
                        MassSctackForStreet[k] = new SectionAndCrossingTrack();
                        lastLongitude = Track[k].Longitude;
                        lastLatitude = Track[k].Latitude;

                        double north;
                        double east;
                        double south;
                        double west;

                        // Получим границы квадрата вокруг точки.
                        BackVincenty(TrackLatitude, TrackLongitude, deviation, 0d, out north, out minDistance);
                        BackVincenty(TrackLatitude, TrackLongitude, deviation, PiDev2, out minDistance, out east);
                        BackVincenty(TrackLatitude, TrackLongitude, deviation, Math.PI, out south, out minDistance);
                        BackVincenty(TrackLatitude, TrackLongitude, deviation, Math.PI * 1.5, out minDistance, out west);

                        // Переведем в координаты карты.
                        toData(ref west, ref south);
                        toData(ref east, ref north);
                        toData(ref TrackLongitude, ref TrackLatitude);

                        // The casts truncate toward zero, e.g. an edge at 1234.9 becomes 1234.
                        long frameMinX = (long)west;
                        long frameMaxY = (long)south;
                        long frameMaxX = (long)east;
                        long frameMinY = (long)north;

                        // Reset so that the first candidate segment always starts out as the
                        // nearest.
                        minDistance = double.MaxValue;

                        // Перебираем все полилинии.
                        int Lat = 0;
                        int indexInf = 0;

                        // Polyline record layout as read here: [Lat] type, [Lat + 1] vertex count
                        // n, [Lat + 4..Lat + 7] minX, minY, maxX, maxY, then n (x, y) pairs from
                        // Lat + 8. The whole record spans 3n + 8 ints, which must match the layout
                        // the loader walks.
                        while (Lat < NumberInt)
                        {
                            // sLong is the vertex count n of the current record.
                            int sLong = IntArray[Lat + 1];

                            // Polylines whose palette item has YesNo false are never candidates,
                            // but Lat and indexInf still advance past them.
                            if (PaletteInfoArray.PolylinePalItems[Inf[indexInf].IndexObject].YesNo)
                            {
                                int minPointX = IntArray[Lat + 4];
                                int minPointY = IntArray[Lat + 5];
                                int maxPointX = IntArray[Lat + 6];
                                int maxPointY = IntArray[Lat + 7];

                                // Обрабатываем только объекты, прямоугольник которых пересекается с квадратом.
                                if (frameMinX <= maxPointX && minPointX <= frameMaxX && frameMinY <= maxPointY && minPointY <= frameMaxY)
                                {
                                    // Перебираем все точки полилинии.
                                    for (int j = 0; j < sLong; j++)
                                    {
                                        // Vertex j sits at offset 8 + 2j, e.g. j = 3 reads Lat +
                                        // 14 and Lat + 15.
                                        int pointX = IntArray[Lat + 8 + j * 2];
                                        int pointY = IntArray[Lat + 9 + j * 2];

                                        // Рассчитаем код для точки линии.
                                        int NewCodeLine = 0;
                                        // Outcode bits are 1 for left of the frame, 4 for at or
                                        // right of frameMaxX, 2 for above frameMinY and 8 for at
                                        // or below frameMaxY, with 0 meaning inside. The max edges
                                        // use >=, so a vertex exactly on frameMaxX already counts
                                        // as outside.
                                        if (pointX < frameMinX)
                                            NewCodeLine |= 1;
                                        else if (pointX >= frameMaxX)
                                            NewCodeLine |= 4;

                                        if (pointY < frameMinY)
                                            NewCodeLine |= 2;
                                        else if (pointY >= frameMaxY)
                                            NewCodeLine |= 8;

                                        // Если линия попадает в проходной диапазон, то выполняем алгоритм обработки.
                                        if (j > 0 && (LastCod & NewCodeLine) == 0 && cohen_sutherland(frameMinX, frameMinY, frameMaxX, frameMaxY, linex1, liney1, pointX, pointY) == 0)
                                        {
                                            // Every candidate is recorded, not just the winner.
                                            // The crossing test later counts other candidates that
                                            // share the winner's endpoints, and the name builder
                                            // reads their StreetI. I0 keeps the record's start
                                            // offset in IntArray.
                                            SectionStreetTrack SSS = new SectionStreetTrack();
                                            SSS.x1 = linex1;
                                            SSS.x2 = pointX;
                                            SSS.y1 = liney1;
                                            SSS.y2 = pointY;
                                            SSS.I0 = Lat;
                                            SSS.StreetI = indexInf;
                                            SSS.OldStreetI = indexInf;
                                            MassSctackForStreet[k].StatPoint.Add(SSS);

                                            // Вычисляет расстояние от точки до отрезка.
                                            double D1 = DistanceFromPointToLineSegment(linex1, liney1, pointX, pointY, TrackLongitude, TrackLatitude, out bool firstPointIsNearest, out bool secondPointIsNearest);

                                            // The strict less-than keeps the first of several
                                            // equally distant segments. When the helper flags an
                                            // end as nearest, the point will snap onto that
                                            // vertex; otherwise it will be projected onto the
                                            // segment's line. In both cases nearestX1/Y1 take the
                                            // flagged or first end and x1d/y1d the other.
                                            if (D1 < minDistance)
                                            {
                                                MassSctackForStreet[k].MasterItems = MassSctackForStreet[k].StatPoint.Count - 1;
                                                minDistance = D1;

                                                if (firstPointIsNearest)
                                                {
                                                    snapToPoint = true;
                                                    nearestX1 = linex1;
                                                    nearestY1 = liney1;
                                                    x1d = pointX;
                                                    y1d = pointY;
                                                }
                                                else if (secondPointIsNearest)
                                                {
                                                    snapToPoint = true;
                                                    nearestX1 = pointX;
                                                    nearestY1 = pointY;
                                                    x1d = linex1;
                                                    y1d = liney1;
                                                }
                                                else
                                                {
                                                    snapToPoint = false;
                                                    nearestX1 = linex1;
                                                    nearestY1 = liney1;
                                                    x1d = pointX;
                                                    y1d = pointY;
                                                }
                                            }
                                        }

                                        // Updated for every vertex, including those outside the
                                        // frame, so the next segment's outcode test always sees
                                        // its true start point.
                                        LastCod = NewCodeLine;

                                        // Зарезервирую старые координаты.
                                        linex1 = pointX;
                                        liney1 = pointY;
                                    }
                                }
                            }

                            // Lat advances for every record, visible or not, so it always lands on
                            // a header. For example, a 4-vertex polyline moves Lat by 4 * 3 + 8 =
                            // 20.
                            Lat += sLong * 3 + 8;
                            indexInf++;
                        }

                        // A point with no candidate segment keeps its input coordinates and leaves
                        // the crossing marker unchanged.
                        if (MassSctackForStreet[k].MasterItems > -1)
                        {
                            // Crossing detection runs only when the previous point was matched and
                            // more than two candidates exist. A crossing needs the master segment
                            // plus at least two others meeting at one of its vertices.
                            if (k > 0 && MassSctackForStreet[k].StatPoint.Count > 2 && MassSctackForStreet[k - 1].MasterItems > -1)
                            {
                                //Определяем координаты отрезка.
                                int indexLi = MassSctackForStreet[k].MasterItems;
                                // Li first holds the master segment, then each other candidate in
                                // turn. The master's ends are copied out beforehand so the
                                // comparisons stay fixed.
                                SectionStreetTrack Li = MassSctackForStreet[k].StatPoint[indexLi];
                                //Колличество отрезков, сходящихся в концах отрезка.
                                int countX1 = 0;
                                int countX2 = 0;

                                double x1MasterItems = Li.x1;
                                double y1MasterItems = Li.y1;
                                double x2MasterItems = Li.x2;
                                double y2MasterItems = Li.y2;

                                // Counts the other candidates that touch each master endpoint, by
                                // exact coordinate equality. Because of the else-if, a segment
                                // touching both ends counts only for the first. For example, two
                                // other segments starting at (x1, y1) give countX1 = 2, which
                                // makes that end a crossing.
                                for (int i = 0; i < MassSctackForStreet[k].StatPoint.Count; i++)
                                {
                                    if (i != indexLi)
                                    {
                                        Li = MassSctackForStreet[k].StatPoint[i];
                                        if (x1MasterItems == Li.x1 && y1MasterItems == Li.y1 || x1MasterItems == Li.x2 && y1MasterItems == Li.y2)
                                        {
                                            countX1++;
                                        }
                                        else if (x2MasterItems == Li.x1 && y2MasterItems == Li.y1 || x2MasterItems == Li.x2 && y2MasterItems == Li.y2)
                                        {
                                            countX2++;
                                        }
                                    }
                                }

                                // Inclusive frame test: a vertex counts as a crossing only if it
                                // lies inside the search square.
                                bool x1InsideOflimits = (frameMinX <= x1MasterItems && x1MasterItems <= frameMaxX && frameMinY <= y1MasterItems && y1MasterItems <= frameMaxY);
                                bool x2InsideOflimits = (frameMinX <= x2MasterItems && x2MasterItems <= frameMaxX && frameMinY <= y2MasterItems && y2MasterItems <= frameMaxY);

                                // When both ends are crossings inside the frame, the end with the
                                // smaller squared map distance to the point wins, and ties go to
                                // the first end. The chosen vertex becomes both the snap target
                                // and the crossing used for naming.
                                if (countX1 > 1 && countX2 > 1 && x1InsideOflimits && x2InsideOflimits)
                                {
                                    // Обе точки - пересечения внутри зоны, выбираем ближайшую.
                                    snapToPoint = true;
                                    if ((TrackLongitude - x1MasterItems) * (TrackLongitude - x1MasterItems) + (TrackLatitude - y1MasterItems) * (TrackLatitude - y1MasterItems) <= (TrackLongitude - x2MasterItems) * (TrackLongitude - x2MasterItems) + (TrackLatitude - y2MasterItems) * (TrackLatitude - y2MasterItems))
                                    {
                                        x1_theCrossing = nearestX1 = x1MasterItems;
                                        y1_theCrossing = nearestY1 = y1MasterItems;
                                        x1d = x2MasterItems;
                                        y1d = y2MasterItems;
                                    }
                                    else
                                    {
                                        x1_theCrossing = nearestX1 = x2MasterItems;
                                        y1_theCrossing = nearestY1 = y2MasterItems;
                                        x1d = x1MasterItems;
                                        y1d = y1MasterItems;
                                    }
                                }
                                else if (countX1 > 1 && x1InsideOflimits)
                                {
                                    // Пересечение в первой точке.
                                    snapToPoint = true;
                                    x1_theCrossing = nearestX1 = x1MasterItems;
                                    y1_theCrossing = nearestY1 = y1MasterItems;
                                    x1d = x2MasterItems;
                                    y1d = y2MasterItems;
                                }
                                else if (countX2 > 1 && x2InsideOflimits)
                                {
                                    // Пересечение во второй точке.
                                    snapToPoint = true;
                                    x1_theCrossing = nearestX1 = x2MasterItems;
                                    y1_theCrossing = nearestY1 = y2MasterItems;
                                    x1d = x1MasterItems;
                                    y1d = y1MasterItems;
                                }
                                else
                                {
                                    // Пересечения нет.
                                    x1_theCrossing = y1_theCrossing = -1d;
                                }
                            }
                            else
                            {
                                x1_theCrossing = y1_theCrossing = -1d;
                            }

                            // toGeo converts nearestX1/nearestY1 in place, so afterwards they hold
                            // geographic values until a later point finds a candidate and
                            // reassigns them.
                            if (snapToPoint)
                            {
                                // Точка переносится в найденную точку улицы.
                                toGeo(ref nearestX1, ref nearestY1);
                                // Both the track and the repeat cache receive the snapped
                                // geographic vertex.
                                Track[k].Longitude = oldTrackLongitude = nearestX1;
                                Track[k].Latitude = oldTrackLatitude = nearestY1;
                            }
                            else
                            {
                                // Computes the foot of the perpendicular from the point to the
                                // infinite line through nearest and x1d/y1d, in map units. A
                                // segment whose two ends are equal is skipped, because w would
                                // then be 0.
                                if (nearestX1 != x1d || nearestY1 != y1d)
                                {
                                    // Проекция точки на прямую отрезка.
                                    double determX = nearestY1 * x1d - nearestX1 * y1d;

                                    double TestResult1_x1 = nearestX1 - x1d;
                                    double TestResult1_x2 = y1d - nearestY1;

                                    double TestResult1_y = TestResult1_x1 * TrackLongitude - TestResult1_x2 * TrackLatitude;

                                    // Worked example: ends (0,0) and (2,0), point (1,1). This
                                    // gives determX = 0, TestResult1_x1 = -2, TestResult1_x2 = 0,
                                    // TestResult1_y = -2 and w = 4, so the result is ((-2 * -2 -
                                    // 0) / 4, 0) = (1, 0).
                                    double w = TestResult1_x2 * TestResult1_x2 + TestResult1_x1 * TestResult1_x1;

                                    oldTrackLongitude = (TestResult1_x1 * TestResult1_y - TestResult1_x2 * determX) / w;
                                    oldTrackLatitude = (-determX * TestResult1_x1 - TestResult1_x2 * TestResult1_y) / w;

                                    // The projection is converted back to geography only here. The
                                    // oldTrack values then serve as this point's result and as the
                                    // answer for any exact repeat that follows.
                                    toGeo(ref oldTrackLongitude, ref oldTrackLatitude);
                                }

                                // Сохранение результата.
                                Track[k].Longitude = oldTrackLongitude;
                                Track[k].Latitude = oldTrackLatitude;
                            }
                        }
                    }
                }
                else
                {
                    MassSctackForStreet[k] = new SectionAndCrossingTrack();
                }
            }
            //generating a string
            string ResultOutputString = string.Empty;
            // Only the last track point is named. Its master segment's polyline string comes
            // first, followed, when a crossing is marked, by the names of other candidates
            // touching that crossing, each name once. The result stays empty when generateString
            // is false or the last point was not matched.
            if (generateString)
            {
                // Every loop iteration assigns a record, so the last slot is always set.
                int _lk = MassSctackForStreet.Length - 1;
                if (MassSctackForStreet[_lk].MasterItems > -1)
                {
                    string[] _s = StringArrayPolyline[CurrentConfigurationMap.levelOfDetail];
                    SectionAndCrossingTrack _ssTc = MassSctackForStreet[_lk];
                    int _ssTcIndex = _ssTc.MasterItems;
                    SectionStreetTrack _sT = _ssTc.StatPoint[_ssTcIndex];
                    // Sized by the candidate count, which bounds the number of distinct names
                    // because each candidate adds at most one.
                    string[] MassStr = new string[_ssTc.StatPoint.Count];
                    int _u = 0;
                    // StreetI is the polyline's ordinal within its level, so it indexes the string
                    // array of the same level of detail. Null or empty names are left out.
                    string _temp = _s[_sT.StreetI];
                    if (!string.IsNullOrEmpty(_temp))
                    {
                        MassStr[_u++] = _temp;
                    }
                    // The last point is matched here, so the marker was set during its own search
                    // or, for an exact repeat, during the identical point before it.
                    if ((x1_theCrossing > -1 && y1_theCrossing > -1))
                    {
                        for (int _j = 0; _j < _ssTc.StatPoint.Count; _j++)
                        {
                            if (_j != _ssTcIndex)
                            {
                                _sT = _ssTc.StatPoint[_j];
                                if ((x1_theCrossing == _sT.x1 && y1_theCrossing == _sT.y1) || (x1_theCrossing == _sT.x2 && y1_theCrossing == _sT.y2))
                                {
                                    _temp = _s[_sT.StreetI];
                                    if (!string.IsNullOrEmpty(_temp))
                                    {
                                        // Linear search over the names collected so far. A name
                                        // already present, such as the master street also touching
                                        // the crossing, is not added again.
                                        int i = 0;
                                        for (; i < _u; i++)
                                        {
                                            if (MassStr[i] == _temp)
                                            {
                                                break;
                                            }
                                        }
                                        if (i == _u)
                                        {
                                            MassStr[_u++] = _temp;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Names are joined with "/", e.g. "A/B". If every name was null or empty, the
                    // fixed Russian text meaning "unnamed street" is returned instead.
                    if (_u > 0)
                    {
                        for (int _j = 0; _j < _u; _j++)
                        {
                            if (_j > 0)
                            {
                                ResultOutputString += "/";
                            }
                            ResultOutputString += MassStr[_j];
                        }
                    }
                    else
                    {
                        ResultOutputString = "Улица без названия";
                    }
                }
            }
            return ResultOutputString; 
        }
        #endregion

        #region Loading Warm

        /// <summary>
        /// Derives scale and Mercator constants from CoefficientMass, the map centre latitude
        /// HandleCentrY and the top bound HandleInYmax. Returns false if any step throws and true
        /// otherwise.
        /// </summary>
        internal override bool InitializeCoefficientsArrays(double NewCosinusAlfa)
        {
            try
            {
                // Initializing the coefficient
                // of conversion of geocoordinates in Latitude, Longitude to DekartCoordinates on an integer trip.
                CoefficientZoom = (CoefficientMass / 10000000.0d) * 282.2157;
                CoefficientMassZoom = CoefficientZoom / 282.2157;
                // The cosine of the angle between points on a sphere of the West and East.
                CosinusAlfa = System.Math.Cos(HandleCentrY * PiDev180);

                if (NewCosinusAlfa <= 1d)
                    CosinusAlfa = NewCosinusAlfa;

                // These products are cached from CosinusAlfa, so they must be computed after the
                // override above.
                CoefficientMassAndCos = CoefficientMass * CosinusAlfa;
                CoefficientZoomDividePi = CoefficientZoom / System.Math.PI;

                // Ордината верхней границы в сферической проекции Меркатора.
                MercatorHandleInYmax = HandleInYmax * PiDev180;
                // Spherical Mercator ordinate ln(tan(φ/2 + PiDev4)) of the top bound, with φ in
                // radians from the line above.
                MercatorHandleInYmax = System.Math.Log(System.Math.Tan(MercatorHandleInYmax / 2.0d + PiDev4));

                // Ордината верхней границы в эллиптической проекции Меркатора.
                MercatorEllipticHandleInYmax = HandleInYmax * PiDev180;
                // Ellipsoidal Mercator ordinate atanh(sin φ) − e·atanh(e·sin φ), where e is the
                // palette eccentricity. The field first holds φ in radians and is then overwritten
                // with the result.
                MercatorEllipticHandleInYmax = ArcTanh(System.Math.Sin(MercatorEllipticHandleInYmax)) - (PaletteInfoArray.eccentricity * ArcTanh(PaletteInfoArray.eccentricity * System.Math.Sin(MercatorEllipticHandleInYmax)));

                // Присваиваем первоначальное значение этой переменной.
                CoefficientMassAndCosAndGradDevPi = CoefficientMassAndCos * GradDevPi;
                CosinusAlfaAndGradDevPi = CosinusAlfa * GradDevPi;

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary> Checking the integrity of the file contents </summary>
        /// <param name="IsNewLoad"> Flag new or old format </param>
        /// <returns></returns>
        internal override bool CheckingIntegrityFormat(bool IsNewLoad)
        {
            // Walks every object of every level from 0 to MaxMpLavel, filling its InfoObject and,
            // in the new format, converting its coordinates. It then checks that all counters
            // match their array lengths. Returns false on a stride mismatch, count mismatch, size
            // mismatch or any exception; on success it also sets maxZoomNonPositiveOffset.
            EstVnutrenniiPolygoni = false;//по умолчанию выносной квадрат в полигонах отсутствует

            //Set Flag, what boundary map
            for (int i = 0; i < 10; i++)
            {
                // Only ten level counters are cleared here. The type-75 polygons found below are
                // appended at the position these counters give.
                CountBoundaryMaps[i] = 0;
            }

            if (IsNewLoad)
            {
                #region New Load
                // New format: coordinates are degrees scaled by 10^7 and are converted in place to
                // map integers, and each record's bounding box is rebuilt. Because the arrays are
                // overwritten, this branch expects data that has not been converted yet.
                try
                {
                    int i = 0;

                    // Shared by all objects and reset at each record's first vertex. Whatever
                    // their names, minPointY tracks the smallest first coordinate and minPointX
                    // the smallest second, which matches the minX, minY order written at i + 4 and
                    // i + 5.
                    double maxPointX = 0;
                    double minPointY = 0;
                    double minPointX = 0;
                    double maxPointY = 0;

                    for (int lavel = 0; lavel <= MaxMpLavel; lavel++)
                    {
                        int indexP = 0;
                        int indexPl = 0;
                        int indexPo = 0;
                        // The counters give how many ints or strings of each per-level array are
                        // in use, and the walks below must consume exactly that many.
                        int NumberInt = CounterIntMassPolygone[lavel];
                        int NumberPolyline = CounterIntMassPolyline[lavel];
                        int NumberPoint = CounterIntMassPointers[lavel];
                        int[] Type = IntArrayPolygone[lavel];
                        string[] Polygone = StringArrayPolygone[lavel];
                        i = 0;
                        //polygons
                        while (i < NumberInt)
                        {
                            int current_type = Type[i];
                            // The InfoObject index advances in step with the records. An index out
                            // of range throws, and the catch then returns false.
                            InfoObject Information = DataInfPolygone[lavel][indexP];
                            //
                            if (current_type == 75)
                            {
                                MassBoundaryMaps[lavel][CountBoundaryMaps[lavel]] = i;
                                CountBoundaryMaps[lavel]++;
                            }

                            int current_lenth = Type[i + 1];

                            for (int j = 0; j < current_lenth; j++)
                            {
                                //Normalization
                                double x1 = (Type[i + 8 + j * 2] / 10000000.0d);
                                double x2 = (Type[i + 9 + j * 2] / 10000000.0d);
                                //Conversion to DecartCoordinate
                                cGeoCoordinatesToDataArray[(int)ProjectionMercatorFlag](ref x1, ref x2);

                                if (j > 0)
                                {
                                    if (x1 > maxPointX)
                                    {
                                        maxPointX = x1;
                                    }
                                    if (x1 < minPointY)
                                    {
                                        minPointY = x1;
                                    }
                                    if (x2 > maxPointY)
                                    {
                                        maxPointY = x2;
                                    }
                                    if (x2 < minPointX)
                                    {
                                        minPointX = x2;
                                    }
                                }
                                else
                                {
                                    maxPointX = x1;
                                    minPointY = x1;
                                    maxPointY = x2;
                                    minPointX = x2;
                                }
                                //Saving the result of the conversion
                                Type[i + 8 + j * 2] = (int)x1;
                                Type[i + 9 + j * 2] = (int)x2;
                            }
                            // Box of the polygon just walked, stored as minX, minY, maxX, maxY:
                            // the same order the matcher reads from i + 4..i + 7.
                            Type[i + 4] = (int)minPointY;
                            Type[i + 5] = (int)minPointX;
                            Type[i + 6] = (int)maxPointX;
                            Type[i + 7] = (int)maxPointY;
                            //
                            int resalt_Pipy = PaletteInfoArray.TypeFind(PaletteInfoArray.PolygonePalItems, current_type);
                            // An unknown type, for which TypeFind returns -1, falls back to the
                            // palette's last item.
                            Information.IndexObject = ((resalt_Pipy == -1) ? PaletteInfoArray.PolygonePalItems.Length - 1 : resalt_Pipy);
                            //Флаг вложенного объекта.
                            if ((Type[i + 2] & 65536) != 0)
                            {
                                EstVnutrenniiPolygoni = true;
                                //Точка вложенного объекта рисуется.
                                Information.innerPolygon = true;
                            }
                            else
                                Information.innerPolygon = false;

                            // The layer is the low byte of the word at i + 3, e.g. 0x0103 gives
                            // layer 3. Polygons then advance by 2n + 8 ints, and an overflow to a
                            // negative offset stops the walk.
                            Information.LayerNumber = Type[i + 3] & 255;
                            //
                            i += current_lenth * 2 + 8;
                            //
                            if (i < 0)
                                break;
                            //
                            Information.indexTextBox = 0;

                            indexP++;
                        }
                        //
                        if (i != NumberInt || indexP != CounterStringPolygone[lavel])
                        {
                            // Reached when the strides did not land exactly on NumberInt, for
                            // example after an overrun or a negative overflow, or when the number
                            // of polygons walked differs from this level's string count.
                            return false;
                        }
                        //
                        Type = IntArrayPolyline[lavel];
                        Polygone = StringArrayPolyline[lavel];
                        // Polylines share the polygon header but span 3n + 8 ints. The bounding
                        // box variables carry over from the polygon walk and are reset by each
                        // record's first vertex.
                        i = 0;
                        while (i < NumberPolyline)
                        {
                            InfoObject Information = DataInfPolyline[lavel][indexPl];
                            //
                            int current_type = Type[i];
                            int current_lenth = Type[i + 1];
                            //
                            for (int j = 0; j < current_lenth; j++)
                            {
                                double x1 = (Type[i + 8 + j * 2] / 10000000.0d);
                                double x2 = (Type[i + 9 + j * 2] / 10000000.0d);
                                //
                                cGeoCoordinatesToDataArray[(int)ProjectionMercatorFlag](ref x1, ref x2);
                                //
                                if (j > 0)
                                {
                                    if (x1 > maxPointX)
                                        maxPointX = x1;
                                    if (x1 < minPointY)
                                        minPointY = x1;
                                    if (x2 > maxPointY)
                                        maxPointY = x2;
                                    if (x2 < minPointX)
                                        minPointX = x2;
                                }
                                else
                                {
                                    maxPointX = x1;
                                    minPointY = x1;
                                    maxPointY = x2;
                                    minPointX = x2;
                                }
                                //
                                Type[i + 8 + j * 2] = (int)x1;
                                Type[i + 9 + j * 2] = (int)x2;
                            }
                            Type[i + 4] = (int)minPointY;
                            Type[i + 5] = (int)minPointX;
                            Type[i + 6] = (int)maxPointX;
                            Type[i + 7] = (int)maxPointY;
                            //
                            int resalt_Pipy = PaletteInfoArray.TypeFind(PaletteInfoArray.PolylinePalItems, current_type);
                            Information.IndexObject = ((resalt_Pipy == -1) ? PaletteInfoArray.PolylinePalItems.Length - 1 : resalt_Pipy);
                            //Точка внутреннего объета не рисуется.
                            Information.innerPolygon = false;
                            //
                            Information.LayerNumber = Type[i + 3] & 255;
                            //
                            i += current_lenth * 3 + 8;
                            //
                            if (i < 0)
                                break;
                            //
                            string TestFirstString = Polygone[indexPl];
                            // A label is valid when the string starts with
                            // MassCharHiddenCharacter1, has its first ']' at index 6 and holds a
                            // hex count at indices 4–5. Values above 32 lose 32, and a result from
                            // 1 to 6 sets indexTextBox to 7, the prefix length; anything else sets
                            // 0. For example, "23" parses as 35, becomes 3 and is accepted. A null
                            // string throws, so the method returns false.
                            if (TestFirstString.StartsWith(MassCharHiddenCharacter1))
                            {
                                int countStrlenth = TestFirstString.IndexOf(']') + 1;
                                if (countStrlenth == 7)
                                {
                                    if (int.TryParse(TestFirstString.Substring(4, 2), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out int testArrayCount))
                                    {
                                        if (testArrayCount > 32)
                                            // Больше 32 - без градиента.
                                            testArrayCount -= 32;

                                        if (testArrayCount > 0 && testArrayCount < 7)
                                            Information.indexTextBox = countStrlenth;
                                        else
                                            Information.indexTextBox = 0; //  Признак некорректной строки.
                                    }
                                    else
                                        Information.indexTextBox = 0; //  Признак некорректной строки.
                                }
                                else
                                    Information.indexTextBox = 0; //  Признак некорректной строки.
                            }
                            else
                                Information.indexTextBox = 0;
                            //

                            indexPl++;
                        }
                        //
                        if (i != NumberPolyline || indexPl != CounterStringPolyline[lavel])
                        {
                            // Fails on the same stride and count mismatch as the polygon walk,
                            // here for polylines.
                            return false;
                        }
                        //
                        Type = IntArrayPointers[lavel];
                        Polygone = StringArrayPointers[lavel];
                        i = 0;
                        // Points take a fixed 10 ints, with a single coordinate at i + 8 and i +
                        // 9. Their bounding box is that point repeated at i + 4..i + 7.
                        while (i < NumberPoint)
                        {
                            InfoObject Information = DataInfPointers[lavel][indexPo];
                            //
                            int current_type = Type[i];
                            int current_lenth = Type[i + 1];
                            //
                            double x1 = (Type[i + 8] / 10000000.0d);
                            double x2 = (Type[i + 9] / 10000000.0d);
                            //
                            cGeoCoordinatesToDataArray[(int)ProjectionMercatorFlag](ref x1, ref x2);
                            //
                            Type[i + 8] = (int)x1;
                            Type[i + 9] = (int)x2;
                            //
                            Type[i + 4] = (int)x1;
                            Type[i + 5] = (int)x2;
                            Type[i + 6] = (int)x1;
                            Type[i + 7] = (int)x2;
                            //
                            int resalt_Pipy = PaletteInfoArray.TypeFind(PaletteInfoArray.PointPalItems, current_type);
                            Information.IndexObject = ((resalt_Pipy == -1) ? PaletteInfoArray.PointPalItems.Length - 1 : resalt_Pipy);
                            //Точка внутреннего объета не рисуется.
                            Information.innerPolygon = false;
                            //
                            Information.LayerNumber = Type[i + 3] & 255;
                            //
                            i += 10;
                            //
                            if (i < 0)
                                break;
                            //
                            Information.indexTextBox = 0;

                            indexPo++;
                        }
                        //
                        if (i != NumberPoint || indexPo != CounterStringPointers[lavel])
                        {
                            return false;
                        }
                    }
                }
                catch
                {
                    return false;
                }
                #endregion
            }
            else
            {
                #region Old Fotmat
                // Old format: only the palette index, nested flag, layer and label prefix are set.
                // Coordinates and boxes are left as stored, and the same stride and count checks
                // apply.
                try
                {
                    for (int lavel = 0; lavel <= MaxMpLavel; lavel++)
                    {
                        int indexP = 0;
                        int indexPl = 0;
                        int indexPo = 0;
                        int NumberInt = CounterIntMassPolygone[lavel];
                        int NumberPolyline = CounterIntMassPolyline[lavel];
                        int NumberPoint = CounterIntMassPointers[lavel];

                        int[] Type = IntArrayPolygone[lavel];
                        string[] Polygone = StringArrayPolygone[lavel];
                        //
                        int i = 0;
                        //
                        while (i < NumberInt)
                        {
                            int current_type = Type[i];
                            InfoObject Information = DataInfPolygone[lavel][indexP];
                            //
                            if (current_type == 75)
                            {
                                // Boundary polygons are collected exactly as in the new-format
                                // branch.
                                MassBoundaryMaps[lavel][CountBoundaryMaps[lavel]] = i;
                                CountBoundaryMaps[lavel]++;
                            }
                            //
                            int current_lenth = Type[i + 1];

                            int resalt_Pipy = PaletteInfoArray.TypeFind(PaletteInfoArray.PolygonePalItems, current_type);
                            Information.IndexObject = ((resalt_Pipy == -1) ? PaletteInfoArray.PolygonePalItems.Length - 1 : resalt_Pipy);
                            //Флаг вложенного объекта.
                            if ((Type[i + 2] & 65536) != 0)
                            {
                                EstVnutrenniiPolygoni = true;
                                //Точка вложенного объекта рисуется.
                                Information.innerPolygon = true;
                            }
                            else
                                Information.innerPolygon = false;

                            Information.LayerNumber = Type[i + 3] & 255;

                            // Same 2n + 8 polygon stride. A negative offset breaks out and makes
                            // the check below fail.
                            i += current_lenth * 2 + 8;
                            //
                            if (i < 0)
                                break;
                            //
                            Information.indexTextBox = 0;

                            indexP++;
                        }
                        //
                        if (i != NumberInt || indexP != CounterStringPolygone[lavel])
                        {
                            return false;
                        }
                        //
                        Type = IntArrayPolyline[lavel];
                        Polygone = StringArrayPolyline[lavel];
                        //
                        i = 0;
                        //
                        while (i < NumberPolyline)
                        {
                            InfoObject Information = DataInfPolyline[lavel][indexPl];
                            //
                            int current_type = Type[i];
                            int current_lenth = Type[i + 1];

                            int resalt_Pipy = PaletteInfoArray.TypeFind(PaletteInfoArray.PolylinePalItems, current_type);
                            Information.IndexObject = ((resalt_Pipy == -1) ? PaletteInfoArray.PolylinePalItems.Length - 1 : resalt_Pipy);
                            //Точка внутреннего объета не рисуется.
                            Information.innerPolygon = false;
                            //
                            Information.LayerNumber = Type[i + 3] & 255;

                            // Same 3n + 8 polyline stride as the new-format walk.
                            i += current_lenth * 3 + 8;
                            //
                            if (i < 0)
                                break;
                            //
                            string TestFirstString = Polygone[indexPl];
                            if (TestFirstString.StartsWith(MassCharHiddenCharacter1))
                            {
                                // Same label prefix rule as in the new-format branch: the first
                                // ']' must sit at index 6.
                                int countStrlenth = TestFirstString.IndexOf(']') + 1;
                                if (countStrlenth == 7)
                                {
                                    if (int.TryParse(TestFirstString.Substring(4, 2), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out int testArrayCount))
                                    {
                                        if (testArrayCount > 32)
                                            // Больше 32 - без градиента.
                                            testArrayCount -= 32;

                                        if (testArrayCount > 0 && testArrayCount < 7)
                                            Information.indexTextBox = countStrlenth;
                                        else
                                            Information.indexTextBox = 0; //  Признак некорректной строки.
                                    }
                                    else
                                        Information.indexTextBox = 0; //  Признак некорректной строки.
                                }
                                else
                                    Information.indexTextBox = 0; //  Признак некорректной строки.
                            }
                            else
                                Information.indexTextBox = 0;
                            //

                            indexPl++;
                        }
                        //
                        if (i != NumberPolyline || indexPl != CounterStringPolyline[lavel])
                        {
                            return false;
                        }
                        //
                        Type = IntArrayPointers[lavel];
                        Polygone = StringArrayPointers[lavel];
                        //
                        i = 0;
                        //
                        while (i < NumberPoint)
                        {
                            InfoObject Information = DataInfPointers[lavel][indexPo];
                            //
                            int current_type = Type[i];
                            int current_lenth = Type[i + 1];
                            //
                            int resalt_Pipy = PaletteInfoArray.TypeFind(PaletteInfoArray.PointPalItems, current_type);
                            Information.IndexObject = ((resalt_Pipy == -1) ? PaletteInfoArray.PointPalItems.Length - 1 : resalt_Pipy);
                            //Точка внутреннего объета не рисуется.
                            Information.innerPolygon = false;
                            //
                            Information.LayerNumber = Type[i + 3] & 255;
                            //
                            i += 10;
                            //
                            if (i < 0)
                                break;
                            //
                            Information.indexTextBox = 0;

                            indexPo++;
                        }
                        //
                        if (i != NumberPoint || indexPo != CounterStringPointers[lavel])
                        {
                            return false;
                        }
                    }
                }
                catch
                {
                    return false;
                }
                #endregion
            }
            //
            for (int lavel = 0; lavel <= MaxMpLavel; lavel++)
            {
                //
                if (CounterIntMassPolygone[lavel] > 0 && CounterIntMassPolygone[lavel] != IntArrayPolygone[lavel].Length)
                    return false;
                // Each nonzero counter must equal its array's length exactly, so the arrays may
                // not carry spare capacity. A zero counter skips its check.
                if (CounterIntMassPolyline[lavel] > 0 && CounterIntMassPolyline[lavel] != IntArrayPolyline[lavel].Length)
                    return false;
                if (CounterIntMassPointers[lavel] > 0 && CounterIntMassPointers[lavel] != IntArrayPointers[lavel].Length)
                    return false;
                if (CounterStringPolygone[lavel] > 0 && CounterStringPolygone[lavel] != StringArrayPolygone[lavel].Length)
                    return false;
                if (CounterStringPolygone[lavel] > 0 && CounterStringPolygone[lavel] != AllInfArrayPolygone[lavel].Length)
                    return false;
                if (CounterStringPolygone[lavel] > 0 && CounterStringPolygone[lavel] != DataInfPolygone[lavel].Length)
                    return false;
                if (CounterStringPolyline[lavel] > 0 && CounterStringPolyline[lavel] != StringArrayPolyline[lavel].Length)
                    return false;
                if (CounterStringPolyline[lavel] > 0 && CounterStringPolyline[lavel] != AllInfArrayPolyline[lavel].Length)
                    return false;
                if (CounterStringPolyline[lavel] > 0 && CounterStringPolyline[lavel] != DataInfPolyline[lavel].Length)
                    return false;
                if (CounterStringPointers[lavel] > 0 && CounterStringPointers[lavel] != StringArrayPointers[lavel].Length)
                    return false;
                if (CounterStringPointers[lavel] > 0 && CounterStringPointers[lavel] != AllInfArrayPointers[lavel].Length)
                    return false;
                if (CounterStringPointers[lavel] > 0 && CounterStringPointers[lavel] != DataInfPointers[lavel].Length)
                    return false;
            }
            //
            if (CountNameCountry > 0 && CountNameCountry != NameCountry.Length)
                return false;
            // The same exact-length rule applies to the country, region, city and traffic point
            // tables.
            if (CountNameRegions > 0 && CountNameRegions != NameRegions.Length)
                return false;
            if (CountNameSity > 0 && CountNameSity != NameSity.Length)
                return false;
            if (CountIntTraffPoints > 0 && CountIntTraffPoints != IntTraffPoints.Length)
                return false;
            //
            maxZoomNonPositiveOffset = GetMaxZoom();
            // Все ок.
            return true;
        }

        #endregion
    }
}
