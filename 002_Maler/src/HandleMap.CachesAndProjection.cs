/*
 * Rebuilds the per-layer index arrays into flat int lists and supplies the geometry used on them:
 * projecting latitude into map units and back, classifying a point against a directed segment, a
 * point-in-polygon hit test and a squared point-to-segment distance. The three rebuild methods
 * share one pattern: walk a layer's packed records, hand each header to ComputeRouteCost with the
 * output list, append the record's coordinate pairs, then swap the new array and its length back
 * into the layer tables. BuildTileInfo relies on CreatePointPair, which relies on CreateRectangle.
 * NormalizeLatLng reverses the latitude steps of ConvertToProjection's signe == 0 branch for the
 * Mercator and Sinusoidal cases.
 */
using System;
using System.Collections.Generic;
using System.IO;
using App.Loader;

namespace Maler
{
	public partial class HandleMap : HandleMapAbstract
	{
		internal override bool InitializeRouting()
		{	int count;
			// Records are variable-length: ints 0 to 6 are the header, with the pair count at +1,
			// and count (x, y) pairs follow from +7.
			int offsetA = 3;
			int offsetB = 4;
			int offsetC = 5;
			int offsetD = 6;
			int offsetX = 7;
			int offsetY = 8;
			int headerSize = 7;
			int i;
			int layer;
			int position;
			for(layer = 0;layer <= MaxZoomLevel;layer++)
			{
				if(LayerOffsets [layer]  >  0)
				{
					List<int> list = new List<int>();
					int[] data = SecondIndexes[layer];
					int length = SecondIndexes[layer ].Length;
					// The counter is not reset per record, so the appended indices run on across
					// the whole layer; if the first record has 3 pairs, the second record's
					// indices start at 3.
					int nextIndex = 0;
					for(position = 0;position < length;)
					{
						count = data[position + 1];
						// The output list is passed in before this record's pairs are appended, so
						// whatever ComputeRouteCost writes into it comes ahead of the coordinates.
						ComputeRouteCost(list, data[position], count, data[position + 2], 0, data[position + offsetA], data[position + offsetB], data[position + offsetC], data[position + offsetD]);
						for(i = 0;i < count;i++)
						{
							list.Add(data[position + offsetX + i * 2]);
							list.Add(data[position + offsetY + i * 2]);
						}
						for(i = 0;i < count;i++)
						{
							list.Add(nextIndex++);
						}
						// A record with count = 2 spans 7 + 2 * 2 = 11 ints, so the next header
						// starts 11 ints later.
						position = position + count * 2 + headerSize;
					}
					// The layer's length entry is overwritten together with the array so that the
					// two stay consistent for later readers of the repacked layout.
					SecondIndexes[layer] = list.ToArray();
					LayerOffsets [layer]  = list.Count;
				}
			}
			return true;
		}

		/// <summary>
		/// Uses the same variable-length record layout as InitializeRouting on FirstIndexes and
		/// LayerCounts, but appends only the coordinate pairs, without an index run.
		/// </summary>
		internal override bool LoadCaches()
		{	int count;
			int offsetA = 3;
			int offsetB = 4;
			int offsetC = 5;
			int offsetD = 6;
			int offsetX = 7;
			int offsetY = 8;
			int headerSize = 7;
			int position;
			for(int layer = 0;layer <= MaxZoomLevel;layer++)
			{
				if(LayerCounts [layer]  >  0)
				{
					List<int> list = new List<int>();
					int[] data = FirstIndexes [layer];
					int length = FirstIndexes [layer].Length;
					for(position = 0;position < length;)
					{
						count = data[position + 1];
						ComputeRouteCost(list, data[position], count, data[position + 2], 0, data[position + offsetA], data[position + offsetB], data[position + offsetC], data[position + offsetD]);
						for(int i = 0;i < count;i++)
						{
							list.Add(data[position + offsetX + i * 2]);
							list.Add(data[position + offsetY + i * 2]);
						}
						position = position + count * 2 + headerSize;
					}
					FirstIndexes [layer] = list.ToArray();
					LayerCounts [layer]  = list.Count;
				}
			}
			return true;
		}

