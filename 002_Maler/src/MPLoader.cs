/*
 * Reads a text map made of bracketed sections from a stream, decoded as code page 1251. It fills a
 * VectorMapAbstract with header data, city, region and country name tables, restriction point
 * triples, and per-zoom-level polygon, polyline and point objects. CreateMap(string) opens the
 * file, passes the stream to CreateMap(Stream), then merges an optional Atlas folder and calls
 * SetConnectSqlite. CreateMap(Stream) goes through OpenMpFile, which must run MPFileRead before
 * InitMass, CheckingIntegrityFormat and InitZoomArray. In MPFileRead a top-level marker starts an
 * inner loop that reads up to that section's closing line. Object sections buffer coordinate lines
 * in a reused list and hand each one, per level, to CreationSingleObject, which shares geoSizeMap
 * and per-level lists that become arrays (or null) on H once the stream ends.
 */
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace Maler
{
    /// <summary>
    /// Loader for the bracketed text map format. It adds reading through two CreateMap overloads
    /// and passes SaveMap straight to BaseLoader. The class declares no instance fields, so all
    /// parsing state lives in locals of MPFileRead.
    /// </summary>
    public class MPLoader : BaseLoader
    {
        //Mp File Labels
        //------------- 
        private const string MassCharIMGID = "[IMG ID]";
        private const string MassCharENDIMGID = "[END-IMG ID]";
        private const string MassCharName = "Name=";
        private const string MassCharCopyright = "Copyright=";

        /// <summary>
        /// Shared prefix of 'Levels=N' (the layer count, detected by an 's' right after the prefix)
        /// and 'LevelD=N' (one digit D, then '='). That is why the parser tests the character at
        /// this prefix's length and skips two characters before the value.
        /// </summary>
        private const string MassCharLevel = "Level";
        /// <summary>
        /// The [Cities] block holds 'CityN=name' and 'RegionIdxN=region' lines up to [END-Cities];
        /// only the first such block in the stream is read.
        /// </summary>
        private const string MassCharCities = "[Cities]";
        private const string MassCharCity = "City";
        private const string MassCharEndCities = "[END-Cities]";
        /// <summary>
        /// Polyline attribute whose value must hold exactly 12 comma-separated fields, of which
        /// only the first three are read.
        /// </summary>
        private const string MassCharRouteParam = "RouteParam";
        /// <summary>
        /// [Restrict] blocks are read every time they appear; each TraffPoints line inside adds
        /// three integers to the traffic point list.
        /// </summary>
        private const string MassCharRestrict = "[Restrict]";
        private const string MassCharENDRestrict = "[END-Restrict]";
        /// <summary>
        /// Polyline node line prefix; the value after '=' needs at least three comma-separated
        /// integers.
        /// </summary>
        private const string MassCharNod = "Nod";
        private const string MassCharTraffPoints = "TraffPoints=";
        /// <summary>
        /// Prefix of the city-to-region link inside [Cities]. It is tested after the City prefix,
        /// so it only applies to lines that do not already start with City.
        /// </summary>
        private const string MassCharRegionIdx = "RegionIdx";
        /// <summary>
        /// The [Regions] block holds 'RegionN=name' and 'CountryIdxN=country' lines up to
        /// [END-Regions]; only the first block is read.
        /// </summary>
        private const string MassCharRegions = "[Regions]";
        private const string MassCharENDRegions = "[END-Regions]";
        private const string MassCharRegion = "Region";
        private const string MassCharCountryIdx = "CountryIdx";
        /// <summary>
        /// The [Countries] block holds 'CountryN=name' lines up to [END-Countries]; only the first
        /// block is read and no link table is built for it.
        /// </summary>
        private const string MassCharCountries = "[Countries]";
        private const string MassCharENDCountries = "[END-Countries]";
        private const string MassCharCountry = "Country";

        //-------------
        private const string MassCharEndLevel = "EndLevel=";
        private const string MassCharMark = "Mark=";

        /// <summary>
        /// Openers of the three object kinds. Each [POLYGON], [POLYLINE] or [POI] section ends at
        /// the first line starting with [END].
        /// </summary>
        private const string MassCharPolygone = "[POLYGON]";
        private const string MassCharPolyline = "[POLYLINE]";
        private const string MassCharPointers = "[POI]";

        /// <summary>
        /// Alternative section names handled like [POLYGON], [POLYLINE] and [POI] respectively.
        /// Each ends only at its own [END-RGNxx] line, and their objects go into the same lists as
        /// the matching kind.
        /// </summary>
        private const string MassCharRGN80 = "[RGN80]";
        private const string MassCharRGN40 = "[RGN40]";
        private const string MassCharRGN10 = "[RGN10]";
        private const string MassCharENDRGN80 = "[END-RGN80]";
        private const string MassCharENDRGN40 = "[END-RGN40]";
        private const string MassCharENDRGN10 = "[END-RGN10]";
        /// <summary>
        /// Closes the plain object sections. It is also the separator appended after every extra
        /// attribute line collected into an object's StrAllInfo.
        /// </summary>
        private const string MassCharEND = "[END]";

        /// <summary>
        /// Type values are read as hexadecimal after skipping this prefix plus two more characters,
        /// so 'Type=0x4b' yields 0x4b. An unparsable value leaves the type at 0, because TryParse
        /// writes 0 on failure.
        /// </summary>
        private const string MassCharType = "Type=";
        /// <summary>
        /// Coordinate line prefix 'DataD=...' in every object section except [RGN10]. D is a single
        /// decimal digit giving the zoom level, so only levels 0 to 9 can be written.
        /// </summary>
        private const string MassCharData = "Data";
        /// <summary>
        /// [RGN10] sections use 'OriginD=...' in place of Data lines, with the same one-digit level
        /// rule.
        /// </summary>
        private const string MassCharOrigin = "Origin";
        /// <summary>
        /// Label and, in polygon sections, HouseNumber both set the object's label, so whichever of
        /// them is read last wins.
        /// </summary>
        private const string MassCharLabel = "Label=";
        private const string MassCharHouseNumber = "HouseNumber=";
        /// <summary>
        /// StreetDesc, Text and ExtDbIdx lines are kept whole, prefix included, in the object's
        /// StrAllInfo string rather than parsed.
        /// </summary>
        private const string MassCharStreetDesc = "StreetDesc=";
        private const string MassCharExtDbIdx = "ExtDbIdx=";
        /// <summary>
        /// CityIdx is read only while the object's CityIndex is still 0. The first non-zero value
        /// in a section therefore sticks, while a 'CityIdx=0' line can still be replaced by a later
        /// one.
        /// </summary>
        private const string MassCharCityIdx = "CityIdx=";
        private const string MassCharText = "Text=";

        #region//Создание карты из файла формата "mp"
        /// <summary>
        /// Builds H from the stream in a fixed order: MPFileRead fills the raw tables, then
        /// InitMass and CheckingIntegrityFormat(true) must both succeed before InitZoomArray runs.
        /// Any false stops the chain and the whole open reports failure. MPFileRead as written only
        /// ever returns true, so trouble there surfaces as an exception instead.
        /// </summary>
        private bool OpenMpFile(Stream mem, VectorMapAbstract H)
        {
            // MPFileRead must come first, because the later steps work on the tables it stores on
            // H.
            if (MPFileRead(mem, H) == false) return false;
            if (H.InitMass(false) == false) return false;
            if (H.CheckingIntegrityFormat(true) == false) return false;
            H.InitZoomArray();
            return true;
        }


        //Открытие и чтение файла формата "mp"
        private bool MPFileRead(Stream mem, VectorMapAbstract H)
        {
            // Parses the whole stream into H and returns true once the stream ends. The reader
            // decodes bytes as Windows-1251 (Cyrillic). On .NET Core and later,
            // Encoding.GetEncoding(1251) throws unless a code-pages encoding provider has been
            // registered.
            StreamReader FileRead = new StreamReader(mem, Encoding.GetEncoding(1251));
            // Buffer for the current object's coordinate lines together with their zoom levels.
            // Every object section fills it and clears it after emitting, so it is empty whenever
            // a new section starts.
            List<DataHoles> MassStringCoordinateMP = new List<DataHoles>();
            // Nod entries of the current polyline; cleared at the start of every [POLYLINE] and
            // [RGN40] section.
            List<NodeSettings> NodeSettingsMass = new List<NodeSettings>();
            // Passed to every CreationSingleObject call; its Xmax, Ymax, Xmin and Ymin become the
            // map boundaries after the loop.
            var geoSizeMap = new FindGeoSizeMap();
            // One-shot flags for the header and name tables. After the first block of each kind is
            // read, later blocks with the same marker no longer match. Their lines then fall to
            // the outer loop, which ignores anything that is not a section opener.
            bool VerificationMassCharIMGID = true;
            bool VerificationMassCharCities = true;
            bool VerificationMassCharRegions = true;
            bool VerificationMassCharCountries = true;
            // Name-table counters start at zero. Each accepted City, Region or Country line raises
            // one of them together with an Add to the matching list, so each counter equals its
            // list's length. CountIntTraffPoints likewise tracks the traffic point list.
            H.CountNameSity = 0;
            H.CountNameRegions = 0;
            H.CountNameCountry = 0;
            H.CountIntTraffPoints = 0;
            // MaxNodeId is reset here and not changed anywhere else in this method.
            H.MaxNodeId = -1;

            // Per-zoom-level accumulators, one list per level for each object kind. Index lists
            // become IntArray*, Infor lists become StringArray* and AllInfor lists become
            // AllInfArray* on H after the stream ends. In this method they are filled only inside
            // CreationSingleObject.
            List<int>[] ClassIndexStringPolygone = new List<int>[10];
            List<string>[] ClassInforStringPolygone = new List<string>[10];
            List<string>[] ClassAllInforPolygone = new List<string>[10];
            List<int>[] ClassIndexStringPolyline = new List<int>[10];
            List<string>[] ClassInforStringPolyline = new List<string>[10];
            List<string>[] ClassAllInforPolyline = new List<string>[10];
            List<int>[] ClassIndexStringPointers = new List<int>[10];
            List<string>[] ClassInforStringPointers = new List<string>[10];
            List<string>[] ClassAllInforPointers = new List<string>[10];

            // IndexSotyRegion and IndexRegionsCountry run parallel to NameSoty and NameRegions.
            // Each entry holds -1 until a RegionIdx or CountryIdx line sets it.
            List<string> NameSoty = new List<string>();
            List<int> IndexSotyRegion = new List<int>();
            List<string> NameRegions = new List<string>();
            List<int> IndexRegionsCountry = new List<int>();
            List<string> NameCountry = new List<string>();
            List<int> IntTraffPoints = new List<int>();
            // Zeroes H's per-level counters and boundary counts, and creates the per-level lists
            // for every level below MaxPluginsZoom, before any section is read.
            for (int i = 0; i < PaletteInfoArray.MaxPluginsZoom; i++)
            {
                H.CounterStringPolygone[i] = 0;
                H.CounterStringPolyline[i] = 0;
                H.CounterStringPointers[i] = 0;

                H.CounterIntMassPolygone[i] = 0;
                H.CounterIntMassPolyline[i] = 0;
                H.CounterIntMassPointers[i] = 0;
                H.CountBoundaryMaps[i] = 0;

                ClassIndexStringPolygone[i] = new List<int>();
                ClassIndexStringPolyline[i] = new List<int>();
                ClassIndexStringPointers[i] = new List<int>();

                ClassInforStringPolygone[i] = new List<string>();
                ClassInforStringPolyline[i] = new List<string>();
                ClassInforStringPointers[i] = new List<string>();

                ClassAllInforPolygone[i] = new List<string>();
                ClassAllInforPolyline[i] = new List<string>();
                ClassAllInforPointers[i] = new List<string>();
            }
            // Outer loop. Each line is tested against the section openers in this order, and a
            // matched opener runs an inner loop that reads up to its closer before coming back
            // here. Lines that match no opener are skipped.
            while (true)
            {
                string StringRead = FileRead.ReadLine();
                // End of stream ends parsing. An inner loop that reaches the end breaks early and
                // still finishes its section with what it collected; the next ReadLine here then
                // returns null again.
                if (StringRead == null) break;
                //Создание массива информации карты из главного заголовка.
                if (VerificationMassCharIMGID && StringRead.StartsWith(MassCharIMGID))
                {
                    // Cleared first, so any later [IMG ID] line is not treated as a header.
                    VerificationMassCharIMGID = false;
                    while (true)
                    {
                        StringRead = FileRead.ReadLine();
                        if (StringRead == null) break;
                        if (StringRead.StartsWith(MassCharName))
                        {
                            H.NameMapMpRead = StringRead.Remove(0, MassCharName.Length);
                        }
                        else
                            if (StringRead.StartsWith(MassCharCopyright))
                            {
                                H.PravaMpRead = StringRead.Remove(0, MassCharCopyright.Length);
                            }
                            else
                                if (StringRead.StartsWith(MassCharLevel))
                                {
                                    // A line shorter than the prefix plus two characters cannot
                                    // hold a digit and '=', and is skipped.
                                    if (StringRead.Length < MassCharLevel.Length + 2) continue;
                                    // 'Levels=N' sets NumberOfLayers. An unparsable N leaves it at
                                    // 0, because TryParse writes 0 to its out argument on failure.
                                    if (StringRead[MassCharLevel.Length] == 's')
                                    {
                                        int.TryParse(StringRead.Remove(0, MassCharLevel.Length + 2), out H.NumberOfLayers);
                                        continue;
                                    }
                                    // 'LevelD=N' needs D to be a single digit below MaxPluginsZoom
                                    // and N to be an index from 0 to 26 into ArrayLayersMp. For
                                    // 'Level2=5', slot 2 of MassNumberOfLayers receives
                                    // ArrayLayersMp[5]. For 'Level12=5' the value text is '=5',
                                    // which fails to parse, so the line is skipped.
                                    if (int.TryParse(StringRead[MassCharLevel.Length].ToString(), out var numberL) == false) continue;
                                    if (numberL >= PaletteInfoArray.MaxPluginsZoom) continue;
                                    if (int.TryParse(StringRead.Remove(0, MassCharLevel.Length + 2), out var indLayer) == false) continue;
                                    if (indLayer < 0 || indLayer >= 27) continue;
                                    H.MassNumberOfLayers[numberL] = PaletteInfoArray.ArrayLayersMp[indLayer];
                                }
                                else if (StringRead.StartsWith(MassCharENDIMGID))
                                        break;
                    }
                    // Back to the outer loop after [END-IMG ID] or the end of the stream.
                    continue;
                }
                if (VerificationMassCharCities && StringRead.StartsWith(MassCharCities))
                {
                    // Cleared first, so any later [Cities] block is ignored.
                    VerificationMassCharCities = false;
                    while (true)
                    {
                        StringRead = FileRead.ReadLine();
                        if (StringRead == null) break;
                        // City names are appended in order of appearance, and the number after
                        // 'City' is only checked, never used as a position. After the decrement (0
                        // stays 0), it must be below the current count plus one. With two names
                        // stored, City3 (2 < 3) becomes the third entry and City5 (4) is dropped.
                        // A name containing '=' splits into more than two parts and is dropped as
                        // well.
                        if (StringRead.StartsWith(MassCharCity))
                        {
                            string[] MassStringRead = StringRead.Remove(0, MassCharCity.Length).Split('=');
                            if (MassStringRead.Length == 2)
                                if (int.TryParse(MassStringRead[0], out var NumberCity))
                                {
                                    if (NumberCity != 0) NumberCity--;
                                    if (NumberCity < H.CountNameSity + 1)
                                    {
                                        // A new city starts with no region link (-1) until a
                                        // RegionIdx line sets it.
                                        H.CountNameSity++;
                                        NameSoty.Add(MassStringRead[1]);
                                        IndexSotyRegion.Add(-1);
                                    }
                                }
                            continue;
                        }
                        // 'RegionIdxN=R' links city N (1-based, with 0 also meaning the first) to
                        // region R, stored as written without a decrement. N must name a city
                        // already stored, so a link that comes before its City line is lost.
                        if (StringRead.StartsWith(MassCharRegionIdx))
                        {
                            string[] MassStringRead = StringRead.Remove(0, MassCharRegionIdx.Length).Split('=');
                            if (MassStringRead.Length == 2)
                                if (int.TryParse(MassStringRead[0], out var NumberCity))
                                {
                                    if (NumberCity != 0) NumberCity--;
                                    if (NumberCity >= 0 && NumberCity < H.CountNameSity)
                                    {
                                        if (int.TryParse(MassStringRead[1], out var NumberRegionIdx))
                                        {
                                            IndexSotyRegion[NumberCity] = NumberRegionIdx;
                                        }
                                    }
                                }
                            continue;
                        }
                        // Any unrecognised line inside [Cities] is skipped until [END-Cities].
                        if (StringRead.StartsWith(MassCharEndCities)) break;
                    }
                    continue;
                }
                // Not guarded by a one-shot flag, so every [Restrict] block in the stream adds to
                // the same traffic point list.
                if (StringRead.StartsWith(MassCharRestrict))
                {
                    while (true)
                    {
                        StringRead = FileRead.ReadLine();
                        if (StringRead == null) break;
                        if (StringRead.StartsWith(MassCharTraffPoints))
                        {
                            // Only the first three comma-separated values are kept, and fields
                            // that fail to parse are stored as 0. 'TraffPoints=10,20,30,40' adds
                            // 10, 20 and 30, while a line with fewer than three fields is ignored.
                            string[] MassStringRead = StringRead.Remove(0, MassCharTraffPoints.Length).Split(',');
                            if (MassStringRead.Length < 3) continue;
                            int.TryParse(MassStringRead[0], out var TrafPoint1Mp);
                            int.TryParse(MassStringRead[1], out var TrafPoint2Mp);
                            int.TryParse(MassStringRead[2], out var TrafPoint3Mp);

                            IntTraffPoints.Add(TrafPoint1Mp);
                            IntTraffPoints.Add(TrafPoint2Mp);
                            IntTraffPoints.Add(TrafPoint3Mp);
                            // The counter grows by exactly the three values just added, keeping it
                            // equal to IntTraffPoints.Count.
                            H.CountIntTraffPoints += 3;
                            continue;
                        }
                        if (StringRead.StartsWith(MassCharENDRestrict)) break;
                    }
                    continue;
                }
                // Same scheme as [Cities]. Region lines append names by order of appearance under
                // the same number check, and CountryIdx lines set the country link of a region
                // already stored.
                if (VerificationMassCharRegions && StringRead.StartsWith(MassCharRegions))
                {
                    VerificationMassCharRegions = false;

                    while (true)
                    {
                        StringRead = FileRead.ReadLine();
                        if (StringRead == null) break;
                        if (StringRead.StartsWith(MassCharRegion))
                        {
                            string[] MassStringRead = StringRead.Remove(0, MassCharRegion.Length).Split('=');
                            if (MassStringRead.Length == 2)
                                if (int.TryParse(MassStringRead[0], out var NumberRegions))
                                {
                                    if (NumberRegions != 0) NumberRegions--;
                                    if (NumberRegions < H.CountNameRegions + 1)
                                    {
                                        H.CountNameRegions++;
                                        NameRegions.Add(MassStringRead[1]);

                                        IndexRegionsCountry.Add(-1);
                                    }
                                }
                            continue;
                        }
                        // 'CountryIdxN=C' links region N to country C, stored as written. N is
                        // decremented like the other numbers and must name a region already
                        // stored.
                        if (StringRead.StartsWith(MassCharCountryIdx))
                        {
                            string[] MassStringRead = StringRead.Remove(0, MassCharCountryIdx.Length).Split('=');
                            if (MassStringRead.Length == 2)
                                if (int.TryParse(MassStringRead[0], out var NumberCountryIdx))
                                {
                                    if (NumberCountryIdx != 0) NumberCountryIdx--;
                                    if (NumberCountryIdx >= 0 && NumberCountryIdx < H.CountNameRegions)
                                    {
                                        if (int.TryParse(MassStringRead[1], out var NumberRegionIdx))
                                        {
                                            IndexRegionsCountry[NumberCountryIdx] = NumberRegionIdx;
                                        }
                                    }
                                }
                            continue;
                        }
                        if (StringRead.StartsWith(MassCharENDRegions)) break;
                    }
                    continue;
                }
                // Country lines are appended under the same number rule as City lines; nothing
                // records links for countries.
                if (VerificationMassCharCountries && StringRead.StartsWith(MassCharCountries))
                {
                    VerificationMassCharCountries = false;

                    while (true)
                    {
                        StringRead = FileRead.ReadLine();
                        if (StringRead == null) break;
                        if (StringRead.StartsWith(MassCharCountry))
                        {
                            string[] MassStringRead = StringRead.Remove(0, MassCharCountry.Length).Split('=');
                            if (MassStringRead.Length == 2)
                                if (int.TryParse(MassStringRead[0], out var NumCountry))
                                {
                                    if (NumCountry != 0) NumCountry--;
                                    if (NumCountry < H.CountNameCountry + 1)
                                    {
                                        H.CountNameCountry++;
                                        NameCountry.Add(MassStringRead[1]);
                                    }
                                }
                            continue;
                        }
                        if (StringRead.StartsWith(MassCharENDCountries)) break;
                    }
                    continue;
                }
                // Collects one polygon's attributes and coordinate lines up to [END], then emits
                // it. EndLevel starts at MaxPluginsZoom, which means no level spreading unless an
                // EndLevel line sets a smaller value.
                if (StringRead.StartsWith(MassCharPolygone))
                {
                    int EndLevel = PaletteInfoArray.MaxPluginsZoom;
                    int PolygoneType = 0;
                    int CityIndex = 0;
                    int MaxLevel = 0;
                    // CheckVntrFlag and MaxLevel mark the rings of a polygon. The first Data line
                    // at a level gets Vntr false and later lines at the same level get true, while
                    // a change of level resets it. Data0, Data0, Data1 therefore give false, true,
                    // false.
                    bool CheckVntrFlag = false;

                    string StrLabel = "";
                    string StrAllInfo = "";

                    while (true)
                    {
                        StringRead = FileRead.ReadLine();
                        if (StringRead == null) break;
                        if (StringRead.StartsWith(MassCharType))
                        {
                            int.TryParse(StringRead.Remove(0, MassCharType.Length + 2), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out PolygoneType);
                        }
                        else
                            if (CityIndex == 0 && StringRead.StartsWith(MassCharCityIdx))
                            {
                                int.TryParse(StringRead.Remove(0, MassCharCityIdx.Length), out CityIndex);
                            }
                            else
                                if (StringRead.StartsWith(MassCharLabel))
                                {
                                    StrLabel = StringRead.Remove(0, MassCharLabel.Length);
                                }
                                else
                                    if (StringRead.StartsWith(MassCharHouseNumber))//**1.3.0.4 для совместимости с DiBiGoPlus
                                    {
                                        StrLabel = StringRead.Remove(0, MassCharHouseNumber.Length);
                                    }
                                    else
                                        if (StringRead.StartsWith(MassCharStreetDesc) ||
                                            StringRead.StartsWith(MassCharText) ||
                                            StringRead.StartsWith(MassCharExtDbIdx))//**1.3.0.3 все остальные параметры
                                        {
                                            // Extra attributes are joined as whole lines, each
                                            // followed by [END]. 'Text=a' then 'ExtDbIdx=7' gives
                                            // 'Text=a[END]ExtDbIdx=7[END]'.
                                            StrAllInfo = StrAllInfo + StringRead + MassCharEND;
                                        }
                                        else
                                            if (StringRead.StartsWith(MassCharData))
                                            {
                                                // The level is the character after 'Data' minus '0'.
                                                // A non-digit gives a value outside 0 to
                                                // MaxPluginsZoom-1, so the line is dropped. The
                                                // stored coordinate text is whatever follows
                                                // 'DataD='.
                                                int TypeSystemZoom = StringRead[MassCharData.Length] - '0';
                                                if (TypeSystemZoom >= 0 && TypeSystemZoom < PaletteInfoArray.MaxPluginsZoom)
                                                {
                                                    if (CheckVntrFlag && MaxLevel != TypeSystemZoom) CheckVntrFlag = false;

                                                    MaxLevel = TypeSystemZoom;
                                                    // MinMpLavel and MaxMpLavel are only widened here,
                                                    // never reset in this method, so their starting
                                                    // values come from H.
                                                    if (TypeSystemZoom < H.MinMpLavel) H.MinMpLavel = TypeSystemZoom;
                                                    if (TypeSystemZoom > H.MaxMpLavel) H.MaxMpLavel = TypeSystemZoom;
                                                    MassStringCoordinateMP.Add(new DataHoles
                                                    {
                                                        Vntr = CheckVntrFlag,
                                                        Systemzoom = TypeSystemZoom,
                                                        Coordinate = StringRead.Remove(0, MassCharData.Length + 2)
                                                    });
                                                    // Set after storing, so the next Data line at the
                                                    // same level is marked as a further ring.
                                                    CheckVntrFlag = true;
                                                }
                                            }
                                            else
                                                if (StringRead.StartsWith(MassCharEndLevel))
                                                {
                                                    // A parsed EndLevel below MaxPluginsZoom also raises
                                                    // MaxMpLavel. An unparsable value falls back to
                                                    // MaxPluginsZoom, which turns off level spreading. A
                                                    // parsed value at or above MaxPluginsZoom is kept,
                                                    // but the emit test below also skips spreading for
                                                    // it.
                                                    if (int.TryParse(StringRead.Remove(0, MassCharEndLevel.Length), out EndLevel))
                                                    {
                                                        if (EndLevel < PaletteInfoArray.MaxPluginsZoom)
                                                        {
                                                            if (H.MaxMpLavel < EndLevel) H.MaxMpLavel = EndLevel;
                                                        }
                                                    }
                                                    else EndLevel = PaletteInfoArray.MaxPluginsZoom;

                                                }
                                                else
                                                    if (StringRead.StartsWith(MassCharEND))
                                                    {
                                                        break;
                                                    }
                    }
                    // Emit step. A ring whose level is below a usable EndLevel is created once for
                    // every level from its own up to EndLevel inclusive, so Data0 with EndLevel=2
                    // gives three objects at levels 0, 1 and 2. Otherwise the ring is created once
                    // at its own level. Every copy reuses the same type, label, extra info, city
                    // index and Vntr flag.
                    for (int i = 0; i < MassStringCoordinateMP.Count; i++)
                    {
                        int MaxLevelTempVar = MassStringCoordinateMP[i].Systemzoom;
                        if (EndLevel < PaletteInfoArray.MaxPluginsZoom && MaxLevelTempVar < EndLevel)
                        {
                            for (; MaxLevelTempVar <= EndLevel; MaxLevelTempVar++)
                            {
                                // Type 0x4b polygons are also counted in CountBoundaryMaps, once
                                // for each level they are created at.
                                if (PolygoneType == 0x4b)
                                {
                                    H.CountBoundaryMaps[MaxLevelTempVar]++;
                                }
                                CreationSingleObject(H, MassStringCoordinateMP[i].Coordinate, TypeGeoObject.POLYGONE, PolygoneType, StrLabel, StrAllInfo, MaxLevelTempVar, CityIndex,
                                    MassStringCoordinateMP[i].Vntr, geoSizeMap,
                                    -1, 0, -1, null,
                                    ClassInforStringPolygone, ClassAllInforPolygone, ClassIndexStringPolygone);
                            }
                        }
                        else
                        {
                            if (PolygoneType == 0x4b)
                            {
                                H.CountBoundaryMaps[MaxLevelTempVar]++;
                            }
                            CreationSingleObject(H, MassStringCoordinateMP[i].Coordinate, TypeGeoObject.POLYGONE, PolygoneType, StrLabel, StrAllInfo, MaxLevelTempVar, CityIndex,
                                MassStringCoordinateMP[i].Vntr, geoSizeMap,
                                -1, 0, -1, null,
                                ClassInforStringPolygone, ClassAllInforPolygone, ClassIndexStringPolygone);
                        }
                    }
                    // Clearing here keeps this object's rings out of the next object section.
                    MassStringCoordinateMP.Clear();
                    continue;
                }
                // Parsed and emitted exactly like [POLYGON], including the ring flag and the 0x4b
                // count. The only difference is that the section closes at [END-RGN80] rather than
                // [END].
                if (StringRead.StartsWith(MassCharRGN80))
                {
                    int EndLevel = PaletteInfoArray.MaxPluginsZoom;
                    int PolygoneType = 0;
                    int CityIndex = 0;
                    int MaxLevel = 0;
                    bool CheckVntrFlag = false;

                    string StrLabel = "";
                    string StrAllInfo = "";

                    while (true)
                    {
                        StringRead = FileRead.ReadLine();
                        if (StringRead == null) break;
                        if (StringRead.StartsWith(MassCharType))
                        {
                            int.TryParse(StringRead.Remove(0, MassCharType.Length + 2), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out PolygoneType);
                        }
                        else
                            if (CityIndex == 0 && StringRead.StartsWith(MassCharCityIdx))
                            {
                                int.TryParse(StringRead.Remove(0, MassCharCityIdx.Length), out CityIndex);
                            }
                            else
                                if (StringRead.StartsWith(MassCharLabel))
                                {
                                    StrLabel = StringRead.Remove(0, MassCharLabel.Length);
                                }
                                else
                                    if (StringRead.StartsWith(MassCharHouseNumber))//**1.3.0.4 для совместимости с DiBiGoPlus
                                    {
                                        StrLabel = StringRead.Remove(0, MassCharHouseNumber.Length);
                                    }
                                    else
                                        if (
                                            StringRead.StartsWith(MassCharStreetDesc) ||
                                            StringRead.StartsWith(MassCharText) ||
                                            StringRead.StartsWith(MassCharExtDbIdx))//**1.3.0.3  все остальные параметры
                                        {
                                            // Extra attribute lines are joined with the [END]
                                            // separator, as in [POLYGON] sections.
                                            StrAllInfo = StrAllInfo + StringRead + MassCharEND;
                                        }
                                        else
                                            if (StringRead.StartsWith(MassCharData))
                                            {
                                                // One-digit level taken after 'Data', with the same
                                                // range check as in polygons.
                                                int TypeSystemZoom = StringRead[MassCharData.Length] - '0';
                                                if (TypeSystemZoom >= 0 && TypeSystemZoom < PaletteInfoArray.MaxPluginsZoom)
                                                {
                                                    if (CheckVntrFlag && MaxLevel != TypeSystemZoom) CheckVntrFlag = false;

                                                    MaxLevel = TypeSystemZoom;
                                                    if (TypeSystemZoom < H.MinMpLavel) H.MinMpLavel = TypeSystemZoom;
                                                    if (TypeSystemZoom > H.MaxMpLavel) H.MaxMpLavel = TypeSystemZoom;
                                                    MassStringCoordinateMP.Add(new DataHoles
                                                    {
                                                        Vntr = CheckVntrFlag,
                                                        Systemzoom = TypeSystemZoom,
                                                        Coordinate = StringRead.Remove(0, MassCharData.Length + 2)
                                                    });
                                                    CheckVntrFlag = true;

                                                }
                                            }
                                            else
                                                if (StringRead.StartsWith(MassCharEndLevel))
                                                {
                                                    // The EndLevel rules are the same as in [POLYGON]: a
                                                    // failed parse falls back to MaxPluginsZoom, and
                                                    // only values below it raise MaxMpLavel.
                                                    if (int.TryParse(StringRead.Remove(0, MassCharEndLevel.Length), out EndLevel))
                                                    {
                                                        if (EndLevel < PaletteInfoArray.MaxPluginsZoom)
                                                        {
                                                            if (H.MaxMpLavel < EndLevel) H.MaxMpLavel = EndLevel;
                                                        }
                                                    }
                                                    else EndLevel = PaletteInfoArray.MaxPluginsZoom;
                                                }
                                                else
                                                    if (StringRead.StartsWith(MassCharENDRGN80))
                                                    {
                                                        break;
                                                    }
                    }
                    for (int i = 0; i < MassStringCoordinateMP.Count; i++)
                    {
                        int MaxLevelTempVar = MassStringCoordinateMP[i].Systemzoom;
                        // Spreads each ring from its own level through EndLevel when EndLevel is
                        // usable and higher; otherwise it creates the ring once at its own level.
                        if (EndLevel < PaletteInfoArray.MaxPluginsZoom && MaxLevelTempVar < EndLevel)
                        {
                            for (; MaxLevelTempVar <= EndLevel; MaxLevelTempVar++)
                            {
                                if (PolygoneType == 0x4b)
                                {
                                    H.CountBoundaryMaps[MaxLevelTempVar]++;
                                }
                                CreationSingleObject(H, MassStringCoordinateMP[i].Coordinate, TypeGeoObject.POLYGONE, PolygoneType, StrLabel, StrAllInfo, MaxLevelTempVar, CityIndex,
                                    MassStringCoordinateMP[i].Vntr, geoSizeMap,
                                    -1, 0, -1, null,
                                    ClassInforStringPolygone, ClassAllInforPolygone, ClassIndexStringPolygone);
                            }
                        }
                        else
                        {
                            if (PolygoneType == 0x4b)
                            {
                                H.CountBoundaryMaps[MaxLevelTempVar]++;
                            }
                            CreationSingleObject(H, MassStringCoordinateMP[i].Coordinate, TypeGeoObject.POLYGONE, PolygoneType, StrLabel, StrAllInfo, MaxLevelTempVar, CityIndex,
                                MassStringCoordinateMP[i].Vntr, geoSizeMap,
                                -1, 0, -1, null,
                                ClassInforStringPolygone, ClassAllInforPolygone, ClassIndexStringPolygone);
                        }
                    }
                    // Empties the buffer before the next section.
                    MassStringCoordinateMP.Clear();
                    continue;
                }
                // Polyline section. It handles Type, CityIdx, Label, Data and EndLevel like
                // polygons and adds RouteParam and Nod lines. HouseNumber and StreetDesc lines are
                // ignored here, and no ring flag is tracked.
                if (StringRead.StartsWith(MassCharPolyline))
                {
                    int EndLevel = PaletteInfoArray.MaxPluginsZoom;
                    int PolylineType = 0;
                    int CityIndex = 0;
                    int NodId1 = -1, NodId2 = -1;
                    int BdFlag = 0;
                    string StrLabel = "";
                    string StrAllInfo = "";
                    // The node list is shared by every level copy of this polyline and is cleared
                    // again when the next polyline section starts.
                    NodeSettingsMass.Clear();
                    while (true)
                    {
                        StringRead = FileRead.ReadLine();
                        if (StringRead == null) break;
                        if (StringRead.StartsWith(MassCharType))
                        {
                            int.TryParse(StringRead.Remove(0, MassCharType.Length + 2), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out PolylineType);
                        }
                        else
                            if (CityIndex == 0 && StringRead.StartsWith(MassCharCityIdx))
                            {
                                int.TryParse(StringRead.Remove(0, MassCharCityIdx.Length), out CityIndex);
                            }
                            else
                                if (StringRead.StartsWith(MassCharLabel))
                                {
                                    StrLabel = StringRead.Remove(0, MassCharLabel.Length);
                                }
                                else
                                    if (StringRead.StartsWith(MassCharText) ||
                                        StringRead.StartsWith(MassCharExtDbIdx))//**1.3.0.3 все остальные параметры
                                    {
                                        // Only Text and ExtDbIdx lines count as extra attributes
                                        // for polylines.
                                        StrAllInfo = StrAllInfo + StringRead + MassCharEND;
                                    }
                                    else
                                        if (StringRead.StartsWith(MassCharRouteParam))
                                        {
                                            // RouteParam must split into exactly two parts on '='
                                            // and then into exactly 12 comma fields. The first
                                            // three become NodId1, NodId2 and BdFlag, falling back
                                            // to -1, -1 and 0 when a field fails to parse. Any
                                            // other shape leaves the earlier values in place.
                                            string[] MassStringRead = StringRead.Split('=');
                                            if (MassStringRead.Length == 2)
                                            {
                                                MassStringRead = MassStringRead[1].Split(',');
                                                if (MassStringRead.Length == 12)
                                                {
                                                    if (!int.TryParse(MassStringRead[0], out NodId1))
                                                    {
                                                        NodId1 = -1;
                                                    }
                                                    if (!int.TryParse(MassStringRead[1], out NodId2))
                                                    {
                                                        NodId2 = -1;
                                                    }
                                                    if (!int.TryParse(MassStringRead[2], out BdFlag))
                                                    {
                                                        BdFlag = 0;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                            if (StringRead.StartsWith(MassCharData))
                                            {
                                                // Polyline Data lines store only level and text;
                                                // every copy is later created with Vntr false.
                                                int TypeSystemZoom = StringRead[MassCharData.Length] - '0';
                                                if (TypeSystemZoom >= 0 && TypeSystemZoom < PaletteInfoArray.MaxPluginsZoom)
                                                {
                                                    if (TypeSystemZoom < H.MinMpLavel) H.MinMpLavel = TypeSystemZoom;
                                                    if (TypeSystemZoom > H.MaxMpLavel) H.MaxMpLavel = TypeSystemZoom;
                                                    MassStringCoordinateMP.Add(new DataHoles
                                                    {
                                                        Systemzoom = TypeSystemZoom,
                                                        Coordinate = StringRead.Remove(0, MassCharData.Length + 2)
                                                    });
                                                }
                                            }
                                            else
                                                if (StringRead.StartsWith(MassCharEndLevel))
                                                {
                                                    // Same EndLevel rules as in polygons.
                                                    if (int.TryParse(StringRead.Remove(0, MassCharEndLevel.Length), out EndLevel))
                                                    {
                                                        if (EndLevel < PaletteInfoArray.MaxPluginsZoom)
                                                        {
                                                            if (H.MaxMpLavel < EndLevel) H.MaxMpLavel = EndLevel;
                                                        }
                                                    }
                                                    else EndLevel = PaletteInfoArray.MaxPluginsZoom;
                                                }
                                                else
                                                    if (StringRead.StartsWith(MassCharNod))
                                                    {
                                                        // 'NodN=a,b,c' adds a NodeSettings with number a,
                                                        // nodeid b and var c, using 0 for any field that
                                                        // fails to parse. The text before '=' is not read,
                                                        // and lines with fewer than three fields are
                                                        // skipped.
                                                        string[] MassNodesTempVar = StringRead.Split('=');
                                                        if (MassNodesTempVar.Length < 2) continue;
                                                        MassNodesTempVar = MassNodesTempVar[1].Split(',');
                                                        if (MassNodesTempVar.Length < 3) continue;
                                                        int.TryParse(MassNodesTempVar[0], out var Number);
                                                        int.TryParse(MassNodesTempVar[1], out var NodeId);
                                                        int.TryParse(MassNodesTempVar[2], out var Var);
                                                        NodeSettingsMass.Add(new NodeSettings
                                                        {
                                                            nodeid = NodeId,
                                                            number = Number,
                                                            var = Var
                                                        });
                                                    }
                                                    else
                                                        if (StringRead.StartsWith(MassCharEND))
                                                        {
                                                            break;
                                                        }
                    }
                    // Each call gets the same route values and the same NodeSettingsMass instance.
                    // Anything that keeps a reference to that list will see it cleared when the
                    // next polyline section starts.
                    for (int i = 0; i < MassStringCoordinateMP.Count; i++)
                    {
                        int MaxLevelTempVar = MassStringCoordinateMP[i].Systemzoom;
                        if (EndLevel < PaletteInfoArray.MaxPluginsZoom && MaxLevelTempVar < EndLevel)
                        {
                            for (; MaxLevelTempVar <= EndLevel; MaxLevelTempVar++)
                            {
                                CreationSingleObject(H, MassStringCoordinateMP[i].Coordinate, TypeGeoObject.POLYLINE, PolylineType, StrLabel, StrAllInfo, MaxLevelTempVar, CityIndex,
                                    false, geoSizeMap,
                                    NodId1, BdFlag, NodId2, NodeSettingsMass,
                                    ClassInforStringPolyline, ClassAllInforPolyline, ClassIndexStringPolyline);
                            }
                        }
                        else
                        {
                            CreationSingleObject(H, MassStringCoordinateMP[i].Coordinate, TypeGeoObject.POLYLINE, PolylineType, StrLabel, StrAllInfo, MaxLevelTempVar, CityIndex,
                                false, geoSizeMap,
                                NodId1, BdFlag, NodId2, NodeSettingsMass,
                                ClassInforStringPolyline, ClassAllInforPolyline, ClassIndexStringPolyline);
                        }
                    }
                    // Empties the coordinate buffer; the node list is cleared at the next polyline
                    // opener instead.
                    MassStringCoordinateMP.Clear();
                    continue;
                }
                // Parsed and emitted exactly like [POLYLINE], with RouteParam and Nod handling,
                // but the section ends only at [END-RGN40].
                if (StringRead.StartsWith(MassCharRGN40))
                {
                    int EndLevel = PaletteInfoArray.MaxPluginsZoom;
                    int PolylineType = 0;
                    int CityIndex = 0;
                    int NodId1 = -1, NodId2 = -1;
                    int BdFlag = 0;
                    string StrLabel = "";
                    string StrAllInfo = "";
                    // Starts this section with an empty node list.
                    NodeSettingsMass.Clear();
                    while (true)
                    {
                        StringRead = FileRead.ReadLine();
                        if (StringRead == null) break;
                        if (StringRead.StartsWith(MassCharType))
                        {
                            int.TryParse(StringRead.Remove(0, MassCharType.Length + 2), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out PolylineType);
                        }
                        else
                            if (CityIndex == 0 && StringRead.StartsWith(MassCharCityIdx))
                            {
                                int.TryParse(StringRead.Remove(0, MassCharCityIdx.Length), out CityIndex);
                            }
                            else
                                if (StringRead.StartsWith(MassCharLabel))
                                {
                                    StrLabel = StringRead.Remove(0, MassCharLabel.Length);
                                }
                                else
                                    if (StringRead.StartsWith(MassCharText) ||
                                        StringRead.StartsWith(MassCharExtDbIdx))//**1.3.0.3 все остальные параметры
                                    {

                                        StrAllInfo = StrAllInfo + StringRead + MassCharEND;
                                    }
                                    else
                                        if (StringRead.StartsWith(MassCharRouteParam))
                                        {
                                            // Same 12-field RouteParam check as in [POLYLINE].
                                            string[] MassStringRead = StringRead.Split('=');
                                            if (MassStringRead.Length == 2)
                                            {
                                                MassStringRead = MassStringRead[1].Split(',');
                                                if (MassStringRead.Length == 12)
                                                {
                                                    if (!int.TryParse(MassStringRead[0], out NodId1))
                                                    {
                                                        NodId1 = -1;
                                                    }
                                                    if (!int.TryParse(MassStringRead[1], out NodId2))
                                                    {
                                                        NodId2 = -1;
                                                    }
                                                    if (!int.TryParse(MassStringRead[2], out BdFlag))
                                                    {
                                                        BdFlag = 0;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                            if (StringRead.StartsWith(MassCharData))
                                            {
                                                // One-digit level after 'Data', with the same range
                                                // check.
                                                int TypeSystemZoom = StringRead[MassCharData.Length] - '0';
                                                if (TypeSystemZoom >= 0 && TypeSystemZoom < PaletteInfoArray.MaxPluginsZoom)
                                                {
                                                    if (TypeSystemZoom < H.MinMpLavel) H.MinMpLavel = TypeSystemZoom;
                                                    if (TypeSystemZoom > H.MaxMpLavel) H.MaxMpLavel = TypeSystemZoom;
                                                    MassStringCoordinateMP.Add(new DataHoles
                                                    {
                                                        Systemzoom = TypeSystemZoom,
                                                        Coordinate = StringRead.Remove(0, MassCharData.Length + 2)
                                                    });
                                                }
                                            }
                                            else
                                                if (StringRead.StartsWith(MassCharEndLevel))
                                                {
                                                    if (int.TryParse(StringRead.Remove(0, MassCharEndLevel.Length), out EndLevel))
                                                    {
                                                        if (EndLevel < PaletteInfoArray.MaxPluginsZoom)
                                                        {
                                                            if (H.MaxMpLavel < EndLevel) H.MaxMpLavel = EndLevel;
                                                        }
                                                    }
                                                    else EndLevel = PaletteInfoArray.MaxPluginsZoom;
                                                }
                                                else
                                                    if (StringRead.StartsWith(MassCharNod))
                                                    {
                                                        // Same Nod parsing as in [POLYLINE]: fields are
                                                        // number, nodeid and var.
                                                        string[] MassNodesTempVar = StringRead.Split('=');
                                                        if (MassNodesTempVar.Length < 2) continue;
                                                        MassNodesTempVar = MassNodesTempVar[1].Split(',');
                                                        if (MassNodesTempVar.Length < 3) continue;
                                                        int.TryParse(MassNodesTempVar[0], out var Number);
                                                        int.TryParse(MassNodesTempVar[1], out var NodeId);
                                                        int.TryParse(MassNodesTempVar[2], out var Var);
                                                        NodeSettingsMass.Add(new NodeSettings
                                                        {
                                                            nodeid = NodeId,
                                                            number = Number,
                                                            var = Var
                                                        });
                                                    }
                                                    else
                                                        if (StringRead.StartsWith(MassCharENDRGN40))
                                                        {
                                                            break;
                                                        }
                    }
                    // Same spreading rule as in polylines, with this section's route values and
                    // node list.
                    for (int i = 0; i < MassStringCoordinateMP.Count; i++)
                    {
                        int MaxLevelTempVar = MassStringCoordinateMP[i].Systemzoom;
                        if (EndLevel < PaletteInfoArray.MaxPluginsZoom && MaxLevelTempVar < EndLevel)
                        {
                            for (; MaxLevelTempVar <= EndLevel; MaxLevelTempVar++)
                            {
                                CreationSingleObject(H, MassStringCoordinateMP[i].Coordinate, TypeGeoObject.POLYLINE, PolylineType, StrLabel, StrAllInfo, MaxLevelTempVar, CityIndex,
                                    false, geoSizeMap,
                                    NodId1, BdFlag, NodId2, NodeSettingsMass,
                                    ClassInforStringPolyline, ClassAllInforPolyline, ClassIndexStringPolyline);
                            }
                        }
                        else
                        {
                            CreationSingleObject(H, MassStringCoordinateMP[i].Coordinate, TypeGeoObject.POLYLINE, PolylineType, StrLabel, StrAllInfo, MaxLevelTempVar, CityIndex,
                                false, geoSizeMap,
                                NodId1, BdFlag, NodId2, NodeSettingsMass,
                                ClassInforStringPolyline, ClassAllInforPolyline, ClassIndexStringPolyline);
                        }
                    }
                    // Empties the coordinate buffer before the next section.
                    MassStringCoordinateMP.Clear();
                    continue;
                }
                // Point section. Unlike polygons, HouseNumber lines go into StrAllInfo rather than
                // the label. There are no ring flags, RouteParam or Nod lines.
                if (StringRead.StartsWith(MassCharPointers))
                {

                    // MaxPluginsZoom marks an EndLevel that was not given, as in the other
                    // sections.
                    int EndLevel = PaletteInfoArray.MaxPluginsZoom;
                    int PointersType = 0;
                    int CityIndex = 0;

                    string StrLabel = "";
                    string StrAllInfo = "";
                    while (true)
                    {
                        StringRead = FileRead.ReadLine();
                        if (StringRead == null) break;
                        if (StringRead.StartsWith(MassCharType))
                        {
                            // Hex type parsed the same way as for polygons and polylines.
                            int.TryParse(StringRead.Remove(0, MassCharType.Length + 2), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out PointersType);
                        }
                        else
                            if (CityIndex == 0 && StringRead.StartsWith(MassCharCityIdx))
                            {
                                int.TryParse(StringRead.Remove(0, MassCharCityIdx.Length), out CityIndex);
                            }
                            else
                                if (StringRead.StartsWith(MassCharLabel))
                                {
                                    StrLabel = StringRead.Remove(0, MassCharLabel.Length);
                                }
                                else
                                    if (StringRead.StartsWith(MassCharHouseNumber) ||
                                        StringRead.StartsWith(MassCharStreetDesc) ||
                                        StringRead.StartsWith(MassCharText) ||
                                        StringRead.StartsWith(MassCharExtDbIdx))//**1.3.0.3 все остальные параметры
                                    {
                                        // HouseNumber, StreetDesc, Text and ExtDbIdx lines are all
                                        // joined into StrAllInfo with the [END] separator.
                                        StrAllInfo = StrAllInfo + StringRead + MassCharEND;
                                    }
                                    else
                                        if (StringRead.StartsWith(MassCharData))
                                        {
                                            // Point locations come from Data lines with the same
                                            // one-digit level rule.
                                            int TypeSystemZoom = StringRead[MassCharData.Length] - '0';
                                            if (TypeSystemZoom >= 0 && TypeSystemZoom < PaletteInfoArray.MaxPluginsZoom)
                                            {
                                                if (TypeSystemZoom < H.MinMpLavel) H.MinMpLavel = TypeSystemZoom;
                                                if (TypeSystemZoom > H.MaxMpLavel) H.MaxMpLavel = TypeSystemZoom;
                                                MassStringCoordinateMP.Add(new DataHoles
                                                {
                                                    Systemzoom = TypeSystemZoom,
                                                    Coordinate = StringRead.Remove(0, MassCharData.Length + 2)
                                                });
                                            }
                                        }
                                        else
                                            if (StringRead.StartsWith(MassCharEndLevel))
                                            {
                                                // Same EndLevel rules as in the other sections.
                                                if (int.TryParse(StringRead.Remove(0, MassCharEndLevel.Length), out EndLevel))
                                                {
                                                    if (EndLevel < PaletteInfoArray.MaxPluginsZoom)
                                                    {
                                                        if (H.MaxMpLavel < EndLevel) H.MaxMpLavel = EndLevel;
                                                    }
                                                }
                                                else EndLevel = PaletteInfoArray.MaxPluginsZoom;
                                            }
                                            else
                                                if (StringRead.StartsWith(MassCharEND))
                                                {
                                                    break;
                                                }
                    }
                    // Emitted like the other kinds, once per level up to a usable EndLevel, into
                    // the point lists with no route data (-1, 0, -1, null).
                    for (int i = 0; i < MassStringCoordinateMP.Count; i++)
                    {
                        int MaxLevelTempVar = MassStringCoordinateMP[i].Systemzoom;
                        if (EndLevel < PaletteInfoArray.MaxPluginsZoom && MaxLevelTempVar < EndLevel)
                        {
                            for (; MaxLevelTempVar <= EndLevel; MaxLevelTempVar++)
                            {
                                CreationSingleObject(H, MassStringCoordinateMP[i].Coordinate, TypeGeoObject.POINTERS, PointersType, StrLabel, StrAllInfo, MaxLevelTempVar, CityIndex,
                                    false, geoSizeMap,
                                    -1, 0, -1, null,
                                    ClassInforStringPointers, ClassAllInforPointers, ClassIndexStringPointers);
                            }
                        }
                        else
                        {
                            CreationSingleObject(H, MassStringCoordinateMP[i].Coordinate, TypeGeoObject.POINTERS, PointersType, StrLabel, StrAllInfo, MaxLevelTempVar, CityIndex,
                                false, geoSizeMap,
                                -1, 0, -1, null,
                                ClassInforStringPointers, ClassAllInforPointers, ClassIndexStringPointers);
                        }
                    }
                    // Empties the buffer before the next section.
                    MassStringCoordinateMP.Clear();
                    continue;
                }

                // Parsed like [POI], but locations come from OriginD= lines and the section ends
                // at [END-RGN10].
                if (StringRead.StartsWith(MassCharRGN10))
                {
                    int EndLevel = PaletteInfoArray.MaxPluginsZoom;
                    int PointersType = 0;
                    int CityIndex = 0;

                    string StrLabel = "";
                    string StrAllInfo = "";
                    while (true)
                    {
                        StringRead = FileRead.ReadLine();
                        if (StringRead == null) break;
                        if (StringRead.StartsWith(MassCharType))
                        {
                            int.TryParse(StringRead.Remove(0, MassCharType.Length + 2), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out PointersType);
                        }
                        else
                            if (CityIndex == 0 && StringRead.StartsWith(MassCharCityIdx))
                            {
                                int.TryParse(StringRead.Remove(0, MassCharCityIdx.Length), out CityIndex);
                            }
                            else
                                if (StringRead.StartsWith(MassCharLabel))
                                {
                                    StrLabel = StringRead.Remove(0, MassCharLabel.Length);
                                }
                                else
                                    if (StringRead.StartsWith(MassCharHouseNumber) ||
                                        StringRead.StartsWith(MassCharStreetDesc) ||
                                        StringRead.StartsWith(MassCharText) ||
                                        StringRead.StartsWith(MassCharExtDbIdx))//**1.3.0.3 все остальные параметры
                                    {
                                        // Same attribute joining as in [POI], HouseNumber
                                        // included.
                                        StrAllInfo = StrAllInfo + StringRead + MassCharEND;
                                    }
                                    else
                                        if (StringRead.StartsWith(MassCharOrigin))
                                        {
                                            // The level is the digit after 'Origin', and the
                                            // stored text is what follows 'OriginD='.
                                            int TypeSystemZoom = StringRead[MassCharOrigin.Length] - '0';
                                            if (TypeSystemZoom >= 0 && TypeSystemZoom < PaletteInfoArray.MaxPluginsZoom)
                                            {
                                                if (TypeSystemZoom < H.MinMpLavel) H.MinMpLavel = TypeSystemZoom;
                                                if (TypeSystemZoom > H.MaxMpLavel) H.MaxMpLavel = TypeSystemZoom;
                                                MassStringCoordinateMP.Add(new DataHoles
                                                {
                                                    Systemzoom = TypeSystemZoom,
                                                    Coordinate = StringRead.Remove(0, MassCharOrigin.Length + 2)
                                                });
                                            }
                                        }
                                        else
                                            if (StringRead.StartsWith(MassCharEndLevel))
                                            {
                                                if (int.TryParse(StringRead.Remove(0, MassCharEndLevel.Length), out EndLevel))
                                                {
                                                    if (EndLevel < PaletteInfoArray.MaxPluginsZoom)
                                                    {
                                                        if (H.MaxMpLavel < EndLevel) H.MaxMpLavel = EndLevel;
                                                    }
                                                }
                                                else EndLevel = PaletteInfoArray.MaxPluginsZoom;
                                            }
                                            else
                                                if (StringRead.StartsWith(MassCharENDRGN10))
                                                {
                                                    break;
                                                }
                    }
                    // Same per-level emission as [POI], into the point lists.
                    for (int i = 0; i < MassStringCoordinateMP.Count; i++)
                    {
                        int MaxLevelTempVar = MassStringCoordinateMP[i].Systemzoom;
                        if (EndLevel < PaletteInfoArray.MaxPluginsZoom && MaxLevelTempVar < EndLevel)
                        {
                            for (; MaxLevelTempVar <= EndLevel; MaxLevelTempVar++)
                            {
                                CreationSingleObject(H, MassStringCoordinateMP[i].Coordinate, TypeGeoObject.POINTERS, PointersType, StrLabel, StrAllInfo, MaxLevelTempVar, CityIndex,
                                    false, geoSizeMap,
                                    -1, 0, -1, null,
                                    ClassInforStringPointers, ClassAllInforPointers, ClassIndexStringPointers);
                            }
                        }
                        else
                        {
                            CreationSingleObject(H, MassStringCoordinateMP[i].Coordinate, TypeGeoObject.POINTERS, PointersType, StrLabel, StrAllInfo, MaxLevelTempVar, CityIndex,
                                false, geoSizeMap,
                                -1, 0, -1, null,
                                ClassInforStringPointers, ClassAllInforPointers, ClassIndexStringPointers);
                        }
                    }
                    // Empties the buffer before the next section.
                    MassStringCoordinateMP.Clear();
                    continue;
                }
            }
            // Closing the reader also closes the stream it wraps, so the caller's stream cannot be
            // read again after this method returns.
            FileRead.Close();
            // These map-wide steps run only after every object has been created. The extremes
            // gathered in geoSizeMap set the boundaries, then GetMaxCoefficient and
            // InitializeCoefficientsArrays(2.0) run in that order.
            H.SettingBoundariesMap(geoSizeMap.Xmax, geoSizeMap.Ymax, geoSizeMap.Xmin, geoSizeMap.Ymin);
            H.GetMaxCoefficient();
            H.InitializeCoefficientsArrays(2.0);

            // Empty tables are stored as null rather than as empty arrays, so readers of NameSity,
            // NameRegions, NameCountry and IntTraffPoints must check for null. Each link array is
            // set or nulled together with its name array.
            if (NameSoty.Count > 0)
            {
                H.NameSity = NameSoty.ToArray();
                H.IndexSityInRegions = IndexSotyRegion.ToArray();
            }
            else
            {
                H.NameSity = null;
                H.IndexSityInRegions = null;
            }
            if (NameRegions.Count > 0)
            {
                // The region link array has the same length as the region names, because every
                // Region line adds to both lists.
                H.NameRegions = NameRegions.ToArray();
                H.IndexRegionInCountries = IndexRegionsCountry.ToArray();
            }
            else
            {
                H.NameRegions = null;
                H.IndexRegionInCountries = null;
            }
            if (NameCountry.Count > 0)
                H.NameCountry = NameCountry.ToArray();
            else
                H.NameCountry = null;

            // Traffic points are stored flat, three integers per TraffPoints line.
            if (IntTraffPoints.Count > 0)
                H.IntTraffPoints = IntTraffPoints.ToArray();
            else
                H.IntTraffPoints = null;

            // The same null-for-empty rule applies to every level and kind, so a level with no
            // objects of a kind gets null.
            for (int i = 0; i < PaletteInfoArray.MaxPluginsZoom; i++)
            {
                if (ClassIndexStringPolygone[i].Count > 0)
                    H.IntArrayPolygone[i] = ClassIndexStringPolygone[i].ToArray();
                else H.IntArrayPolygone[i] = null;

                if (ClassIndexStringPolyline[i].Count > 0)
                    H.IntArrayPolyline[i] = ClassIndexStringPolyline[i].ToArray();
                else H.IntArrayPolyline[i] = null;

                if (ClassIndexStringPointers[i].Count > 0)
                    H.IntArrayPointers[i] = ClassIndexStringPointers[i].ToArray();
                else H.IntArrayPointers[i] = null;

                // StringArray and AllInfArray of each kind are set or nulled together, based only
                // on the Infor list's count.
                if (ClassInforStringPolygone[i].Count > 0)
                {
                    H.StringArrayPolygone[i] = ClassInforStringPolygone[i].ToArray();
                    H.AllInfArrayPolygone[i] = ClassAllInforPolygone[i].ToArray();
                }
                else
                {
                    H.StringArrayPolygone[i] = null;
                    H.AllInfArrayPolygone[i] = null;
                }
                if (ClassInforStringPolyline[i].Count > 0)
                {
                    H.StringArrayPolyline[i] = ClassInforStringPolyline[i].ToArray();
                    H.AllInfArrayPolyline[i] = ClassAllInforPolyline[i].ToArray();
                }
                else
                {
                    H.StringArrayPolyline[i] = null;
                    H.AllInfArrayPolyline[i] = null;
                }
                if (ClassInforStringPointers[i].Count > 0)
                {
                    H.StringArrayPointers[i] = ClassInforStringPointers[i].ToArray();
                    H.AllInfArrayPointers[i] = ClassAllInforPointers[i].ToArray();
                }
                else
                {
                    H.StringArrayPointers[i] = null;
                    H.AllInfArrayPointers[i] = null;
                }
            }
            // This is the method's only exit, so it reports success whenever the stream has been
            // read to its end.
            return true;
        }

        #endregion
        //------------------------------------------------------------------------------------
        //Еще одна точка входа формирования карты
        //------------------------------------------------------------------------------------
        #region//Вход: Название тайла. Выход: готовая карта, к которой можно обращаться
        public override VectorMap CreateMap(string lpMapFileName, bool fPriorityMp)
        {
            // Opens the file for reading (other readers are allowed) and builds the map from the
            // stream. It then looks beside the file for an Atlas folder holding a subfolder named
            // after the file without its extension; for 'maps/town.mp' that is 'maps/Atlas/town'.
            try
            {
                //Чтение из файла (Важно: ниже идёт разбор пути к привязанным тайлам) 
                Stream mem = new FileStream(lpMapFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                VectorMap H = CreateMap(mem, fPriorityMp);
                mem.Close();
                // Path of the attached tile folder, built from the map file's directory and its
                // name without extension.
                string Atlas = Path.Combine(Path.GetDirectoryName(lpMapFileName), "Atlas", Path.GetFileNameWithoutExtension(lpMapFileName));
                if (Directory.Exists(Atlas))
                {
                    // AddAtlas's result replaces the map built from the file.
                    H = AddAtlas(Atlas, H, fPriorityMp);
                }
                // Called with the original file path after any atlas merge.
                SetConnectSqlite(lpMapFileName, H);
                return H;
            }
            catch
            {
                // Rethrows the original exception unchanged, keeping its stack trace.
                throw;
            }
        }
        #endregion

        #region//Открытие указанного файла-карты формата "mp"

        /// <summary>
        /// Чтение из потока и создание карт и меню навигации. 
        /// </summary>
        /// <param name="str">Поток, на вход потоку можно дать 
        /// как FileStream, так и MemoryStream</param>
        /// <param name="fPriorityMp">Приоритет масштабов для объектов</param>
        /// <returns>Внутриигровое представление карты, NULL - при неудаче</returns>
        public override VectorMap CreateMap(Stream str, bool fPriorityMp)
        {
            //Создаём внутриигровое представление карты тут же присваивая ей данные, прочитанные из файла
            VectorMap H = new VectorMap();
            //Создаём внутриигровое представление карты
            if (OpenMpFile(str, H))
            {
                /* В случае удачи отдаём функции, указанной пользователем
                 * то, что у нас вышло. Вся карта от типа mp,
                 * а объект класса VectorMap лишь прослойка
                 */
                if (fPriorityMp && H != null)
                    H.ChangePriority();
            }
            else
            {
                // A failed open yields null instead of a partly built map. ChangePriority runs
                // only for a successful open when fPriorityMp is set.
                H = null;
            }
            // Null means OpenMpFile reported failure; exceptions from reading pass through to the
            // caller.
            return H;
        }
        #endregion

        #region//Переделка карт из одного формата в формат "mp"
        public override bool SaveMap(VectorMap H, string lpMapFileName, Graph graph, string PutKeyBin, bool IsEncrypt)
        {
            // Saving is handled entirely by BaseLoader; this override adds nothing.
            return base.SaveMap(H, lpMapFileName, graph, PutKeyBin, IsEncrypt);
        }
        #endregion

        /// <summary>
        /// One buffered coordinate line of the object currently being read.
        /// </summary>
        private class DataHoles
        {
            /// <summary>
            /// True for each ring after the first one at the same zoom level within a polygon;
            /// polylines and points never set it.
            /// </summary>
            internal bool Vntr;
            /// <summary>
            /// Zoom level taken from the digit in DataD= or OriginD=, always from 0 to
            /// MaxPluginsZoom-1.
            /// </summary>
            internal int Systemzoom;
            /// <summary>
            /// The text after 'DataD=' or 'OriginD=', handed unparsed to CreationSingleObject.
            /// </summary>
            internal string Coordinate;
        }
    }
}
