/*
 * Loads GPX track points into the lowest zoom layer, merges a second HandleMap into this one, and
 * exports records as semicolon-separated text in code page 1251. All three work on the shared
 * per-layer arrays: the int index arrays FirstIndexes, SecondIndexes and ThirdIndexes, their
 * paired text arrays, and the counters that size them. MapsAddFunc sizes its merged arrays from
 * the summed counters, so each counter must match the data it describes. Records keep a 1-based
 * output block number in the low 16 bits of their int at offset 2. MapsAddFunc shifts that number
 * for the added map, and HKEdition uses it to choose a file. The GPX load and the merge end with
 * TrackDataInit(false) when they succeed; ChangeProjection only delegates.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using App.Loader;

namespace Maler
{
  public partial class HandleMap : HandleMapAbstract
  {
/*******************************************************************************
*  Функция:  LoadGpxFileDll.
*
*  Загрузка векторных объектов из gpx треков.
*
*  Заголовок: bool LoadGpxFileDll(string InFile);
*
*  Параметры: InFile - путь к gpx файлу.
*  
*  Возвращает: true - если загрузка прошла успешно, false не удачно.
*
*******************************************************************************/
public override bool LoadGpxFileDll(string InFile)
{
   // z stays false unless TrackDataInit runs, so any exception inside the try also yields false.
   bool z = false;
   // Counts accepted track points. With zero, the level's arrays are stored back with the same
   // contents, TertiaryLists and TrackDataInit are left alone, and false is returned.
   int writesuccess = 0;
   
   try
   {
      // Создаем новую карту вывода.
	  List<int> Serv = new List<int>(ThirdIndexes[MinZoomLevel]);
      // These are working copies of the lowest level's data, with the new points appended after
      // it. They replace the originals only after the whole file is read, so an exception mid-file
      // leaves the map as it was.
      List<string> Name = new List<string>(StyleTexts[MinZoomLevel]);
      List<string> Desc = new List<string>(GroupTexts[MinZoomLevel]);

      double xt,yt;
      string St;      

      XmlDocument xDoc = new XmlDocument(); 
      xDoc.Load(InFile);
      // Every trkpt element in the document is read, in document order and regardless of nesting.
      // Elements with other tag names are ignored.
      XmlNodeList xRoot = xDoc.GetElementsByTagName("trkpt"); 

      XmlNodeList xAttrChildren;

	  // jj is the running int count of ThirdIndexes at this level, and jj_p is the running record
	  // count that sizes StyleTexts and GroupTexts. Both are stored back after the loop.
	  int jj = LayerSizes[MinZoomLevel];
      int jj_p = LevelIds[MinZoomLevel];

      for (int i = 0; i < xRoot.Count; ++i) 
      {
         // A missing lat or lon attribute, or text that does not parse with invariant culture,
         // throws and makes the whole load return false.
         St = xRoot[i].Attributes["lat"].Value; 
	     yt = double.Parse(St, System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture); 

   	     St = xRoot[i].Attributes["lon"].Value;
 	     xt = double.Parse(St, System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture); 
	 
	     // The bounds are exclusive, so a point exactly on the edge, such as lon equal to
	     // WestBound, is dropped.
	     if ((xt <= WestBound) || (xt >= EastBound) || (yt <= SouthBound) || (yt >= NorthBound))
		     continue;

         xAttrChildren = xRoot[i].ChildNodes; 

         // A point is taken only if its first child is named ele and its second child is named
         // time; other points are skipped.
         if ((xAttrChildren.Count <= 1)||(xAttrChildren[0].Name!="ele")||(xAttrChildren[1].Name!="time"))
           continue;

        // Converts lon and lat in place, relative to the west/north corner, using
        // LatLonProjection. The results are then truncated to int.
        ConvertToProjection(ref xt,ref yt, 0,0, WestBound, NorthBound, VectorMapProjection.LatLonProjection); 

  	    // ComputeRouteCost gets the list and the running count and returns the count to continue
  	    // from. HKEdition and MapsAddFunc read ThirdIndexes as ten-int records with the point at
  	    // offsets 8 and 9, so these two ints must close each record.
  	    jj = ComputeRouteCost(jj, Serv, 65534,1,0,0, 0,xt,yt, xt, yt);
   	    Serv.Add((int) xt);
	    jj += 1;
	    Serv.Add((int) yt);
	    jj += 1;
        
	    // The elevation text becomes the StyleTexts entry. An empty ele still adds "", keeping the
	    // text arrays aligned with the record count.
	    St = xAttrChildren[0].InnerText;   
   	    if (St != null && St.Length > 0) 
	      Name.Add(St);
	    else
 	      Name.Add("");

        // The timestamp is wrapped in <br>…</br> and stored in GroupTexts, where HKEdition later
        // searches it with TryResolvePath.
        St = xAttrChildren[1].InnerText;   
   	    if (St != null && St.Length > 0) 
	      Desc.Add("<br>" + St + "</br>");
	    else
 	     Desc.Add("");

          // One StyleTexts and one GroupTexts entry per point keeps LevelIds equal to both arrays'
          // lengths.
          jj_p++;

       writesuccess++;
     }
	 
	 // These are written back even when no point passed the filters.
	 LayerSizes[MinZoomLevel] = jj;
	 LevelIds[MinZoomLevel] = jj_p;
     ThirdIndexes[MinZoomLevel] = Serv.ToArray(); 
     StyleTexts[MinZoomLevel] = Name.ToArray();
     GroupTexts[MinZoomLevel] = Desc.ToArray();

    if (writesuccess > 0)
    {
	  int i;

      // The table is rebuilt for the whole level and sized by LevelIds, which includes earlier
      // records. Every slot gets a fresh PolylineEntry, and any entries held before are dropped.
      if (LevelIds[MinZoomLevel] <= 0)
        TertiaryLists[MinZoomLevel] = null;
      else
        TertiaryLists[MinZoomLevel] = new PolylineEntry[LevelIds[MinZoomLevel]];

      for (i = 0; i < LevelIds[MinZoomLevel]; i++) 
         TertiaryLists[MinZoomLevel][i] = new PolylineEntry();

      // Инициализировать таблицу маршрутов.
      z = TrackDataInit(false);
	}
   }
   catch
   {
      // Covers an unreadable file, malformed XML, bad numbers and failures in the helper calls.
      z = false;
   }

   return z;
}
/*******************************************************************************
*  Функция:  ChangeProjection.
*
*  Установить новый тип проекции карты.
*
*  Заголовок: bool ChangeProjection(VectorMapProjection TypeProjections).
*
*  Параметры: TypeProjections - новый тип проекции карты.
*  
*  Возвращает: true - на экран загружаются элементы векторной карты,
*  false - сообщение пользователю об ошибке загрузки карты.
*
*******************************************************************************/
public override bool ChangeProjection(VectorMapProjection TypeProjections)
{
 // Passes the current scale (DrawFlags), StepX and stored bounds, so only the projection type
 // changes; the result is ValidateProjection's.
 return (ValidateProjection(DrawFlags, StepX, WestBound, SouthBound, EastBound, NorthBound, TypeProjections));
}
/*******************************************************************************
*  Функция:  MapsAddFunc.
*
*  Добавить векторную карту.
*
*  Заголовок:  bool MapsAddFunc(HandleMap NewH).
*
*  Параметры: NewH - класс векторного объекта, который нужно добавить к отображаемой 
*                   векторной карте.
*  
*  Возвращает: true - если объекты загрузились, false - ошибка.
*
*******************************************************************************/
public override bool MapsAddFunc(HandleMap NewH)
{
   // Holds the result of ApplyFlag and then TrackDataInit. The array and list merges run only
   // while it is true.
   bool z = false;
   
    // Временные рамки конечной карты.
    double TempMinLon = (WestBound < NewH.WestBound ? WestBound : NewH.WestBound);
    // The merged box is the union of both maps' bounds. For example, east/west 30..35 and 33..40
    // give 30..40.
    double TempMinLat = (SouthBound < NewH.SouthBound ? SouthBound : NewH.SouthBound);
    double TempMaxLon = (EastBound > NewH.EastBound ? EastBound : NewH.EastBound);
    double TempMaxLat = (NorthBound > NewH.NorthBound ? NorthBound : NewH.NorthBound);

    // Найти новый масштаб по размеру минимального и максимального коэффициентов.
    double TempF = Math.Cos((TempMaxLat + TempMinLat) * Math.PI / (180 * 2));
    int Newiscalempp;
    // x is the longitude span scaled by the cosine of the mid-latitude (TempF), and y is the plain
    // latitude span, both in degrees.
    double x = (TempMaxLon - TempMinLon) * TempF;
    double y = TempMaxLat - TempMinLat;

    // y1 is the Mercator span, the difference of ln(tan(lat/2+π/4)), turned back into degrees and
    // scaled by TempF.
    double y1 = System.Math.Log(System.Math.Tan(TempMaxLat * DegToRad / 2.0 + QuarterPi)) - System.Math.Log(System.Math.Tan(TempMinLat * DegToRad / 2.0 + QuarterPi));
    y1 *= TempF * RadToDeg;

    // Worked example for 30..40 E and 50..60 N: TempF = cos 55° ≈ 0.574, x ≈ 5.74, y = 10 and y1 ≈
    // 10.07. So y becomes 10.07 and the scale is int.MaxValue / 10.07 ≈ 213 million.
    if (y1 > y) y = y1;
    // When neither span exceeds one degree the scale stays at int.MaxValue, which also avoids
    // dividing by tiny or zero spans.
    if (x > 1.0 || y > 1.0)
    {
      if (x > y) 
		 Newiscalempp = (int) (int.MaxValue / x);
      else
         Newiscalempp = (int) (int.MaxValue / y);
    }
    else
       Newiscalempp = int.MaxValue;

    // Загрузить новые размеры карты.
    bool nss1 = ValidateProjection(Newiscalempp, TempF, TempMinLon, TempMinLat, TempMaxLon, TempMaxLat, DefaultProjection);
    // The same scale, cosine factor, merged box and DefaultProjection are handed to
    // ValidateProjection on both maps before this map stores them.
    bool nss2 =  NewH.ValidateProjection(Newiscalempp, TempF, TempMinLon, TempMinLat, TempMaxLon, TempMaxLat, DefaultProjection);

    // Новый масштаб карты.
    DrawFlags = Newiscalempp;
    WestBound = TempMinLon;
    SouthBound = TempMinLat;
    EastBound = TempMaxLon;
    NorthBound = TempMaxLat;
    CenterLongitude = (TempMaxLon + TempMinLon) / 2;
    CenterLatitude = (TempMaxLat + TempMinLat) / 2;

    // The zoom range is widened to cover both maps.
    if (MaxZoomLevel < NewH.MaxZoomLevel) MaxZoomLevel = NewH.MaxZoomLevel;
    if (MinZoomLevel > NewH.MinZoomLevel) MinZoomLevel = NewH.MinZoomLevel;
    // If either map has either access flag set, both flags become true; otherwise both are
    // cleared.
    if ((AccessGranted == true) || (NewH.AccessGranted == true) || (AccessRequired == true) || (NewH.AccessRequired == true)) 
	{
	  AccessGranted = true;       	
	  AccessRequired = true;
    } 
	else 
	{
	  AccessGranted = false;       	
	  AccessRequired = false;
	}

    // Запомнить прежнее значение индекса.
    int iOldMaxPart = DefaultZoomIndex;

	// Объединение типов объектов.
    if ((NewH.DefaultZoomIndex > -1) && (DefaultZoomIndex > -1))
    {
      // Adds this map's DefaultZoomIndex to each non-negative entry in the last cnt-sized block of
      // every NewH.SecondIndexes record. The copy made below keeps the shifted values, and the end
      // of the method subtracts the saved value so NewH returns unchanged.
      for (int j = 0; j < 10; j++)
      {
        // Цикл по всем типам объектов.
        int[] sf=NewH.SecondIndexes[j];
        int sff=NewH.LayerOffsets[j];
        int cnt;
        // A record is 8 ints plus 3·cnt, with cnt at offset 1. With cnt 4 it spans 20 ints, and
        // the shifted entries sit at At+16..At+19.
        for (int At=0;At < sff;At+=cnt*3+8)
        {
           cnt=sf[At+1];
           // Цикл по элементам текущего типа объектов.
           for (int ii=0;ii<cnt;ii++)
           {
               if (sf[At+8+cnt*2+ii] > -1)
                  sf[At+8+cnt*2+ii] += DefaultZoomIndex;
           }
        }
      }
    }

    // Сложить количества элементов.
    for (int j = 0; j < 10; j++)
    {
       // The counters are summed first, because the array merge below sizes its new arrays from
       // these totals.
       LayerCounts[j] += NewH.LayerCounts[j];
       LayerOffsets[j] += NewH.LayerOffsets[j];
       LayerSizes[j] += NewH.LayerSizes[j];
       LevelIds[j] += NewH.LevelIds[j];
       SubtypeIds[j] += NewH.SubtypeIds[j];
       TypeIds[j] += NewH.TypeIds[j];
       GroupCounts[j] += NewH.GroupCounts[j];
    }
 
    // Запомнить прежнее количество блоков.
    int maxOffsetAddElements = StreetCount;

    StreetCount += NewH.StreetCount;

    // The 1-based block number in the low 16 bits at offset 2 of each NewH record is raised by the
    // old StreetCount. The high 16 bits are kept, the result wraps modulo 65536, and 0 is left
    // untouched. For example, 0x00030002 with an old count of 5 becomes 0x00030007.
    if (maxOffsetAddElements > 0)
    {
       // Сдвинуть номера блоков добавляемой карты.
       for (int j = 0; j < 10; j++)
       {
          // FirstIndexes records are 8 + 2·cnt ints with cnt at offset 1, SecondIndexes records
          // are 8 + 3·cnt ints, and ThirdIndexes records are a fixed 10.
          for (int ii = 0; ii < NewH.LayerCounts[j]; ii += NewH.FirstIndexes[j][ii + 1] * 2 + 8)
          {
             int iOffsetData = NewH.FirstIndexes[j][ii + 2] & 0xFFFF;

	         if (iOffsetData != 0) 
             {
                 int iNewOffsetData = (NewH.FirstIndexes[j][ii + 2] + maxOffsetAddElements) & 0xFFFF;
                 NewH.FirstIndexes[j][ii + 2] &= ~0xFFFF;
                 NewH.FirstIndexes[j][ii + 2] |= iNewOffsetData;
             }
          }

          for (int ii = 0; ii < NewH.LayerOffsets[j]; ii += NewH.SecondIndexes[j][ii + 1] * 3 + 8)
          {
             int iOffsetData = NewH.SecondIndexes[j][ii + 2] & 0xFFFF;

	         if (iOffsetData != 0) 
             {
                 int iNewOffsetData = (NewH.SecondIndexes[j][ii + 2] + maxOffsetAddElements) & 0xFFFF;
                 NewH.SecondIndexes[j][ii + 2] &= ~0xFFFF;
                 NewH.SecondIndexes[j][ii + 2] |= iNewOffsetData;
             }
          }

          for (int ii = 0; ii < NewH.LayerSizes[j]; ii += 10)
          {
             int iOffsetData = NewH.ThirdIndexes[j][ii + 2] & 0xFFFF;

	         if (iOffsetData != 0) 
             {
                 int iNewOffsetData = (NewH.ThirdIndexes[j][ii + 2] + maxOffsetAddElements) & 0xFFFF;
                 NewH.ThirdIndexes[j][ii + 2] &= ~0xFFFF;
                 NewH.ThirdIndexes[j][ii + 2] |= iNewOffsetData;
             }
          }
       }
    }

     // Перегрузка карты.
     bool z1 = IsValidCoordinate(2.0);
     // If ApplyFlag returns false, the array and list merges and TrackDataInit are skipped, but
     // the restore steps at the end still run.
     ClearCaches();
     z = ApplyFlag(false);

    // Объединение массивов данных.
    for (int ok = 0; (ok < 10) && z; ok++)
    {
       // A layer is merged only when NewH has data for it. The new array takes the summed length,
       // with ours first and NewH's after. If this map had none, iLen stays 0 and NewH's data
       // starts the array.
       if ((LayerCounts[ok] > 0) && (NewH.LayerCounts[ok] > 0))
       {
          int[] arrNew = new int[LayerCounts[ok]];
          int iLen = 0;
          if ((FirstIndexes[ok] != null) && (FirstIndexes[ok].Length > 0))
          {
             iLen = FirstIndexes[ok].Length;
             Array.Copy(FirstIndexes[ok], arrNew, iLen);
          }
          Array.Copy(NewH.FirstIndexes[ok], 0, arrNew, iLen, NewH.FirstIndexes[ok].Length);
          FirstIndexes[ok] = arrNew;
       }

       if ((LayerOffsets[ok] > 0) && (NewH.LayerOffsets[ok] > 0))
       {
          int[] arrNew = new int[LayerOffsets[ok]];
          int iLen = 0;
          if ((SecondIndexes[ok] != null) && (SecondIndexes[ok].Length > 0))
          {
             iLen = SecondIndexes[ok].Length;
             Array.Copy(SecondIndexes[ok], arrNew, iLen);
          }
          Array.Copy(NewH.SecondIndexes[ok], 0, arrNew, iLen, NewH.SecondIndexes[ok].Length);
          SecondIndexes[ok] = arrNew;
       }

       if ((LayerSizes[ok] > 0) && (NewH.LayerSizes[ok] > 0))
       {
          int[] arrNew = new int[LayerSizes[ok]];
          int iLen = 0;
          if ((ThirdIndexes[ok] != null) && (ThirdIndexes[ok].Length > 0))
          {
             iLen = ThirdIndexes[ok].Length;
             Array.Copy(ThirdIndexes[ok], arrNew, iLen);
          }
          Array.Copy(NewH.ThirdIndexes[ok], 0, arrNew, iLen, NewH.ThirdIndexes[ok].Length);
          ThirdIndexes[ok] = arrNew;
       }

       // Texts are merged in pairs sized by TypeIds, SubtypeIds and LevelIds, in the same order as
       // the int arrays, so HKEdition's running record index still finds each record's texts.
       if ((TypeIds[ok] > 0) && (NewH.TypeIds[ok] > 0))
       {
          string[] arrFirst = new string[TypeIds[ok]];
          string[] arrSecond = new string[TypeIds[ok]];
          int iLen = 0;
          if ((LabelTexts[ok] != null) && (LabelTexts[ok].Length > 0))
          {
             iLen = LabelTexts[ok].Length;
             Array.Copy(LabelTexts[ok], arrFirst, iLen);
             Array.Copy(ExtraTexts[ok], arrSecond, iLen);
          }
          Array.Copy(NewH.LabelTexts[ok], 0, arrFirst, iLen, NewH.LabelTexts[ok].Length);
          Array.Copy(NewH.ExtraTexts[ok], 0, arrSecond, iLen, NewH.ExtraTexts[ok].Length);
          LabelTexts[ok] = arrFirst;
          ExtraTexts[ok] = arrSecond;
       }

       if ((SubtypeIds[ok] > 0) && (NewH.SubtypeIds[ok] > 0))
       {
          string[] arrFirst = new string[SubtypeIds[ok]];
          string[] arrSecond = new string[SubtypeIds[ok]];
          int iLen = 0;
          if ((NameTexts[ok] != null) && (NameTexts[ok].Length > 0))
          {
             iLen = NameTexts[ok].Length;
             Array.Copy(NameTexts[ok], arrFirst, iLen);
             Array.Copy(ClassTexts[ok], arrSecond, iLen);
          }
          Array.Copy(NewH.NameTexts[ok], 0, arrFirst, iLen, NewH.NameTexts[ok].Length);
          Array.Copy(NewH.ClassTexts[ok], 0, arrSecond, iLen, NewH.ClassTexts[ok].Length);
          NameTexts[ok] = arrFirst;
          ClassTexts[ok] = arrSecond;
       }

       if ((LevelIds[ok] > 0) && (NewH.LevelIds[ok] > 0))
       {
          string[] arrFirst = new string[LevelIds[ok]];
          string[] arrSecond = new string[LevelIds[ok]];
          int iLen = 0;
          if ((StyleTexts[ok] != null) && (StyleTexts[ok].Length > 0))
          {
             iLen = StyleTexts[ok].Length;
             Array.Copy(StyleTexts[ok], arrFirst, iLen);
             Array.Copy(GroupTexts[ok], arrSecond, iLen);
          }
          Array.Copy(NewH.StyleTexts[ok], 0, arrFirst, iLen, NewH.StyleTexts[ok].Length);
          Array.Copy(NewH.GroupTexts[ok], 0, arrSecond, iLen, NewH.GroupTexts[ok].Length);
          StyleTexts[ok] = arrFirst;
          GroupTexts[ok] = arrSecond;
       }
    }

    // Объединение списков объектов.
    for (int ii = 0; (ii < NewH.EdgeCount) && z; ii++)
    {
       // NewH's objects are appended after ours, so indexes into them move up by our old
       // EdgeCount.
       ObjectInfos.Add(NewH.ObjectInfos[ii]);
    }

    for (int ii = 0; (ii < NewH.NodeCount) && z; ii++)
    {
       StreetNames.Add(NewH.StreetNames[ii]);
       // Offsets into ObjectInfos are shifted by the pre-merge EdgeCount; -1 means none and is
       // kept.
       if (NewH.StreetOffsets[ii] > -1)
          StreetOffsets.Add(NewH.StreetOffsets[ii] + EdgeCount);
       else
          StreetOffsets.Add(-1);
    }

    for (int ii = 0; (ii < NewH.StreetCount) && z; ii++)
    {
       ObjectNames.Add(NewH.ObjectNames[ii]);
       // HKEdition reads ObjectOffsets as 1-based indexes into StreetNames, so they are shifted by
       // the pre-merge NodeCount.
       if (NewH.ObjectOffsets[ii] > -1)
          ObjectOffsets.Add(NewH.ObjectOffsets[ii] + NodeCount);
       else
          ObjectOffsets.Add(-1);
    }

    // These are summed only after both loops, since the loops need the pre-merge counts.
    NodeCount += NewH.NodeCount;
    EdgeCount += NewH.EdgeCount;

    // Example: with DefaultZoomIndex 4, NewH flags [0, 2] and NewH.DefaultZoomIndex 3, the flags
    // appended are [4, 6] and DefaultZoomIndex becomes 7. A negative index is first raised to 0.
    if (NewH.ObjectFlags.Count > 0)
    {
       if (DefaultZoomIndex < 0)
          DefaultZoomIndex = 0;

       for (int ii = 0; ii < NewH.ObjectFlags.Count; ii++)
       {
          ObjectFlags.Add(NewH.ObjectFlags[ii] + DefaultZoomIndex);
       }

       DefaultZoomIndex += NewH.DefaultZoomIndex;
    }

    if (z)
    {
       // Инициализировать таблицу маршрутов.
       z = TrackDataInit(false);
    }

    // Lowers NewH's block numbers by the same amount so the added map is left as it was. This runs
    // whether or not the merge succeeded.
    if (maxOffsetAddElements > 0)
    {
       // Вернуть номера блоков добавляемой карты.
       for (int j = 0; j < 10; j++)
       {
          for (int ii = 0; ii < NewH.LayerCounts[j]; ii += NewH.FirstIndexes[j][ii + 1] * 2 + 8)
          {
             int iOffsetData = NewH.FirstIndexes[j][ii + 2] & 0xFFFF;

	         if (iOffsetData != 0) 
             {
                 int iNewOffsetData = (NewH.FirstIndexes[j][ii + 2] - maxOffsetAddElements) & 0xFFFF;
                 NewH.FirstIndexes[j][ii + 2] &= ~0xFFFF;
                 NewH.FirstIndexes[j][ii + 2] |= iNewOffsetData;
             }
          }

          for (int ii = 0; ii < NewH.LayerOffsets[j]; ii += NewH.SecondIndexes[j][ii + 1] * 3 + 8)
          {
             int iOffsetData = NewH.SecondIndexes[j][ii + 2] & 0xFFFF;

	         if (iOffsetData != 0) 
             {
                 int iNewOffsetData = (NewH.SecondIndexes[j][ii + 2] - maxOffsetAddElements) & 0xFFFF;
                 NewH.SecondIndexes[j][ii + 2] &= ~0xFFFF;
                 NewH.SecondIndexes[j][ii + 2] |= iNewOffsetData;
             }
          }

          for (int ii = 0; ii < NewH.LayerSizes[j]; ii += 10)
          {
             int iOffsetData = NewH.ThirdIndexes[j][ii + 2] & 0xFFFF;

	         if (iOffsetData != 0) 
             {
                 int iNewOffsetData = (NewH.ThirdIndexes[j][ii + 2] - maxOffsetAddElements) & 0xFFFF;
                 NewH.ThirdIndexes[j][ii + 2] &= ~0xFFFF;
                 NewH.ThirdIndexes[j][ii + 2] |= iNewOffsetData;
             }
          }
       }
    }

    // Вернуть индексы типов объектов добавляемой карты.
    if ((NewH.DefaultZoomIndex > -1) && (iOldMaxPart > -1))
    {
      // Subtracts iOldMaxPart, the value added earlier, because DefaultZoomIndex may have grown
      // since.
      for (int j = 0; j < 10; j++)
      {
        int[] sf=NewH.SecondIndexes[j];
        int sff=NewH.LayerOffsets[j];
        int cnt;
        for (int At=0;At < sff;At+=cnt*3+8)
        {
           cnt=sf[At+1];
           for (int ii=0;ii<cnt;ii++)
           {
               if (sf[At+8+cnt*2+ii] > -1)
                  sf[At+8+cnt*2+ii] -= iOldMaxPart;
           }
        }
      }
    }

    return z;
}
/*******************************************************************************
*  Функция:  HKEdition.
*
*  Сохранить векторные объекты в файл.
*
*  Заголовок:  bool HKEdition(String PathFile).
*
*  Параметры: PathFile - путь куда записать файл.
*  
*  Возвращает: true - объекты успешно записаны, false - ошибка записи на диск.
*
*******************************************************************************/
public override bool HKEdition(String PathFile)
{
   bool z = false;

   // Returns false without creating any file when EdgeCount is 2 or more.
   if (EdgeCount >= 2)
      return z;

   FileStream[] kk;
   // plk is the number of output files: one per block when StreetCount is positive, otherwise a
   // single file at PathFile.
   int plk=1;

   string head="";
   if (StreetCount>0)
   {      
      plk=StreetCount;
   }
   kk=new FileStream[plk];

   if (StreetCount>0)
   {
      string filename;
      int i;
	  string pathfile = Path.GetDirectoryName(PathFile); 
  
      for (i=0;i<=plk-1;i++)
      {
         try
         {
       
            // An offset outside 1..NodeCount gives no street suffix.
            int kl=ObjectOffsets[i]-1;

            if ((kl>=0) && (kl<NodeCount))
            {
               filename=StreetNames[kl];
	           int t = filename.Length;
               if (t > 0)
               {
                 // Example: ObjectNames[i] "Roads" with street "Main St" yields
                 // "Roads-Main_St.dat" in PathFile's directory.
                 filename=filename.Replace(' ', '_');
                 filename="-"+filename;  
	           }
            }
            else
            {
               filename="";
            }
	        kk[i] = new FileStream(Path.Combine(pathfile, ObjectNames[i] + filename + ".dat"), FileMode.Create);
         }   
         catch
         {
            // A file that cannot be created leaves a null slot, and that block's records are later
            // skipped without error.
            kk[i] = null;
         }
      }
   }
   else
   {
      kk[0] = new FileStream(PathFile, FileMode.Create);
   }

   // Записать данные.
   try
   {
      string St;

      // Записать элементы.
      for (int ii=0;ii<=MaxZoomLevel;ii++)
      {
         // FirstIndexes records hold cnt at offset 1, the block number in the low 16 bits of
         // offset 2, and cnt x/y pairs from offset 8. idx counts records to index ExtraTexts and
         // LabelTexts.
         int [] pop=FirstIndexes[ii];
         int kk1=LayerCounts[ii];
         int pj,jj,cnt;
         int idx=0;
         double d1,d2,d3,d4;

         for (int i=0;i<kk1;i+=cnt*2+8)
         {
            cnt=pop[i+1];
            jj=pop[i+2] & 0xffff;

            // A record is written when its block is 1..StreetCount, or also block 0 when there is
            // a single output file. The 1-based block then becomes the file index.
            if (((jj>0) || (plk==1)) && (jj<=StreetCount))
            {
    
               if (jj>0) 
                  jj--;
               // Подготовить строку.
               head="";
               pj=0;
               // ';' separates fields, so any semicolons inside texts become commas.
               if (TryResolvePath(ExtraTexts[ii][idx],@"text",out St))
               {
                pj++;
                head=St.Replace(';', ',')+";";
               }
               if (LabelTexts[ii][idx].Length>0)
               {
                pj++;
                head=head+LabelTexts[ii][idx].Replace(';', ',')+";";
               }
               if (head.Length>0)
               {
                // The written position is the mean of the record's normalized vertices; for
                // example, (10,20) and (12,24) give (11,22).
                d3=0;
                d4=0;
      
                for (int j=0;j<cnt;j++)
                {
                   d1=pop[i+8+j*2];
                   d2=pop[i+9+j*2];
                   NormalizeLatLng(ref d1, ref d2);

                   d3+=d1;
   	               d4+=d2;
                }

                d3/=cnt;
    	        d4/=cnt; 
		
      	        // With only one text field, an extra ';' keeps the coordinates in the third field,
      	        // giving for example "Lake;;" followed by the coordinates.
      	        if (pj!=2)
      	           head+=";";

                head += string.Format(StringTable.Get(17254), d3.ToString(StringTable.Get(17273), CultureInfo.InvariantCulture), d4.ToString(StringTable.Get(17273), CultureInfo.InvariantCulture));

                // The line is encoded with code page 1251 and goes to the block's file. Nothing is
                // written when head is empty.
                byte[] arrb1=Encoding.GetEncoding(1251).GetBytes(head);

                if (kk[jj]!=null)
                   kk[jj].Write(arrb1,0,arrb1.Length);
              }
            }

            idx++;
         }

         // Each ThirdIndexes record is ten ints holding one point at offsets 8 and 9. For GPX
         // points, StyleTexts holds the elevation and GroupTexts the wrapped timestamp.
         pop=ThirdIndexes[ii]; 
         kk1=LayerSizes[ii];
         idx=0;
         
         for (int i=0;i<kk1;i+=10)
         {
            jj=pop[i+2] & 0xffff;

            if (((jj>0) || (plk==1)) && (jj<=StreetCount))
            {
           
               if (jj>0) 
                  jj--;
               // Подготовить строку.
               head = "";
               pj = 0;
               if (TryResolvePath(GroupTexts[ii][idx], @"text", out St))
               {
                pj++;
                head=St.Replace(';', ',')+";";
               }
               // If the "text" lookup succeeded and the string-table key also resolves, that value
               // replaces head rather than extending it, and StyleTexts is not used. Otherwise a
               // non-empty StyleTexts entry is appended.
               if ((pj==1) && TryResolvePath(GroupTexts[ii][idx], StringTable.Get(16886), out St))
               {
                pj++;
                head=St.Replace(';', ',')+";";
               }
               else if (StyleTexts[ii][idx].Length>0)
               {
                pj++;
                head=head+StyleTexts[ii][idx].Replace(';', ',')+";";
               }

                if (head.Length>0)
                {
                 d1=pop[i+8];
                 d2=pop[i+9];
                 NormalizeLatLng(ref d1,ref d2);

                 if (pj!=2)
     	           head+=";";

                head += string.Format(StringTable.Get(17254), d1.ToString(StringTable.Get(17273), CultureInfo.InvariantCulture), d2.ToString(StringTable.Get(17273), CultureInfo.InvariantCulture));

                 byte[] arrb1=Encoding.GetEncoding(1251).GetBytes(head);

                 if (kk[jj]!=null)
                    kk[jj].Write(arrb1,0,arrb1.Length);
                }
            }

            idx++;
         }

       }
 
      // Закрыть файлы.
      if (StreetCount>0)
      {
         // Slots whose file failed to open are null and are skipped.
         for (int i=0;i<plk;i++)
         {
            if (kk[i]!=null)
              kk[i].Close();
         }
      }
      else
      {
         kk[0].Close();
      }

      // True only when every record loop and every close finished without an exception.
      z = true;
   }
   catch
   {
      z = false;
   }

   return(z);
}
  }	
}
