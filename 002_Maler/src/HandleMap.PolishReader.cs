/*
 * Parses a line-oriented text map from a stream decoded with code page 1251, filling this
 * HandleMap's header values, name and offset tables, flag triples and per-level index and text
 * arrays. ReadHeaderStream scans lines for section start markers. The header, info, street and
 * object sections are each parsed once by an inner loop that runs to its end marker, while the
 * flag section and the polygon, polyline and point sections may repeat. Each shape reader collects
 * a type, label index, name, extra text and per-level entries, then hands them to
 * StoreSectionEntries, which calls LoadMapData once for each level an entry covers, sharing one
 * entries list, one GeoBounds and nine per-level lists. When the stream ends, the accumulated
 * bounds set the center, StepX and the DrawFlags scale, and the per-level lists are copied into
 * arrays, with null for empty levels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Globalization;
using App.Loader;

namespace Maler
{
    public partial class HandleMap : HandleMapAbstract
    {
        /// <summary>
        /// Reads the stream to its end, closes the reader and returns true on every path that
        /// reaches the end. A stream that matches no marker still resets the counters, leaves
        /// DefaultZoomIndex at -1 and sets every per-level array to null.
        /// </summary>
        internal override bool ReadHeaderStream(Stream stream)
        {
            StreamReader reader = new StreamReader(stream, Encoding.GetEncoding(1251));
            List<MapEntry> entries = new List<MapEntry>();
            List<MapLabel> labels = new List<MapLabel>();
            GeoBounds bounds = new GeoBounds();
            bool headerPending = true;
            bool objectSectionPending = true;
            bool streetSectionPending = true;
            bool infoSectionPending = true;
            // The section loops only increment these counters, so they must start at zero for each
            // read.
            this.StreetCount = (this.NodeCount = (this.EdgeCount = 0));
            this.DefaultZoomIndex = -1;
            // Each array has ten slots, one per level digit 0-9, which is the only level range the
            // section readers accept.
            List<int>[] lineIndexes = new List<int>[10];
            List<string>[] lineLabels = new List<string>[10];
            List<string>[] lineExtras = new List<string>[10];
            List<int>[] polygonIndexes = new List<int>[10];
            List<string>[] polygonLabels = new List<string>[10];
            List<string>[] polygonExtras = new List<string>[10];
            List<int>[] pointIndexes = new List<int>[10];
            List<string>[] pointLabels = new List<string>[10];
            List<string>[] pointExtras = new List<string>[10];
            for (int i = 0; i < 10; i++)
            {
                // Zeroes all seven per-level counters for level i. Six are overwritten from list
                // counts after parsing, but StoreSectionEntries increments GroupCounts during
                // parsing, so it relies on this reset.
                this.TypeIds[i] = (this.SubtypeIds[i] = (this.LevelIds[i] = (this.LayerCounts[i] = (this.LayerOffsets[i] = (this.LayerSizes[i] = (this.GroupCounts[i] = 0))))));
                polygonIndexes[i] = new List<int>();
                lineIndexes[i] = new List<int>();
                pointIndexes[i] = new List<int>();
                polygonLabels[i] = new List<string>();
                lineLabels[i] = new List<string>();
                pointLabels[i] = new List<string>();
                polygonExtras[i] = new List<string>();
                lineExtras[i] = new List<string>();
                pointExtras[i] = new List<string>();
            }
            string text;
            // The inner section loops read from the same reader, so the lines they consume are
            // never seen by this outer dispatch. The four sections guarded by a pending flag are
            // parsed only once; if a marker repeats, it is not parsed as that section again.
            while ((text = reader.ReadLine()) != null)
            {
                if (headerPending && text.StartsWith(StringTable.gu(17360)))
                {
                    headerPending = false;
                    while ((text = reader.ReadLine()) != null)
                    {
                        if (text.StartsWith(StringTable.gu(17377)))
                        {
                            // The text after the key prefix is kept exactly as written, including
                            // any trailing whitespace.
                            this.MapNameText = text.Remove(0, StringTable.gu(17377).Length);
                            continue;
                        }
                        if (text.StartsWith(StringTable.gu(17388)))
                        {
                            this.MapCopyrightText = text.Remove(0, StringTable.gu(17388).Length);
                            continue;
                        }
                        if (text.StartsWith(StringTable.gu(17409)))
                        {
                            // The character right after the prefix selects the form: 's' marks the
                            // object count, and a digit marks a per-level entry. For a line with
                            // "s=12" after the prefix, removing the prefix length plus 2 leaves
                            // "12", so ObjectCount becomes 12. A failed parse sets it to 0.
                            if (text[StringTable.gu(17409).Length] == 's')
                            {
                                int.TryParse(text.Remove(0, StringTable.gu(17409).Length + 2), out this.ObjectCount);
                                continue;
                            }
                            int num;
                            // Only one digit is read as the level. For "3=5" after the prefix,
                            // SectionOffsets[3] takes PaletteInfoArray.PolygonIndices[5]. A value
                            // that does not parse, or is 27 or more, leaves the slot unchanged.
                            if (int.TryParse(text[StringTable.gu(17409).Length].ToString(), out num) && num < 10)
                            {
                                int num2;
                                if (!int.TryParse(text.Remove(0, StringTable.gu(17409).Length + 2), out num2) || num2 >= 27)
                                {
                                    continue;
                                }
                                this.SectionOffsets[num] = PaletteInfoArray.PolygonIndices[num2];
                            }
                            continue;
                        }
                        // The end marker returns control to the outer scan; without it, the inner
                        // loop would run to the end of the stream.
                        if (text.StartsWith(StringTable.gu(17420)))
                        {
                            break;
                        }
                    }
                    continue;
                }
                if (infoSectionPending && text.StartsWith(StringTable.gu(17445)))
                {
                    infoSectionPending = false;
                    while ((text = reader.ReadLine()) != null)
                    {
                        // EdgeCount rises for every matching line, even one that is then rejected.
                        // An index converts from 1-based to 0-based, but 0 stays 0, so "1=a" and
                        // "0=a" both give 0. The index only filters and does not choose a
                        // position: values are appended in file order. Example: a first line "5=x"
                        // gives EdgeCount 1 and index 4, and since 4 < 1 fails, it is skipped.
                        if (text.StartsWith(StringTable.gu(17468)))
                        {
                            this.EdgeCount++;
                            string[] parts = text.Remove(0, StringTable.gu(17468).Length).Split('=');
                            int index;
                            if (parts.Length != 2 || !int.TryParse(parts[0], out index))
                            {
                                continue;
                            }
                            if (index != 0)
                            {
                                index--;
                            }
                            if (index < this.EdgeCount)
                            {
                                this.ObjectInfos.Add(parts[1]);
                            }
                            continue;
                        }
                        if (text.StartsWith(StringTable.gu(17483)))
                        {
                            break;
                        }
                    }
                    continue;
                }
                if (streetSectionPending && text.StartsWith(StringTable.gu(17514)))
                {
                    streetSectionPending = false;
                    while ((text = reader.ReadLine()) != null)
                    {
                        // Uses the same counting and index rule as the info section. Each accepted
                        // name also appends a -1 placeholder offset, so StreetNames and
                        // StreetOffsets keep equal lengths.
                        if (text.StartsWith(StringTable.gu(17533)))
                        {
                            this.NodeCount++;
                            string[] parts = text.Remove(0, StringTable.gu(17533).Length).Split('=');
                            int index;
                            if (parts.Length != 2 || !int.TryParse(parts[0], out index))
                            {
                                continue;
                            }
                            if (index != 0)
                            {
                                index--;
                            }
                            if (index < this.NodeCount)
                            {
                                this.StreetNames.Add(parts[1]);
                                this.StreetOffsets.Add(-1);
                            }
                            continue;
                        }
                        // An offset line replaces the placeholder at its converted index. It
                        // applies only when that index is below NodeCount and the value parses;
                        // otherwise the -1 stays.
                        if (text.StartsWith(StringTable.gu(17546)))
                        {
                            string[] parts = text.Remove(0, StringTable.gu(17546).Length).Split('=');
                            int index;
                            if (parts.Length != 2 || !int.TryParse(parts[0], out index))
                            {
                                continue;
                            }
                            if (index != 0)
                            {
                                index--;
                            }
                            int offset;
                            if (index < this.NodeCount && int.TryParse(parts[1], out offset))
                            {
                                this.StreetOffsets[index] = offset;
                            }
                            continue;
                        }
                        if (text.StartsWith(StringTable.gu(17567)))
                        {
                            break;
                        }
                    }
                    continue;
                }
                if (objectSectionPending && text.StartsWith(StringTable.gu(17594)))
                {
                    objectSectionPending = false;
                    while ((text = reader.ReadLine()) != null)
                    {
                        // Mirrors the street section but fills ObjectNames and ObjectOffsets, with
                        // StreetCount as the counter that rises per name line.
                        if (text.StartsWith(StringTable.gu(17611)))
                        {
                            this.StreetCount++;
                            string[] parts = text.Remove(0, StringTable.gu(17611).Length).Split('=');
                            int index;
                            if (parts.Length != 2 || !int.TryParse(parts[0], out index))
                            {
                                continue;
                            }
                            if (index != 0)
                            {
                                index--;
                            }
                            if (index < this.StreetCount)
                            {
                                this.ObjectNames.Add(parts[1]);
                                this.ObjectOffsets.Add(-1);
                            }
                            continue;
                        }
                        // Sets an object offset at the converted index, under the same rule as
                        // street offsets: index below StreetCount and a value that parses.
                        if (text.StartsWith(StringTable.gu(17620)))
                        {
                            string[] parts = text.Remove(0, StringTable.gu(17620).Length).Split('=');
                            int index;
                            if (parts.Length != 2 || !int.TryParse(parts[0], out index))
                            {
                                continue;
                            }
                            if (index != 0)
                            {
                                index--;
                            }
                            int offset;
                            if (index < this.StreetCount && int.TryParse(parts[1], out offset))
                            {
                                this.ObjectOffsets[index] = offset;
                            }
                            continue;
                        }
                        if (text.StartsWith(StringTable.gu(17639)))
                        {
                            break;
                        }
                    }
                    continue;
                }
                // This section has no pending flag, so every occurrence appends to ObjectFlags.
                // Each line appends exactly three ints, as a triple, and any item that does not
                // parse is stored as 0.
                if (text.StartsWith(StringTable.gu(17664)))
                {
                    while ((text = reader.ReadLine()) != null)
                    {
                        if (text.StartsWith(StringTable.gu(17685)))
                        {
                            // Splits on commas, so the first three fields become the triple and
                            // any later fields are ignored.
                            string[] parts = text.Remove(0, StringTable.gu(17685).Length).Split(',');
                            int first;
                            int second;
                            int third;
                            int.TryParse(parts[0], out first);
                            int.TryParse(parts[1], out second);
                            int.TryParse(parts[2], out third);
                            this.ObjectFlags.Add(first);
                            this.ObjectFlags.Add(second);
                            this.ObjectFlags.Add(third);
                            continue;
                        }
                        if (text.StartsWith(StringTable.gu(17710)))
                        {
                            break;
                        }
                    }
                    continue;
                }
                // Two markers each lead to the polygon and polyline readers, with different end
                // markers. Both calls share the same per-level lists, so results from all such
                // sections accumulate together.
                if (text.StartsWith(StringTable.gu(17739)))
                {
                    // The entries list is shared across sections. StoreSectionEntries clears it
                    // when an end marker is found; a section cut off by the end of the stream
                    // returns without storing its entries.
                    this.ReadPolygonSection(reader, StringTable.gu(17228), entries, bounds, polygonLabels, polygonExtras, polygonIndexes);
                    continue;
                }
                if (text.StartsWith(StringTable.gu(17827)))
                {
                    this.ReadPolygonSection(reader, StringTable.gu(17842), entries, bounds, polygonLabels, polygonExtras, polygonIndexes);
                    continue;
                }
                if (text.StartsWith(StringTable.gu(17865)))
                {
                    this.ReadPolylineSection(reader, StringTable.gu(17228), entries, labels, bounds, lineLabels, lineExtras, lineIndexes);
                    continue;
                }
                if (text.StartsWith(StringTable.gu(17914)))
                {
                    this.ReadPolylineSection(reader, StringTable.gu(17929), entries, labels, bounds, lineLabels, lineExtras, lineIndexes);
                    continue;
                }
                if (text.StartsWith(StringTable.gu(17952)))
                {
                    // The point reader takes its level prefix as a parameter. This section uses
                    // the same level prefix as the polygon and polyline readers, while the second
                    // point section uses another one.
                    this.ReadPointSection(reader, StringTable.gu(17799), StringTable.gu(17228), entries, bounds, pointLabels, pointExtras, pointIndexes);
                    continue;
                }
                if (text.StartsWith(StringTable.gu(17963)))
                {
                    this.ReadPointSection(reader, StringTable.gu(17978), StringTable.gu(17991), entries, bounds, pointLabels, pointExtras, pointIndexes);
                }
            }
            // Closing the reader also closes the underlying stream.
            reader.Close();
            // The GeoBounds fields are filled by the calls made through StoreSectionEntries and
            // map here to east, north, west and south.
            this.EastBound = bounds.ii;
            this.NorthBound = bounds.ij;
            this.WestBound = bounds.ik;
            this.SouthBound = bounds.il;
            // The center is the midpoint of the bounds, in degrees.
            this.CenterLongitude = (this.EastBound + this.WestBound) / 2.0;
            this.CenterLatitude = (this.NorthBound + this.SouthBound) / 2.0;
            // StepX is the cosine of the center latitude, the factor that shrinks a degree of
            // longitude. At 60 degrees it is 0.5.
            this.StepX = Math.Cos(this.CenterLatitude * Math.PI / 180.0);
            // Width is in degrees scaled by that cosine. A span 10 degrees wide centred at 60
            // degrees gives 5.
            double width = this.EastBound - this.WestBound;
            width *= Math.Cos(this.CenterLatitude * Math.PI / 180.0);
            double height = this.NorthBound - this.SouthBound;
            // The difference of ln(tan(lat·π/360 + QuarterPi)) between the north and south bounds
            // is then scaled by the cosine of the center latitude and converted from radians to
            // degrees. This gives a projected height in the same units as width.
            double mercatorHeight = Math.Log(Math.Tan(this.NorthBound * Math.PI / 360.0 + QuarterPi));
            mercatorHeight -= Math.Log(Math.Tan(this.SouthBound * Math.PI / 360.0 + QuarterPi));
            mercatorHeight *= Math.Cos(this.CenterLatitude * Math.PI / 180.0) * 180.0 / Math.PI;
            // For each bound, computes ScaleDistance(sin lat) minus ExtentWest times
            // ScaleDistance(ExtentWest·sin lat). The south value is then subtracted from the north
            // value, and the result gets the same cosine and degree scaling as the Mercator
            // height.
            double ellipsoidHeight = this.ScaleDistance(Math.Sin(this.NorthBound * Math.PI / 180.0)) - PaletteInfoArray.ExtentWest * this.ScaleDistance(PaletteInfoArray.ExtentWest * Math.Sin(this.NorthBound * Math.PI / 180.0));
            ellipsoidHeight -= this.ScaleDistance(Math.Sin(this.SouthBound * Math.PI / 180.0)) - PaletteInfoArray.ExtentWest * this.ScaleDistance(PaletteInfoArray.ExtentWest * Math.Sin(this.SouthBound * Math.PI / 180.0));
            ellipsoidHeight *= Math.Cos(this.CenterLatitude * Math.PI / 180.0) * 180.0 / Math.PI;
            // Height keeps the largest of the plain, Mercator and ellipsoid heights, so the scale
            // below fits the tallest of the three.
            if (mercatorHeight > height)
            {
                height = mercatorHeight;
            }
            if (ellipsoidHeight > height)
            {
                height = ellipsoidHeight;
            }
            // The larger extent is spread over the int range. For width 4 and height 2, DrawFlags
            // becomes (int)(2147483647/4) = 536870911. When both extents are at most 1, the full
            // int.MaxValue is used. If width is not larger, height is at least width and one of
            // them exceeds 1, so the inner test always holds.
            if (width > 1.0 || height > 1.0)
            {
                if (width > height)
                {
                    this.DrawFlags = (int)(2.1474836470000001E+09 / width);
                }
                else
                {
                    if (height > 1.0)
                    {
                        this.DrawFlags = (int)(2.1474836470000001E+09 / height);
                    }
                }
            }
            else
            {
                this.DrawFlags = int.MaxValue;
            }
            bool flag = this.IsValidCoordinate(2.0);
            // Each kind's index count goes to a counter: polygons to LayerCounts, lines to
            // LayerOffsets and points to LayerSizes. Label counts go to TypeIds, SubtypeIds and
            // LevelIds. Each array is set to null when its list is empty.
            for (int i = 0; i < 10; i++)
            {
                this.LayerCounts[i] = polygonIndexes[i].Count;
                if (polygonIndexes[i].Count > 0)
                {
                    this.FirstIndexes[i] = polygonIndexes[i].ToArray();
                }
                else
                {
                    this.FirstIndexes[i] = null;
                }
                this.LayerOffsets[i] = lineIndexes[i].Count;
                if (lineIndexes[i].Count > 0)
                {
                    this.SecondIndexes[i] = lineIndexes[i].ToArray();
                }
                else
                {
                    this.SecondIndexes[i] = null;
                }
                this.LayerSizes[i] = pointIndexes[i].Count;
                if (pointIndexes[i].Count > 0)
                {
                    this.ThirdIndexes[i] = pointIndexes[i].ToArray();
                }
                else
                {
                    this.ThirdIndexes[i] = null;
                }
                this.TypeIds[i] = polygonLabels[i].Count;
                // The extra text arrays are gated on the label count, so extras without any labels
                // still become null.
                if (polygonLabels[i].Count > 0)
                {
                    this.LabelTexts[i] = polygonLabels[i].ToArray();
                    this.ExtraTexts[i] = polygonExtras[i].ToArray();
                }
                else
                {
                    this.LabelTexts[i] = null;
                    this.ExtraTexts[i] = null;
                }
                this.SubtypeIds[i] = lineLabels[i].Count;
                if (lineLabels[i].Count > 0)
                {
                    this.NameTexts[i] = lineLabels[i].ToArray();
                    this.ClassTexts[i] = lineExtras[i].ToArray();
                }
                else
                {
                    this.NameTexts[i] = null;
                    this.ClassTexts[i] = null;
                }
                this.LevelIds[i] = pointLabels[i].Count;
                if (pointLabels[i].Count > 0)
                {
                    this.StyleTexts[i] = pointLabels[i].ToArray();
                    this.GroupTexts[i] = pointExtras[i].ToArray();
                }
                else
                {
                    this.StyleTexts[i] = null;
                    this.GroupTexts[i] = null;
                }
            }
            return true;
        }

        /// <summary>
        /// Consumes lines up to endMarker, keeping the last type and name seen but only the first
        /// label index that parses to a nonzero value. If the stream ends first, nothing is stored.
        /// </summary>
        private void ReadPolygonSection(StreamReader reader, string endMarker, List<MapEntry> entries, GeoBounds bounds, List<string>[] labelLists, List<string>[] extraLists, List<int>[] indexLists)
        {
            int maxLevel = 10;
            int type = 0;
            int labelIndex = 0;
            int lastLevel = 0;
            bool continued = false;
            string name = "";
            string extra = "";
            string text;
            while ((text = reader.ReadLine()) != null)
            {
                if (text.StartsWith(StringTable.gu(17758)))
                {
                    // The type is read as hexadecimal from two characters past the key prefix. If
                    // it does not parse, the type becomes 0.
                    int.TryParse(text.Remove(0, StringTable.gu(17758).Length + 2), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out type);
                }
                else if (labelIndex == 0 && text.StartsWith(StringTable.gu(17769)))
                {
                    int.TryParse(text.Remove(0, StringTable.gu(17769).Length), out labelIndex);
                }
                else if (text.StartsWith(StringTable.gu(17786)))
                {
                    name = text.Remove(0, StringTable.gu(17786).Length);
                }
                else if (text.StartsWith(StringTable.gu(16886)))
                {
                    // Two different keys both set the name, and the later line wins.
                    name = text.Remove(0, StringTable.gu(16886).Length);
                }
                else if (text.StartsWith(StringTable.gu(16863)) || text.StartsWith(StringTable.gu(16922)) || text.StartsWith(StringTable.gu(16933)))
                {
                    // Each matching line is kept whole, prefix included, followed by a separator
                    // string, so several such lines build one text block.
                    extra = extra + text + StringTable.gu(17228);
                }
                else if (text.StartsWith(StringTable.gu(17799)))
                {
                    // The level is the single character after the prefix minus '0'. A digit like
                    // '3' gives 3, while a non-digit falls outside 0-9 and the line is skipped.
                    int level = text[StringTable.gu(17799).Length] - '0';
                    if (level < 0 || level >= 10)
                    {
                        continue;
                    }
                    // The continued flag (hx) is false for the first entry at a level and true for
                    // each following entry at that same level. A level change starts a new run.
                    // Levels 0,0,1 give false, true, false.
                    if (continued && lastLevel != level)
                    {
                        continued = false;
                    }
                    lastLevel = level;
                    // Every accepted level widens the shared MinZoomLevel/MaxZoomLevel range
                    // before the entry is stored.
                    this.UpdateZoomRange(level);
                    MapEntry entry = new MapEntry();
                    entry.hx = continued;
                    entry.hy = level;
                    entry.hz = text.Remove(0, StringTable.gu(17799).Length + 2);
                    entries.Add(entry);
                    continued = true;
                }
                else if (text.StartsWith(StringTable.gu(17808)))
                {
                    maxLevel = this.ParseSectionMaxLevel(text, StringTable.gu(17808));
                }
                else if (text.StartsWith(endMarker))
                {
                    // Polygons pass fixed values -1, 0, -1 and no labels to the shared store step.
                    this.StoreSectionEntries(entries, maxLevel, TypeTheObject.POLYGONE, type, name, extra, labelIndex, bounds, -1, 0, -1, null, labelLists, extraLists, indexLists);
                    return;
                }
            }
        }

        /// <summary>
        /// Clears the shared labels list first, so it holds only this section's label lines.
        /// Polyline entries leave hx at its default.
        /// </summary>
        private void ReadPolylineSection(StreamReader reader, string endMarker, List<MapEntry> entries, List<MapLabel> labels, GeoBounds bounds, List<string>[] labelLists, List<string>[] extraLists, List<int>[] indexLists)
        {
            int maxLevel = 10;
            int type = 0;
            int labelIndex = 0;
            int firstValue = -1;
            int secondValue = -1;
            int thirdValue = 0;
            string name = "";
            string extra = "";
            labels.Clear();
            string text;
            while ((text = reader.ReadLine()) != null)
            {
                if (text.StartsWith(StringTable.gu(17758)))
                {
                    int.TryParse(text.Remove(0, StringTable.gu(17758).Length + 2), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out type);
                }
                else if (labelIndex == 0 && text.StartsWith(StringTable.gu(17769)))
                {
                    int.TryParse(text.Remove(0, StringTable.gu(17769).Length), out labelIndex);
                }
                else if (text.StartsWith(StringTable.gu(17786)))
                {
                    name = text.Remove(0, StringTable.gu(17786).Length);
                }
                else if (text.StartsWith(StringTable.gu(16922)) || text.StartsWith(StringTable.gu(16933)))
                {
                    extra = extra + text + StringTable.gu(17228);
                }
                else if (text.StartsWith(StringTable.gu(17886)))
                {
                    // The line must have one '=' and exactly 12 comma fields after it, or it is
                    // ignored. The first three fields fall back to -1, -1 and 0 when they do not
                    // parse.
                    string[] parts = text.Split('=');
                    if (parts.Length != 2)
                    {
                        continue;
                    }
                    parts = parts[1].Split(',');
                    if (parts.Length != 12)
                    {
                        continue;
                    }
                    if (!int.TryParse(parts[0], out firstValue))
                    {
                        firstValue = -1;
                    }
                    if (!int.TryParse(parts[1], out secondValue))
                    {
                        secondValue = -1;
                    }
                    if (!int.TryParse(parts[2], out thirdValue))
                    {
                        thirdValue = 0;
                    }
                }
                else if (text.StartsWith(StringTable.gu(17799)))
                {
                    int level = text[StringTable.gu(17799).Length] - '0';
                    if (level < 0 || level >= 10)
                    {
                        continue;
                    }
                    this.UpdateZoomRange(level);
                    MapEntry entry = new MapEntry();
                    entry.hy = level;
                    entry.hz = text.Remove(0, StringTable.gu(17799).Length + 2);
                    entries.Add(entry);
                }
                else if (text.StartsWith(StringTable.gu(17808)))
                {
                    maxLevel = this.ParseSectionMaxLevel(text, StringTable.gu(17808));
                }
                else if (text.StartsWith(StringTable.gu(17907)))
                {
                    // A label line's first three comma fields become hm, hn and ho in that order.
                    // Any field that does not parse becomes 0.
                    string[] parts = text.Split('=');
                    parts = parts[1].Split(',');
                    int x;
                    int y;
                    int z;
                    int.TryParse(parts[0], out x);
                    int.TryParse(parts[1], out y);
                    int.TryParse(parts[2], out z);
                    MapLabel label = new MapLabel();
                    label.hn = y;
                    label.hm = x;
                    label.ho = z;
                    labels.Add(label);
                }
                else if (text.StartsWith(endMarker))
                {
                    // thirdValue goes to StoreSectionEntries' secondValue parameter, and
                    // secondValue goes to its thirdValue parameter.
                    this.StoreSectionEntries(entries, maxLevel, TypeTheObject.POLYLINE, type, name, extra, labelIndex, bounds, firstValue, thirdValue, secondValue, labels, labelLists, extraLists, indexLists);
                    return;
                }
            }
        }

        /// <summary>
        /// The level prefix is a parameter, so the two point markers can use different level keys.
        /// The key that polygons read as a name is added to the extra text here.
        /// </summary>
        private void ReadPointSection(StreamReader reader, string levelPrefix, string endMarker, List<MapEntry> entries, GeoBounds bounds, List<string>[] labelLists, List<string>[] extraLists, List<int>[] indexLists)
        {
            int maxLevel = 10;
            int type = 0;
            int labelIndex = 0;
            string name = "";
            string extra = "";
            string text;
            while ((text = reader.ReadLine()) != null)
            {
                if (text.StartsWith(StringTable.gu(17758)))
                {
                    int.TryParse(text.Remove(0, StringTable.gu(17758).Length + 2), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out type);
                }
                else if (labelIndex == 0 && text.StartsWith(StringTable.gu(17769)))
                {
                    int.TryParse(text.Remove(0, StringTable.gu(17769).Length), out labelIndex);
                }
                else if (text.StartsWith(StringTable.gu(17786)))
                {
                    name = text.Remove(0, StringTable.gu(17786).Length);
                }
                else if (text.StartsWith(StringTable.gu(16886)) || text.StartsWith(StringTable.gu(16863)) || text.StartsWith(StringTable.gu(16922)) || text.StartsWith(StringTable.gu(16933)))
                {
                    extra = extra + text + StringTable.gu(17228);
                }
                else if (text.StartsWith(levelPrefix))
                {
                    int level = text[levelPrefix.Length] - '0';
                    if (level < 0 || level >= 10)
                    {
                        continue;
                    }
                    this.UpdateZoomRange(level);
                    MapEntry entry = new MapEntry();
                    entry.hy = level;
                    entry.hz = text.Remove(0, levelPrefix.Length + 2);
                    entries.Add(entry);
                }
                else if (text.StartsWith(StringTable.gu(17808)))
                {
                    maxLevel = this.ParseSectionMaxLevel(text, StringTable.gu(17808));
                }
                else if (text.StartsWith(endMarker))
                {
                    this.StoreSectionEntries(entries, maxLevel, TypeTheObject.POINTERS, type, name, extra, labelIndex, bounds, -1, 0, -1, null, labelLists, extraLists, indexLists);
                    return;
                }
            }
        }

        /// <summary>
        /// Only widens the range. Neither bound is reset in ReadHeaderStream, so the starting
        /// values come from the object's existing state.
        /// </summary>
        private void UpdateZoomRange(int level)
        {
            if (level < this.MinZoomLevel)
            {
                this.MinZoomLevel = level;
            }
            if (level > this.MaxZoomLevel)
            {
                this.MaxZoomLevel = level;
            }
        }

        /// <summary>
        /// A value that does not parse returns 10, which StoreSectionEntries treats as no upper
        /// level. A parsed value below 10 can only raise MaxZoomLevel: with MaxZoomLevel 1 and a
        /// value of 3, it becomes 3 and 3 is returned.
        /// </summary>
        private int ParseSectionMaxLevel(string text, string prefix)
        {
            int maxLevel;
            if (!int.TryParse(text.Remove(0, prefix.Length), out maxLevel))
            {
                return 10;
            }
            if (maxLevel < 10 && this.MaxZoomLevel < maxLevel)
            {
                this.MaxZoomLevel = maxLevel;
            }
            return maxLevel;
        }

        /// <summary>
        /// Stores each entry at its own level and, when maxLevel is below 10 and above that level,
        /// at every level up to maxLevel. An entry at level 1 with maxLevel 3 calls LoadMapData for
        /// levels 1, 2 and 3, but with maxLevel 10 only for level 1.
        /// </summary>
        private void StoreSectionEntries(List<MapEntry> entries, int maxLevel, TypeTheObject kind, int type, string name, string extra, int labelIndex, GeoBounds bounds, int firstValue, int secondValue, int thirdValue, List<MapLabel> labels, List<string>[] labelLists, List<string>[] extraLists, List<int>[] indexLists)
        {
            for (int i = 0; i < entries.Count; i++)
            {
                int level = entries[i].hy;
                int lastLevel = (maxLevel < 10 && level < maxLevel) ? maxLevel : level;
                for (; level <= lastLevel; level++)
                {
                    if (kind == TypeTheObject.POLYGONE && type == 75)
                    {
                        // GroupCounts counts polygon entries of type 75 once per level they are
                        // stored at.
                        this.GroupCounts[level]++;
                    }
                    this.LoadMapData(entries[i].hz, kind, type, name, extra, level, labelIndex, entries[i].hx, bounds, firstValue, secondValue, thirdValue, labels, labelLists, extraLists, indexLists);
                }
            }
            // Clearing the list lets the next section start empty, because all shape readers share
            // this list.
            entries.Clear();
        }
    }
}
