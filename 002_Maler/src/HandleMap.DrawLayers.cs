/*
 * Draws one map layer's polygons from a flat integer record array, then can extrude the recorded
 * polygons into pseudo-3D prisms. DrawLayerFull walks the records at the current level of detail
 * and culls each by its palette draw level, by overlap with two window rectangles and by on-screen
 * size. It fills and outlines each polygon that survives, prepares a label anchor and appends a
 * DrawableObject holding the record offset and index. When IsLoaded is set, jp-flagged records are
 * cut out of the region of the unflagged record before them before it is filled; otherwise every
 * record is filled on its own. DrawLayerBasic must run after DrawLayerFull on the same list and
 * settings: it reads each flagged entry's vertices again through the stored offset and draws all
 * side faces before all top faces. Both methods poll an abort delegate every 100 entries and
 * return false when it fires.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using App.Loader;

namespace Maler
{
    public partial class HandleMap : HandleMapAbstract
    {
        /// <summary>
        /// Поиск и отображение полигонов слоя карты, подготовка подписей
        /// </summary>
        /// <param name="gr">графика для отображения</param>
        /// <param name="drawLevel">текущий уровень отображения</param>
        /// <param name="tileSize">размер тайла</param>
        /// <param name="mapSettings">параметры карты</param>
        /// <param name="imageInfo">список отображённых полигонов</param>
        /// <param name="posXNew">центр перспективы</param>
        /// <param name="posYNew">центр перспективы</param>
        /// <param name="scale">коэффициент перспективы</param>
        /// <param name="shiftedWindows">флаг объёмного отображения со сдвигом</param>
        /// <param name="extraWindows">флаг объёмного отображения в перспективе</param>
        /// <param name="shiftUp">сдвиг вверх</param>
        /// <param name="shiftRight">сдвиг вправо</param>
        /// <param name="leftWin">левая граница видимой области</param>
        /// <param name="rightWin">правая граница видимой области</param>
        /// <param name="downWin">нижняя граница видимой области</param>
        /// <param name="upWin">верхняя граница видимой области</param>
        /// <param name="leftChek">левая граница проверяемой области</param>
        /// <param name="rightChek">правая граница проверяемой области</param>
        /// <param name="downChek">нижняя граница проверяемой области</param>
        /// <param name="upChek">верхняя граница проверяемой области</param>
        /// <param name="selectedIndex">индекс выделенного полигона</param>
        /// <returns>результат выполнения алгоритма</returns>
        internal override bool DrawLayerFull(Graphics gr, int drawLevel, double tileSize, SettingsForMaps 
                                  mapSettings, List<DrawableObject> imageInfo, int posXNew, int posYNew, 
                                  double scale, bool shiftedWindows, bool extraWindows, int shiftUp, int shiftRight, 
                                  long leftWin, long rightWin, long downWin, long upWin, 
                                  long leftChek, long rightChek, long downChek, long upChek, 
                                  int selectedIndex)
        {
            // проверка необходимости прерывания алгоритма
            AbortDelegate IsAbort = mapSettings.ExternalAbortDelegate ?? new AbortDelegate(mapSettings.hl);

            // levelOfDetail picks the entry in FirstIndexes, LayerCounts, PrimaryLists and
            // LabelTexts alike, so record j in the grid array, entry j in bound and label j must
            // all describe the same polygon.
            int levelOfDetail = mapSettings.levelOfDetail;
            // DeltaMouseX and DeltaMouseY are added after the division by tileSize, so they pan
            // every vertex and label anchor in screen pixels.
            int shiftXMap = mapSettings.DeltaMouseX;
            int shiftYMap = mapSettings.DeltaMouseY;

            //описания полигонов в сетке
            int[] grid = this.FirstIndexes[levelOfDetail];

            //длина сетки
            int deep = this.LayerCounts[levelOfDetail];

            // bound has one entry per record in grid, in the same order; j walks it in step with
            // k, jn picks the palette entry and jp marks records that the IsLoaded branch
            // subtracts from the pending region.
            PolylineEntry[] bound = this.PrimaryLists[levelOfDetail];
            //карандаш
            Pen myPen = new Pen(Color.Black, 1);
            //кисть
            SolidBrush solidBrush = new SolidBrush(Color.Black);

			// Used only when the palette asks for DashStyle.Custom: dashes and gaps of 6 each,
			// which GDI+ scales by the pen width.
			float[] dashValues = { 6, 6 };
			// Scratch value for a label angle; every labelled polygon overwrites it before reading
			// it.
			int iRotate = 0;

            // With IsLoaded set, an outer contour and the jp records after it form one shape with
            // holes; without it every record is filled and outlined separately.
            if (this.IsLoaded)
            {
                // reg carries one outer contour's region across loop passes while the following jp
                // records are subtracted from it; it is filled and set back to null when that run
                // ends or the array ends, so at most one region is pending at a time.
                Region reg = null;
                //кисть (для несвязных структур)
                SolidBrush solidBrushNotLinkedPolygone = new SolidBrush(Color.Black);
                //индексы по двум измерениям
                int k = 0, j = 0;
                // A record starts at offset k: grid[k+1] is the vertex count m, grid[k+4..k+7] the
                // box xMin, yMin, xMax, yMax, and from k+8 the m vertices as x,y pairs, so a
                // record spans m*2+8 ints. Example: a triangle at k = 0 fills 0..13 and the next
                // record starts at 14. deep is the total length, so the loop stops when k reaches
                // it.
                while (k < deep)
                {
                    //проверка необходимости прерывания алгоритма
                    if (j % 100 == 0 && IsAbort())
                        return false;

                    //количество точек полигона для отображения 
                    int m = grid[k + 1];

                    PolylineEntry bondary = bound[j];
                    // This code fills with the entry's im, strokes with io, ip and ir, compares iu
                    // and iy against drawLevel, and reads ix and iv to choose label placement and
                    // extrusion.
                    PaletteInfo polygonePalInfo = PaletteInfoArray.PolygonePalItems[bondary.jn];

                    //индекс описания следующего полигона
                    int n2 = k + m * 2 + 8;

                    //если "виден"
                    if (polygonePalInfo.iu <= drawLevel)
                    {
                        //границы полигона для отображения
                        int xMin = grid[k + 4];
                        // The box is still in grid units here; the overlap test below runs before
                        // scaling against two rectangles, and overlap with either one is enough.
                        // Touching counts: xMax == leftWin passes.
                        int yMin = grid[k + 5];
                        int xMax = grid[k + 6];
                        int yMax = grid[k + 7];

                        //проверка попадания полигона в видимую область 
                        if ((leftWin <= xMax && xMin <= rightWin &&
                            downWin <= yMax && yMin <= upWin) ||
                            (leftChek <= xMax && xMin <= rightChek &&
                            downChek <= yMax && yMin <= upChek))
                        {
                            //сужение границ полигона
                            xMin = (int)(xMin / tileSize);
                            // Division truncates toward zero. With tileSize 8, xMin 0 and xMax 100
                            // become 0 and 12, width 12 > 10, so the polygon is drawn; xMax 80
                            // gives 10 and it is skipped. Skipped polygons get no DrawableObject,
                            // so they are neither clickable nor extruded.
                            xMax = (int)(xMax / tileSize);
                            yMin = (int)(yMin / tileSize);
                            yMax = (int)(yMax / tileSize);

                            //проверка порогового размера границ полигона 
                            if (xMax - xMin > 10 ||
                                yMax - yMin > 10)
                            {
                                //описание полигона для обработки событий мыши
                                DrawableObject info =
                                    new DrawableObject();

                                // Selection compares against j, the record index that is also
                                // stored in jq.
                                if (selectedIndex == j)
                                {
                                    solidBrush.Color = Color.Red;
                                }
                                else
                                {
                                    solidBrush.Color = polygonePalInfo.im;
                                }
                                myPen.Color = polygonePalInfo.io;
                                myPen.Width = (float)polygonePalInfo.ip;
                                myPen.DashStyle = polygonePalInfo.ir;

                                if (polygonePalInfo.ir == System.Drawing.Drawing2D.DashStyle.Custom)
                                {
                                    myPen.DashPattern = dashValues;
                                }

                                //координаты вершин полигона для отображения
                                Point[] ptShape = new Point[m];
                                for (int h = 0; h < m; h++)
                                {
                                    // Vertices use the same truncating division as the box, then
                                    // the pan; grid x 1003 with tileSize 4 and DeltaMouseX 10
                                    // gives 250 + 10 = 260.
                                    ptShape[h].X = (int)(grid[k + 8 + h * 2] / tileSize) + shiftXMap;
                                    ptShape[h].Y = (int)(grid[k + 9 + h * 2] / tileSize) + shiftYMap;
                                }

                                //прорисовка контура внешней структуры
                                if (!bondary.jp)
                                {
                                    // Only records without jp are stroked; cut-out records get no
                                    // outline in this branch.
                                    gr.DrawPolygon(myPen, ptShape);
                                }
                                GraphicsPath region = new GraphicsPath();
                                region.AddPolygon(ptShape);

                                // point2 is this record's region alone: an outer contour either
                                // fills it at once or stores it as reg, and a jp record subtracts
                                // it from reg.
                                Region point2 = new Region(region);

                                //ответвление если за полигоном есть следующий
                                if (n2 < deep)
                                {
                                    //ответвление если полигон является внешним контуром структуры
                                    if (!bondary.jp)
                                    {
                                        // bound[j + 1] exists here because n2 < deep means another
                                        // record follows. If that record is not jp, this contour
                                        // has no cut-outs and is filled now; otherwise it waits in
                                        // reg.
                                        if (!bound[j + 1].jp)
                                        {
                                            gr.FillRegion(solidBrush, point2);
                                        }
                                        else
                                        {
                                            // The pending region's colour is fixed now from this
                                            // outer record, because solidBrush is recoloured for
                                            // every later record before reg is filled.
                                            reg = point2;
                                            if (selectedIndex == j)
                                            {
                                                solidBrushNotLinkedPolygone.Color = Color.Red;
                                            }
                                            else
                                            {
                                                solidBrushNotLinkedPolygone.Color = polygonePalInfo.im;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //если регион для закрашивания не нулевой
                                        if (reg != null)
                                        {
                                            //ответвление если вырез последний в структуре
                                            if (!bound[j + 1].jp)
                                            {
                                                // This is the last jp record of the run: subtract
                                                // it, fill what remains with the saved colour, and
                                                // clear reg so the next outer contour starts fresh.
                                                // When reg is null, for example because the outer
                                                // contour was culled, a jp record draws nothing.
                                                reg.Exclude(point2);
                                                gr.FillRegion(solidBrushNotLinkedPolygone, reg);
                                                reg = null;
                                            }
                                            else
                                            {
                                                // More jp records follow, so the region stays
                                                // pending.
                                                reg.Exclude(point2);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // This is the last record in the array. An outer contour first
                                    // fills any region still pending, then fills itself.
                                    if (!bondary.jp)
                                    {
                                        if (reg != null)
                                        {
                                            gr.FillRegion(solidBrushNotLinkedPolygone, reg);
                                            reg = null;
                                        }

                                        gr.FillRegion(solidBrush, point2);
                                    }
                                    else
                                    {
                                        // A final jp record completes the pending region:
                                        // subtract, fill, clear.
                                        if (reg != null)
                                        {
                                            reg.Exclude(point2);
                                            gr.FillRegion(solidBrushNotLinkedPolygone, reg);
                                            reg = null;
                                        }
                                    }
                                }

                                //подпись полигона
                                if (!bondary.jp && drawLevel > polygonePalInfo.iy)
                                {
                                    // Labels are prepared only for outer contours and only when
                                    // drawLevel exceeds the palette's iy. An empty text at index j
                                    // leaves js false and allocates no placement.
                                    if (this.LabelTexts[levelOfDetail][j].Length == 0)
                                    {
                                        info.js = false;
                                    }
                                    else
                                    {
                                        info.jx = new LabelPlacement[1];

                                        info.jv = 1;
                                        info.js = true;

                                        // With ix set, the label follows the first edge, from
                                        // vertex 0 to vertex 1, so the polygon needs at least two
                                        // vertices here.
                                        if (polygonePalInfo.ix)
                                        {
                                            int dY = ptShape[1].Y - ptShape[0].Y;
                                            int dX = ptShape[1].X - ptShape[0].X;

                                            if (dX != 0)
                                            {
                                                // 57.3 is roughly degrees per radian, and atan
                                                // returns angles strictly between -90 and 90: dX =
                                                // 10, dY = 10 gives (int)(57.3 × 0.785) = 45. dX =
                                                // -10, dY = 10 gives -45, the same as dX = 10, dY =
                                                // -10, so the edge's direction is folded away.
                                                iRotate = (int)(57.3 *
                                                    Math.Atan((double)(dY) / (double)(dX)));
                                            } 
                                            else
                                            {
                                                // For a vertical edge atan would divide by zero, so
                                                // the angle is set directly: -90 when vertex 1 has
                                                // the smaller Y, else 90.
                                                iRotate = dY < 0 ? -90 : 90;
                                            }
                                            info.jx[0].ka = iRotate;
                                            // kb holds the edge length. Example: dX = 10,
                                            // dY = 10 gives 14.
                                            info.jx[0].kb = (int)Math.Sqrt((double)dX * dX + (double)dY * dY);
                                            // Because the angle lost the edge's direction, the
                                            // anchor is the endpoint with the smaller X; for a
                                            // vertical edge it is vertex 0.
                                            if (dX < 0)
                                            {
                                                info.jx[0].jy = ptShape[1].X;
                                                info.jx[0].jz = ptShape[1].Y;
                                            }
                                            else
                                            {
                                                info.jx[0].jy = ptShape[0].X;
                                                info.jx[0].jz = ptShape[0].Y;
                                            }
                                        }
                                        else
                                        {
                                            // Without ix the label is horizontal and centred on
                                            // the box: the truncated box gets the pan offset, kb
                                            // is its width and the anchor its centre. A box
                                            // 100..140 by 50..70 with DeltaMouseX 10 and
                                            // DeltaMouseY 0 gives kb 40 and anchor (130, 60).
                                            xMin = xMin + shiftXMap;
                                            xMax = xMax + shiftXMap;
                                            yMin = yMin + shiftYMap;
                                            yMax = yMax + shiftYMap;

                                            info.jx[0].kb = xMax - xMin;
                                            info.jx[0].jy = (xMax + xMin) / 2;
                                            info.jx[0].jz = (yMax + yMin) / 2;

                                            if (polygonePalInfo.iv)
                                            {
                                                // For extruded polygons the anchor follows the top
                                                // face that DrawLayerBasic draws. Shifted mode moves
                                                // it right by shiftRight and up by shiftUp; it wins
                                                // when both flags are set.
                                                if (shiftedWindows)
                                                {
                                                    //сдвиг
                                                    info.jx[0].jy += shiftRight;
                                                    info.jx[0].jz -= shiftUp;
                                                }
                                                else if (extraWindows)
                                                {
                                                    //перспектива
                                                    info.jx[0].jy += (int)((((xMax + xMin) / 2) -
                                                        posXNew) * scale);
                                                    // In perspective mode the centre moves away from
                                                    // (posXNew, posYNew) by scale times its distance:
                                                    // centre x 300, posXNew 200, scale 0.2 adds 20,
                                                    // giving 320, the same move a top-face vertex there
                                                    // gets.
                                                    info.jx[0].jz += (int)((((yMax + yMin) / 2) -
                                                        posYNew) * scale);
                                                }
                                            }
                                            info.jx[0].ka = 0;
                                        }
                                    }
                                }
                                else
                                {
                                    // No label for cut-out records or below the level threshold.
                                    info.js = false;
                                }

                                // ju marks the entry for extrusion; it is false when neither 3D
                                // mode is on, even if the palette's iv asks for it, and
                                // DrawLayerBasic skips entries without it.
                                info.ju = polygonePalInfo.iv && (extraWindows || shiftedWindows);

                                //запоминание индекса обновлённого полигона
                                info.jr = k;
                                //запоминание компонента обновлённого полигона
                                info.jq = j;
                                //привязка созданного полигона к полигону изображения
                                info.jw = bondary.jn;
                                //добавление полигона
                                imageInfo.Add(info);

                                //перемещение по сетке
                                j++;
                                // jr holds the offset k and jq the index j, both stored before
                                // this advance; DrawLayerBasic reads the vertices through jr and
                                // the palette and selection through jq.
                                k += m * 2 + 8;
                            }
                            else
                            {
                                //перемещение по сетке
                                j++;
                                // A too-small polygon is passed over. A pending region is filled
                                // when the array ends or the jp run is broken; j has already
                                // advanced, so bound[j] is the next record, and k == deep is
                                // tested first so it is not read past the end. A small jp record
                                // is never subtracted, so its area stays filled.
                                k += m * 2 + 8;

                                // If the skipped record is an outer contour, any region left from
                                // an earlier contour is filled now; if it is a jp record, the
                                // region waits only while the next record is also jp.
                                if (reg != null)
                                {
                                    if (k == deep)
                                    {
                                        gr.FillRegion(solidBrushNotLinkedPolygone, reg);
                                        reg = null;
                                    }
                                    else if (!bondary.jp || !bound[j].jp)
                                    {
                                        gr.FillRegion(solidBrushNotLinkedPolygone, reg);
                                        reg = null;
                                    }
                                }
                            }
                        }
                        else
                        {
                            //перемещение по сетке
                            j++;
                            // Same advance and flush rule for a polygon outside both rectangles.
                            k += m * 2 + 8;

                            if (reg != null)
                            {
                                if (k == deep)
                                {
                                    gr.FillRegion(solidBrushNotLinkedPolygone, reg);
                                    reg = null;
                                }
                                else if (!bondary.jp || !bound[j].jp)
                                {
                                    gr.FillRegion(solidBrushNotLinkedPolygone, reg);
                                    reg = null;
                                }
                            }
                        }
                    }
                    else
                    {
                        //перемещение по сетке
                        j++;
                        // Same advance and flush rule for a polygon whose palette level is above
                        // drawLevel.
                        k += m * 2 + 8;

                        if (reg != null)
                        {
                            if (k == deep)
                            {
                                gr.FillRegion(solidBrushNotLinkedPolygone, reg);
                                reg = null;
                            }
                            else if (!bondary.jp || !bound[j].jp)
                            {
                                gr.FillRegion(solidBrushNotLinkedPolygone, reg);
                                reg = null;
                            }
                        }
                    }
                }
            }
            else
            {
                //индексы по двум измерениям
                int k = 0, j = 0;
                // Same record walk without cut-out handling: every visible record, jp or not, is
                // filled and outlined alone, and labels do not look at jp.
                while (k < deep)
                {
                    //проверка необходимости прерывания алгоритма
                    if (j % 100 == 0 && IsAbort())
                        return false;

                    //количество точек полигона для отображения 
                    int m = grid[k + 1];

                    PolylineEntry bondary = bound[j];
                    PaletteInfo polygonePalInfo = PaletteInfoArray.PolygonePalItems[bondary.jn];

                    //если "виден"
                    if (polygonePalInfo.iu <= drawLevel)
                    {
                        //границы полигона для отображения
                        int xMin = grid[k + 4];
                        int yMin = grid[k + 5];
                        int xMax = grid[k + 6];
                        int yMax = grid[k + 7];

                        //проверка попадания полигона в видимую область 
                        if ((leftWin <= xMax && xMin <= rightWin &&
                            downWin <= yMax && yMin <= upWin) ||
                            (leftChek <= xMax && xMin <= rightChek &&
                            downChek <= yMax && yMin <= upChek))
                        {
                            //сужение границ полигона
                            xMin = (int)(xMin / tileSize);
                            xMax = (int)(xMax / tileSize);
                            yMin = (int)(yMin / tileSize);
                            yMax = (int)(yMax / tileSize);

                            //проверка порогового размера границ полигона 
                            if (xMax - xMin > 10 ||
                                yMax - yMin > 10)
                            {
                                //описание полигона для обработки событий мыши
                                DrawableObject info =
                                    new DrawableObject();

                                if (selectedIndex == j)
                                {
                                    solidBrush.Color = Color.Red;
                                }
                                else
                                {
                                    solidBrush.Color = polygonePalInfo.im;
                                }
                                myPen.Color = polygonePalInfo.io;
                                myPen.Width = (float)polygonePalInfo.ip;
                                myPen.DashStyle = polygonePalInfo.ir;

                                if (polygonePalInfo.ir == System.Drawing.Drawing2D.DashStyle.Custom)
                                {
                                    myPen.DashPattern = dashValues;
                                }

                                //координаты вершин полигона для отображения
                                Point[] ptShape = new Point[m];
                                for (int h = 0; h < m; h++)
                                {
                                    ptShape[h].X = (int)(grid[k + 8 + h * 2] / tileSize) + shiftXMap;
                                    ptShape[h].Y = (int)(grid[k + 9 + h * 2] / tileSize) + shiftYMap;
                                }

                                // Fill first, then outline, so the stroke stays on top of the
                                // fill.
                                gr.FillPolygon(solidBrush, ptShape);
                                gr.DrawPolygon(myPen, ptShape);

                                //подпись полигона
                                if (drawLevel > polygonePalInfo.iy)
                                {
                                    // Same label rules as the IsLoaded branch, except that cut-out
                                    // records may also get labels.
                                    if (this.LabelTexts[levelOfDetail][j].Length == 0)
                                    {
                                        info.js = false;
                                    }
                                    else
                                    {
                                        info.jx = new LabelPlacement[1];

                                        info.jv = 1;
                                        info.js = true;

                                        if (polygonePalInfo.ix)
                                        {
                                            int dY = ptShape[1].Y - ptShape[0].Y;
                                            int dX = ptShape[1].X - ptShape[0].X;

                                            if (dX != 0)
                                            {
                                                iRotate = (int)(57.3 *
                                                    Math.Atan((double)(dY) / (double)(dX)));
                                            } 
                                            else
                                            {
                                                iRotate = dY < 0 ? -90 : 90;
                                            }
                                            info.jx[0].ka = iRotate;
                                            info.jx[0].kb = (int)Math.Sqrt((double)dX * dX + (double)dY * dY);
                                            if (dX < 0)
                                            {
                                                info.jx[0].jy = ptShape[1].X;
                                                info.jx[0].jz = ptShape[1].Y;
                                            }
                                            else
                                            {
                                                info.jx[0].jy = ptShape[0].X;
                                                info.jx[0].jz = ptShape[0].Y;
                                            }
                                        }
                                        else
                                        {
                                            xMin = xMin + shiftXMap;
                                            xMax = xMax + shiftXMap;
                                            yMin = yMin + shiftYMap;
                                            yMax = yMax + shiftYMap;

                                            info.jx[0].kb = xMax - xMin;
                                            info.jx[0].jy = (xMax + xMin) / 2;
                                            info.jx[0].jz = (yMax + yMin) / 2;

                                            if (polygonePalInfo.iv)
                                            {
                                                if (shiftedWindows)
                                                {
                                                    //сдвиг
                                                    info.jx[0].jy += shiftRight;
                                                    info.jx[0].jz -= shiftUp;
                                                }
                                                else if (extraWindows)
                                                {
                                                    //перспектива
                                                    info.jx[0].jy += (int)((((xMax + xMin) / 2) -
                                                        posXNew) * scale);
                                                    info.jx[0].jz += (int)((((yMax + yMin) / 2) -
                                                        posYNew) * scale);
                                                }
                                            }
                                            info.jx[0].ka = 0;
                                        }
                                    }
                                }
                                else
                                {
                                    info.js = false;
                                }

                                // Same extrusion flag, offset and index as the IsLoaded branch, so
                                // DrawLayerBasic treats both branches' entries alike.
                                info.ju = polygonePalInfo.iv && (extraWindows || shiftedWindows);

                                //запоминание индекса обновлённого полигона
                                info.jr = k;
                                //запоминание компонента обновлённого полигона
                                info.jq = j;
                                //привязка созданного полигона к полигону изображения
                                info.jw = bondary.jn;
                                //добавление полигона
                                imageInfo.Add(info);
                            }
                        }
                    }

                    //перемещение по сетке
                    j++;
                    // Here every path shares this advance, unlike the IsLoaded branch, where each
                    // path advances itself.
                    k += m * 2 + 8;
                }
            }
            // true means the whole array was walked; an abort returns false and leaves imageInfo
            // holding only the entries added before it.
            return true;
        }

        /// <summary>
        /// Метод объёмного вывода отображённых полигонов
        /// </summary>
        /// <param name="gr">графика для отображения</param>
        /// <param name="drawLevel">текущий уровень отображения</param>
        /// <param name="tileSize">размер тайла</param>
        /// <param name="mapSettings">параметры карты</param>
        /// <param name="imageInfo">список отображённых полигонов</param>
        /// <param name="posXNew">центр перспективы</param>
        /// <param name="posYNew">центр перспективы</param>
        /// <param name="scale">коэффициент перспективы</param>
        /// <param name="shiftedWindows">флаг объёмного отображения со сдвигом</param>
        /// <param name="extraWindows">флаг объёмного отображения в перспективе</param>
        /// <param name="shiftUp">сдвиг вверх</param>
        /// <param name="shiftRight">сдвиг вправо</param>
        /// <param name="selectedIndex">индекс выделенного полигона</param>
        /// <returns>результат выполнения алгоритма</returns>
        internal override bool DrawLayerBasic(Graphics gr, int drawLevel, double tileSize, SettingsForMaps 
                       mapSettings, List<DrawableObject> imageInfo, int posXNew, int posYNew, 
                       double scale, bool shiftedWindows, bool extraWindows, int shiftUp, int shiftRight, int selectedIndex)
        {
            // The two modes are separate blocks, so if both flags are set both run and two
            // extrusions are drawn. Screen points are computed from grid through jr again, so
            // levelOfDetail, tileSize and the pan must match the DrawLayerFull call that filled
            // imageInfo.
            if (shiftedWindows == true)
            {
                // проверка необходимости прерывания алгоритма
                AbortDelegate IsAbort = mapSettings.ExternalAbortDelegate ?? new AbortDelegate(mapSettings.hl);

                int levelOfDetail = mapSettings.levelOfDetail;
                int shiftXMap = mapSettings.DeltaMouseX;
                int shiftYMap = mapSettings.DeltaMouseY;

                PolylineEntry[] bound = this.PrimaryLists[levelOfDetail];
                //вершины боковой грани
                Point[] ptShape = new Point[4];

                //карандаш
                Pen myPen = new Pen(Color.Black, 1);
                //кисть
                SolidBrush solidBrush = new SolidBrush(Color.Black);

                float[] dashValues = { 6, 6 };

                //описания полигонов в сетке
                int[] grid = this.FirstIndexes[levelOfDetail];

                //боковые грани
                for (int j = 0; j < imageInfo.Count; j++)
                {
                    //проверка необходимости прерывания алгоритма
                    if (j % 100 == 0 && IsAbort())
                        return false;

                    DrawableObject info = imageInfo[j];
                    // Only entries whose ju was set in DrawLayerFull are extruded.
                    if (info.ju == true)
                    {
                        int k = info.jr;
                        //количество точек для отображения
                        int n1 = grid[k + 1];

                        PaletteInfo polygonePalInfo = PaletteInfoArray.
                        PolygonePalItems[bound[info.jq].jn];

                        if (selectedIndex == info.jq)
                        {
                            // Selected side faces keep at most 0x9F of the outline colour's alpha
                            // and 0xBE of its red, and lose green and blue: opaque white
                            // 0xFFFFFFFF becomes 0x9FBE0000, a translucent dark red.
                            solidBrush.Color = Color.FromArgb((int)(polygonePalInfo.io.ToArgb() & 0x9FBE0000L));
                        }
                        else
                        {
                            // Unselected side faces use the outline colour at alpha 0x9F, so faces
                            // behind them show through.
                            solidBrush.Color = Color.FromArgb(0x9F, polygonePalInfo.io);
                        }

                        myPen.Color = Color.FromArgb(0x9F, polygonePalInfo.io);
                        myPen.Width = (float)polygonePalInfo.ip;
                        myPen.DashStyle = polygonePalInfo.ir;
                        if (polygonePalInfo.ir == System.Drawing.Drawing2D.DashStyle.Custom)
                        {
                            myPen.DashPattern = dashValues;
                        }

                        // One quad per edge: vertex m1, its raised copy, the raised copy of the
                        // next vertex m2, then m2. m2 wraps with % n1, so the last edge closes to
                        // vertex 0; with n1 = 3 the pairs are (0,1), (1,2), (2,0).
                        int m1 = 0;
                        for (int m2 = 1; m1 < n1; m1++)
                        {
                            int inc_x = (int)(grid[k + 8 + m1 * 2] / tileSize) + shiftXMap;
                            int inc_y = (int)(grid[k + 9 + m1 * 2] / tileSize) + shiftYMap;
                            ptShape[0].X = inc_x;
                            ptShape[0].Y = inc_y;
                            // The raised copy moves right by shiftRight and up by shiftUp, because
                            // screen Y grows downward: vertex (100, 200) with shiftRight 5 and
                            // shiftUp 8 becomes (105, 192).
                            ptShape[1].X = inc_x + shiftRight;
                            ptShape[1].Y = inc_y - shiftUp;
                            m2 = m2 % n1;
                            inc_x = (int)(grid[k + 8 + m2 * 2] / tileSize) + shiftXMap;
                            inc_y = (int)(grid[k + 9 + m2 * 2] / tileSize) + shiftYMap;
                            ptShape[2].X = inc_x + shiftRight;
                            ptShape[2].Y = inc_y - shiftUp;
                            ptShape[3].X = inc_x;
                            ptShape[3].Y = inc_y;
                            gr.DrawPolygon(myPen, ptShape);
                            gr.FillPolygon(solidBrush, ptShape);
                            m2++;
                        }
                    }
                }

                //верхние грани
                for (int j = 0; j < imageInfo.Count; j++)
                {
                    //проверка необходимости прерывания алгоритма
                    if (j % 100 == 0 && IsAbort())
                        return false;

                    // Second pass: all side faces are already drawn, so each top face also covers
                    // side faces of nearby polygons drawn earlier.
                    DrawableObject info = imageInfo[j];
                    if (info.ju == true)
                    {
                        int k = info.jr;
                        //количество точек для отображения
                        int n1 = grid[k + 1];

                        PaletteInfo polygonePalInfo = PaletteInfoArray.
                        PolygonePalItems[bound[info.jq].jn];

                        if (selectedIndex == info.jq)
                        {
                            solidBrush.Color = Color.Red;
                        }
                        else
                        {
                            // Top faces use the fill colour at alpha 0xDF, or opaque red when
                            // selected.
                            solidBrush.Color = Color.FromArgb(0xDF, polygonePalInfo.im);
                        }

                        myPen.Color = polygonePalInfo.io;
                        myPen.Width = (float)polygonePalInfo.ip;
                        myPen.DashStyle = polygonePalInfo.ir;
                        if (polygonePalInfo.ir == System.Drawing.Drawing2D.DashStyle.Custom)
                        {
                            myPen.DashPattern = dashValues;
                        }

                        Point[] ptMSLPolygone = new Point[n1];

                        // The top-face outline is drawn in translucent black at alpha 0xBF
                        // whatever the palette's outline colour; width and dash style still come
                        // from the palette.
                        myPen.Color = Color.FromArgb(0xBF, 0x00, 0x00, 0x00);
                        for (int n2 = 0; n2 < n1; n2++)
                        {
                            // The top face is the polygon moved by shiftRight and -shiftUp, the
                            // same move as the raised corners of the side quads, so the edges
                            // meet.
                            ptMSLPolygone[n2].X = (int)(grid[k + 8 + n2 * 2] / tileSize) + shiftXMap + shiftRight;
                            ptMSLPolygone[n2].Y = (int)(grid[k + 9 + n2 * 2] / tileSize) + shiftYMap - shiftUp;
                        }

                        gr.FillPolygon(solidBrush, ptMSLPolygone);
                        gr.DrawPolygon(myPen, ptMSLPolygone);
                    }
                }
            }

            // Perspective mode: the same two passes, with raised points pushed away from (posXNew,
            // posYNew) instead of a fixed offset.
            if (extraWindows == true)
            {
                // проверка необходимости прерывания алгоритма
                AbortDelegate IsAbort = mapSettings.ExternalAbortDelegate ?? new AbortDelegate(mapSettings.hl);

                int levelOfDetail = mapSettings.levelOfDetail;
                int shiftXMap = mapSettings.DeltaMouseX;
                int shiftYMap = mapSettings.DeltaMouseY;

                PolylineEntry[] bound = this.PrimaryLists[levelOfDetail];
                //вершины боковой грани
                Point[] ptShape = new Point[4];

                //описания полигонов в сетке
                int[] grid = this.FirstIndexes[levelOfDetail];

                //карандаш
                Pen myPen = new Pen(Color.Black, 1);
                //кисть
                SolidBrush solidBrush = new SolidBrush(Color.Black);

                float[] dashValues = { 6, 6 };

                //боковые грани
                for (int j = 0; j < imageInfo.Count; j++)
                {
                    //проверка необходимости прерывания алгоритма
                    if (j % 100 == 0 && IsAbort())
                        return false;

                    DrawableObject info = imageInfo[j];
                    if (info.ju == true)
                    {
                        int k = info.jr;
                        //количество точек для отображения
                        int n1 = grid[k + 1];

                        PaletteInfo polygonePalInfo = PaletteInfoArray.
                        PolygonePalItems[bound[info.jq].jn];

                        if (selectedIndex == info.jq)
                        {
                            solidBrush.Color = Color.FromArgb((int)(polygonePalInfo.io.ToArgb() & 0x9FBE0000L));
                        }
                        else
                        {
                            solidBrush.Color = Color.FromArgb(0x9F, polygonePalInfo.io);
                        }

                        myPen.Color = Color.FromArgb(0x9F, polygonePalInfo.io);
                        myPen.Width = (float)polygonePalInfo.ip;
                        myPen.DashStyle = polygonePalInfo.ir;
                        if (polygonePalInfo.ir == System.Drawing.Drawing2D.DashStyle.Custom)
                        {
                            myPen.DashPattern = dashValues;
                        }

                        int m1 = 0;
                        for (int m2 = 1; m1 < n1; m1++)
                        {
                            int inc_x = (int)(grid[k + 8 + m1 * 2] / tileSize) + shiftXMap;
                            int inc_y = (int)(grid[k + 9 + m1 * 2] / tileSize) + shiftYMap;
                            ptShape[0].X = inc_x;
                            ptShape[0].Y = inc_y;
                            // Each point moves away from the centre by scale times its distance,
                            // so far points move more: inc_x 300, posXNew 200, scale 0.2 gives 300
                            // + 20 = 320, and a point at the centre stays put.
                            ptShape[1].X = inc_x + (int)((inc_x - posXNew) * scale);
                            ptShape[1].Y = inc_y + (int)((inc_y - posYNew) * scale);
                            // Wraps the next-vertex index as in the shifted mode, closing the last
                            // edge to vertex 0.
                            m2 = m2 % n1;
                            inc_x = (int)(grid[k + 8 + m2 * 2] / tileSize) + shiftXMap;
                            inc_y = (int)(grid[k + 9 + m2 * 2] / tileSize) + shiftYMap;
                            ptShape[2].X = inc_x + (int)((inc_x - posXNew) * scale);
                            ptShape[2].Y = inc_y + (int)((inc_y - posYNew) * scale);
                            ptShape[3].X = inc_x;
                            ptShape[3].Y = inc_y;
                            gr.DrawPolygon(myPen, ptShape);
                            gr.FillPolygon(solidBrush, ptShape);
                            m2++;
                        }
                    }
                }

                //верхние грани
                for (int j = 0; j < imageInfo.Count; j++)
                {
                    //проверка необходимости прерывания алгоритма
                    if (j % 100 == 0 && IsAbort())
                        return false;

                    DrawableObject info = imageInfo[j];
                    if (info.ju == true)
                    {
                        int k = info.jr;
                        //количество точек для отображения
                        int n1 = grid[k + 1];

                        PaletteInfo polygonePalInfo = PaletteInfoArray.
                        PolygonePalItems[bound[info.jq].jn];

                        if (selectedIndex == info.jq)
                        {
                            solidBrush.Color = Color.Red;
                        }
                        else
                        {
                            solidBrush.Color = Color.FromArgb(0xDF, polygonePalInfo.im);
                        }

                        myPen.Color = polygonePalInfo.io;
                        myPen.Width = (float)polygonePalInfo.ip;
                        myPen.DashStyle = polygonePalInfo.ir;
                        if (polygonePalInfo.ir == System.Drawing.Drawing2D.DashStyle.Custom)
                        {
                            myPen.DashPattern = dashValues;
                        }

                        Point[] ptMSLPolygone = new Point[n1];

                        myPen.Color = Color.FromArgb(0xBF, 0x00, 0x00, 0x00);
                        for (int n2 = 0; n2 < n1; n2++)
                        {
                            int inc_x = (int)(grid[k + 8 + n2 * 2] / tileSize) + shiftXMap;
                            int inc_y = (int)(grid[k + 9 + n2 * 2] / tileSize) + shiftYMap;
                            // Same mapping as the side quads' outer corners, so the top face lines
                            // up with them and with the label anchor from DrawLayerFull.
                            ptMSLPolygone[n2].X = inc_x + (int)((inc_x - posXNew) * scale);
                            ptMSLPolygone[n2].Y = inc_y + (int)((inc_y - posYNew) * scale);
                        }

                        gr.FillPolygon(solidBrush, ptMSLPolygone);
                        gr.DrawPolygon(myPen, ptMSLPolygone);
                    }
                }
            }
            // Also returns true when neither flag is set, in which case nothing is drawn.
            return true;
        }
    }
}
