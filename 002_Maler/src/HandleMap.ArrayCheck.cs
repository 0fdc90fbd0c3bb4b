/*
 * Walks three flat int record arrays per zoom level (area, line and point records) and writes a
 * palette index, a fill flag and a layer index into the PolylineEntry at the same position in the
 * matching list. It also derives view projection factors from DrawFlags, CenterLatitude and
 * NorthBound. When AdrawTrack is true, coordinates are converted from fixed-point degrees through
 * ConvertToProjection and written back in place together with a bounding box per record; when it
 * is false, coordinates are left untouched. A thrown exception, a walk that does not land exactly
 * on its declared length, or a count that does not match an array length yields false.
 */
using System;
using App.Loader;

namespace Maler
{
  public partial class HandleMap : HandleMapAbstract
  {
	  /// <summary>
	  /// Derives the view's scale and projection factors from DrawFlags, CenterLatitude and
	  /// NorthBound; ADistance is unused unless it is at most 1.0. Always returns true, so callers
	  /// cannot detect a bad input here.
	  /// </summary>
	  internal override bool IsValidCoordinate(double ADistance)
	  {
		  // DrawFlags is divided by 10^7 like the record coordinates, then scaled; OffsetX divides
		  // the factor back out, so DrawFlags 10000000 gives StepY 282.2157 and OffsetX 1.0.
		  StepY = DrawFlags / 10000000.0 * 282.2157;
		  OffsetX = StepY / 282.2157;
		  StepX = Math.Cos(CenterLatitude * Math.PI / 180.0);
		  // An ADistance of 1.0 or less replaces the cosine of the centre latitude as the
		  // horizontal factor; larger values leave the cosine in place.
		  if (ADistance <= 1.0)
		  {
			  StepX = ADistance;
		  }
		  OffsetY = DrawFlags * StepX;
		  ViewWest = StepY / Math.PI;
		  ViewNorth = NorthBound * Math.PI / 180.0;
		  // This has the form of the Mercator northing, ln(tan(φ/2 + QuarterPi)), applied to
		  // NorthBound converted to radians.
		  ViewNorth = Math.Log(Math.Tan(ViewNorth / 2.0 + QuarterPi));
		  ViewEast = NorthBound * Math.PI / 180.0;
		  ViewEast = ScaleDistance(Math.Sin(ViewEast)) - PaletteInfoArray.ExtentWest * ScaleDistance(PaletteInfoArray.ExtentWest * Math.Sin(ViewEast));
		  ViewSouth = OffsetY * 180.0 / Math.PI;
		  ViewScale = StepX * 180.0 / Math.PI;
		  return true;
	  }