		/// <summary>
		/// ThirdIndexes records have a fixed size of 9 ints holding exactly one (x, y) pair at +7
		/// and +8, so the stride is constant and data[position + 1] is passed on as-is rather than
		/// used as a pair count.
		/// </summary>
		internal override bool SaveCaches()
		{	int offsetA = 3;
			int offsetB = 4;
			int offsetC = 5;
			int offsetD = 6;
			int offsetX = 7;
			int offsetY = 8;
			int recordSize = 9;
			int layer;
			for(layer = 0;layer <= MaxZoomLevel;layer++)
			{
				if(LayerSizes [layer]  >  0)
				{
					List<int> list = new List<int>();
					int[] data = ThirdIndexes [layer];
					int length = ThirdIndexes [layer].Length;
					for(int position = 0;position < length;position = position + recordSize)
					{
						ComputeRouteCost(list, data[position], data[position + 1], data[position + 2], 0, data[position + offsetA], data[position + offsetB], data[position + offsetC], data[position + offsetD]);
						list.Add(data[position + offsetX]);
						list.Add(data[position + offsetY]);
					}
					ThirdIndexes [layer] = list.ToArray();
					LayerSizes [layer]  = list.Count;
				}
			}
			return true;
		}

		internal override bool ReadIndexStream(Stream stream)
        {
			bool success = false;

			// The loop body runs at most once; break serves as an early exit when the header
			// cannot be read, which leaves success false.
			while (true)
            {
				if (this.ReadHeaderStream(stream))
                {
					success = this.ApplyFlag(false);
				}
				else
				{
					break;
				}
				if (success)
			    {
					// Runs only after ApplyFlag(false) has succeeded, and ClearCaches runs only if
					// both calls succeed.
					success = this.__n8cbe9b40a9caad8751f0d148(true);
				}
				if (success)
				{
					this.ClearCaches();
				}
				break;
			}

			return success;
		}

		/// <summary>
		/// Caches are cleared only when VerifyChecksum accepts the bytes; on failure they are left
		/// untouched and false is returned.
		/// </summary>
		internal override bool CheckSignature(byte[] Array, bool png)
		{
			bool flag = false;
			bool flag2 = this.VerifyChecksum(Array, png);
			if (flag2)
			{
				this.ClearCaches();
				flag = true;
			}
			return flag;
		}

		/// <summary>
		/// Bisection over vertices[0..count-1], which must be sorted ascending by ji. The scan is
		/// capped at count probes, so count = 0 returns false with index = -1; on failure index
		/// holds the last probed position.
		/// </summary>
		internal override bool FindPolygonIndex(IndexedVertex[] vertices,int count,int key,out int index)
		{	int low = 0;
			int high;
			int iterations = 0;
			// Example with ji = [2, 5, 9, 12] and key 5: probe 3 (12) misses, mid = 1 and 5 <= 5
			// sets low = 1, then the next pass finds vertices[1].
			for(high = (index = count - 1);iterations < count;)
			{
				if(vertices[index].ji == key)
				{
					return true;
				}
				index = (high + low) / 2;
				if(vertices[index].ji <= key)
				{
					low = index;
				}
				else
				{
					high = index;
				}
				iterations++;
			}
			return false;
		}

		internal override double ScaleDistance(double value)
		{
			// Inverse hyperbolic tangent, 0.5 * ln((1 + v) / (1 - v)); it is finite only for -1 <
			// v < 1.
			return Math.Log((1.0 + value) / (1.0 - value)) / 2.0;
		}

