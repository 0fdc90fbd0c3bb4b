/*
 * Snaps each point of a track onto the nearest suitable polyline segment stored for the chosen
 * level of detail, and adds two string helpers. For each in-bounds point, both matching methods
 * build a box of about deviation around it, scan the packed int records in SecondIndexes, and keep
 * every segment that may touch the box as a candidate. They then take the closest candidate and
 * either snap to one of its end points or drop a perpendicular onto it. Both methods overwrite
 * Track in place. State is kept across points only through the previous point's entry and the last
 * matched position. TryResolvePath relies on TryParseRecord to test for a substring at a moving
 * position.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using App.Loader;

namespace Maler
{
    public partial class HandleMap : HandleMapAbstract
    {
        /// <summary>
        /// Returns true if at least one point was matched, and rewrites matched points of Track in
        /// place. Points outside the map bounds, or with no candidate segment, keep their original
        /// values. After choosing the nearest segment, it may snap to a shared end point, but only
        /// when the previous point matched a different record.
        /// </summary>
        public override bool MapMatchingAlgorithm(global::Maler.PointDouble[] Track, double deviation, global::Maler.SettingsForMaps CurrentConfigurationMap)
        {
            // Set once any point is matched, and never reset.
            bool found = false;
            int previousOutcode = 0;
            int trackLength = Track.Length;
            double lon, lat;
            // The last matched position, reused for repeated points. It stays at -360 until the
            // first match, and the perpendicular step keeps it unchanged when that step is
            // skipped.
            double matchedLon = -360;
            double matchedLat = -360;
            int offset, pointCount, pointIndex;
            double bestDistance;
            long minX, maxX, minY, maxY;
            // Holds the last unprojected input point. The start value 360 lies outside valid
            // coordinates, so the first point never counts as a repeat.
            double lastLon = 360, lastLat = 360;
            int lineMaxX, lineMaxY, lineMinX, lineMinY;
            double previousX = 0;
            double currentX;
            double previousY = 0;
            double currentY;
            int levelOfDetail = CurrentConfigurationMap.levelOfDetail;
            // The number of ints of packed record data for this level; the record scan stops once
            // offset reaches it.
            int dataLength = LayerOffsets[levelOfDetail];
            int polylineIndex;
            int[] data = SecondIndexes[levelOfDetail];
            PaletteInfo palette;
            PolylineEntry polyline;
            // Indexed in step with the records: polylineIndex advances by one per record, so entry
            // k describes the k-th record in data.
            PolylineEntry[] polylines = SecondaryLists[levelOfDetail];
            // One entry per track point. Each keeps the candidate segments found for that point
            // and the index of the closest one, which the next point reads back.
            HandleEntry[] entries = new HandleEntry[trackLength];
            for (int n = 0; n < trackLength; n++)
            {
                entries[n] = new HandleEntry();
            }
            CrossingCandidate candidate, previousBest;
            double distance;
            bool crossing;
            double endX1 = 0, endY1 = 0, endX2 = 0, endY2 = 0;
            // Points are handled strictly in order, because the repeat check and the junction
            // check both read the entry of point i - 1.
            for (int i = 0; i < trackLength; i++)
            {
                lon = Track[i].Longitude;
                lat = Track[i].Latitude;
                crossing = false;
                // The bounds test is strict, so a point exactly on an edge is also skipped and
                // left unchanged.
                if (!(EastBound > lon && lon > WestBound && lat > SouthBound && lat < NorthBound))
                    continue;
                // lastLon/lastLat hold the unprojected values of the previous examined point, so
                // equality here means the raw input repeated. The previous match is reused only if
                // that point recorded a best index above -1.
                if (lon == lastLon && lat == lastLat && entries[i - 1].BestIndex > -1)
                {
                    /* Same position as the previous point: reuse its match */
                    Track[i].Longitude = matchedLon;
                    Track[i].Latitude = matchedLat;
                    continue;
                }
                // Recorded before the search, so a point that then fails to match still becomes
                // the reference for the next repeat test.
                lastLon = Track[i].Longitude;
                lastLat = Track[i].Latitude;
                double westLon, eastLon, southLat, northLat;
                /* Maximize the bounding box */
                ComputeDestination(lat, lon, deviation, 0d, out northLat, out bestDistance);
                ComputeDestination(lat, lon, deviation, Math.PI / 2, out bestDistance, out eastLon);
                ComputeDestination(lat, lon, deviation, Math.PI, out southLat, out bestDistance);
                ComputeDestination(lat, lon, deviation, Math.PI * 1.5, out bestDistance, out westLon);
                // The box corners and the point itself are converted into the same projected space
                // as the record coordinates. From here on, lon and lat are projected values.
                ConvertToProjection(ref westLon, ref southLat, 0, 0d, WestBound, NorthBound, VectorMapProjection.LatLonProjection);
                ConvertToProjection(ref eastLon, ref northLat, 0, 0d, WestBound, NorthBound, VectorMapProjection.LatLonProjection);
                ConvertToProjection(ref lon, ref lat, 0, 0d, WestBound, NorthBound, VectorMapProjection.LatLonProjection);
                // The south latitude becomes maxY and the north latitude minY, so projected Y
                // grows toward the south. Truncating to long makes the box edges whole units.
                minX = (long)westLon;
                maxY = (long)southLat;
                maxX = (long)eastLon;
                minY = (long)northLat;
                bestDistance = double.MaxValue;
                offset = 0;
                polylineIndex = 0;
                // Every record at this level is walked for every unrepeated point, so the cost
                // grows with track length times record count.
                while (offset < dataLength)
                {
                    polyline = polylines[polylineIndex];
                    palette = PaletteInfoArray.PolylinePalItems[polyline.PaletteIndex];
                    // Record layout as read here: the point count at offset + 1, the record's box
                    // at offsets 4 to 7, and coordinate pairs from offset + 8.
                    pointCount = data[offset + 1];
                    // Records whose palette entry is not flagged UsedForMatching are skipped, but
                    // their length is still needed to find the next record.
                    if (palette.UsedForMatching)
                    {
                        lineMinX = data[offset + 4];
                        lineMinY = data[offset + 5];
                        lineMaxX = data[offset + 6];
                        lineMaxY = data[offset + 7];
                        // Cheap rejection: the record's points are read only if its box overlaps
                        // the point's box on both axes.
                        if (minX <= lineMaxX && lineMinX <= maxX && minY <= lineMaxY && lineMinY <= maxY)
                        {
                            for (pointIndex = 0; pointIndex < pointCount; pointIndex++)
                            {
                                // Point k of the record sits at offset + 8 + 2k (X) and offset + 9
                                // + 2k (Y); for example, k = 3 reads offsets 14 and 15.
                                currentX = data[offset + 8 + pointIndex * 2];
                                currentY = data[offset + 9 + pointIndex * 2];
                                if (pointIndex > 0)
                                {
                                    // Outcode bits: 1 is left of minX, 4 is at or right of maxX, 2
                                    // is above minY, 8 is at or below maxY; 0 means inside. With
                                    // box X 10..20, x = 25 sets bit 4.
                                    int outcode = 0;
                                    if (currentX < minX)
                                        outcode |= 1;
                                    else if (currentX >= maxX)
                                        outcode |= 4;
                                    if (currentY < minY)
                                        outcode |= 2;
                                    else if (currentY >= maxY)
                                        outcode |= 8;
                                    /* skip segments whose ends both lie beyond the same side of the bbox */
                                    if ((previousOutcode & outcode) == 0 && CalculateTileIndexExtended(minX, minY, maxX, maxY, previousX, previousY, currentX, currentY) == 0)
                                    {
                                        // A segment is kept only when its two outcodes share no
                                        // bit and CalculateTileIndexExtended returns 0. The
                                        // candidate list is created on first use, so it is
                                        // non-null whenever BestIndex is set.
                                        if (entries[i].Candidates == null)
                                            entries[i].Candidates = new List<CrossingCandidate>();
                                        candidate = new CrossingCandidate();
                                        candidate.StartX = previousX;
                                        candidate.EndX = currentX;
                                        candidate.StartY = previousY;
                                        candidate.EndY = currentY;
                                        candidate.DataOffset = offset;
                                        candidate.FirstPolyline = polylineIndex;
                                        candidate.LastPolyline = polylineIndex;
                                        entries[i].Candidates.Add(candidate);
                                        bool nearStart, nearEnd;
                                        // nearStart and nearEnd from ComputeDistance decide
                                        // whether the point snaps to an end point. Only a strictly
                                        // smaller distance replaces the best, so on a tie the
                                        // earlier segment is kept.
                                        distance = ComputeDistance(previousX, previousY, currentX, currentY, lon, lat, out nearStart, out nearEnd);
                                        if (distance < bestDistance)
                                        {
                                            // Every candidate is stored, including ones farther
                                            // than the best, because the junction check below
                                            // counts them all.
                                            entries[i].BestIndex = entries[i].Candidates.Count - 1;
                                            bestDistance = distance;
                                            // endX1/endY1 always hold the end point to snap to, or
                                            // the first end for the perpendicular. With nearEnd,
                                            // the pair order is swapped so the current point comes
                                            // first.
                                            if (nearStart)
                                            {
                                                crossing = true;
                                                endX1 = previousX;
                                                endY1 = previousY;
                                                endX2 = currentX;
                                                endY2 = currentY;
                                            }
                                            else if (nearEnd)
                                            {
                                                crossing = true;
                                                endX1 = currentX;
                                                endY1 = currentY;
                                                endX2 = previousX;
                                                endY2 = previousY;
                                            }
                                            else
                                            {
                                                crossing = false;
                                                endX1 = previousX;
                                                endY1 = previousY;
                                                endX2 = currentX;
                                                endY2 = currentY;
                                            }
                                        }
                                    }
                                    // The outcode carries over as the start of the next segment,
                                    // so each point is classified only once.
                                    previousOutcode = outcode;
                                }
                                else
                                {
                                    // The first point of a record starts a new chain, so its
                                    // outcode is computed without forming a segment with the
                                    // previous record's last point.
                                    previousOutcode = 0;
                                    if (currentX < minX)
                                        previousOutcode |= 1;
                                    else if (currentX >= maxX)
                                        previousOutcode |= 4;
                                    if (currentY < minY)
                                        previousOutcode |= 2;
                                    else if (currentY >= maxY)
                                        previousOutcode |= 8;
                                }
                                // Updated for every point, including the first, so the next
                                // iteration's segment starts here.
                                previousX = currentX;
                                previousY = currentY;
                            }
                        }
                    }
                    /* Next line */
                    offset += pointCount * 3 + 8;
                    // Advances by pointCount * 3 + 8 ints; for example, a record of 4 points moves
                    // offset forward by 20.
                    polylineIndex++;
                }
                // An unmatched point leaves Track[i] unchanged and found untouched.
                if (entries[i].BestIndex <= -1) /* no match for this point */
                    continue;
                // The junction check runs only when there are at least three candidates and the
                // previous point matched, since its best candidate is read next.
                if (i > 0 && entries[i].Candidates.Count > 2 && entries[i - 1].BestIndex > -1)
                {
                    int bestIndex = entries[i].BestIndex;
                    candidate = entries[i].Candidates[bestIndex];
                    previousBest = entries[i - 1].Candidates[entries[i - 1].BestIndex];
                    // Only a move to a different record than the previous point's best triggers
                    // the junction logic; staying on the same record keeps the plain result.
                    if (candidate.DataOffset != previousBest.DataOffset)
                    {
                        int startMatches = 0; /* count p1 same val */
                        int endMatches = 0; /* count p2 same val */
                        double startX = candidate.StartX;
                        double startY = candidate.StartY;
                        double endX = candidate.EndX;
                        double endY = candidate.EndY;
                        /* Count the number of similar points in either point p1 or p2 */
                        for (int j = 0; j < entries[i].Candidates.Count; j++)
                        {
                            // The best segment itself is excluded, so the counts are the other
                            // candidates that touch each of its ends.
                            if (j == bestIndex)
                                continue;
                            candidate = entries[i].Candidates[j];
                            // A candidate that touches the start is never also counted for the
                            // end, because of the else. A count above 1 means at least two other
                            // segments meet there.
                            if (startX == candidate.StartX && startY == candidate.StartY || startX == candidate.EndX && startY == candidate.EndY)
                                ++startMatches;
                            else if (endX == candidate.StartX && endY == candidate.StartY || endX == candidate.EndX && endY == candidate.EndY)
                                ++endMatches;
                        }
                        // An end point is used only if it also lies within the point's box (edges
                        // included). When both ends qualify, the nearer one by squared projected
                        // distance is chosen.
                        if (startMatches > 1 &&
                            endMatches > 1 &&
                            minX <= startX && startX <= maxX &&
                            minY <= startY && startY <= maxY &&
                            minX <= endX && endX <= maxX &&
                            minY <= endY && endY <= maxY)
                        {
                            /* Both ends are junctions, keeping the closest */
                            crossing = true;
                            // Squared distances are enough for comparing, so no square root is
                            // taken; on a tie, d1 <= d2 picks the start.
                            double d1 = (lon - startX) * (lon - startX) + (lat - startY) * (lat - startY);
                            double d2 = (lon - endX) * (lon - endX) + (lat - endY) * (lat - endY);
                            if (d1 <= d2)
                            {
                                endX1 = startX;
                                endY1 = startY;
                                endX2 = endX;
                                endY2 = endY;
                            }
                            else
                            {
                                endX1 = endX;
                                endY1 = endY;
                                endX2 = startX;
                                endY2 = startY;
                            }
                        }
                        else if (startMatches > 1 &&
                            minX <= startX && startX <= maxX &&
                            minY <= startY && startY <= maxY)
                        {
                            // Only the start is a junction inside the box, so the point snaps to
                            // it.
                            crossing = true;
                            endX1 = startX;
                            endY1 = startY;
                            endX2 = endX;
                            endY2 = endY;
                        }
                        else if (endMatches > 1 &&
                            minX <= endX && endX <= maxX &&
                            minY <= endY && endY <= maxY)
                        {
                            // Only the end is a junction inside the box; the pair is stored
                            // reversed so endX1/endY1 is the snap target.
                            crossing = true;
                            endX1 = endX;
                            endY1 = endY;
                            endX2 = startX;
                            endY2 = startY;
                        }
                    }
                }
                // In the snap case, the chosen end point is normalized and written as both the new
                // track point and the remembered match.
                if (crossing)
                {
                    NormalizeLatLng(ref endX1, ref endY1);
                    Track[i].Longitude = matchedLon = endX1;
                    Track[i].Latitude = matchedLat = endY1;
                }
                else
                {
                    // The segment's line is dy·x + dx·y + c = 0, where c = y1·x2 − x1·y2. If c is
                    // 0, no new projection is made and the previous matchedLon/matchedLat are
                    // written.
                    double c = endY1 * endX2 - endX1 * endY2;
                    if (c != 0)
                    {
                        double dx = endX1 - endX2;
                        double dy = endY2 - endY1;
                        double d = dx * lon - dy * lat;
                        double dy2 = dy * dy;
                        double dx2 = dx * dx;
                        // Foot of the perpendicular from (lon, lat). For the segment (0,2)–(4,2)
                        // and point (1,5): c = 8, dx = −4, dy = 0, d = −4, so matchedLon = 16/16 =
                        // 1 and matchedLat = 32/16 = 2, giving (1,2).
                        matchedLon = (dx * d - dy * c) /
                                     (dy2 + dx2);
                        matchedLat = (0 - c * dx - dy * d) /
                                     (dy2 + dx2);
                        NormalizeLatLng(ref matchedLon, ref matchedLat);
                    }
                    // Written even when c was 0, in which case Track[i] takes the earlier match or
                    // the start value −360.
                    Track[i].Longitude = matchedLon;
                    Track[i].Latitude = matchedLat;
                }
                // Marks that at least one point was rewritten.
                found = true;
            }
            return found;
        }
        /// <summary>
        /// Same scan and projection as MapMatchingAlgorithm. The difference is that the junction
        /// snap is tried whenever the point has at least three candidates and the previous point
        /// matched, even when both best segments come from the same record.
        /// </summary>
        public override bool MapMatchingAlgorithmNoFilterCrossing(global::Maler.PointDouble[] Track, double deviation, global::Maler.SettingsForMaps CurrentConfigurationMap)
        {
            bool found = false;
            int previousOutcode = 0;
            int trackLength = Track.Length;
            double lon, lat;
            double matchedLon = -360;
            double matchedLat = -360;
            int offset, pointCount, pointIndex;
            double bestDistance;
            long minX, maxX, minY, maxY;
            double lastLon = 360, lastLat = 360;
            int lineMaxX, lineMaxY, lineMinX, lineMinY;
            double previousX = 0;
            double currentX;
            double previousY = 0;
            double currentY;
            int levelOfDetail = CurrentConfigurationMap.levelOfDetail;
            int dataLength = LayerOffsets[levelOfDetail];
            int polylineIndex;
            int[] data = SecondIndexes[levelOfDetail];
            PaletteInfo palette;
            PolylineEntry polyline;
            PolylineEntry[] polylines = SecondaryLists[levelOfDetail];
            HandleEntry[] entries = new HandleEntry[trackLength];
            for (int n = 0; n < trackLength; n++)
            {
                entries[n] = new HandleEntry();
            }
            // No previous best candidate is needed here, because record identity is not compared.
            CrossingCandidate candidate;
            double distance;
            bool crossing;
            double endX1 = 0, endY1 = 0, endX2 = 0, endY2 = 0;
            for (int i = 0; i < trackLength; i++)
            {
                lon = Track[i].Longitude;
                lat = Track[i].Latitude;
                crossing = false;
                // Out-of-bounds points are skipped and left unchanged, as in the filtered version.
                if (!(EastBound > lon && lon > WestBound && lat > SouthBound && lat < NorthBound))
                    continue;
                // The repeat check uses the raw input values and the previous point's BestIndex.
                if (lon == lastLon && lat == lastLat && entries[i - 1].BestIndex > -1)
                {
                    /* Same position as the previous point: reuse its match */
                    Track[i].Longitude = matchedLon;
                    Track[i].Latitude = matchedLat;
                    continue;
                }
                lastLon = Track[i].Longitude;
                lastLat = Track[i].Latitude;
                double westLon, eastLon, southLat, northLat;
                /* Maximize the bounding box */
                ComputeDestination(lat, lon, deviation, 0d, out northLat, out bestDistance);
                ComputeDestination(lat, lon, deviation, Math.PI / 2, out bestDistance, out eastLon);
                ComputeDestination(lat, lon, deviation, Math.PI, out southLat, out bestDistance);
                ComputeDestination(lat, lon, deviation, Math.PI * 1.5, out bestDistance, out westLon);
                ConvertToProjection(ref westLon, ref southLat, 0, 0d, WestBound, NorthBound, VectorMapProjection.LatLonProjection);
                ConvertToProjection(ref eastLon, ref northLat, 0, 0d, WestBound, NorthBound, VectorMapProjection.LatLonProjection);
                ConvertToProjection(ref lon, ref lat, 0, 0d, WestBound, NorthBound, VectorMapProjection.LatLonProjection);
                minX = (long)westLon;
                maxY = (long)southLat;
                maxX = (long)eastLon;
                minY = (long)northLat;
                bestDistance = double.MaxValue;
                offset = 0;
                polylineIndex = 0;
                // Walks every packed record of the level. Each step advances offset by pointCount
                // * 3 + 8, and polylineIndex keeps the palette lookup aligned.
                while (offset < dataLength)
                {
                    polyline = polylines[polylineIndex];
                    palette = PaletteInfoArray.PolylinePalItems[polyline.PaletteIndex];
                    pointCount = data[offset + 1];
                    if (palette.UsedForMatching)
                    {
                        lineMinX = data[offset + 4];
                        lineMinY = data[offset + 5];
                        lineMaxX = data[offset + 6];
                        lineMaxY = data[offset + 7];
                        if (minX <= lineMaxX && lineMinX <= maxX && minY <= lineMaxY && lineMinY <= maxY)
                        {
                            for (pointIndex = 0; pointIndex < pointCount; pointIndex++)
                            {
                                currentX = data[offset + 8 + pointIndex * 2];
                                currentY = data[offset + 9 + pointIndex * 2];
                                if (pointIndex > 0)
                                {
                                    int outcode = 0;
                                    if (currentX < minX)
                                        outcode |= 1;
                                    else if (currentX >= maxX)
                                        outcode |= 4;
                                    if (currentY < minY)
                                        outcode |= 2;
                                    else if (currentY >= maxY)
                                        outcode |= 8;
                                    /* skip segments whose ends both lie beyond the same side of the bbox */
                                    if ((previousOutcode & outcode) == 0 && CalculateTileIndexExtended(minX, minY, maxX, maxY, previousX, previousY, currentX, currentY) == 0)
                                    {
                                        // Candidate list built lazily; every surviving segment is
                                        // stored so the junction counts below can use it.
                                        if (entries[i].Candidates == null)
                                            entries[i].Candidates = new List<CrossingCandidate>();
                                        candidate = new CrossingCandidate();
                                        candidate.StartX = previousX;
                                        candidate.EndX = currentX;
                                        candidate.StartY = previousY;
                                        candidate.EndY = currentY;
                                        candidate.DataOffset = offset;
                                        candidate.FirstPolyline = polylineIndex;
                                        candidate.LastPolyline = polylineIndex;
                                        entries[i].Candidates.Add(candidate);
                                        bool nearStart, nearEnd;
                                        distance = ComputeDistance(previousX, previousY, currentX, currentY, lon, lat, out nearStart, out nearEnd);
                                        if (distance < bestDistance)
                                        {
                                            entries[i].BestIndex = entries[i].Candidates.Count - 1;
                                            bestDistance = distance;
                                            if (nearStart)
                                            {
                                                crossing = true;
                                                endX1 = previousX;
                                                endY1 = previousY;
                                                endX2 = currentX;
                                                endY2 = currentY;
                                            }
                                            else if (nearEnd)
                                            {
                                                crossing = true;
                                                endX1 = currentX;
                                                endY1 = currentY;
                                                endX2 = previousX;
                                                endY2 = previousY;
                                            }
                                            else
                                            {
                                                crossing = false;
                                                endX1 = previousX;
                                                endY1 = previousY;
                                                endX2 = currentX;
                                                endY2 = currentY;
                                            }
                                        }
                                    }
                                    // Becomes the start outcode for the next segment of the same
                                    // record.
                                    previousOutcode = outcode;
                                }
                                else
                                {
                                    previousOutcode = 0;
                                    if (currentX < minX)
                                        previousOutcode |= 1;
                                    else if (currentX >= maxX)
                                        previousOutcode |= 4;
                                    if (currentY < minY)
                                        previousOutcode |= 2;
                                    else if (currentY >= maxY)
                                        previousOutcode |= 8;
                                }
                                previousX = currentX;
                                previousY = currentY;
                            }
                        }
                    }
                    /* Next line */
                    offset += pointCount * 3 + 8;
                    polylineIndex++;
                }
                if (entries[i].BestIndex <= -1) /* no match for this point */
                    continue;
                // Unlike the filtered method, there is no DataOffset test here. A point running
                // along one record can still be snapped to a junction end of its best segment.
                if (i > 0 && entries[i].Candidates.Count > 2 && entries[i - 1].BestIndex > -1)
                {
                    int bestIndex = entries[i].BestIndex;
                    candidate = entries[i].Candidates[bestIndex];
                    int startMatches = 0; /* count p1 same val */
                    int endMatches = 0; /* count p2 same val */
                    double startX = candidate.StartX;
                    double startY = candidate.StartY;
                    double endX = candidate.EndX;
                    double endY = candidate.EndY;
                    /* Count the number of similar points in either point p1 or p2 */
                    for (int j = 0; j < entries[i].Candidates.Count; j++)
                    {
                        if (j == bestIndex)
                            continue;
                        candidate = entries[i].Candidates[j];
                        if (startX == candidate.StartX && startY == candidate.StartY || startX == candidate.EndX && startY == candidate.EndY)
                            ++startMatches;
                        else if (endX == candidate.StartX && endY == candidate.StartY || endX == candidate.EndX && endY == candidate.EndY)
                            ++endMatches;
                    }
                    // Both ends must have more than one other touching candidate and lie inside
                    // the box (edges included). Then the nearer end wins by squared distance.
                    if (startMatches > 1 &&
                        endMatches > 1 &&
                        minX <= startX && startX <= maxX &&
                        minY <= startY && startY <= maxY &&
                        minX <= endX && endX <= maxX &&
                        minY <= endY && endY <= maxY)
                    {
                        /* Both ends are junctions, keeping the closest */
                        crossing = true;
                        double d1 = (lon - startX) * (lon - startX) + (lat - startY) * (lat - startY);
                        double d2 = (lon - endX) * (lon - endX) + (lat - endY) * (lat - endY);
                        if (d1 <= d2)
                        {
                            endX1 = startX;
                            endY1 = startY;
                            endX2 = endX;
                            endY2 = endY;
                        }
                        else
                        {
                            endX1 = endX;
                            endY1 = endY;
                            endX2 = startX;
                            endY2 = startY;
                        }
                    }
                    else if (startMatches > 1 &&
                        minX <= startX && startX <= maxX &&
                        minY <= startY && startY <= maxY)
                    {
                        crossing = true;
                        endX1 = startX;
                        endY1 = startY;
                        endX2 = endX;
                        endY2 = endY;
                    }
                    else if (endMatches > 1 &&
                        minX <= endX && endX <= maxX &&
                        minY <= endY && endY <= maxY)
                    {
                        crossing = true;
                        endX1 = endX;
                        endY1 = endY;
                        endX2 = startX;
                        endY2 = startY;
                    }
                }
                if (crossing)
                {
                    NormalizeLatLng(ref endX1, ref endY1);
                    Track[i].Longitude = matchedLon = endX1;
                    Track[i].Latitude = matchedLat = endY1;
                }
                else
                {
                    // Perpendicular projection as in MapMatchingAlgorithm. It is skipped when c is
                    // 0, and then the earlier match is reused.
                    double c = endY1 * endX2 - endX1 * endY2;
                    if (c != 0)
                    {
                        double dx = endX1 - endX2;
                        double dy = endY2 - endY1;
                        double d = dx * lon - dy * lat;
                        double dy2 = dy * dy;
                        double dx2 = dx * dx;
                        matchedLon = (dx * d - dy * c) /
                                     (dy2 + dx2);
                        matchedLat = (0 - c * dx - dy * d) /
                                     (dy2 + dx2);
                        NormalizeLatLng(ref matchedLon, ref matchedLat);
                    }
                    Track[i].Longitude = matchedLon;
                    Track[i].Latitude = matchedLat;
                }
                // Set for every point that reached a best candidate, whether snapped or projected.
                found = true;
            }
            return found;
        }

        /// <summary>
        /// Searches s1 for s2 from each start position. After the first place where s2 matches, it
        /// copies the following characters into r until the separator matches, then returns true.
        /// If s2 matches but no separator follows, it returns false, but r keeps the copied tail.
        /// If s1 is empty, it returns false with r empty.
        /// </summary>
        internal override bool TryResolvePath(string s1, string s2, out string r)
        {
            /* s1 contains s2? */
            int length;

            /* get s1's length */
            length = s1.Length;
            // The separator text comes from StringTable entry 17228 and is matched with
            // TryParseRecord like s2.
            string separator = StringTable.Get(17228);

            /* initialize r to empty string */
            r = "";

            if (length <= 0)
                return false;

            /* loop through every possible starting point in s1 */
            int position = 0;
            while (position < length)
            {
                // On success, position has moved past s2, so copying starts right after it. If s2
                // is empty, this succeeds at position 0.
                if (TryParseRecord(s1, s2, ref position, length))
                {
                    /* copy everything up to the separator into r */
                    while (position < length)
                    {
                        // The separator is tested before each character is copied, so r excludes
                        // the separator. For example, if s2 ends at index 3 and the separator
                        // starts at index 6, r gets s1[3..5].
                        if (TryParseRecord(s1, separator, ref position, length))
                            return true;
                        // Appends one character by padding r to one more than its length with
                        // s1[position].
                        r = r.PadRight(r.Length + 1, s1[position]);
                        position++;
                    }
                }
                // Reached after a failed match, or after copying ran to the end of s1; in the
                // second case this ends the outer loop.
                position++;
            }
            /* exhausted all possibilities, give up */
            return false;
        }

        /// <summary>
        /// Tests whether s2 occurs in s1 at position, checking no further than length. On a match,
        /// it moves position past s2 and returns true; on a mismatch, position is left as it was.
        /// </summary>
        internal override bool TryParseRecord(string s1, string s2, ref int position, int length)
        {
            /* s1 starts with s2 ? */

            for (int index = 0; ; index++)
            {
                /* if we've run off the end of s2 without
                   hitting a mismatch, then we've got a match! */
                if (index == s2.Length)
                {
                    // index equals s2.Length here, so position moves to the first character after
                    // the match; an empty s2 leaves it unchanged.
                    position = position + index;
                    return true;
                }

                /* if we've run off the end of s1 without
                   having lined up all the characters of s2,
                   then we don't have a match */
                if (position + index >= length)
                    break;

                /* if there's a mismatch between corresponding
                   character positions, then we don't have a match */
                if (s1[position + index] != s2[index])
                    break;
            }

            // Reached on a mismatch or when s1 ends before all of s2 is compared.
            return false;
        }
    }
}
