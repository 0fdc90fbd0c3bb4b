/*
 * Matches a track of geographic points to the polylines of a vector map. Each track point inside
 * the map bounds gets a search box `deviation` wide on each side, built with BackVincenty and
 * converted to the grid that the packed polyline array uses. The enabled polylines are then
 * scanned for segments that reach the box, and the nearest one is kept. When the nearest polyline
 * changes between two matched points, the vertices shared by several candidate segments are taken
 * as junctions. MapMatchingAlgorithmReportStreets turns these matches into ReportStreets entries
 * with index ranges and street names, and MapMatchingAlgorithm writes snapped coordinates back
 * into the track. Both methods read the level-of-detail arrays and the palette, and keep their
 * per-point working data in a local array.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing.Imaging;
using GeoClasses;

namespace Maler
{
	public partial class VectorMap:VectorMapAbstract
	{
		#region Константы
		private const string MassCharHandleVector = "Векторная карта АвтоГРАФ";
		private const string MassCharCompanyName = "ООО \"Северный Вектор\"";
		private const string MassCharSpace = " ";
		private const string MassCharHouseNumber = "HouseNumber=";
		private const string MassCharStreetDesc = "StreetDesc=";
		private const string MassCharEND = "[END]";
		private const string MassCharMark = "Mark=";
		private const string MassCharText = "Text=";
		private const string MassCharExtDbIdx = "ExtDbIdx=";
		private const string MassCharSELECT = "ObjectInfo";
		private const string MassCharFROMPolygone = "PolygoneDb";
		private const string MassCharFROMPolyline = "PolylineDb";
		private const string MassCharFROMPointers = "PointersDb";
		private const string MassCharHiddenCharacter1 = "~[0";
		private const char CharHiddenCharacter1 = ']';
		#endregion Константы

		/// <summary>
		/// Reports whether entries z and PrI recorded the same junction vertex, by comparing their
		/// integer Perx/Pery. The Per flag is not checked here; the report pass calls this only
		/// when both points have Per set.
		/// </summary>
		internal override bool ComparisonOfTheCrossroads(SectionAndCrossingTrack[] MassInt, int z, int PrI)
		{
				if (MassInt[z].Perx == MassInt[PrI].Perx && MassInt[z].Pery == MassInt[PrI].Pery)
				return true;
			return false;
		}

	    /// <summary>
	    /// Splits the track into runs of points that follow one street and returns them as entries
	    /// with StartIndex, EndIndex and Street. A first pass matches every point to its nearest
	    /// candidate segment and marks junctions. A second pass visits the points that start a new
	    /// polyline and either adds an entry, extends the last one or drops the point. The list
	    /// comes back empty when no point starts a polyline, or when the two passes' counts
	    /// disagree.
	    /// </summary>
	    public override List<ReportStreets> MapMatchingAlgorithmReportStreets(PointDouble[] Track, double deviation, SettingsVectorMaps CurrentConfigurationMap)
	    {
	        // Counts matched points whose nearest polyline differs from the previous point's, or
	        // whose previous point is unmatched or absent; the second pass is checked against this
	        // count.
	        int UnDefinedItems = 0;
            // Entries are added in track order; each covers the Track indices
            // StartIndex..EndIndex.
            List<ReportStreets> cListReportStreets = new List<ReportStreets>();
	        // Region code of the previous polyline vertex; it is carried from one vertex to the
	        // next and reset at each polyline's first vertex.
	        int outcode = 0;
	        // Polyline data for the chosen level of detail: the used length of the packed int
	        // array, the array itself, and one InfoObject per record indexed by the record
	        // ordinal.
	        int cCounterIntMassPolyline = CounterIntMassPolyline[CurrentConfigurationMap.levelOfDetail];
	        int[] cIntArrayPolyline = IntArrayPolyline[CurrentConfigurationMap.levelOfDetail];
	        InfoObject[] cDataInfPolyline = DataInfPolyline[CurrentConfigurationMap.levelOfDetail];
	        // dLongitudePr/dLatitudePr hold the raw coordinates of the last point that was matched
	        // afresh. No valid latitude equals the start value of 360, so point 0 is never treated
	        // as a repeat and MassInt[i - 1] is not read at i = 0. x1 and y1 first hold box limits
	        // and are later reused as the previous vertex in the segment scan.
	        double x1 = 0, y1 = 0, x2 = 0, y2 = 0, dLongitudePr = 360, dLatitudePr = 360, tmpdistanatIntist, slat1;
	        // Integer search box in grid units; the tests below use ix1, iy1 as lower bounds and
	        // ix2, iy2 as upper bounds.
	        long ix1 = 0, iy1 = 0, ix2 = 0, iy2 = 0;
            // массив для хранения информации по секциям
	        SectionAndCrossingTrack[] MassInt = new SectionAndCrossingTrack[Track.Length];

	        // Определение преобразование ОРТО координат в массивные координаты
	        ConvertGeoCoordinatesToDataArray GeoCoordinatesToDataArray =
	            cGeoCoordinatesToDataArray[(int) ProjectionMercatorFlag];

	        // Начало цикла обработки всех координат
	        for (int i = 0; i < Track.Length; i++)
	        {
	            double dLongitude = Track[i].Longitude;
	            double dLatitude = Track[i].Latitude;
	            // Проверка попадания точки в полигон карты
	            if (HandleInXmax > dLongitude && dLongitude > HandleInXmin && dLatitude > HandleInYmin &&
	                dLatitude < HandleInYmax)
	            {
	                // Проверка наличия дубликата точки на карте
                    if (dLongitude == dLongitudePr && dLatitude == dLatitudePr && MassInt[i - 1].MasterItems > -1)
	                {
		                // A point that repeats the previous raw coordinates, whose predecessor was
		                // matched, reuses that match by copying its entry instead of rescanning
		                // the polylines.
		                MassInt[i] = new SectionAndCrossingTrack(MassInt[i-1]);
	                }
	                else
	                {
		                MassInt[i] = new SectionAndCrossingTrack();
		                // Only freshly matched points become the reference for repeat detection.
		                dLongitudePr = Track[i].Longitude;
		                dLatitudePr = Track[i].Latitude;

                        // BackVincenty gives the point at distance `deviation` along bearings 0,
                        // PiDev2, Math.PI and 3 * Math.PI / 2. From the 0 and Math.PI calls only
                        // the first out value (latitude) is kept, and from the other two only the
                        // second (longitude). So y1/y2 and x1/x2 become the box's limits, and
                        // slat1 takes the discarded halves.
                        BackVincenty(dLatitude, dLongitude, deviation, 0, out y1, out slat1);
                        BackVincenty(dLatitude, dLongitude, deviation, PiDev2, out slat1, out x1);
                        BackVincenty(dLatitude, dLongitude, deviation, Math.PI, out y2, out slat1);
                        BackVincenty(dLatitude, dLongitude, deviation, 3 * Math.PI / 2, out slat1, out x2);

                        // The box limits and the point itself are converted into the polyline grid
                        // by the function chosen by ProjectionMercatorFlag. All overlap tests and
                        // distances below are in grid units.
                        GeoCoordinatesToDataArray(ref x2, ref y2);
                        GeoCoordinatesToDataArray(ref x1, ref y1);
                        GeoCoordinatesToDataArray(ref dLongitude, ref dLatitude);

		                // ix1/ix2 come from the 3 * Math.PI / 2 and PiDev2 results, and iy1/iy2
		                // from the 0 and Math.PI results. The doubles x1 and y1 are not needed for
		                // the box after this.
		                ix1 = (long) x2;
		                iy2 = (long) y2;
		                ix2 = (long) x1;
		                iy1 = (long) y1;

	                    // Проверка попадания координаты в габаритную коробку карты
		                tmpdistanatIntist = double.MaxValue;
		                // indx walks the packed int array record by record; indxstr is the record
		                // ordinal that indexes cDataInfPolyline and the name array.
		                int indx = 0;
		                int indxstr = 0;
                        #region Цикл по всем улицам и точкам
		                // Each polyline record in the array is a header with the point count at +1
		                // and the bounding box at +4..+7, followed by the x,y pairs from +8 and then
		                // one node id per point, so the index advances by countPoint*3 + 8.
		                // indxstr counts records and must be advanced on
		                // every path to stay aligned with cDataInfPolyline and the name array.
		                while (indx < cCounterIntMassPolyline)
		                {
		                    // countPoint is read before the palette test because every branch
		                    // needs it to step over the record.
		                    int countPoint = cIntArrayPolyline[indx + 1];
                            // Polylines whose palette entry has YesNo cleared are passed over
                            // without looking at their geometry.
                            if (PaletteInfoArray.PolylinePalItems[cDataInfPolyline[indxstr].IndexObject].YesNo)
                            {
                                // The record's bounding box: +4 and +5 are compared as its minimum
                                // corner, +6 and +7 as its maximum.
                                int tmpAvX = cIntArrayPolyline[indx + 4];
                                int tmpAvY = cIntArrayPolyline[indx + 5];
                                int tmpAoX = cIntArrayPolyline[indx + 6];
                                int tmpAoY = cIntArrayPolyline[indx + 7];
                                
                                // Rectangle overlap between the record's box and the search box
                                // lets a polyline that cannot reach the box be skipped whole.
                                // Example: a search box spanning x 100..200 and a record spanning
                                // x 210..300 fail on tmpAvX <= ix2.
                                if (ix1 <= tmpAoX && tmpAvX <= ix2 && tmpAvY <= iy2 && iy1 <= tmpAoY)
                                {
                                    for (int j = 0; j < countPoint; j++)
                                    {
                                        // Vertex j is stored at +8 + 2j (x) and +9 + 2j (y).
                                        int iX = cIntArrayPolyline[indx + 8 + j * 2];
                                        int iY = cIntArrayPolyline[indx + 9 + j * 2];
                                        // Each segment runs from the previous vertex (x1, y1) to
                                        // the current one, so vertex 0 only primes x1, y1 and
                                        // outcode.
                                        if (j > 0)
                                        {
                                            // Cohen–Sutherland region code: 1 if x < ix1, 4 if x
                                            // >= ix2, 2 if y < iy1, 8 if y >= iy2. A vertex lying
                                            // exactly on ix2 or iy2 therefore counts as outside.
                                            int code = 0;
                                            if (iX < ix1)
                                                code |= 1;
                                            else if (iX >= ix2)
                                                code |= 4;                                                
                                            if (iY < iy1)
                                                code |= 2;
                                            else if (iY >= iy2)
                                                code |= 8;                                                
                                            // If both endpoints share an outside bit, they lie
                                            // beyond the same edge and the segment cannot meet the
                                            // box. Example with box x 100..200, y 50..150: vertex
                                            // (80,160) gives 9 and the next vertex (90,170) also
                                            // gives 9. Since 9 & 9 is non-zero, that segment is
                                            // skipped. A following vertex (150,100) gives 0 and
                                            // its segment is tested.
                                            if ((outcode & code) == 0)
                                            {
                                                // Segments that pass the quick test go to
                                                // cohen_sutherland; a result of 0 is taken as the
                                                // segment reaching the box, and it becomes a
                                                // candidate.
                                                if (cohen_sutherland(ix1, iy1, ix2, iy2, x1, y1, iX, iY) == 0)
                                                {
                                                    // A candidate stores its endpoints in grid units,
                                                    // the start index I0 of its record (which identifies
                                                    // the polyline) and the record ordinal StreetI used
                                                    // to look up the name; OldStreetI starts as a copy
                                                    // of StreetI.
                                                    SectionStreetTrack outSectionStreetTrack = new SectionStreetTrack();
                                                    outSectionStreetTrack.x1 = x1;
                                                    outSectionStreetTrack.x2 = iX;
                                                    outSectionStreetTrack.y1 = y1;
                                                    outSectionStreetTrack.y2 = iY;
                                                    outSectionStreetTrack.I0 = indx;
                                                    outSectionStreetTrack.StreetI = indxstr;
                                                    outSectionStreetTrack.OldStreetI = indxstr;
                                                    MassInt[i].StatPoint.Add(outSectionStreetTrack);
                                                    bool bCloser1, bCloser2;
                                                    double distanat = DistanceFromPointToLineSegment(
                                                        x1, y1, iX, iY, dLongitude, dLatitude, out bCloser1, out bCloser2);
                                                    // Keeps the nearest candidate: MasterItems indexes
                                                    // it in StatPoint, and the point's own I0 and
                                                    // StreetI copy its polyline. Because the test is
                                                    // strict, the earlier candidate wins a tie.
                                                    if (distanat < tmpdistanatIntist)
                                                    {
                                                        MassInt[i].MasterItems = MassInt[i].StatPoint.Count - 1;
                                                        tmpdistanatIntist = distanat;
                                                        MassInt[i].I0 = indx;
                                                        MassInt[i].StreetI = indxstr;
                                                        MassInt[i].OldStreetI = indxstr;
                                                    }
                                                }
                                            }
                                            // This vertex's code becomes the previous code for the
                                            // next segment.
                                            outcode = code;
                                        }
                                        else
                                        {
                                            // The first vertex of a polyline recomputes outcode
                                            // from scratch, so a code from another polyline never
                                            // reaches its first segment.
                                            outcode = 0;
                                            if (iX < ix1)
                                                outcode |= 1;
                                            else if (iX >= ix2)
                                                outcode |= 4;                                                    
                                            if (iY < iy1)
                                                outcode |= 2;
                                            else if (iY >= iy2)
                                                outcode |= 8;
                                        }
                                        // The current vertex becomes the start of the next
                                        // segment.
                                        x1 = iX;
                                        y1 = iY;
                                    }
                                    indx += countPoint * 3 + 8;
                                    indxstr++;
                                }
                                else
                                {
                                    indx += countPoint * 3 + 8;
                                    indxstr++;
                                }
                            }
                            else
                            {
                                indx += countPoint * 3 + 8;
                                indxstr++;
                            }
		                }
                        #endregion
	                }
	                // Matched points are classified against the previous point to find run starts
	                // and junctions.
	                if (MassInt[i].MasterItems > -1)
	                {
		                // When both this point and the previous one are matched, a change of
		                // nearest polyline (different I0) starts a new run and may be a junction.
		                // An unchanged polyline marks a continuation.
		                if (i > 0 && MassInt[i - 1].MasterItems > -1)
		                {
		                    #region Обработка реального перекрестка
		                    int itemsi = MassInt[i].MasterItems;
			                SectionStreetTrack SectionStreetTrackI = MassInt[i].StatPoint[itemsi];
			                int itemspri = MassInt[i - 1].MasterItems;
			                SectionStreetTrack SectionStreetTrackPrI = MassInt[i - 1].StatPoint[itemspri];
			                // The nearest polyline changed since the previous point.
			                if (SectionStreetTrackI.I0 != SectionStreetTrackPrI.I0)
			                {
			                    // Обработка источников, которые определены как делители улиц
			                    if (MassInt[i].StatPoint.Count > 2)
			                    {
			                        int Percount1 = 0, Percount2 = 0;
			                        // The nearest segment's endpoints, kept aside because
			                        // SectionStreetTrackI is reused as the loop variable.
			                        double item_x1i = SectionStreetTrackI.x1, item_y1i = SectionStreetTrackI.y1, item_x2i = SectionStreetTrackI.x2, item_y2i = SectionStreetTrackI.y2;
			                        for (int j = 0; j < MassInt[i].StatPoint.Count; j++)
			                        {
			                            if (j != itemsi)
			                            {
			                                SectionStreetTrackI = MassInt[i].StatPoint[j];
			                                if (item_x1i == SectionStreetTrackI.x1 && item_y1i == SectionStreetTrackI.y1 ||
			                                    item_x1i == SectionStreetTrackI.x2 && item_y1i == SectionStreetTrackI.y2)
			                                {
				                                Percount1++;
			                                }
			                                else if (item_x2i == SectionStreetTrackI.x1 && item_y2i == SectionStreetTrackI.y1 ||
			                                         item_x2i == SectionStreetTrackI.x2 && item_y2i == SectionStreetTrackI.y2)
			                                {
				                                Percount2++;    
			                                }
			                            }
			                        }
			                        // A vertex shared by at least two other candidates is a
			                        // junction, and it is accepted only if it lies inside the
			                        // search box. When both ends qualify, the end nearer the point
			                        // by squared grid distance wins, with ties going to the start.
			                        // The chosen vertex goes to Perx/Pery and Per is set.
			                        if (Percount1 > 1 && Percount2 > 1 && ix1 <= item_x1i && item_x1i <= ix2 && iy1 <= item_y1i && item_y1i <= iy2 &&
                                        ix1 <= item_x2i && item_x2i <= ix2 && iy1 <= item_y2i && item_y2i <= iy2)
			                        {
			                            if ((dLongitude - item_x1i) * (dLongitude - item_x1i) + (dLatitude - item_y1i) * (dLatitude - item_y1i) <=
				                                (dLongitude - item_x2i) * (dLongitude - item_x2i) + (dLatitude - item_y2i) * (dLatitude - item_y2i))
			                            {
				                            MassInt[i].Per = true;
				                            MassInt[i].Perx = (int)item_x1i;
				                            MassInt[i].Pery = (int)item_y1i;
			                            }
			                            else
			                            {
				                            MassInt[i].Per = true;
				                            MassInt[i].Perx = (int)item_x2i;
				                            MassInt[i].Pery = (int)item_y2i;
			                            }
			                        }
			                        else if (Percount1 > 1 && ix1 <= item_x1i && item_x1i <= ix2 && iy1 <= item_y1i && item_y1i <= iy2)       
			                        {
				                        MassInt[i].Per = true;
				                        MassInt[i].Perx = (int)item_x1i;
				                        MassInt[i].Pery = (int)item_y1i;  
			                        }
			                        else if (Percount2 > 1 && ix1 <= item_x2i && item_x2i <= ix2 && iy1 <= item_y2i && item_y2i <= iy2)       
			                        {
                                        MassInt[i].Per = true;
                                        MassInt[i].Perx = (int)item_x2i;
                                        MassInt[i].Pery = (int)item_y2i;  
			                        }
			                    }
			                    // Every change of polyline counts as a run start, whether or not a
			                    // junction was found.
			                    UnDefinedItems++;                     
			                }
			                else
			                {
				                // Same polyline as the previous point: a StreetI of -1 makes the
				                // report pass skip this point, because its run is extended from
				                // the point that started it.
				                SectionStreetTrackI.StreetI = -1;
				                MassInt[i].StreetI = -1;
			                }
		                    #endregion
		                }
			            else
			            {
				            // The first matched point of the track, or the first after an
				            // unmatched point, starts a run.
				            UnDefinedItems++;    
			            }
	                }
	            }
	            else
	            {
		            // Points outside the map bounds get an empty entry and take no part in
		            // matching.
		            MassInt[i] = new SectionAndCrossingTrack();
	            }
	        }
	        // The report pass runs only if some point started a run; otherwise the empty list is
	        // returned.
	        if (UnDefinedItems > 0) 
	        {
                // Counts run-start points that added no entry, because they extended the last one
                // or were dropped.
                int unitemsdescriptor = 0;
	            // One street name per record ordinal at the same level of detail; an empty name
	            // marks an unnamed polyline.
	            string[] MassPolylineStreets = StringArrayPolyline[CurrentConfigurationMap.levelOfDetail];
	            // streetcrosingname holds the lower-cased name of the last entry added, or is
	            // empty after a point was dropped. It decides whether a later point may extend or
	            // merge into that entry.
	            string correctstreetname = "", street_name = "", streetcrosingname = "", nextstreetname = "";
	            // zfor decides whether the current point adds a new entry.
	            bool zfor;
	            // NeedToForward is cleared when a forward scan runs into an unmatched point. The
	            // next point with the same name then adds a new entry instead of extending across
	            // the gap; an unnamed point sets the flag again.
	            bool NeedToForward = true;
	            // il1..il2 is the index range of the entry being built; il3 is the next point when
	            // it lies on another polyline and the current point is a junction.
	            int il1 = 0, il2 = 0, il3 = 0;
                #region Цикл по всем точкам маршрута
	            // Example: points 0-4 on polyline A named "a" and points 5-7 on polyline B named
	            // "b" give UnDefinedItems = 2, because points 1-4 and 6-7 carry StreetI -1. At i =
	            // 0 the scan stops at j = 5 with il2 = 4, adding entry 0..4 "a". At i = 5 it
	            // reaches the last index 7, adding entry 5..7 "b". Two entries plus zero dropped
	            // points equal 2, so the list is kept.
	            for (int i = 0; i < Track.Length; i++)
	            {
	                // Skips points with a negative StreetI, such as those marked as continuing the
	                // previous point's polyline.
	                if (MassInt[i].StreetI <= -1) continue;
	                correctstreetname = MassPolylineStreets[MassInt[i].StreetI];
	                int lenstreet_name = MassPolylineStreets[MassInt[i].StreetI].Length;
	                bool addelementlist = false;
	                if (lenstreet_name > 0) //получение имени улицы
	                {
	                    #region Обработка реальной улицы
	                    // Names are compared lower-cased, while the stored Street keeps its
	                    // original case.
	                    street_name = MassPolylineStreets[MassInt[i].StreetI].ToLower();
	                    // Если улица не изменилась
                        if (street_name == streetcrosingname && NeedToForward)
                        {
                            zfor = false;
                            ReportStreets b = cListReportStreets[cListReportStreets.Count - 1];
                            il2 = i;
                            // продление участка текущей улицы
                            for (int j = i + 1; j < Track.Length; j++)
                            {
                                if (MassInt[j].I0 == -1)
                                {
                                    il2 = j - 1;
                                    NeedToForward = false;
                                    break;
                                }
                                if (MassInt[i].I0 != MassInt[j].I0)
                                {
                                    il2 = j - 1;
                                    break;
                                }
                                else if (j == Track.Length - 1)
                                    il2 = j;
                            }
                            b.EndIndex = il2;
                        }
                        // Если улица изменилась
                        else
                        {
                            // New name: the point opens an entry from i to the end of its polyline
                            // run, found by the same forward scan. If the very next point already
                            // lies on another polyline and this point is a junction, the next
                            // point is kept in il3 and the name is reconciled with it below.
                            zfor = true;
                            NeedToForward = true;
                            il1 = il2 = il3 = i;
                            // поиск сегмента пересечения улицы
                            for (int j = i + 1; j < Track.Length; j++)
                            {
                                if (MassInt[j].I0 == -1)
                                {
                                    il2 = j - 1;
                                    NeedToForward = false;
                                    break;
                                }
                                if (MassInt[i].I0 != MassInt[j].I0)
                                {
                                    il2 = j - 1;
                                    if (j == i + 1 && MassInt[i].Per)
                                    {
                                        il3 = j;
                                        addelementlist = true;
                                        break;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                else if (j == Track.Length - 1)
                                    il2 = j;
                            }
                        }
	                    #endregion
	                }
	                else
	                {
	                    #region Обработка улицы не определенного назв. по имени улицы
                        // Unnamed polyline: the point never extends an entry and covers only
                        // itself. It is reconciled with the next point only if it is a junction
                        // and the next point is matched on another polyline; otherwise the last
                        // entry's name is forgotten, so no later point merges into it.
                        zfor = false;
                        street_name = "";
	                    il1 = il2 = il3 = i;
                        // поиск сегмента пересечения улицы
                        int il = i + 1;
                        if (NeedToForward && il < Track.Length && MassInt[il].I0 > -1 && MassInt[i].Per &&
                            MassInt[i].I0 != MassInt[il].I0)
                        {
                            il3 = il;
                            addelementlist = true;
                        }
                        else
                        {
                            streetcrosingname = "";
                        }
	                    // Set again on every unnamed point, whichever branch ran.
	                    NeedToForward = true;
	                    #endregion
	                }
                    // добавление улицы в маршрутный лист
	                if (addelementlist)
	                {
	                    #region Приведение имени улицы в маршрутном листе к имеющимся
	                    // il3 is the point right after i and lies on a different polyline; its
	                    // name is what this point is reconciled with.
	                    nextstreetname = MassPolylineStreets[MassInt[il3].StreetI].ToLower();
	                    if (lenstreet_name > 0)
	                    {
	                        // Named point with a previous entry: choose between folding into that
	                        // entry and adding a new one.
	                        if (streetcrosingname.Length > 0)
	                        {
	                            ReportStreets b = cListReportStreets[cListReportStreets.Count - 1];
	                            // Both points are junctions. If they snapped to the same vertex,
	                            // nothing is added and the last entry is not extended. Otherwise,
	                            // if a candidate at il3, or failing that at i, carries the last
	                            // entry's name, the last entry is extended to il2 and nothing is
	                            // added. If neither does, a new entry is added under the fixed
	                            // crossing label followed by this street's name.
	                            if (MassInt[il3].Per)
	                            {
	                                if (ComparisonOfTheCrossroads(MassInt, i, il3))
	                                    zfor = false;
	                                else
	                                {
	                                    zfor = true;
	                                    for (int j = 0; j < MassInt[il3].StatPoint.Count; j++)
	                                    {
	                                        SectionStreetTrack sectionStreetTrackJ = MassInt[il3].StatPoint[j];
	                                        if (MassPolylineStreets[sectionStreetTrackJ.StreetI].ToLower() == streetcrosingname)
	                                        {
	                                            zfor = false;
	                                            b.EndIndex = il2;
	                                            break;
	                                        }
	                                    }
	                                    if (zfor)
	                                    {
	                                        zfor = true;
	                                        for (int j = 0; j < MassInt[i].StatPoint.Count; j++)
	                                        {
	                                            SectionStreetTrack sectionStreetTrackJ = MassInt[i].StatPoint[j];
	                                            if (MassPolylineStreets[sectionStreetTrackJ.StreetI].ToLower() == streetcrosingname)
	                                            {
	                                                zfor = false;
	                                                b.EndIndex = il2;
	                                                break;
	                                            }
	                                        }
	                                        if (zfor)
	                                            correctstreetname = "пересечение с " + MassPolylineStreets[MassInt[i].StreetI];
	                                    }
	                                }
	                            }
	                            else
	                            {
	                                // The next point is not a junction. If its name equals this
	                                // point's, this point adds a new entry under its own name;
	                                // otherwise the point is folded into the last entry, which is
	                                // extended to il2.
	                                if (street_name == nextstreetname)
	                                {
	                                    zfor = true;
	                                }
	                                else
	                                {
	                                    zfor = false;
	                                    b.EndIndex = il2;
	                                }
	                            }
	                        }
	                        else
	                        {
	                            // Named point with no previous entry name.
	                            if (MassInt[il3].Per)
	                            {
	                                // Both points are junctions. The same vertex adds nothing.
	                                // Otherwise the first non-empty name carried by both a
	                                // candidate at i and a candidate at il3 names the new entry,
	                                // and with no shared name the crossing label with this
	                                // street's name is used.
	                                if (ComparisonOfTheCrossroads(MassInt, i, il3))
	                                {
	                                    zfor = false;
	                                }
	                                else
	                                {
	                                    zfor = false;
	                                    for (int j = 0; j < MassInt[i].StatPoint.Count; j++)
	                                    {
	                                        SectionStreetTrack sectionStreetTrackJ = MassInt[i].StatPoint[j];
	                                        nextstreetname = MassPolylineStreets[sectionStreetTrackJ.StreetI].ToLower();
	                                        if (nextstreetname.Length > 0)
	                                        {
	                                            for (int k = 0; k < MassInt[il3].StatPoint.Count; k++)
	                                            {
	                                                SectionStreetTrack sectionStreetTrackK = MassInt[il3].StatPoint[k];
	                                                if (nextstreetname == MassPolylineStreets[sectionStreetTrackK.StreetI].ToLower())
	                                                {
	                                                    zfor = true;
	                                                    correctstreetname = MassPolylineStreets[sectionStreetTrackK.StreetI];
	                                                    break;
	                                                }
	                                            }
	                                        }
	                                        if (zfor) break;
	                                    }
	                                    if (!zfor)
	                                    {
	                                        zfor = true;
	                                        correctstreetname = "пересечение с " + MassPolylineStreets[MassInt[i].StreetI];
	                                    }
	                                }
	                            }
	                            else
	                            {
	                                // The next point is not a junction. The next street's name is
	                                // used if one of this point's candidates carries it, and the
	                                // crossing label otherwise. If the next street is unnamed,
	                                // nothing is added and the last name is forgotten.
	                                if (nextstreetname.Length > 0)
	                                {
	                                    zfor = false;
	                                    for (int j = 0; j < MassInt[i].StatPoint.Count; j++)
	                                    {
	                                        SectionStreetTrack sectionStreetTrackJ = MassInt[i].StatPoint[j];
	                                        if (nextstreetname == MassPolylineStreets[sectionStreetTrackJ.StreetI].ToLower())
	                                        {
	                                            zfor = true;
	                                            correctstreetname = MassPolylineStreets[sectionStreetTrackJ.StreetI];
	                                            break;
	                                        }
	                                    }
	                                    if (!zfor)
	                                    {
	                                        zfor = true;
	                                        correctstreetname = "пересечение с " + MassPolylineStreets[MassInt[i].StreetI];
	                                    }
	                                }
	                                else
	                                {
	                                    zfor = false;
	                                    streetcrosingname = "";
	                                }
	                            }
	                        }
	                    }
	                    else
	                    {
	                        // Unnamed point after a named entry: it can only extend that entry to
	                        // il2, and only when one of its own candidates carries that entry's
	                        // name. Otherwise it is dropped and the last name is forgotten. Two
	                        // junctions at the same vertex leave everything as it was.
	                        if (streetcrosingname.Length > 0)
	                        {
	                            ReportStreets b = cListReportStreets[cListReportStreets.Count - 1];
	                            if (MassInt[il3].Per)
	                            {
	                                if (ComparisonOfTheCrossroads(MassInt, i, il3))
	                                    zfor = false;
	                                else
	                                {
	                                    zfor = true;
	                                    for (int j = 0; j < MassInt[i].StatPoint.Count; j++)
	                                    {
	                                        SectionStreetTrack sectionStreetTrackJ = MassInt[i].StatPoint[j];
	                                        if (streetcrosingname == MassPolylineStreets[sectionStreetTrackJ.StreetI].ToLower())
	                                        {
	                                            zfor = false;
	                                            b.EndIndex = il2;
	                                            break;
	                                        }
	                                    }
	                                    if (zfor)
	                                    {
	                                        zfor = false;
	                                        streetcrosingname = "";
	                                    }
	                                }
	                            }
	                            else
	                            {
	                                // Same rule as above, without the shared-vertex check.
	                                zfor = true;
	                                for (int j = 0; j < MassInt[i].StatPoint.Count; j++)
	                                {
	                                    SectionStreetTrack sectionStreetTrackJ = MassInt[i].StatPoint[j];
	                                    if (streetcrosingname == MassPolylineStreets[sectionStreetTrackJ.StreetI].ToLower())
	                                    {
	                                        zfor = false;
	                                        b.EndIndex = il2;
	                                        break;
	                                    }
	                                }
	                                if (zfor)
	                                {
	                                    zfor = false;
	                                    streetcrosingname = "";
	                                }
	                            }
	                        }
	                        else
	                        {
	                            // Unnamed point with no previous name: a non-empty name shared by
	                            // candidates at i and il3 adds an entry covering point i alone;
	                            // otherwise nothing is added and the name stays cleared.
	                            if (MassInt[il3].Per)
	                            {
	                                if (ComparisonOfTheCrossroads(MassInt, i, il3))
	                                {
	                                    zfor = false;
	                                }
	                                else
	                                {
	                                    zfor = false;
	                                    for (int j = 0; j < MassInt[i].StatPoint.Count; j++)
	                                    {
	                                        SectionStreetTrack sectionStreetTrackJ = MassInt[i].StatPoint[j];
	                                        nextstreetname = MassPolylineStreets[sectionStreetTrackJ.StreetI].ToLower();
	                                        if (nextstreetname.Length > 0)
	                                        {
	                                            for (int k = 0; k < MassInt[il3].StatPoint.Count; k++)
	                                            {
	                                                SectionStreetTrack sectionStreetTrackK = MassInt[il3].StatPoint[k];
	                                                if (nextstreetname == MassPolylineStreets[sectionStreetTrackK.StreetI].ToLower())
	                                                {
	                                                    zfor = true;
	                                                    correctstreetname = MassPolylineStreets[sectionStreetTrackK.StreetI];
	                                                    break;
	                                                }
	                                            }
	                                        }
	                                        if (zfor) break;
	                                    }
	                                    if (!zfor)
	                                    {
	                                        zfor = false;
	                                        streetcrosingname = "";
	                                    }
	                                }
	                            }
	                            else
	                            {
	                                // The next point is not a junction: an entry for point i is
	                                // added only if one of its candidates carries the next
	                                // street's non-empty name.
	                                if (nextstreetname.Length > 0)
	                                {
	                                    zfor = false;
	                                    for (int j = 0; j < MassInt[i].StatPoint.Count; j++)
	                                    {
	                                        SectionStreetTrack sectionStreetTrackJ = MassInt[i].StatPoint[j];
	                                        if (nextstreetname == MassPolylineStreets[sectionStreetTrackJ.StreetI].ToLower())
	                                        {
	                                            zfor = true;
	                                            correctstreetname = MassPolylineStreets[sectionStreetTrackJ.StreetI];
	                                            break;
	                                        }
	                                    }
	                                    if (!zfor)
	                                        streetcrosingname = "";
	                                }
	                                else
	                                {
	                                    zfor = false;
	                                    streetcrosingname = "";
	                                }
	                            }
	                        }
	                    }
	                    #endregion
	                }
	                // Adds il1..il2 under correctstreetname and remembers its lower-cased form for
	                // the following points.
	                if (zfor)
	                {
	                    #region Добавление элемента
	                    ReportStreets b = new ReportStreets();
	                    b.StartIndex = il1;
	                    b.EndIndex = il2;
	                    lenstreet_name = correctstreetname.Length;
	                    b.Street = correctstreetname;
	                    cListReportStreets.Add(b);
	                    streetcrosingname = correctstreetname.ToLower();
	                    #endregion
	                }
	                else
	                {
	                    // The point was handled without adding an entry.
	                    unitemsdescriptor++;    
	                }
	            }
                #endregion
	            // The report is kept only when entries plus unitemsdescriptor equal
	            // UnDefinedItems; otherwise the list is cleared and returned empty.
	            if (UnDefinedItems != cListReportStreets.Count + unitemsdescriptor)
	            {
		            cListReportStreets.Clear();
	            }
	        }
	        // Empties and drops each point's candidate list before returning; the returned entries
	        // hold only indices and names, not references into MassInt.
	        for (int i = 0; i < Track.Length; i++)
	        {
	            if (MassInt[i].StatPoint != null)
	            {
	                MassInt[i].StatPoint.Clear();
	                MassInt[i].StatPoint = null;
	            }
	        }
	        MassInt = null;
	        return cListReportStreets;
	    }

		/// <summary>
		/// Snaps track points in place onto the nearest enabled polyline, using the same search box
		/// and candidate scan as MapMatchingAlgorithmReportStreets. A matched point moves to a
		/// segment vertex, to a junction vertex when its nearest polyline changed from the previous
		/// point's, or to the foot of the perpendicular on its nearest segment. Points outside the
		/// map bounds or without a candidate are left as they are. Returns true if any point was
		/// matched.
		/// </summary>
		public override bool MapMatchingAlgorithm(PointDouble[] Track, double deviation, SettingsVectorMaps CurrentConfigurationMap)
		{
		    bool CorrectionIsApplied = false;
	        // Определение длины массива полилиний
	        int cCounterIntMassPolyline = CounterIntMassPolyline[CurrentConfigurationMap.levelOfDetail];
	        // Определение массива координат полилиний
	        int[] cIntArrayPolyline = IntArrayPolyline[CurrentConfigurationMap.levelOfDetail];
	        // Per-record info for the chosen level of detail, used for the palette lookup.
	        InfoObject[] cDataInfPolyline = DataInfPolyline[CurrentConfigurationMap.levelOfDetail];
	        // массив для хранения информации по секциям
	        SectionAndCrossingTrack[] MassInt = new SectionAndCrossingTrack[Track.Length];
	        // dLongitudeSrez/dLatitudeSrez hold the snap target and x0/y0 the other end of the
	        // chosen segment, all in grid units until converted. They are overwritten whenever a
	        // nearer candidate or a junction is found.
	        double x2 = 0, y2 = 0, x1 = 0, y1 = 0, dLongitudeSrez = 0, dLatitudeSrez = 0, x0 = 0, y0 = 0, tmpdistanatIntist;
            int outcode = 0;
            // The last corrected position in geographic coordinates, which a repeated point
            // receives.
            double dLongitudePrev = -360, dLatitudePrev = -360;
	        double slat;
            // Raw input coordinates of the last point matched afresh. The start value of 360 keeps
            // point 0 from being a repeat, so MassInt[i - 1] is not read at i = 0.
            double dLongitudePrevEquilalts = 360, dLatitudePrevEquilalts = 360;

	        // Определение преобразование ОРТО координат в массивные координаты
	        ConvertDataArrayToGeoCoordinates DataArrayToGeoCoordinates =
	            cDataArrayToGeoCoordinates[(int) ProjectionMercatorFlag];
	        // Two converters chosen by ProjectionMercatorFlag: geographic to grid for the search,
	        // and grid back to geographic for the snapped result.
	        ConvertGeoCoordinatesToDataArray GeoCoordinatesToDataArray =
	            cGeoCoordinatesToDataArray[(int) ProjectionMercatorFlag];


	        // Начало цикла обработки всех координат
	        for (int i = 0; i < Track.Length; i++)
	        {
	            // Every point gets a fresh entry; a repeated point does not copy its predecessor's
	            // entry here.
	            MassInt[i] = new SectionAndCrossingTrack();
	            double dLongitude = Track[i].Longitude;
	            double dLatitude = Track[i].Latitude;
                // Set when the snap target is a vertex (segment end or junction), cleared when the
                // point has to be projected onto the segment.
                bool ifFound = false;
	            // Проверка попадания точки в полигон карты
	            if (HandleInXmax > dLongitude && dLongitude > HandleInXmin && dLatitude > HandleInYmin &&
	                dLatitude < HandleInYmax)
	            {
		                // Проверка наличия дубликата точки на карте
                        if (dLongitude == dLongitudePrevEquilalts && dLatitude == dLatitudePrevEquilalts && MassInt[i - 1].MasterItems > -1)
		                {
			                // A repeat of the previous raw coordinates, whose predecessor was
			                // matched, gets the corrected position just written for that
			                // predecessor, without rescanning.
			                Track[i].Longitude = dLongitudePrev;
			                Track[i].Latitude = dLatitudePrev;
		                }
		                else
		                {
		                    // Stored before the point is corrected, so repeat detection compares
		                    // raw input coordinates.
		                    dLongitudePrevEquilalts = Track[i].Longitude;
		                    dLatitudePrevEquilalts = Track[i].Latitude;

                            // Here y2 and x2 come from bearings 0 and PiDev2, and y1 and x1 from
                            // Math.PI and 3 * Math.PI / 2.
                            BackVincenty(dLatitude, dLongitude, deviation, 0, out y2, out slat);
                            BackVincenty(dLatitude, dLongitude, deviation, PiDev2, out slat, out x2);
                            BackVincenty(dLatitude, dLongitude, deviation, Math.PI, out y1, out slat);
                            BackVincenty(dLatitude, dLongitude, deviation, 3 * Math.PI / 2, out slat, out x1);

                            GeoCoordinatesToDataArray(ref x1, ref y1);
                            GeoCoordinatesToDataArray(ref x2, ref y2);
                            GeoCoordinatesToDataArray(ref dLongitude, ref dLatitude);

		                    // iy2 is taken from y1 and iy1 from y2, so each bound comes from the
		                    // same bearing as in MapMatchingAlgorithmReportStreets; x1 and y1 are
		                    // then free to act as the previous vertex.
		                    long ix2 = (long) x2;
		                    long iy2 = (long) y1;
		                    long ix1 = (long) x1;
		                    long iy1 = (long) y2;

                            // Проверка попадания координаты в габаритную коробку карты
		                    tmpdistanatIntist = double.MaxValue;
		                    int indx = 0;
		                    int indxstr = 0;
                            #region Цикл по всем улицам и всем точкам
		                    // Same record walk and candidate collection as the report method, with
		                    // indx and indxstr advanced together on every path.
		                    while (indx < cCounterIntMassPolyline)
		                    {
		                        int countPoint = cIntArrayPolyline[indx + 1];
                                if (PaletteInfoArray.PolylinePalItems[cDataInfPolyline[indxstr].IndexObject].YesNo)
                                {
                                    int tmpAvX = cIntArrayPolyline[indx + 4];
                                    int tmpAvY = cIntArrayPolyline[indx + 5];
                                    int tmpAoX = cIntArrayPolyline[indx + 6];
                                    int tmpAoY = cIntArrayPolyline[indx + 7];
                                    if (ix1 <= tmpAoX && tmpAvX <= ix2 && tmpAvY <= iy2 && iy1 <= tmpAoY)
                                    {
                                        for (int j = 0; j < countPoint; j++)
                                        {
                                            int iX = cIntArrayPolyline[indx + 8 + j * 2];
                                            int iY = cIntArrayPolyline[indx + 9 + j * 2];
                                            if (j > 0)
                                            {
                                                int code = 0;

                                                if (iX < ix1)
                                                    code |= 1; // left
                                                else if (iX >= ix2)
                                                    code |= 4; // right
                                                
                                                if (iY < iy1)
                                                    code |= 2; // bottom
                                                else if (iY >= iy2)
                                                    code |= 8; // top

                                                // The same trivial rejection by shared outside bits
                                                // as in the report method.
                                                if ((outcode & code) == 0)
                                                {
                                                    if (cohen_sutherland(ix1, iy1, ix2, iy2, x1, y1, iX, iY) == 0)
                                                    {
                                                        bool bOk1, bOk2;
                                                        SectionStreetTrack outSectionStreetTrack = new SectionStreetTrack();
                                                        outSectionStreetTrack.x1 = x1;
                                                        outSectionStreetTrack.x2 = iX;
                                                        outSectionStreetTrack.y1 = y1;
                                                        outSectionStreetTrack.y2 = iY;
                                                        outSectionStreetTrack.I0 = indx;
                                                        outSectionStreetTrack.StreetI = indxstr;
                                                        outSectionStreetTrack.OldStreetI = indxstr;
                                                        MassInt[i].StatPoint.Add(outSectionStreetTrack);
                                                        double distanat = DistanceFromPointToLineSegment(x1, y1, iX, iY, dLongitude, dLatitude, out bOk1, out bOk2);
                                                        // On a new nearest candidate, the snap data follows
                                                        // the two flags from DistanceFromPointToLineSegment.
                                                        // bOk1 snaps to the segment start (x1, y1) and bOk2
                                                        // to its end (iX, iY). With neither set, the start
                                                        // goes to Srez and the end to x0/y0 for the
                                                        // perpendicular projection below.
                                                        if (distanat < tmpdistanatIntist)
                                                        {
                                                            MassInt[i].MasterItems = MassInt[i].StatPoint.Count - 1;
                                                            tmpdistanatIntist = distanat;

                                                            if (bOk1)
                                                            {
                                                                ifFound = true;
                                                                dLongitudeSrez = x1;
                                                                dLatitudeSrez = y1;
                                                                x0 = iX;
                                                                y0 = iY;
                                                            }
                                                            else if (bOk2)
                                                            {
                                                                ifFound = true;
                                                                dLongitudeSrez = iX;
                                                                dLatitudeSrez = iY;
                                                                x0 = x1;
                                                                y0 = y1;
                                                            }
                                                            else
                                                            {
                                                                ifFound = false;
                                                                dLongitudeSrez = x1;
                                                                dLatitudeSrez = y1;
                                                                x0 = iX;
                                                                y0 = iY;
                                                            }
                                                        }
                                                    }
                                                }
                                                outcode = code;
                                            }
                                            else
                                            {
                                                outcode = 0;

                                                if (iX < ix1)
                                                    outcode |= 1;
                                                else if (iX >= ix2)
                                                    outcode |= 4;
                                                if (iY < iy1)
                                                    outcode |= 2;
                                                else if (iY >= iy2)
                                                    outcode |= 8;
                                            }
                                            x1 = iX;
                                            y1 = iY;
                                        }
                                        indx += countPoint*3 + 8;
                                        indxstr++;
                                    }
                                    else
                                    {
                                        indx += countPoint*3 + 8;
                                        indxstr++;
                                    }
                                }
                                else
                                {
                                    indx += countPoint*3 + 8;
                                    indxstr++;
                                }
		                    }
                            #endregion

		                    // Only matched points are corrected.
		                    if (MassInt[i].MasterItems > -1)
		                    {
		                        // Junction snapping needs a matched previous point and more than
		                        // two candidates; otherwise the nearest-segment choice stands.
		                        if (i > 0 && MassInt[i].StatPoint.Count > 2 && MassInt[i - 1].MasterItems > -1)
		                        {
                                    #region Обработка реальной привязки
		                            int itemsi = MassInt[i].MasterItems;
		                            SectionStreetTrack SectionStreetTrackI = MassInt[i].StatPoint[itemsi];
		                            int itemspri = MassInt[i - 1].MasterItems;
                                    SectionStreetTrack SectionStreetTrackPrI = MassInt[i - 1].StatPoint[itemspri];
		                            // The nearest polyline changed since the previous point. The
		                            // nearest segment's vertices are checked for a junction with
		                            // the same Percount counting and in-box test as the report
		                            // method.
		                            if (SectionStreetTrackI.I0 != SectionStreetTrackPrI.I0)
		                            {
		                                // Обработка источников, которые определены как делители улиц
                                        int Percount1 = 0, Percount2 = 0;
                                        double item_x1i = SectionStreetTrackI.x1,
                                               item_y1i = SectionStreetTrackI.y1,
                                               item_x2i = SectionStreetTrackI.x2,
                                               item_y2i = SectionStreetTrackI.y2;

		                                for (int j = 0; j < MassInt[i].StatPoint.Count; j++)
		                                {
		                                    if (j != itemsi)
		                                    {
		                                        SectionStreetTrackI = MassInt[i].StatPoint[j];
		                                        if (item_x1i == SectionStreetTrackI.x1 && item_y1i == SectionStreetTrackI.y1 ||
		                                            item_x1i == SectionStreetTrackI.x2 && item_y1i == SectionStreetTrackI.y2)
		                                        {
			                                        Percount1++;
		                                        }
		                                        else if (item_x2i == SectionStreetTrackI.x1 && item_y2i == SectionStreetTrackI.y1 ||
		                                                 item_x2i == SectionStreetTrackI.x2 && item_y2i == SectionStreetTrackI.y2)
		                                        {
			                                        Percount2++;    
		                                        }
		                                    }
		                                }
                                       
		                                // A junction found here overrides the nearest-segment
		                                // choice. The point snaps to the junction vertex, the one
		                                // nearer the point when both ends qualify, and the other
		                                // end goes to x0/y0.
		                                if (Percount1 > 1 && Percount2 > 1 && ix1 <= item_x1i && item_x1i <= ix2 && iy1 <= item_y1i && item_y1i <= iy2 &&
                                            ix1 <= item_x2i && item_x2i <= ix2 && iy1 <= item_y2i && item_y2i <= iy2)
		                                {
		                                    ifFound = true;
                                            if ((dLongitude - item_x1i) * (dLongitude - item_x1i) + (dLatitude - item_y1i) * (dLatitude - item_y1i) <=
				                                (dLongitude - item_x2i) * (dLongitude - item_x2i) + (dLatitude - item_y2i) * (dLatitude - item_y2i))
		                                    {
			                                    dLongitudeSrez = item_x1i;
			                                    dLatitudeSrez = item_y1i;
			                                    x0 = item_x2i;
			                                    y0 = item_y2i;
		                                    }
		                                    else
		                                    {
			                                    dLongitudeSrez = item_x2i;
			                                    dLatitudeSrez = item_y2i;
			                                    x0 = item_x1i;
			                                    y0 = item_y1i;
		                                    }
		                                }
                                        else if (Percount1 > 1 && ix1 <= item_x1i && item_x1i <= ix2 && iy1 <= item_y1i && item_y1i <= iy2)       
		                                {
                                            ifFound = true;
                                            dLongitudeSrez = item_x1i;
                                            dLatitudeSrez = item_y1i;  
		                                    x0 = item_x2i;
		                                    y0 = item_y2i; 
		                                }

                                        else if (Percount2 > 1 && ix1 <= item_x2i && item_x2i <= ix2 && iy1 <= item_y2i && item_y2i <= iy2)       
		                                {
                                            ifFound = true;
		                                    dLongitudeSrez = item_x2i;
		                                    dLatitudeSrez = item_y2i;  
		                                    x0 = item_x1i;
		                                    y0 = item_y1i;  
		                                }
		                            }
                                    #endregion
		                        }

		                        // Vertex snap: the grid vertex is converted back to geographic
		                        // coordinates and written both to the track and to
		                        // dLongitudePrev/dLatitudePrev.
		                        if (ifFound)
		                        {
                                    DataArrayToGeoCoordinates(ref dLongitudeSrez, ref dLatitudeSrez);
		                            Track[i].Longitude = dLongitudePrev = dLongitudeSrez;
		                            Track[i].Latitude = dLatitudePrev = dLatitudeSrez;
		                        }
		                        else
		                        {
		                            // The line through (dLongitudeSrez, dLatitudeSrez) and (x0,
		                            // y0) is written as B2*x + A2*y + A1 = 0, and the foot of the
		                            // perpendicular from the point is ((A2*C2 - B2*A1)/Z2, (-A1*A2
		                            // - B2*C2)/Z2). Example: segment (0,0)-(10,0) and point (4,3)
		                            // give A1 = 0, A2 = -10, B2 = 0, C2 = -40, Z2 = 100 and foot
		                            // (4,0). The guard keeps Z2 nonzero; with coinciding ends,
		                            // dLongitudePrev/dLatitudePrev keep their earlier value.
		                            if (dLongitudeSrez != x0 || dLatitudeSrez != y0)
		                            {
		                                double A1 = dLatitudeSrez * x0 - dLongitudeSrez * y0;
		                                double A2 = dLongitudeSrez - x0;
		                                double B2 = y0 - dLatitudeSrez;
		                                double C2 = A2 * dLongitude - B2 * dLatitude;
		                                double Z2 = B2 * B2 + A2 * A2;
		                                dLongitudePrev = (A2 * C2 - B2 * A1) / Z2;
		                                dLatitudePrev = (-A1 * A2 - B2 * C2) / Z2;
		                                DataArrayToGeoCoordinates(ref dLongitudePrev, ref dLatitudePrev);
		                            }
		                            // The track receives the projected point, or the value already
		                            // held in dLongitudePrev/dLatitudePrev when the segment's ends
		                            // coincide.
		                            Track[i].Longitude = dLongitudePrev;
		                            Track[i].Latitude = dLatitudePrev;
		                        }
		                        // Any matched point counts as a correction, whether it was snapped
		                        // to a vertex or projected.
		                        CorrectionIsApplied = true;
		                    }
	                    }
	            } 
	        }
	        return CorrectionIsApplied;
		}
	}
}