		/// <summary>
		/// With signe != 0 the caller supplies the scales; with signe == 0 the instance fields
		/// DefaultProjection, OffsetY, ViewNorth, ViewEast, ViewScale and DrawFlags are used
		/// instead.
		/// </summary>
		internal override void ConvertToProjection(ref double val1, ref double val2, int signe, double EmpriseX, double RatioMulti, double latitude, VectorMapProjection MeinProjection)
		{
			if (signe != 0)
			{
				val1 = val1 - RatioMulti;
				val1 *= EmpriseX;
				val1 *= signe;
				switch (MeinProjection)
				{
				case VectorMapProjection.Maercator:
					latitude *= DegToRad;
					// Mercator ordinate ln(tan(phi/2 + pi/4)), applied to both the reference
					// latitude and val2 so that their difference is taken in projected units.
					latitude = Math.Log(Math.Tan(latitude / 2.0 + QuarterPi));
					val2 = val2 * DegToRad;
					val2 = Math.Log(Math.Tan(val2 / 2.0 + QuarterPi));
					break;
				case VectorMapProjection.Sinusoidal:
					latitude *= DegToRad;
					// Ellipsoidal isometric latitude atanh(sin phi) - e * atanh(e * sin phi), with
					// PaletteInfoArray.ExtentWest standing in the place of e.
					latitude = ScaleDistance(Math.Sin(latitude)) - PaletteInfoArray.ExtentWest * ScaleDistance(PaletteInfoArray.ExtentWest * Math.Sin(latitude));
					val2 = val2 * DegToRad;
					val2 = ScaleDistance(Math.Sin(val2)) - PaletteInfoArray.ExtentWest * ScaleDistance(PaletteInfoArray.ExtentWest * Math.Sin(val2));
					break;
				}
				// The result is measured downward from the reference latitude; only
				// Equirectangular, which is still in degrees here, is scaled by EmpriseX *
				// RadToDeg.
				val2 = latitude - val2;
				if (MeinProjection == VectorMapProjection.Equirectangular)
				{
					val2 = val2 * (EmpriseX * RadToDeg);
				}
				val2 *= signe;
				return;
			}
			// In this branch val1 is scaled by OffsetY but not by DrawFlags, while val2 gets
			// DrawFlags at the end. For Equirectangular the latitude argument is used unchanged as
			// the reference.
			val1 = val1 - RatioMulti;
			val1 *= OffsetY;
			VectorMapProjection vectorMapProjection = DefaultProjection;
			if (vectorMapProjection != VectorMapProjection.Maercator)
			{
				if (vectorMapProjection == VectorMapProjection.Sinusoidal)
				{
					latitude = ViewEast;
					val2 = val2 * DegToRad;
					val2 = ScaleDistance(Math.Sin(val2)) - PaletteInfoArray.ExtentWest * ScaleDistance(PaletteInfoArray.ExtentWest * Math.Sin(val2));
				}
			}
			else
			{
				latitude = ViewNorth;
				val2 = val2 * DegToRad;
				val2 = Math.Log(Math.Tan(val2 / 2.0 + QuarterPi));
			}
			val2 = latitude - val2;
			if (DefaultProjection != VectorMapProjection.Equirectangular)
			{
				val2 = val2 * ViewScale;
			}
			val2 *= DrawFlags;
		}

		/// <summary>
		/// Classifies point 3 against the directed segment 1→2. Despite their names, y and x hold
		/// the segment's dx and dy, and the cross product sign decides the side. Example:
		/// (0,0)→(2,0) with point (1,1) gives 2*1 - 1*0 = 2, so LEFT.
		/// </summary>
		internal override MapRectangle CreateRectangle(double RuleDot1X, double RuleDot1Y, double RuleDot2X, double RuleDot2Y, double Point3X, double Point3Y)
		{
			double y = RuleDot2X - RuleDot1X;
			double x = RuleDot2Y - RuleDot1Y;
			double y2 = Point3X - RuleDot1X;
			double x2 = Point3Y - RuleDot1Y;
			double cross = y * x2 - y2 * x;
			if (cross > 0.0)
			{
				return MapRectangle.LEFT;
			}
			if (cross < 0.0)
			{
				return MapRectangle.RIGHT;
			}
			// The point is collinear here; an opposite sign on either axis puts it before point 1.
			if (y * y2 < 0.0 || x * x2 < 0.0)
			{
				return MapRectangle.BEHIND;
			}
			// Farther from point 1 than point 2 is means it lies past the end of the segment.
			if (y * y + x * x < y2 * y2 + x2 * x2)
			{
				return MapRectangle.BEYOND;
			}
			if (RuleDot1X == Point3X && RuleDot1Y == Point3Y)
			{
				return MapRectangle.ORIGIN;
			}
			if (RuleDot2X == Point3X && RuleDot2Y == Point3Y)
			{
				return MapRectangle.DESTINATION;
			}
			return MapRectangle.BETWEEN;
		}

