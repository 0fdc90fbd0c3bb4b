/*
 * Parses three binary map layouts into a VectorMap, one loader class per layout, and each class
 * opens the stream, checks it and hands the filled map back through CreateMap. Each OpenAgvFileMap
 * reads a fixed-size header into a buffer and compares its first Int32 with a layout constant. It
 * then reads per-level counter tables and scalar fields, checks them against the stream length,
 * and sizes the map's arrays through InitMass. Finally it reads the name strings, layer table and
 * each level's boundary, polygon, polyline and point blocks in a fixed order, runs the three
 * format converters and accepts the map only if CheckingIntegrityFormat passes.
 */
using System;
using System.IO;
using GeoClasses;
using Maler;

namespace Maler
{
	/// <summary>
	/// Reads the layout with the 640-byte header, whose strings are read with
	/// ReadOneLineAndDecryption1251 and ReadArrayLineAndDecryptionMask_1251, and which has no
	/// city-name block.
	/// </summary>
	public class AGVLoader1 : BaseLoader
	{
		/// <summary>
		/// Функция проверки правильности считывания файла
		/// </summary>
		/// <returns>true - файл считан нормально, false - произошла ошибка при чтении</returns>
		private bool OpenAgvFileMap(Stream stream, VectorMapAbstract H)
		{
			// Returns true only after every check and read below succeeds; any failed condition
			// falls through to the single return false, leaving H partly filled.
			int i;
			int j;
			// Counters for all ten levels are zeroed first, so a rejected header leaves no values
			// from an earlier load in these tables.
			for (i = 0; i < 10; i++)
			{
				H.CounterStringPolygone[i] = 0;
				H.CounterStringPolyline[i] = 0;
				H.CounterStringPointers[i] = 0;
				H.CounterIntMassPolygone[i] = 0;
				H.CounterIntMassPolyline[i] = 0;
				H.CounterIntMassPointers[i] = 0;
				H.CountBoundaryMaps[i] = 0;
			}
			H.MaxNodeId = -1;

			// The file must be strictly longer than the header; a stream of exactly 640 bytes is
			// rejected.
			if (stream.Length > 640)
			{
				byte[] buffer = new byte[640];
				// Rewinding makes the header read independent of where the caller left the stream.
				stream.Position = 0;
				stream.Read(buffer, 0, buffer.Length);
			
				// Only a first Int32 equal to this constant selects this layout; any other value
				// returns false.
				if (BitConverter.ToInt32(buffer, 0) == 62891)
				{

					//действия для 62891 формата
					int[] Extension1 = new int[10];
					// Extension1 and Extension2 hold extra polygon integer and string counts per
					// level, kept apart from the base counters so base and extra blocks can be
					// read separately.
					int[] Extension2 = new int[10];
					H.SecureFormat = false;

					// The counter tables start at byte 12 and are read back to back in exactly
					// this order, each call advancing index.
					int index = 12;
					FunctionCounterArrayLevel(H.CounterIntMassPolygone, buffer, ref index);
					FunctionCounterArrayLevel(Extension1, buffer, ref index);
					FunctionCounterArrayLevel(H.CounterIntMassPolyline, buffer, ref index);
					FunctionCounterArrayLevel(H.CounterIntMassPointers, buffer, ref index);
					FunctionCounterArrayLevel(H.CounterStringPolygone, buffer, ref index);
					FunctionCounterArrayLevel(Extension2, buffer, ref index);
					FunctionCounterArrayLevel(H.CounterStringPolyline, buffer, ref index);
					FunctionCounterArrayLevel(H.CounterStringPointers, buffer, ref index);
					FunctionCounterArrayLevel(H.CountBoundaryMaps, buffer, ref index);

						// The scalar fields sit at a fixed offset, so index is reassigned here no
						// matter where the counter reads ended.
						index = 572;
						H.MinMpLavel = BitConverter.ToInt32(buffer, index);
						index += 4;
						H.MaxMpLavel = BitConverter.ToInt32(buffer, index);
						index += 4;

						// Coordinates are stored as integers scaled by 10^7; a stored 375000000
						// becomes 37.5.
						H.HandleInXmax = BitConverter.ToInt32(buffer, index) / 1e7;
						index += 4;
						H.HandleInYmax = BitConverter.ToInt32(buffer, index) / 1e7;
						index += 4;
						H.HandleInXmin = BitConverter.ToInt32(buffer, index) / 1e7;
						index += 4;
						H.HandleInYmin = BitConverter.ToInt32(buffer, index) / 1e7;
						index += 4;

						H.HandleCentrX = BitConverter.ToInt32(buffer, index) / 1e7;
						index += 4;
						H.HandleCentrY = BitConverter.ToInt32(buffer, index) / 1e7;
						index += 4;

						// nLenDataBlock, nLenFile and nCRC16 are only used in the validation
						// condition below and are not stored on H.
						int nLenDataBlock = BitConverter.ToInt32(buffer, index);
						index += 4;

						int nLenFile = BitConverter.ToInt32(buffer, index);
						index += 4;

						int nCRC16 = BitConverter.ToInt32(buffer, index);
						index += 4;

						H.CoefficientMass = BitConverter.ToInt32(buffer, index);
						index += 4;


						// The raw Int32 is cast to MapProjection without a range check.
						H.ProjectionMercatorFlag = (MapProjection)BitConverter.ToInt32(buffer, index);
						index += 4;
						H.NumberOfLayers = BitConverter.ToInt32(buffer, index);
						index += 4;
						// This layout has no city, region, country or traffic-point blocks, so
						// their counts are zeroed.
						H.CountNameSity = 0;
						H.CountNameRegions = 0; 
						H.CountNameCountry = 0; 
						H.CountIntTraffPoints = 0; 
						// The three skipped fields move index from 628 to 640, exactly the header
						// size; that value is what the first string read receives.
						index += 4;
						index += 4;
						index += 4;

					buffer = null;

					// Called with 2.0 before InitMass, in the same place in all three loaders.
					H.InitializeCoefficientsArrays(2.0);

					// Per-level arrays have ten entries, so MaxMpLavel must be below 10. The
					// level-0 integer counts must add up to nLenDataBlock; for counts 100, 20, 50
					// and 30 it must be 200. The stream must also be longer than nLenFile plus
					// nCRC16 plus four bytes per level-0 integer plus the level-0 string counts.
					if (H.MaxMpLavel < 10
					&& CountersInRange(stream.Length, H.CounterIntMassPolygone, Extension1, H.CounterIntMassPolyline, H.CounterIntMassPointers, H.CounterStringPolygone, Extension2, H.CounterStringPolyline, H.CounterStringPointers, H.CountBoundaryMaps)
					&& nLenDataBlock == (H.CounterIntMassPolygone[0] + Extension1[0] + H.CounterIntMassPolyline[0] + H.CounterIntMassPointers[0])
					&& (stream.Length > (nLenFile + nCRC16 + H.CounterIntMassPolygone[0] * 4 + Extension1[0] * 4 + H.CounterIntMassPolyline[0] * 4 + H.CounterIntMassPointers[0] * 4 + (H.CounterStringPolygone[0] + Extension2[0]) + H.CounterStringPolyline[0] + H.CounterStringPointers[0])))
					{
						// While InitMass runs, the polygon counters hold base plus extension
						// totals, for example 100 plus 20 gives 120 integers.
						for (i = 0; i < 10; i++)
						{
							H.CounterIntMassPolygone[i] += Extension1[i];
							H.CounterStringPolygone[i] += Extension2[i];
						}
						if (H.InitMass(true))
						{
							// The extensions are taken back out so the base blocks below are read
							// with base counts only. Levels above MaxMpLavel keep these base-only
							// counts, since only the read loop adds the extensions back.
							for (i = 0; i < 10; i++)
							{
								H.CounterIntMassPolygone[i] -= Extension1[i];
								H.CounterStringPolygone[i] -= Extension2[i];
							}
				
							// index flows through every reader: each call gets the current value
							// and returns the updated one, so the call order must match the file
							// order exactly.
							index = ReadOneLineAndDecryption1251(stream, out H.NameMapMpRead, index);
							index = ReadOneLineAndDecryption1251(stream, out H.PravaMpRead, index);

							// The layer table always has ten Int32 entries, whatever MaxMpLavel
							// is.
							index = ReadArrayInt(stream, H.MassNumberOfLayers, 0, 10, index);
							i = 0;
							// Levels 0 through MaxMpLavel inclusive are read, so MaxMpLavel 3
							// reads four levels.
							while (i <= H.MaxMpLavel)
							{
								// The loop stops early if SecureFormat becomes true; it was set
								// false above.
								if (H.SecureFormat)
								{
									break;
								}
								index = ReadArrayInt(stream, H.MassBoundaryMaps[i], 0, H.CountBoundaryMaps[i], index);
								index = ReadArrayLineAndDecryptionMask_1251(stream, H.StringArrayPolygone[i], 0, H.CounterStringPolygone[i], index);
								// Base polygons have no extra-info strings in this layout, so
								// their AllInf entries are filled with empty strings.
								for (j = 0; j < H.CounterStringPolygone[i]; j++)
								{
									H.AllInfArrayPolygone[i][j] = "";
								}
								index = ReadArrayInt(stream, H.IntArrayPolygone[i], 0, H.CounterIntMassPolygone[i], index);
								// Extension strings and integers are appended after the base
								// entries, starting at the base count; with 100 base integers and
								// Extension1 of 20 they fill slots 100 to 119.
								index = ReadArrayLineAndDecryptionMask_1251(stream, H.StringArrayPolygone[i], H.CounterStringPolygone[i], Extension2[i], index);
								index = ReadArrayLineAndDecryptionMask_1251(stream, H.AllInfArrayPolygone[i], H.CounterStringPolygone[i], Extension2[i], index);
								index = ReadArrayInt(stream, H.IntArrayPolygone[i], H.CounterIntMassPolygone[i], Extension1[i], index);
								// Only after both extension blocks are read does the counter
								// become the combined total that later code sees.
								H.CounterIntMassPolygone[i] += Extension1[i];
								H.CounterStringPolygone[i] += Extension2[i];

								// Polyline and point blocks have no extensions; their AllInf
								// entries are also set to empty strings.
								index = ReadArrayLineAndDecryptionMask_1251(stream, H.StringArrayPolyline[i], 0, H.CounterStringPolyline[i], index);
								for (j = 0; j < H.CounterStringPolyline[i]; j++)
								{
									H.AllInfArrayPolyline[i][j] = "";
								}
								index = ReadArrayInt(stream, H.IntArrayPolyline[i], 0, H.CounterIntMassPolyline[i], index);
								index = ReadArrayLineAndDecryptionMask_1251(stream, H.StringArrayPointers[i], 0, H.CounterStringPointers[i], index);
								for (j = 0; j < H.CounterStringPointers[i]; j++)
								{
									H.AllInfArrayPointers[i][j] = "";
								}
								index = ReadArrayInt(stream, H.IntArrayPointers[i], 0, H.CounterIntMassPointers[i], index);
								i++;
							}
							// The three converters and the integrity check run only once all
							// levels have been read.
							H.SecureFormatMein = false;
							FormatConverterLine(H);
							FormatConverterPolygone(H);
							FormatConverterPointers(H);
							// InitZoomArray runs only when the integrity check passes; otherwise
							// the method returns false.
							if (H.CheckingIntegrityFormat(false))
							{
								H.InitZoomArray();
								return true;
							}
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Opens the file read-only while allowing other readers, parses it and closes it before
		/// looking for the atlas folder. Any exception is rethrown unchanged.
		/// </summary>
		public override VectorMap CreateMap(string lpMapFileName, bool fPriorityMp)
		{
			try
			{
				Stream sr = new FileStream(lpMapFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
				VectorMap result = CreateMap(sr, fPriorityMp);
				sr.Close();
				string ATLAS_PATH = Path.Combine(Path.GetDirectoryName(lpMapFileName), "Atlas", Path.GetFileNameWithoutExtension(lpMapFileName));
				if (Directory.Exists(ATLAS_PATH))
					result = AddAtlas(ATLAS_PATH, result, fPriorityMp);
				// result is null when parsing failed, and that null is still passed to AddAtlas
				// and SetConnectSqlite.
				SetConnectSqlite(lpMapFileName, result);
				return result;
			}
			catch	
			{
				throw;
			}
		}
		/// <summary>
		/// Returns null instead of throwing when the stream is not a valid map of this layout.
		/// </summary>
		public override VectorMap CreateMap(Stream str, bool fPriorityMp)
		{
			VectorMap mpMap = new VectorMap();
			if (OpenAgvFileMap(str, mpMap))
			{
				return mpMap;
			}
			return null;
		}


        /// <summary>
        /// Saving adds nothing to the base class behaviour.
        /// </summary>
        public override bool SaveMap(VectorMap H, string lpMapFileName, Graph graph, string PutKeyBin, bool IsEncrypt)
		{
			return base.SaveMap(H, lpMapFileName, graph,PutKeyBin,IsEncrypt);
		}
		/// <summary>
		/// Rejects any counter that is negative or larger than the limit, checking every entry of
		/// every array passed in.
		/// </summary>
		private static bool CountersInRange(long streamLength, params int[][] counters)
		{
			// The limit is the smaller of the stream length and int.MaxValue / 2 (1073741823); for
			// a 5000-byte stream, a count of 6000 or -1 fails.
			long limit = Math.Min(streamLength, int.MaxValue / 2);
			foreach (int[] level in counters)
				foreach (int count in level)
					if (count < 0 || count > limit)
						return false;
			return true;
		}
	}
	/// <summary>
	/// Reads the layout with the 720-byte header, which adds a city-name block and five per-level
	/// delta tables used when reading strings through one GOSTAlgorithm instance.
	/// </summary>
	public class AGVLoader2 : BaseLoader
	{
		/// <summary>
		/// Функция проверки правильности считывания файла
		/// </summary>
		/// <returns>true - файл считан нормально, false - произошла ошибка при чтении</returns>
		private bool OpenAgvFileMap(Stream stream, VectorMapAbstract H)
		{
			int j;
			int i;
			// The counters are reset exactly as in AGVLoader1.
			for (i = 0; i < 10; i++)
			{
				H.CounterStringPolygone[i] = 0;
				H.CounterStringPolyline[i] = 0;
				H.CounterStringPointers[i] = 0;
				H.CounterIntMassPolygone[i] = 0;
				H.CounterIntMassPolyline[i] = 0;
				H.CounterIntMassPointers[i] = 0;
				H.CountBoundaryMaps[i] = 0;
			}
			H.MaxNodeId = -1;

			if (stream.Length > 720)
			{
				byte[] hdrBuffer = new byte[720];
				// Unlike the other two loaders, the stream is not rewound, so the header is read
				// from the stream's current position.
				stream.Read(hdrBuffer, 0, hdrBuffer.Length);
				uint[] keySoever;
				int index;
				if (BitConverter.ToInt32(hdrBuffer, 0) == 62892)
				{

					//действия для 62892 формата
					int[] Extension1 = new int[10];
					int[] Extension2 = new int[10];
					H.SecureFormat = false;

					// Each delta table holds one value per level, and the value for a level is
					// passed with the matching string block.
					int[] delta11 = new int[10];
					int[] delta21 = new int[10];
					int[] delta31 = new int[10];
					int[] delta41 = new int[10];
					int[] delta51 = new int[10];
					//нужны коэффициенты сдвигов относительно базового массива 
					H.SecureFormat = false;

					index = 12;
					FunctionCounterArrayLevel(H.CounterIntMassPolygone, hdrBuffer, ref index);
					FunctionCounterArrayLevel(Extension1, hdrBuffer, ref index);
					FunctionCounterArrayLevel(H.CounterIntMassPolyline, hdrBuffer, ref index);
					FunctionCounterArrayLevel(H.CounterIntMassPointers, hdrBuffer, ref index);
					FunctionCounterArrayLevel(H.CounterStringPolygone, hdrBuffer, ref index);
					FunctionCounterArrayLevel(Extension2, hdrBuffer, ref index);
					FunctionCounterArrayLevel(H.CounterStringPolyline, hdrBuffer, ref index);
					FunctionCounterArrayLevel(H.CounterStringPointers, hdrBuffer, ref index);
					FunctionCounterArrayLevel(H.CountBoundaryMaps, hdrBuffer, ref index);
					// The five delta tables follow the nine counter tables in the header in this
					// order: delta11 to delta51.
					FunctionCounterArrayLevel(delta11, hdrBuffer, ref index);
					FunctionCounterArrayLevel(delta21, hdrBuffer, ref index);
					FunctionCounterArrayLevel(delta31, hdrBuffer, ref index);
					FunctionCounterArrayLevel(delta41, hdrBuffer, ref index);
					FunctionCounterArrayLevel(delta51, hdrBuffer, ref index);
					{
						index = 572;
						H.MinMpLavel = BitConverter.ToInt32(hdrBuffer, index);
						index += 4;
						H.MaxMpLavel = BitConverter.ToInt32(hdrBuffer, index);
						index += 4;

						H.HandleInXmax = BitConverter.ToInt32(hdrBuffer, index) / 1e7;
						index += 4;
						H.HandleInYmax = BitConverter.ToInt32(hdrBuffer, index) / 1e7;
						index += 4;
						H.HandleInXmin = BitConverter.ToInt32(hdrBuffer, index) / 1e7;
						index += 4;
						H.HandleInYmin = BitConverter.ToInt32(hdrBuffer, index) / 1e7;
						index += 4;

						H.HandleCentrX = BitConverter.ToInt32(hdrBuffer, index) / 1e7;
						index += 4;
						H.HandleCentrY = BitConverter.ToInt32(hdrBuffer, index) / 1e7;
						index += 4;

						int nLenDataBlock = BitConverter.ToInt32(hdrBuffer, index);
						index += 4;
						int nLenFile = BitConverter.ToInt32(hdrBuffer, index);
						index += 4;

						int nCRC16 = BitConverter.ToInt32(hdrBuffer, index);
						index += 4;

						H.CoefficientMass = BitConverter.ToInt32(hdrBuffer, index);
						index += 4;

						H.ProjectionMercatorFlag = (MapProjection)BitConverter.ToInt32(hdrBuffer, index);
						index += 4;
						H.NumberOfLayers = BitConverter.ToInt32(hdrBuffer, index);
						index += 4;
						// CountNameSity and newPositionNameSity come right after NumberOfLayers at
						// bytes 628 and 632.
						H.CountNameSity = BitConverter.ToInt32(hdrBuffer, index);
						index += 4;
						int newPositionNameSity = BitConverter.ToInt32(hdrBuffer, index);
						index += 4;
						H.CountNameRegions = 0; 
						H.CountNameCountry = 0; 
						H.CountIntTraffPoints = 0; 
						// The 21 skipped fields move index from 636 to 720, the header size, which
						// the first string read receives.
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						hdrBuffer = null;
						H.InitializeCoefficientsArrays(2.0);
						GOSTAlgorithm algorithm;
						// One GOSTAlgorithm instance is shared by every string-array read in this
						// call.
						keySoever = new uint[] { 0, 0 };
						algorithm = new GOSTAlgorithm(keySoever, new uint[] { 0, 0, 0, 0, 0, 0, 0, 0 });

						// Same checks as in AGVLoader1, except that CountNameSity is also
						// range-checked, wrapped in a one-element array.
						if (H.MaxMpLavel < 10
						&& CountersInRange(stream.Length, H.CounterIntMassPolygone, Extension1, H.CounterIntMassPolyline, H.CounterIntMassPointers, H.CounterStringPolygone, Extension2, H.CounterStringPolyline, H.CounterStringPointers, H.CountBoundaryMaps, new int[] { H.CountNameSity })
						&& nLenDataBlock == (H.CounterIntMassPolygone[0] + Extension1[0] + H.CounterIntMassPolyline[0] + H.CounterIntMassPointers[0])
						&& (stream.Length > (nLenFile + nCRC16 + H.CounterIntMassPolygone[0] * 4 + Extension1[0] * 4 + H.CounterIntMassPolyline[0] * 4 + H.CounterIntMassPointers[0] * 4 + (H.CounterStringPolygone[0] + Extension2[0]) + H.CounterStringPolyline[0] + H.CounterStringPointers[0])))
						{
							for (i = 0; i < 10; i++)
							{
								H.CounterIntMassPolygone[i] += Extension1[i];
								H.CounterStringPolygone[i] += Extension2[i];
							}
							if (H.InitMass(true))
							{
								for (i = 0; i < 10; i++)
								{
									H.CounterIntMassPolygone[i] -= Extension1[i];
									H.CounterStringPolygone[i] -= Extension2[i];
								}
								index = ReadOneLineAndDecryption1251(stream, out H.NameMapMpRead, index);
								index = ReadOneLineAndDecryption1251(stream, out H.PravaMpRead, index);
								// The city-name block takes newPositionNameSity as its per-block
								// value and advances index through ref, unlike the readers that
								// return index.
								ReadArrayStringsAndDecryption_1251(stream, H.NameSity, 0, H.CountNameSity, newPositionNameSity, ref index, algorithm);
								// Every city starts with no region link (-1), and CountNameRegions
								// was set to zero.
								for (i = 0; i < H.CountNameSity; i++)
								{
									H.IndexSityInRegions[i] = -1;
								}

								index = ReadArrayInt(stream, H.MassNumberOfLayers, 0, 10, index);
								i = 0;
								while (i <= H.MaxMpLavel)
								{
									if (H.SecureFormat)
									{
										break;
									}
									index = ReadArrayInt(stream, H.MassBoundaryMaps[i], 0, H.CountBoundaryMaps[i], index);
									// Base polygon strings use delta11; extension strings and
									// extension info use delta21 and delta31; polylines and points
									// use delta41 and delta51.
									ReadArrayStringsAndDecryption_1251(stream, H.StringArrayPolygone[i], 0, H.CounterStringPolygone[i], delta11[i], ref index, algorithm);
									for (j = 0; j < H.CounterStringPolygone[i]; j++)
									{
										H.AllInfArrayPolygone[i][j] = "";
									}
									index = ReadArrayInt(stream, H.IntArrayPolygone[i], 0, H.CounterIntMassPolygone[i], index);
									ReadArrayStringsAndDecryption_1251(stream, H.StringArrayPolygone[i], H.CounterStringPolygone[i], Extension2[i], delta21[i], ref index, algorithm);
									ReadArrayStringsAndDecryption_1251(stream, H.AllInfArrayPolygone[i], H.CounterStringPolygone[i], Extension2[i], delta31[i], ref index, algorithm);
									index = ReadArrayInt(stream, H.IntArrayPolygone[i], H.CounterIntMassPolygone[i], Extension1[i], index);
									H.CounterIntMassPolygone[i] += Extension1[i];
									H.CounterStringPolygone[i] += Extension2[i];

									ReadArrayStringsAndDecryption_1251(stream, H.StringArrayPolyline[i], 0, H.CounterStringPolyline[i], delta41[i], ref index, algorithm);
									for (j = 0; j < H.CounterStringPolyline[i]; j++)
									{
										H.AllInfArrayPolyline[i][j] = "";
									}
									index = ReadArrayInt(stream, H.IntArrayPolyline[i], 0, H.CounterIntMassPolyline[i], index);
									ReadArrayStringsAndDecryption_1251(stream, H.StringArrayPointers[i], 0, H.CounterStringPointers[i], delta51[i], ref index, algorithm);
									for (j = 0; j < H.CounterStringPointers[i]; j++)
									{
										H.AllInfArrayPointers[i][j] = "";
									}
									index = ReadArrayInt(stream, H.IntArrayPointers[i], 0, H.CounterIntMassPointers[i], index);
									i++;
								}
								// Conversion, integrity check and zoom setup follow the same order
								// as in AGVLoader1.
								H.SecureFormatMein = false;
								FormatConverterLine(H);
								FormatConverterPolygone(H);
								FormatConverterPointers(H);
								if (H.CheckingIntegrityFormat(false))
								{
									H.InitZoomArray();
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Behaves like the AGVLoader1 file overload, including passing a null result on to
		/// AddAtlas and SetConnectSqlite.
		/// </summary>
		public override VectorMap CreateMap(string lpMapFileName, bool fPriorityMp)
		{
			try
			{
				Stream sr = new FileStream(lpMapFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
				VectorMap result = CreateMap(sr, fPriorityMp);
				sr.Close();
				string ATLAS_PATH = Path.Combine(Path.GetDirectoryName(lpMapFileName), "Atlas", Path.GetFileNameWithoutExtension(lpMapFileName));
				if (Directory.Exists(ATLAS_PATH))
					result = AddAtlas(ATLAS_PATH, result, fPriorityMp);
				SetConnectSqlite(lpMapFileName, result);
				return result;
			}
			catch
			{
				throw;
			}
		}
		/// <summary>
		/// Returns null when OpenAgvFileMap rejects the stream.
		/// </summary>
		public override VectorMap CreateMap(System.IO.Stream str, bool fPriorityMp)
		{
			VectorMap mpMap = new VectorMap();
			if (OpenAgvFileMap(str, mpMap))
			{
				return mpMap;
			}
			return null;
		}
		/// <summary>
		/// Same range check as in AGVLoader1.
		/// </summary>
		private static bool CountersInRange(long streamLength, params int[][] counters)
		{
			long limit = Math.Min(streamLength, int.MaxValue / 2);
			foreach (int[] level in counters)
				foreach (int count in level)
					if (count < 0 || count > limit)
						return false;
			return true;
		}
        public override bool SaveMap(VectorMap H, string lpMapFileName, Graph graph, string PutKeyBin, bool IsEncrypt)
		{
			return base.SaveMap(H, lpMapFileName, graph, PutKeyBin, IsEncrypt);
		}
	}
	/// <summary>
	/// Reads the layout with the 840-byte header, which also stores extra-info strings for base
	/// polygons, polylines and points and so needs eight delta tables.
	/// </summary>
	public class AGVLoader3 : BaseLoader
	{
		/// <summary>
		/// Функция проверки правильности считывания файла
		/// </summary>
		/// <returns>true - файл считан нормально, false - произошла ошибка при чтении</returns>
		private bool OpenAgvFileMap(Stream stream, VectorMapAbstract H)
		{
			int j;
			int i;
			for (i = 0; i < 10; i++)
			{
				H.CounterStringPolygone[i] = 0;
				H.CounterStringPolyline[i] = 0;
				H.CounterStringPointers[i] = 0;
				H.CounterIntMassPolygone[i] = 0;
				H.CounterIntMassPolyline[i] = 0;
				H.CounterIntMassPointers[i] = 0;
				H.CountBoundaryMaps[i] = 0;
			}
			H.MaxNodeId = -1;

			if (stream.Length > 840)
			{
				byte[] hdrBuffer = new byte[840];
				// The stream is rewound before the header read, as in AGVLoader1.
				stream.Position = 0;
				stream.Read(hdrBuffer, 0, hdrBuffer.Length);
				uint[] keySoever;
				// Any first Int32 other than this constant returns false.
				if (BitConverter.ToInt32(hdrBuffer, 0) == 62925)
				{

					//действия для 62925 формата
					int[] Extension1 = new int[10];
					int[] Extension2 = new int[10];
					H.SecureFormat = false;

					int[] delta11 = new int[10];
					int[] delta21 = new int[10];
					int[] delta31 = new int[10];
					int[] delta41 = new int[10];
					int[] delta51 = new int[10];
					int[] delta61 = new int[10];
					int[] delta71 = new int[10];
					int[] delta81 = new int[10];
					int index = 12;
					FunctionCounterArrayLevel(H.CounterIntMassPolygone, hdrBuffer, ref index);
					FunctionCounterArrayLevel(Extension1, hdrBuffer, ref index);
					FunctionCounterArrayLevel(H.CounterIntMassPolyline, hdrBuffer, ref index);
					FunctionCounterArrayLevel(H.CounterIntMassPointers, hdrBuffer, ref index);
					FunctionCounterArrayLevel(H.CounterStringPolygone, hdrBuffer, ref index);
					FunctionCounterArrayLevel(Extension2, hdrBuffer, ref index);
					FunctionCounterArrayLevel(H.CounterStringPolyline, hdrBuffer, ref index);
					FunctionCounterArrayLevel(H.CounterStringPointers, hdrBuffer, ref index);
					FunctionCounterArrayLevel(H.CountBoundaryMaps, hdrBuffer, ref index);
					// The header stores the delta tables in the order 11, 21, 31, 41, 61, 81, 71,
					// 51, not in name order, so each name must stay paired with the block it is
					// used for below.
					FunctionCounterArrayLevel(delta11, hdrBuffer, ref index);
					FunctionCounterArrayLevel(delta21, hdrBuffer, ref index);
					FunctionCounterArrayLevel(delta31, hdrBuffer, ref index);
					FunctionCounterArrayLevel(delta41, hdrBuffer, ref index);
					FunctionCounterArrayLevel(delta61, hdrBuffer, ref index);
					FunctionCounterArrayLevel(delta81, hdrBuffer, ref index);
					FunctionCounterArrayLevel(delta71, hdrBuffer, ref index);
					FunctionCounterArrayLevel(delta51, hdrBuffer, ref index);

						// The longer counter section moves the scalar fields to byte 692.
						index = 692;
						H.MinMpLavel = BitConverter.ToInt32(hdrBuffer, index);
						index += 4;
						H.MaxMpLavel = BitConverter.ToInt32(hdrBuffer, index);
						index += 4;

						H.HandleInXmax = BitConverter.ToInt32(hdrBuffer, index) / 1e7;
						index += 4;
						H.HandleInYmax = BitConverter.ToInt32(hdrBuffer, index) / 1e7;
						index += 4;
						H.HandleInXmin = BitConverter.ToInt32(hdrBuffer, index) / 1e7;
						index += 4;
						H.HandleInYmin = BitConverter.ToInt32(hdrBuffer, index) / 1e7;
						index += 4;

						H.HandleCentrX = BitConverter.ToInt32(hdrBuffer, index) / 1e7;
						index += 4;
						H.HandleCentrY = BitConverter.ToInt32(hdrBuffer, index) / 1e7;
						index += 4;

						int nLenDataBlock = BitConverter.ToInt32(hdrBuffer, index);
						index += 4;
						int nLenFile = BitConverter.ToInt32(hdrBuffer, index);
						index += 4;

						int nCRC16 = BitConverter.ToInt32(hdrBuffer, index);
						index += 4;

						H.CoefficientMass = BitConverter.ToInt32(hdrBuffer, index);
						index += 4;

						H.ProjectionMercatorFlag = (MapProjection)BitConverter.ToInt32(hdrBuffer, index);
						index += 4;
						H.NumberOfLayers = BitConverter.ToInt32(hdrBuffer, index);
						index += 4;
						// The city count and position sit at 748 and 752, and the 21 skips then
						// bring index to 840, the header size.
						H.CountNameSity = BitConverter.ToInt32(hdrBuffer, index);
						index += 4;
						int newPositionNameSity = BitConverter.ToInt32(hdrBuffer, index);
						index += 4;
						H.CountNameRegions = 0; 
						H.CountNameCountry = 0; 
						H.CountIntTraffPoints = 0; 
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;
						index += 4;

					hdrBuffer = null;
					

					H.InitializeCoefficientsArrays(2.0);

					// As in AGVLoader2, one instance is used for every string-array read.
					GOSTAlgorithm algorithm;
					keySoever = new uint[] { 0, 0 };
					algorithm = new GOSTAlgorithm(keySoever, new uint[] { 0, 0, 0, 0, 0, 0, 0, 0 });

					// Same checks as in AGVLoader2.
					if (H.MaxMpLavel < 10
					&& CountersInRange(stream.Length, H.CounterIntMassPolygone, Extension1, H.CounterIntMassPolyline, H.CounterIntMassPointers, H.CounterStringPolygone, Extension2, H.CounterStringPolyline, H.CounterStringPointers, H.CountBoundaryMaps, new int[] { H.CountNameSity })
					&& nLenDataBlock == (H.CounterIntMassPolygone[0] + Extension1[0] + H.CounterIntMassPolyline[0] + H.CounterIntMassPointers[0])
					&& (stream.Length > (nLenFile + nCRC16 + H.CounterIntMassPolygone[0] * 4 + Extension1[0] * 4 + H.CounterIntMassPolyline[0] * 4 + H.CounterIntMassPointers[0] * 4 + (H.CounterStringPolygone[0] + Extension2[0]) + H.CounterStringPolyline[0] + H.CounterStringPointers[0])))
					{
						for (i = 0; i < 10; i++)
						{
							H.CounterIntMassPolygone[i] += Extension1[i];
							H.CounterStringPolygone[i] += Extension2[i];
						}
						if (H.InitMass(true))
						{
							for (i = 0; i < 10; i++)
							{
								H.CounterIntMassPolygone[i] -= Extension1[i];
								H.CounterStringPolygone[i] -= Extension2[i];
							}

							index = ReadOneLineAndDecryption1251(stream, out H.NameMapMpRead, index);
							index = ReadOneLineAndDecryption1251(stream, out H.PravaMpRead, index);
							// The city-name block is read before the layer table, as in
							// AGVLoader2.
							ReadArrayStringsAndDecryption_1251(stream, H.NameSity, 0, H.CountNameSity, newPositionNameSity, ref index, algorithm);
							for (i = 0; i < H.CountNameSity; i++)
							{
								H.IndexSityInRegions[i] = -1;
							}

							index = ReadArrayInt(stream, H.MassNumberOfLayers, 0, 10, index);
							i = 0;
							// Per level, each base string block is followed by its info block,
							// then the integer block.
							while (i <= H.MaxMpLavel)
							{
								if (H.SecureFormat)
								{
									break;
								}
								index = ReadArrayInt(stream, H.MassBoundaryMaps[i], 0, H.CountBoundaryMaps[i], index);
								// Polygon names use delta11 and their info strings use delta51, so
								// these base AllInf entries are read from the stream rather than
								// emptied.
								ReadArrayStringsAndDecryption_1251(stream, H.StringArrayPolygone[i], 0, H.CounterStringPolygone[i], delta11[i], ref index, algorithm);
								ReadArrayStringsAndDecryption_1251(stream, H.AllInfArrayPolygone[i], 0, H.CounterStringPolygone[i], delta51[i], ref index, algorithm);
								index = ReadArrayInt(stream, H.IntArrayPolygone[i], 0, H.CounterIntMassPolygone[i], index);
								ReadArrayStringsAndDecryption_1251(stream, H.StringArrayPolygone[i], H.CounterStringPolygone[i], Extension2[i], delta21[i], ref index, algorithm);
								ReadArrayStringsAndDecryption_1251(stream, H.AllInfArrayPolygone[i], H.CounterStringPolygone[i], Extension2[i], delta31[i], ref index, algorithm);
								index = ReadArrayInt(stream, H.IntArrayPolygone[i], H.CounterIntMassPolygone[i], Extension1[i], index);
								// As before, the counters become combined totals only after the
								// extension blocks are read.
								H.CounterIntMassPolygone[i] += Extension1[i];
								H.CounterStringPolygone[i] += Extension2[i];

								// Polyline names and info use delta41 and delta71.
								ReadArrayStringsAndDecryption_1251(stream, H.StringArrayPolyline[i], 0, H.CounterStringPolyline[i], delta41[i], ref index, algorithm);
								ReadArrayStringsAndDecryption_1251(stream, H.AllInfArrayPolyline[i], 0, H.CounterStringPolyline[i], delta71[i], ref index, algorithm);
								index = ReadArrayInt(stream, H.IntArrayPolyline[i], 0, H.CounterIntMassPolyline[i], index);
								// Point names and info use delta61 and delta81.
								ReadArrayStringsAndDecryption_1251(stream, H.StringArrayPointers[i], 0, H.CounterStringPointers[i], delta61[i], ref index, algorithm);
								ReadArrayStringsAndDecryption_1251(stream, H.AllInfArrayPointers[i], 0, H.CounterStringPointers[i], delta81[i], ref index, algorithm);
								index = ReadArrayInt(stream, H.IntArrayPointers[i], 0, H.CounterIntMassPointers[i], index);
								i++;
							}
							// The map is accepted only after conversion and a passing integrity
							// check.
							H.SecureFormatMein = false;
							FormatConverterLine(H);
							FormatConverterPolygone(H);
							FormatConverterPointers(H);
							if (H.CheckingIntegrityFormat(false))
							{
								H.InitZoomArray();
								return true;
							}
						}

					}
				}
			}
			// All failed checks end here with false.
			return false;
		}
		/// <summary>
		/// Same open, atlas and SQLite sequence as in the other two loaders.
		/// </summary>
		public override VectorMap CreateMap(string lpMapFileName, bool fPriorityMp)
		{
			try
			{
				Stream sr = new FileStream(lpMapFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
				VectorMap result = CreateMap(sr, fPriorityMp);
				sr.Close();
				string ATLAS_PATH = Path.Combine(Path.GetDirectoryName(lpMapFileName), "Atlas", Path.GetFileNameWithoutExtension(lpMapFileName));
				if (Directory.Exists(ATLAS_PATH))
					result = AddAtlas(ATLAS_PATH, result, fPriorityMp);
				SetConnectSqlite(lpMapFileName, result);
				return result;
			}
			catch
			{
				throw;
			}
		}
		/// <summary>
		/// Returns null when parsing fails.
		/// </summary>
		public override VectorMap CreateMap(System.IO.Stream str, bool fPriorityMp)
		{
			VectorMap mpMap = new VectorMap();
			if (OpenAgvFileMap(str, mpMap))
			{
				return mpMap;
			}
			return null;
		}


        /// <summary>
        /// Saving is left entirely to the base class.
        /// </summary>
        public override bool SaveMap(VectorMap H, string lpMapFileName, Graph graph, string PutKeyBin, bool IsEncrypt)
		{
			return base.SaveMap(H, lpMapFileName, graph, PutKeyBin, IsEncrypt);
		}
		/// <summary>
		/// Same limit of min(stream length, 1073741823) for every counter.
		/// </summary>
		private static bool CountersInRange(long streamLength, params int[][] counters)
		{
			long limit = Math.Min(streamLength, int.MaxValue / 2);
			foreach (int[] level in counters)
				foreach (int count in level)
					if (count < 0 || count > limit)
						return false;
			return true;
		}
	}
}
