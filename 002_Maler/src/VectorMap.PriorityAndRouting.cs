/*
 * Reorders the vector map's per-level object arrays by layer priority, and builds and queries a
 * road graph from the polyline data. ChangePriority does a two-pass counting sort. It first lists
 * the distinct palette priorities in ascending order. It then counts the ints and strings each
 * priority needs on each level and turns those counts into start offsets. Finally it copies every
 * object from a snapshot into its priority's run, rewriting the int, string and info arrays in
 * place and updating their counters. RoutingOnTheMapGetGraf walks one level's polyline records
 * into graph nodes and weighted edges; RoutingOnTheMapDrawPath runs a shortest-path search on such
 * a graph, and SaveGrafInFile passes it a zoom-derived scale for saving.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Drawing.Drawing2D;
using GeoClasses;

namespace Maler
{
    // класс векторной карты
    public partial class VectorMap : VectorMapAbstract
    {
        // метод сотировки информации по слоям для каждого уровня детализации
        public override bool ChangePriority()
        {
            // храниться информации о приоритетах для полигонов
            InfoPriority[][] ListInfPriorityPolygone = new InfoPriority[10][];
            // After the level loop, count1 holds the number of distinct polygon priorities, which
            // is the number of used entries in each level's list; later loops only read indices
            // below it.
            int count1 = 0;

            // храниться информации о приоритетах для полилиний
            InfoPriority[][] ListInfPriorityPolyline = new InfoPriority[10][];
            // Same as count1 but for polyline priorities; the last used entry, count2 - 1, is
            // later read as the end of the sorted data.
            int count2 = 0;
            int i, i1, i2;

            // выделяем 10 ячеек памяти для информации по приоритету для каждого уровня детализации
            for (i = 0; i < 10; i++)
            {
                // Size each level for the worst case of one entry per palette item, since every
                // priority could be distinct.
                ListInfPriorityPolygone[i] = new InfoPriority[PaletteInfoArray.PolygonePalItems.Length];
                // Every slot gets its own InfoPriority instance, so the fields below can be
                // written without further allocation.
                for (i1 = 0; i1 < ListInfPriorityPolygone[i].Length; i1++)
                {
                    ListInfPriorityPolygone[i][i1] = new InfoPriority();
                }

                // Polyline lists are sized by the polyline palette, independently of the polygon
                // palette.
                ListInfPriorityPolyline[i] = new InfoPriority[PaletteInfoArray.PolylinePalItems.Length];
                for (i2 = 0; i2 < ListInfPriorityPolyline[i].Length; i2++)
                {
                    ListInfPriorityPolyline[i][i2] = new InfoPriority();
                }
            }

            #region Определяем приоритеты слоев для каждого уровня детализации и для полигонов и для полилиний
            
            // определяем необходимое кол-во приоритетов колориалей для каждого уровня детализации
            int j, j1, j2, j3, j4, j5, j6, j7, j8, j9;
            // The priority lists do not depend on the level, so every level gets the same list;
            // only the sizes differ.
            for (j = 0; j < 10; j++)
            {
                // для полигона
                int TemPriority = PaletteInfoArray.PolygonePalItems[0].LayerPriority;
                // Both bounds start at item 0's priority, so the polygon palette is expected to
                // hold at least one item; the scan below widens them to the maximum (TemPriority)
                // and the minimum (FirstLayer).
                int FirstLayer = PaletteInfoArray.PolygonePalItems[0].LayerPriority;
                for (j1 = 0; j1 < PaletteInfoArray.PolygonePalItems.Length; j1++)
                {
                    // Clears sizes and offsets on every slot, including slots at or past count1
                    // that stay unused.
                    ListInfPriorityPolygone[j][j1].SizeLayer = 0;
                    ListInfPriorityPolygone[j][j1].StartOffSet = 0;
                    ListInfPriorityPolygone[j][j1].SizeString = 0;
                    ListInfPriorityPolygone[j][j1].StartStringOffSet = 0;
                }

                // находим самый высокий и самый низкий приоритет для слоев с полигонами
                for (j2 = 0; j2 < PaletteInfoArray.PolygonePalItems.Length; j2++)
                {
                    if (TemPriority < PaletteInfoArray.PolygonePalItems[j2].LayerPriority)
                        TemPriority = PaletteInfoArray.PolygonePalItems[j2].LayerPriority;
                    if (FirstLayer > PaletteInfoArray.PolygonePalItems[j2].LayerPriority)
                        FirstLayer = PaletteInfoArray.PolygonePalItems[j2].LayerPriority;
                }
                // Reset per level; every level repeats the same computation, so the final value
                // equals each level's count.
                count1 = 0;

                // используем алгоритм подобный алгоритму последовательных приближений
                for (j3 = 0; j3 < PaletteInfoArray.PolygonePalItems.Length; j3++)
                {
                    // Stores the current value, stops once it equals the maximum, and otherwise
                    // finds the smallest priority strictly greater than it. Example: priorities 3,
                    // 1, 3, 5 give minimum 1 and maximum 5, the list becomes 1, 3, 5 and count1
                    // ends at 3. The maximum is reached by the time the list holds every distinct
                    // value, and there are never more distinct values than palette items.
                    ListInfPriorityPolygone[j][j3].LayerPriority = FirstLayer;
                    count1++;
                    if (FirstLayer == TemPriority)
                    {
                        break;
                    }

                    // Start from the maximum, so that if nothing lies between, the next entry is
                    // the maximum itself.
                    FirstLayer = TemPriority;
                    for (j4 = 0; j4 < PaletteInfoArray.PolygonePalItems.Length; j4++)
                    {
                        // Entry j3 holds the value just stored; a candidate must lie above it and
                        // below the best candidate found so far.
                        if (ListInfPriorityPolygone[j][j3].LayerPriority < PaletteInfoArray.PolygonePalItems[j4].LayerPriority
                            && FirstLayer > PaletteInfoArray.PolygonePalItems[j4].LayerPriority)
                            FirstLayer = PaletteInfoArray.PolygonePalItems[j4].LayerPriority;
                    }
                }
                
                // для полилиний
                TemPriority = FirstLayer = PaletteInfoArray.PolylinePalItems[0].LayerPriority;
                // Both bounds start at the first polyline item's priority, so the polyline palette
                // is also expected to be non-empty.
                for (j5 = 0; j5 < PaletteInfoArray.PolylinePalItems.Length; j5++)
                {
                    ListInfPriorityPolyline[j][j5].SizeLayer = 0;
                    ListInfPriorityPolyline[j][j5].StartOffSet = 0;
                    ListInfPriorityPolyline[j][j5].SizeString = 0;
                    ListInfPriorityPolyline[j][j5].StartStringOffSet = 0;
                }

                // находим самый высокий и самый низкий приоритет для слоев с полилиниями
                for (j6 = 0; j6 < PaletteInfoArray.PolylinePalItems.Length; j6++)
                {
                    if (TemPriority < PaletteInfoArray.PolylinePalItems[j6].LayerPriority)
                        TemPriority = PaletteInfoArray.PolylinePalItems[j6].LayerPriority;
                    if (FirstLayer > PaletteInfoArray.PolylinePalItems[j6].LayerPriority)
                        FirstLayer = PaletteInfoArray.PolylinePalItems[j6].LayerPriority;
                }
                count2 = 0;

                // используем алгоритм подобный алгоритму последовательных приближений
                for (j7 = 0; j7 < PaletteInfoArray.PolylinePalItems.Length; j7++)
                {
                    // The same ascending list of distinct priorities is built for polylines, and
                    // count2 ends as its length.
                    ListInfPriorityPolyline[j][j7].LayerPriority = FirstLayer;
                    count2++;
                    if (FirstLayer == TemPriority)
                    {
                        break;
                    }

                    FirstLayer = TemPriority;
                    for (j8 = 0; j8 < PaletteInfoArray.PolylinePalItems.Length; j8++)
                    {
                        if (ListInfPriorityPolyline[j][j7].LayerPriority < PaletteInfoArray.PolylinePalItems[j8].LayerPriority
                            && FirstLayer > PaletteInfoArray.PolylinePalItems[j8].LayerPriority)
                            FirstLayer = PaletteInfoArray.PolylinePalItems[j8].LayerPriority;
                    }
                }
            }
            #endregion

            #region Определяем объем который потребуется для сортировки полигонов и полилиний
           
            // temp5 is an index into a palette array; temp6 is the index of an object's priority
            // in the level's priority list, used as its bucket.
            int temp5 = -1;
            int temp6 = -1;
            int[] tempold;
            int tempcountpolyline;
            int[] temppolyline;

            int icountMass, i7, i3, i6, i5;
            int RasColorPoligone, RasSizePoligone, RasColorPolyLine, RasSizePolyLine;

            // просматриваем все карты и определяем объем под слои
            for (i = 0; i <= MaxMpLavel; i++)
            {
                // Only levels 0 to MaxMpLavel are scanned. The counters give the used int length
                // of each level's array, which can be shorter than the array itself.
                icountMass = CounterIntMassPolygone[i];
                tempold = IntArrayPolygone[i];
                tempcountpolyline = CounterIntMassPolyline[i];
                temppolyline = IntArrayPolyline[i];

                // проверяем полигоны
                for (i7 = 0; i7 < icountMass; )
                {
                    // Each record begins with its type at offset 0 and its point count at offset
                    // 1.
                    RasColorPoligone = tempold[i7];
                    RasSizePoligone = tempold[i7 + 1];

                    // определяем нужно обратиться к палитре
                    temp5 = PaletteInfoArray.TypeFind(PaletteInfoArray.PolygonePalItems, RasColorPoligone);
                    // A type not found in the palette takes the last palette item's priority.
                    if (temp5 == -1)
                    {
                        temp5 = PaletteInfoArray.PolygonePalItems.Length - 1;
                    }

                    // AlgorithmSuccessiveApproximation gets the level's priority list, its used
                    // count and the object's priority, and returns through temp6 the list index
                    // that serves as the bucket. The priority always comes from the same palette
                    // the list was built from, so a matching entry exists.
                    AlgorithmSuccessiveApproximation(ListInfPriorityPolygone[i], count1, PaletteInfoArray.PolygonePalItems[temp5].LayerPriority, out temp6);

                    // A polygon record is an 8-int header followed by 2 ints per point; a record
                    // with 5 points takes 8 + 10 = 18 ints.
                    ListInfPriorityPolygone[i][temp6].SizeLayer += 8 + RasSizePoligone * 2;
                    // SizeString counts objects, since each object owns exactly one slot in the
                    // string and info arrays.
                    ListInfPriorityPolygone[i][temp6].SizeString++;
                    // Advances by the full record length; the size formula must match the record
                    // layout or the walk would lose alignment with the next header.
                    i7 += RasSizePoligone * 2 + 8;
                }

                // проверяем полилинии
                for (i3 = 0; i3 < tempcountpolyline; )
                {
                    RasColorPolyLine = temppolyline[i3];
                    RasSizePolyLine = temppolyline[i3 + 1];
                    // Polyline types are looked up in the polyline palette, with the same fallback
                    // to the last item when no match is found.
                    temp5 = PaletteInfoArray.TypeFind(PaletteInfoArray.PolylinePalItems, RasColorPolyLine);

                    if (temp5 == -1)
                    {
                        temp5 = PaletteInfoArray.PolylinePalItems.Length - 1;
                    }

                    AlgorithmSuccessiveApproximation(ListInfPriorityPolyline[i], count2,
                        PaletteInfoArray.PolylinePalItems[temp5].LayerPriority, out temp6);

                    // A polyline record is an 8-int header followed by 3 ints per point: x,y pairs
                    // and then one node id per point. A record with 4 points takes 20 ints.
                    ListInfPriorityPolyline[i][temp6].SizeLayer += 8 + RasSizePolyLine * 3;
                    ListInfPriorityPolyline[i][temp6].SizeString++;
                    i3 += RasSizePolyLine * 3 + 8;
                }
            }

            // высчитываем смещения
            for (j9 = 0; j9 < 10; j9++)
            {
                // Turns bucket sizes into start offsets by a running sum, so each bucket starts
                // where the previous one ends; kkkk is always i6 - 1. Example: int sizes 18, 20
                // and 12 give start offsets 0, 18 and 38, and string counts 1, 1, 1 give string
                // offsets 0, 1, 2.
                ListInfPriorityPolygone[j9][0].StartOffSet = 0;
                ListInfPriorityPolygone[j9][0].StartStringOffSet = 0;
                int kkkk = 0;
                for (i6 = 1; i6 < count1; i6++)
                {
                    ListInfPriorityPolygone[j9][i6].StartStringOffSet = ListInfPriorityPolygone[j9][kkkk].StartStringOffSet
                        + ListInfPriorityPolygone[j9][kkkk].SizeString;
                    ListInfPriorityPolygone[j9][i6].StartOffSet = ListInfPriorityPolygone[j9][kkkk].StartOffSet
                        + ListInfPriorityPolygone[j9][kkkk].SizeLayer;

                    kkkk++;
                }

                // The same running sum for polyline buckets, over count2 entries.
                ListInfPriorityPolyline[j9][0].StartOffSet = 0;
                ListInfPriorityPolyline[j9][0].StartStringOffSet = 0;
                int kkkk1 = 0;
                for (i5 = 1; i5 < count2; i5++)
                {
                    ListInfPriorityPolyline[j9][i5].StartStringOffSet = ListInfPriorityPolyline[j9][kkkk1].StartStringOffSet
                        + ListInfPriorityPolyline[j9][kkkk1].SizeString;
                    ListInfPriorityPolyline[j9][i5].StartOffSet = ListInfPriorityPolyline[j9][kkkk1].StartOffSet
                        + ListInfPriorityPolyline[j9][kkkk1].SizeLayer;
                    kkkk1++;
                }
            }
            #endregion

            #region Сохраняем подготовленную для сортировки, во временный массив
            // создаем временный массив 
            int[][] OldArray_INT_MassPolygone = new int[10][];
            // Snapshots are needed because the sort writes into the very arrays it reads from;
            // reading records from the copies keeps the source intact while runs are rearranged.
            int[][] OldArray_INT_MassPolyline = new int[10][];
            string[][] OldArray_String_MassPolygone = new string[10][];
            string[][] OldArray_String_MassPolyline = new string[10][];

            string[][] OldAllInfArrayPolygone = new string[10][];
            string[][] OldAllInfArrayPolyline = new string[10][];

            // переносим во временный массив
            for (int j10 = 0; j10 < 10; j10++)
            {
                // Only the used length is copied, and a level with no data gets null instead of an
                // empty array.
                if (CounterIntMassPolygone[j10] != 0)
                {
                    OldArray_INT_MassPolygone[j10] = new int[CounterIntMassPolygone[j10]];
                    Array.Copy(IntArrayPolygone[j10], OldArray_INT_MassPolygone[j10], CounterIntMassPolygone[j10]);
                }
                else
                {
                    OldArray_INT_MassPolygone[j10] = null;
                }

                // The name strings and the info strings share one counter, so both arrays are
                // copied with the same length and stay index-aligned.
                if (CounterStringPolygone[j10] != 0)
                {
                    OldArray_String_MassPolygone[j10] = new string[CounterStringPolygone[j10]];
                    OldAllInfArrayPolygone[j10] = new string[CounterStringPolygone[j10]];
                    Array.Copy(StringArrayPolygone[j10], OldArray_String_MassPolygone[j10], CounterStringPolygone[j10]);
                    Array.Copy(AllInfArrayPolygone[j10], OldAllInfArrayPolygone[j10], CounterStringPolygone[j10]);
                }
                else
                {
                    OldArray_String_MassPolygone[j10] = null;
                    OldAllInfArrayPolygone[j10] = null;
                }

                if (CounterIntMassPolyline[j10] != 0)
                {
                    OldArray_INT_MassPolyline[j10] = new int[CounterIntMassPolyline[j10]];
                    Array.Copy(IntArrayPolyline[j10], OldArray_INT_MassPolyline[j10], CounterIntMassPolyline[j10]);
                }
                else
                {
                    OldArray_INT_MassPolyline[j10] = null;
                }
                if (CounterStringPolyline[j10] != 0)
                {
                    OldArray_String_MassPolyline[j10] = new string[CounterStringPolyline[j10]];
                    OldAllInfArrayPolyline[j10] = new string[CounterStringPolyline[j10]];
                    Array.Copy(StringArrayPolyline[j10], OldArray_String_MassPolyline[j10], CounterStringPolyline[j10]);
                    Array.Copy(AllInfArrayPolyline[j10], OldAllInfArrayPolyline[j10], CounterStringPolyline[j10]);
                }
                else
                {
                    OldArray_String_MassPolyline[j10] = null;
                    OldAllInfArrayPolyline[j10] = null;
                }

                // Reset on every level before the arrays are rewritten.
                CountBoundaryMaps[j10] = 0;
            }
            #endregion

            #region Сортируем объекты слоев
            // Second pass: each object is copied to the current write position of its priority,
            // and that position is then advanced. The order within a priority is kept.
            for (i = 0; i <= MaxMpLavel; i++)
            {
                // From here the live arrays are write targets, while records are read only from
                // the snapshots.
                icountMass = CounterIntMassPolygone[i];
                tempcountpolyline = CounterIntMassPolyline[i];
                tempold = IntArrayPolygone[i];
                temppolyline = IntArrayPolyline[i];

                string[] MassString_Polygone = StringArrayPolygone[i];
                string[] MassString_Polyline = StringArrayPolyline[i];

                // These count objects per level and index the snapshot strings, which are in the
                // original object order.
                int poligonestringcount = 0;
                int polylinestringcount = 0;

                // пербираем все объекты полигонов
                for (i7 = 0; i7 < icountMass; )
                {
                    // Read from the snapshot, because tempold may already have been overwritten at
                    // this position by an earlier object.
                    RasColorPoligone = OldArray_INT_MassPolygone[i][i7];
                    RasSizePoligone = OldArray_INT_MassPolygone[i][i7 + 1];
                    temp5 = PaletteInfoArray.TypeFind(PaletteInfoArray.PolygonePalItems, RasColorPoligone);
                    if (temp5 == -1)
                        temp5 = PaletteInfoArray.PolygonePalItems.Length - 1;

                    // Same lookup as in the counting pass, so each object lands in the bucket
                    // whose space was reserved for it.
                    AlgorithmSuccessiveApproximation(ListInfPriorityPolygone[i], count1, PaletteInfoArray.PolygonePalItems[temp5].LayerPriority, out temp6);

                    // The bucket's current write positions in the int array and in the string
                    // arrays.
                    int tempsmeshenie = ListInfPriorityPolygone[i][temp6].StartOffSet;
                    int tempsmeshenieString = ListInfPriorityPolygone[i][temp6].StartStringOffSet;

                    // Writes the 8-int header at the target and returns the offset just past it,
                    // where the points go.
                    tempsmeshenie = ChangeTitleObject(tempsmeshenie, tempold, OldArray_INT_MassPolygone[i], i7);

                    // Copies the x,y pairs that start 8 ints into the source record; temp5 is
                    // reused here as the point counter.
                    for (temp5 = 0; temp5 < RasSizePoligone; temp5++)
                    {
                        tempold[tempsmeshenie] = OldArray_INT_MassPolygone[i][i7 + 8 + temp5 * 2];
                        tempsmeshenie++;
                        tempold[tempsmeshenie] = OldArray_INT_MassPolygone[i][i7 + 9 + temp5 * 2];
                        tempsmeshenie++;
                    }
                    // Strings follow the object order, so the string index advances once per
                    // object, whatever the object's size.
                    if (OldArray_String_MassPolygone[i][poligonestringcount].Length > 0)
                    {
                        // The name string goes to the bucket's string slot; an empty source string
                        // is stored as "".
                        MassString_Polygone[tempsmeshenieString] = OldArray_String_MassPolygone[i][poligonestringcount];
                    }
                    else
                    {
                        MassString_Polygone[tempsmeshenieString] = "";
                    }

                    // The info string is written to the same slot index as the name string, so
                    // both stay paired with the object's position.
                    if (OldAllInfArrayPolygone[i][poligonestringcount].Length > 0)
                    {
                        AllInfArrayPolygone[i][tempsmeshenieString] = OldAllInfArrayPolygone[i][poligonestringcount];
                    }
                    else
                    {
                        AllInfArrayPolygone[i][tempsmeshenieString] = "";
                    }
                    tempsmeshenieString++;

                    // The start offsets now serve as write cursors. After the pass, each one
                    // points at the end of its run.
                    ListInfPriorityPolygone[i][temp6].StartOffSet = tempsmeshenie;
                    ListInfPriorityPolygone[i][temp6].StartStringOffSet = tempsmeshenieString;
                    // The source offset advances by the original record length, independent of
                    // where the record was written.
                    i7 += RasSizePoligone * 2 + 8;
                    poligonestringcount++;
                }

                // пербираем все объекты полилиний
                for (i3 = 0; i3 < tempcountpolyline; )
                {
                    // Again read from the snapshot, as temppolyline is being rewritten.
                    RasColorPolyLine = OldArray_INT_MassPolyline[i][i3];
                    RasSizePolyLine = OldArray_INT_MassPolyline[i][i3 + 1];
                    temp5 = PaletteInfoArray.TypeFind(PaletteInfoArray.PolylinePalItems, RasColorPolyLine);
                    if (temp5 == -1)
                        temp5 = PaletteInfoArray.PolylinePalItems.Length - 1;

                    AlgorithmSuccessiveApproximation(ListInfPriorityPolyline[i], count2, PaletteInfoArray.PolylinePalItems[temp5].LayerPriority, out temp6);

                    int tempsmeshenie = ListInfPriorityPolyline[i][temp6].StartOffSet;
                    int tempsmeshenieString = ListInfPriorityPolyline[i][temp6].StartStringOffSet;

                    // Same header copy as for polygons; the returned offset is where the
                    // coordinate pairs start.
                    tempsmeshenie = ChangeTitleObject(tempsmeshenie, temppolyline, OldArray_INT_MassPolyline[i], i3);
                    // Copies the x,y pairs first; the node ids follow in the next loop, which
                    // keeps the layout of 2 ints per point and then 1 id per point.
                    for (temp5 = 0; temp5 < RasSizePolyLine; temp5++)
                    {
                        temppolyline[tempsmeshenie] = OldArray_INT_MassPolyline[i][i3 + 8 + temp5 * 2];
                        tempsmeshenie++;
                        temppolyline[tempsmeshenie] = OldArray_INT_MassPolyline[i][i3 + 9 + temp5 * 2];
                        tempsmeshenie++;
                    }
                    for (temp5 = 0; temp5 < RasSizePolyLine; temp5++)
                    {
                        // Node ids are stored after all the coordinate pairs; their source is
                        // offset by 2 * RasSizePolyLine.
                        temppolyline[tempsmeshenie] = OldArray_INT_MassPolyline[i][i3 + 8 + temp5 + RasSizePolyLine * 2];
                        tempsmeshenie++;
                    }

                    // Strings are handled exactly as for polygons, one slot per object in bucket
                    // order.
                    if (OldArray_String_MassPolyline[i][polylinestringcount].Length > 0)
                    {
                        MassString_Polyline[tempsmeshenieString] = OldArray_String_MassPolyline[i][polylinestringcount];
                    }
                    else
                    {
                        MassString_Polyline[tempsmeshenieString] = "";
                    }

                    if (OldAllInfArrayPolyline[i][polylinestringcount].Length > 0)
                    {
                        AllInfArrayPolyline[i][tempsmeshenieString] = OldAllInfArrayPolyline[i][polylinestringcount];
                    }
                    else
                    {
                        AllInfArrayPolyline[i][tempsmeshenieString] = "";
                    }
                    tempsmeshenieString++;

                    // Stores the advanced positions so the next polyline of the same priority is
                    // written right after this one.
                    ListInfPriorityPolyline[i][temp6].StartOffSet = tempsmeshenie;
                    ListInfPriorityPolyline[i][temp6].StartStringOffSet = tempsmeshenieString;

                    // Polyline records span 8 + 3 per point ints, matching the counting pass.
                    i3 += RasSizePolyLine * 3 + 8;
                    polylinestringcount++;
                }
            }
            #endregion

            #region Востанавливаем информацию по смещениям об смещениях
            // The last priority's cursor has moved to the end of the data, which gives the new
            // used length. This assumes count1 and count2 are at least 1.
            for (int z = 0; z < 10; z++)
            {
                // Example: buckets with int sizes 18, 20 and 12 end with cursors at 18, 38 and 50,
                // so the used length becomes 50, the same total as before the sort. The string
                // counters are set the same way from the string cursors.
                CounterIntMassPolygone[z] = ListInfPriorityPolygone[z][count1 - 1].StartOffSet;
                CounterStringPolygone[z] = ListInfPriorityPolygone[z][count1 - 1].StartStringOffSet;

                CounterIntMassPolyline[z] = ListInfPriorityPolyline[z][count2 - 1].StartOffSet;
                CounterStringPolyline[z] = ListInfPriorityPolyline[z][count2 - 1].StartStringOffSet;
            }
            #endregion

            #region Освобождаем память
            // Освобождаем память
            for (int zz = 0; zz < 10; zz++)
            {
                // Drops the references to the snapshots and priority lists so that the garbage
                // collector can reclaim them.
                OldArray_INT_MassPolygone = null;
                OldArray_INT_MassPolyline = null;
                OldArray_String_MassPolygone = null;
                OldArray_String_MassPolyline = null;
                OldAllInfArrayPolygone = null;
                OldAllInfArrayPolyline = null;

                ListInfPriorityPolygone[zz] = null;
                ListInfPriorityPolyline[zz] = null;
            }
            #endregion

            // проверяем правильность итоговой карты
            return CheckingIntegrityFormat(false);
        }

        // метод создания графа по карте
        public override Graph RoutingOnTheMapGetGraf(SettingsVectorMaps CurrentConfigurationMap, bool TimePath)
        {
            // A negative MaxNodeId means the map holds no routing node ids, so no graph is built
            // and null is returned.
            if (MaxNodeId < 0)
                return null;
            // делегат для конвертирования координаты
            ConvertDataArrayToGeoCoordinates ConvertCoordinatGeo = this.cDataArrayToGeoCoordinates[(int)ProjectionMercatorFlag];
            Graph graf;
            // The second argument selects edge weights in travel time (distance divided by speed)
            // or in metres.
            GraphLoader graflol = new GraphLoader(2, TimePath);
            // Collects the converted coordinates of shape points between two nodes; they become
            // the geometry of the next edge.
            List<PointDouble> listgrafsvjazlnglat = new List<PointDouble>();
            // The abort event may be null, in which case the polling below is skipped.
            ManualResetEvent abortevent = CurrentConfigurationMap.abortDrawEvent;

            // Hold the previous point's raw map coordinates; they are converted only when a
            // distance is computed.
            double lglast = 0;
            double latlast = 0;
            int temppy;
            int temppx;
            double py;
            double px;
            int lookObject;

            int kol1, kol2;
            bool leveltart;
            int oneway;
            InfoObject tempkolInt;

            // Only one level of detail, chosen by the settings, is turned into a graph.
            int level = CurrentConfigurationMap.levelOfDetail;

            int[] TempArrayInt = IntArrayPolyline[level];
            int charObjektinTempArrayInt = CounterIntMassPolyline[level];
            // The info array is indexed by object number (i1), while the int array is indexed by
            // int offset (i).
            InfoObject[] TempArrayInf = DataInfPolyline[level];

            try
            {
                if (TimePath)
                {
                    // i steps through ints record by record, while i1 counts objects for the info
                    // array and the abort poll.
                    for (int i = 0, i1 = 0; i < charObjektinTempArrayInt; i1++)
                    {
                        // The abort event is polled every 100 objects to keep the cost of the
                        // check low.
                        if ((i1 % 100 == 0) && abortevent != null)
                            if (abortevent.WaitOne(0, false))
                                return null;

                        // Header word 1 is the point count, which also fixes the record length.
                        kol1 = TempArrayInt[i + 1];
                        kol2 = TempArrayInt[i + 2];
                        tempkolInt = TempArrayInf[i1];
                        // Header word 2 packs the road class in bits 17 to 19, a level flag in bit
                        // 20 and the one-way mode in bits 21 to 23.
                        lookObject = kol2 >> 17 & 7;
                        leveltart = ((kol2 >> 20) & 1) == 1;
                        oneway = (kol2 >> 21) & 7;
                        // Speed is looked up by road class, which has 8 possible values; in this
                        // mode an edge weight is distance divided by that speed.
                        double SpeedConectionVector = PaletteInfoArray.ArraySpeedLimit[lookObject];

                        // Only palette types marked for routing become part of the graph; the rest
                        // are skipped but still stepped over.
                        if (PaletteInfoArray.PolylinePalItems[tempkolInt.IndexObject].YesNo)
                        {
                            // elem1 is the graph index of the last node seen on this polyline and
                            // elem2 that of the current point; -1 means none.
                            int elem1 = -1, elem2 = -1;
                            // The node id block starts after the 2 * kol1 coordinate ints.
                            // Example: with kol1 = 4 the pairs occupy record offsets 8 to 15 and
                            // the ids offsets 16 to 19.
                            int itemp2 = kol1 * 2;
                            double temp3 = 0;
                            listgrafsvjazlnglat.Clear();

                            for (int j = 0; j < kol1; j++)
                            {
                                temppx = TempArrayInt[i + 8 + j * 2];
                                temppy = TempArrayInt[i + 9 + j * 2];
                                // A node id of -1 marks a shape point. Such points only add length
                                // and geometry to the current edge and never create a node.
                                lookObject = TempArrayInt[i + 8 + itemp2 + j];
                                px = temppx;
                                py = temppy;

                                // px and py become geographic coordinates, while temppx and temppy
                                // keep the raw values for AddNode and for the next step.
                                ConvertCoordinatGeo(ref px, ref py);
                                bool checkpoin;

                                if (lookObject > -1)
                                {
                                    // checkpoin reports that the node is new; only then are its
                                    // traffic points attached, so that they are not added twice.
                                    elem2 = graflol.AddNode(temppx, temppy, px, py, lookObject, out checkpoin);
                                }
                                else
                                {
                                    elem2 = -1;
                                    checkpoin = false;
                                    // Shape points before the first node are not added to any
                                    // weight or geometry, since no edge has started yet.
                                    if (elem1 > -1)
                                    {
                                        // lglast and latlast hold raw map coordinates and are
                                        // converted here just before use.
                                        ConvertCoordinatGeo(ref lglast, ref latlast);
                                        // Vincenty is called with latitude before longitude for
                                        // each point, matching the PointDouble fields filled
                                        // below.
                                        temp3 += PaletteInfoArray.Vincenty(latlast, lglast, py, px) / SpeedConectionVector;
                                        listgrafsvjazlnglat.Add(new PointDouble { Longitude = px, Latitude = py });
                                    }
                                }

                                if (checkpoin && CountIntTraffPoints > 0)
                                {
                                    // IntTraffPoints is read as triples with the node id in the
                                    // middle slot, hence the start at 1 and the step of 3.
                                    for (int k = 1; k < IntTraffPoints.Length; k += 3)
                                    {
                                        if (IntTraffPoints[k] == lookObject)
                                        {
                                            graflol.AddNodeIdInf(elem2, IntTraffPoints[k - 1], IntTraffPoints[k + 1]);
                                        }
                                    }
                                }

                                // Trace: for points A (node), s1, s2, B (node), s1 and s2 add the
                                // A-s1 and s1-s2 legs and store their coordinates; at B the s2-B
                                // leg is added and one edge A-B is created, with the summed weight
                                // and the geometry s1, s2.
                                if (elem1 > -1 && elem2 > -1)
                                {
                                    ConvertCoordinatGeo(ref lglast, ref latlast);
                                    temp3 += PaletteInfoArray.Vincenty(latlast, lglast, py, px) / SpeedConectionVector;

                                    // The accumulated weight of all shape points since the
                                    // previous node is rounded to an int, then the accumulator and
                                    // the geometry are reset.
                                    int secondelem = graflol.AddLine(elem1, elem2, Convert.ToInt32(temp3), leveltart, oneway, out checkpoin);
                                    // When AddLine reports true through checkpoin, the edge's
                                    // stored geometry is cleared before the new points are
                                    // attached.
                                    if (checkpoin)
                                        graflol.ClearLineInf(secondelem);
                                    if (listgrafsvjazlnglat.Count > 0)
                                        graflol.AddLineInf(secondelem, listgrafsvjazlnglat);
                                    listgrafsvjazlnglat.Clear();
                                    temp3 = 0;
                                }

                                // Shape points leave elem1 unchanged, so each edge always starts
                                // at the last real node.
                                if (elem2 > -1)
                                {
                                    elem1 = elem2;
                                }
                                // Shape points after the last node add to the weight and the
                                // geometry but create no edge; both are reset at the start of the
                                // next polyline.
                                lglast = temppx;
                                latlast = temppy;
                            }
                        }
                        // Step over the whole record: 8-int header plus 3 ints per point.
                        i += kol1 * 3 + 8;
                    }
                }
                else
                {
                    // Same walk as above, but weights are plain distances.
                    for (int i = 0, i1 = 0; i < charObjektinTempArrayInt; i1++)
                    {
                        // The same non-blocking abort poll as in the time branch; WaitOne(0,
                        // false) returns at once.
                        if ((i1 % 100 == 0) && abortevent != null)
                            if (abortevent.WaitOne(0, false))
                                return null;

                        kol1 = TempArrayInt[i + 1];
                        kol2 = TempArrayInt[i + 2];
                        // The distance mode does not read the road class bits, since no speed is
                        // needed.
                        leveltart = ((kol2 >> 20) & 1) == 1;
                        oneway = (kol2 >> 21) & 7;
                        tempkolInt = TempArrayInf[i1];

                        if (PaletteInfoArray.PolylinePalItems[tempkolInt.IndexObject].YesNo)
                        {
                            int elem1 = -1, elem2 = -1;
                            int itemp2 = kol1 * 2;
                            double temp3 = 0;
                            listgrafsvjazlnglat.Clear();

                            for (int j = 0; j < kol1; j++)
                            {
                                temppx = TempArrayInt[i + 8 + j * 2];
                                temppy = TempArrayInt[i + 9 + j * 2];
                                lookObject = TempArrayInt[i + 8 + itemp2 + j];
                                px = temppx;
                                py = temppy;

                                ConvertCoordinatGeo(ref px, ref py);
                                bool checkpoin;

                                if (lookObject > -1)
                                {
                                    elem2 = graflol.AddNode(temppx, temppy, px, py, lookObject, out checkpoin);
                                }
                                else
                                {
                                    elem2 = -1;
                                    checkpoin = false;
                                    if (elem1 > -1)
                                    {
                                        ConvertCoordinatGeo(ref lglast, ref latlast);
                                        // Here the leg adds its plain Vincenty distance, with no
                                        // division by speed.
                                        temp3 += PaletteInfoArray.Vincenty(latlast, lglast, py, px);
                                        listgrafsvjazlnglat.Add(new PointDouble { Longitude = px, Latitude = py });
                                    }
                                }

                                if (checkpoin && CountIntTraffPoints > 0)
                                {
                                    for (int k = 1; k < IntTraffPoints.Length; k += 3)
                                    {
                                        if (IntTraffPoints[k] == lookObject)
                                        {
                                            graflol.AddNodeIdInf(elem2, IntTraffPoints[k - 1], IntTraffPoints[k + 1]);
                                        }
                                    }
                                }

                                if (elem1 > -1 && elem2 > -1)
                                {
                                    ConvertCoordinatGeo(ref lglast, ref latlast);
                                    temp3 += PaletteInfoArray.Vincenty(latlast, lglast, py, px);

                                    // The summed distance is rounded to an int with the same
                                    // rounding rule as in the time branch.
                                    int secondelem = graflol.AddLine(elem1, elem2, Convert.ToInt32(temp3), leveltart, oneway, out checkpoin);
                                    if (checkpoin)
                                        graflol.ClearLineInf(secondelem);
                                    if (listgrafsvjazlnglat.Count > 0)
                                        graflol.AddLineInf(secondelem, listgrafsvjazlnglat);
                                    listgrafsvjazlnglat.Clear();
                                    temp3 = 0;
                                }

                                if (elem2 > -1)
                                {
                                    elem1 = elem2;
                                }
                                lglast = temppx;
                                latlast = temppy;
                            }
                        }
                        i += kol1 * 3 + 8;
                    }
                }
                // The graph is taken from the loader only after every polyline of the level has
                // been processed.
                graf = graflol.ReturnGraph();
            }
            catch
            {
                // Any exception during the build gives null, the same result as an abort.
                return null;
            }
            return graf;
        }

        // метод вычисления кратчайшего пути
        public override PointDouble[] RoutingOnTheMapDrawPath(Graph graph, double Lng1, double Lat1, double Lng2, double Lat2)
        {
            // A null graph yields null without searching.
            if (graph != null)
            {
                int firstNodeId, secondNodeId;
                // Snaps both coordinates to graph nodes and clears state from any previous search.
                graph.FindAllNodeAndResetGraph(Lng1, Lat1, out firstNodeId, Lng2, Lat2, out secondNodeId);

                // A result of 0 or less means no path exists, and null is returned.
                if (graph.AlgoritmDeikstri(firstNodeId, secondNodeId) > 0)
                {
                    // The original endpoint coordinates are passed along with the search state to
                    // build the returned point array.
                    return graph.GetMassPointPath(Lng1, Lat1, Lng2, Lat2);
                }
                return null;
            }
            return null;
        }

        // метод сохранения сетевого графа на диск
        public override void SaveGrafInFile(SettingsVectorMaps CurrentConfigurationMap, Graph graph)
        {
            // A null graph is ignored and nothing is saved.
            if (graph != null)
            {
                // Converts the map zoom into a pixel scale for saving the node positions.
                double pxperpdelegeteon = CoefficientZoom / CurrentConfigurationMap.ZoomPi;                
                // The horizontal and vertical mouse offsets from the settings are passed along
                // with the computed scale.
                graph.SaveNodeAndLine(pxperpdelegeteon, CurrentConfigurationMap.DeltaMouseX, CurrentConfigurationMap.DeltaMouseY);
            }
        }
    }
}
