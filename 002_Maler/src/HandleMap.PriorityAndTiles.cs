/*
 * Regroups each zoom level's polygon and polyline records, with their label strings, by ascending
 * palette priority, and also reprojects stored coordinates, computes a great-circle destination
 * point and clips segments against a rectangle. ChangePriority works as a counting sort: it first
 * collects the distinct priorities, then counts each group's size, turns those sizes into start
 * offsets, and finally copies every record from a snapshot into its group's slot. The per-level
 * state it reads and rewrites is the same that ValidateProjection converts:
 * LayerCounts/LayerOffsets/LayerSizes give lengths, and FirstIndexes/SecondIndexes/ThirdIndexes
 * hold the data. In ChangePriority the counting pass must finish before the copy pass, because the
 * copy pass reuses the group offsets as write cursors.
 */
using System;
using App.Loader;

namespace Maler {
    public partial class HandleMap : HandleMapAbstract {

        /// <summary>
        /// Rewrites FirstIndexes, SecondIndexes and the four text arrays in place for each zoom
        /// level so that records appear grouped by ascending priority (iw) of their palette entry,
        /// keeping their original order inside a group, then updates the lengths and returns
        /// FinalizePriority(false). Each record starts with 8 header ints: [0] is the palette code
        /// and [1] is the point count n. A polygon record is 8+2n ints long and a polyline record
        /// 8+3n.
        /// </summary>
        public override bool ChangePriority() {
            int ai, di;
            for (ai = 0; ai < 10; ai++) {
                // Ten fixed levels, one IndexedVertex per palette entry; only the first TileCount
                // (polygons) or PartCount (polylines) entries end up used as groups.
                PolygonGroups[ai] = new IndexedVertex[PaletteInfoArray.PolygonPalCount];
                for (di = 0; di < PolygonGroups[ai].Length; di++) {
                    PolygonGroups[ai][di] = new IndexedVertex();
                }
                PolylineGroups[ai] = new IndexedVertex[PaletteInfoArray.PolylinePalCount];
                for (di = 0; di < PolylineGroups[ai].Length; di++) {
                    PolylineGroups[ai][di] = new IndexedVertex();
                }
            }
            Int32 ah, ak;
            for (int pa = 0; pa < 10; pa++) {
                // ah and ak start from entry 0's priority and become the minimum and maximum, so
                // the palette must have at least one entry.
                ak = ah = PaletteInfoArray.PolygonePalItems[0].iw;
                for (int pc = 0; pc < PaletteInfoArray.PolygonPalCount; pc++) {
                    PolygonGroups[pa][pc].jj = 0;
                    PolygonGroups[pa][pc].jl = 0; // полноценное начало в биньнике
                    PolygonGroups[pa][pc].jk = 0;
                    PolygonGroups[pa][pc].jm = 0; // счетчик записей
                }
                //  определяем где максимал, а где минимал приоритет
                for (int pd = 0; pd < PaletteInfoArray.PolygonPalCount; pd++) {
                    if (ak < PaletteInfoArray.PolygonePalItems[pd].iw) ak = PaletteInfoArray.PolygonePalItems[pd].iw;
                    if (ah > PaletteInfoArray.PolygonePalItems[pd].iw) ah = PaletteInfoArray.PolygonePalItems[pd].iw;
                }
                TileCount = 0;
                // Builds the ascending list of distinct priorities in ji. Each pass stores the
                // current value and stops once it equals the maximum; otherwise it looks for the
                // smallest iw strictly above the stored one. Example: iw {3,1,3,2} gives ji =
                // 1,2,3 and TileCount = 3, so duplicate priorities collapse into one group. The
                // palette is the same for every level, so every level gets the same list.
                for (int pb = 0; pb < PaletteInfoArray.PolygonPalCount; pb++) {
                    PolygonGroups[pa][pb].ji = ah;
                    TileCount++;
                    if (ah == ak) break;
                    ah = ak;
                    for (int pd = 0; pd < PaletteInfoArray.PolygonPalCount; pd++) {
                        if ((PolygonGroups[pa][pb].ji < PaletteInfoArray.PolygonePalItems[pd].iw) &&
                                (ah > PaletteInfoArray.PolygonePalItems[pd].iw)) {
                            ah = PaletteInfoArray.PolygonePalItems[pd].iw;
                        }
                    }
                }
                //   определяем максимальный и минимальный приоритет палитры
                ak = ah = PaletteInfoArray.PolylinePalItems[0].iw;
                for (int pc = 0; pc < PaletteInfoArray.PolylinePalCount; pc++) {
                    PolylineGroups[pa][pc].jj = 0;
                    PolylineGroups[pa][pc].jl = 0;
                    PolylineGroups[pa][pc].jk = 0;
                    PolylineGroups[pa][pc].jm = 0;
                }
                for (int pd = 0; pd < PaletteInfoArray.PolylinePalCount; pd++) {
                    if (ak < PaletteInfoArray.PolylinePalItems[pd].iw) ak = PaletteInfoArray.PolylinePalItems[pd].iw;
                    if (ah > PaletteInfoArray.PolylinePalItems[pd].iw) ah = PaletteInfoArray.PolylinePalItems[pd].iw;
                }
                // Same distinct-priority scan for the polyline palette, counted in PartCount.
                PartCount = 0;
                //берем наименьший приоритет палитры
                for (int pb = 0; pb < PaletteInfoArray.PolylinePalCount; pb++) {
                    PolylineGroups[pa][pb].ji = ah;
                    PartCount++;
                    //если он равен максимальному, то заканчиваем поиски по палитре
                    if (ah == ak) break;
                    ah = ak;
                    for (int pd = 0; pd < PaletteInfoArray.PolylinePalCount; pd++) {
                        if ((PolylineGroups[pa][pb].ji < PaletteInfoArray.PolylinePalItems[pd].iw) &&
                                (ah > PaletteInfoArray.PolylinePalItems[pd].iw)) {
                            ah = PaletteInfoArray.PolylinePalItems[pd].iw;
                        }
                    }
                }
            }
            //выделяем место под таблицу приоритетов карт
            // индексы вспомогательных массивов показывают в какой позиции расположен
            //объект с заданным приоритетом
            for (int pe = 0; pe <= MaxZoomLevel; pe++) {
                int qm = LayerCounts[pe], qn = LayerOffsets[pe];
                var pv = FirstIndexes[pe];
                var pw = SecondIndexes[pe];
                int pf, ph, pj, pk;
                // Counting pass: jj sums the ints of each priority group and jk counts its
                // records. A code that is not found in the palette falls back to the last palette
                // entry, both here and in the copy pass, so both passes place every record in the
                // same group.
                for (int pg = 0; pg < qm;) {
                    pj = pv[pg];
                    pk = pv[pg + 1];
                    if (PaletteInfoArray.BinarySearchCode(PaletteInfoArray.PolygonePalItems, PaletteInfoArray.PolygonPalCount,
                            pj, out pf) == false) pf = PaletteInfoArray.PolygonPalCount - 1;
                    FindPolygonIndex(PolygonGroups[pe], TileCount, PaletteInfoArray.PolygonePalItems[pf].iw,
                        out ph);
                    PolygonGroups[pe][ph].jj += 8 + pk * 2;
                    PolygonGroups[pe][ph].jk++;
                    // Steps over the whole record: 8 header ints plus an x,y pair per point.
                    pg += pk * 2 + 8;
                }
                for (int pg = 0; pg < qn;) {
                    pj = pw[pg];
                    pk = pw[pg + 1];
                    if (PaletteInfoArray.BinarySearchCode(PaletteInfoArray.PolylinePalItems, PaletteInfoArray.PolylinePalCount,
                            pj, out pf) == false) pf = PaletteInfoArray.PolylinePalCount - 1;
                    FindPolygonIndex(PolylineGroups[pe], PartCount, PaletteInfoArray.PolylinePalItems[pf].iw,
                        out ph);
                    // Polyline records take 3 ints per point, so they step by 8+3n instead of
                    // 8+2n.
                    PolylineGroups[pe][ph].jj += 8 + pk * 3;
                    PolylineGroups[pe][ph].jk++;
                    pg += pk * 3 + 8;
                }
            }
            //  расчет смещений и количества записей
            for (int xxx = 0; xxx < 10; xxx++) {
                PolygonGroups[xxx][0].jl = 0;
                PolygonGroups[xxx][0].jm = 0;
                for (int pd, pb = 0; pb + 1 < TileCount; pb++) {
                    pd = pb + 1;
                    PolygonGroups[xxx][pd].jm = PolygonGroups[xxx][pb].jm + PolygonGroups[xxx][pb].jk;
                    PolygonGroups[xxx][pd].jl = PolygonGroups[xxx][pb].jl + PolygonGroups[xxx][pb].jj;
                }
                PolylineGroups[xxx][0].jl = 0;
                PolylineGroups[xxx][0].jm = 0;
                for (int pd, pb = 0; pb + 1 < PartCount; pb++) {
                    pd = pb + 1;
                    PolylineGroups[xxx][pd].jm = PolylineGroups[xxx][pb].jm + PolylineGroups[xxx][pb].jk;
                    PolylineGroups[xxx][pd].jl = PolylineGroups[xxx][pb].jl + PolylineGroups[xxx][pb].jj;
                }
            }
            // переразбивка базы карт на map-таблицы
            var su = new int[10][];
            var v = new int[10][];
            var x = new string[10][];
            var ac = new string[10][];
            var ag = new string[10][];
            var aj = new string[10][];
            // выделяем промежуточное временное хранилище массивов полигонов с признаками цвета b линиям
            for (int xx = 0; xx < 10; xx++) {
                // под каждый массив выделяем память
                if (LayerCounts[xx] != 0) {
                    su[xx] = new Int32[LayerCounts[xx]];
                    Array.Copy(FirstIndexes[xx], su[xx], LayerCounts[xx]);
                }
                else {
                    su[xx] = null;
                }
                if (TypeIds[xx] != 0) {
                    x[xx] = new String[TypeIds[xx]];
                    ag[xx] = new String[TypeIds[xx]];
                    Array.Copy(LabelTexts[xx], x[xx], TypeIds[xx]);
                    Array.Copy(ExtraTexts[xx], ag[xx], TypeIds[xx]);
                }
                else {
                    x[xx] = null;
                    ag[xx] = null;
                }
                if (LayerOffsets[xx] != 0) {
                    v[xx] = new Int32[LayerOffsets[xx]];
                    Array.Copy(SecondIndexes[xx], v[xx], LayerOffsets[xx]);
                }
                else {
                    v[xx] = null;
                }
                if (SubtypeIds[xx] != 0) {
                    ac[xx] = new String[SubtypeIds[xx]];
                    aj[xx] = new String[SubtypeIds[xx]];
                    Array.Copy(NameTexts[xx], ac[xx], SubtypeIds[xx]);
                    Array.Copy(ClassTexts[xx], aj[xx], SubtypeIds[xx]);
                }
                else {
                    ac[xx] = null;
                    aj[xx] = null;
                }
                GroupCounts[xx] = 0;
            }
            //  загрузка
            for (int pc, ph, pb = 0; pb <= MaxZoomLevel; pb++) {
                Int32 pd = 0;
                Int32 qa, qb, qc, qf, qg;
                int pn = LayerCounts[pb], po = LayerOffsets[pb];
                var pe = FirstIndexes[pb];
                var qd = SecondIndexes[pb];
                var ql = LabelTexts[pb];
                var qh = ExtraTexts[pb];
                for (ai = 0; ai < pn;) {
                    qf = su[pb][ai];
                    qg = su[pb][ai + 1];
                    if (PaletteInfoArray.BinarySearchCode(PaletteInfoArray.PolygonePalItems, PaletteInfoArray.PolygonPalCount,
                            qf, out qc) == false) qc = PaletteInfoArray.PolygonPalCount - 1;
                    FindPolygonIndex(PolygonGroups[pb], TileCount, PaletteInfoArray.PolygonePalItems[qc].iw,
                        out pc);
                    qa = PolygonGroups[pb][pc].jl;
                    qb = PolygonGroups[pb][pc].jm;

                    // FindSplitIndex receives the group cursor, the destination buffer, the
                    // snapshot and the record start, and the point pairs are then written from the
                    // position it returns.
                    qa = FindSplitIndex(qa, pe, su[pb], ai);
                    for (qc = 0; qc < qg; qc++) {
                        pe[qa] = su[pb][ai + 8 + qc * 2];
                        qa++;
                        pe[qa] = su[pb][ai + 9 + qc * 2];
                        qa++;
                    }
                    // pd counts records in their original order, so the pd-th snapshot strings
                    // belong to this record and move to its new record index qb; an empty string
                    // is stored as "".
                    if (x[pb][pd].Length > 0) ql[qb] = x[pb][pd];
                    else ql[qb] = "";
                    if (ag[pb][pd].Length > 0) qh[qb] = ag[pb][pd];
                    else qh[qb] = "";
                    qb++; // пока одинаковая запись в названий и атр
                    PolygonGroups[pb][pc].jl = qa;
                    PolygonGroups[pb][pc].jm = qb;
                    ai += qg * 2 + 8;
                    pd++;
                }
                //Linii
                pd = 0; // будет расходиться
                var qk = NameTexts[pb];
                var qi = ClassTexts[pb];
                for (ai = 0; ai < po;) {
                    qf = v[pb][ai];
                    qg = v[pb][ai + 1];
                    if (PaletteInfoArray.BinarySearchCode(PaletteInfoArray.PolylinePalItems, PaletteInfoArray.PolylinePalCount,
                            qf, out qc) == false) qc = PaletteInfoArray.PolylinePalCount - 1;
                    FindPolygonIndex(PolylineGroups[pb], PartCount, PaletteInfoArray.PolylinePalItems[qc].iw,
                        out ph);
                    qa = PolylineGroups[pb][ph].jl;
                    qb = PolylineGroups[pb][ph].jm;
                    qa = FindSplitIndex(qa, qd, v[pb], ai);
                    // After the header, a polyline record holds 2n coordinate ints and then n
                    // extra ints, and both blocks are copied in that order.
                    for (qc = 0; qc < qg; qc++) {
                        qd[qa] = v[pb][ai + 8 + qc * 2];
                        qa++;
                        qd[qa] = v[pb][ai + 9 + qc * 2];
                        qa++;
                    }
                    for (qc = 0; qc < qg; qc++) {
                        qd[qa] = v[pb][ai + 8 + qc + qg * 2];
                        qa++;
                    }
                    if (ac[pb][pd].Length > 0) qk[qb] = ac[pb][pd];
                    else qk[qb] = "";
                    if (aj[pb][pd].Length > 0) qi[qb] = aj[pb][pd];
                    else qi[qb] = "";
                    qb++;
                    PolylineGroups[pb][ph].jl = qa;
                    PolylineGroups[pb][ph].jm = qb;
                    ai += qg * 3 + 8;
                    pd++;
                }
            }
            // Once the copy pass has finished, the last group's cursor sits at the end of its
            // level's data, so its jl is the level's total int length and its jm the total record
            // count; these become the new lengths.
            for (int pa = 0; pa < 10; pa++) {
                LayerCounts[pa] = PolygonGroups[pa][TileCount - 1].jl;
                TypeIds[pa] = PolygonGroups[pa][TileCount - 1].jm;
                LayerOffsets[pa] = PolylineGroups[pa][PartCount - 1].jl;
                SubtypeIds[pa] = PolylineGroups[pa][PartCount - 1].jm;
            }
            // Drops the snapshots and group tables, which are rebuilt on the next call.
            for (int pa = 0; pa < 10; pa++) {
                su[pa] = null;
                v[pa] = null;
                x[pa] = null;
                ac[pa] = null;
                ag[pa] = null;
                aj[pa] = null;
                PolygonGroups[pa] = null;
                PolylineGroups[pa] = null;
            }
            return FinalizePriority(false);
        }
        /// <summary>
        /// Normalizes the latitude/longitude pair and then projects it; of the parameters, only dc,
        /// ab, ac, df and Ba are passed on to ConvertToProjection.
        /// </summary>
        internal override void ConvertProjectedCoords(ref double pg1, ref double pr1, Int32 dc,
            double ab, double ac, double dx, double de, double df, VectorMapProjection Ba) {
            NormalizeLatLng(ref pg1, ref pr1);
            ConvertToProjection(ref pg1, ref pr1, dc, ab, ac, df, Ba);
        }
        /// <summary>
        /// Converts every stored coordinate in place for levels 0..MaxZoomLevel, then records Ba
        /// and cw as the current projection and flags, calls IsValidCoordinate(ab), clears caches
        /// and returns true. Results are cast to Int32, which truncates toward zero, so fractional
        /// parts are lost. This method's dc, dd and de arrive in ConvertProjectedCoords as dx, de
        /// and df.
        /// </summary>
        internal override bool ValidateProjection(int cw, double ab, double ac, double dc, double dd, double de,
            VectorMapProjection Ba) {
            for (int i = 0; i <= MaxZoomLevel; i++) {
                int PolygNum = LayerCounts[i], TLenPolyg = LayerOffsets[i], PolyLineNum = LayerSizes[i];
                var PolygBuf = FirstIndexes[i];
                var PolyLineBuf = SecondIndexes[i];
                var txtLin = ThirdIndexes[i];
                // полигоны
                for (int q = 0; q < PolygNum;) {
                    int n = PolygBuf[q + 1];
                    // Header slots 4–7 hold two coordinate pairs, which are converted like
                    // ordinary points.
                    double x1 = PolygBuf[q + 4], y1 = PolygBuf[q + 5], x2 = PolygBuf[q + 6], y2 = PolygBuf[q + 7];
                    ConvertProjectedCoords(ref x1, ref y1, cw, ab, ac, dc, dd, de, Ba);
                    ConvertProjectedCoords(ref x2, ref y2, cw, ab, ac, dc, dd, de, Ba);
                    PolygBuf[q + 4] = (Int32)x1;
                    PolygBuf[q + 5] = (Int32)y1;
                    PolygBuf[q + 6] = (Int32)x2;
                    PolygBuf[q + 7] = (Int32)y2;
                    for (int k = 0; k < n; k++) {
                        double x = PolygBuf[q + 8 + k * 2], y = PolygBuf[q + 9 + k * 2];
                        ConvertProjectedCoords(ref x, ref y, cw, ab, ac, dc, dd, de, Ba);
                        PolygBuf[q + 8 + k * 2] = (Int32)x;
                        PolygBuf[q + 9 + k * 2] = (Int32)y;
                    }
                    q += n * 2 + 8;
                }
                //полилинии
                for (int q = 0; q < TLenPolyg;) {
                    int n = PolyLineBuf[q + 1];
                    double x1 = PolyLineBuf[q + 4], y1 = PolyLineBuf[q + 5], x2 = PolyLineBuf[q + 6], y2 = PolyLineBuf[q + 7];
                    ConvertProjectedCoords(ref x1, ref y1, cw, ab, ac, dc, dd, de, Ba);
                    ConvertProjectedCoords(ref x2, ref y2, cw, ab, ac, dc, dd, de, Ba);
                    PolyLineBuf[q + 4] = (Int32)x1;
                    PolyLineBuf[q + 5] = (Int32)y1;
                    PolyLineBuf[q + 6] = (Int32)x2;
                    PolyLineBuf[q + 7] = (Int32)y2;
                    for (int k = 0; k < n; k++) {
                        double x = PolyLineBuf[q + 8 + k * 2], y = PolyLineBuf[q + 9 + k * 2];
                        ConvertProjectedCoords(ref x, ref y, cw, ab, ac, dc, dd, de, Ba);
                        PolyLineBuf[q + 8 + k * 2] = (Int32)x;
                        PolyLineBuf[q + 9 + k * 2] = (Int32)y;
                    }
                    q += n * 3 + 8;
                }
                // Text records are a fixed 10 ints long, with coordinate pairs at offsets 4–5, 6–7
                // and 8–9.
                for (int q = 0; q < PolyLineNum; q += 10) {
                    double x1 = txtLin[q + 4], y1 = txtLin[q + 5], x2 = txtLin[q + 6], y2 = txtLin[q + 7];
                    ConvertProjectedCoords(ref x1, ref y1, cw, ab, ac, dc, dd, de, Ba);
                    ConvertProjectedCoords(ref x2, ref y2, cw, ab, ac, dc, dd, de, Ba);
                    txtLin[q + 4] = (Int32)x1;
                    txtLin[q + 5] = (Int32)y1;
                    txtLin[q + 6] = (Int32)x2;
                    txtLin[q + 7] = (Int32)y2;
                    double x = txtLin[q + 8], y = txtLin[q + 9];
                    ConvertProjectedCoords(ref x, ref y, cw, ab, ac, dc, dd, de, Ba);
                    txtLin[q + 8] = (Int32)x;
                    txtLin[q + 9] = (Int32)y;
                }
            }
            DefaultProjection = Ba;
            DrawFlags = cw;
            IsValidCoordinate(ab);
            ClearCaches();
            return true;
        }
        /// <summary>
        /// Computes a great-circle destination point: start latitude dx and longitude ac are in
        /// degrees, dd is the bearing and goes into the trig functions directly, so it is taken in
        /// radians. The quotient dc / DegreeFactor serves as the angular distance in radians. The
        /// output is BufX = latitude and BufY = longitude in degrees, and longitude is not wrapped
        /// into ±180. Example: dd = 0 from latitude 0 gives phi1 = dd1, and longitude is unchanged
        /// because sin(0) = 0.
        /// </summary>
        internal override void GeneralBufferTransformation(double dx, double ac,
            double dc, double dd, out double BufX, out double BufY) {
            // пересчёт координат точки по расстоянию и азимуту
            double PhiR = Math.PI / 180.0 * dx;
            double LambdaR = Math.PI / 180.0 * ac;
            double dd1 = dc / PaletteInfoArray.DegreeFactor;
            double phi1 = Math.Asin(Math.Sin(PhiR) * Math.Cos(dd1) + Math.Cos(PhiR) * Math.Sin(dd1) *
                    Math.Cos(dd));
            double lambda1 = LambdaR + Math.Atan2(Math.Sin(dd) * Math.Sin(dd1) * Math.Cos(PhiR),
                    Math.Cos(dd1) - Math.Sin(PhiR) * Math.Sin(phi1));

            BufX = 180.0 / Math.PI * phi1;
            BufY = 180.0 / Math.PI * lambda1;
        }
        /// <summary>
        /// Cohen–Sutherland outcode: bit 1 means left of mnx, 2 right of mxx, 4 below mny, 8 above
        /// mxy; 0 means inside, with the edges counted as inside. Example: x &lt; mnx and y &gt;
        /// mxy gives 1|8 = 9.
        /// </summary>
        internal override int CalculateTileIndex(long mnx, long mny, long mxx, long mxy, double x, double y) {
            int s = x < mnx ? 1 : 0;
            if (x > mxx) s = s | 2;
            if (y < mny) s = s | 4;
            if (y > mxy) s = s | 8;
            return s;
        }
        /// <summary>
        /// Cohen–Sutherland segment clipping: it returns -1 when the segment lies wholly outside
        /// the rectangle and 0 when some part lies inside. The clipped endpoints exist only in the
        /// value parameters and are not passed back.
        /// </summary>
        internal override int CalculateTileIndexExtended(long mnx, long mny, long mxx, long mxy, double x0, double y0, double x1, double y1) {
            int a = CalculateTileIndex(mnx, mny, mxx, mxy, x0, y0);
            int c = CalculateTileIndex(mnx, mny, mxx, mxy, x1, y1);
            while ((a | c) != 0) {
                // отбрасывание тривиальных случаев
                if ((a & c) != 0) {
                    return -1; // выход за пределы
                }
                // Picks an endpoint that is outside, preferring the first one.
                int a1 = a != 0 ? a : c;
                double x = a != 0 ? x0 : x1, y = a != 0 ? y0 : y1;
                // The endpoint slides along the line onto the edge. The divisor cannot be zero:
                // the other endpoint lacks this bit, so its x lies on the other side of the edge.
                // One pass may clip against both an x edge and a y edge, and the y clip starts
                // from the point already moved.
                if ((a1 & 1) != 0) {
                    y += (y0 - y1) * (mnx - x) / (x0 - x1);
                    x = mnx;
                }
                else if ((a1 & 2) != 0) {
                    y += (y0 - y1) * (mxx - x) / (x0 - x1);
                    x = mxx;
                }
                if ((a1 & 4) != 0) {
                    x += (x0 - x1) * (mny - y) / (y0 - y1);
                    y = mny;
                }
                else if ((a1 & 8) != 0) {
                    x += (x0 - x1) * (mxy - y) / (y0 - y1);
                    y = mxy;
                }
                // The moved endpoint's outcode is recomputed and the loop repeats. Example: with a
                // window of 0..10 and the segment (−5,5)–(5,5), a = 1 and c = 0; y gains 0 and x
                // becomes 0, so a becomes 0 and the result is 0.
                if (a1 == a) {
                    // точка (x0, y0) стала видимой
                    x0 = x;
                    y0 = y;
                    a = CalculateTileIndex(mnx, mny, mxx, mxy, x0, y0);
                }
                else {
                    //точка (x1, y1) стала видимой
                    x1 = x;
                    y1 = y;
                    c = CalculateTileIndex(mnx, mny, mxx, mxy, x1, y1);
                }
            }
            // отрезок ((x0, y0), (x1, y1)) лежит в окне
            return 0;
        }
    }
}
