/*
 * Matches each point of a GPS track to nearby map segments, then condenses the matches into a list
 * of street reports, each covering a run of track indices. The first pass fills one HandleEntry
 * per point: it finds visible polyline segments that cross a rectangle spanning deviation around
 * the point, keeps them as candidates, records the nearest one, and flags points whose nearest
 * segment ends at a junction. The second pass visits only the points that moved onto a new
 * polyline and looks up their names. For each such point it extends the last report, opens a new
 * one or skips the point; near junctions it consults the next point's candidates and
 * CheckRoutePoints. The per-point data is released before returning.
 */
using System;
using App.Loader;

namespace Maler
{
    public partial class HandleMap : HandleMapAbstract
    {
        /// <summary>
        /// Track holds geographic coordinates, and deviation is the offset passed to
        /// ComputeOffsetPoint in four directions. MassReportStreet is cleared and refilled only
        /// when some point matched; otherwise it keeps its contents and false is returned.
        /// </summary>
        public override bool MapMatchingAlgorithm(PointDouble[] Track, double deviation, System.Collections.Generic.List<ReportStreets> MassReportStreet, SettingsForMaps CurrentConfigurationMap)
        {
			bool returnResult = false;

			int trackLength = Track.Length;
			int isnul = 0;						// outcode of the previous polyline point
			int iii;							// outcode of the current polyline point
			int levelOfDetail = CurrentConfigurationMap.levelOfDetail;
			// Upper bound for record offsets into arrDtlIndex at this level; the record walk stops
			// once iik reaches it.
			int layerSize = LayerOffsets[levelOfDetail];
			int[] arrDtlIndex = SecondIndexes[levelOfDetail];
			// Entries are consumed one per index record, in the same order, so nPolyline advances
			// in step with iik.
			PolylineEntry[] palIndex = SecondaryLists[levelOfDetail];
			int nTile, iik, iij;
			double ax1, ax2, ay1, ay2;
			double lon, lat;
			// 360 is beyond any valid latitude, so the first searched point is never taken as a
			// repeat, and the i - 1 access in the repeat test is not reached at index 0.
			double lastLon = 360;
			double lastLat = 360;
			ax1 = ay1 = 0;
			double dist, minDist, ignored;
			int nPolyline;
			PaletteInfo palette;
			PolylineEntry polyline;
			long minLonStr, minLatStr, maxLonStr, maxLatStr;		// bounds of a polyline
			// These keep the rectangle of the most recent search, which the junction test later
			// uses; a repeated point has the same position, so the rectangle still fits it.
			long minLon = 0, maxLon = 0, minLat = 0, maxLat = 0;	// search rectangle around the track point

			HandleEntry[] TrackSearchInfo = new HandleEntry[trackLength];

			for (int i = 0; i < trackLength; i++) TrackSearchInfo[i] = new HandleEntry();

			int matchedCount = 0;
			for (int i = 0; i < trackLength; i++)
			{
				// The -1 values mean "no match"; points left this way are skipped and not counted
				// by both later steps.
				TrackSearchInfo[i].NPointAccordingToMap = -1;
				TrackSearchInfo[i].bClosestStreetUnderMouse = false;
				TrackSearchInfo[i].minIndexStreet = -1;
				TrackSearchInfo[i].minIndexTile = -1;
				TrackSearchInfo[i].StreetPoints = null;
				TrackSearchInfo[i].PointOnMapIndexStreet = -1;
				TrackSearchInfo[i].PointOnMapIndexSegment = -1;
				TrackSearchInfo[i].PointOnMapIndexPoint = -1;

				lon = Track[i].Longitude;
				lat = Track[i].Latitude;

				// The bounds test is strict, so a point lying exactly on a map edge stays
				// unmatched.
				if (!(EastBound > lon && lon > WestBound && lat > SouthBound && lat < NorthBound))
					continue;

				// A point identical to the last searched one reuses the previous result when that
				// result is a match, instead of searching the index again.
				if ((lon == lastLon) && (lat == lastLat) && (TrackSearchInfo[i - 1].NPointAccordingToMap > -1))
				{
					// same position as the previous point: take over its result
					TrackSearchInfo[i].NPointAccordingToMap = TrackSearchInfo[i - 1].NPointAccordingToMap;
					TrackSearchInfo[i].bClosestStreetUnderMouse = TrackSearchInfo[i - 1].bClosestStreetUnderMouse;
					TrackSearchInfo[i].minIndexStreet = TrackSearchInfo[i - 1].minIndexStreet;
					TrackSearchInfo[i].minIndexTile = TrackSearchInfo[i - 1].minIndexTile;
					TrackSearchInfo[i].PointOnMapIndexStreet = TrackSearchInfo[i - 1].PointOnMapIndexStreet;
					TrackSearchInfo[i].PointOnMapIndexSegment = TrackSearchInfo[i - 1].PointOnMapIndexSegment;
					TrackSearchInfo[i].PointOnMapIndexPoint = TrackSearchInfo[i - 1].PointOnMapIndexPoint;

					// Builds a fresh list of new candidate objects with the same fields, so each
					// point has its own list for the later per-point cleanup.
					TrackSearchInfo[i].StreetPoints = new System.Collections.Generic.List<CrossingCandidate>();

					for (int j = 0; j < TrackSearchInfo[i - 1].StreetPoints.Count; j++)
					{
						CrossingCandidate ps = TrackSearchInfo[i - 1].StreetPoints[j];
						CrossingCandidate newps = new CrossingCandidate();
						newps.X1 = ps.X1;
						newps.X2 = ps.X2;
						newps.Y1 = ps.Y1;
						newps.Y2 = ps.Y2;
						newps.nStreetIndex = ps.nStreetIndex;
						newps.nNameIndex = ps.nNameIndex;
						newps.nPolylineIndex = ps.nPolylineIndex;
						TrackSearchInfo[i].StreetPoints.Add(newps);
					}
				}
				else
				{
					lastLon = Track[i].Longitude;
					lastLat = Track[i].Latitude;

					// corners of the search rectangle
					double west, east, south, north;
					// Bearings 0, π/2, π and 3π/2 give points deviation away to the north, east,
					// south and west; only the relevant coordinate of each is kept.
					ComputeOffsetPoint(lat, lon, deviation, 0d, out north, out ignored);
					ComputeOffsetPoint(lat, lon, deviation, Math.PI / 2, out ignored, out east);
					ComputeOffsetPoint(lat, lon, deviation, Math.PI, out south, out ignored);
					ComputeOffsetPoint(lat, lon, deviation, 3 * Math.PI / 2, out ignored, out west);

					// All corners and the track point are projected against the
					// WestBound/NorthBound origin, so distances and the rectangle test share units
					// with the index coordinates.
					ConvertToProjection(ref west, ref south, 0, 0d, WestBound, NorthBound, VectorMapProjection.LatLonProjection);
					ConvertToProjection(ref east, ref north, 0, 0d, WestBound, NorthBound, VectorMapProjection.LatLonProjection);
					ConvertToProjection(ref lon, ref lat, 0, 0d, WestBound, NorthBound, VectorMapProjection.LatLonProjection);

					// North becomes minLat and south becomes maxLat, so the projected y axis grows
					// southwards; values are truncated to long.
					minLon = (long)west;
					maxLat = (long)south;
					maxLon = (long)east;
					minLat = (long)north;

					// Reset per searched point, so the nearest segment is chosen only among this
					// point's own candidates.
					minDist = Double.MaxValue;

					iik = 0;
					nPolyline = 0;
					while (iik < layerSize)
					{
						polyline = palIndex[nPolyline];
						palette = PaletteInfoArray.PolylinePalItems[polyline.PaletteNumber];
						// nTile is the number of coordinate pairs in this record.
						nTile = arrDtlIndex[iik + 1];

						// Records with a hidden palette are not searched but are still stepped
						// over below.
						if (palette.ShowOnMap)
						{
							minLonStr = arrDtlIndex[iik + 4];
							minLatStr = arrDtlIndex[iik + 5];
							maxLonStr = arrDtlIndex[iik + 6];
							maxLatStr = arrDtlIndex[iik + 7];

							// Rejects a record whose bounding box is disjoint from the rectangle;
							// touching edges count as overlap. Example: with a rectangle spanning
							// lon 100..140 and a record spanning 141..180, 141 > 140 rejects the
							// record.
							if (!(minLon > maxLonStr || minLonStr > maxLon || minLat > maxLatStr || minLatStr > maxLat))
							{
								for (iij = 0; iij < nTile; iij++)
								{
									// Point j of the record sits at offsets 8 + 2j and 9 + 2j.
									ax2 = arrDtlIndex[iik + 8 + iij * 2];
									ay2 = arrDtlIndex[iik + 9 + iij * 2];

									// Outcode bits: 1 is west of minLon, 4 is at or east of
									// maxLon, 2 is above minLat, 8 is at or below maxLat, and 0 is
									// inside. Example: with lon 100..140 and lat 50..90, point
									// (95,60) gives 1 and (150,95) gives 12.
									iii = 0;
									if (ax2 < minLon) { iii |= 1; }
									else if (ax2 >= maxLon) { iii |= 4; }
									if (ay2 < minLat) { iii |= 2; }
									else if (ay2 >= maxLat) { iii |= 8; }

									// The segment runs from the previous point to this one. iij >
									// 0 is needed because isnul, ax1 and ay1 carry over from the
									// last point of an earlier record. A shared outcode bit means
									// both ends lie beyond the same edge, so the segment is
									// dropped without the further call. Example: outcodes 1 and 3
									// share bit 1 and are dropped; 1 and 4 go on to
									// CalculateTileIndexExtended, which must return 0.
									if ((iij > 0) && ((isnul & iii) == 0) &&
										(CalculateTileIndexExtended(minLon, minLat, maxLon, maxLat, ax1, ay1, ax2, ay2) == 0))
									{
										if (TrackSearchInfo[i].StreetPoints == null)
										{
											TrackSearchInfo[i].StreetPoints = new System.Collections.Generic.List<CrossingCandidate>();
										}
										// nStreetIndex stores the record offset; nNameIndex and
										// nPolylineIndex store the record number, which later
										// indexes names.
										CrossingCandidate ps = new CrossingCandidate();
										ps.X1 = ax1;
										ps.X2 = ax2;
										ps.Y1 = ay1;
										ps.Y2 = ay2;
										ps.nStreetIndex = iik;
										ps.nNameIndex = nPolyline;
										ps.nPolylineIndex = nPolyline;
										TrackSearchInfo[i].StreetPoints.Add(ps);

										bool onSegment, atEnd;
										// Distance from the projected track point to the segment;
										// the strict comparison keeps the first of several equal
										// distances.
										dist = ComputeDistance(ax1, ay1, ax2, ay2, lon, lat, out onSegment, out atEnd);
										if (dist < minDist)
										{
											// NPointAccordingToMap indexes StreetPoints,
											// PointOnMapIndexStreet holds the record offset, and
											// PointOnMapIndexSegment holds the record number that
											// the report pass uses as its name index.
											TrackSearchInfo[i].NPointAccordingToMap = TrackSearchInfo[i].StreetPoints.Count - 1;
											minDist = dist;
											TrackSearchInfo[i].PointOnMapIndexStreet = iik;
											TrackSearchInfo[i].PointOnMapIndexSegment = nPolyline;
											TrackSearchInfo[i].PointOnMapIndexPoint = nPolyline;
										}
									}

									isnul = iii;
									ax1 = ax2;
									ay1 = ay2;
								}
							}
						}

						// Each index record is 8 header ints, nTile coordinate pairs and then one
						// more int per point, so the step is 3 ints per point. The stride must stay in step
						// with how SecondIndexes is laid out, or every later record is read from
						// the wrong offset.
						iik += nTile * 3 + 8;
						nPolyline++;
					}
				}

				// Unmatched points are not counted.
				if (TrackSearchInfo[i].NPointAccordingToMap <= -1)
					continue;

				// The first point, or a point after an unmatched one, counts as a new match
				// without comparing streets.
				if ((i <= 0) || (TrackSearchInfo[i - 1].NPointAccordingToMap <= -1))
				{
					matchedCount++;
					continue;
				}

				int nearest = TrackSearchInfo[i].NPointAccordingToMap;
				CrossingCandidate point11 = TrackSearchInfo[i].StreetPoints[nearest];
				CrossingCandidate point12 = TrackSearchInfo[i - 1].StreetPoints[TrackSearchInfo[i - 1].NPointAccordingToMap];

				// An equal record offset means the same polyline. The cleared
				// PointOnMapIndexSegment makes the report pass skip this point, and it is not
				// counted. PointOnMapIndexStreet stays set, so forward scans still see the point
				// as part of the run. Repeated points always end here.
				if (point11.nStreetIndex == point12.nStreetIndex)
				{
					// still on the same street as the previous point
					point11.nNameIndex = -1;
					TrackSearchInfo[i].PointOnMapIndexSegment = -1;
					continue;
				}

				// The junction test needs more than two candidates.
				if (TrackSearchInfo[i].StreetPoints.Count > 2)
				{
					int startMatches = 0, endMatches = 0;
					double pX1 = point11.X1;
					double pY1 = point11.Y1;
					double pX2 = point11.X2;
					double pY2 = point11.Y2;

					// Counts the other candidates touching the nearest segment's start, or else
					// its end; a candidate touching the start is not also counted for the end. Two
					// or more at an endpoint mean at least three segments meet there.
					for (int j = 0; j < TrackSearchInfo[i].StreetPoints.Count; j++)
					{
						if (j == nearest)
							continue;

						CrossingCandidate other = TrackSearchInfo[i].StreetPoints[j];
						if ((pX1 == other.X1 && pY1 == other.Y1) || (pX1 == other.X2 && pY1 == other.Y2))
						{
							startMatches++;
						}
						else if ((pX2 == other.X1 && pY2 == other.Y1) || (pX2 == other.X2 && pY2 == other.Y2))
						{
							endMatches++;
						}
					}

					// Endpoint containment is inclusive on every edge.
					bool startInside = minLon <= pX1 && pX1 <= maxLon && minLat <= pY1 && pY1 <= maxLat;
					bool endInside = minLon <= pX2 && pX2 <= maxLon && minLat <= pY2 && pY2 <= maxLat;

					// When both ends qualify, the end nearer the track point by squared distance
					// wins, and ties go to the start. Example: for point (10,10), a start at
					// (8,10) gives 4 and an end at (13,10) gives 9, so the start is kept.
					if ((startMatches > 1) && (endMatches > 1) && startInside && endInside)
					{
						double quantity1 = (lon - pX1) * (lon - pX1) + (lat - pY1) * (lat - pY1);
						double quantity2 = (lon - pX2) * (lon - pX2) + (lat - pY2) * (lat - pY2);
						if (quantity1 <= quantity2)
						{
							TrackSearchInfo[i].bClosestStreetUnderMouse = true;
							// The junction coordinates are stored truncated to int; the flag marks
							// the point as near a junction for the report pass.
							TrackSearchInfo[i].minIndexStreet = (int)pX1;
							TrackSearchInfo[i].minIndexTile = (int)pY1;
						} else {
							TrackSearchInfo[i].bClosestStreetUnderMouse = true;
							TrackSearchInfo[i].minIndexStreet = (int)pX2;
							TrackSearchInfo[i].minIndexTile = (int)pY2;
						}
					}
					else if ((startMatches > 1) && startInside)
					{
						TrackSearchInfo[i].bClosestStreetUnderMouse = true;
						TrackSearchInfo[i].minIndexStreet = (int)pX1;
						TrackSearchInfo[i].minIndexTile = (int)pY1;
					}
					else if ((endMatches > 1) && endInside)
					{
						TrackSearchInfo[i].bClosestStreetUnderMouse = true;
						TrackSearchInfo[i].minIndexStreet = (int)pX2;
						TrackSearchInfo[i].minIndexTile = (int)pY2;
					}
				}

				// Every point counted here is exactly one the report pass will visit, since its
				// PointOnMapIndexSegment stays set.
				matchedCount++;
			}

			if (matchedCount > 0)
			{
				MassReportStreet.Clear();

				int skipped = 0;
				// Names are indexed by record number, that is, by PointOnMapIndexSegment.
				string[] names = NameTexts[levelOfDetail];
				string currentName = "";
				string nextName = "";
				ReportStreets report;
				string streetName = "";
				string lastName = "";
				bool addReport;
				// Becomes false when a run ended at an unmatched point, which stops the next point
				// with the same name from extending the previous report.
				bool continueStreet = true;
				bool checkNext;
				int startIndex = 0;
				int endIndex = 0;
				int nameLength;
				int nextIndex = 0;
				CrossingCandidate candidate, nextCandidate;
				bool routeChecked;

				for (int i = 0; i < trackLength; i++)
				{
					// Only points counted in the first pass have a segment index here.
					if (TrackSearchInfo[i].PointOnMapIndexSegment <= -1)
						continue;

					streetName = names[TrackSearchInfo[i].PointOnMapIndexSegment];
					nameLength = streetName.Length;
					checkNext = false;

					if (nameLength > 0)
					{
						currentName = names[TrackSearchInfo[i].PointOnMapIndexSegment].ToLower();
						// The same lowercased name as the last report, with an unbroken run,
						// extends that report instead of opening one.
						if ((currentName == lastName) && continueStreet)
						{
							// extend the last report
							addReport = false;
							report = MassReportStreet[MassReportStreet.Count - 1];
							endIndex = i;
							// Scans forward while later points stay on the same record offset.
							// Example: if points 4 and 5 share point 3's offset and point 6
							// differs, endIndex is 5. If point 6 is unmatched instead, endIndex is
							// still 5 and continueStreet becomes false.
							for (int k = i + 1; k < trackLength; k++)
							{
								if (TrackSearchInfo[k].PointOnMapIndexStreet == -1)
								{
									endIndex = k - 1;
									continueStreet = false;
									break;
								}
								if (TrackSearchInfo[i].PointOnMapIndexStreet != TrackSearchInfo[k].PointOnMapIndexStreet)
								{
									endIndex = k - 1;
									break;
								}
								// Reaching the last point without a break makes the run extend to
								// the end of the track.
								if (k == trackLength - 1)
									endIndex = k;
							}
							report.EndIndex = endIndex;
						}
						else
						{
							addReport = true;
							continueStreet = true;
							startIndex = endIndex = i;
							for (int k = i + 1; k < trackLength; k++)
							{
								if (TrackSearchInfo[k].PointOnMapIndexStreet == -1)
								{
									endIndex = k - 1;
									continueStreet = false;
									break;
								}
								if (TrackSearchInfo[i].PointOnMapIndexStreet != TrackSearchInfo[k].PointOnMapIndexStreet)
								{
									endIndex = k - 1;
									// A change right at the next point while this point is near a
									// junction defers the decision to the checkNext step.
									if ((k == i + 1) && TrackSearchInfo[i].bClosestStreetUnderMouse)
									{
										nextIndex = k;
										checkNext = true;
									}
									break;
								}
								if (k == trackLength - 1)
									endIndex = k;
							}
						}
					}
					else
					{
						// An unnamed point gets no report of its own unless the checkNext step
						// finds a name for it.
						addReport = false;
						currentName = "";
						startIndex = endIndex = i;
						int next = i + 1;
						if (continueStreet && (next < trackLength) && (TrackSearchInfo[next].PointOnMapIndexStreet > -1) &&
							TrackSearchInfo[i].bClosestStreetUnderMouse &&
							(TrackSearchInfo[i].PointOnMapIndexStreet != TrackSearchInfo[next].PointOnMapIndexStreet))
						{
							nextIndex = next;
							checkNext = true;
						}
						else
						{
							// Clearing lastName makes the next named point open a new report.
							lastName = "";
						}
						continueStreet = true;
					}

					// Resolves a junction point using the next point. A non-empty lastName means
					// an open report that may be continued. When the next point is also near a
					// junction, a true result from CheckRoutePoints always suppresses the report.
					if (checkNext)
					{
						nextName = names[TrackSearchInfo[nextIndex].PointOnMapIndexSegment].ToLower();
						if (nameLength > 0)
						{
							if (lastName.Length > 0)
							{
								report = MassReportStreet[MassReportStreet.Count - 1];
								if (TrackSearchInfo[nextIndex].bClosestStreetUnderMouse)
								{
									routeChecked = CheckRoutePoints(TrackSearchInfo, i, nextIndex);
									if (routeChecked)
									{
										addReport = false;
									}
									else
									{
										addReport = true;
										// If the next or the current point has a candidate named
										// like the last report, endIndex is assigned to that
										// report instead of opening a new one.
										for (int k = 0; k < TrackSearchInfo[nextIndex].StreetPoints.Count; k++)
										{
											nextCandidate = TrackSearchInfo[nextIndex].StreetPoints[k];
											if (names[nextCandidate.nNameIndex].ToLower() == lastName)
											{
												addReport = false;
												report.EndIndex = endIndex;
												break;
											}
										}
										if (addReport)
										{
											addReport = true;
											for (int k = 0; k < TrackSearchInfo[i].StreetPoints.Count; k++)
											{
												nextCandidate = TrackSearchInfo[i].StreetPoints[k];
												if (names[nextCandidate.nNameIndex].ToLower() == lastName)
												{
													addReport = false;
													report.EndIndex = endIndex;
													break;
												}
											}
											if (addReport)
											{
												// When no candidate carries the last report's name,
												// the report uses the current name prefixed with
												// string table entry 17331.
												streetName = StringTable.Get(17331) + names[TrackSearchInfo[i].PointOnMapIndexSegment];
											}
										}
									}
								}
								else
								{
									// When the next point is not at a junction, a report opens
									// only if its name equals the current one.
									if (currentName == nextName)
									{
										addReport = true;
									}
									else
									{
										addReport = false;
										report.EndIndex = endIndex;
									}
								}
							}
							else
							{
								if (TrackSearchInfo[nextIndex].bClosestStreetUnderMouse)
								{
									routeChecked = CheckRoutePoints(TrackSearchInfo, i, nextIndex);
									if (routeChecked)
									{
										addReport = false;
									}
									else
									{
										addReport = false;
										// Searches for a name shared by a candidate of this point
										// and one of the next point; the first found becomes the
										// street name in its original case, with the prefixed
										// current name as fallback.
										for (int k = 0; k < TrackSearchInfo[i].StreetPoints.Count; k++)
										{
											candidate = TrackSearchInfo[i].StreetPoints[k];
											nextName = names[candidate.nNameIndex].ToLower();
											if (nextName.Length > 0)
											{
												for (int n = 0; n < TrackSearchInfo[nextIndex].StreetPoints.Count; n++)
												{
													nextCandidate = TrackSearchInfo[nextIndex].StreetPoints[n];
													if (nextName == names[nextCandidate.nNameIndex].ToLower())
													{
														addReport = true;
														streetName = names[nextCandidate.nNameIndex];
														break;
													}
												}
											}
											if (addReport)
												break;
										}
										if (!addReport)
										{
											addReport = true;
											streetName = StringTable.Get(17331) + names[TrackSearchInfo[i].PointOnMapIndexSegment];
										}
									}
								}
								else
								{
									// A named next point selects this point's candidate with the
									// same name, with the prefixed current name as fallback.
									if (nextName.Length > 0)
									{
										addReport = false;
										for (int k = 0; k < TrackSearchInfo[i].StreetPoints.Count; k++)
										{
											candidate = TrackSearchInfo[i].StreetPoints[k];
											if (nextName == names[candidate.nNameIndex].ToLower())
											{
												addReport = true;
												streetName = names[candidate.nNameIndex];
												break;
											}
										}
										if (!addReport)
										{
											addReport = true;
											streetName = StringTable.Get(17331) + names[TrackSearchInfo[i].PointOnMapIndexSegment];
										}
									}
									else
									{
										addReport = false;
										lastName = "";
									}
								}
							}
						}
						else
						{
							// An unnamed point never opens a report here; it either continues the
							// last report or closes it by clearing lastName.
							if (lastName.Length > 0)
							{
								report = MassReportStreet[MassReportStreet.Count - 1];
								if (TrackSearchInfo[nextIndex].bClosestStreetUnderMouse)
								{
									routeChecked = CheckRoutePoints(TrackSearchInfo, i, nextIndex);
									if (routeChecked)
									{
										addReport = false;
									}
									else
									{
										addReport = true;
										for (int k = 0; k < TrackSearchInfo[i].StreetPoints.Count; k++)
										{
											nextCandidate = TrackSearchInfo[i].StreetPoints[k];
											if (lastName == names[nextCandidate.nNameIndex].ToLower())
											{
												addReport = false;
												report.EndIndex = endIndex;
												break;
											}
										}
										if (addReport)
										{
											addReport = false;
											lastName = "";
										}
									}
								}
								else
								{
									addReport = true;
									for (int k = 0; k < TrackSearchInfo[i].StreetPoints.Count; k++)
									{
										nextCandidate = TrackSearchInfo[i].StreetPoints[k];
										if (lastName == names[nextCandidate.nNameIndex].ToLower())
										{
											addReport = false;
											report.EndIndex = endIndex;
											break;
										}
									}
									if (addReport)
									{
										addReport = false;
										lastName = "";
									}
								}
							}
							else
							{
								// With no open report, a name shared with the next point's
								// candidates opens a report; otherwise lastName is cleared.
								if (TrackSearchInfo[nextIndex].bClosestStreetUnderMouse)
								{
									routeChecked = CheckRoutePoints(TrackSearchInfo, i, nextIndex);
									if (routeChecked)
									{
										addReport = false;
									}
									else
									{
										addReport = false;
										for (int k = 0; k < TrackSearchInfo[i].StreetPoints.Count; k++)
										{
											candidate = TrackSearchInfo[i].StreetPoints[k];
											nextName = names[candidate.nNameIndex].ToLower();
											if (nextName.Length > 0)
											{
												for (int n = 0; n < TrackSearchInfo[nextIndex].StreetPoints.Count; n++)
												{
													nextCandidate = TrackSearchInfo[nextIndex].StreetPoints[n];
													if (nextName == names[nextCandidate.nNameIndex].ToLower())
													{
														addReport = true;
														streetName = names[nextCandidate.nNameIndex];
														break;
													}
												}
											}
											if (addReport)
												break;
										}
										if (!addReport)
										{
											addReport = false;
											lastName = "";
										}
									}
								}
								else
								{
									// A candidate of this point carrying the next point's name
									// opens a report under that name.
									if (nextName.Length > 0)
									{
										addReport = false;
										for (int k = 0; k < TrackSearchInfo[i].StreetPoints.Count; k++)
										{
											nextCandidate = TrackSearchInfo[i].StreetPoints[k];
											if (nextName == names[nextCandidate.nNameIndex].ToLower())
											{
												addReport = true;
												streetName = names[nextCandidate.nNameIndex];
												break;
											}
										}
										if (!addReport)
										{
											lastName = "";
										}
									}
									else
									{
										addReport = false;
										lastName = "";
									}
								}
							}
						}
					}

					if (addReport)
					{
						report = new ReportStreets();
						report.StartIndex = startIndex;
						report.EndIndex = endIndex;
						report.Street = streetName;
						MassReportStreet.Add(report);
						// lastName keeps the reported name lowercased, including any prefix, for
						// later comparisons.
						lastName = streetName.ToLower();
					}
					else
					{
						// Counts visited points that opened no report.
						skipped++;
					}
				}

				// True when every visited point either opened a report or was counted as skipped.
				if (matchedCount == MassReportStreet.Count + skipped)
				{
					returnResult = true;
				}
			}

			// Drops each point's candidate list before returning.
			for (int i = 0; i < trackLength; i++)
			{
				if (TrackSearchInfo[i].StreetPoints != null)
				{
					TrackSearchInfo[i].StreetPoints.Clear();
					TrackSearchInfo[i].StreetPoints = null;
				}
			}
			TrackSearchInfo = null;

			return returnResult;
        }
    }
}
