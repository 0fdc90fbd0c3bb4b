/*
 * Merges two vector maps into a new one and exports address lists with averaged coordinates.
 * AddMap deep-copies both maps and rescales the copies to one integer frame sized to the union of
 * their bounds. It then concatenates their per-level polygon, polyline and point buffers and their
 * string arrays, shifting the appended map's city, region, country and road-node references past
 * those of this map. The two GetAddressBase overloads walk this map's polygon and point buffers
 * level by level and turn each record that has street or house text into a semicolon-separated
 * line. They write these lines either to one file per city (plain CSV, or encrypted .aga/.agap) or
 * to a single file when there are no cities. CombineInsideFolder builds each per-city path and
 * throws when a name resolves outside the target folder.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;

namespace Maler
{
    public partial class VectorMap : VectorMapAbstract
    {
        /// <summary>
        /// Returns a new map holding this map's objects followed by NewH's. It returns null when
        /// NewH is null, when any step throws, when InitMass reports failure or when the merged map
        /// fails CheckingIntegrityFormat. Coordinates are rescaled only in freshly allocated
        /// copies, so neither input's integer arrays are changed by the translation step.
        /// </summary>
        public override VectorMap AddMap(VectorMap NewH)
        {
            VectorMap Out = null;
            // A null argument returns null at once, before anything is allocated.
            if (NewH == null)
                return Out;
            // Every step below sits inside one catch-all. Any exception, for example an index
            // error from a malformed record length, makes the method return null instead of a
            // partial map.
            try
            {
                // конвертирование присоединяемой карты в отдельной карте
                VectorMap NewConvertedMap = new VectorMap();
                // The copy takes over NewH's coefficient, bounds, level range and projection flag,
                // so it describes the same data as NewH before it is translated.
                NewConvertedMap.CoefficientMass = NewH.CoefficientMass;
                NewConvertedMap.HandleInXmin = NewH.HandleInXmin;
                NewConvertedMap.HandleInXmax = NewH.HandleInXmax;
                NewConvertedMap.HandleCentrY = NewH.HandleCentrY;
                NewConvertedMap.HandleInYmax = NewH.HandleInYmax;
                NewConvertedMap.HandleInYmin = NewH.HandleInYmin;
                NewConvertedMap.MinMpLavel = NewH.MinMpLavel;
                NewConvertedMap.MaxMpLavel = NewH.MaxMpLavel;
                NewConvertedMap.ProjectionMercatorFlag = NewH.ProjectionMercatorFlag;
                NewConvertedMap.InitializeCoefficientsArrays(NewH.CosinusAlfa);
                // All per-level arrays in this method are handled as ten levels, indices 0 to 9,
                // for both the copies and the merged map.
                Array.Copy(NewH.CounterIntMassPolygone, NewConvertedMap.CounterIntMassPolygone, 10);
                Array.Copy(NewH.CounterIntMassPolyline, NewConvertedMap.CounterIntMassPolyline, 10);
                Array.Copy(NewH.CounterIntMassPointers, NewConvertedMap.CounterIntMassPointers, 10);
                for (int i = 0; i < 10; i++)
                {
                    // Only levels with a positive counter get a new array of exactly counter
                    // length. The merge below reads a copy's level only when the matching source
                    // counter is positive, so empty levels are never touched.
                    if (NewH.CounterIntMassPolygone[i] > 0)
                    {
                        // The buffer is a new array filled by Array.Copy, so TranslationMaps on
                        // this copy rewrites the copy's words and not NewH's.
                        NewConvertedMap.IntArrayPolygone[i] = new int[NewH.CounterIntMassPolygone[i]];
                        Array.Copy(NewH.IntArrayPolygone[i], NewConvertedMap.IntArrayPolygone[i], NewH.CounterIntMassPolygone[i]);
                    }
                    if (NewH.CounterIntMassPolyline[i] > 0)
                    {
                        NewConvertedMap.IntArrayPolyline[i] = new int[NewH.CounterIntMassPolyline[i]];
                        Array.Copy(NewH.IntArrayPolyline[i], NewConvertedMap.IntArrayPolyline[i], NewH.CounterIntMassPolyline[i]);
                    }
                    if (NewH.CounterIntMassPointers[i] > 0)
                    {
                        NewConvertedMap.IntArrayPointers[i] = new int[NewH.CounterIntMassPointers[i]];
                        Array.Copy(NewH.IntArrayPointers[i], NewConvertedMap.IntArrayPointers[i], NewH.CounterIntMassPointers[i]);
                    }
                }
                // конвертирование основной карты в отдельной карте
                VectorMap ConvertedMap = new VectorMap();
                // The same deep copy is made of this map, so it can be translated into the shared
                // frame without altering this map's own arrays.
                ConvertedMap.CoefficientMass = CoefficientMass;
                ConvertedMap.HandleInXmin = HandleInXmin;
                ConvertedMap.HandleInXmax = HandleInXmax;
                ConvertedMap.HandleCentrY = HandleCentrY;
                ConvertedMap.HandleInYmax = HandleInYmax;
                ConvertedMap.HandleInYmin = HandleInYmin;
                ConvertedMap.MinMpLavel = MinMpLavel;
                ConvertedMap.MaxMpLavel = MaxMpLavel;
                ConvertedMap.ProjectionMercatorFlag = ProjectionMercatorFlag;
                ConvertedMap.InitializeCoefficientsArrays(CosinusAlfa);
                Array.Copy(CounterIntMassPolygone, ConvertedMap.CounterIntMassPolygone, 10);
                Array.Copy(CounterIntMassPolyline, ConvertedMap.CounterIntMassPolyline, 10);
                Array.Copy(CounterIntMassPointers, ConvertedMap.CounterIntMassPointers, 10);
                for (int i = 0; i < 10; i++)
                {
                    if (CounterIntMassPolygone[i] > 0)
                    {
                        ConvertedMap.IntArrayPolygone[i] = new int[CounterIntMassPolygone[i]];
                        Array.Copy(IntArrayPolygone[i], ConvertedMap.IntArrayPolygone[i], CounterIntMassPolygone[i]);
                    }
                    if (CounterIntMassPolyline[i] > 0)
                    {
                        ConvertedMap.IntArrayPolyline[i] = new int[CounterIntMassPolyline[i]];
                        Array.Copy(IntArrayPolyline[i], ConvertedMap.IntArrayPolyline[i], CounterIntMassPolyline[i]);
                    }
                    if (CounterIntMassPointers[i] > 0)
                    {
                        ConvertedMap.IntArrayPointers[i] = new int[CounterIntMassPointers[i]];
                        Array.Copy(IntArrayPointers[i], ConvertedMap.IntArrayPointers[i], CounterIntMassPointers[i]);
                    }
                }


                // The merged bounds are the union box: the smaller minimum and the larger maximum
                // on each axis. Example: this X 30..35 and NewH X 33..40 give DeltaX 30 and FinalX
                // 40.
                double DeltaX = (this.HandleInXmin < NewH.HandleInXmin ? this.HandleInXmin : NewH.HandleInXmin);
                double DeltaY = (this.HandleInYmin < NewH.HandleInYmin ? this.HandleInYmin : NewH.HandleInYmin);
                double FinalX = (this.HandleInXmax > NewH.HandleInXmax ? this.HandleInXmax : NewH.HandleInXmax);
                double FinalY = (this.HandleInYmax > NewH.HandleInYmax ? this.HandleInYmax : NewH.HandleInYmax);
                //CosinusAlfa
                double CosAlfa = Math.Cos((FinalY + DeltaY) * VectorMap.PiDev360);
                double LengthX = FinalX - DeltaX;
                LengthX *= CosAlfa;
                double LengthY = FinalY - DeltaY;
                // This has the form of the Mercator ordinate ln(tan(φ/2 + π/4)), evaluated at the
                // top bound FinalY and the bottom bound DeltaY, with φ = Y times PiDev180. The
                // difference is then scaled by CosAlfa and GradDevPi.
                double LengthMercY = Math.Log(Math.Tan(FinalY * VectorMap.PiDev180 / 2.0 + VectorMap.PiDev4)) - Math.Log(Math.Tan(DeltaY * VectorMap.PiDev180 / 2.0 + VectorMap.PiDev4));
                LengthMercY *= CosAlfa * VectorMap.GradDevPi;
                // The taller of the plain and the Mercator height is kept, so the coefficient
                // chosen below fits the data whichever projection is used.
                if (LengthMercY > LengthY)
                    LengthY = LengthMercY;
                //Как будет определяться максимальное значение коэффициента
                int NewCoefficientMass;
                // The coefficient makes the larger extent span about Int32.MaxValue integer units.
                // Example: LengthX 5.7 and LengthY 10 give (int)(2147483647 / 10) = 214748364.
                // When both extents are 1 or less the quotient would be at least Int32.MaxValue,
                // so the maximum is used directly.
                if (LengthX > 1.0 || LengthY > 1.0)
                {
                    if (LengthX > LengthY)
                        NewCoefficientMass = (int)(Int32.MaxValue / LengthX);
                    else
                        NewCoefficientMass = (int)(Int32.MaxValue / LengthY);
                }
                else
                    NewCoefficientMass = Int32.MaxValue;
                //TranslationMaps
                ConvertedMap.TranslationMaps(NewCoefficientMass, CosAlfa, DeltaX, FinalY, ProjectionMercatorFlag);
                // Both copies are translated with the same coefficient, cosine, left edge DeltaX,
                // top edge FinalY and this map's projection flag. That is what allows their
                // buffers to be concatenated word for word. NewH's own projection flag is not used
                // from here on.
                NewConvertedMap.TranslationMaps(NewCoefficientMass, CosAlfa, DeltaX, FinalY, ProjectionMercatorFlag);

                // создание карты
                VectorMap Gorizont = new VectorMap();
                //Основные константы
                Gorizont.ProjectionMercatorFlag = ProjectionMercatorFlag;
                // The merged header takes the union box, and its centre is the midpoint on each
                // axis. Example: X 30..40 gives a centre X of 35.
                Gorizont.CoefficientMass = NewCoefficientMass;
                Gorizont.HandleInXmin = DeltaX;
                Gorizont.HandleInYmin = DeltaY;
                Gorizont.HandleInXmax = FinalX;
                Gorizont.HandleInYmax = FinalY;
                Gorizont.HandleCentrX = (Gorizont.HandleInXmax + Gorizont.HandleInXmin) / 2.0;
                Gorizont.HandleCentrY = (Gorizont.HandleInYmax + Gorizont.HandleInYmin) / 2.0;
                // The layer count and per-level layer numbers come from this map only.
                Gorizont.NumberOfLayers = this.NumberOfLayers;
                Array.Copy(this.MassNumberOfLayers, Gorizont.MassNumberOfLayers, 10);
                // Определение нижней и верхней границ уровней масштабирования
                if (this.MaxMpLavel < NewH.MaxMpLavel)
                    Gorizont.MaxMpLavel = NewH.MaxMpLavel;
                else
                    Gorizont.MaxMpLavel = this.MaxMpLavel;
                if (this.MinMpLavel > NewH.MinMpLavel)
                    Gorizont.MinMpLavel = NewH.MinMpLavel;
                else
                    Gorizont.MinMpLavel = this.MinMpLavel;
                // PravaMpRead and NameMapMpRead are taken from this map only. NewH's values are
                // dropped.
                Gorizont.PravaMpRead = this.PravaMpRead;
                Gorizont.NameMapMpRead = this.NameMapMpRead;
                // Both secure flags of the result are set when any one of the four input flags is
                // set, and both are cleared otherwise.
                if (this.SecureFormat || NewH.SecureFormat || this.SecureFormatMein || NewH.SecureFormatMein)
                {
                    Gorizont.SecureFormat = true;
                    Gorizont.SecureFormatMein = true;
                }
                else
                {
                    Gorizont.SecureFormat = false;
                    Gorizont.SecureFormatMein = false;
                }
                // Определение количества объектов в картах
                for (int i = 0; i < 10; i++)
                {
                    // Each merged counter is the per-level sum of the two maps. These sums must be
                    // in place before InitMass, because the copies below write both maps' data
                    // into Gorizont's arrays at offsets up to that sum.
                    Gorizont.CounterIntMassPolygone[i] = this.CounterIntMassPolygone[i] + NewH.CounterIntMassPolygone[i];
                    Gorizont.CounterIntMassPolyline[i] = this.CounterIntMassPolyline[i] + NewH.CounterIntMassPolyline[i];
                    Gorizont.CounterIntMassPointers[i] = this.CounterIntMassPointers[i] + NewH.CounterIntMassPointers[i];
                    Gorizont.CounterStringPointers[i] = this.CounterStringPointers[i] + NewH.CounterStringPointers[i];
                    Gorizont.CounterStringPolyline[i] = this.CounterStringPolyline[i] + NewH.CounterStringPolyline[i];
                    Gorizont.CounterStringPolygone[i] = this.CounterStringPolygone[i] + NewH.CounterStringPolygone[i];
                    Gorizont.CountBoundaryMaps[i] = this.CountBoundaryMaps[i] + NewH.CountBoundaryMaps[i];
                }
                // The name and traffic-point counts are sums. The name arrays are filled further
                // down with this map's entries first and NewH's entries after them.
                Gorizont.CountNameSity = this.CountNameSity + NewH.CountNameSity;
                Gorizont.CountNameRegions = this.CountNameRegions + NewH.CountNameRegions;
                Gorizont.CountNameCountry = this.CountNameCountry + NewH.CountNameCountry;
                Gorizont.CountIntTraffPoints = this.CountIntTraffPoints + NewH.CountIntTraffPoints;
                // Создание массивов данных
                Gorizont.InitializeCoefficientsArrays(2);
                Gorizont.InitZoomArray();
                if (Gorizont.InitMass(true))
                {
                    // Перенос данных из конвертированных карт в общую карту
                    for (int i = 0; i < 10; i++)
                    {
                        // Для полигонов
                        if (Gorizont.CounterIntMassPolygone[i] > 0)
                        {
                            // Np is this map's polygon word count. This map's translated data
                            // fills words [0, Np), and NewH's translated data is appended starting
                            // at word Np.
                            int Np = CounterIntMassPolygone[i];
                            if (Np > 0)
                                Array.Copy(ConvertedMap.IntArrayPolygone[i], Gorizont.IntArrayPolygone[i], Np);
                            if (NewH.CounterIntMassPolygone[i] > 0)
                            {
                                Array.Copy(NewConvertedMap.IntArrayPolygone[i], 0, Gorizont.IntArrayPolygone[i], Np,
                                           NewH.CounterIntMassPolygone[i]);
                                // корректировка адреса
                                if (this.CountNameSity > 0)
                                {
                                    // Only the appended NewH records are revisited, starting at
                                    // Np. A polygon record keeps its point count N in word +1 and
                                    // its 1-based city number in the low 16 bits of word +2. It
                                    // spans 8 header words plus N x,y pairs, that is 2N+8 words.
                                    int[] BufInpol = Gorizont.IntArrayPolygone[i];
                                    int nMax = Gorizont.CounterIntMassPolygone[i];
                                    int Counter = Np;
                                    while (Counter < nMax)
                                    {
                                        // A city number of 0 means the record has no city, and it
                                        // is left unchanged.
                                        if ((BufInpol[Counter + 2] & 0xffff) != 0)
                                        {
                                            // The city number is moved past this map's cities and
                                            // kept to 16 bits. Example: with 5 cities here, city 3
                                            // becomes 8. A value of 65534 would wrap to 3.
                                            int AdrPl = (BufInpol[Counter + 2] + this.CountNameSity) & 0xffff;
                                            // The low half is cleared and then OR-ed with the new
                                            // number, so whatever the upper 16 bits hold is
                                            // preserved.
                                            BufInpol[Counter + 2] &= unchecked((int)0xffff0000);
                                            BufInpol[Counter + 2] |= AdrPl;
                                        }
                                        // Advances by the record length. Example: N = 4 moves 16
                                        // words ahead.
                                        Counter += (BufInpol[Counter + 1] << 1) + 8;
                                    }
                                }
                            }
                        }
                        // Для полилиний
                        if (Gorizont.CounterIntMassPolyline[i] > 0)
                        {
                            // Polylines follow the same pattern: this map's words come first, and
                            // NewH's follow from offset Pl.
                            int Pl = CounterIntMassPolyline[i];
                            if (Pl > 0)
                                Array.Copy(ConvertedMap.IntArrayPolyline[i], Gorizont.IntArrayPolyline[i], Pl);
                            if (NewH.CounterIntMassPolyline[i] > 0)
                            {
                                Array.Copy(NewConvertedMap.IntArrayPolyline[i], 0, Gorizont.IntArrayPolyline[i], Pl,
                                           NewH.CounterIntMassPolyline[i]);
                                // Корректировка ссылок на узлы
                                if (NewH.MaxNodeId > -1 && this.MaxNodeId > -1)
                                {
                                    int[] BufInpol = Gorizont.IntArrayPolyline[i];
                                    int nMax = Gorizont.CounterIntMassPolyline[i];
                                    int Counter = Pl;
                                    while (Counter < nMax)
                                    {
                                        int iMn = BufInpol[Counter + 1];
                                        int iinMn = iMn << 1;
                                        for (int j = 0; j < iMn; j++)
                                            if (BufInpol[Counter + 8 + iinMn + j] > -1)
                                                BufInpol[Counter + 8 + iinMn + j] += this.MaxNodeId;
                                        Counter += iMn * 3 + 8;
                                    }
                                }
                                // корректировка адреса
                                if (this.CountNameSity > 0)
                                {
                                    // The city shift for polylines matches the polygon case, but
                                    // it steps by the polyline length 3N+8.
                                    int[] BufInpol = Gorizont.IntArrayPolyline[i];
                                    int nMax = Gorizont.CounterIntMassPolyline[i];
                                    int Counter = Pl;
                                    while (Counter < nMax)
                                    {
                                        if ((BufInpol[Counter + 2] & 0xffff) != 0)
                                        {
                                            int AdrPl = (BufInpol[Counter + 2] + this.CountNameSity) & 0xffff;
                                            BufInpol[Counter + 2] &= unchecked((int)0xffff0000);
                                            BufInpol[Counter + 2] |= AdrPl;
                                        }
                                        Counter += (BufInpol[Counter + 1] * 3) + 8;
                                    }
                                }
                            }
                        }
                        // Для точек
                        if (Gorizont.CounterIntMassPointers[i] > 0)
                        {
                            // Point records have a fixed length of 10 words.
                            int Pl = CounterIntMassPointers[i];
                            if (Pl > 0)
                                Array.Copy(ConvertedMap.IntArrayPointers[i], Gorizont.IntArrayPointers[i], Pl);
                            if (NewH.CounterIntMassPointers[i] > 0)
                            {
                                Array.Copy(NewConvertedMap.IntArrayPointers[i], 0, Gorizont.IntArrayPointers[i], Pl,
                                           NewH.CounterIntMassPointers[i]);
                                // корректировка адреса
                                if (this.CountNameSity > 0)
                                {
                                    int[] BufInpol = Gorizont.IntArrayPointers[i];
                                    // In this loop nMax is the position, starting at the first
                                    // appended record Pl, and Counter is the merged end. It steps
                                    // 10 words per point.
                                    for (int Counter = Gorizont.CounterIntMassPointers[i], nMax = Pl; nMax < Counter; nMax += 10)
                                        if ((BufInpol[nMax + 2] & 0xffff) != 0)
                                        {
                                            int AdrPl = (BufInpol[nMax + 2] + this.CountNameSity) & 0xffff;
                                            BufInpol[nMax + 2] &= unchecked((int)0xffff0000);
                                            BufInpol[nMax + 2] |= AdrPl;
                                        }
                                }
                            }
                        }
                        //Для строк объектов полигонов
                        if (Gorizont.CounterStringPolygone[i] > 0)
                        {
                            // String arrays are indexed by record ordinal, not by word offset.
                            // They are copied straight from this map and NewH, since the
                            // translated copies never received them.
                            int ToWrite = CounterStringPolygone[i];
                            if (ToWrite > 0)
                            {
                                Array.Copy(StringArrayPolygone[i], Gorizont.StringArrayPolygone[i], ToWrite);
                                // The string and info arrays are copied with the same counts and
                                // offsets, so the same index keeps naming the same record in both.
                                Array.Copy(AllInfArrayPolygone[i], Gorizont.AllInfArrayPolygone[i], ToWrite);
                            }
                            if (NewH.CounterStringPolygone[i] > 0)
                            {
                                Array.Copy(NewH.StringArrayPolygone[i], 0, Gorizont.StringArrayPolygone[i], ToWrite,
                                           NewH.CounterStringPolygone[i]);
                                Array.Copy(NewH.AllInfArrayPolygone[i], 0, Gorizont.AllInfArrayPolygone[i], ToWrite,
                                           NewH.CounterStringPolygone[i]);
                            }
                        }
                        // Для строк объектов полилиний
                        if (Gorizont.CounterStringPolyline[i] > 0)
                        {
                            int ToWrite = CounterStringPolyline[i];
                            if (ToWrite > 0)
                            {
                                Array.Copy(this.StringArrayPolyline[i], Gorizont.StringArrayPolyline[i], ToWrite);
                                Array.Copy(this.AllInfArrayPolyline[i], Gorizont.AllInfArrayPolyline[i], ToWrite);
                            }
                            if (NewH.CounterStringPolyline[i] > 0)
                            {
                                Array.Copy(NewH.StringArrayPolyline[i], 0, Gorizont.StringArrayPolyline[i], ToWrite,
                                           NewH.CounterStringPolyline[i]);
                                Array.Copy(NewH.AllInfArrayPolyline[i], 0, Gorizont.AllInfArrayPolyline[i], ToWrite,
                                           NewH.CounterStringPolyline[i]);
                            }
                        }
                        //Для строк объектов точек
                        if (Gorizont.CounterStringPointers[i] > 0)
                        {
                            int ToWrite = CounterStringPointers[i];
                            if (ToWrite > 0)
                            {
                                Array.Copy(StringArrayPointers[i], Gorizont.StringArrayPointers[i], ToWrite);
                                Array.Copy(AllInfArrayPointers[i], Gorizont.AllInfArrayPointers[i], ToWrite);
                            }
                            if (NewH.CounterStringPointers[i] > 0)
                            {
                                Array.Copy(NewH.StringArrayPointers[i], 0, Gorizont.StringArrayPointers[i], ToWrite,
                                           NewH.CounterStringPointers[i]);
                                Array.Copy(NewH.AllInfArrayPointers[i], 0, Gorizont.AllInfArrayPointers[i], ToWrite,
                                           NewH.CounterStringPointers[i]);
                            }
                        }
                    }

                    // Перенос данных верхнего уровня (адреса)
                    for (int i = 0; i < CountNameCountry; i++)
                        Gorizont.NameCountry[i] = NameCountry[i];
                    // NewH's countries are appended after this map's countries, at offset
                    // CountNameCountry.
                    int ImCount = CountNameCountry;
                    for (int i = 0; i < NewH.CountNameCountry; i++)
                        Gorizont.NameCountry[i + ImCount] = NewH.NameCountry[i];
                    for (int i = 0; i < CountNameRegions; i++)
                    {
                        Gorizont.NameRegions[i] = NameRegions[i];
                        // This map's region-to-country links keep their values because its
                        // countries keep their positions.
                        Gorizont.IndexRegionInCountries[i] = IndexRegionInCountries[i];
                    }
                    ImCount = CountNameRegions;
                    for (int i = 0; i < NewH.CountNameRegions; i++)
                    {
                        Gorizont.NameRegions[i + ImCount] = NewH.NameRegions[i];
                        // Each of NewH's region-to-country links is raised by this map's country
                        // count, and -1 is kept as -1. Example: with 2 countries here, a link to 0
                        // becomes 2.
                        if (NewH.IndexRegionInCountries[i] > -1)
                            Gorizont.IndexRegionInCountries[i + ImCount] = NewH.IndexRegionInCountries[i] + CountNameCountry;
                        else
                            Gorizont.IndexRegionInCountries[i + ImCount] = -1;
                    }

                    for (int i = 0; i < CountNameSity; i++)
                    {
                        Gorizont.NameSity[i] = NameSity[i];
                        Gorizont.IndexSityInRegions[i] = IndexSityInRegions[i];
                    }
                    ImCount = CountNameSity;
                    for (int i = 0; i < NewH.CountNameSity; i++)
                    {
                        Gorizont.NameSity[i + ImCount] = NewH.NameSity[i];
                        // Each of NewH's city-to-region links is raised by this map's region
                        // count, and -1 is kept as -1. The shift by a count works whether the
                        // links are 0-based or 1-based.
                        if (NewH.IndexSityInRegions[i] > -1)
                            Gorizont.IndexSityInRegions[i + ImCount] = NewH.IndexSityInRegions[i] + CountNameRegions;
                        else
                            Gorizont.IndexSityInRegions[i + ImCount] = -1;
                    }

                    // Перенос высших узлов слоя road
                    Gorizont.MaxNodeId = this.MaxNodeId;
                    // Перенос точек пересечения
                    for (int i = 0; i < CountIntTraffPoints; i++)
                        Gorizont.IntTraffPoints[i] = IntTraffPoints[i];
                    // NewH's traffic points are appended only when NewH has nodes, raised by this
                    // map's MaxNodeId (or by 0 when this map has none). The merged MaxNodeId is
                    // that shift plus NewH's maximum. Example: 100 and 40 give 140, and -1 and 40
                    // give 40.
                    if (NewH.MaxNodeId > -1)
                    {
                        int NodeShift = this.MaxNodeId < 0 ? 0 : this.MaxNodeId;
                        for (int i = 0; i < NewH.CountIntTraffPoints; i++)
                            Gorizont.IntTraffPoints[i + CountIntTraffPoints] = NewH.IntTraffPoints[i] + NodeShift;
                        Gorizont.MaxNodeId = NodeShift + NewH.MaxNodeId;
                    }

                    // The merged map is returned only if CheckingIntegrityFormat(false) accepts
                    // it. Otherwise null is returned.
                    if (Gorizont.CheckingIntegrityFormat(false))
                        Out = Gorizont;

                    ConvertedMap = null;
                }
            }
            catch
            {
                Out = null;
            }
            return Out;
        }
        /// <summary>
        /// Метод создания текстовых файлов (csv), в которых содержится список
        /// адресов и их усреднённые географические координаты.
        /// При наличии населённых пунктов для каждого из них создаётся
        /// отдельный файл в каталоге указанного файла.
        /// Текст записывается в кодировке Windows-1251.
        /// </summary>
        /// <param name="PathFile">Полный файловый путь к файлу базы</param>
        /// <returns>Результат операции создания базы</returns>
        public override bool GetAddressBase(string PathFile)
        {
            // Only maps with fewer than two countries are exported. For any other map the method
            // writes nothing and returns false.
            bool GetOut = false;
            if (this.CountNameCountry < 2)
            {
                // The converter delegate is picked by the projection flag. It turns a record's
                // integer x and y into geographic values in place through its ref parameters.
                ConvertDataArrayToGeoCoordinates Convert = cDataArrayToGeoCoordinates[(int)ProjectionMercatorFlag];
                string StringNameCities;
                int ArrLgth;
                int i, Mpl, ToWrite, Counter, NumberOfElements, CityNumber, CityNumberZero, IndexRegion;
                double x, y;
                double LatAver, LonAver;
                string FileName;
                // There is one stream per city, indexed by city number minus one. A map without
                // cities gets a single stream for PathFile.
                if (this.CountNameSity > 0)
                    ArrLgth = this.CountNameSity;
                else
                    ArrLgth = 1;
                FileStream[] Fs = new FileStream[ArrLgth];
                if (this.CountNameSity > 0)
                {
                    // Per-city files go into the directory of PathFile. Each is named city + "_" +
                    // region, with spaces in the region name turned into underscores, plus ".csv".
                    // Example: city "Town" in region "North Area" gives "Town_North_Area.csv".
                    string Path = System.IO.Path.GetDirectoryName(PathFile);
                    for (int j = 0; j < ArrLgth; j++)
                    {
                        try
                        {
                            // The city-to-region link is read as 1-based. Link 0, or a link beyond
                            // CountNameRegions, adds no region suffix.
                            IndexRegion = this.IndexSityInRegions[j] - 1;
                            if (IndexRegion >= 0 && IndexRegion < this.CountNameRegions)
                            {
                                FileName = this.NameRegions[IndexRegion];
                                if (FileName.Length > 0)
                                {
                                    FileName = FileName.Replace(' ', '_');
                                    FileName = "_" + FileName;
                                }
                            }
                            else
                                FileName = "";
                            // CombineInsideFolder throws for a name that resolves outside the
                            // folder. The catch leaves that city's stream null, so its records are
                            // skipped while the other cities are still written.
                            Fs[j] = new FileStream(CombineInsideFolder(Path, this.NameSity[j] + FileName + ".csv"), FileMode.Create);
                        }
                        catch
                        {
                            Fs[j] = null;
                        }
                    }
                }
                else
                    Fs[0] = new FileStream(PathFile, FileMode.Create);
                try
                {
                    // This overload scans levels 0 through MaxMpLavel inclusive.
                    for (Mpl = 0; Mpl <= this.MaxMpLavel; Mpl++)
                    {
                        int[] Bufer = this.IntArrayPolygone[Mpl];
                        ToWrite = this.CounterIntMassPolygone[Mpl];
                        int k = 0;
                        // Polygon records are 2N+8 words long. k counts records, to index the
                        // string and info arrays that run in parallel.
                        for (Counter = 0; Counter < ToWrite; Counter += (NumberOfElements << 1) + 8, k++)
                        {
                            NumberOfElements = Bufer[Counter + 1];
                            // City numbers are 1-based and CityNumberZero is the stream index.
                            // With several cities, records without a city are skipped. When
                            // ArrLgth is 1 (no cities, or exactly one), city-0 records go to
                            // Fs[0]. Numbers above CountNameSity are skipped, so a map without
                            // cities writes only city-0 records.
                            CityNumber = Bufer[Counter + 2] & 0xffff;
                            CityNumberZero = CityNumber > 0 ? CityNumber - 1 : 0;
                            if (CityNumber <= 0 && ArrLgth != 1)
                                continue;
                            if (CityNumber > this.CountNameSity)
                                continue;
                            string Txt = "";
                            bool IsExtract;
                            int Itt = 0;
                            // The street part comes from the record's info via MassCharStreetDesc.
                            // Semicolons in it become commas so they cannot split the column.
                            IsExtract = this.ExtractNameComponent(this.AllInfArrayPolygone[Mpl][k], MassCharStreetDesc, out StringNameCities);
                            if (IsExtract)
                            {
                                ++Itt;
                                Txt = StringNameCities.Replace(';', ',') + ";";
                            }
                            // StreetNumber
                            if (this.StringArrayPolygone[Mpl][k].Length > 0)
                            {
                                ++Itt;
                                Txt += this.StringArrayPolygone[Mpl][k].Replace(';', ',')+";";
                            }
                            // A record with neither text produces no line.
                            if (Txt.Length > 0)
                            {
                                LonAver = LatAver = 0;
                                // The result is the arithmetic mean of the converted vertices.
                                // Example: (10,20) and (12,22) average to (11,21).
                                for (i = 0; i < NumberOfElements; i++)
                                {
                                    x = Bufer[Counter + 8 + i * 2];
                                    y = Bufer[Counter + 9 + i * 2];
                                    Convert(ref x, ref y);
                                    LatAver += x;
                                    LonAver += y;
                                }
                                // A record with zero vertices divides 0 by 0, which gives NaN, and
                                // NaN is written as text.
                                LatAver /= NumberOfElements;
                                LonAver /= NumberOfElements;
                                // Itt counts the text parts found. With only one, an extra empty
                                // field is added so every line has four fields, e.g. "Main
                                // St;;11.000000;21.000000".
                                if (Itt != 2)
                                    Txt += ";";
                                // Values are written with six decimals in invariant culture, so
                                // the decimal separator is always a dot and never a semicolon or
                                // comma from the locale.
                                Txt += String.Format("{0};{1}{2}", LatAver.ToString("f6", CultureInfo.InvariantCulture), LonAver.ToString("f6", CultureInfo.InvariantCulture), Environment.NewLine);
                                // The line is encoded with code page 1251 and written only when
                                // that city's stream was opened.
                                byte[] ArBytes = Encoding.GetEncoding(1251).GetBytes(Txt);
                                if (Fs[CityNumberZero] != null)
                                    Fs[CityNumberZero].Write(ArBytes, 0, ArBytes.Length);
                            }
                        }
                        //Pointers
                        ToWrite = this.CounterIntMassPointers[Mpl];
                        Bufer = this.IntArrayPointers[Mpl];
                        Counter = 0;
                        int j = 0;
                        for (; Counter < ToWrite; Counter += 10, j++)
                        {
                            CityNumber = Bufer[Counter + 2] & 0xffff;
                            CityNumberZero = CityNumber > 0 ? CityNumber - 1 : 0;
                            if (CityNumber <= 0 && ArrLgth != 1)
                                continue;
                            if (CityNumber > this.CountNameSity)
                                continue;
                            string Txt = "";
                            bool IsExtract;
                            int Itt = 0;
                            IsExtract = this.ExtractNameComponent(this.AllInfArrayPointers[Mpl][j], MassCharStreetDesc, out StringNameCities);
                            if (IsExtract)
                            {
                                ++Itt;
                                Txt = StringNameCities.Replace(';', ',') + ";";

                            }
                            // A house number from the info is taken only after a street was found.
                            // In every other case, including a failed extraction, the record's own
                            // string is used if it is not empty.
                            if (Itt == 1 && this.ExtractNameComponent(this.AllInfArrayPointers[Mpl][j], MassCharHouseNumber, out StringNameCities))
                            {
                                ++Itt;
                                Txt += StringNameCities.Replace(';', ',') + ";";
                            }
                            else
                                if (this.StringArrayPointers[Mpl][j].Length > 0)
                                {
                                    ++Itt;
                                    Txt += this.StringArrayPointers[Mpl][j].Replace(';', ',') + ";";
                                }
                            if (Txt.Length > 0)
                            {
                                // A point has a single coordinate pair at words +8 and +9, so no
                                // averaging is done.
                                x = Bufer[Counter + 8];
                                y = Bufer[Counter + 9];
                                Convert(ref x, ref y);
                                if (Itt != 2)
                                    Txt += ";";
                                Txt += String.Format("{0};{1}{2}", x.ToString("f6", CultureInfo.InvariantCulture), y.ToString("f6", CultureInfo.InvariantCulture), Environment.NewLine);
                                byte[] ArBytes = Encoding.GetEncoding(1251).GetBytes(Txt);
                                if (Fs[CityNumberZero] != null)
                                    Fs[CityNumberZero].Write(ArBytes, 0, ArBytes.Length);
                            }
                        }
                    }
                    //Close
                    if (this.CountNameSity > 0)
                    {
                        for (int j = 0; j < Fs.Length; j++)
                            if (Fs[j] != null)
                                Fs[j].Close();
                    }
                    else
                        Fs[0].Close();
                    GetOut = true;
                }
                catch
                {
                    GetOut = false;
                }
            }
            return GetOut;
        }
        /// <summary>
        /// Метод создания зашифрованных файлов баз, в которых содержится список
        /// адресов и их усреднённые географические координаты.
        /// При наличии населённых пунктов для каждого из них создаётся
        /// отдельный файл в каталоге указанного файла.
        /// Текст перед шифрованием записывается в кодировке Windows-1251.
        /// </summary>
        /// <param name="IsAgap">Тип создаваемых баз (aga или agap)</param>
        /// <param name="PathFile">Полный файловый путь к файлу базы</param>
        /// <returns>Результат операции создания базы</returns>
        public override bool GetAddressBase(string PathFile, bool IsAgap)
        {
            // This encrypted overload applies the same country check and writes nothing when it
            // fails.
            bool GetOut = false;
            if (this.CountNameCountry < 2)
            {
                ConvertDataArrayToGeoCoordinates Convert = cDataArrayToGeoCoordinates[(int)ProjectionMercatorFlag];
                string StringNameCities;
                int ArrLgth;
                if (this.CountNameSity > 0)
                    ArrLgth = this.CountNameSity;
                else
                    ArrLgth = 1;
                // All buffers are in-memory streams created before scanning, one per city or a
                // single one.
                MemoryStream[] Fs = new MemoryStream[ArrLgth];
                for (int j = 0; j < ArrLgth; j++)
                    Fs[j] = new MemoryStream();
                int i, Mpl, ToWrite, Counter, NumberOfElements, CityNumber, CityNumberZero;
                double x, y;
                double LatAver, LonAver;

                //Polygone
                try
                {
                    // This overload scans levels MinMpLavel through MaxMpLavel. The record walk,
                    // the city filter and the line format are the same as in the CSV overload.
                    for (Mpl = this.MinMpLavel; Mpl <= this.MaxMpLavel; Mpl++)
                    {
                        int[] Bufer = this.IntArrayPolygone[Mpl];
                        ToWrite = this.CounterIntMassPolygone[Mpl];
                        int k = 0;
                        for (Counter = 0; Counter < ToWrite; Counter += (NumberOfElements << 1) + 8, k++)
                        {
                            NumberOfElements = Bufer[Counter + 1];
                            CityNumber = Bufer[Counter + 2] & 0xffff;
                            CityNumberZero = CityNumber > 0 ? CityNumber - 1 : 0;
                            if (CityNumber <= 0 && ArrLgth != 1)
                                continue;
                            if (CityNumber > this.CountNameSity)
                                continue;
                            string Txt = "";
                            bool IsExtract;
                            int Itt = 0;
                            IsExtract = this.ExtractNameComponent(this.AllInfArrayPolygone[Mpl][k], MassCharStreetDesc, out StringNameCities);
                            if (IsExtract)
                            {
                                ++Itt;
                                Txt = StringNameCities.Replace(';', ',') + ";";
                            }
                            // StreetNumber
                            if (this.StringArrayPolygone[Mpl][k].Length > 0)
                            {
                                ++Itt;
                                Txt += this.StringArrayPolygone[Mpl][k].Replace(';', ',') + ";";
                            }
                            if (Txt.Length > 0)
                            {
                                LonAver = LatAver = 0;
                                for (i = 0; i < NumberOfElements; i++)
                                {
                                    x = Bufer[Counter + 8 + i * 2];
                                    y = Bufer[Counter + 9 + i * 2];
                                    Convert(ref x, ref y);
                                    LatAver += x;
                                    LonAver += y;
                                }
                                LatAver /= NumberOfElements;
                                LonAver /= NumberOfElements;
                                if (Itt != 2)
                                    Txt += ";";
                                Txt += String.Format("{0};{1}{2}", LatAver.ToString("f6", CultureInfo.InvariantCulture), LonAver.ToString("f6", CultureInfo.InvariantCulture), Environment.NewLine);
                                byte[] ArBytes = Encoding.GetEncoding(1251).GetBytes(Txt);
                                if (Fs[CityNumberZero] != null)
                                    Fs[CityNumberZero].Write(ArBytes, 0, ArBytes.Length);
                            }
                        }
                        //Pointers
                        ToWrite = this.CounterIntMassPointers[Mpl];
                        Bufer = this.IntArrayPointers[Mpl];
                        Counter = 0;
                        int j = 0;
                        for (; Counter < ToWrite; Counter += 10, j++)
                        {
                            CityNumber = Bufer[Counter + 2] & 0xffff;
                            CityNumberZero = CityNumber > 0 ? CityNumber - 1 : 0;
                            if (CityNumber <= 0 && ArrLgth != 1)
                                continue;
                            if (CityNumber > this.CountNameSity)
                                continue;
                            string Txt = "";
                            bool IsExtract;
                            int Itt = 0;
                            IsExtract = this.ExtractNameComponent(this.AllInfArrayPointers[Mpl][j], MassCharStreetDesc, out StringNameCities);
                            if (IsExtract)
                            {
                                ++Itt;
                                Txt = StringNameCities.Replace(';', ',') + ";";

                            }
                            if (Itt == 1 && this.ExtractNameComponent(this.AllInfArrayPointers[Mpl][j], MassCharHouseNumber, out StringNameCities))
                            {
                                ++Itt;
                                Txt += StringNameCities.Replace(';', ',') + ";";
                            }
                            else
                                if (this.StringArrayPointers[Mpl][j].Length > 0)
                                {
                                    ++Itt;
                                    Txt += this.StringArrayPointers[Mpl][j].Replace(';', ',') + ";";
                                }
                            if (Txt.Length > 0)
                            {
                                x = Bufer[Counter + 8];
                                y = Bufer[Counter + 9];
                                Convert(ref x, ref y);
                                if (Itt != 2)
                                    Txt += ";";
                                Txt += String.Format("{0};{1}{2}", x.ToString("f6", CultureInfo.InvariantCulture), y.ToString("f6", CultureInfo.InvariantCulture), Environment.NewLine);
                                byte[] ArBytes = Encoding.GetEncoding(1251).GetBytes(Txt);
                                if (Fs[CityNumberZero] != null)
                                    Fs[CityNumberZero].Write(ArBytes, 0, ArBytes.Length);
                            }
                        }
                    }
                }
                catch { }
                //Write
                string Path = System.IO.Path.GetDirectoryName(PathFile);
                string FileName;
                // Empty buffers are skipped, so a city with no lines gets no file.
                for (int j = 0; j < Fs.Length; j++)
                {
                    if (Fs[j].Length > 0)
                    {
                        // Each buffer is encrypted as a whole, with IsAgap choosing the variant.
                        // GetOut becomes true on a non-null result and false on a null one, so the
                        // last non-empty buffer decides the return value.
                        byte[] Buffer = this.FunctionEncryptByteArray(Fs[j].ToArray(), "", IsAgap);
                        if (Buffer != null)
                        {
                            GetOut = true;
                            FileStream Outf = null;
                            try
                            {
                                if (this.CountNameSity > 0)
                                {
                                    // File names are built as in the CSV overload, but with the
                                    // extension .agap or .aga.
                                    int IndexRegion = this.IndexSityInRegions[j]-1;
                                    if (IndexRegion >= 0 && IndexRegion < this.CountNameRegions)
                                    {
                                        FileName = this.NameRegions[IndexRegion];
                                        if (FileName.Length > 0)
                                        {
                                            FileName = FileName.Replace(' ', '_');
                                            FileName = "_" + FileName;
                                        }
                                    }
                                    else
                                        FileName = "";
                                    if (IsAgap) Outf = new FileStream(CombineInsideFolder(Path, this.NameSity[j] + FileName + ".agap"), FileMode.Create);
                                    else Outf = new FileStream(CombineInsideFolder(Path, this.NameSity[j] + FileName + ".aga"), FileMode.Create);
                                }
                                else
                                {
                                    // Without cities the PathFile extension is replaced. Example:
                                    // "base.csv" becomes "base.aga" when IsAgap is false.
                                    if (IsAgap) PathFile = System.IO.Path.ChangeExtension(PathFile, ".agap");
                                    else PathFile = System.IO.Path.ChangeExtension(PathFile, ".aga");
                                    Outf = new FileStream(PathFile, FileMode.Create);
                                }
                            }
                            catch
                            {
                                // A file that cannot be created is skipped, and GetOut keeps the
                                // true value set after its encryption.
                                Outf = null;
                            }
                            if (Outf != null)
                            {
                                Outf.Write(Buffer, 0, Buffer.Length);
                                Outf.Close();
                            }
                        }
                        else
                            GetOut = false;
                    }
                    // Each memory buffer is closed once it has been handled, whether or not it was
                    // written.
                    Fs[j].Close();
                }
            }
            return GetOut;
        }
        /// <summary>
        /// Resolves the folder to an absolute path (the current directory when it is null or empty)
        /// and resolves the name against it. It returns the full path, or throws IOException when
        /// the result is not under the folder. Example: folder "/data" with "Town.csv" gives
        /// "/data/Town.csv", and "../x.csv" resolves to "/x.csv" and throws.
        /// </summary>
        private static string CombineInsideFolder(string Folder, string Name)
        {
            string BaseFull = System.IO.Path.GetFullPath(String.IsNullOrEmpty(Folder) ? "." : Folder);
            string FullName = System.IO.Path.GetFullPath(System.IO.Path.Combine(BaseFull, Name));
            string Separator = System.IO.Path.DirectorySeparatorChar.ToString();
            // The trailing separator makes the prefix check exact, so "/data2/x.csv" is not
            // accepted for folder "/data". The comparison ignores case.
            string Prefix = BaseFull.EndsWith(Separator) ? BaseFull : BaseFull + Separator;
            if (!FullName.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase))
                throw new IOException();
            return FullName;
        }
    }
}
