/*
 * Exports map labels to text files, and builds, queries and saves a road graph. HKEdition walks
 * every zoom level from MinZoomLevel to MaxZoomLevel and turns labelled objects into text records.
 * Multi-point objects are placed at the average of their coordinates and point objects at their
 * single coordinate. The records go into one memory buffer per group, are encoded in code page
 * 1251, passed through EncryptBuffer, and each non-empty buffer is written to its own file.
 * RoutingOnTheMapGetGraf reads the polylines of one detail level and links junction vertices into
 * a Graf, with edge weights as summed distance or as distance divided by a per-road speed scale.
 * RoutingOnTheMapDrawPath and SaveGrafInFile take such a Graf: the first snaps two coordinates to
 * their nearest nodes and returns the route points, and the second writes the graph with a
 * resolution derived from the zoom.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Text;
using System.Threading;
using App.Loader;
namespace Maler
{
    public partial class HandleMap : HandleMapAbstract
    {
        #region обработка карт
        /// <summary>
        /// Обработка карт
        /// </summary>
        public override Boolean HKEdition(String PathFile, Boolean shifr)
        {
            // Ends up holding the EncryptBuffer result for the last non-empty buffer. It stays
            // false when nothing is exported or when the early exit below is taken.
            Boolean BoolTmp = false;
            // With EdgeCount of 2 or more, no labels are exported and false is returned.
            if (EdgeCount >= 2)
            {
                return BoolTmp;
            }
            // One buffer is made per group. With no groups, everything goes to a single buffer
            // that is later written to PathFile itself.
            Int32 CountFileTmp = (StreetCount > 0) ? StreetCount : 1;
            MemoryStream[] MPutFileTmp = new MemoryStream[CountFileTmp];
            #region инит памяти
            for (Int32 i = 0; i < CountFileTmp; i++)
            {
                MPutFileTmp[i] = new MemoryStream();
            }
            #endregion
            // An exception anywhere in the walk stops it for all remaining levels. The buffers are
            // still written out below with whatever they hold at that point.
            try
            {
                // Labels from all zoom levels, inclusive at both ends, go into the same buffers.
                for (Int32 j = MinZoomLevel; j <= MaxZoomLevel; j++)
                {
                    Int32[] MMapElementTmp = FirstIndexes[j];
                    Int32 MKolMMapElementTmp = LayerCounts[j];
                    String MPathBufTmp;
                    String MResolvedTmp;
                    Int32 MFByPointTmp;
                    Byte[] MSentenceBufTmp;
                    Int32 CountMapElementTmp;
                    Int32 i, j2;
                    Double LngForecast, LatForecast;
                    Double MGrannLng, MGrannLat;
                    Int32 MValueCount;
                    #region подписи объектов с центром
                    // j2 walks the flat record array while i counts records. i indexes ExtraTexts
                    // and LabelTexts, so the two counters must stay in step.
                    for (j2 = 0, i = 0; j2 < MKolMMapElementTmp; i++)
                    {
                        // Record layout: [j2+1] is the coordinate pair count n, the low 16 bits of
                        // [j2+2] are a 1-based group number, and n lng/lat pairs start at [j2+8].
                        CountMapElementTmp = MMapElementTmp[j2 + 1];
                        MFByPointTmp = MMapElementTmp[j2 + 2] & 0xFFFF;
                        // Group 0 is accepted only when there is a single buffer. Example:
                        // StreetCount 3 gives buffers 0..2, and group 2 lands in buffer 1, while
                        // group 0 or 4 is skipped. With StreetCount 0, only group 0 passes.
                        if (((MFByPointTmp > 0) || (CountFileTmp == 1)) && (MFByPointTmp <= StreetCount))
                        {
                            if (MFByPointTmp > 0)
                            {
                                MFByPointTmp--;
                            }
                            MPathBufTmp = "";
                            MValueCount = 0;
                            // Each text field has its semicolons replaced by commas and is
                            // followed by the separator string.
                            if (TryResolvePath(ExtraTexts[j][i], StringTable.Get(16863), out MResolvedTmp))
                            {
                                MValueCount++;
                                MPathBufTmp = MResolvedTmp.Replace(';', ',') + StringTable.Get(17251);
                            }
                            if (LabelTexts[j][i].Length > 0)
                            {
                                MValueCount++;
                                MPathBufTmp = MPathBufTmp + LabelTexts[j][i].Replace(';', ',') + StringTable.Get(17251);
                            }
                            if (MPathBufTmp.Length > 0)
                            {
                                // The label position is the plain average of the normalized vertex
                                // coordinates. For example, normalized vertices (10, 20) and (30,
                                // 40) give (20, 30).
                                MGrannLng = 0.0;
                                MGrannLat = 0.0;
                                for (Int32 k2 = 0; k2 < CountMapElementTmp; k2++)
                                {
                                    LngForecast = MMapElementTmp[j2 + 8 + k2 * 2];
                                    LatForecast = MMapElementTmp[j2 + 9 + k2 * 2];
                                    NormalizeLatLng(ref LngForecast, ref LatForecast);
                                    MGrannLng += LngForecast;
                                    MGrannLat += LatForecast;
                                }
                                MGrannLng /= CountMapElementTmp;
                                MGrannLat /= CountMapElementTmp;
                                // With only one text field, an extra separator is added, so every
                                // record carries two text fields before the coordinates.
                                if (MValueCount != 2)
                                {
                                    MPathBufTmp += StringTable.Get(17251);
                                }
                                // Invariant culture keeps the decimal separator independent of the
                                // machine's regional settings.
                                MPathBufTmp += String.Format(StringTable.Get(17254), MGrannLng.ToString(StringTable.Get(17273), System.Globalization.CultureInfo.InvariantCulture), MGrannLat.ToString(StringTable.Get(17273), System.Globalization.CultureInfo.InvariantCulture));
                                MSentenceBufTmp = Encoding.GetEncoding(1251).GetBytes(MPathBufTmp);
                                MPutFileTmp[MFByPointTmp]?.Write(MSentenceBufTmp, 0, MSentenceBufTmp.Length);
                            }
                        }
                        #region сдвиг к следующему объекту
                        // The record stride is n*2+8 ints: eight header ints plus n coordinate
                        // pairs. For example, n = 3 moves j2 by 14.
                        j2 += CountMapElementTmp * 2 + 8;
                        #endregion
                    }
                    #endregion
                    #region подписи точечных объектов
                    // Point records have a fixed stride of 10, with one coordinate pair at [j2+8]
                    // and [j2+9]. LayerSizes bounds this array, while LayerCounts bounded the
                    // first one.
                    Int32 MLayerSizeTmp = LayerSizes[j];
                    MMapElementTmp = ThirdIndexes[j];
                    for (j2 = 0, i = 0; j2 < MLayerSizeTmp; j2 += 10, i++)
                    {
                        MFByPointTmp = MMapElementTmp[j2 + 2] & 0xFFFF;
                        if (((MFByPointTmp > 0) || (CountFileTmp == 1)) && (MFByPointTmp <= StreetCount))
                        {
                            if (MFByPointTmp > 0)
                            {
                                MFByPointTmp--;
                            }
                            MPathBufTmp = "";
                            MValueCount = 0;
                            // The first lookup on GroupTexts uses the same key as the lookup for
                            // multi-point objects.
                            if (TryResolvePath(GroupTexts[j][i], StringTable.Get(16863), out MResolvedTmp))
                            {
                                MValueCount++;
                                MPathBufTmp = MResolvedTmp.Replace(';', ',') + StringTable.Get(17251);
                            }
                            // When both lookups succeed, the second result is appended to the
                            // buffer. The count then reaches 2, so no empty field is added.
                            if ((MValueCount == 1) && TryResolvePath(GroupTexts[j][i], StringTable.Get(16886), out MResolvedTmp))
                            {
                                MValueCount++;
                                MPathBufTmp = MPathBufTmp + MResolvedTmp.Replace(';', ',') + StringTable.Get(17251);
                            }
                            else if (StyleTexts[j][i].Length > 0)
                            {
                                // Reached when the first lookup failed or when the second lookup
                                // failed. In either case the style text fills the next field if it
                                // is not empty.
                                MValueCount++;
                                MPathBufTmp = MPathBufTmp + StyleTexts[j][i].Replace(';', ',') + StringTable.Get(17251);
                            }
                            if (MPathBufTmp.Length > 0)
                            {
                                // Point labels use their single coordinate directly, with no
                                // averaging.
                                LngForecast = MMapElementTmp[j2 + 8];
                                LatForecast = MMapElementTmp[j2 + 9];
                                NormalizeLatLng(ref LngForecast, ref LatForecast);
                                if (MValueCount != 2)
                                {
                                    MPathBufTmp += StringTable.Get(17251);
                                }
                                MPathBufTmp += String.Format(StringTable.Get(17254), LngForecast.ToString(StringTable.Get(17273), System.Globalization.CultureInfo.InvariantCulture), LatForecast.ToString(StringTable.Get(17273), System.Globalization.CultureInfo.InvariantCulture));
                                MSentenceBufTmp = Encoding.GetEncoding(1251).GetBytes(MPathBufTmp);
                                MPutFileTmp[MFByPointTmp]?.Write(MSentenceBufTmp, 0, MSentenceBufTmp.Length);
                            }
                        }
                    }
                    #endregion
                }
            }
            catch { }
            #region запись файлов
            // Group files are created in the same directory as PathFile.
            String lstrDirectory = Path.GetDirectoryName(PathFile);
            String lstrDrWay;
            for (Int32 i = 0; i < CountFileTmp; i++)
            {
                // Empty buffers produce no file, so groups without labels leave nothing on disk
                // and do not change the return value.
                if (MPutFileTmp[i].Length <= 0)
                {
                    MPutFileTmp[i].Close();
                    continue;
                }
                Byte[] array1 = MPutFileTmp[i].ToArray();
                // shifr is also what selects between the two file extensions below.
                BoolTmp = EncryptBuffer(array1, array1.Length, "", shifr);
                FileStream f = null;
                try
                {
                    if (StreetCount > 0)
                    {
                        #region выбрать имя улицы
                        // ObjectOffsets holds a 1-based index into StreetNames. A value of 0, or
                        // one at or past NodeCount, leaves the name suffix empty.
                        Int32 ii = ObjectOffsets[i] - 1;
                        if (ii >= 0 && ii < NodeCount)
                        {
                            lstrDrWay = StreetNames[ii];
                            if (lstrDrWay.Length > 0)
                            {
                                // Spaces become underscores and a fixed prefix is added, so a
                                // multi-word name becomes one token appended after ObjectNames[i].
                                lstrDrWay = lstrDrWay.Replace(' ', '_');
                                lstrDrWay = StringTable.Get(17239) + lstrDrWay;
                            }
                        }
                        else
                        {
                            lstrDrWay = "";
                        }
                        #endregion
                        if (shifr)
                        {
                            // The file lies in the directory of PathFile. The extension differs
                            // between encrypted and plain output.
                            f = new FileStream(Path.Combine(lstrDirectory, ObjectNames[i] + lstrDrWay + StringTable.Get(17278)), FileMode.Create);
                        }
                        else
                        {
                            f = new FileStream(Path.Combine(lstrDirectory, ObjectNames[i] + lstrDrWay + StringTable.Get(17289)), FileMode.Create);
                        }
                    }
                    else
                    {
                        // Without groups, the single buffer replaces the file at PathFile, since
                        // FileMode.Create truncates an existing file.
                        f = new FileStream(PathFile, FileMode.Create);
                    }
                }
                catch
                { f = null; }
                // If the file could not be created, the exception was swallowed and this buffer is
                // dropped while the loop moves on.
                if (f != null)
                {
                    #region запись в файл
                    f.Write(array1, 0, array1.Length);
                    f.Close();
                    #endregion
                }
                // Every buffer is closed, whether or not it was written.
                MPutFileTmp[i].Close();

            }
            #endregion

            return BoolTmp;

        }
        #endregion
        #region построить и вернуть граф
        /// <summary>
        /// построить и вернуть граф дорог
        /// </summary>
        public override Graf RoutingOnTheMapGetGraf(SettingsForMaps CurrentConfigurationMap, Boolean TimePath)
        {
            Graf ret = null;
            // Returns null when no default zoom index is set.
            if (DefaultZoomIndex <= -1)
            {
                return ret;
            }
            ManualResetEvent abortQuery = CurrentConfigurationMap.abortDrawEvent;
            // Only the level given by levelOfDetail is read. Its index array, layer size and entry
            // list must all come from the same level index.
            Int32 MLevelTmp = CurrentConfigurationMap.levelOfDetail;
            Int32[] MMapElementTmp = SecondIndexes[MLevelTmp];
            Int32 MLayerOffsetTmp = LayerOffsets[MLevelTmp];
            PolylineEntry[] MEntriesTmp = SecondaryLists[MLevelTmp];
            // Collects intermediate vertices between two junctions. They become the shape points
            // of the edge that joins those junctions.
            List<GeoPoint> DeleteFromTheList = new List<GeoPoint>();
            // Holds the previous vertex in raw units. Normalized copies are made only when a
            // segment length is measured.
            Double MPrevLngTmp = 0.0;
            Double MPrevLatTmp = 0.0;

            try
            {
                #region инит
                ret = new Graf(2, TimePath);
                #endregion

                #region по времени
                if (TimePath)
                {
                    #region перебор объектов
                    Boolean BoolTmp;
                    Int32 i, ii, ik, j;

                    // i walks the flat polyline array and ii counts records, indexing MEntriesTmp.
                    for (i = 0, ii = 0; i < MLayerOffsetTmp; ii++)
                    {
                        #region проверка потоков
                        // The abort event is polled without blocking once every 100 records. A
                        // signal returns null and drops the partial graph.
                        if ((ii % 100) == 0)
                        {
                            if (abortQuery != null)
                            {
                                if (abortQuery.WaitOne(0))
                                {
                                    return null;
                                }
                            }
                        }
                        #endregion
                        #region выбор дуги
                        // Record layout: [i+1] is the vertex count n and [i+2] holds flags. n
                        // coordinate pairs start at [i+8], and n node ids follow at [i+8+2n].
                        Int32 MSDWJujTmpi = MMapElementTmp[i + 1];
                        Int32 MFlagsTmp = MMapElementTmp[i + 2];
                        // Bit 20 marks one-way. Bits 21-23 give a 3-bit value passed to AddEdge,
                        // and bits 17-19 pick one of eight speed scales.
                        Boolean BisOneWayMovementTmp_ = ((MFlagsTmp >> 20) & 1) == 1;
                        Int32 MSDW_imputeTmp_ = (MFlagsTmp >> 21) & 0x7;
                        Double MSDW_ChVelocContomponentTmpmps = PaletteInfoArray.Scales[(MFlagsTmp >> 17) & 0x7];
                        PolylineEntry MEntryTmp = MEntriesTmp[ii];
                        #endregion
                        #region ckeck графа дорог
                        // Polylines whose palette item is not marked roadGraph are skipped, but
                        // they still advance i and ii.
                        if (PaletteInfoArray.PolylinePalItems[MEntryTmp.PaletteIndex].roadGraph)
                        {
                            #region задание вершин
                            Int32 StartPointIStreetCorner = -1;
                            Int32 EndPointIStreetCorner = -1;
                            Int32 CountSegments = MSDWJujTmpi * 2;
                            Double LengthBypass = 0.0;
                            DeleteFromTheList.Clear();
                            #endregion
                            #region проход по дуге
                            for (j = 0; j < MSDWJujTmpi; j++)
                            {
                                Int32 MRawLngTmp = MMapElementTmp[i + 8 + j * 2];
                                Int32 MRawLatTmp = MMapElementTmp[i + 9 + j * 2];
                                // A node id of 0 or more marks a junction vertex. A negative id
                                // marks a plain shape vertex.
                                ik = MMapElementTmp[i + 8 + CountSegments + j];
                                Double LngForecast, LatForecast;
                                LngForecast = MRawLngTmp;
                                LatForecast = MRawLatTmp;
                                NormalizeLatLng(ref LngForecast, ref LatForecast);
                                if (ik >= 0)
                                {
                                    StartPointIStreetCorner = ret.FindOrAddNode(MRawLngTmp, MRawLatTmp, LngForecast, LatForecast, ik, out BoolTmp);
                                }
                                else
                                {
                                    // Shape vertices after the first junction add their segment
                                    // length and are kept as shape points. Those before the first
                                    // junction are ignored.
                                    StartPointIStreetCorner = -1;
                                    BoolTmp = false;
                                    if (EndPointIStreetCorner > -1)
                                    {
                                        NormalizeLatLng(ref MPrevLngTmp, ref MPrevLatTmp);
                                        LengthBypass += PaletteInfoArray.ComputeSphericalAngle(MPrevLatTmp, MPrevLngTmp, LatForecast, LngForecast) / MSDW_ChVelocContomponentTmpmps;
                                        DeleteFromTheList.Add(new GeoPoint { Lng = LngForecast, Lat = LatForecast });
                                    }
                                }
                                // ObjectFlags is read as triples. For each triple whose middle
                                // value equals this vertex's node id, a transition is added at the
                                // node using the first and third values.
                                if (BoolTmp && (ObjectFlags.Count > 0))
                                {
                                    for (Int32 k = 1; k < ObjectFlags.Count; k += 3)
                                    {
                                        if (ObjectFlags[k] == ik)
                                        {
                                            ret.AddTransition(StartPointIStreetCorner, ObjectFlags[k - 1], ObjectFlags[k + 1]);
                                        }
                                    }
                                }
                                // On reaching a junction after a previous one, the last segment is
                                // added and an edge runs from the previous junction to this one.
                                // Example: segments of 120 and 80 with scale 10 give a weight of
                                // 20.
                                if (EndPointIStreetCorner > -1 && StartPointIStreetCorner > -1)
                                {
                                    NormalizeLatLng(ref MPrevLngTmp, ref MPrevLatTmp);
                                    LengthBypass += PaletteInfoArray.ComputeSphericalAngle(MPrevLatTmp, MPrevLngTmp, LatForecast, LngForecast) / MSDW_ChVelocContomponentTmpmps;
                                    // Convert.ToInt32 rounds to the nearest value, with ties to
                                    // even, so 12.5 becomes 12.
                                    Int32 MSXimmBTmp = ret.AddEdge(EndPointIStreetCorner, StartPointIStreetCorner, Convert.ToInt32(LengthBypass), BisOneWayMovementTmp_, MSDW_imputeTmp_, out BoolTmp);
                                    // When AddEdge reports true through its out flag, the edge's
                                    // old shape points are cleared before the new ones are added.
                                    if (BoolTmp)
                                    {
                                        ret.ClearShapePoints(MSXimmBTmp);
                                    }
                                    if (DeleteFromTheList.Count != 0)
                                    {
                                        ret.AddShapePoints(MSXimmBTmp, DeleteFromTheList);
                                    }
                                    DeleteFromTheList.Clear();
                                    LengthBypass = 0.0;
                                }

                                // Only junctions become the start of the next edge. Vertices after
                                // the last junction of a polyline are accumulated, but discarded
                                // when the next road polyline clears the list.
                                if (StartPointIStreetCorner > -1)
                                {
                                    EndPointIStreetCorner = StartPointIStreetCorner;
                                }
                                MPrevLngTmp = MRawLngTmp;
                                MPrevLatTmp = MRawLatTmp;
                            }
                            #endregion
                        }
                        #endregion
                        // The stride is 3n+8 ints: the header, n pairs and n node ids. For
                        // example, n = 4 moves i by 20.
                        i += MSDWJujTmpi * 3 + 8;
                    }
                    #endregion
                }
                #endregion
                #region по расстоянию
                else
                {
                    #region перебор объектов
                    // Same walk as the time branch, except segment lengths are summed without
                    // dividing by a speed scale. Segments of 120 and 80 therefore give a weight of
                    // 200.
                    Boolean BoolTmp;
                    Int32 i, ii, ik, j;

                    for (i = 0, ii = 0; i < MLayerOffsetTmp; ii++)
                    {
                        #region проверка потоков
                        if ((ii % 100) == 0)
                        {
                            if (abortQuery != null)
                            {
                                if (abortQuery.WaitOne(0))
                                {
                                    return null;
                                }
                            }
                        }
                        #endregion
                        #region выбор дуги
                        Int32 MSDWJujTmpi = MMapElementTmp[i + 1];
                        Int32 MFlagsTmp = MMapElementTmp[i + 2];
                        Boolean BisOneWayMovementTmp_ = ((MFlagsTmp >> 20) & 1) == 1;
                        Int32 MSDW_imputeTmp_ = (MFlagsTmp >> 21) & 0x7;
                        PolylineEntry MEntryTmp = MEntriesTmp[ii];
                        #endregion
                        #region ckeck графа дорог
                        if (PaletteInfoArray.PolylinePalItems[MEntryTmp.PaletteIndex].roadGraph)
                        {
                            #region задание вершин
                            Int32 StartPointIStreetCorner = -1;
                            Int32 EndPointIStreetCorner = -1;
                            Int32 CountSegments = MSDWJujTmpi * 2;
                            Double LengthBypass = 0.0;
                            DeleteFromTheList.Clear();
                            #endregion
                            #region проход по дуге
                            for (j = 0; j < MSDWJujTmpi; j++)
                            {
                                Int32 MRawLngTmp = MMapElementTmp[i + 8 + j * 2];
                                Int32 MRawLatTmp = MMapElementTmp[i + 9 + j * 2];
                                ik = MMapElementTmp[i + 8 + CountSegments + j];
                                Double LngForecast, LatForecast;
                                LngForecast = MRawLngTmp;
                                LatForecast = MRawLatTmp;
                                NormalizeLatLng(ref LngForecast, ref LatForecast);
                                if (ik >= 0)
                                {
                                    StartPointIStreetCorner = ret.FindOrAddNode(MRawLngTmp, MRawLatTmp, LngForecast, LatForecast, ik, out BoolTmp);
                                }
                                else
                                {
                                    StartPointIStreetCorner = -1;
                                    BoolTmp = false;
                                    if (EndPointIStreetCorner > -1)
                                    {
                                        NormalizeLatLng(ref MPrevLngTmp, ref MPrevLatTmp);
                                        LengthBypass += PaletteInfoArray.ComputeSphericalAngle(MPrevLatTmp, MPrevLngTmp, LatForecast, LngForecast);
                                        DeleteFromTheList.Add(new GeoPoint { Lng = LngForecast, Lat = LatForecast });
                                    }
                                }
                                if (BoolTmp && (ObjectFlags.Count > 0))
                                {
                                    for (Int32 k = 1; k < ObjectFlags.Count; k += 3)
                                    {
                                        if (ObjectFlags[k] == ik)
                                        {
                                            ret.AddTransition(StartPointIStreetCorner, ObjectFlags[k - 1], ObjectFlags[k + 1]);
                                        }
                                    }
                                }
                                if (EndPointIStreetCorner > -1 && StartPointIStreetCorner > -1)
                                {
                                    NormalizeLatLng(ref MPrevLngTmp, ref MPrevLatTmp);
                                    LengthBypass += PaletteInfoArray.ComputeSphericalAngle(MPrevLatTmp, MPrevLngTmp, LatForecast, LngForecast);
                                    Int32 MSXimmBTmp = ret.AddEdge(EndPointIStreetCorner, StartPointIStreetCorner, Convert.ToInt32(LengthBypass), BisOneWayMovementTmp_, MSDW_imputeTmp_, out BoolTmp);
                                    if (BoolTmp)
                                    {
                                        ret.ClearShapePoints(MSXimmBTmp);
                                    }
                                    if (DeleteFromTheList.Count != 0)
                                    {
                                        ret.AddShapePoints(MSXimmBTmp, DeleteFromTheList);
                                    }
                                    DeleteFromTheList.Clear();
                                    LengthBypass = 0.0;
                                }

                                if (StartPointIStreetCorner > -1)
                                {
                                    EndPointIStreetCorner = StartPointIStreetCorner;
                                }
                                MPrevLngTmp = MRawLngTmp;
                                MPrevLatTmp = MRawLatTmp;
                            }
                            #endregion
                        }
                        #endregion
                        i += MSDWJujTmpi * 3 + 8;
                    }
                    #endregion
                }
                #endregion
            }
            catch
            {
                // Any exception discards the graph built so far and returns null.
                ret = null;
                return ret;
            }
            return ret;
        }
        #endregion

        #region Рисуем дорогу по заданым точкам пути
        /// <summary>
        /// Расчет маршрута между двумя точками
        /// </summary>
        public override PointDouble[] RoutingOnTheMapDrawPath(Graf graf, Double Lng1, Double Lat1, Double Lng2, Double Lat2)
        {
            PointDouble[] Bod = null;
            if (graf != null)
            {
                // Both endpoints snap to their nearest graph nodes.
                Int32 vf = graf.FindNearestNode(Lng1, Lat1);
                Int32 vt = graf.FindNearestNode(Lng2, Lat2);
                // ResetVisited runs before every ComputeRoute, so the same Graf is prepared the
                // same way on each call.
                graf.ResetVisited();
                // A result of 0 or less leaves Bod null. Otherwise the original, unsnapped
                // coordinates are passed on to GetRoutePoints.
                if (graf.ComputeRoute(vf, vt) > 0)
                {
                    Bod = graf.GetRoutePoints(Lng1, Lat1, Lng2, Lat2);
                }
            }
            // Null when graf is null or no route was found.
            return Bod;
        }
        #endregion
        #region сохранение графа дороги
        /// <summary>
        /// Сохранение графа дорог в файл
        /// </summary>
        public override void SaveGrafInFile(SettingsForMaps CurrentConfigurationMap, Graf graf)
        {
            if (graf != null)
            {
                // Example: StepY 100 and MeinZoom 2 give 100 / (2π) ≈ 15.92.
                Double resolution = StepY / (CurrentConfigurationMap.MeinZoom * Math.PI);
                // The save result is not passed back to the caller. A null graf writes nothing.
                Boolean BoolTmp = graf.SaveToFile(resolution, CurrentConfigurationMap.DeltaMouseX, CurrentConfigurationMap.DeltaMouseY);
            }
        }
        #endregion
    }
}
