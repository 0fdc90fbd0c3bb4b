/*
 * Draws extruded buildings, point icons and text labels for polygons, lines and points onto a GDI+
 * Graphics, and supplies the projection and point-in-polygon helpers that go with them. The
 * drawing methods all read per-level-of-detail arrays chosen by
 * CurrentConfigurationMap.levelOfDetail. An object's vertices sit at offset+8 as x,y pairs and are
 * turned into screen pixels by dividing by zoom and adding DeltaMouseX/Y. Each loop polls an abort
 * delegate on every hundredth item and returns false if asked to stop, true otherwise.
 * DrawPointers builds the list that DrawTextPoi later reads, so it must run first. The geographic
 * converters map longitude/latitude into array units whose Y grows downward from a top latitude.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Data.SQLite;
using System.Security.Cryptography;

namespace Maler
{
	public partial class VectorMap : VectorMapAbstract
	{
        /// <summary>
        /// Отрисовка полигонов в трехмерном пространстве
        /// </summary>
        internal override bool Draw3DPolygon(Graphics grBack, int ZoomInput, double zoom, SettingsVectorMaps CurrentConfigurationMap,
		                                     List <DinamicTextObj> DinamicTempMassPolg, int CenterSymmetryX, int CenterSymmetryY, double ConstVisot,
		                                     TypeMode3D typeMode3D, int VisotaDoma, int NaklonDoma, int IndexSelectPolygone)
        {
			// Isometry: every roof vertex is moved by the same fixed offset (NaklonDoma right,
			// VisotaDoma up), so all buildings lean the same way.
			if (typeMode3D == TypeMode3D.ModeIsometry) {
				#region Изометрия
				// An external abort delegate takes precedence; without one the configuration's own
				// manual-event check is used.
				AbortDelegate myAbortDelegate = CurrentConfigurationMap.ExternalAbortDelegate != null ? CurrentConfigurationMap.ExternalAbortDelegate : new AbortDelegate(CurrentConfigurationMap.AbortByManualEvent);
				int levelOfDetail = CurrentConfigurationMap.levelOfDetail;
				int deltaMouseX = CurrentConfigurationMap.DeltaMouseX;
				int deltaMouseY = CurrentConfigurationMap.DeltaMouseY;
				// The InfoObject and int arrays for the current level of detail are read once and
				// shared by both passes below.
				InfoObject[] DataInfPolygoneCurr = DataInfPolygone[levelOfDetail];
				Point[] pStr = new Point[4];
				Pen myPen = new Pen(Color.Black, 1);
				SolidBrush brush = new SolidBrush(Color.Black);
				float [] dash = {6, 6}; // для пунктирной линии
				int[] IntArrayCurr = IntArrayPolygone[levelOfDetail];
				int index;
				// First pass draws the walls of every building, so the roofs drawn in the second
				// pass land on top of them.
				for (index = 0; index < DinamicTempMassPolg.Count; index++) {
					// Polling on indices 0, 100, 200 and so on keeps the abort check cheap; an
					// abort leaves the picture half drawn and returns false.
					if (index % 100 == 0 && myAbortDelegate())
		            {
						return false;
					}
					DinamicTextObj PointerInfoPolygone = DinamicTempMassPolg[index];
                	// Only entries flagged for 3D are extruded; others in the list are skipped in
                	// both passes.
                	if (PointerInfoPolygone.EnableHouse3D) {
						// CountIOnbj is the object's start offset in the int array; CountStringObj
						// indexes its InfoObject, whose IndexObject picks the palette entry.
						int ij = PointerInfoPolygone.CountIOnbj;
						// The vertex count is kept one slot after the object's start offset, and
						// the coordinates begin at offset 8.
						int k = IntArrayCurr[ij + 1];
						PaletteInfo palPolygon = PaletteInfoArray.PolygonePalItems[DataInfPolygoneCurr[PointerInfoPolygone.CountStringObj].IndexObject];
						
						// For the selected polygon the ARGB value is masked with 0xAFBE0000, which
						// keeps only some alpha and red bits and zeroes green and blue; other
						// walls get TooColor at alpha 175.
						if (IndexSelectPolygone == PointerInfoPolygone.CountStringObj) { brush.Color = Color.FromArgb((int)(palPolygon.TooColor.ToArgb() & (((Int64)175 << 24) + 0xBE0000))); } else { brush.Color = Color.FromArgb(175, palPolygon.TooColor); } 
	                    myPen.Color = Color.FromArgb(175, palPolygon.TooColor);
	                    myPen.Width = (float)palPolygon.Width;
	                    myPen.DashStyle = palPolygon.TypeLine;
	                    // A Custom dash style is given a fixed 6-on, 6-off pattern because the
	                    // palette supplies no pattern of its own.
	                    if (palPolygon.TypeLine == DashStyle.Custom) {
	                        myPen.DashPattern = dash; // сброс в пунктир
	                    }
						
						int int1 = 0;
						int int2 = 1;
						int s11; int s12; int s21; int s22;
						// Each wall is the quadrilateral between one edge on the ground and the
						// same edge shifted to roof height; k vertices give k walls.
						while (int1 < k) {
							// Dividing by zoom scales stored coordinates to pixels; the cast
							// truncates toward zero before the mouse pan offset is added.
							s11 = (int)(IntArrayCurr[ij + 8 + int1 * 2] / zoom) + deltaMouseX;
							s12 = (int)(IntArrayCurr[ij + 9 + int1 * 2] / zoom) + deltaMouseY;

                            pStr[0].X = s11;
                            pStr[0].Y = s12;
                            // Roof corner: moved right by NaklonDoma and up by VisotaDoma, since
                            // screen Y grows downward. Example: base (100,200), NaklonDoma 5,
                            // VisotaDoma 20 gives (105,180).
                            pStr[1].X = s11 + NaklonDoma;
                            pStr[1].Y = s12 - VisotaDoma;

                            // Wrapping the next-vertex index closes the outline: with k = 4, the
                            // wall from vertex 3 uses vertex 4 % 4 = 0.
                            int2 = (int2 % k);
						    s21 = (int)(IntArrayCurr[ij + 8 + int2 * 2] / zoom) + deltaMouseX;
							s22 = (int)(IntArrayCurr[ij + 9 + int2 * 2] / zoom) + deltaMouseY;

                            pStr[2].X = s21 + NaklonDoma;
                            pStr[2].Y = s22 - VisotaDoma;
                            pStr[3].X = s21;
                            pStr[3].Y = s22;

                            // Outline and fill both use the palette's TooColor, so walls read as
                            // translucent faces of one color.
                            grBack.DrawPolygon(myPen, pStr);
                            grBack.FillPolygon(brush, pStr); 
							int1++; int2++;
						}
					}
				}

				// Second pass draws each roof as the whole polygon shifted by the same offset as
				// the wall tops.
				int lineIndex = 0;
				for (; lineIndex < DinamicTempMassPolg.Count; lineIndex++) {
					if ((lineIndex % 100) == 0 && myAbortDelegate())
		            {
						return false;
					}
					DinamicTextObj PointerInfoPolygone = DinamicTempMassPolg[lineIndex];
                    if (PointerInfoPolygone.EnableHouse3D) {
						int ij = PointerInfoPolygone.CountIOnbj;
						int k = IntArrayCurr[ij + 1];
						PaletteInfo palPolygon = PaletteInfoArray.PolygonePalItems[DataInfPolygoneCurr[PointerInfoPolygone.CountStringObj].IndexObject];
						
						// The selected roof is filled solid red; others use the palette fill Color
						// at alpha 223.
						if (IndexSelectPolygone == PointerInfoPolygone.CountStringObj) { brush.Color = Color.Red; } else { brush.Color = Color.FromArgb(223, palPolygon.Color); } 
	                    myPen.Color = palPolygon.TooColor;
	                    myPen.Width = (float)palPolygon.Width;
	                    myPen.DashStyle = palPolygon.TypeLine;
	                    if (palPolygon.TypeLine == DashStyle.Custom) { myPen.DashPattern = dash; } // сброс в пунктир

						// A fresh point array is allocated per roof because vertex counts differ
						// between polygons.
						Point[] PolygonePoints = new Point[k];
                		// The roof outline is drawn in black at alpha 191 regardless of the
                		// palette pen color.
                		myPen.Color = Color.FromArgb(191, 0, 0, 0);
						for (int i = 0; i < k; i++) {
							// Same offset as pStr[1] in the wall pass, so roof corners meet the
							// tops of the walls exactly.
							PolygonePoints[i].X = (int)(IntArrayCurr[ij + 8 + i * 2] / zoom) + deltaMouseX + NaklonDoma;
							PolygonePoints[i].Y = (int)(IntArrayCurr[ij + 9 + i * 2] / zoom) + deltaMouseY - VisotaDoma;
						}
                        
						// Filling before outlining keeps the whole outline visible on top of the
						// roof.
						grBack.FillPolygon(brush, PolygonePoints);
            			grBack.DrawPolygon(myPen, PolygonePoints);
					}
				}
				#endregion
			}

            // Perspective: the roof offset grows with a vertex's distance from the vanishing point
            // (CenterSymmetryX, CenterSymmetryY), so buildings lean away from it.
            if (typeMode3D == TypeMode3D.ModePerspective) {
				#region Перспектива
				AbortDelegate myAbortDelegate = CurrentConfigurationMap.ExternalAbortDelegate != null ? CurrentConfigurationMap.ExternalAbortDelegate : new AbortDelegate(CurrentConfigurationMap.AbortByManualEvent);
				int levelOfDetail = CurrentConfigurationMap.levelOfDetail;
				int deltaMouseX = CurrentConfigurationMap.DeltaMouseX;
				int deltaMouseY = CurrentConfigurationMap.DeltaMouseY;
				InfoObject[] DataInfPolygoneCurr = DataInfPolygone[levelOfDetail];
				Point[] pStr = new Point[4];
				int[] IntArrayCurr = IntArrayPolygone[levelOfDetail];
				Pen myPen = new Pen(Color.Black, 1);
				SolidBrush brush = new SolidBrush(Color.Black);
				float [] dash = {6, 6}; // для пунктирной линии
				int index;
				for (index = 0; index < DinamicTempMassPolg.Count; index++) {
					if (index % 100 == 0 && myAbortDelegate())
		            {
						return false;
					}
					DinamicTextObj PointerInfoPolygone = DinamicTempMassPolg[index];
                    if (PointerInfoPolygone.EnableHouse3D) {
						int ij = PointerInfoPolygone.CountIOnbj;
						int k = IntArrayCurr[ij + 1];
						PaletteInfo palPolygon = PaletteInfoArray.PolygonePalItems[DataInfPolygoneCurr[PointerInfoPolygone.CountStringObj].IndexObject];
						
						if (IndexSelectPolygone == PointerInfoPolygone.CountStringObj) { brush.Color = Color.FromArgb((int)(palPolygon.TooColor.ToArgb() & (((Int64)175 << 24) + 0xBE0000))); } else { brush.Color = Color.FromArgb(175, palPolygon.TooColor); } 
	                    myPen.Color = Color.FromArgb(175, palPolygon.TooColor);
	                    myPen.Width = (float)palPolygon.Width;
	                    myPen.DashStyle = palPolygon.TypeLine;
	                    if (palPolygon.TypeLine == DashStyle.Custom) {
	                        myPen.DashPattern = dash; // сброс в пунктир
	                    }
						
						int int1 = 0;
						int int2 = 1;
						int s11; int s12; int s21; int s22;
						while (int1 < k) {
							s11 = (int)(IntArrayCurr[ij + 8 + int1 * 2] / zoom) + deltaMouseX;
							s12 = (int)(IntArrayCurr[ij + 9 + int1 * 2] / zoom) + deltaMouseY;

                            pStr[0].X = s11;
                            pStr[0].Y = s12;
                            // Roof point = base + (base − center) × ConstVisot. Example: s11 =
                            // 300, CenterSymmetryX = 200, ConstVisot = 0.1 gives 300 + 10 = 310; a
                            // vertex at the center does not move.
                            pStr[1].X = s11 + (int)((s11 - CenterSymmetryX) * ConstVisot);
                            pStr[1].Y = s12 + (int)((s12 - CenterSymmetryY) * ConstVisot);

                            // Wraps to vertex 0 for the last wall, closing the ring as in the
                            // isometric pass.
                            int2 = (int2 % k);
						    s21 = (int)(IntArrayCurr[ij + 8 + int2 * 2] / zoom) + deltaMouseX;
							s22 = (int)(IntArrayCurr[ij + 9 + int2 * 2] / zoom) + deltaMouseY;

                            // The second edge end is pushed outward with the same formula, so
                            // adjacent walls share their top corners.
                            pStr[2].X = s21 + (int)((s21 - CenterSymmetryX) * ConstVisot);
                            pStr[2].Y = s22 + (int)((s22 - CenterSymmetryY) * ConstVisot);
                            pStr[3].X = s21;
                            pStr[3].Y = s22;

                            grBack.DrawPolygon(myPen, pStr);
                            grBack.FillPolygon(brush, pStr); 
							int1++; int2++;
						}
					}
				}

				// Roof pass for perspective; each roof vertex is scaled away from the center
				// exactly as the wall tops were.
				int lineIndex = 0;
				for (; lineIndex < DinamicTempMassPolg.Count; lineIndex++) {
					if ((lineIndex % 100) == 0 && myAbortDelegate())
		            {
						return false;
					}
					DinamicTextObj PointerInfoPolygone = DinamicTempMassPolg[lineIndex];
                    if (PointerInfoPolygone.EnableHouse3D) {
						int ij = PointerInfoPolygone.CountIOnbj;
						int k = IntArrayCurr[ij + 1];
						PaletteInfo palPolygon = PaletteInfoArray.PolygonePalItems[DataInfPolygoneCurr[PointerInfoPolygone.CountStringObj].IndexObject];
						
						if (IndexSelectPolygone == PointerInfoPolygone.CountStringObj) { brush.Color = Color.Red; } else { brush.Color = Color.FromArgb(223, palPolygon.Color); } 
	                    myPen.Color = palPolygon.TooColor;
	                    myPen.Width = (float)palPolygon.Width;
	                    myPen.DashStyle = palPolygon.TypeLine;
	                    if (palPolygon.TypeLine == DashStyle.Custom) { myPen.DashPattern = dash; } // сброс в пунктир

						// Allocated per roof since each polygon may have a different vertex count
						// k.
						Point[] PolygonePoints = new Point[k];
                		myPen.Color = Color.FromArgb(191, 0, 0, 0);
						for (int i = 0; i < k; i++) {
							
							int s11 = (int)(IntArrayCurr[ij + 8 + i * 2] / zoom) + deltaMouseX;
							int s22 = (int)(IntArrayCurr[ij + 9 + i * 2] / zoom) + deltaMouseY;
							
							// Matches the wall-top formula in the first pass, so the roof sits on
							// the walls.
							PolygonePoints[i].X = s11 + (int)((s11 - CenterSymmetryX) * ConstVisot);
							PolygonePoints[i].Y = s22 + (int)((s22 - CenterSymmetryY) * ConstVisot);
						}
                        
						grBack.FillPolygon(brush, PolygonePoints);
            			grBack.DrawPolygon(myPen, PolygonePoints);
					}
				}
				#endregion
			}
			
			// Reached when neither mode matched or drawing ran to the end; only an abort returns
			// false.
			return true;
		}
		
        /// <summary>
        /// Отрисовка "Pointers"
        /// </summary>
        internal override bool DrawPointers(Graphics grBack, int ZoomInput, int ZoomInputText, double zoom, SettingsVectorMaps CurrentConfigurationMap,
                                            List<DinamicTextObj> DinamicTempMassPoit, Int64 u11x, Int64 u12x, Int64 u11y, Int64 u12y, Int64 u21x, Int64 u22x, Int64 u21y, Int64 u22y,
                                            int IndexSelectPointers)
        {
			// When POI drawing is disabled nothing is drawn and the list stays unchanged, yet the
			// method still reports success.
			if (CurrentConfigurationMap.EnableDisableMalerPoi) {
				Pen myPen = new Pen(Color.Red, 1);
				AbortDelegate myAbortDelegate = CurrentConfigurationMap.ExternalAbortDelegate != null ? CurrentConfigurationMap.ExternalAbortDelegate : new AbortDelegate(CurrentConfigurationMap.AbortByManualEvent);
				int levelOfDetail = CurrentConfigurationMap.levelOfDetail;
				int deltaMouseX = CurrentConfigurationMap.DeltaMouseX;
				int deltaMouseY = CurrentConfigurationMap.DeltaMouseY;
				int CounterIntMassPointersCurr = CounterIntMassPointers[levelOfDetail];
				int[] IntArrayCurr = IntArrayPointers[levelOfDetail];
                string[] StringArrayCurr = StringArrayPointers[levelOfDetail];
				InfoObject[] DataInfPointersCurr = DataInfPointers[levelOfDetail];
                int i1 = 0, index = 0;
                // Each point takes 10 ints in the array, so i1 walks in steps of 10 while index
                // counts points for the InfoObject and string arrays; every branch advances both
                // together.
                while (i1 < CounterIntMassPointersCurr) {
			        // index grows on every iteration, so the abort delegate is asked once per
			        // hundred points.
			        if (index % 100 == 0 && myAbortDelegate())
			        {
						return false;
					}
                    
					InfoObject PointersData = DataInfPointersCurr[index];
                    PaletteInfo palPointers = PaletteInfoArray.PointPalItems[PointersData.IndexObject];
                    
					// A point is shown only once the input zoom has reached its palette ZoomType
					// threshold.
					if (palPointers.ZoomType <= ZoomInput) {
						int currentX = IntArrayCurr[i1 + 8];
						int currentY = IntArrayCurr[i1 + 9];
						// Visibility is tested in stored map units against two inclusive
						// rectangles, u1 and u2; a point inside either one is drawn.
						bool DangerousPoint = (u11x <= currentX) && (currentX <= u12x) && (u11y <= currentY) && (currentY <= u12y);
			            DangerousPoint     |= (u21x <= currentX) && (currentX <= u22x) && (u21y <= currentY) && (currentY <= u22y);
						if (DangerousPoint) {
							// Every visible point gets an entry, even without a label, so the list
							// holds all drawn POIs for later use.
							DinamicTextObj PointerInfoPointers = new DinamicTextObj(i1, index, PointersData.IndexObject);
							
							// Converted to screen pixels only after the rectangle test, which
							// worked in unscaled units.
							currentX = (int)(currentX / zoom) + deltaMouseX;
							currentY = (int)(currentY / zoom) + deltaMouseY;

                            // The selected point gets a red frame of ImageSelWidth ×
                            // ImageSelHeight centered on it, drawn before the icon.
                            if (IndexSelectPointers == index) { // Подсветка элемента
								
								grBack.DrawRectangle(myPen, 
								                     (currentX - palPointers.ImageSelWidthOfTwo), (currentY - palPointers.ImageSelHeightOfTwo), 
								                     palPointers.ImageSelWidth, palPointers.ImageSelHeight);
							}

                            // Icon points draw their image centered on the point, and any label
                            // goes below it by ImageOffsetTextY.
                            if (palPointers.UseSlopeCenter) {
                                Image image = palPointers.ImagePoi;
                            	// The palette image is shared across calls, so drawing it is
                            	// serialized by locking on the image object.
                            	lock (image) {
									grBack.DrawImage(image, (currentX - palPointers.ImageWidthOfTwo), (currentY - palPointers.ImageHeightOfTwo));
								}
                            	
								// Labels appear only when ZoomInputText is strictly above the
								// palette ZoomText; at the same value only the icon is drawn.
								if (ZoomInputText > palPointers.ZoomText) {
									PointerInfoPointers.CounterPointText = 1;
									PointerInfoPointers.PointerTextInfo = new InfoText[1];
									PointerInfoPointers.PointerTextInfo[0].x0 = currentX;
									PointerInfoPointers.PointerTextInfo[0].y0 = currentY + palPointers.ImageOffsetTextY;
									PointerInfoPointers.printString = StringArrayCurr[index];
									PointerInfoPointers.font = PaletteInfoArray.PointPalItems[PointersData.IndexObject].font;
								}
							} else if(ZoomInputText > palPointers.ZoomText) {
								Font myFont = PaletteInfoArray.PointPalItems[PointersData.IndexObject].font;
								string printString = StringArrayCurr[index];
                                SizeF sz = grBack.MeasureString(printString, myFont);
                                
								PointerInfoPointers.CounterPointText = 1;
								PointerInfoPointers.PointerTextInfo = new InfoText[1];
								// Centering subtracts half the measured size: text 60×14 at
								// (300,200) starts at (270,193).
								PointerInfoPointers.PointerTextInfo[0].x0 = (int)(currentX - sz.Width / 2);
								PointerInfoPointers.PointerTextInfo[0].y0 = (int)(currentY - sz.Height / 2);
								PointerInfoPointers.printString = printString;
								PointerInfoPointers.font = myFont;
							}
							// Entries whose PointerTextInfo was set here are drawn later by
							// DrawTextPoi.
							DinamicTempMassPoit.Add(PointerInfoPointers);
                            i1 += 10;
							index++;
						} else {
							i1 += 10;
							index++;
						}
					} else {
						i1 += 10;
						index++;
					}
				}
			}
			
			return true;
		}
		
        /// <summary>
        /// Печать текстов для полигонов
        /// </summary>
        internal override bool DrawTextPolygon(Graphics grBack, int ZoomInput, SettingsVectorMaps CurrentConfigurationMap, 
		                                       List<DinamicTextObj> DinamicTempMassPolg)
        {
			// Draws labels for polygons that were given PointerTextInfo earlier; only the first
			// text position is used.
			SolidBrush brush = new SolidBrush(Color.Black);
			AbortDelegate myAbortDelegate = CurrentConfigurationMap.ExternalAbortDelegate != null ? CurrentConfigurationMap.ExternalAbortDelegate : new AbortDelegate(CurrentConfigurationMap.AbortByManualEvent);
			for (int i = 0; i < DinamicTempMassPolg.Count; i++) {
				if (i % 100 == 0 && myAbortDelegate())
		        {
					return false;
				}
				DinamicTextObj DinamicTextObject = DinamicTempMassPolg[i];
					
				// Entries without text info are skipped, so polygons without labels cost only the
				// abort check.
				if (DinamicTextObject.PointerTextInfo != null) {
					Font font = PaletteInfoArray.PolygonePalItems[DinamicTextObject.IndexObject].font;
					brush.Color = PaletteInfoArray.PolygonePalItems[DinamicTextObject.IndexObject].FontColor;
					// Rotated labels: the text is drawn from x0,y0 at angleTheText, which is
					// passed to RotateTransform as is and so is read in degrees.
					if (PaletteInfoArray.PolygonePalItems[DinamicTextObject.IndexObject].UseSlopeCenter) {
						SizeF sz = grBack.MeasureString(DinamicTextObject.printString, font);
						// DlinaText is compared with the squared text width here: text 40 px wide
						// is drawn only if DlinaText exceeds 1600.
						if (DinamicTextObject.PointerTextInfo[0].DlinaText > (sz.Width * sz.Width)) {
							// The current transform is cloned first so the translate and rotate
							// below can be undone after drawing.
							Matrix myMatrix = grBack.Transform.Clone();
							grBack.TranslateTransform(DinamicTextObject.PointerTextInfo[0].x0, DinamicTextObject.PointerTextInfo[0].y0);
							grBack.RotateTransform(DinamicTextObject.PointerTextInfo[0].angleTheText);
							grBack.DrawString(DinamicTextObject.printString, font, brush, 0, 0);
                            // Restoring the saved matrix keeps the rotation from affecting later
                            // labels and later drawing.
                            grBack.Transform = myMatrix;
                        }
					} else {
						SizeF sz = grBack.MeasureString(DinamicTextObject.printString, font);
	                    // Unrotated labels compare DlinaText with the plain width and are centered
	                    // on x0,y0.
	                    if (DinamicTextObject.PointerTextInfo[0].DlinaText > sz.Width) {
		                    grBack.DrawString(DinamicTextObject.printString, font, brush, 
					                          (float)(DinamicTextObject.PointerTextInfo[0].x0 - sz.Width / 2), (float)(DinamicTextObject.PointerTextInfo[0].y0 - sz.Height / 2));
						}
					}
				}
				
				DinamicTextObject = null;
			}
			
			return true;
		}
		
        /// <summary>
        /// Печать текстов для линий
        /// </summary>
        internal override bool DrawTextLine(Graphics grBack, SettingsVectorMaps CurrentConfigurationMap,
                             List<DinamicTextObj> DinamicTempMassLine)
        {
			SolidBrush brush = new SolidBrush(Color.Black);
			Pen myPen = new Pen(Color.Black, 1);
			AbortDelegate myAbortDelegate = CurrentConfigurationMap.ExternalAbortDelegate != null ? CurrentConfigurationMap.ExternalAbortDelegate : new AbortDelegate(CurrentConfigurationMap.AbortByManualEvent);
			
			// FlagOfTheTextOnTheLine picks placement: when set, text is centered across the line;
			// otherwise its top edge sits on the line.
			if (PaletteInfoArray.FlagOfTheTextOnTheLine) {
				int index = 0;
				for (; index < DinamicTempMassLine.Count; index++) {
					if (index % 100 == 0 && myAbortDelegate())
		            {
						return false;
					}
					DinamicTextObj DinamicTextObject = DinamicTempMassLine[index];
					if (DinamicTextObject.PointerTextInfo != null) {
						brush.Color = PaletteInfoArray.PolylinePalItems[DinamicTextObject.IndexObject].FontColor;
						
                    	string str = DinamicTextObject.printString;
						// Not every text position is used: up to 3 positions draw all of them, 4–5
						// draw every second one, 6 or more draw every third one.
						int imassStep = (DinamicTextObject.CounterPointText <= 3) ? (1) : ((DinamicTextObject.CounterPointText <= 5) ? (2) : (3));
						SizeF sz = DinamicTextObject.Sz;
						// A positive indexTextBox also draws a frame of the text's size around
						// each label.
						if (DinamicTextObject.indexTextBox > 0) {
							for (int imass = 0; imass < DinamicTextObject.CounterPointText; imass++) {
								if ((imass % imassStep) == 0) {
	                        		int currentX = DinamicTextObject.PointerTextInfo[imass].x0;
	                        		int currentY = DinamicTextObject.PointerTextInfo[imass].y0;
	                            	double myAngle = DinamicTextObject.PointerTextInfo[imass].angleTheText;
									
									#region Вычисление поправок
									// Вычисление поправки по X
		                           	currentX += (int)(sz.Height / 2 * Math.Sin(myAngle));
		                            // Вычисление поправки по Y
		                           	currentY -= (int)(sz.Height / 2 * Math.Cos(myAngle));
		                            
									// Вычисление поправки для длины текста по X
			                        currentX -= (int)(sz.Width / 2 * Math.Cos(myAngle));
			                        // Вычисление поправки для длины текста по Y
			                        currentY -= (int)(sz.Width / 2 * Math.Sin(myAngle));
									#endregion
									// The offsets move the text origin by half the height across
									// the line and half the width back along it, with myAngle in
									// radians. Example: angle 0, size 40×10, point (100,50) gives
									// origin (80,45).
									Matrix myMatrix = grBack.Transform.Clone();
									
		                            grBack.TranslateTransform(currentX, currentY);
		                        	// myAngle is stored in radians here and converted to degrees
		                        	// for RotateTransform.
		                        	grBack.RotateTransform((float) (myAngle * (180 / Math.PI)));
			                        grBack.DrawString(str, DinamicTextObject.font, brush, 0, 0);
			                        // The frame is drawn in the rotated space at the text origin,
			                        // so it follows the label's angle.
			                        grBack.DrawRectangle(myPen, 0, 0, sz.Width, sz.Height);
			                        
			                        grBack.Transform = myMatrix;
	                            }
	                        }
                        } else {
							for (int imass = 0; imass < DinamicTextObject.CounterPointText; imass++) {
								if ((imass % imassStep) == 0) {
	                        		int currentX = DinamicTextObject.PointerTextInfo[imass].x0;
	                        		int currentY = DinamicTextObject.PointerTextInfo[imass].y0;
	                            	double myAngle = DinamicTextObject.PointerTextInfo[imass].angleTheText;
									
									#region Вычисление поправок
									// Вычисление поправки по X
		                           	currentX += (int)(sz.Height / 2 * Math.Sin(myAngle));
		                            // Вычисление поправки по Y
		                           	currentY -= (int)(sz.Height / 2 * Math.Cos(myAngle));
		                            
									// Вычисление поправки для длины текста по X
			                        currentX -= (int)(sz.Width / 2 * Math.Cos(myAngle));
			                        // Вычисление поправки для длины текста по Y
			                        currentY -= (int)(sz.Width / 2 * Math.Sin(myAngle));
									#endregion
									
									Matrix myMatrix = grBack.Transform.Clone();
		                            grBack.TranslateTransform(currentX, currentY);
		                        	grBack.RotateTransform((float) (myAngle * (180 / Math.PI)));
			                        grBack.DrawString(str, DinamicTextObject.font, brush, 0, 0);
			                        
			                        grBack.Transform = myMatrix;
	                            }
	                        }
						}
                        
						
						// Clearing the text info marks the entry as drawn; running this method
						// again on the same list skips it.
						DinamicTextObject.PointerTextInfo = null;
					}
					
					DinamicTextObject = null;
				}
			} else {
				// Without the flag only the half-width shift is applied, so the label hangs below
				// the line: angle 0, size 40×10, point (100,50) gives origin (80,50).
				int index = 0;
				for (; index < DinamicTempMassLine.Count; index++) {
					if (index % 100 == 0 && myAbortDelegate())
		            {
						return false;
					}
					DinamicTextObj DinamicTextObject = DinamicTempMassLine[index];
					if (DinamicTextObject.PointerTextInfo != null) {
						brush.Color = PaletteInfoArray.PolylinePalItems[DinamicTextObject.IndexObject].FontColor;
						
						string str = DinamicTextObject.printString;
						int imassStep = (DinamicTextObject.CounterPointText <= 3) ? (1) : ((DinamicTextObject.CounterPointText <= 5) ? (2) : (3));
						SizeF sz = DinamicTextObject.Sz;
						if (DinamicTextObject.indexTextBox > 0) {
							for (int imass = 0; imass < DinamicTextObject.CounterPointText; imass++) {
                                if ((imass % imassStep) == 0) {
                                    int currentX = DinamicTextObject.PointerTextInfo[imass].x0;
                                    int currentY = DinamicTextObject.PointerTextInfo[imass].y0;
                                    double myAngle = DinamicTextObject.PointerTextInfo[imass].angleTheText;
									
							        // Saved before the shift and rotation, then restored after
							        // drawing so each label starts from the same transform.
							        Matrix myMatrix = grBack.Transform.Clone();
									#region Вычисление поправок
									// Вычисление поправки для длины текста по X
			                        currentX -= (int)(sz.Width / 2 * Math.Cos(myAngle));
			                        // Вычисление поправки для длины текста по Y
			                        currentY -= (int)(sz.Width / 2 * Math.Sin(myAngle));
									#endregion

                                    // The translate and rotate put the text baseline along the
                                    // line direction starting at the shifted origin.
                                    grBack.TranslateTransform(currentX, currentY);
                                	grBack.RotateTransform((float) (myAngle * (180 / Math.PI)));
                                    grBack.DrawString(str, DinamicTextObject.font, brush, 0, 0);
                                    grBack.DrawRectangle(myPen, 0, 0, sz.Width, sz.Height);

                                    grBack.Transform = myMatrix;
                                }
                            }
                        } else {
							for (int imass = 0; imass < DinamicTextObject.CounterPointText; imass++) {
                                if ((imass % imassStep) == 0) {
                                    int currentX = DinamicTextObject.PointerTextInfo[imass].x0;
                                    int currentY = DinamicTextObject.PointerTextInfo[imass].y0;
                                    double myAngle = DinamicTextObject.PointerTextInfo[imass].angleTheText;
									
							        Matrix myMatrix = grBack.Transform.Clone();
									#region Вычисление поправок
									// Вычисление поправки для длины текста по X
			                        currentX -= (int)(sz.Width / 2 * Math.Cos(myAngle));
			                        // Вычисление поправки для длины текста по Y
			                        currentY -= (int)(sz.Width / 2 * Math.Sin(myAngle));
									#endregion

                                    grBack.TranslateTransform(currentX, currentY);
                                	grBack.RotateTransform((float) (myAngle * (180 / Math.PI)));
                                    grBack.DrawString(str, DinamicTextObject.font, brush, 0, 0);

                                    grBack.Transform = myMatrix;
                                }
                            }
						}
                        
						DinamicTextObject.PointerTextInfo = null;
					}
					
					DinamicTextObject = null;
				}
			}
			
			return true;
		}
		
        /// <summary>
        /// Печать текста для POINTERS
        /// </summary>
        internal override bool DrawTextPoi(Graphics grBack, int ZoomInput, SettingsVectorMaps CurrentConfigurationMap, 
                                           List<DinamicTextObj> DinamicTempMassPoit)
        {
			// Point labels are drawn only when both POI drawing and POI text drawing are enabled.
			if (CurrentConfigurationMap.EnableDisableMalerPoi && CurrentConfigurationMap.EnableDisableMalerTextPoi) { 
				SolidBrush brush = new SolidBrush(Color.Black);
				AbortDelegate myAbortDelegate = CurrentConfigurationMap.ExternalAbortDelegate != null ? CurrentConfigurationMap.ExternalAbortDelegate : new AbortDelegate(CurrentConfigurationMap.AbortByManualEvent);
				
				for (int i = 0; i < DinamicTempMassPoit.Count; i++) {
					if (i % 100 == 0 && myAbortDelegate())
		            {
						return false;
					}
					DinamicTextObj DinamicTextObject = DinamicTempMassPoit[i];
					// Only entries that DrawPointers gave a label are drawn; icon-only points have
					// no text info.
					if (DinamicTextObject.PointerTextInfo != null) {
						brush.Color = PaletteInfoArray.PointPalItems[DinamicTextObject.IndexObject].FontColor;
                        // No rotation or centering is done here; x0,y0 was already placed by
                        // DrawPointers.
                        grBack.DrawString(DinamicTextObject.printString, DinamicTextObject.font, brush, 
                                          (float)DinamicTextObject.PointerTextInfo[0].x0, (float)DinamicTextObject.PointerTextInfo[0].y0);
					}
					DinamicTextObject = null;
				}
			}
			
			return true;
			
		}
		
        /// <summary>
        /// вычисление хеша
        /// </summary>
        internal override void MD5(byte[] pBuf, byte[] cReturnStr)
        {
            // Make a MD5 Object
            System.Security.Cryptography.MD5 pMD5 = System.Security.Cryptography.MD5.Create();
            
            // Copy the hash into the output buffer
            byte[] hash = pMD5.ComputeHash(pBuf);
            // A null output buffer means the hash is computed but not returned.
            if (cReturnStr != null) {
                // Copies at most the 16 hash bytes: a shorter buffer gets a prefix, a longer one
                // keeps its extra bytes unchanged.
                Array.Copy(hash, cReturnStr, Math.Min(hash.Length, cReturnStr.Length));
            }
	    }
		
        /// <summary>
        /// Использование алгоритма последовательных приближений
        /// </summary>
        internal override bool AlgorithmSuccessiveApproximation(InfoPriority[] infoPriority, int StrukturaNum, int Priority, out int Position)
        {
			// Используем алгоритм последовательных приближений
	  	    int lb = Position = StrukturaNum - 1;
	  	    // Bisection between lc and lb, narrowing toward the side holding Priority; the
	  	    // narrowing assumes LayerPriority ascends with the index.
	  	    int lc = 0;

			// At most StrukturaNum probes are made; with StrukturaNum = 0, Position is −1 and
			// false is returned right away.
			for (int lindex = 0; lindex < StrukturaNum; lindex ++)  
			{					
				// The probe comes before the move, so the first element checked is the last one.
				// Example: priorities [1,3,5,7], target 3: probe 3 misses, Position becomes 1,
				// probe 1 hits.
				if (infoPriority[Position].LayerPriority == Priority) {
					return true;
				}

				// Integer midpoint; the bounds are set to Position itself rather than one past it.
				Position = (lb + lc) / 2;

				// A larger priority at the midpoint means the target lies lower, so the upper
				// bound moves down.
				if (infoPriority[Position].LayerPriority > Priority) {
					lb = Position;
				} else {
					lc =  Position;
				}
			}
			
			// On a miss, Position holds the last midpoint probed, not a guaranteed insertion
			// point.
			return false;
		}
		
        /// <summary>
        /// Функция гиперболического арктангенса
        /// </summary>
        internal override double ArcTanh(double X)
        {
        	// Defined for |X| < 1; X = ±1 gives an infinite result and larger magnitudes give NaN.
        	return 0.5 * Math.Log((1.0 + X) / (1.0 - X));
        }
		
        /// <summary>
        /// Перевод географических координат в массивы отрисовки с типом проекции LatLon (WGS84Raw)
        /// </summary>
        internal override void convertGeoCoordinatesToDataArrayLatLon(ref double PositioningX, ref double PositioningY)
        {
            // Longitude is measured from the left edge HandleInXmin and scaled by
            // CoefficientMassAndCos.
            PositioningX =  (PositioningX - HandleInXmin) * CoefficientMassAndCos;
			// Latitude is measured down from HandleInYmax, so the top of the area maps to 0 and Y
			// grows southward like screen Y.
			PositioningY = (HandleInYmax - PositioningY) * CoefficientMass;
        }
		
        /// <summary>
        /// Перевод географических координат в массивы отрисовки с типом проекции LatLon (WGS84Raw) (SpecialParam)
        /// </summary>
        internal override void convertGeoCoordinatesToDataArrayLatLon(ref double PositioningX, ref double PositioningY,
                                                                                  int NewCoefficient, double NewCosinusAlfa, double NewMinLng, double NewMaxLat)
        {
            // Same mapping as the field-based overload, but with caller-supplied origin, cosine
            // and scale instead of the map's fields.
            PositioningX =  (PositioningX - NewMinLng) * NewCosinusAlfa * NewCoefficient;
			PositioningY = (NewMaxLat - PositioningY) * NewCoefficient;
        }
		
        /// <summary>
        /// Перевод географических координат в массивы отрисовки в формат Web-сферической меркаторской проекции
        /// </summary>
        internal override void convertGeoCoordinatesToDataArraySpherical(ref double PositioningX, ref double PositioningY)
        {
            // X is handled as in the LatLon projection; only Y gets the Mercator treatment.
            PositioningX  = (PositioningX - HandleInXmin) * CoefficientMassAndCos;
			// Latitude is replaced by the natural log of a tangent of a linear function of
			// latitude, the Mercator ordinate.
			PositioningY = Math.Log(Math.Tan((PositioningY)*PiDev360 + PiDev4));
			// Measured down from MercatorHandleInYmax, which is already in Mercator units, then
			// scaled by the combined coefficient.
			PositioningY = (MercatorHandleInYmax - PositioningY) * CoefficientMassAndCosAndGradDevPi;
        }
		
        /// <summary>
        /// Перевод географических координат в массивы отрисовки в формат Web-сферической меркаторской проекции (SpecialParam)
        /// </summary>
        internal override void convertGeoCoordinatesToDataArraySpherical(ref double PositioningX, ref double PositioningY,
                                                                                     int NewCoefficient, double NewCosinusAlfa, double NewMinLng, double NewMaxLat)
        {
            // X uses the supplied origin, cosine and coefficient, like the LatLon special
            // overload.
            PositioningX  = (PositioningX - NewMinLng) * NewCosinusAlfa * NewCoefficient;
            // The top latitude is projected with the same formula as the point; NewMaxLat is a
            // value parameter, so the caller's copy is not changed.
            NewMaxLat = Math.Log(Math.Tan((NewMaxLat)*PiDev360 + PiDev4));
			PositioningY = Math.Log(Math.Tan((PositioningY)*PiDev360 + PiDev4));
			// The scale is built from the supplied values, NewCosinusAlfa × GradDevPi ×
			// NewCoefficient, rather than a stored coefficient.
			PositioningY = (NewMaxLat - PositioningY) * NewCosinusAlfa * GradDevPi * NewCoefficient;
        }
		
        /// <summary>
        /// Перевод географических координат в массивы отрисовки в формат Web-эллиптической меркаторской проекции
        /// </summary>
        internal override void convertGeoCoordinatesToDataArrayElliptic(ref double PositioningX, ref double PositioningY)
        {
            // Longitude mapping matches the spherical and LatLon projections.
            PositioningX  = (PositioningX - HandleInXmin) * CoefficientMassAndCos;
            PositioningY = PositioningY * PiDev180;
            // Ellipsoidal ordinate ArcTanh(sin φ) − e·ArcTanh(e·sin φ); with eccentricity 0 it
            // reduces to ArcTanh(sin φ), the spherical form. At the poles ArcTanh becomes
            // infinite.
            PositioningY = ArcTanh(Math.Sin(PositioningY)) - PaletteInfoArray.eccentricity * ArcTanh(PaletteInfoArray.eccentricity * Math.Sin(PositioningY));
			PositioningY = (MercatorEllipticHandleInYmax - PositioningY) * CoefficientMassAndCosAndGradDevPi;
        }
		
        /// <summary>
        /// Перевод географических координат в массивы отрисовки в формат Web-эллиптической меркаторской проекции (SpecialParam)
        /// </summary>
        internal override void convertGeoCoordinatesToDataArrayElliptic(ref double PositioningX, ref double PositioningY,
                                                                                     int NewCoefficient, double NewCosinusAlfa, double NewMinLng, double NewMaxLat)
        {
            PositioningX  = (PositioningX - NewMinLng) * NewCosinusAlfa * NewCoefficient;
            // The top latitude is projected with the same ellipsoidal formula so both ends of the
            // subtraction share units.
            NewMaxLat = NewMaxLat * PiDev180;
            NewMaxLat = ArcTanh(Math.Sin(NewMaxLat)) - PaletteInfoArray.eccentricity * ArcTanh(PaletteInfoArray.eccentricity * Math.Sin(NewMaxLat));
            PositioningY = PositioningY * PiDev180;
            PositioningY = ArcTanh(Math.Sin(PositioningY)) - PaletteInfoArray.eccentricity * ArcTanh(PaletteInfoArray.eccentricity * Math.Sin(PositioningY));
			// Y is the projected distance below the top latitude, scaled from the supplied
			// parameters.
			PositioningY = (NewMaxLat - PositioningY) * NewCosinusAlfa * GradDevPi * NewCoefficient;
        }
		
        /// <summary>
        /// Определение положения точки относительно прямой
        /// </summary>
        internal override ClassifyEnum classify(double x0, double y0, double x1, double y1, double x2, double y2)
        {
          	// Edge vector from point 0 to point 1, and the vector from point 0 to the tested point
          	// 2.
          	double dx1 = x1 - x0;
          	double dy1 = y1 - y0;
          	double dx2 = x2 - x0;
          	double dy2 = y2 - y0;
          	
          	// The cross product's sign tells the side: positive is left of the directed edge 0→1,
          	// negative is right.
          	double dcross = dx1 * dy2 - dx2 * dy1;
          	if (dcross > 0)
            	return ClassifyEnum.LEFT;
          	if (dcross < 0)
            	return ClassifyEnum.RIGHT;
          	// dcross == 0
          	// so test dot product to tell more
          	if ((dx1 * dx2 < 0) || (dy1 * dy2 < 0)) {
            	// For collinear points, opposite signs in either coordinate put point 2 behind
            	// point 0.
            	return ClassifyEnum.BEHIND;
          	}
          	
          	// is same as ray
          	if (dx1 * dx1 + dy1 * dy1 < dx2 * dx2 + dy2 * dy2) {
            	// Point 2 lies beyond the end of the edge when it is farther from point 0 than
            	// point 1 is.
            	return ClassifyEnum.BEYOND;
          	}
          	
          	//is same endpoint
          	if ((x0 == x2) && (y0 == y2)) {
            	// What remains lies on the segment; the exact endpoints are told apart from
            	// interior points.
            	return ClassifyEnum.ORIGIN;
          	}
          	
          	//is same endpoint
          	if ((x1 == x2) && (y1 == y2)) {
            	// Point 2 coincides with the edge's end point 1.
            	return ClassifyEnum.DESTINATION;
          	}

          	// Collinear, not behind, not beyond and not an endpoint, so strictly inside the
          	// segment.
          	return ClassifyEnum.BETWEEN;	 
        }

        /// <summary>
        /// Определение типа отрезка (PNPOLY - Point Inclusion in Polygon Test)
        /// </summary>
        internal override
        edgeTypeEnum edgeType(double xv, double yv, double xw, double yw, double xa, double ya)
        {
			// Edge v→w is tested against point a for the crossing-parity count in
			// pointInsidePolygon.
			switch (classify(xv, yv, xw, yw, xa, ya)) {
				case ClassifyEnum.LEFT: {
		            // An upward edge counts when a is to its left and ya lies in (yv, yw]; the
		            // half-open range stops a shared vertex from counting twice.
		            if ((yv < ya) && (ya <= yw)) { 
						return edgeTypeEnum.CROSSING;
					}
					break;
				}
				case ClassifyEnum.RIGHT: {
					// A downward edge counts when a is to its right and ya lies in (yw, yv].
					if ((yw < ya) && (ya <= yv)) {
						return edgeTypeEnum.CROSSING;
					}
					break;
				}
				// Any point lying on the segment, endpoints included, is reported as touching the
				// boundary.
				case ClassifyEnum.BETWEEN:
				case ClassifyEnum.ORIGIN:
				case ClassifyEnum.DESTINATION: {
					return edgeTypeEnum.TOUCHING;
				}
			}
			
			// BEHIND, BEYOND and the non-crossing left/right cases do not affect parity.
			return edgeTypeEnum.INESSENTIAL;
        }

        /// <summary>
        /// Тест на принадлежность полигона к заданным координатам
        /// </summary>
        internal override
        ePointToPoly pointInsidePolygon(double X, double Y, int i, int counter, int[] array, SettingsVectorMaps CurrentConfigurationMap)
        {
			// The scale comes from CoefficientZoom / ZoomPi, so X and Y are compared in the same
			// pixel space the polygons are drawn in.
			double localZoom = CoefficientZoom / CurrentConfigurationMap.ZoomPi;
			int deltaMouseX = CurrentConfigurationMap.DeltaMouseX;
			int deltaMouseY = CurrentConfigurationMap.DeltaMouseY;
			
			int localCrossingCounter = 0;
			// j is the current vertex and j1 the next one; they advance together, and j1 wraps to
			// 0 on the last edge.
			int j = 0, j1 = 1;
			
			#region PNPOLY - Point Inclusion in Polygon Test

			int xv, yv, xw, yw;
			while(j < counter) {
				#region Определение типа отрезка полигона
				// Vertices are read from offset i + 8 as x,y pairs and truncated to whole pixels,
				// matching the drawing code.
				xv = (int)(array[i + 8 + j * 2] / localZoom) + deltaMouseX;
				yv = (int)(array[i + 9 + j * 2] / localZoom) + deltaMouseY;
				
				// For counter = 5, the fifth edge runs from vertex 4 to vertex 5 % 5 = 0, closing
				// the polygon.
				j1 = j1 % counter;
				xw = (int)(array[i + 8 + j1 * 2] / localZoom) + deltaMouseX;
				yw = (int)(array[i + 9 + j1 * 2] / localZoom) + deltaMouseY;

				// The int vertex coordinates widen to double for the edge test against the double
				// point.
				switch (edgeType(xv, yv, xw, yw, X, Y)) {
					case edgeTypeEnum.TOUCHING: {
						#region Точка находится на границе полигона
						// The first touching edge ends the test at once, even if later edges would
						// cross.
						return ePointToPoly.BOUNDARY;
						#endregion
					}
					case edgeTypeEnum.CROSSING: {
						#region Полигон и отрезок пересекаются
						// Crossing parity flips between 0 and 1: two crossings leave 0 (outside),
						// one or three leave 1 (inside).
						localCrossingCounter = !(localCrossingCounter == 0) ? 0 : 1;
						break;
						#endregion
					}
					default: {
						break;
					}
				}
				#endregion
				
				j++; j1++;
			}
			#endregion

			#region Подведение итогов
			// An even number of crossings means the point is outside; counter = 0 gives no edges
			// and also yields OUTSIDE.
			if (localCrossingCounter == 0) {
				#region Точка точно снаружи
				return ePointToPoly.OUTSIDE;
				#endregion
			} else {
				#region Точка точно внутри
				return ePointToPoly.INSIDE;
				#endregion
			}
			#endregion
		}
        /// <summary>
        /// Перевод массива координат экрана в географические координаты с типом проекции LatLon (WGS84Raw)
        /// </summary>
        internal override void convertDataArrayToGeoPositioningLatLon(ref double PositioningX, ref double PositioningY)
        {
			// Undoes the LatLon X mapping: divide by the scale, then add back the left edge
			// HandleInXmin.
			PositioningX = PositioningX / CoefficientMassAndCos;
			PositioningX = PositioningX + HandleInXmin;
			
			PositioningY = PositioningY / CoefficientMass;
			// Undoes the flipped Y: the distance below the top is subtracted from HandleInYmax to
			// give latitude.
			PositioningY = HandleInYmax - PositioningY;
		}
		
        /// <summary>
        /// Перевод массива координат экрана в географические координаты с типом проекции Map (SphericalMercator)
        /// </summary>
        internal override void convertDataArrayToGeoPositioningSpherical(ref double PositioningX, ref double PositioningY)
        {
			// X is inverted the same way as in the LatLon case.
			PositioningX = PositioningX / CoefficientMassAndCos;
			PositioningX = PositioningX + HandleInXmin;
			
			PositioningY = PositioningY / CoefficientMassAndCosAndGradDevPi;
			// Reverses the forward spherical steps in the opposite order: divide, subtract from
			// MercatorHandleInYmax, then apply atan(sinh(...)) scaled by GradDevPi.
			PositioningY = Math.Atan(Math.Sinh(MercatorHandleInYmax - PositioningY)) * GradDevPi;
		}
    }
}