		/// <summary>
		/// Edge test for ray casting. An edge counts as CROSSING only when the point's Y falls in a
		/// half-open span, so a vertex shared by two edges is counted once. A point on the edge
		/// yields TOUCHING.
		/// </summary>
		internal override IntersectionKind CreatePointPair(double RuleDot1X, double RuleDot1Y, double RuleDot2X, double RuleDot2Y, double RuleDot3X, double RuleDot3Y)
		{
			switch (CreateRectangle(RuleDot1X, RuleDot1Y, RuleDot2X, RuleDot2Y, RuleDot3X, RuleDot3Y))
			{
			case MapRectangle.LEFT:
				if (RuleDot1Y < RuleDot3Y)
				{
					if (RuleDot3Y <= RuleDot2Y)
					{
						return IntersectionKind.CROSSING;
					}
				}
				return IntersectionKind.INESSENTIAL;
			case MapRectangle.RIGHT:
				if (RuleDot2Y < RuleDot3Y)
				{
					if (RuleDot3Y <= RuleDot1Y)
					{
						return IntersectionKind.CROSSING;
					}
				}
				return IntersectionKind.INESSENTIAL;
			case MapRectangle.ORIGIN:
			case MapRectangle.DESTINATION:
			case MapRectangle.BETWEEN:
				return IntersectionKind.TOUCHING;
			}
			return IntersectionKind.INESSENTIAL;
		}

		/// <summary>
		/// Even-odd hit test. Polygon vertices are read as pairs from offset + 8 and converted to
		/// screen ints by dividing by scale and adding the mouse deltas. Any touched edge returns
		/// BOUNDARY at once, and vertexCount = 0 returns OUTSIDE.
		/// </summary>
		internal override HitResult BuildTileInfo(double pointX, double pointY, int offset, int vertexCount, int[] data, SettingsForMaps settings)
		{
			double scale = StepY / (settings.MeinZoom * Math.PI);
			bool flag = false;
			int current = 0;
			int next = 1;
			while (current < vertexCount)
			{
				// Wraps next to 0 on the last vertex so that the closing edge back to the first
				// vertex is also tested.
				next %= vertexCount;
				int startX = (int)((double)data[offset + 8 + current * 2] / scale) + settings.DeltaMouseX;
				int startY = (int)((double)data[offset + 9 + current * 2] / scale) + settings.DeltaMouseY;
				int endX = (int)((double)data[offset + 8 + next * 2] / scale) + settings.DeltaMouseX;
				int endY = (int)((double)data[offset + 9 + next * 2] / scale) + settings.DeltaMouseY;
				switch (CreatePointPair(startX, startY, endX, endY, pointX, pointY))
				{
				case IntersectionKind.TOUCHING:
					return HitResult.BOUNDARY;
				case IntersectionKind.CROSSING:
					// Each crossing flips the parity; an odd number of crossings means the point
					// is inside.
					flag = (!flag);
					break;
				}
				current++;
				next++;
			}

			if (flag)
			{
				return HitResult.INSIDE;
			}
			return HitResult.OUTSIDE;
		}

		/// <summary>
		/// val1 is divided by DrawFlags and StepX and then offset by WestBound; val2 is converted
		/// back to degrees of latitude according to DefaultProjection.
		/// </summary>
		internal override void NormalizeLatLng(ref double val1, ref double val2)
		{
			val1 = val1 / DrawFlags;
			val1 = val1 / StepX;
			val1 = val1 + WestBound;
			val2 = val2 / DrawFlags;
			switch (DefaultProjection)
			{
			case VectorMapProjection.Equirectangular:
				val2 = NorthBound - val2;
				break;
			case VectorMapProjection.Maercator:
				val2 = val2 / ViewScale;
				val2 = ViewNorth - val2;
				// atan(sinh(y)) is the inverse of the Mercator ordinate used in
				// ConvertToProjection.
				val2 = Math.Atan(Math.Sinh(val2));
				val2 = val2 * RadToDeg;
				break;
			case VectorMapProjection.Sinusoidal:
				{
					val2 = val2 / ViewScale;
					val2 = ViewEast - val2;
					// Conformal latitude 2 * atan(e^psi) - pi/2 is recovered first, then the sine
					// series with coefficients from PaletteInfoArray converts it to latitude.
					double conformal = 2.0 * Math.Atan(Math.Exp(val2)) - 1.5707963267948966;
					val2 = conformal + PaletteInfoArray.OffsetY * Math.Sin(2.0 * conformal) + PaletteInfoArray.MinLatitude * Math.Sin(4.0 * conformal) + PaletteInfoArray.MaxLatitude * Math.Sin(6.0 * conformal) + PaletteInfoArray.MinLongitude * Math.Sin(8.0 * conformal);
					val2 = val2 * RadToDeg;
					break;
				}
			}
		}

