/*
 * Renders the polyline and polygon layers of the vector map onto a Graphics surface at the current
 * level of detail. The same pass collects one label-placement record per drawn object into lists
 * the caller supplies. Both methods walk a flat int array, one record per object: point count at
 * offset 1, world bounding box at offsets 4–7, and x,y pairs from offset 8. These records pair
 * index for index with a string array and an InfoObject array. An object is handled only if its
 * palette zoom threshold allows it and its box meets at least one of two world-space windows.
 * Points reach the screen by dividing by zoom and adding the mouse offset, and each method polls
 * the abort delegate every 100 objects, returning false on abort and true when finished.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Security.Cryptography;

namespace Maler
{
    public partial class VectorMap : VectorMapAbstract
    {

        /// <summary>
        /// Draws every visible polyline in up to two passes and appends a DinamicTextObj for each
        /// object that passes the zoom and window tests; the caller's list may hold a partial set
        /// if the method returns false on abort.
        /// </summary>
        internal override bool DrawPolyLine(Graphics grBack, int ZoomInput, int ZoomInputText, double zoom, SettingsVectorMaps CurrentConfigurationMap, List<DinamicTextObj> DinamicTempMassLine, long u11x, long u12x, long u11y, long u12y, long u21x, long u22x, long u21y, long u22y, int IndexSelectPolyline)
        {
            // An externally supplied abort delegate takes precedence; otherwise the
            // configuration's manual-event check decides when drawing stops.
            AbortDelegate onAbort = CurrentConfigurationMap.ExternalAbortDelegate != null ? CurrentConfigurationMap.ExternalAbortDelegate : new AbortDelegate(CurrentConfigurationMap.AbortByManualEvent);
            // The level of detail picks which set of parallel arrays (ints, strings, object info,
            // used length) is read for the whole call.
            int IndexUrovnMass = CurrentConfigurationMap.levelOfDetail;
            int OsnovnScvigX=CurrentConfigurationMap.DeltaMouseX;
            int OsnovnScvigY=CurrentConfigurationMap.DeltaMouseY;
            int[] IntMass = IntArrayPolyline[IndexUrovnMass];
            string[] StringMass = StringArrayPolyline[IndexUrovnMass];
            InfoObject[] DataInf = DataInfPolyline[IndexUrovnMass];
            // Only the first CountInIIndexInt entries of IntMass are records; the loop stops there
            // even if the array is longer.
            int CountInIIndexInt = CounterIntMassPolyline[IndexUrovnMass];
            // One pen is reused for every object, so color, width and dash style are reset before
            // each stroke.
            Pen DrawPen = new Pen(Color.Black, 1);
            DrawPen.StartCap = LineCap.Round;
            DrawPen.EndCap = LineCap.Round;
            string ReadString=string.Empty;
            // Holds the squared pixel width of the current label so it can be compared with
            // squared segment lengths without a square root.
            float minDlinatexta=0;
            // Dash pattern used whenever the palette asks for DashStyle.Custom: 6 units drawn, 6
            // units gap.
            float[] LeterDrawPattern ={6,6};

            // π/2, used as the text angle for vertical segments where the arctangent would divide
            // by zero.
            float FloatAddRadTomenila = (float)Math.PI / 2;
            float FloatNapravTeksta = 0.0f;

            // jjj is the record's offset in IntMass and iii the object index into the string and
            // info arrays; every branch advances both, so they stay in step.
            for (int jjj = 0, iii = 0; jjj < CountInIIndexInt;)
            {
                // The abort check runs only when iii is a multiple of 100, including the very
                // first object.
                if (iii % 100 == 0)
                {
                    if (onAbort())
                        return false;
                }

                // Number of points in this polyline; it gives the segment count (points minus one)
                // and the record stride.
                int CountStringObj = IntMass[jjj + 1];
                InfoObject InfoLocal = DataInf[iii];
                PaletteInfo PalitraInst = PaletteInfoArray.PolylinePalItems[InfoLocal.IndexObject];
                // Objects whose palette zoom threshold exceeds the current zoom level are skipped
                // entirely, with no stroke and no label record.
                if (PalitraInst.ZoomType <= ZoomInput)
                {
                    //Получим габариты объекта
                    int XminObject = IntMass[jjj + 4];
                    int YminObject = IntMass[jjj + 5];
                    int XmaxObject = IntMass[jjj + 6];
                    int YmaxObject = IntMass[jjj + 7];
                    // Inclusive bounding-box overlap test against window 1 or window 2, both in
                    // world coordinates; a box touching an edge counts as visible.
                    if ((u11x <= XmaxObject && XminObject <= u12x && u11y <= YmaxObject && YminObject <= u12y) ||
                        (u21x <= XmaxObject && XminObject <= u22x && u21y <= YmaxObject && YminObject <= u22y))
                    {

                        // The record keeps the record offset, object index and palette index so
                        // the second pass can find the object again.
                        DinamicTextObj DinamicTempLine = new DinamicTextObj(jjj, iii, InfoLocal.IndexObject);

                        // A second, narrower stroke is needed only when the outer width exceeds
                        // the inner width by more than one pixel and the main stroke is drawn at
                        // all.
                        DinamicTempLine.ObjectTooEnable = (((PalitraInst.Width - PalitraInst.WidthToo) > 1) && (PalitraInst.UseSlopeCenter == true));
                        //Проверка линии
                        DrawPen.Color = (IndexSelectPolyline == iii) ? Color.Red : PalitraInst.Color;// object
                        DrawPen.Width = (float)PalitraInst.Width;

                        // The dash style comes from the palette and is overridden by the fixed 6/6
                        // pattern only for Custom.
                        DrawPen.DashStyle = PalitraInst.TypeLine;
                        if (PalitraInst.TypeLine == DashStyle.Custom)
                            DrawPen.DashPattern = LeterDrawPattern;

                        // Labels appear only when the text zoom is strictly greater than the
                        // palette's text threshold.
                        if (ZoomInputText > PalitraInst.ZoomText)
                        {
                            ReadString = StringMass[iii];

                            if (ReadString.Length > 0)
                            {
                                // A positive indexTextBox drops that many leading characters from
                                // the label, e.g. a 10-character string with indexTextBox 3 keeps
                                // its last 7.
                                if (InfoLocal.indexTextBox > 0)
                                {
                                    ReadString = ReadString.Remove(0, InfoLocal.indexTextBox);
                                }
                                Font DrawFont = PaletteInfoArray.PolylinePalItems[InfoLocal.IndexObject].font;
                                SizeF SizeStringTeksta = grBack.MeasureString(ReadString, DrawFont);

                                // Squared width: a 50-pixel label needs a segment whose squared
                                // length exceeds 2500.
                                minDlinatexta = SizeStringTeksta.Width * SizeStringTeksta.Width;

                                DinamicTempLine.printString = ReadString;

                                // One slot per segment, so CountStringObj − 1 slots can hold a
                                // candidate from every segment without overflowing.
                                DinamicTempLine.PointerTextInfo = new InfoText[CountStringObj - 1];
                                DinamicTempLine.CounterPointText = 0;

                                DinamicTempLine.font = DrawFont;
                                DinamicTempLine.Sz = SizeStringTeksta;
                            }
                        }

                        // The first vertex sits right after the 8-int header.
                        int ux1x = IntMass[jjj + 8];
                        int uy1y = IntMass[jjj + 9];

                        // Cohen–Sutherland style outcode for window 1: bit 1 left of the window,
                        // bit 4 at or right of its right edge, bit 2 below its minimum y, bit 8 at
                        // or past its maximum y.
                        int CounterFlag =  0;
                        if (ux1x < u11x) CounterFlag |= 1; else if (ux1x >= u12x) CounterFlag |=  4;
                        if (uy1y < u11y) CounterFlag |=  2; else if (uy1y >= u12y) CounterFlag |=  8;
                        // Same outcode against window 2, so a segment can be kept if it may cross
                        // either window.
                        int CounterFlag1 = 0;
                        if (ux1x < u21x) CounterFlag1 |= 1; else if (ux1x >= u22x) CounterFlag1 |= 4;
                        if (uy1y < u21y) CounterFlag1 |= 2; else if (uy1y >= u22y) CounterFlag1 |= 8;

                        // Conversion to screen happens after the outcodes because the windows are
                        // in world units, e.g. x 1000 at zoom 4 with shift 20 becomes 270.
                        ux1x = (int)(ux1x / zoom) + OsnovnScvigX;
                        uy1y = (int)(uy1y / zoom) + OsnovnScvigY;
                        // Walks segments from vertex ii−1 (held in ux1x,uy1y) to vertex ii.
                        for (int ii = 1; ii < CountStringObj; ii++)
                        {
                            int ux2x = IntMass[jjj + 8 + ii * 2];
                            int uy2y = IntMass[jjj + 9 + ii * 2];

                            int CounterFlag2 = 0;
                            if (ux2x < u11x) CounterFlag2 |= 1; else if (ux2x >= u12x) CounterFlag2 |= 4;
                            if (uy2y < u11y) CounterFlag2 |= 2; else if (uy2y >= u12y) CounterFlag2 |= 8;

                            int CounterFlag3 = 0;
                            if (ux2x < u21x) CounterFlag3 |= 1; else if (ux2x >= u22x) CounterFlag3 |= 4;
                            if (uy2y < u21y) CounterFlag3 |= 2; else if (uy2y >= u22y) CounterFlag3 |= 8;

                            ux2x = (int)(ux2x / zoom) + OsnovnScvigX;
                            uy2y = (int)(uy2y / zoom) + OsnovnScvigY;
                            // A segment is rejected only when, for both windows, its two endpoints
                            // share an outside bit, meaning it lies wholly beyond one edge of each
                            // window.
                            if ((CounterFlag & CounterFlag2) == 0 || (CounterFlag1 & CounterFlag3) == 0)
                            {
                                // A segment is drawn if it spans more than 2 screen pixels in x or
                                // y, or it is the last segment, or either endpoint is outside both
                                // windows. From (100,100), a next point (101,101) inside a window
                                // is skipped and the start stays put; a following (103,100) gives
                                // dx 3 and draws (100,100)–(103,100).
                                if (Math.Abs(ux2x - ux1x) > 2 || Math.Abs(uy2y - uy1y) > 2 || ii == (CountStringObj - 1) ||
                                    ((CounterFlag2 != 0 && CounterFlag3 != 0) || (CounterFlag != 0 && CounterFlag1 != 0)))
                                {

                                    // With UseSlopeCenter off the outline is not stroked, but
                                    // label candidates are still gathered below.
                                    if (PalitraInst.UseSlopeCenter)
                                    {
                                        grBack.DrawLine(DrawPen, ux1x, uy1y, ux2x, uy2y);
                                    }
                                    // PointerTextInfo is non-null only when this object has a
                                    // label to place.
                                    if (DinamicTempLine.PointerTextInfo != null)
                                    {
                                        int DeltaY = uy2y - uy1y;
                                        int DeltaX = ux2x - ux1x;
                                        // Squared segment length in screen pixels, compared with
                                        // the squared label width.
                                        int DlinaOtrezka = DeltaX * DeltaX + DeltaY * DeltaY;
                                        if (minDlinatexta < DlinaOtrezka)
                                        {
                                            // Atan keeps the angle within −π/2..π/2 in radians
                                            // whatever the segment direction, so left-to-right and
                                            // right-to-left segments give the same angle.
                                            if (DeltaX != 0) FloatNapravTeksta = (float)Math.Atan((double)DeltaY / (double)DeltaX);
                                            else FloatNapravTeksta= DeltaY >= 0 ? FloatAddRadTomenila : -FloatAddRadTomenila;

                                            DinamicTempLine.PointerTextInfo[DinamicTempLine.CounterPointText].angleTheText = FloatNapravTeksta;
                                            // The candidate anchor is the segment midpoint, with
                                            // integer division truncating half pixels.
                                            DinamicTempLine.PointerTextInfo[DinamicTempLine.CounterPointText].x0 = (ux2x + ux1x) / 2;
                                            DinamicTempLine.PointerTextInfo[DinamicTempLine.CounterPointText].y0 = (uy2y + uy1y) / 2;
                                            DinamicTempLine.PointerTextInfo[DinamicTempLine.CounterPointText].DlinaText = DlinaOtrezka;
                                            // At most one candidate per segment, so the counter
                                            // never exceeds the slots allocated above.
                                            DinamicTempLine.CounterPointText++;


                                        }
                                    }
                                    // The start point moves only when a segment is accepted, so
                                    // runs of tiny steps merge into one longer stroke from the
                                    // last accepted point.
                                    ux1x = ux2x;
                                    uy1y = uy2y;
                                }
                            }
                            else
                            {
                                // After a rejected segment the next one starts from its far end,
                                // since nothing was drawn between them.
                                ux1x = ux2x;
                                uy1y = uy2y;
                            }
                            // Outcodes roll forward to the current end point on every iteration,
                            // whether or not the start point moved.
                            CounterFlag = CounterFlag2;
                            CounterFlag1 = CounterFlag3;
                        }

                        // The record keeps the character offset that was stripped from the label.
                        DinamicTempLine.indexTextBox = InfoLocal.indexTextBox;
                        DinamicTempMassLine.Add(DinamicTempLine);
                        // Polyline records advance by 3 × point count + 8 ints; the same stride is
                        // used in every branch so jjj always lands on the next header.
                        jjj += 3 * CountStringObj + 8;
                        iii++;
                    }
                    else
                    {
                        jjj += 3 * CountStringObj + 8;
                        iii++;
                    }
                }
                else
                {
                    jjj += 3 * CountStringObj + 8;
                    iii++;
                }
            }
            // Second pass runs only after every first stroke exists, so inner strokes lie on top
            // of all outer strokes rather than being covered by later objects' wider ones.
            for (int iii = 0; iii < DinamicTempMassLine.Count; iii++)
            {
                if (iii % 100 == 0)
                {
                    if (onAbort())
                        return false;
                }

                DinamicTextObj DinamicTempLine = DinamicTempMassLine[iii];
                // Only records flagged in the first pass get the narrower stroke.
                if (DinamicTempMassLine[iii].ObjectTooEnable)
                {
                    // The second pass reads back the record offset (CountIOnbj) and object index
                    // (CountStringObj) stored when the record was created.
                    int jj = DinamicTempLine.CountIOnbj;
                    int index2 = DinamicTempLine.CountStringObj;
                    int CountStringObj = IntMass[jj + 1];
                    InfoObject InfoLocal = DataInf[index2];
                    PaletteInfo PalitraInst = PaletteInfoArray.PolylinePalItems[DinamicTempLine.IndexObject];
                    // Inner stroke uses the palette's second width, color and dash style; the
                    // selected object is again red.
                    DrawPen.Width = (float)PalitraInst.WidthToo;
                    DrawPen.Color = (IndexSelectPolyline == index2) ? Color.Red : PalitraInst.TooColor;// object
                    DrawPen.DashStyle = PalitraInst.TooTypeLine;
                    if (PalitraInst.TooTypeLine == DashStyle.Custom)
                        DrawPen.DashPattern = LeterDrawPattern;
                    // Clipping and thinning repeat the first pass exactly, so both strokes follow
                    // the same simplified path; no label data is gathered here.
                    int ux1x = IntMass[jj + 8];
                    int uy1y = IntMass[jj + 9];

                    int CounterFlag = 0;
                    if (ux1x < u11x) CounterFlag |= 1; else if (ux1x >= u12x) CounterFlag |= 4;
                    if (uy1y < u11y) CounterFlag |= 2; else if (uy1y >= u12y) CounterFlag |= 8;
                    int CounterFlag1 = 0;
                    if (ux1x < u21x) CounterFlag1 |= 1; else if (ux1x >= u22x) CounterFlag1 |= 4;
                    if (uy1y < u21y) CounterFlag1 |= 2; else if (uy1y >= u22y) CounterFlag1 |= 8;

                    ux1x = (int)(ux1x / zoom) + OsnovnScvigX;
                    uy1y = (int)(uy1y / zoom) + OsnovnScvigY;
                    for (int ii = 1; ii < CountStringObj; ii++)
                    {
                        int ux2x = IntMass[jj + 8 + ii * 2];
                        int uy2y = IntMass[jj + 9 + ii * 2];

                        int CounterFlag2 = 0;
                        if (ux2x < u11x) CounterFlag2 |= 1; else if (ux2x >= u12x) CounterFlag2 |= 4;
                        if (uy2y < u11y) CounterFlag2 |= 2; else if (uy2y >= u12y) CounterFlag2 |= 8;

                        int CounterFlag3 = 0;
                        if (ux2x < u21x) CounterFlag3 |= 1; else if (ux2x >= u22x) CounterFlag3 |= 4;
                        if (uy2y < u21y) CounterFlag3 |= 2; else if (uy2y >= u22y) CounterFlag3 |= 8;

                        ux2x = (int)(ux2x / zoom) + OsnovnScvigX;
                        uy2y = (int)(uy2y / zoom) + OsnovnScvigY;
                        if ((CounterFlag & CounterFlag2) == 0 || (CounterFlag1 & CounterFlag3) == 0)
                        {
                            if (Math.Abs(ux2x - ux1x) > 2 || Math.Abs(uy2y - uy1y) > 2 || ii == (CountStringObj - 1) ||
                                ((CounterFlag2 != 0 && CounterFlag3 != 0) || (CounterFlag != 0 && CounterFlag1 != 0)))
                            {
                                    grBack.DrawLine(DrawPen, ux1x, uy1y, ux2x, uy2y);
                                    ux1x = ux2x;
                                    uy1y = uy2y;
        
                            }

                        }
                        else
                        {
                            ux1x = ux2x;
                            uy1y = uy2y;
                        }
                        CounterFlag = CounterFlag2;
                        CounterFlag1 = CounterFlag3;
                    }
                }
            }
            // Reached only when neither pass was aborted.
            return true;
        }

        /// <summary>
        /// Fills and outlines every visible polygon large enough on screen, optionally cutting
        /// holes from runs of inner polygons, and appends one DinamicTextObj per drawn polygon with
        /// label position and 3D flag.
        /// </summary>
        internal override bool DrawPolygons(Graphics grBack, int ZoomInput, int ZoomInputText, double zoom, SettingsVectorMaps CurrentConfigurationMap, List<DinamicTextObj> DinamicTempMassPolg, int CenterSymmetryX, int CenterSymmetryY, double ConstVisot, TypeMode3D typeMode3D, int VisotaDoma, int NaklonDoma, long u11x, long u12x, long u11y, long u12y, long u21x, long u22x, long u21y, long u22y, int IndexSelectPolygone)
        {
            AbortDelegate onAbort = CurrentConfigurationMap.ExternalAbortDelegate != null ? CurrentConfigurationMap.ExternalAbortDelegate : new AbortDelegate(CurrentConfigurationMap.AbortByManualEvent);
            int IndexUrovnMass = CurrentConfigurationMap.levelOfDetail;
            int OsnovnScvigX = CurrentConfigurationMap.DeltaMouseX;
            int OsnovnScvigY = CurrentConfigurationMap.DeltaMouseY;
            int[] IntMass = IntArrayPolygone[IndexUrovnMass];
            string[] StringMass = StringArrayPolygone[IndexUrovnMass];
            int CountInIIndexInt = CounterIntMassPolygone[IndexUrovnMass];
            InfoObject[] DataInf = DataInfPolygone[IndexUrovnMass];
            // Pen for outlines and brush for fills are shared across objects and recolored each
            // time.
            Pen DrawPen = new Pen(Color.Black, 1);
            SolidBrush DrawFonBrush = new SolidBrush(Color.Black);
            float[] LeterDrawPattern = { 6, 6 };
            //Одна итерация для отрисовки полигонов
            if (EstVnutrenniiPolygoni)
            {
                // Outer polygon region waiting for its holes; non-null means a run of inner
                // polygons is in progress and its fill is still owed.
                Region RgVnutrennihPolygonov = null;
                // Brush for the deferred fill, colored when the outer polygon is stored.
                SolidBrush InnerFigureBrush = new SolidBrush(Color.Black);
                // Label angle in whole degrees, reused across objects.
                int ugol = 0;
                // Same record walk as the polyline method, except polygon records advance by 2 ×
                // point count + 8 ints.
                for (int jjj = 0, iii = 0; jjj < CountInIIndexInt;)
                {
                    if (iii % 100 == 0)
                    {
                        if (onAbort())
                            return false;
                    }

                    int CountStringObj = IntMass[jjj + 1];
                    InfoObject InfoLocal = DataInf[iii];
                    PaletteInfo PalitraInst = PaletteInfoArray.PolygonePalItems[InfoLocal.IndexObject];
                    // Offset of the next record; if it is below the used length, a next object
                    // exists and DataInf[iii + 1] can be read.
                    int IndexCheckInner = jjj + CountStringObj * 2 + 8;
                    if (PalitraInst.ZoomType <= ZoomInput)
                    {
                        //Получим габариты объекта
                        int XminObject = IntMass[jjj + 4];
                        int YminObject = IntMass[jjj + 5];
                        int XmaxObject = IntMass[jjj + 6];
                        int YmaxObject = IntMass[jjj + 7];

                        // Inclusive bounding-box overlap with window 1 or window 2 in world
                        // coordinates.
                        if ((u11x <= XmaxObject && XminObject <= u12x && u11y <= YmaxObject && YminObject <= u12y) ||
                            (u21x <= XmaxObject && XminObject <= u22x && u21y <= YmaxObject && YminObject <= u22y))
                        {
                            // Box scaled to screen size but not yet shifted; only its extent is
                            // needed for the size test.
                            XminObject = (int)(XminObject / zoom);
                            XmaxObject = (int)(XmaxObject / zoom);
                            YminObject = (int)(YminObject / zoom);
                            YmaxObject = (int)(YmaxObject / zoom);

                            // Polygons no larger than 10 screen pixels in both width and height
                            // are not drawn and get no label, e.g. a 400×300 world box at zoom 50
                            // becomes 8×6 and is skipped.
                            if (XmaxObject - XminObject > 10 || YmaxObject - YminObject > 10)
                            {
                                DinamicTextObj DinamicTempPolygon = new DinamicTextObj(jjj, iii, InfoLocal.IndexObject);
                                //Краска полигонов



                                DrawFonBrush.Color = (IndexSelectPolygone == iii) ? Color.Red : PalitraInst.Color;


                                // Outlines use the palette's second color and main width;
                                // selection affects only the fill.
                                DrawPen.Color = PalitraInst.TooColor;
                                DrawPen.Width = (float)PalitraInst.Width;

                                DrawPen.DashStyle = PalitraInst.TypeLine;
                                if (PalitraInst.TypeLine == DashStyle.Custom)
                                    DrawPen.DashPattern = LeterDrawPattern;

                                // Every vertex is converted to screen coordinates for outlining,
                                // region building and the first-edge label angle.
                                Point[] ArPoints = new Point[CountStringObj];
                                for (int i = 0; i < CountStringObj; i++)
                                {
                                    ArPoints[i].X = (int)(IntMass[jjj + 8 + i * 2] / zoom) + OsnovnScvigX;
                                    ArPoints[i].Y = (int)(IntMass[jjj + 9 + i * 2] / zoom) + OsnovnScvigY;
                                }

                                GraphicsPath gp = new GraphicsPath();

                                // Inner polygons are never outlined; they only cut holes in the
                                // pending outer region.
                                if (!InfoLocal.innerPolygon)
                                    grBack.DrawPolygon(DrawPen, ArPoints);

                                gp.AddPolygon(ArPoints);
                                // The polygon's region serves either as the fill area or as a hole
                                // to exclude.
                                Region rg = new Region(gp);

                                // Not the last object: the next object's inner flag decides
                                // whether to fill now or wait for holes.
                                if (IndexCheckInner < CountInIIndexInt)
                                {
                                    if (!InfoLocal.innerPolygon)
                                    {
                                        // Outer polygon with no inner polygon after it is filled
                                        // at once.
                                        if (!DataInf[iii + 1].innerPolygon)
                                        {
                                            grBack.FillRegion(DrawFonBrush,rg);
                                        }
                                        else
                                        {
                                            // Outer polygon followed by inner ones: its region is
                                            // kept unfilled so the holes can be removed first.
                                            RgVnutrennihPolygonov = rg;
                                            InnerFigureBrush.Color = (IndexSelectPolygone == iii) ? Color.Red : PalitraInst.Color;
                                        }
                                    }
                                    else if (RgVnutrennihPolygonov != null)
                                    {
                                        //Дальше новый простой 
                                        if (!DataInf[iii + 1].innerPolygon)
                                        {
                                            // Last hole of the run: exclude it, fill what remains
                                            // and clear the pending region.
                                            RgVnutrennihPolygonov.Exclude(rg);
                                            grBack.FillRegion(InnerFigureBrush, RgVnutrennihPolygonov);
                                            RgVnutrennihPolygonov = null;
                                        }
                                        else
                                        {
                                            // More inner polygons follow, so only this hole is
                                            // removed for now.
                                            RgVnutrennihPolygonov.Exclude(rg);
                                        }
                                    }
                                }
                                else if (!InfoLocal.innerPolygon)
                                {
                                    // Last object and outer: any pending region from an earlier
                                    // run is filled before this polygon's own fill.
                                    if (RgVnutrennihPolygonov != null)
                                    {
                                        grBack.FillRegion(InnerFigureBrush, RgVnutrennihPolygonov);
                                        RgVnutrennihPolygonov = null;
                                    }
                                    grBack.FillRegion(DrawFonBrush, rg);
                                }
                                else if (RgVnutrennihPolygonov != null)
                                {
                                    // Last object and inner: its hole is cut and the pending
                                    // region filled, since no later object can close the run.
                                    RgVnutrennihPolygonov.Exclude(rg);
                                    grBack.FillRegion(InnerFigureBrush, RgVnutrennihPolygonov);
                                    RgVnutrennihPolygonov = null;
                                }


                                // Only outer polygons get labels in this branch.
                                if (!InfoLocal.innerPolygon)
                                {
                                    if (ZoomInputText > PalitraInst.ZoomText)
                                    {
                                        if (StringMass[iii].Length > 0)
                                        {
                                            DinamicTempPolygon.printString = StringMass[iii];
                                            // A polygon has exactly one label anchor.
                                            DinamicTempPolygon.PointerTextInfo = new InfoText[1];
                                            DinamicTempPolygon.CounterPointText = 1;
                                            // UseSlopeCenter aligns the label with the first edge,
                                            // so at least two points are read.
                                            if (PalitraInst.UseSlopeCenter)
                                            {
                                                int DeltaY = ArPoints[1].Y - ArPoints[0].Y;
                                                int DeltaX = ArPoints[1].X - ArPoints[0].X;
                                                // Degrees, via 57.3 ≈ 180/π, truncated, whereas
                                                // DrawPolyLine stores radians. From (10,10) to
                                                // (20,20): atan(1) × 57.3 ≈ 45, stored as 45.
                                                if (DeltaX != 0) ugol = (int)(57.3 * Math.Atan((double)DeltaY / (double)DeltaX));
                                                else ugol = DeltaY >= 0 ? 90 : -90;
                                                DinamicTempPolygon.PointerTextInfo[0].angleTheText = ugol;
                                                // Squared length of the first edge, 200 in that
                                                // example.
                                                DinamicTempPolygon.PointerTextInfo[0].DlinaText = DeltaX * DeltaX + DeltaY * DeltaY;
                                                // The anchor is the leftmost end of the first edge,
                                                // so the label starts at its left side.
                                                if (DeltaX < 0)
                                                {
                                                    DinamicTempPolygon.PointerTextInfo[0].x0 = ArPoints[1].X;
                                                    DinamicTempPolygon.PointerTextInfo[0].y0 = ArPoints[1].Y;
                                                }
                                                else
                                                {
                                                    DinamicTempPolygon.PointerTextInfo[0].x0 = ArPoints[0].X;
                                                    DinamicTempPolygon.PointerTextInfo[0].y0 = ArPoints[0].Y;
                                                }
                                            }
                                            else
                                            {
                                                // Screen-scaled box now shifted to screen position
                                                // for a centered, unrotated label.
                                                XminObject += OsnovnScvigX;
                                                XmaxObject += OsnovnScvigX;
                                                YminObject += OsnovnScvigY;
                                                YmaxObject += OsnovnScvigY;

                                                // Here DlinaText is the box width in pixels, not a
                                                // squared length.
                                                DinamicTempPolygon.PointerTextInfo[0].DlinaText = XmaxObject - XminObject;

                                                DinamicTempPolygon.PointerTextInfo[0].x0 = (XmaxObject + XminObject) / 2 ;
                                                DinamicTempPolygon.PointerTextInfo[0].y0 = (YmaxObject + YminObject) / 2;
                                                // For 3D-enabled palette entries, the label moves to
                                                // where the raised shape is drawn.
                                                if (PalitraInst.YesNo)
                                                {
                                                    switch (typeMode3D)
                                                    {
                                                        case TypeMode3D.ModeIsometry:
                                                            {
                                                                // Isometry: fixed shift right by the slant and up by
                                                                // the height.
                                                                DinamicTempPolygon.PointerTextInfo[0].x0 += NaklonDoma;
                                                                DinamicTempPolygon.PointerTextInfo[0].y0 -= VisotaDoma;

                                                                break;
                                                            }
                                                        case TypeMode3D.ModePerspective:
                                                            {
                                                                // Perspective: offset grows with distance from the
                                                                // symmetry center, e.g. center x 300,
                                                                // CenterSymmetryX 200, ConstVisot 0.1 adds 10.
                                                                DinamicTempPolygon.PointerTextInfo[0].x0 += (int)(((XmaxObject + XminObject) / 2 - CenterSymmetryX) * ConstVisot);
                                                                DinamicTempPolygon.PointerTextInfo[0].y0 += (int)(((YmaxObject + YminObject) / 2 - CenterSymmetryY) * ConstVisot);
                                                                break;
                                                            }
                                                    }

                                                }
                                                DinamicTempPolygon.PointerTextInfo[0].angleTheText = 0;
                                            }
                                        }
                                    }
                                }
                                // The 3D flag needs both the palette setting and an active 3D
                                // mode.
                                if (PalitraInst.YesNo && typeMode3D != TypeMode3D.Disable3D)
                                {
                                    DinamicTempPolygon.EnableHouse3D = true;
                                }
                                else
                                {
                                    DinamicTempPolygon.EnableHouse3D = false;
                                }
                                // Inner polygons are added too, though they carry no label.
                                DinamicTempMassPolg.Add(DinamicTempPolygon);

                                iii++;
                                jjj += CountStringObj * 2 + 8;
                            }
                            else
                            {
                                // Too small to draw: still advance and settle any pending region,
                                // since a skipped inner polygon is not excluded.
                                jjj += CountStringObj * 2 + 8;
                                iii++;

                                // The pending fill is flushed at the end of data, or when the
                                // skipped object is outer or the next object is not inner, because
                                // the run has ended.
                                if (RgVnutrennihPolygonov != null)
                                {
                                    if (jjj == CountInIIndexInt)
                                    {
                                        grBack.FillRegion(InnerFigureBrush, RgVnutrennihPolygonov);
                                        RgVnutrennihPolygonov = null;
                                    }
                                    else if (!InfoLocal.innerPolygon || !DataInf[iii].innerPolygon)
                                    {
                                        grBack.FillRegion(InnerFigureBrush, RgVnutrennihPolygonov);
                                        RgVnutrennihPolygonov = null;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Outside both windows: same advance and pending-region flush as for a
                            // too-small polygon.
                            jjj += CountStringObj * 2 + 8;
                            iii++;
                            if (RgVnutrennihPolygonov != null)
                            {
                                if (jjj == CountInIIndexInt)
                                {
                                    grBack.FillRegion(InnerFigureBrush, RgVnutrennihPolygonov);
                                    RgVnutrennihPolygonov = null;
                                }
                                else if (!InfoLocal.innerPolygon || !DataInf[iii].innerPolygon)
                                {
                                    grBack.FillRegion(InnerFigureBrush, RgVnutrennihPolygonov);
                                    RgVnutrennihPolygonov = null;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Below the zoom threshold: same advance and pending-region flush.
                        jjj += CountStringObj * 2 + 8;
                        iii++;
                        if (RgVnutrennihPolygonov != null)
                        {
                            if (jjj == CountInIIndexInt)
                            {
                                grBack.FillRegion(InnerFigureBrush, RgVnutrennihPolygonov);
                                RgVnutrennihPolygonov = null;
                            }
                            else if (!InfoLocal.innerPolygon || !DataInf[iii].innerPolygon)
                            {
                                grBack.FillRegion(InnerFigureBrush, RgVnutrennihPolygonov);
                                RgVnutrennihPolygonov = null;
                            }
                        }
                    }
                }
            }
            else
            {
                // Without inner polygons every drawn polygon is filled and outlined on its own,
                // with no deferred regions.
                int ugol = 0;
                for (int jjj = 0, iii = 0; jjj < CountInIIndexInt;)
                {
                    if (iii % 100 == 0)
                    {
                        if (onAbort())
                            return false;
                    }

                    int CountStringObj = IntMass[jjj + 1];
                    InfoObject InfoLocal = DataInf[iii];
                    PaletteInfo PalitraInst = PaletteInfoArray.PolygonePalItems[InfoLocal.IndexObject];

                    if (PalitraInst.ZoomType <= ZoomInput)
                    {
                        //Получим габариты объекта
                        int XminObject = IntMass[jjj + 4];
                        int YminObject = IntMass[jjj + 5];
                        int XmaxObject = IntMass[jjj + 6];
                        int YmaxObject = IntMass[jjj + 7];

                        if ((u11x <= XmaxObject && XminObject <= u12x && u11y <= YmaxObject && YminObject <= u12y) ||
                            (u21x <= XmaxObject && XminObject <= u22x && u21y <= YmaxObject && YminObject <= u22y))
                        {
                            XminObject = (int)(XminObject / zoom);
                            XmaxObject = (int)(XmaxObject / zoom);
                            YminObject = (int)(YminObject / zoom);
                            YmaxObject = (int)(YmaxObject / zoom);

                            if (XmaxObject - XminObject > 10 || YmaxObject - YminObject > 10)
                            {
                                DinamicTextObj DinamicTempPolygon=new DinamicTextObj(jjj, iii, InfoLocal.IndexObject);
                                //Краска полигонов



                                DrawFonBrush.Color = (IndexSelectPolygone == iii) ? Color.Red : PalitraInst.Color;


                                DrawPen.Color = PalitraInst.TooColor;
                                DrawPen.Width = (float)PalitraInst.Width;

                                DrawPen.DashStyle = PalitraInst.TypeLine;
                                if (PalitraInst.TypeLine == DashStyle.Custom)
                                    DrawPen.DashPattern = LeterDrawPattern;

                                Point[] ArPoints = new Point[CountStringObj];
                                for (int i = 0; i < CountStringObj; i++)
                                {
                                    ArPoints[i].X = (int)(IntMass[jjj + 8 + i * 2] / zoom) + OsnovnScvigX;
                                    ArPoints[i].Y = (int)(IntMass[jjj + 9 + i * 2] / zoom) + OsnovnScvigY;
                                }
                                    // Fill first, then outline, so the outline stays visible on
                                    // top of the fill.
                                    grBack.FillPolygon(DrawFonBrush, ArPoints);
                                    grBack.DrawPolygon(DrawPen, ArPoints);

                                // Label placement matches the inner-polygon branch, but every
                                // drawn polygon is eligible.
                                if (ZoomInputText > PalitraInst.ZoomText)
                                {
                                    if (StringMass[iii].Length > 0)
                                    {
                                        DinamicTempPolygon.printString = StringMass[iii];
                                        DinamicTempPolygon.PointerTextInfo = new InfoText[1];
                                        DinamicTempPolygon.CounterPointText = 1;
                                        if (PalitraInst.UseSlopeCenter)
                                        {
                                            int DeltaY = ArPoints[1].Y - ArPoints[0].Y;
                                            int DeltaX = ArPoints[1].X - ArPoints[0].X;
                                            if (DeltaX != 0) ugol = (int)(57.3 * Math.Atan((double)DeltaY / (double)DeltaX));
                                            else ugol = DeltaY >= 0 ? 90 : -90;
                                            DinamicTempPolygon.PointerTextInfo[0].angleTheText = ugol;
                                            DinamicTempPolygon.PointerTextInfo[0].DlinaText = DeltaX * DeltaX + DeltaY * DeltaY;
                                            if (DeltaX < 0)
                                            {
                                                DinamicTempPolygon.PointerTextInfo[0].x0 = ArPoints[1].X;
                                                DinamicTempPolygon.PointerTextInfo[0].y0 = ArPoints[1].Y;
                                            }
                                            else
                                            {
                                                DinamicTempPolygon.PointerTextInfo[0].x0 = ArPoints[0].X;
                                                DinamicTempPolygon.PointerTextInfo[0].y0 = ArPoints[0].Y;
                                            }
                                        }
                                        else
                                        {
                                            XminObject += OsnovnScvigX;
                                            XmaxObject += OsnovnScvigX;
                                            YminObject += OsnovnScvigY;
                                            YmaxObject += OsnovnScvigY;

                                            DinamicTempPolygon.PointerTextInfo[0].DlinaText = XmaxObject - XminObject;

                                            DinamicTempPolygon.PointerTextInfo[0].x0 = (XmaxObject + XminObject) / 2;
                                            DinamicTempPolygon.PointerTextInfo[0].y0 =(YmaxObject + YminObject) / 2;
                                            if (PalitraInst.YesNo)
                                            {
                                                switch (typeMode3D)
                                                {
                                                    case TypeMode3D.ModeIsometry:
                                                        {
                                                            DinamicTempPolygon.PointerTextInfo[0].x0 += NaklonDoma;
                                                            DinamicTempPolygon.PointerTextInfo[0].y0 -= VisotaDoma;
                                                            break;
                                                        }
                                                    case TypeMode3D.ModePerspective:
                                                        {
                                                            DinamicTempPolygon.PointerTextInfo[0].x0 += (int)(((XmaxObject + XminObject) / 2 - CenterSymmetryX) * ConstVisot);
                                                            DinamicTempPolygon.PointerTextInfo[0].y0 += (int)(((YmaxObject + YminObject) / 2 - CenterSymmetryY) * ConstVisot);
                                                            break;
                                                        }
                                                }
                                            }

                                            DinamicTempPolygon.PointerTextInfo[0].angleTheText = 0;
                                        }
                                    }
                                }
                                // Same 3D flag rule as in the other branch.
                                if (PalitraInst.YesNo && typeMode3D != TypeMode3D.Disable3D)
                                {
                                    DinamicTempPolygon.EnableHouse3D = true;
                                }
                                else
                                {
                                    DinamicTempPolygon.EnableHouse3D = false;
                                }
                                DinamicTempMassPolg.Add(DinamicTempPolygon);

                                iii++;
                                jjj += CountStringObj * 2 + 8;
                            }
                            else
                            {
                                jjj += CountStringObj * 2 + 8;
                                iii++;
                            }
                        }
                        else
                        {
                            jjj += CountStringObj * 2 + 8;
                            iii++;
                        }
                    }
                    else
                    {
                        jjj += CountStringObj * 2 + 8;
                        iii++;
                    }
                }
            }
            // Reached only when the walk finished without an abort.
            return true;
        }
   }
}