	  /// <summary>
	  /// Returns true only if, for every level, all three walks end exactly at their declared
	  /// lengths with record counts equal to TypeIds, SubtypeIds and LevelIds, and the final length
	  /// checks pass.
	  /// </summary>
	  internal override bool _HandleMapArray(bool AdrawTrack)
	  {
		  // IsLoaded is cleared first so that it reflects only this pass; it becomes true as soon
		  // as any area record carries the fill bit.
		  IsLoaded = false;
		  int[] tmpL12;
		  // Group counts are zeroed here because code-75 records append at GroupCounts[pbi] in the
		  // walks below.
		  for (int X = 0; X < 10; X++)
		  {
			  GroupCounts[X] = 0;
		  }
		  int I;
		  int pi;
		  double tmpT = 0.0;
		  double tmpR = 0.0;
		  double tmpB = 0.0;
		  double tmpL = 0.0;
		  int ndx;
		  int nrndx;
		  int pcc;
		  int tmpX;
		  int tmpY;
		  int lbj;
		  // Both branches walk the records the same way; only this one converts coordinates and
		  // writes bounding boxes.
		  if (AdrawTrack)
		  {
			  // Any exception, such as a vertex count that reaches past the array end or a list
			  // shorter than the record count, is caught and turned into false.
			  try
			  {
				  // The bound is inclusive, so every per-level array needs MaxZoomLevel + 1
				  // entries.
				  for (int pbi = 0; pbi <= MaxZoomLevel; pbi++)
				  {
					  nrndx = 0;
					  ndx = 0;
					  pcc = 0;
					  tmpX = LayerCounts[pbi];
					  tmpY = LayerOffsets[pbi];
					  lbj = LayerSizes[pbi];
					  tmpL12 = FirstIndexes[pbi];
					  I = 0;
					  while (I < tmpX)
					  {
						  // Record layout as read here: [0] code, [1] vertex count, [2] flags, [3]
						  // layer in the low byte, [4..7] box, and coordinate pairs from [8].
						  int code = tmpL12[I];
						  PolylineEntry PolygonePalItem = PrimaryLists[pbi][ndx];
						  if (code == 75)
						  {
							  // The start offset of each code-75 record is kept so that those
							  // records can be found again without a walk.
							  GroupIndexes[pbi][GroupCounts[pbi]] = I;
							  GroupCounts[pbi]++;
						  }
						  int numpixelsitems = tmpL12[I + 1];
						  for (int K = 0; K < numpixelsitems; K++)
						  {
							  // Coordinates are degrees times 10^7, so 123456789 becomes
							  // 12.3456789 before projection.
							  double newx = tmpL12[I + 8 + K * 2] / 10000000.0;
							  double newy = tmpL12[I + 9 + K * 2] / 10000000.0;
							  ConvertToProjection(ref newx, ref newy, 0, 0.0, WestBound, NorthBound, VectorMapProjection.LatLonProjection);
							  // The first vertex seeds the box and later vertices widen it; with
							  // zero vertices the box keeps the previous record's values, because
							  // tmpL..tmpB live outside the record loop.
							  if (K > 0)
							  {
								  if (newx > tmpR)
									  tmpR = newx;
								  if (newx < tmpL)
									  tmpL = newx;
								  if (newy > tmpB)
									  tmpB = newy;
								  if (newy < tmpT)
									  tmpT = newy;
							  }
							  else
							  {
								  tmpR = newx;
								  tmpL = newx;
								  tmpB = newy;
								  tmpT = newy;
							  }
							  // The int cast truncates toward zero, and the raw values are
							  // overwritten, so a second run over the same arrays would project
							  // values that are already projected.
							  tmpL12[I + 8 + K * 2] = (int)newx;
							  tmpL12[I + 9 + K * 2] = (int)newy;
						  }
						  // The box is stored as left, top, right, bottom at offsets 4 to 7.
						  tmpL12[I + 4] = (int)tmpL;
						  tmpL12[I + 5] = (int)tmpT;
						  tmpL12[I + 6] = (int)tmpR;
						  tmpL12[I + 7] = (int)tmpB;
						  // When the code is not found, the last polygon palette entry is used
						  // instead.
						  if (!PaletteInfoArray.BinarySearchCode(PaletteInfoArray.PolygonePalItems, PaletteInfoArray.PolygonPalCount, code, out pi))
						  {
							  pi = PaletteInfoArray.PolygonPalCount - 1;
						  }
						  PolygonePalItem.PalIndex = pi;
						  // Bit 0x10000 of the flags word marks a filled area.
						  if ((tmpL12[I + 2] & 0x10000) != 0)
						  {
							  IsLoaded = true;
							  PolygonePalItem.FilledIndex = true;
						  }
						  else
						  {
							  PolygonePalItem.FilledIndex = false;
						  }
						  // Only the low byte is kept, so 0x1203 gives layer 3.
						  PolygonePalItem.LayerIndex = tmpL12[I + 3] & 0xFF;
						  // Area records take 8 header ints plus 2 per vertex: 3 vertices give 14.
						  I += numpixelsitems * 2 + 8;
						  if (I < 0)
							  break;
						  ndx++;
					  }
					  // Both the end offset and the number of records must match, or the level is
					  // rejected.
					  if (I != tmpX || ndx != TypeIds[pbi])
					  {
						  return false;
					  }

					  tmpL12 = SecondIndexes[pbi];
					  I = 0;
					  while (I < tmpY)
					  {
						  PolylineEntry tmpPalItem = SecondaryLists[pbi][nrndx];
						  int code = tmpL12[I];
						  int numpixelsitems = tmpL12[I + 1];
						  for (int K = 0; K < numpixelsitems; K++)
						  {
							  double newx = tmpL12[I + 8 + K * 2] / 10000000.0;
							  double newy = tmpL12[I + 9 + K * 2] / 10000000.0;
							  ConvertToProjection(ref newx, ref newy, 0, 0.0, WestBound, NorthBound, VectorMapProjection.LatLonProjection);
							  if (K > 0)
							  {
								  if (newx > tmpR)
									  tmpR = newx;
								  if (newx < tmpL)
									  tmpL = newx;
								  if (newy > tmpB)
									  tmpB = newy;
								  if (newy < tmpT)
									  tmpT = newy;
							  }
							  else
							  {
								  tmpR = newx;
								  tmpL = newx;
								  tmpB = newy;
								  tmpT = newy;
							  }
							  tmpL12[I + 8 + K * 2] = (int)newx;
							  tmpL12[I + 9 + K * 2] = (int)newy;
						  }
						  tmpL12[I + 4] = (int)tmpL;
						  tmpL12[I + 5] = (int)tmpT;
						  tmpL12[I + 6] = (int)tmpR;
						  tmpL12[I + 7] = (int)tmpB;
						  // Line records use the polyline palette and are never marked filled.
						  if (!PaletteInfoArray.BinarySearchCode(PaletteInfoArray.PolylinePalItems, PaletteInfoArray.PolylinePalCount, code, out pi))
						  {
							  pi = PaletteInfoArray.PolylinePalCount - 1;
						  }
						  tmpPalItem.PalIndex = pi;
						  tmpPalItem.FilledIndex = false;
						  tmpPalItem.LayerIndex = tmpL12[I + 3] & 0xFF;
						  // Line records hold the x,y pairs and then one more int per vertex;
						  // 2 vertices give 8 + 6 = 14 ints.
						  I += numpixelsitems * 3 + 8;
						  if (I < 0)
							  break;
						  nrndx++;
					  }
					  if (I != tmpY || nrndx != SubtypeIds[pbi])
					  {
						  return false;
					  }

					  tmpL12 = ThirdIndexes[pbi];
					  I = 0;
					  while (I < lbj)
					  {
						  PolylineEntry tmpPointPalItem = TertiaryLists[pbi][pcc];
						  int code = tmpL12[I];
						  // Point records are a fixed 10 ints with one coordinate pair at 8 and 9,
						  // so their box collapses to the point itself.
						  double newx = tmpL12[I + 8] / 10000000.0;
						  double newy = tmpL12[I + 9] / 10000000.0;
						  ConvertToProjection(ref newx, ref newy, 0, 0.0, WestBound, NorthBound, VectorMapProjection.LatLonProjection);
						  tmpL12[I + 8] = (int)newx;
						  tmpL12[I + 9] = (int)newy;
						  tmpL12[I + 4] = (int)newx;
						  tmpL12[I + 5] = (int)newy;
						  tmpL12[I + 6] = (int)newx;
						  tmpL12[I + 7] = (int)newy;
						  if (!PaletteInfoArray.BinarySearchCode(PaletteInfoArray.PointPalItems, PaletteInfoArray.PointPalCount, code, out pi))
						  {
							  pi = PaletteInfoArray.PointPalCount - 1;
						  }
						  tmpPointPalItem.PalIndex = pi;
						  tmpPointPalItem.FilledIndex = false;
						  tmpPointPalItem.LayerIndex = tmpL12[I + 3] & 0xFF;
						  // The step is fixed, so lbj must be a multiple of 10 for the walk to end
						  // exactly on it.
						  I += 10;
						  if (I < 0)
							  break;
						  pcc++;
					  }
					  if (I != lbj || pcc != LevelIds[pbi])
					  {
						  return false;
					  }
				  }
			  }
			  catch
			  {
				  return false;
			  }
		  }
		  else
		  {
			  // This branch reads only the code, vertex count, flags and layer, but steps by the
			  // same record sizes, so the same end checks apply.
			  try
			  {
				  for (int pbi = 0; pbi <= MaxZoomLevel; pbi++)
				  {
					  nrndx = 0;
					  ndx = 0;
					  pcc = 0;
					  tmpX = LayerCounts[pbi];
					  tmpY = LayerOffsets[pbi];
					  lbj = LayerSizes[pbi];
					  tmpL12 = FirstIndexes[pbi];
					  I = 0;
					  while (I < tmpX)
					  {
						  int code = tmpL12[I];
						  PolylineEntry PolygonePalItem = PrimaryLists[pbi][ndx];
						  if (code == 75)
						  {
							  GroupIndexes[pbi][GroupCounts[pbi]] = I;
							  GroupCounts[pbi]++;
						  }
						  int numpixelsitems = tmpL12[I + 1];
						  if (!PaletteInfoArray.BinarySearchCode(PaletteInfoArray.PolygonePalItems, PaletteInfoArray.PolygonPalCount, code, out pi))
						  {
							  pi = PaletteInfoArray.PolygonPalCount - 1;
						  }
						  PolygonePalItem.PalIndex = pi;
						  if ((tmpL12[I + 2] & 0x10000) != 0)
						  {
							  IsLoaded = true;
							  PolygonePalItem.FilledIndex = true;
						  }
						  else
						  {
							  PolygonePalItem.FilledIndex = false;
						  }
						  PolygonePalItem.LayerIndex = tmpL12[I + 3] & 0xFF;
						  I += numpixelsitems * 2 + 8;
						  if (I < 0)
							  break;
						  ndx++;
					  }
					  if (I != tmpX || ndx != TypeIds[pbi])
					  {
						  return false;
					  }

					  tmpL12 = SecondIndexes[pbi];
					  I = 0;
					  while (I < tmpY)
					  {
						  PolylineEntry tmpPalItem = SecondaryLists[pbi][nrndx];
						  int code = tmpL12[I];
						  int numpixelsitems = tmpL12[I + 1];
						  if (!PaletteInfoArray.BinarySearchCode(PaletteInfoArray.PolylinePalItems, PaletteInfoArray.PolylinePalCount, code, out pi))
						  {
							  pi = PaletteInfoArray.PolylinePalCount - 1;
						  }
						  tmpPalItem.PalIndex = pi;
						  tmpPalItem.FilledIndex = false;
						  tmpPalItem.LayerIndex = tmpL12[I + 3] & 0xFF;
						  I += numpixelsitems * 3 + 8;
						  if (I < 0)
							  break;
						  nrndx++;
					  }
					  if (I != tmpY || nrndx != SubtypeIds[pbi])
					  {
						  return false;
					  }

					  tmpL12 = ThirdIndexes[pbi];
					  I = 0;
					  while (I < lbj)
					  {
						  PolylineEntry tmpPointPalItem = TertiaryLists[pbi][pcc];
						  int code = tmpL12[I];
						  if (!PaletteInfoArray.BinarySearchCode(PaletteInfoArray.PointPalItems, PaletteInfoArray.PointPalCount, code, out pi))
						  {
							  pi = PaletteInfoArray.PointPalCount - 1;
						  }
						  tmpPointPalItem.PalIndex = pi;
						  tmpPointPalItem.FilledIndex = false;
						  tmpPointPalItem.LayerIndex = tmpL12[I + 3] & 0xFF;
						  I += 10;
						  if (I < 0)
							  break;
						  pcc++;
					  }
					  if (I != lbj || pcc != LevelIds[pbi])
					  {
						  return false;
					  }
				  }
			  }
			  catch
			  {
				  return false;
			  }
		  }

		  // Each nonzero length must equal its array's real length, and each nonzero record count
		  // must equal the lengths of its two text arrays and its entry list; a zero count skips
		  // the check.
		  for (int prj = 0; prj <= MaxZoomLevel; prj++)
		  {
			  if (LayerCounts[prj] > 0 && LayerCounts[prj] != FirstIndexes[prj].Length)
				  return false;
			  if (LayerOffsets[prj] > 0 && LayerOffsets[prj] != SecondIndexes[prj].Length)
				  return false;
			  if (LayerSizes[prj] > 0 && LayerSizes[prj] != ThirdIndexes[prj].Length)
				  return false;
			  if (TypeIds[prj] > 0 && TypeIds[prj] != LabelTexts[prj].Length)
				  return false;
			  if (TypeIds[prj] > 0 && TypeIds[prj] != ExtraTexts[prj].Length)
				  return false;
			  if (TypeIds[prj] > 0 && TypeIds[prj] != PrimaryLists[prj].Length)
				  return false;
			  if (SubtypeIds[prj] > 0 && SubtypeIds[prj] != NameTexts[prj].Length)
				  return false;
			  if (SubtypeIds[prj] > 0 && SubtypeIds[prj] != ClassTexts[prj].Length)
				  return false;
			  if (SubtypeIds[prj] > 0 && SubtypeIds[prj] != SecondaryLists[prj].Length)
				  return false;
			  if (LevelIds[prj] > 0 && LevelIds[prj] != StyleTexts[prj].Length)
				  return false;
			  if (LevelIds[prj] > 0 && LevelIds[prj] != GroupTexts[prj].Length)
				  return false;
			  if (LevelIds[prj] > 0 && LevelIds[prj] != TertiaryLists[prj].Length)
				  return false;
		  }
		  return true;
	  }
	}
}