		/// <summary>
		/// Returns the squared distance from point 3 to segment 1–2. Example: (0,0)–(4,0) with
		/// point (1,3) passes both end checks, and the cross product 12 gives 144 / 16 = 9.
		/// </summary>
		internal override double ComputeDistance(double RuleDot1X, double RuleDot1Y, double RuleDot2X, double RuleDot2Y, double Point3X, double Point3Y)
		{
			double pointDx = Point3X - RuleDot2X;
			double pointDy = Point3Y - RuleDot2Y;
			double distance = pointDx * pointDx + pointDy * pointDy;
			// Squared lengths are rounded to 8 decimals, so tiny values count as zero in the tests
			// below.
			distance = Math.Round(distance, 8);
			double segmentDx = RuleDot1X - RuleDot2X;
			double segmentDy = RuleDot1Y - RuleDot2Y;
			double segmentLength = segmentDx * segmentDx + segmentDy * segmentDy;
			segmentLength = Math.Round(segmentLength, 8);
			// If point 3 sits on point 2, or the segment has zero length, the distance to point 2
			// is the answer.
			if (distance != 0.0 && segmentLength != 0.0)
			{
				double dot = segmentDx * pointDx + pointDy * segmentDy;
				if (dot < 0.0)
				{
					return distance;
				}
			}
			else
			{
				return distance;
			}
			pointDx = Point3X - RuleDot1X;
			pointDy = Point3Y - RuleDot1Y;
			distance = pointDx * pointDx + pointDy * pointDy;
			distance = Math.Round(distance, 8);
			if (distance == 0.0)
			{
				return distance;
			}
			segmentDx = RuleDot2X - RuleDot1X;
			segmentDy = RuleDot2Y - RuleDot1Y;
			double dot2 = segmentDx * pointDx + pointDy * segmentDy;
			if (dot2 < 0.0)
			{
				return distance;
			}
			// Cross product of (P2 - P1) and (P3 - P1) written out; squaring it and dividing by
			// the squared length gives the squared perpendicular distance.
			distance = Point3Y * segmentDx - Point3X * segmentDy - RuleDot1Y * RuleDot2X + RuleDot1X * RuleDot2Y;
			distance = distance * distance / segmentLength;
			return distance;
		}

		/// <summary>
		/// Same result as the six-argument overload. RuleOutAfter is set when the nearest point is
		/// beyond point 2 and RuleOutBefore when it is before point 1; both stay false otherwise.
		/// </summary>
		internal override double ComputeDistance(double RuleDot1X, double RuleDot1Y, double RuleDot2X, double RuleDot2Y, double Point3X, double Point3Y, out bool RuleOutBefore, out bool RuleOutAfter)
		{
			RuleOutBefore = (RuleOutAfter = false);
			double segmentDx;
			double segmentDy;
			double pointDx = Point3X - RuleDot2X;
			double pointDy = Point3Y - RuleDot2Y;
			double distance = pointDx * pointDx + pointDy * pointDy;
			distance = Math.Round(distance, 8);
			segmentDx = RuleDot1X - RuleDot2X;
			segmentDy = RuleDot1Y - RuleDot2Y;
			double segmentLength = segmentDx * segmentDx + segmentDy * segmentDy;
			segmentLength = Math.Round(segmentLength, 8);
			if (distance != 0.0 && segmentLength != 0.0)
			{
				double dot = segmentDx * pointDx + pointDy * segmentDy;
				if (dot < 0.0)
				{
					RuleOutAfter = true;
					return distance;
				}
			}
			else
			{
				return distance;
			}
			pointDx = Point3X - RuleDot1X;
			pointDy = Point3Y - RuleDot1Y;
			distance = pointDx * pointDx + pointDy * pointDy;
			distance = Math.Round(distance, 8);
			if (distance == 0.0)
			{
				return distance;
			}
			segmentDx = RuleDot2X - RuleDot1X;
			segmentDy = RuleDot2Y - RuleDot1Y;
			double dot2 = segmentDx * pointDx + pointDy * segmentDy;
			if (dot2 < 0.0)
			{
				RuleOutBefore = true;
				return distance;
			}
			distance = Point3Y * segmentDx - Point3X * segmentDy - RuleDot1Y * RuleDot2X + RuleDot1X * RuleDot2Y;
			distance = distance * distance / segmentLength;
			return distance;
		}
	}
}
