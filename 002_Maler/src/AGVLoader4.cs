/*
 * Reads a binary vector map from a stream into a VectorMapAbstract. It parses an 840-byte header
 * of counts, bounds and flags, checks that header against the stream length, then reads the body
 * level by level. The header reads and the body reads share one running offset, indexArray. It
 * starts at 12, is moved past the header to 840, and is then passed through every string and int
 * array read, so each block begins where the previous one ended. Opening by file path also
 * attaches an Atlas subfolder when one exists, plus a SQLite connection; saving is left to the
 * base loader.
 */
namespace Maler
{
    using GeoClasses;
    using System;
    using System.Data; // для работы с БД
    using System.Data.SQLite; // для работы с БД
    using System.IO;


    /// <summary>
    /// Loader for the format whose first header int equals 24233; for any other value CreateMap
    /// returns null.
    /// </summary>
    public class AGVLoader4 : BaseLoader
    {
        /// <summary>
        /// True when value lies in the range 0 to max inclusive, so a negative count read from a
        /// damaged header fails here.
        /// </summary>
        private static bool CountInRange(int value, long max)
        {
            return value >= 0 && value <= max;
        }

        /// <summary>
        /// Rejects header counts that could not fit in a stream of the given length, before any
        /// array is sized from them. Int counts are compared with length / 4, since each int takes
        /// four bytes, and string counts with the byte length; for a 4000-byte stream the limits
        /// are 1000 ints and 4000 string entries. MaxMpLavel must be below 10 because levels are
        /// indexed 0 to 9 here and in the body loop, and i7 is the int length of the graph block.
        /// </summary>
        private static bool HeaderFitsStream(VectorMapAbstract H, int i7, long length)
        {
            long words = length / 4;
            if (H.MaxMpLavel >= 10 || i7 > words) return false;
            if (!CountInRange(H.CountNameSity, length) || !CountInRange(H.CountNameCountry, length) || !CountInRange(H.CountNameRegions, length) || !CountInRange(H.CountIntTraffPoints, words)) return false;
            // All ten levels are checked, not just those up to MaxMpLavel, so a garbage count on
            // an unused level also rejects the file.
            for (int level = 0; level < 10; level++)
            {
                if (!CountInRange(H.CounterIntMassPolygone[level], words) || !CountInRange(H.CounterIntMassPolyline[level], words) || !CountInRange(H.CounterIntMassPointers[level], words) || !CountInRange(H.CountBoundaryMaps[level], words)) return false;
                if (!CountInRange(H.CounterStringPolygone[level], length) || !CountInRange(H.CounterStringPolyline[level], length) || !CountInRange(H.CounterStringPointers[level], length)) return false;
            }
            return true;
        }
        /// <summary>
        /// Fills H from the stream and returns true only when the signature, the size checks,
        /// InitMass and CheckingIntegrityFormat all pass; when it returns false, H may hold partly
        /// read data.
        /// </summary>
        private bool OpenAgvFileMap(Stream stream, VectorMapAbstract H)
        {
            int level;
            int i1, i2, i3, i4, i5, i6;
            byte[] array = new byte[840];

            // Counters are zeroed first so that H holds zero counts if the header is rejected; a
            // MaxNodeId of -1 marks that no node id was read.
            for (level = 0; level < 10; level++)
            {
                H.CounterStringPolygone[level] = 0;
                H.CounterStringPolyline[level] = 0;
                H.CounterStringPointers[level] = 0;
                H.CounterIntMassPolygone[level] = 0;
                H.CounterIntMassPolyline[level] = 0;
                H.CounterIntMassPointers[level] = 0;
                H.CountBoundaryMaps[level] = 0;
            }
            H.MaxNodeId = -1;
            // A stream of 840 bytes or less cannot hold a header plus any body, so it is rejected.
            if (stream.Length > 840)
            {
                stream.Position = 0;
                stream.Read(array, 0, array.Length);
                // Only a header whose first int equals 24233 is parsed; bytes 4 to 11 are not
                // read, and parsing starts at offset 12.
                if (BitConverter.ToInt32(array, 0) == 24233)
                {
                    H.SecureFormat = false;
                    int[] IntMassCharPolygone = new int[10];
                    int[] IntMassCharPolyline = new int[10];
                    int[] IntMassCharPointers = new int[10];
                    int[] MassStringCountPolygone = new int[10];
                    int[] MassStringCountPolyline = new int[10];
                    int[] MassStringCountPointers = new int[10];

                    // The order of these calls is the header layout: each call gets indexArray by
                    // ref and reads from where the previous one left it, so swapping two lines
                    // would shift every later field.
                    int indexArray = 12;
                    FunctionCounterArrayLevel(H.CounterIntMassPolygone, array, ref indexArray);
                    FunctionCounterArrayLevel(H.CounterIntMassPolyline, array, ref indexArray);
                    FunctionCounterArrayLevel(H.CounterIntMassPointers, array, ref indexArray);
                    FunctionCounterArrayLevel(H.CounterStringPolygone, array, ref indexArray);
                    FunctionCounterArrayLevel(H.CounterStringPolyline, array, ref indexArray);
                    FunctionCounterArrayLevel(H.CounterStringPointers, array, ref indexArray);
                    FunctionCounterArrayLevel(H.CountBoundaryMaps, array, ref indexArray);

                    // These six arrays are local and carry per-level sizes that are used only when
                    // reading the string blocks below.
                    FunctionCounterArrayLevel(IntMassCharPolygone, array, ref indexArray);
                    FunctionCounterArrayLevel(MassStringCountPolygone, array, ref indexArray);
                    FunctionCounterArrayLevel(IntMassCharPolyline, array, ref indexArray);
                    FunctionCounterArrayLevel(MassStringCountPolyline, array, ref indexArray);
                    FunctionCounterArrayLevel(MassStringCountPointers, array, ref indexArray);
                    FunctionCounterArrayLevel(IntMassCharPointers, array, ref indexArray);

                    H.MinMpLavel = BitConverter.ToInt32(array, indexArray);
                    indexArray += 4;
                    H.MaxMpLavel = BitConverter.ToInt32(array, indexArray);
                    indexArray += 4;

                    // Coordinates are stored as ints scaled by 10,000,000, so a stored 557558000
                    // becomes 55.7558.
                    H.HandleInXmax = (double)BitConverter.ToInt32(array, indexArray) / 10000000.0;
                    indexArray += 4;
                    H.HandleInYmax = (double)BitConverter.ToInt32(array, indexArray) / 10000000.0;
                    indexArray += 4;
                    H.HandleInXmin = (double)BitConverter.ToInt32(array, indexArray) / 10000000.0;
                    indexArray += 4;
                    H.HandleInYmin = (double)BitConverter.ToInt32(array, indexArray) / 10000000.0;
                    indexArray += 4;
                    H.HandleCentrX = (double)BitConverter.ToInt32(array, indexArray) / 10000000.0;
                    indexArray += 4;
                    H.HandleCentrY = (double)BitConverter.ToInt32(array, indexArray) / 10000000.0;
                    indexArray += 4;
                    // i1, i2 and i3 are used only in the consistency check below, where i1 must
                    // equal the sum of the three level-0 int counts.
                    i1 = BitConverter.ToInt32(array, indexArray);
                    indexArray += 4;
                    i2 = BitConverter.ToInt32(array, indexArray);
                    indexArray += 4;
                    i3 = BitConverter.ToInt32(array, indexArray);
                    indexArray += 4;
                    H.CoefficientMass = BitConverter.ToInt32(array, indexArray);
                    indexArray += 4;

                    H.ProjectionMercatorFlag = (MapProjection)BitConverter.ToInt32(array, indexArray);
                    indexArray += 4;
                    H.NumberOfLayers = BitConverter.ToInt32(array, indexArray);
                    indexArray += 4;

                    // i4, i5 and i6 are later passed as the size arguments for the city, country
                    // and region name reads.
                    H.CountNameSity = BitConverter.ToInt32(array, indexArray);
                    indexArray += 4;
                    i4 = BitConverter.ToInt32(array, indexArray);
                    indexArray += 4;
                    H.CountIntTraffPoints = BitConverter.ToInt32(array, indexArray);
                    indexArray += 4;
                    H.MaxNodeId = BitConverter.ToInt32(array, indexArray);
                    indexArray += 4;
                    H.CountNameCountry = BitConverter.ToInt32(array, indexArray);
                    indexArray += 4;
                    i5 = BitConverter.ToInt32(array, indexArray);
                    indexArray += 4;
                    H.CountNameRegions = BitConverter.ToInt32(array, indexArray);
                    indexArray += 4;
                    i6 = BitConverter.ToInt32(array, indexArray);
                    indexArray += 4;

                    // i7 is the int length of the optional graph block that is read after the
                    // levels.
                    int i7 = BitConverter.ToInt32(array, indexArray);
                    indexArray += 4;

                    while (indexArray < 840) indexArray += 4; // Дошли до 840 байт заголовка.


                    // The header buffer is no longer needed; the coefficient arrays are set up
                    // with factor 2.0 before the body is read.
                    array = null;
                    H.InitializeCoefficientsArrays(2.0);
                    // One cipher instance is shared by every string array read below.
                    GOSTAlgorithm EncryptOrganization = new GOSTAlgorithm(new uint[]{0x00000000u, 0x00000000u}, new uint[]{0x00000000u, 0x00000000u, 0x00000000u, 0x00000000u, 0x00000000u, 0x00000000u, 0x00000000u, 0x00000000u});
                    // The checks run left to right and stop at the first failure, so
                    // InitMass(true) is reached only when the counts pass HeaderFitsStream, i1
                    // matches, and the stream is longer than i2 + i3 plus the level-0 int bytes
                    // and string counts. For example, with i2 = 100, i3 = 50, level-0 int counts
                    // 10, 20 and 5, and string counts 3, 4 and 2, the stream must exceed 150 + 140
                    // + 9 = 299 bytes.
                    if (HeaderFitsStream(H, i7, stream.Length) && i1 == H.CounterIntMassPolygone[0] + H.CounterIntMassPolyline[0] + H.CounterIntMassPointers[0] && stream.Length > (i2 + i3) + H.CounterIntMassPolygone[0] * 4 + H.CounterIntMassPolyline[0] * 4 + H.CounterIntMassPointers[0] * 4 + H.CounterStringPolygone[0] + H.CounterStringPolyline[0] + H.CounterStringPointers[0] && H.InitMass(true))
                    {
                        // From here on, indexArray is the stream offset, starting at 840. The map
                        // name line and the rights line come first, then the country, region and
                        // city blocks in this fixed order, with each region and city block
                        // followed by its index array.
                        indexArray = ReadOneLineAndDecryptionUnicode(stream, out H.NameMapMpRead, indexArray);
                        indexArray = ReadOneLineAndDecryptionUnicode(stream, out H.PravaMpRead, indexArray);
                        ReadArrayStringsAndDecryption_Unicode(stream, H.NameCountry, H.CountNameCountry, i5, ref indexArray, EncryptOrganization);
                        ReadArrayStringsAndDecryption_Unicode(stream, H.NameRegions, H.CountNameRegions, i6, ref indexArray, EncryptOrganization);
                        indexArray = ReadArrayInt(stream, H.IndexRegionInCountries, 0, H.CountNameRegions, indexArray);
                        ReadArrayStringsAndDecryption_Unicode(stream, H.NameSity, H.CountNameSity, i4, ref indexArray, EncryptOrganization);
                        indexArray = ReadArrayInt(stream, H.IndexSityInRegions, 0, H.CountNameSity, indexArray);
                        // MassNumberOfLayers always takes ten ints, whatever NumberOfLayers says.
                        indexArray = ReadArrayInt(stream, H.MassNumberOfLayers, 0, 10, indexArray);
                        indexArray = ReadArrayInt(stream, H.IntTraffPoints, 0, H.CountIntTraffPoints, indexArray);

                        // i2 is reused as the level counter, and levels 0 through MaxMpLavel are
                        // read inclusive. Each level holds its boundaries, then the polygon,
                        // polyline and point blocks, each as names, info strings and coordinates.
                        for (i2 = 0; i2 <= H.MaxMpLavel; i2++)
                        {
                            if (H.SecureFormat) break; // Защищенные карты не проверяем.
                            indexArray = ReadArrayInt(stream, H.MassBoundaryMaps[i2], 0, H.CountBoundaryMaps[i2], indexArray);

                            // A failed string read ends the level loop, but the graph block and
                            // the integrity check still run, so CheckingIntegrityFormat decides
                            // whether a partial body is accepted.
                            if (!ReadArrayStringsAndDecryption_Unicode(stream, H.StringArrayPolygone[i2], H.CounterStringPolygone[i2], IntMassCharPolygone[i2], ref indexArray, EncryptOrganization)) break;

                            if (!ReadArrayStringsAndDecryption_Unicode(stream, H.AllInfArrayPolygone[i2], H.CounterStringPolygone[i2], MassStringCountPolygone[i2], ref indexArray, EncryptOrganization)) break;

                            indexArray = ReadArrayInt(stream, H.IntArrayPolygone[i2], 0, H.CounterIntMassPolygone[i2], indexArray);

                            if (!ReadArrayStringsAndDecryption_Unicode(stream, H.StringArrayPolyline[i2], H.CounterStringPolyline[i2], IntMassCharPolyline[i2], ref indexArray, EncryptOrganization)) break;

                            if (!ReadArrayStringsAndDecryption_Unicode(stream, H.AllInfArrayPolyline[i2], H.CounterStringPolyline[i2], MassStringCountPolyline[i2], ref indexArray, EncryptOrganization)) break;

                            indexArray = ReadArrayInt(stream, H.IntArrayPolyline[i2], 0, H.CounterIntMassPolyline[i2], indexArray);

                            if (!ReadArrayStringsAndDecryption_Unicode(stream, H.StringArrayPointers[i2], H.CounterStringPointers[i2], MassStringCountPointers[i2], ref indexArray, EncryptOrganization)) break;

                            if (!ReadArrayStringsAndDecryption_Unicode(stream, H.AllInfArrayPointers[i2], H.CounterStringPointers[i2], IntMassCharPointers[i2], ref indexArray, EncryptOrganization)) break;

                            indexArray = ReadArrayInt(stream, H.IntArrayPointers[i2], 0, H.CounterIntMassPointers[i2], indexArray);
                        }
                        // The graph is optional: a read, parse or load failure leaves insidegraph
                        // null without failing the map.
                        if (i7 > 0)
                        {
                            try
                            {
                                var insidearray = new int[i7];
                                indexArray = ReadArrayInt(stream, insidearray, 0, i7, indexArray);
                                H.insidegraph = new Graph(false);
                                if (!H.insidegraph.LoadIntToGraph(insidearray))
                                {
                                    H.insidegraph = null;
                                }
                                insidearray = null;
                            }
                            catch
                            {
                                H.insidegraph = null;
                            }
                        }
                        // The map is accepted only if CheckingIntegrityFormat(false) passes, after
                        // which the zoom array is built.
                        H.SecureFormatMein = false;
                        if (H.CheckingIntegrityFormat(false))
                        {
                            H.InitZoomArray();
                            return true;
                        }
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// Opens the file read-only with shared read and parses it. For a path such as
        /// maps/city.agv it then looks for maps/Atlas/city and merges that folder through AddAtlas
        /// when it exists; SetConnectSqlite is then given the path and the map. The catch rethrows,
        /// so callers see file errors unchanged.
        /// </summary>
        public override VectorMap CreateMap(string lpMapFileName, bool fPriorityMp)
        {
            try
            {
                Stream str = new FileStream(lpMapFileName, FileMode.Open, FileAccess.Read, FileShare.Read);

                VectorMap VM = this.CreateMap(str, fPriorityMp);

                str.Close();

                string atlas_dir = Path.Combine(Path.GetDirectoryName(lpMapFileName), "Atlas", Path.GetFileNameWithoutExtension(lpMapFileName));


                if (Directory.Exists(atlas_dir))
                {
                    VM = BaseLoader.AddAtlas(atlas_dir, VM, fPriorityMp);
                }

                SetConnectSqlite(lpMapFileName, VM);

                return VM;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns a new map, or null when the stream is not a valid map of this format.
        /// </summary>
        public override VectorMap CreateMap(System.IO.Stream str, bool fPriorityMp)
        {
            VectorMap H = new VectorMap();
            if (this.OpenAgvFileMap(str, H))
            {
                return H;
            }
            return null;
        }

        /// <summary>
        /// Saving is done by BaseLoader with the same arguments.
        /// </summary>
        public override bool SaveMap(VectorMap H, string lpMapFileName, Graph graph, string PutKeyBin, bool IsEncrypt)
        {
            return base.SaveMap(H, lpMapFileName, graph, PutKeyBin, IsEncrypt);

        }


    }
}
