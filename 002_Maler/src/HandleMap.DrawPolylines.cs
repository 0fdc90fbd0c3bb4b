using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using App.Loader;



namespace Maler
{
	/// <summary>
	/// Класс обработки
	///     векторных данных
	///         для отображения карты
	/// </summary>
	public partial class HandleMap : HandleMapAbstract
	{
		/// <summary>
		/// Отрисовка векторных данных
		///     ломаных линий
		/// </summary>
		/// <param name="graphics">графика</param>
		/// <param name="by">Тип отрисовки (в канве или при ее перетаскивании)</param>
		/// <param name="toModifyScale">Коэффициент преобразования отображаемого масштаба</param>
		/// <param name="parameters">параметры в контексте карты</param>
		/// <param name="polylinesBuffBeingDraw">буфер отрисованных ломаных</param>
		/// <param name="minFractalX">Минимальная долгота (фрактал выборки)</param>
		/// <param name="maxFractalX">Максимальная долгота (фрактал выборки)</param>
		/// <param name="minFractalY">Минимальная широта (фрактал выборки)</param>
		/// <param name="maxFractalY">Максимальная широта (фрактал выборки)</param>
		/// <param name="minExternalFractalX">Минимальная долгота (внешний фрактал)</param>
		/// <param name="maxExternalFractalX">Максимальная долгота (внешний фрактал)</param>
		/// <param name="minExternalFractalY">Минимальная широта (внешний фрактал)</param>
		/// <param name="maxExternalFractalY">Максимальная широта (внешний фрактал)</param>
		/// <param name="selected">Порядковый номер выделенного объекта</param>
		/// <returns>false, если отрисовка прервана</returns>
		internal override bool DrawPolylines
			(Graphics graphics,
			int by,
			double toModifyScale,
			SettingsForMaps parameters,
			List<DrawableObject> polylinesBuffBeingDraw,
			long minFractalX,
			long maxFractalX,
			long minFractalY,
			long maxFractalY,
			long minExternalFractalX,
			long maxExternalFractalX,
			long minExternalFractalY,
			long maxExternalFractalY,
			int selected)
		{
			//
			// контекст в форме абортирования отрисовки
			//
			AbortDelegate action =                                                      // контекст в форме абортирования
				parameters.ExternalAbortDelegate ?? new AbortDelegate(parameters.Nothing);

			//
			// контекст в отрисовке
			//
			int lod = parameters.levelOfDetail;                                         // лод
			// The mouse offsets are added after dividing by the scale, so they are in device
			// pixels, not map units.
			int deltaX = parameters.DeltaMouseX;                                        // сдвиг контекста вследствие смещения мыши по Х
			int deltaY = parameters.DeltaMouseY;                                        // сдвиг контекста вследствие смещения мыши по Y

			// Both arrays and the offset are indexed by the level of detail, so lod must be a
			// valid index into SecondIndexes, SecondaryLists and LayerOffsets alike.
			int[] polylinesInfo = SecondIndexes[lod];                                   // информация о ломаных
			PolylineEntry[] allPolylines = SecondaryLists[lod];                         // ломаные
			// This is the length of the used part of polylinesInfo, not a polyline count; the main
			// loop ends when the record offset reaches it.
			int allPolylinesCount = LayerOffsets[lod];                                  // размер информации о ломаных

			//
			// контекст для отрисовки одной ломаной
			//
			Pen penSinglePolyline =
				new Pen(Color.Black, 1);

			//    
			// параметры линии 
			//
			penSinglePolyline.StartCap = LineCap.Round;
			// Round caps hide the joints, because each segment is drawn by its own DrawLine call
			// rather than as one path.
			penSinglePolyline.EndCap = LineCap.Round;

			// The same array is given to the pen for Custom dash styles in both passes.
			float[] dashValues = { 6f, 6f };                                            // шаблон пунктира

			const float piOver2 = (float)Math.PI / 2;                                   // 90 градусов
			// Declared outside the loops, so the angle from the last computed segment stays set
			// until the next one is computed.
			float arcTang = 0;                                                          // арка тангенса

			// Read from offset +1 of each record; the record stride and the point offsets below
			// both depend on it.
			int polylineInfo;                                                           // общее кол-во опорных точек
			PolylineEntry polylineEntry;                                                // одна ломаная

			//
			// цикл по отрисовке всех ломаных
			//
			for (int polylinesPos = 0, polylineNumber = 0;
				polylinesPos < allPolylinesCount;
				polylinesPos += polylineInfo * 3 + 8, polylineNumber++)
			{
				//
				// проверка на прерывание операции отрисовки
				// ----------------------------
				//
				if (polylineNumber % 100 == 0)
				{
					//
					// метод обратной связи на предмет прекращения отрисовки векторных данных
					//
					bool stop = action();

					//
					// прерывание ?
					//
					if (stop == true)
						return false;
				}

				//
				// общее кол-во опорных точек
				//
				polylineInfo = polylinesInfo[polylinesPos + 1];

				//
				// одна ломаная
				//
				polylineEntry = allPolylines[polylineNumber];

				//
				// палитра для отрисовки ломаной
				//
				PaletteInfo palitteInfo =
					PaletteInfoArray.PolylinePalItems[polylineEntry.polylineOption];

				//
				// включать ломаную в отображение ?
				// ----------------------------
				//
				if (palitteInfo.startDegree <= by)
				{
					//
					// четыре координаты MBB ломаной
					//
					int firstX_MultiplyEl = polylinesInfo[polylinesPos + 4],
						firstY_MultiplyEl = polylinesInfo[polylinesPos + 5],
						secondX_MultiplyEl = polylinesInfo[polylinesPos + 6],
						secondY_MultiplyEl = polylinesInfo[polylinesPos + 7];

					//
					// поверка на пересечение выборки и ломаной
					//
					if ((minFractalX <= secondX_MultiplyEl &&
						firstX_MultiplyEl <= maxFractalX &&
						minFractalY <= secondY_MultiplyEl &&
						firstY_MultiplyEl <= maxFractalY)
						||
						(minExternalFractalX <= secondX_MultiplyEl &&
						firstX_MultiplyEl <= maxExternalFractalX &&
						minExternalFractalY <= secondY_MultiplyEl &&
						firstY_MultiplyEl <= maxExternalFractalY))
					{
						//
						// стуктура ломаной в буфере
						//
						DrawableObject polylineBuff =
							new DrawableObject();

						//
						// разница толщин внешней и внутренней линии
						//
						int countOfPalitra =
							palitteInfo.width - palitteInfo.thick;

						//
						// внутренняя линия видна только при разнице толщин больше единицы
						//
						if (countOfPalitra > 1 &&
							palitteInfo.visible == true)
							polylineBuff.hasInnerLine = true;
						else
							polylineBuff.hasInnerLine = false;

						//
						// толщина внешней линии
						//
						penSinglePolyline.Width =
							palitteInfo.width;

						//
						// цвет внешней линии
						// ----------------------------
						//
						if (selected == polylineNumber)             // подсветка линии
							penSinglePolyline.Color = Color.Red;
						else                                        // цвет обводки из палитры
							penSinglePolyline.Color = palitteInfo.outerColor;

						//
						// стиль внешней линии 
						// ----------------------------
						//
						penSinglePolyline.DashStyle = palitteInfo.dashStyle;

						//
						// это пунктирная линия
						//
						DashStyle esspDashStyle = palitteInfo.dashStyle;

						// The pen is reused for every polyline. DashPattern is set only for Custom
						// styles, so no other style ever installs a pattern here.
						if (esspDashStyle == DashStyle.Custom)
							penSinglePolyline.DashPattern = dashValues;

						//
						// первая опорная точка
						//
						int firstX = polylinesInfo[polylinesPos + 8],
							firstY = polylinesInfo[polylinesPos + 9];

						//
						// отсечение границами фрактала
						//
						byte pft = 0;

						//
						// первая точка левее фрактала
						//
						if (firstX < minFractalX)
							pft |= 1;
						//
						// первая точка правее фрактала
						//
						else if (firstX >= maxFractalX)
							pft |= 4;

						//
						// первая точка ниже фрактала
						//
						if (firstY < minFractalY)
							pft |= 2;
						//
						// первая точка выше фрактала
						//
						else if (firstY >= maxFractalY)
							pft |= 8;

						//
						// отсечение границами внешнего фрактала
						//
						byte eht = 0;

						//
						// первая точка левее внешнего фрактала
						//
						if (firstX < minExternalFractalX)
							eht |= 1;
						//
						// первая точка правее внешнего фрактала
						//
						else if (firstX >= maxExternalFractalX)
							eht |= 4;

						//
						// первая точка ниже внешнего фрактала
						//
						if (firstY < minExternalFractalY)
							eht |= 2;
						//
						// первая точка выше внешнего фрактала
						//
						else if (firstY >= maxExternalFractalY)
							eht |= 8;

						//
						// первая точка пересчитывается на контекст устр-ва
						//
						firstX = (int)((firstX) / toModifyScale) + deltaX;
						// Map to device: x = x / toModifyScale + deltaX, and the cast truncates
						// toward zero. For example, x = 1000, scale 2.5 and deltaX 10 give 410.
						// The outcodes above are computed before this step, so clipping is done in
						// map units.
						firstY = (int)((firstY) / toModifyScale) + deltaY;

						//
						// текущее состояние прерывателя в точке
						// ----------------------------
						//
						byte pointStatus = 1;
						// pointStatus and somewhatDarn drive label placement. 2 means the last
						// segment was drawn and a label slot is due. 1 means firstX/firstY hold a
						// label start point. somewhatDarn means the last segment was skipped.
						bool somewhatDarn = false;

						//
						// вторая опорная точка
						//
						int secondX = polylinesInfo[polylinesPos + 10],
							secondY = polylinesInfo[polylinesPos + 11];

						//
						// отсечение
						//
						byte diag = 0;

						//
						// вторая точка левее фрактала
						//
						if (secondX < minFractalX)
							diag |= 1;
						//
						// вторая точка правее фрактала
						//
						else if (secondX >= maxFractalX)
							diag |= 4;

						//
						// вторая точка ниже фрактала
						//
						if (secondY < minFractalY)
							diag |= 2;
						//
						// вторая точка выше фрактала
						//
						else if (secondY >= maxFractalY)
							diag |= 8;

						byte edg = 0;

						//
						// вторая точка левее внешнего фрактала
						//
						if (secondX < minExternalFractalX)
							edg |= 1;
						//
						// вторая точка правее внешнего фрактала
						//
						else if (secondX >= maxExternalFractalX)
							edg |= 4;

						//
						// вторая точка ниже внешнего фрактала
						//
						if (secondY < minExternalFractalY)
							edg |= 2;
						//
						// вторая точка выше внешнего фрактала
						//
						else if (secondY >= maxExternalFractalY)
							edg |= 8;

						//
						// вторая точка пересчитывается на контекст устр-ва
						//
						int previousY = secondY = (int)((secondY) / toModifyScale) + deltaY;
						// previousX/previousY track the drawing start point, apart from
						// firstX/firstY, which the label logic moves on its own.
						int previousX = secondX = (int)((secondX) / toModifyScale) + deltaX;

						//
						// операция над двумя точками: отрисовка или нет
						// ----------------------------
						//
						if ((pft & diag) != 0 && (eht & edg) != 0)
						{
							//
							// отрезок целиком вне обоих фракталов
							//
							if (somewhatDarn == true)
								pointStatus = 0;

							// After a skipped segment, pointStatus is 1 if the segment before was
							// drawn or was the first segment, and becomes 1 again after every
							// further skip. The label start point then moves forward.
							pointStatus++;

							somewhatDarn = true;
						}
						else
						{
							// A polyline whose palette is not visible is still clipped, labelled
							// and buffered; only the outer stroke is left out.
							if (palitteInfo.visible == true)
							{
								graphics.DrawLine
								(penSinglePolyline,
								firstX,
								firstY,
								secondX,
								secondY);
							}

							pointStatus = 2;
							somewhatDarn = false;
						}

						// The codes of the end point become the start codes of the next segment,
						// so each point is classified once.
						pft = diag;
						eht = edg;

						//
						// подписи ломаной
						// ----------------------------           
						//
						if (by > palitteInfo.labelDegree)
						{
							//
							// у ломаной нет названия
							//
							if (NameTexts[lod][polylineNumber].Length == 0)
								polylineBuff.hasLabels = false;
							else
							{
								polylineBuff.hasLabels = true;

								//
								// места подписей по отрезкам
								//
								polylineBuff.labelPlacements =
									new LabelPlacement[polylineInfo - 1];

								//
								// и количество в массиве
								//
								polylineBuff.labelCount = 0;

								// Here pointStatus is 2 only when the first segment was drawn, so
								// it gets the first label slot.
								if (pointStatus == 2)
								{
									int diffY = secondY - firstY;
									int diffX = secondX - firstX;

									//
									// угол наклона отрезка
									//
									if (diffX != 0)
										arcTang = (float)Math.Atan((double)diffY / (double)diffX);
									else if (diffY >= 0)
										arcTang = piOver2;
									else
										arcTang = -piOver2;

									// labelPlacements has polylineInfo - 1 slots, one per segment,
									// and at most one is filled per drawn segment, so labelCount
									// stays within bounds.
									polylineBuff.labelPlacements[polylineBuff.labelCount].angle = arcTang;
									// The midpoint uses integer division; for example, 3 and 8
									// give 5.
									polylineBuff.labelPlacements[polylineBuff.labelCount].x = (secondX + firstX) / 2;
									polylineBuff.labelPlacements[polylineBuff.labelCount].y = (secondY + firstY) / 2;
									// Int arithmetic: in an unchecked context, a difference beyond
									// about 46340 pixels on one axis wraps the squared length.
									polylineBuff.labelPlacements[polylineBuff.labelCount].squaredLength = diffX * diffX + diffY * diffY;
									polylineBuff.labelCount++;

									if (somewhatDarn == true)
										pointStatus = 0;
									else
										pointStatus = 1;

									firstX = secondX;
									firstY = secondY;
								}
							}
						}
						else
							polylineBuff.hasLabels = false;

						//
						// остальные опорные точки этой ломаной
						//
						for (int polyPointNeighbourNumber = 2;
							polyPointNeighbourNumber < polylineInfo;  // по количеству точек заложенных в БД для отображения ломаной
							polyPointNeighbourNumber++)
						{
							// Point i of a record is at offset 8 + 2*i (x) and 9 + 2*i (y); points
							// 0 and 1 were read before this loop.
							int nextX = polylinesInfo[polylinesPos + 8 + polyPointNeighbourNumber * 2];
							int nextY = polylinesInfo[polylinesPos + 9 + polyPointNeighbourNumber * 2];

							diag = 0;

							if (nextX < minFractalX)
								diag |= 1;
							else if (nextX >= maxFractalX)
								diag |= 4;

							if (nextY < minFractalY)
								diag |= 2;
							else if (nextY >= maxFractalY)
								diag |= 8;

							edg = 0;

							if (nextX < minExternalFractalX)
								edg |= 1;
							else if (nextX >= maxExternalFractalX)
								edg |= 4;

							if (nextY < minExternalFractalY)
								edg |= 2;
							else if (nextY >= maxExternalFractalY)
								edg |= 8;

							nextX = (int)((nextX) / toModifyScale) + deltaX;
							nextY = (int)((nextY) / toModifyScale) + deltaY;

							// A segment is skipped only when both ends lie beyond the same edge of
							// the selection area and also beyond the same edge of the outer area.
							// A segment crossing a corner diagonally is still drawn.
							if ((pft & diag) != 0 && (eht & edg) != 0)
							{
								// The drawing start point moves on even for a skipped segment, so
								// the next drawn segment starts from this point.
								previousX = nextX;
								previousY = nextY;

								if (somewhatDarn == true)
									pointStatus = 0;

								pointStatus++;

								somewhatDarn = true;
							}
							else
							{
								if (palitteInfo.visible == true)
								{
									graphics.DrawLine
									(penSinglePolyline,
									previousX,
									previousY,
									nextX,
									nextY);
								}

								previousX = nextX;
								previousY = nextY;

								pointStatus = 2;
								somewhatDarn = false;
							}

							pft = diag;
							eht = edg;

							if (polylineBuff.hasLabels == true)
							{
								// With status 1 after a skip, the label start is moved to the
								// current point. A label then covers only the drawn segment that
								// follows.
								if (pointStatus == 1)
								{
									firstX = nextX;
									firstY = nextY;
								}

								if (pointStatus == 2)
								{
									secondX = nextX;
									secondY = nextY;

									int diffY = secondY - firstY;
									int diffX = secondX - firstX;

									//
									// угол наклона отрезка
									//
									if (diffX != 0)
										arcTang = (float)Math.Atan((double)diffY / (double)diffX);
									else if (diffY >= 0)
										arcTang = piOver2;
									else
										arcTang = -piOver2;

									polylineBuff.labelPlacements[polylineBuff.labelCount].angle = arcTang;
									polylineBuff.labelPlacements[polylineBuff.labelCount].x = (secondX + firstX) / 2;
									polylineBuff.labelPlacements[polylineBuff.labelCount].y = (secondY + firstY) / 2;
									polylineBuff.labelPlacements[polylineBuff.labelCount].squaredLength = diffX * diffX + diffY * diffY;
									polylineBuff.labelCount++;

									// After a skip the status is reset to 0, and the next skip's
									// increment makes it 1.
									if (somewhatDarn == true)
										pointStatus = 0;
									else
										pointStatus = 1;

									firstX = nextX;
									firstY = nextY;
								}
							}
						}

						// This is the record offset in polylinesInfo, not the polyline number; the
						// inner-line pass reads the points back through it.
						polylineBuff.indexOfPolyline =
							polylinesPos;

						polylineBuff.polylineOption =
							polylineEntry.polylineOption;

						//
						// список буфера объектов в зоне видимости
						//
						polylineBuff.polylineNumber = polylineNumber;

						// Only polylines passing the palette zoom check and the bounding-box check
						// are buffered, so the inner-line pass draws nothing else.
						polylinesBuffBeingDraw.Add(polylineBuff);
					}
				}
			}

			//
			// отрисовка внутренних линий ломаных
			// =============================
			//
			int bufferedPolyline2;
			// The second pass runs after all outer strokes, so inner lines lie above every outer
			// line, not only their own.
			DrawableObject polylineBuff2;

			//
			// цикл по отрисовке всех ломаных из буфера
			//
			for (int polylinesPos = 0; 
				polylinesPos < polylinesBuffBeingDraw.Count; 
				polylinesPos++)
			{
				//
				// проверка на прерывание операции отрисовки
				// ----------------------------
				//
				if (polylinesPos % 100 == 0)
				{
					//
					// метод обратной связи на предмет прекращения отрисовки векторных данных
					//
					bool stop = action();

					//
					// прерывание ?
					//
					if (stop == true)
						return false;
				}

				//
				// одна ломаная
				//
				polylineBuff2 = polylinesBuffBeingDraw[polylinesPos];

				//
				// есть внутренняя линия ?
				//
				if (polylineBuff2.hasInnerLine == true)
				{
					// hasInnerLine was set only when the palette is visible and width - thick > 1,
					// so no visibility check is repeated here.
					int indexOfPolyline = polylineBuff2.indexOfPolyline;
					int polylineNumber2 = polylineBuff2.polylineNumber;

					//
					// общее кол-во опорных точек
					//
					bufferedPolyline2 = 
						polylinesInfo[indexOfPolyline + 1];

					//
					// палитра для отрисовки ломаной
					//
					PaletteInfo palitteInfo2 =
						PaletteInfoArray.PolylinePalItems[polylineBuff2.polylineOption];

					//
					// толщина линии
					// ----------------------------
					//
					penSinglePolyline.Width = 
						palitteInfo2.thick;

					//
					// эта текущая выбранная линия ?
					//
					if (selected == polylineNumber2)
						penSinglePolyline.Color = Color.Red;
					else 
						penSinglePolyline.Color = palitteInfo2.innerColor;

					//
					// стиль линии
					// ----------------------------
					//
					penSinglePolyline.DashStyle = palitteInfo2.innerDashStyle;

					// The pen still carries the width and colour of the last outer stroke. Width,
					// colour and style are all reset before use, but DashPattern changes only for
					// Custom.
					DashStyle dashStile = palitteInfo2.innerDashStyle;

					if (dashStile == DashStyle.Custom)
						penSinglePolyline.DashPattern = dashValues;

					// Clipping here repeats the outer pass with the same codes, so the inner line
					// is drawn over exactly the segments the outer pass drew.
					int firstX = polylinesInfo[indexOfPolyline + 8],
						firstY = polylinesInfo[indexOfPolyline + 9];

					byte pft = 0;

					if (firstX < minFractalX)
						pft |= 1;
					else if (firstX >= maxFractalX)
						pft |= 4;

					if (firstY < minFractalY)
						pft |= 2;
					else if (firstY >= maxFractalY)
						pft |= 8;

					byte eht = 0;

					if (firstX < minExternalFractalX)
						eht |= 1;
					else if (firstX >= maxExternalFractalX)
						eht |= 4;

					if (firstY < minExternalFractalY)
						eht |= 2;
					else if (firstY >= maxExternalFractalY)
						eht |= 8;

					firstX = (int)((firstX) / toModifyScale) + deltaX;
					firstY = (int)((firstY) / toModifyScale) + deltaY;

					// Starting at point 1, each step draws from the previous point to point i; a
					// polyline with fewer than two points draws nothing.
					for (int polyPointNumber = 1;
						polyPointNumber < bufferedPolyline2; 
						polyPointNumber++)
					{
						int secondX = polylinesInfo[indexOfPolyline + 8 + polyPointNumber * 2];
						int secondY = polylinesInfo[indexOfPolyline + 9 + polyPointNumber * 2];

						byte diag = 0;

						if (secondX < minFractalX)
							diag |= 1;
						else if (secondX >= maxFractalX)
							diag |= 4;

						if (secondY < minFractalY)
							diag |= 2;
						else if (secondY >= maxFractalY)
							diag |= 8;

						byte edg = 0;

						if (secondX < minExternalFractalX)
							edg |= 1;
						else if (secondX >= maxExternalFractalX)
							edg |= 4;

						if (secondY < minExternalFractalY)
							edg |= 2;
						else if (secondY >= maxExternalFractalY)
							edg |= 8;

						secondX = (int)((secondX) / toModifyScale) + deltaX;
						secondY = (int)((secondY) / toModifyScale) + deltaY;

						//
						// отрезок не лежит целиком вне обоих фракталов
						//
						if ((pft & diag) == 0 || (eht & edg) == 0)
						{
							// The selected polyline's inner line is also red, so the whole width
							// of the selected line shows in red.
							graphics.DrawLine
								(penSinglePolyline,
								firstX,
								firstY,
								secondX,
								secondY);
						}

						// The start point and its codes always move on, whether or not the segment
						// was drawn.
						firstX = secondX;
						firstY = secondY;
						pft = diag;
						eht = edg;
					}
				}
			}

			//
			// нормальное завершение отрисовки объекта
			//
			return true;
		}
	}
}
