/*
 * Converts coordinates between geographic form and the map's integer data units, reprojects the
 * stored objects, clips segments, calibrates the scale and renders the map onto a bitmap. Each
 * projection has its converters in three delegate arrays filled by the constructor, and every
 * conversion picks one by (int)ProjectionMercatorFlag. DrawMap derives a scale factor temp =
 * CoefficientZoom / ZoomPi (data units per pixel). It uses temp to pick a detail level from the
 * MassZoom thresholds and to turn the pixel clip windows into data units. It then calls the
 * polygon, polyline, 3D polygon and pointer routines, followed by the label routines, and stops at
 * the first one that fails. GeoToScreen and ScreenToGeo use the same temp and mouse offset in
 * opposite directions. TranslationMaps rewrites all stored coordinates in place, and only then
 * switches the projection and rebuilds the coefficients and zoom thresholds.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

using GeoClasses;

namespace Maler
{
  public partial class VectorMap : VectorMapAbstract
  {
    #region Подчиненные функции для работы с координатами
    /// <summary>
    /// Inverse of the elliptic projection. X is divided by the scale and shifted by HandleInXmin. Y
    /// is divided by its scale and subtracted from MercatorEllipticHandleInYmax, so larger data Y
    /// gives a smaller latitude. The Gudermannian form 2·atan(exp(v)) − PiDev2 then gives the
    /// conformal latitude. The N2…N8 sine series corrects it to the ellipsoid latitude, and
    /// GradDevPi converts the radians back to the map's angular units.
    /// </summary>
    internal override void convertDataArrayToGeoPositioningElliptic(ref double PositioningX, ref double PositioningY)
    {
      PositioningX = PositioningX / CoefficientMassAndCos;
      PositioningX = PositioningX + HandleInXmin;
      PositioningY = PositioningY / CoefficientMassAndCosAndGradDevPi;

      double t1 = 2 * Math.Atan(Math.Exp(MercatorEllipticHandleInYmax - PositioningY)) - PiDev2;
      PositioningY = t1 + PaletteInfoArray.N2 * Math.Sin(2 * t1) + PaletteInfoArray.N4 * Math.Sin(4 * t1) + PaletteInfoArray.N6 * Math.Sin(6 * t1) + PaletteInfoArray.N8 * Math.Sin(8 * t1);
      PositioningY *= GradDevPi;
    }
    /// <summary>
    /// Returns the squared distance from a point to the segment (x1,y1)-(x2,y2). It first tests
    /// whether the point lies beyond end 2 or beyond end 1, and returns the squared distance to
    /// that end if so. Otherwise it returns the squared perpendicular distance, cross² / len².
    /// Example: segment (0,0)-(4,0) and point (2,3) pass both end tests, the cross term is 3·4 =
    /// 12, and 144/16 = 9, a distance of 3.
    /// </summary>
    internal override double DistanceFromPointToLineSegment(double x1, double y1, double x2, double y2, double xpoint, double ypoint)
    {
      // ищем квадрат расстояния между точкой и последней
      double dx = xpoint - x2;
      double dy = ypoint - y2;
      double dist2 = dx * dx + dy * dy;
      // Rounding to 8 decimals makes near-coincident points compare equal to zero in the tests
      // below.
      dist2 = Math.Round(dist2, 8);

      // длина сегмента в квадрате
      double l = x1 - x2;
      double d = y1 - y2;
      double len2 = l * l + d * d;
      len2 = Math.Round(len2, 8);

      // A point that coincides with end 2, or a zero-length segment, takes the else branch and
      // returns the distance to end 2, which avoids dividing by len2 = 0 later.
      if (dist2 != 0.0 && len2 != 0.0)             // координаты в пределах допуска    
      {
        // (x1−x2, y1−y2) points from end 2 toward end 1. A negative dot product with the vector
        // from end 2 to the point means the point lies past end 2, so that end is the nearest.
        if (l * dx + dy * d < 0) // угол между l||_l и dx||_dy острый
        {
          return dist2;
        }
      }
      else
      {
        return dist2;
      }

      // ищем квадрат расстояния между точкой и первой вершиной
      dx = xpoint - x1;
      dy = ypoint - y1;
      dist2 = dx * dx + dy * dy;
      dist2 = Math.Round(dist2, 8);

      if (dist2 == 0)   // координаты в пределах допуска    
        return dist2;

      // The vector is reversed so that it runs from end 1 toward end 2. A negative dot product
      // with the vector from end 1 to the point then means the point lies before end 1.
      l = x2 - x1;
      d = y2 - y1;

      if (l * dx + dy * d < 0)	// угол между l||_l и dx||_dy тупой
      {
        return dist2;
      }

      // Twice the area of the triangle formed by the point and both ends. Squaring it and dividing
      // by the squared segment length gives the squared height, which is the perpendicular
      // distance.
      dist2 = (double)((double)((double)(((double)ypoint) * ((double)l)) - ((double)xpoint) * ((double)(d))
        - ((double)y1) * ((double)(x2)) + ((double)x1) * ((double)(y2))));
      dist2 = (double)((double)(dist2 * dist2) / ((double)(len2)));

      return dist2;
    }
    /// <summary>
    /// Same squared distance as the overload above, plus flags for which part was nearest. res2 is
    /// set when end 2 is nearest (the point coincides with it or lies past it). res1 is set when
    /// end 1 is nearest or the segment has zero length. Both are false when the perpendicular foot
    /// lies inside the segment.
    /// </summary>
    internal override double DistanceFromPointToLineSegment(double x1, double y1, double x2, double y2, double xpoint, double ypoint, out bool res1, out bool res2)
    {
      // ищем квадрат расстояния между точкой и последней
      double dx = xpoint - x2;
      double dy = ypoint - y2;
      double dist2 = dx * dx + dy * dy;
      dist2 = Math.Round(dist2, 8);

      // длина сегмента в квадрате
      double l = x1 - x2;
      double d = y1 - y2;
      double len2 = l * l + d * d;
      len2 = Math.Round(len2, 8);

      if (len2 != 0.0)        // Последняя точка не принадлежит текущему сегменту
      {
        if (dist2 == 0.0)       // ПТС координаты в пределах допуска    
        {
          res1 = false;
          res2 = true;
          return dist2;
        }
        if (l * dx + dy * d < 0) // Последняя точка не принадлежит текущему сегменту - угол между l||_l и dx||_dy острый
        {
          res1 = false;
          res2 = true;
          return dist2;
        }
      }
      else                   // Обе точки принадлежат текущему сегменту
      {
        res1 = true;
        res2 = false;
        return dist2;
      }

      // ищем квадрат расстояния между точкой и первой вершиной
      dx = xpoint - x1;
      dy = ypoint - y1;

      dist2 = dx * dx + dy * dy;
      dist2 = Math.Round(dist2, 8);

      l = x2 - x1;
      d = y2 - y1;

      // Coincidence with end 1 is folded into the same branch as lying before end 1, so both give
      // res1 = true.
      if (dist2 == 0 || (l * dx + dy * d < 0))	// Первая точка не принадлежит текущему сегменту // угол между l||_l и dx||_dy тупой
      {
        res1 = true;
        res2 = false;
        return dist2;
      }

      dist2 = (double)((double)((double)(((double)ypoint) * ((double)l)) - ((double)xpoint) * ((double)(d))
        - ((double)y1) * ((double)(x2)) + ((double)x1) * ((double)(y2))));
      dist2 = (double)((double)(dist2 * dist2) / ((double)(len2)));

      // Ни одна точка сегмента не принадлежит обоим полигонам
      res1 = res2 = false;
      return dist2;
    }
    /// <summary>
    /// The order is fixed: the point goes first to geographic form through the current projection,
    /// then to the new projection and scale. If ProjectionMercatorFlag changed before this call,
    /// the inverse step would use the wrong formula.
    /// </summary>
    internal override void TransformationParametersHandle(ref double Ax, ref double Ay, int NewCoefficientMass, double NewCosinusAlfa, double NewMinLng, double NewMaxLat, MapProjection NewProjection)
    {
      // Перегоняем из текущего формата в географические координаты
      cDataArrayToGeoCoordinates[(int)ProjectionMercatorFlag](ref Ax, ref Ay);
      // Перегоняем из географического формата в формат новой карты
      cGeoCoordinatesToDataArrayWithCoefficient[(int)NewProjection](ref Ax, ref Ay, NewCoefficientMass, NewCosinusAlfa, NewMinLng, NewMaxLat);
    }
    /// <summary>
    /// Reprojects every stored object on levels 0 through MaxMpLavel inclusive, writing the values
    /// back into the same int arrays. Each conversion result is truncated toward zero by the (int)
    /// casts. The method always returns true.
    /// </summary>
    internal override bool TranslationMaps(int NewCoefficientMass, double NewCosinusAlfa, double NewMinLng, double NewMaxLat, MapProjection NewProjection)
    {
      for (int i = 0; i <= MaxMpLavel; i++)
      {
        int MassIndexLengthPolygone = CounterIntMassPolygone[i];
        int[] MassIndexValuePolygone = IntArrayPolygone[i];

        int MassIndexLengthPolyline = CounterIntMassPolyline[i];
        int[] MassIndexValuePolyline = IntArrayPolyline[i];

        int MassIndexLengthPointers = CounterIntMassPointers[i];
        int[] MassIndexValuePointers = IntArrayPointers[i];

        for (int k = 0; k < MassIndexLengthPolygone; )
        {
          // Polygon record layout: [k+1] is the vertex count, [k+4..k+7] is the bounding box MinX,
          // MinY, MaxX, MaxY, and x,y pairs start at k+8. The two box corners are converted as
          // ordinary points.
          int rasm = MassIndexValuePolygone[k + 1];
          double MinX = MassIndexValuePolygone[k + 4];
          double MinY = MassIndexValuePolygone[k + 5];
          double MaxX = MassIndexValuePolygone[k + 6];
          double MaxY = MassIndexValuePolygone[k + 7];

          TransformationParametersHandle(ref MinX, ref MinY, NewCoefficientMass, NewCosinusAlfa, NewMinLng, NewMaxLat, NewProjection);
          TransformationParametersHandle(ref MaxX, ref MaxY, NewCoefficientMass, NewCosinusAlfa, NewMinLng, NewMaxLat, NewProjection);

          MassIndexValuePolygone[k + 4] = (int)MinX;
          MassIndexValuePolygone[k + 5] = (int)MinY;
          MassIndexValuePolygone[k + 6] = (int)MaxX;
          MassIndexValuePolygone[k + 7] = (int)MaxY;

          for (int j = 0; j < rasm; j++)
          {
            double x = MassIndexValuePolygone[k + 8 + j * 2];
            double y = MassIndexValuePolygone[k + 9 + j * 2];

            TransformationParametersHandle(ref x, ref y, NewCoefficientMass, NewCosinusAlfa, NewMinLng, NewMaxLat, NewProjection);

            MassIndexValuePolygone[k + 8 + j * 2] = (int)x;
            MassIndexValuePolygone[k + 9 + j * 2] = (int)y;
          }

          // A polygon record spans 8 + 2·count ints. For example, a 3-vertex polygon occupies 14
          // ints, so the next record starts at k+14.
          k = k + rasm * 2 + 8;
        }


        for (int k = 0; k < MassIndexLengthPolyline; )
        {
          // Polyline records share the 8-int header, but the stride below is 8 + 3·count ints.
          // Only the leading 2·count values after the header are converted as x,y pairs.
          int rasm = MassIndexValuePolyline[k + 1];
          double MinX = MassIndexValuePolyline[k + 4];
          double MinY = MassIndexValuePolyline[k + 5];
          double MaxX = MassIndexValuePolyline[k + 6];
          double MaxY = MassIndexValuePolyline[k + 7];

          TransformationParametersHandle(ref MinX, ref MinY, NewCoefficientMass, NewCosinusAlfa, NewMinLng, NewMaxLat, NewProjection);
          TransformationParametersHandle(ref MaxX, ref MaxY, NewCoefficientMass, NewCosinusAlfa, NewMinLng, NewMaxLat, NewProjection);

          MassIndexValuePolyline[k + 4] = (int)MinX;
          MassIndexValuePolyline[k + 5] = (int)MinY;
          MassIndexValuePolyline[k + 6] = (int)MaxX;
          MassIndexValuePolyline[k + 7] = (int)MaxY;

          for (int j = 0; j < rasm; j++)
          {
            double x = MassIndexValuePolyline[k + 8 + j * 2];
            double y = MassIndexValuePolyline[k + 9 + j * 2];

            TransformationParametersHandle(ref x, ref y, NewCoefficientMass, NewCosinusAlfa, NewMinLng, NewMaxLat, NewProjection);

            MassIndexValuePolyline[k + 8 + j * 2] = (int)x;
            MassIndexValuePolyline[k + 9 + j * 2] = (int)y;
          }

          k = k + rasm * 3 + 8;
        }


        // Pointer records have a fixed length of 10 ints: the box at +4..+7 and a single point at
        // +8..+9.
        for (int k = 0; k < MassIndexLengthPointers; k = k + 10)
        {
          double MinX = MassIndexValuePointers[k + 4];
          double MinY = MassIndexValuePointers[k + 5];
          double MaxX = MassIndexValuePointers[k + 6];
          double MaxY = MassIndexValuePointers[k + 7];

          TransformationParametersHandle(ref MinX, ref MinY, NewCoefficientMass, NewCosinusAlfa, NewMinLng, NewMaxLat, NewProjection);
          TransformationParametersHandle(ref MaxX, ref MaxY, NewCoefficientMass, NewCosinusAlfa, NewMinLng, NewMaxLat, NewProjection);

          MassIndexValuePointers[k + 4] = (int)MinX;
          MassIndexValuePointers[k + 5] = (int)MinY;
          MassIndexValuePointers[k + 6] = (int)MaxX;
          MassIndexValuePointers[k + 7] = (int)MaxY;

          double x = MassIndexValuePointers[k + 8];
          double y = MassIndexValuePointers[k + 9];

          TransformationParametersHandle(ref x, ref y, NewCoefficientMass, NewCosinusAlfa, NewMinLng, NewMaxLat, NewProjection);

          MassIndexValuePointers[k + 8] = (int)x;
          MassIndexValuePointers[k + 9] = (int)y;
        }
      }
      // The projection and scale are switched only after every coordinate has been converted,
      // because TransformationParametersHandle reads ProjectionMercatorFlag for the inverse step.
      ProjectionMercatorFlag = NewProjection;
      CoefficientMass = NewCoefficientMass;

      // Переинициализируем коэффициенты
      InitializeCoefficientsArrays(NewCosinusAlfa);

      // The zoom thresholds are rebuilt after the coefficients so that they use the reinitialised
      // values.
      InitZoomArray();

      return true;
    }
    /// <summary>
    /// Computes a destination point on a sphere of radius PaletteInfoArray.MainAxis, using the
    /// great-circle forward formula. distance / MainAxis gives the angular distance. The start
    /// latitude and longitude are scaled by PiDev180, but azimuth goes into Sin/Cos unchanged, so
    /// it must already be in radians.
    /// </summary>
    internal override void BackVincenty(double Lat1, double Lon1, double distance, double azimuth, out double Lat2, out double Lon2)
    {
      double lat1 = PiDev180 * Lat1;
      double lon1 = PiDev180 * Lon1;
      double d = distance / (PaletteInfoArray.MainAxis);

      double lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(d) + Math.Cos(lat1) * Math.Sin(d) * Math.Cos(azimuth));
      double lon2 = lon1 + Math.Atan2(Math.Sin(azimuth) * Math.Sin(d) * Math.Cos(lat1), Math.Cos(d) - Math.Sin(lat1) * Math.Sin(lat2));

      Lat2 = GradDevPi * lat2;
      Lon2 = GradDevPi * lon2;
    }
    #endregion



    #region Подчиненная функция для отсеивания объектов вне границ точки
    /// <summary>
    /// Cohen–Sutherland outcode. Bit 1 means left of x_min, 2 right of x_max, 4 below y_min and 8
    /// above y_max. Example: a point left of the window and above y_max gets 1 + 8 = 9. A point on
    /// an edge counts as inside (code 0).
    /// </summary>
    internal override Int32 vcode(Int64 x_min, Int64 y_min, Int64 x_max, Int64 y_max, Double x, Double y)
    {
      return ((x < x_min ? 1 : 0) + (x > x_max ? 2 : 0) + (y < y_min ? 4 : 0) + (y > y_max ? 8 : 0));
    }
    /// <summary>
    /// Returns −1 when the segment lies wholly outside the window, and 0 when some part of it is
    /// inside. The endpoints are value parameters, so the clipped coordinates are used only to
    /// reach this answer and are then discarded.
    /// </summary>
    internal override int cohen_sutherland(long x_min, long y_min, long x_max, long y_max, double ax, double ay, double bx, double by)
    {
      Int32 c, p;
      Double x = 0, y = 0;

      Int32 c1 = vcode(x_min, y_min, x_max, y_max, ax, ay);
      Int32 c2 = vcode(x_min, y_min, x_max, y_max, bx, by);

      for (; (c1 != 0) || (c2 != 0); )
      {
        // A shared outcode bit means both ends are outside the same edge, so the segment cannot
        // cross the window.
        if ((c1 & c2) != 0)
        {
          return -1;
        }
        if (c1 != 0)
        {
          c = c1;
          x = ax;
          y = ay;
        }
        else
        {
          c = c2;
          x = bx;
          y = by;
        }
        // Reaching this branch means the other end is not outside the same edge, so ax − bx is
        // non-zero. The same reasoning holds for ay − by in the y branch.
        if ((c & 1) != 0)
        {
          y += ((ay - by) * (x_min - x) / (ax - bx));
          x = x_min;
        }
        else if ((c & 2) != 0)
        {
          y += ((ay - by) * (x_max - x) / (ax - bx));
          x = x_max;
        }

        // The y test runs after the x clip and starts from the already moved x,y, so a
        // corner-outside point can be clipped against two edges in one pass.
        if ((c & 4) != 0)
        {
          x += ((ax - bx) * (y_min - y) / (ay - by));
          y = y_min;
        }
        else if ((c & 8) != 0)
        {
          x += ((ax - bx) * (y_max - y) / (ay - by));
          y = y_max;
        }
        // Within the loop c1 and c2 are never both zero, and c was taken from c1 whenever c1 was
        // non-zero, so this tells which endpoint was just moved.
        if (c == c1)
        {
          ax = x;
          ay = y;
          c1 = vcode(x_min, y_min, x_max, y_max, ax, ay);
        }
        else
        {
          bx = x;
          by = y;
          c2 = vcode(x_min, y_min, x_max, y_max, bx, by);
        }
      }
      return 0;
    }
    #endregion

    #region Функции калибровки
    /// <summary>
    /// Picks CoefficientMass so that the widest extent of the map still fits in Int32 after
    /// scaling. dX is the longitude span shrunk by the cosine of the central latitude. dY is the
    /// largest of three values: the plain latitude span, the spherical Mercator span (ln tan) and
    /// the elliptic span (artanh form), each scaled by the same cosine. Example: dX = 20 and dY =
    /// 10 give Int32.MaxValue / 20 = 107374182.
    /// </summary>
    internal override void GetMaxCoefficient()
    {
      double dX = HandleInXmax - HandleInXmin;
      dX *= Math.Cos(HandleCentrY * PiDev180);

      double dY = HandleInYmax - HandleInYmin;

      double Sigma1 = (Math.Log(Math.Tan(HandleInYmax * PiDev360 + PiDev4)));
      Sigma1 -= (Math.Log(Math.Tan(HandleInYmin * PiDev360 + PiDev4)));
      Sigma1 *= Math.Cos(HandleCentrY * PiDev180) * GradDevPi;

      double Sigma2 = ArcTanh(Math.Sin(HandleInYmax * PiDev180)) - PaletteInfoArray.eccentricity * ArcTanh(PaletteInfoArray.eccentricity * Math.Sin(HandleInYmax * PiDev180));
      Sigma2 -= (ArcTanh(Math.Sin(HandleInYmin * PiDev180)) - PaletteInfoArray.eccentricity * ArcTanh(PaletteInfoArray.eccentricity * Math.Sin(HandleInYmin * PiDev180)));
      Sigma2 *= Math.Cos(HandleCentrY * PiDev180) * GradDevPi;

      if (Sigma1 > dY)
      {
        dY = Sigma1;
      }
      if (Sigma2 > dY)
      {
        dY = Sigma2;
      }

      // When both spans are 1 or less, dividing would give a factor above the int range, so the
      // maximum is used instead.
      if (dX > 1.0 || dY > 1.0)
      {
        if (dX > dY)
        {
          CoefficientMass = (int)(Int32.MaxValue / dX);
        }
        else if (dY > 1.0)
        {
          CoefficientMass = (int)(Int32.MaxValue / dY);
        }
      }
      else
      {
        CoefficientMass = Int32.MaxValue;
      }
    }

    /// <summary>
    /// Converts the corner (HandleInXmax, HandleInYmin) to data units with the current projection
    /// and takes the larger coordinate. It returns CoefficientZoom divided by that value's share of
    /// Int32.MaxValue, then divided by π.
    /// </summary>
    internal override double GetMaxZoom()
    {
      Double polyZ;
      Double posty;
      Double posty1;

      polyZ = HandleInXmax;
      posty = HandleInYmin;

      cGeoCoordinatesToDataArray[(int)ProjectionMercatorFlag](ref polyZ, ref posty);

      posty1 = posty > polyZ ? posty : polyZ;
      return (CoefficientZoom / ((posty1) / ((Double)Int32.MaxValue))) / Math.PI;
    }
    #endregion

    #region Конструктор
    /// <summary>
    /// The delegate slots 0, 1 and 2 (LatLon, Spherical, Elliptic) must line up with the integer
    /// values of MapProjection, because every conversion indexes these arrays with
    /// (int)ProjectionMercatorFlag.
    /// </summary>
    internal VectorMap()
      : base()
    {
      cGeoCoordinatesToDataArray[0] = new ConvertGeoCoordinatesToDataArray(convertGeoCoordinatesToDataArrayLatLon);
      cGeoCoordinatesToDataArray[1] = new ConvertGeoCoordinatesToDataArray(convertGeoCoordinatesToDataArraySpherical);
      cGeoCoordinatesToDataArray[2] = new ConvertGeoCoordinatesToDataArray(convertGeoCoordinatesToDataArrayElliptic);

      cGeoCoordinatesToDataArrayWithCoefficient[0] = new ConvertGeoCoordinatesToDataArrayWithCoefficient(convertGeoCoordinatesToDataArrayLatLon);
      cGeoCoordinatesToDataArrayWithCoefficient[1] = new ConvertGeoCoordinatesToDataArrayWithCoefficient(convertGeoCoordinatesToDataArraySpherical);
      cGeoCoordinatesToDataArrayWithCoefficient[2] = new ConvertGeoCoordinatesToDataArrayWithCoefficient(convertGeoCoordinatesToDataArrayElliptic);

      cDataArrayToGeoCoordinates[0] = new ConvertDataArrayToGeoCoordinates(convertDataArrayToGeoPositioningLatLon);
      cDataArrayToGeoCoordinates[1] = new ConvertDataArrayToGeoCoordinates(convertDataArrayToGeoPositioningSpherical);
      cDataArrayToGeoCoordinates[2] = new ConvertDataArrayToGeoCoordinates(convertDataArrayToGeoPositioningElliptic);
    }
    public override String ToString()
    {
      return "Векторная карта ГеоПлан ООО \"СеверСофт\"";
    }
    #endregion

    #region Подчиненные функции инициализации и чтения
    /// <summary>
    /// Returns the text that follows the first occurrence of component, up to the next MassCharEND.
    /// Example: if component starts at index 3 with length 2 and the terminator is at index 9,
    /// reciver gets the 4 characters from index 5. If either search fails, it returns false and
    /// String.Empty.
    /// </summary>
    internal override bool ExtractNameComponent(String fullString, String component, out String reciver)
    {
      Int32 start = fullString.IndexOf(component);
      if (start > (-1))
      {
        start += component.Length;
        Int32 end = fullString.IndexOf(VectorMap.MassCharEND, start);
        if (end > (-1))
        {
          reciver = fullString.Substring(start, end - start);
          return true;
        }
      }

      reciver = String.Empty;
      return false;
    }
    /// <summary>
    /// Thirteen descending thresholds scaled by CoefficientMassZoom. DrawMap counts how many of
    /// them are at least temp to get the detail level, so they must stay in descending order.
    /// </summary>
    internal override void InitZoomArray()
    {
      MassZoom[0] = (Int32)(50000.0 * CoefficientMassZoom);
      MassZoom[1] = (Int32)(45000.0 * CoefficientMassZoom);
      MassZoom[2] = (Int32)(25000.0 * CoefficientMassZoom);
      MassZoom[3] = (Int32)(15000.0 * CoefficientMassZoom);
      MassZoom[4] = (Int32)(11000.0 * CoefficientMassZoom);
      MassZoom[5] = (Int32)(2500.0 * CoefficientMassZoom);
      MassZoom[6] = (Int32)(750.0 * CoefficientMassZoom);
      MassZoom[7] = (Int32)(350.0 * CoefficientMassZoom);
      MassZoom[8] = (Int32)(75.0 * CoefficientMassZoom);
      MassZoom[9] = (Int32)(40.0 * CoefficientMassZoom);
      MassZoom[10] = (Int32)(30.0 * CoefficientMassZoom);
      MassZoom[11] = (Int32)(20.0 * CoefficientMassZoom);
      MassZoom[12] = (Int32)(10.0 * CoefficientMassZoom);
    }
    /// <summary>
    /// Sizes the per-level arrays for 10 levels from the counters. A level with a zero count gets
    /// null, so readers must check for null. NewFlag = true also builds the string, coordinate and
    /// name tables. NewFlag = false rebuilds only the InfoObject and boundary arrays and leaves the
    /// others as they are. Any exception during allocation, such as one caused by a negative size,
    /// makes the method return false.
    /// </summary>
    internal override Boolean InitMass(Boolean NewFlag)
    {
      try
      {
        // Масштабные массивы
        if (NewFlag)
        {
          // Инициализация информации о Полигонах
          for (int i = 0; i < 10; i++)
          {
            if (CounterStringPolygone[i] != 0)
            {
              DataInfPolygone[i] = new InfoObject[CounterStringPolygone[i]];
              StringArrayPolygone[i] = new String[CounterStringPolygone[i]];
              AllInfArrayPolygone[i] = new String[CounterStringPolygone[i]];

              for (int j = 0; j < DataInfPolygone[i].Length; j++)
              {
                DataInfPolygone[i][j] = new InfoObject();
              }
            }
            else
            {
              DataInfPolygone[i] = null;
              StringArrayPolygone[i] = null;
              AllInfArrayPolygone[i] = null;
            }

            // Инициализация информации о Полилиниях
            if (CounterStringPolyline[i] != 0)
            {
              DataInfPolyline[i] = new InfoObject[CounterStringPolyline[i]];
              StringArrayPolyline[i] = new String[CounterStringPolyline[i]];
              AllInfArrayPolyline[i] = new String[CounterStringPolyline[i]];

              for (int j = 0; j < DataInfPolyline[i].Length; j++)
                DataInfPolyline[i][j] = new InfoObject();
            }
            else
            {
              DataInfPolyline[i] = null;
              StringArrayPolyline[i] = null;
              AllInfArrayPolyline[i] = null;
            }

            // Инициализация информации об Указателях
            if (CounterStringPointers[i] != 0)
            {
              DataInfPointers[i] = new InfoObject[CounterStringPointers[i]];
              StringArrayPointers[i] = new String[CounterStringPointers[i]];
              AllInfArrayPointers[i] = new String[CounterStringPointers[i]];

              for (int j = 0; j < DataInfPointers[i].Length; j++)
              {
                DataInfPointers[i][j] = new InfoObject();
              }
            }
            else
            {
              DataInfPointers[i] = null;
              StringArrayPointers[i] = null;
              AllInfArrayPointers[i] = null;
            }
          }



          // The coordinate arrays are created empty here, with lengths that match the counters
          // TranslationMaps later walks through.
          for (int i = 0; i < 10; i++)
          {
            // Инициализация Полигонов
            if (CounterIntMassPolygone[i] > 0)
            {
              IntArrayPolygone[i] = new Int32[CounterIntMassPolygone[i]];
            }
            else
            {
              IntArrayPolygone[i] = null;
            }

            // Инициализация Полилиний
            if (CounterIntMassPolyline[i] > 0)
            {
              IntArrayPolyline[i] = new Int32[CounterIntMassPolyline[i]];
            }
            else
            {
              IntArrayPolyline[i] = null;
            }

            // Инициализация Указателей
            if (CounterIntMassPointers[i] > 0)
            {
              IntArrayPointers[i] = new Int32[CounterIntMassPointers[i]];
            }
            else
            {
              IntArrayPointers[i] = null;
            }

            if (CountBoundaryMaps[i] != 0)
            {
              MassBoundaryMaps[i] = new int[CountBoundaryMaps[i]];
            }
            else
            {
              MassBoundaryMaps[i] = null;
            }
          }

          // Озаглавочные массивы
          if (CountNameSity > 0)
          {
            NameSity = new String[CountNameSity];
            IndexSityInRegions = new int[CountNameSity];
          }
          else
          {
            NameSity = null;
            IndexSityInRegions = null;
          }
          if (CountNameRegions > 0)
          {
            NameRegions = new String[CountNameRegions];
            IndexRegionInCountries = new int[CountNameRegions];
          }
          else
          {
            NameRegions = null;
            IndexRegionInCountries = null;
          }
          if (CountNameCountry > 0)
          {
            NameCountry = new String[CountNameCountry];
          }
          else
          {
            NameCountry = null;
          }
          if (CountIntTraffPoints > 0)
          {
            IntTraffPoints = new int[CountIntTraffPoints];
          }
          else
          {
            IntTraffPoints = null;
          }
        }
        else
        {
          for (int i = 0; i < 10; i++)
          {
            // Инициализация информации о Полигонах
            if (CounterStringPolygone[i] != 0)
            {
              DataInfPolygone[i] = new InfoObject[CounterStringPolygone[i]];

              for (int j = 0; j < DataInfPolygone[i].Length; j++)
              {
                DataInfPolygone[i][j] = new InfoObject();
              }
            }
            else
            {
              DataInfPolygone[i] = null;
            }

            // Инициализация информации о Полилиниях
            if (CounterStringPolyline[i] != 0)
            {
              DataInfPolyline[i] = new InfoObject[CounterStringPolyline[i]];

              for (int j = 0; j < DataInfPolyline[i].Length; j++)
              {
                DataInfPolyline[i][j] = new InfoObject();
              }
            }
            else
            {
              DataInfPolyline[i] = null;
            }

            // Инициализация информации об Указателях
            if (CounterStringPointers[i] != 0)
            {
              DataInfPointers[i] = new InfoObject[CounterStringPointers[i]];

              for (int j = 0; j < DataInfPointers[i].Length; j++)
              {
                DataInfPointers[i][j] = new InfoObject();
              }
            }
            else
            {
              DataInfPointers[i] = null;
            }

            if (CountBoundaryMaps[i] != 0)
            {
              MassBoundaryMaps[i] = new int[CountBoundaryMaps[i]];
            }
            else
            {
              MassBoundaryMaps[i] = null;
            }
          }
        }

        return true;
      }
      catch
      {
        return false;
      }
    }
    /// <summary>
    /// Idx is 1-based. The method appends a new line with the city name, then " (region" and either
    /// " ,country)" or ")". The region and country indexes stored in the tables are 1-based too,
    /// and a 0 or out-of-range value stops the chain. Example: Idx = 2 with IndexSityInRegions[1] =
    /// 1 uses NameSity[1] and NameRegions[0]. An empty city name appends nothing.
    /// </summary>
    internal override string AddCityIndexstring(int Idx, string InOutStr)
    {
      if (Idx > 0 && Idx <= CountNameSity)
      {
        Idx--;
        if (NameSity[Idx].Length > 0)
        {
          InOutStr = InOutStr.Insert(InOutStr.Length, String.Format("{0}{1}", Environment.NewLine, TrimOverhead(NameSity[Idx])));
          int idxr = IndexSityInRegions[Idx] - 1;
          if (idxr > -1 && idxr < CountNameRegions)
          {
            InOutStr = InOutStr.Insert(InOutStr.Length, String.Format(" ({0}", TrimOverhead(NameRegions[idxr])));
            int idxc = IndexRegionInCountries[idxr] - 1;
            if (idxc > -1 && idxc < CountNameCountry)
            {
              InOutStr = InOutStr.Insert(InOutStr.Length, String.Format(" ,{0})", TrimOverhead(NameCountry[idxc])));
            }
            else
            {
              InOutStr = InOutStr.Insert(InOutStr.Length, ")");
            }
          }
        }
      }
      return InOutStr;
    }
    /// <summary>
    /// Loads iv and key according to IsEncrypt and PutKeyBin, and returns null if loading fails. It
    /// runs the GOST routine over a copy of the data, padded with zeros to a multiple of 4 bytes,
    /// processing the buffer in place as both input and output. The result is cut back to the
    /// original length. Example: 10 input bytes use a 12-byte buffer and return 10 bytes.
    /// </summary>
    internal override byte[] FunctionEncryptByteArray(byte[] array, string PutKeyBin, bool IsEncrypt)
    {
      // Установка ключа.
      UInt32[] iv = new UInt32[2];
      UInt32[] key = new UInt32[8];
      byte[] TempKey = new byte[16];

      if (IsEncrypt)
      {
        if (PutKeyBin.Length > 0)
        {
          if (!SetBinaryKeyFile(PutKeyBin, iv, key))
          {
            return null;
          }
        }
        // Получение ключа
        else if (!GetTheKeyInAllWays(iv, key, TempKey))
        {
          return null;
        }
      }
      else
      {
        iv[0] = 0x00000000;
        iv[1] = 0x00000000;
        key[0] = 0x00000000;
        key[1] = 0x00000000;
        key[2] = 0x00000000;
        key[3] = 0x00000000;
        key[4] = 0x00000000;
        key[5] = 0x00000000;
        key[6] = 0x00000000;
        key[7] = 0x00000000;
      }
      GOSTAlgorithm gost = new GOSTAlgorithm(iv, key);
      Int32 length = array.Length % 4 != 0 ? array.Length + 4 - array.Length % 4 : array.Length;
      byte[] temp_buffer = new byte[length];
      Array.Copy(array, temp_buffer, array.Length);

      gost.gostofb(temp_buffer, 0, temp_buffer, 0, temp_buffer.Length);

      if (temp_buffer.Length != array.Length)
      {
        Array.Resize(ref temp_buffer, array.Length);
      }
      return temp_buffer;
    }
    internal override Boolean SetBinaryKeyFile(String PutKeyBin, UInt32[] iv, UInt32[] key)
    {
      Boolean res = false;

      return res;
    }
    internal override Boolean GetTheKeyInAllWays(UInt32[] iv, UInt32[] key, Byte[] TempKey)
    {
      Boolean res = false;

      if (GlobalKey.Length > 0)
      {
        SetBinaryKeyFile(GlobalKey, iv, key);
      }

      res = true;
      return res;
    }
    /// <summary>
    /// Copies the 8-int object header (count at +1, box at +4..+7) from source index i to the
    /// receiver at position. It returns the next free position, for example 20 → 28, so that the
    /// caller can append the vertex data after it.
    /// </summary>
    internal override int ChangeTitleObject(int position, int[] HandleArrayReceiver, int[] HandleArraySource, int i)
    {
      HandleArrayReceiver[position++] = HandleArraySource[i];
      HandleArrayReceiver[position++] = HandleArraySource[i + 1];

      HandleArrayReceiver[position++] = HandleArraySource[i + 2];
      HandleArrayReceiver[position++] = HandleArraySource[i + 3];

      HandleArrayReceiver[position++] = HandleArraySource[i + 4];
      HandleArrayReceiver[position++] = HandleArraySource[i + 5];

      HandleArrayReceiver[position++] = HandleArraySource[i + 6];
      HandleArrayReceiver[position++] = HandleArraySource[i + 7];
      return position;
    }
    /// <summary>
    /// If the string contains both MassCharHiddenCharacter1 and ']', it deletes from the first
    /// marker through the first ']' inclusive. It puts "[" where the marker was and appends "]" at
    /// the end. Example: "ab" + marker + "x]cd" has the marker at 2 and ']' at 4, so 3 characters
    /// are removed, giving "ab[cd]".
    /// </summary>
    internal override String TrimOverhead(String trimStr)
    {
      Int32 index1 = trimStr.IndexOf(MassCharHiddenCharacter1);
      Int32 index2 = trimStr.IndexOf(']');

      if ((index1 > -1) && (index2 > -1))
      {
        trimStr = trimStr.Remove(index1, index2 - index1 + 1);
        trimStr = trimStr.Insert(index1, "[");
        trimStr = trimStr + "]";
      }
      return trimStr;
    }
    /// <summary>
    /// Stores the map bounds, their centre and the cosine of the central latitude.
    /// GetMaxCoefficient reads these bounds and HandleCentrY, so this must run before it.
    /// </summary>
    internal override void SettingBoundariesMap(Double Xmax, Double Ymax, Double Xmin, Double Ymin)
    {
      HandleInXmax = Xmax;
      HandleInYmax = Ymax;
      HandleInXmin = Xmin;
      HandleInYmin = Ymin;

      HandleCentrX = (HandleInXmax + HandleInXmin) / 2.0;
      HandleCentrY = (HandleInYmax + HandleInYmin) / 2.0;
      CosinusAlfa = Math.Cos(HandleCentrY * PiDev180);
    }
    #endregion

    #region Функция перерисовки
    /// <summary>
    /// Renders the map into bmp. Returns false when temp is zero or when any drawing stage fails;
    /// otherwise returns true after drawing the labels.
    /// </summary>
    public override Boolean DrawMap(Bitmap bmp, int DeltaMapX, int DeltaMapY, SettingsVectorMaps CurrentConfigurationMap)
    {
      // Калибровки
      Int32 index7 = -1;
      // The selection indexes stay −1 unless the selected object belongs to the level of detail
      // now being drawn.
      Int32 index4 = -1;
      Int32 index8 = -1;

      // Источники подсветки
      if (CurrentConfigurationMap.levelOfDetail == CurrentConfigurationMap.LevelSelectPolygone)
      {
        index4 = CurrentConfigurationMap.IndexSelectPolygone;
      }
      if (CurrentConfigurationMap.levelOfDetail == CurrentConfigurationMap.LevelSelectPolyline)
      {
        index8 = CurrentConfigurationMap.IndexSelectPolyline;
      }
      if (CurrentConfigurationMap.levelOfDetail == CurrentConfigurationMap.LevelSelectPointers)
      {
        index7 = CurrentConfigurationMap.IndexSelectPointers;
      }

      // Смещения
      int point1x = CurrentConfigurationMap.DeltaMouseX;
      int point1y = CurrentConfigurationMap.DeltaMouseY;

      // Приручаем масштаб

      Int32 IndexZm = 1;

      Double temp = CoefficientZoom / CurrentConfigurationMap.ZoomPi;

      if (temp == 0)
      {
        return false;
      }

      // IndexZm becomes the number of leading thresholds that are at least temp, with a minimum of
      // 1. Example: with CoefficientMassZoom = 1 and temp = 20000, the thresholds 50000, 45000 and
      // 25000 pass and 15000 stops the loop, so IndexZm = 3.
      for (Int32 i = 0; i < MassZoom.Length; i++)
      {
        if (!(temp <= MassZoom[i]))
        {
          break;
        }
        IndexZm = i + 1;
      }

      // idex2 keeps the computed level, because automatic mode overwrites IndexZm with 20 and the
      // drawing routines receive both values.
      Int32 idex2 = IndexZm;

      if (CurrentConfigurationMap.AvtoMpRegim)
      {
        IndexZm = 20;
      }

      // Создание списка индексов озаглавленных объектов карты
      List<DinamicTextObj> ListTextLine = new List<DinamicTextObj>();
      List<DinamicTextObj> ListTextPolygone = new List<DinamicTextObj>();
      List<DinamicTextObj> ListTextPoi = new List<DinamicTextObj>();

      // Границы окна карты
      int MinimapX = 0, MinimapY = 0;
      int MaxmapX = bmp.Width, MaxmapY = bmp.Height;

      // Окно новой отрисовки
      long MinWx, MaxWx, MinWy, MaxWy;

      // Окно старой отрисовки
      long MinWxS, MaxWxS, MinWyS, MaxWyS;

      // Если смещения нет
      if (DeltaMapX == 0 && DeltaMapY == 0)
      {
        // Новое
        MinWx = MinWxS = MinimapX;
        MinWy = MinWyS = MinimapY;

        MaxWx = MaxWxS = MaxmapX;
        MaxWy = MaxWyS = MaxmapY;
      }
      else
      {
        // Отсечения по X
        if (DeltaMapX >= 0)
        {
          MinWx = MinimapX;
          MinWy = MinimapY;
          MaxWx = DeltaMapX;
          MaxWy = MaxmapY;
        }
        else
        {
          MinWx = MaxmapX + DeltaMapX;
          MinWy = MinimapY;
          MaxWx = MaxmapX;
          MaxWy = MaxmapY;
        }
        // Отсечения по Y
        if (DeltaMapY >= 0)
        {
          MinWxS = MinimapX;
          MinWyS = MinimapY;
          MaxWxS = MaxmapX;
          MaxWyS = DeltaMapY;
        }
        else
        {
          MinWxS = MinimapX;
          MinWyS = MaxmapY + DeltaMapY;
          MaxWxS = MaxmapX;
          MaxWyS = MaxmapY;
        }
      }

      // Поправка к отсечению
      MinWx -= point1x;
      MaxWx -= point1x;

      MinWxS -= point1x;
      MaxWxS -= point1x;

      MinWx = (long)(MinWx * temp);
      MaxWx = (long)(MaxWx * temp);

      MinWxS = (long)(MinWxS * temp);
      MaxWxS = (long)(MaxWxS * temp);

      // Поправка к отсечению
      MinWy -= point1y;
      MaxWy -= point1y;

      MinWyS -= point1y;
      MaxWyS -= point1y;

      MinWy = (long)(MinWy * temp);
      MaxWy = (long)(MaxWy * temp);

      MinWyS = (long)(MinWyS * temp);
      MaxWyS = (long)(MaxWyS * temp);

      // Создаем канву
      using (Graphics gr = Graphics.FromImage(bmp))
      {
      gr.SmoothingMode = SmoothingMode.AntiAlias;
      gr.TextRenderingHint = TextRenderingHint.AntiAlias;
      gr.PixelOffsetMode = PixelOffsetMode.HighSpeed;

      TypeMode3D local3DRegim = CurrentConfigurationMap.typeMode3D;
      // The 3D length limits are converted from scaled units into pixels. When the selection
      // length falls below 3 pixels, 3D drawing is turned off.
      Int32 LocalLengthSelect3Dob = (Int32)(1000.0 * CoefficientMassZoom / temp);
      Int32 LocalLengthMaxSelect3DObj = (Int32)(300.0 * CoefficientMassZoom / temp);
      Double LocalLengthMove3DObj = (3.0 * CoefficientMassZoom / temp);

      Int32 LocalMassMove3DWidth = bmp.Width / 2;
      Int32 LocalMassMove3DHeight = bmp.Height / 2;

      if (LocalLengthSelect3Dob < 3)
      {
        local3DRegim = TypeMode3D.Disable3D;
      }

      // Отрисовка Полигонов
      if (!DrawPolygons(gr, IndexZm, idex2, temp, CurrentConfigurationMap, ListTextPolygone,
        LocalMassMove3DWidth, LocalMassMove3DHeight, LocalLengthMove3DObj, local3DRegim, LocalLengthSelect3Dob, LocalLengthMaxSelect3DObj,
        MinWx, MaxWx, MinWy, MaxWy, MinWxS, MaxWxS, MinWyS, MaxWyS, index4))
      {
        return false;
      }

      // Отрисовка Полилиний
      if (!DrawPolyLine(gr, IndexZm, idex2, temp, CurrentConfigurationMap, ListTextLine, MinWx, MaxWx, MinWy, MaxWy, MinWxS, MaxWxS, MinWyS, MaxWyS, index8))
      {
        return false;
      }

      // Отрисовка 3D полигонов
      if (!Draw3DPolygon(gr, IndexZm, temp, CurrentConfigurationMap, ListTextPolygone,
        LocalMassMove3DWidth, LocalMassMove3DHeight, LocalLengthMove3DObj, local3DRegim, LocalLengthSelect3Dob, LocalLengthMaxSelect3DObj, index4))
      {
        return false;
      }

      // Отрисовка Указателей
      if (!DrawPointers(gr, IndexZm, idex2, temp, CurrentConfigurationMap, ListTextPoi,
        MinWx, MaxWx, MinWy, MaxWy, MinWxS, MaxWxS, MinWyS, MaxWyS, index7))
      {
        return false;
      }

      // Вывод заглавий полигонов
      if (!DrawTextPolygon(gr, idex2, CurrentConfigurationMap, ListTextPolygone))
      {
        return false;
      }
      // Вывод заглавий полилиний
      if (!DrawTextLine(gr, CurrentConfigurationMap, ListTextLine))
      {
        return false;
      }
      // Вывод заглавий указателей
      if (!DrawTextPoi(gr, idex2, CurrentConfigurationMap, ListTextPoi))
      {
        return false;
      }

      return true;
      }
    }
    #endregion

    #region Функции обработки координат и экранные образы точек

    /// <summary>
    /// Converts geographic coordinates to data units with the current projection, divides by temp
    /// and adds the mouse offset, which is the inverse of ScreenToGeo. Example: data X 650000 with
    /// temp 1000 and DeltaMouseX 50 gives pixel 700.
    /// </summary>
    public override Boolean GeoToScreen(PointDouble InPoints, PointDouble OutPoints, SettingsVectorMaps CurrentConfigurationMap)
    {
      Double temp = CoefficientZoom / CurrentConfigurationMap.ZoomPi;

      if (temp != 0)
      {
        Double X0 = InPoints.Longitude;
        Double Y0 = InPoints.Latitude;

        cGeoCoordinatesToDataArray[(int)ProjectionMercatorFlag](ref X0, ref Y0);

        OutPoints.Longitude = X0 / temp + CurrentConfigurationMap.DeltaMouseX;
        OutPoints.Latitude = Y0 / temp + CurrentConfigurationMap.DeltaMouseY;

        return true;
      }
      return false;
    }
    public override Boolean GeoToScreen(Double Lat, Double Lng, PointDouble OutPoints, SettingsVectorMaps CurrentConfigurationMap)
    {
      Double temp = (CoefficientZoom / CurrentConfigurationMap.ZoomPi);
      if (temp != 0)
      {
        // The converters take longitude first as X. Lat and Lng are value parameters, so
        // converting them in place leaves the caller's values untouched.
        cGeoCoordinatesToDataArray[(int)ProjectionMercatorFlag](ref Lng, ref Lat);
        OutPoints.Longitude = Lng / temp + CurrentConfigurationMap.DeltaMouseX;
        OutPoints.Latitude = Lat / temp + CurrentConfigurationMap.DeltaMouseY;

        return true;
      }
      return false;
    }
    public override Boolean GeoToScreen(Double Lat, Double Lng, ref PointF OutPoints, SettingsVectorMaps CurrentConfigurationMap)
    {
      Double temp = (CoefficientZoom / CurrentConfigurationMap.ZoomPi);

      if (temp != 0)
      {
        cGeoCoordinatesToDataArray[(int)ProjectionMercatorFlag](ref Lng, ref Lat);
        OutPoints.X = (Single)(Lng / temp + CurrentConfigurationMap.DeltaMouseX);
        OutPoints.Y = (Single)(Lat / temp + CurrentConfigurationMap.DeltaMouseY);

        return true;
      }
      return false;
    }
    public override Boolean GeoToScreen(Double Lat, Double Lng, ref Double X, ref Double Y, SettingsVectorMaps CurrentConfigurationMap)
    {
      Double temp = (CoefficientZoom / CurrentConfigurationMap.ZoomPi);

      if (temp != 0)
      {
        cGeoCoordinatesToDataArray[(int)ProjectionMercatorFlag](ref Lng, ref Lat);
        X = Lng / temp + CurrentConfigurationMap.DeltaMouseX;
        Y = Lat / temp + CurrentConfigurationMap.DeltaMouseY;

        return true;
      }
      return false;
    }

    /// <summary>
    /// The first argument receives the result and the second supplies the screen point. The mouse
    /// offset is removed and the value multiplied by temp before the projection is inverted.
    /// </summary>
    public override Boolean ScreenToGeo(PointDouble OutPoints, PointDouble InPoints, SettingsVectorMaps CurrentConfigurationMap)
    {
      Double temp = CoefficientZoom / CurrentConfigurationMap.ZoomPi;

      if (temp != 0)
      {
        Double X1 = (InPoints.Longitude - CurrentConfigurationMap.DeltaMouseX) * temp;
        Double Y1 = (InPoints.Latitude - CurrentConfigurationMap.DeltaMouseY) * temp;

        cDataArrayToGeoCoordinates[(int)ProjectionMercatorFlag](ref X1, ref Y1);

        OutPoints.Longitude = X1;
        OutPoints.Latitude = Y1;

        return true;
      }
      return false;
    }
    #endregion
  }
}
