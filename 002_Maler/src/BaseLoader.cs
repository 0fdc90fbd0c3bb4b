/*
 * Reads and writes a binary map format and picks a loader for a map file, either by file extension
 * or by the first four bytes of the file. The readers share a byte offset, CountStep, which each
 * call takes and returns advanced, so calls must run in the same order the file was written. They
 * decode XOR-masked strings ending in a zero terminator, little-endian int arrays and string
 * blocks passed through GOSTAlgorithm. CreationSingleObject and the FormatConverter methods build
 * per-level int records that start with an 8-int header, and SaveMap writes those records after a
 * 210-int header that SaveAgvMapToFile follows. GlobalArrayBytesToLoad is one scratch buffer
 * shared by the readers and the string writer, so calls on one instance must not overlap.
 */
using GeoClasses;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace Maler
{
	/// <summary>
	/// Base loader. Subclasses override CreateMap, and the base versions return null, so LoadAtlas
	/// skips any loader that lacks an override.
	/// </summary>
	public class BaseLoader
	{
		/// <summary>
		/// Number of map levels. The level loops in this class use the literal 10 rather than this
		/// constant.
		/// </summary>
		protected const int MAX_LEVEL_MP = 10;

		/// <summary>
		/// Matches the size of GlobalArrayBytesToLoad and the 1024-byte read window used by the
		/// line readers.
		/// </summary>
		private const int MAX_ARRAY_LENGTH = 1024;

		/// <summary>
		/// Cap on string payload bytes written by the writers. 1022 payload bytes plus a 2-byte
		/// terminator fill exactly 1024 bytes.
		/// </summary>
		private const int MAX_ARRAY__LENGTH = 1022;

		/// <summary>
		/// XORs the first count bytes with 255 in place, so applying it twice restores the input.
		/// In the single-byte branch a 0xFF byte is left as is, because flipping it would give 0,
		/// which the readers treat as a terminator. In the Unicode branch an FF FF pair at an even
		/// offset is kept and skipped whole, and every other byte is flipped. For example, 41 00
		/// becomes BE FF.
		/// </summary>
		internal void EncryptionMask(byte[] InPutListByte, int count, bool IsUnicode)
		{
			if (IsUnicode)
			{
				int num = 0;
				while (num < count)
				{
					if (num % 2 != 0 || InPutListByte[num] != 255 || InPutListByte[num + 1] != 255)
					{
						InPutListByte[num++] ^= 255;
					}
					else
					{
						num += 2;
					}
				}
			}
			else
			{
				for (int i = 0; i < count; i++)
				{
					if ((InPutListByte[i] ^ 255) != 0)
					{
						InPutListByte[i] ^= 255;
					}
				}
			}
		}

		/// <summary>
		/// Reads one masked string in code page 1251 that ends in a zero byte at CountStep, and
		/// returns the offset just past the terminator. For example, a 2-byte string at offset 100
		/// returns 103, and an empty string advances by 1. At or past the end of the stream it
		/// returns CountStep unchanged with an empty string. If there is no zero within the
		/// 1024-byte window, the offset advances by the window size plus 1.
		/// </summary>
		internal int ReadOneLineAndDecryption1251(Stream stream, out string ptr, int CountStep)
		{
			int num = (1024 > (int)stream.Length - CountStep) ? ((int)stream.Length - CountStep) : 1024;
			if (num <= 0)
			{
				ptr = string.Empty;
				return CountStep;
			}
			stream.Position = (long)CountStep;
			stream.Read(this.GlobalArrayBytesToLoad, 0, num);
			int num2 = 0;
			while (num2 < num && this.GlobalArrayBytesToLoad[num2] != 0)
			{
				num2++;
			}
			if (num2 > 0)
			{
				CountStep += num2 + 1;
				this.EncryptionMask(this.GlobalArrayBytesToLoad, num2, false);
				// After unmasking, a string that equals this fixed 6-byte marker is returned as
				// empty. The offset still advances past it.
				if (num2 == 6)
				{
					bool flag = this.GlobalArrayBytesToLoad[0] == 40 && this.GlobalArrayBytesToLoad[1] == 110 && this.GlobalArrayBytesToLoad[2] == 117 && this.GlobalArrayBytesToLoad[3] == 108 && this.GlobalArrayBytesToLoad[4] == 108 && this.GlobalArrayBytesToLoad[5] == 41;
					if (flag)
					{
						ptr = string.Empty;
						return CountStep;
					}
				}
				ptr = Encoding.GetEncoding(1251).GetString(this.GlobalArrayBytesToLoad, 0, num2);
			}
			else
			{
				CountStep++;
				ptr = string.Empty;
			}
			return CountStep;
		}

		/// <summary>
		/// Reads 10 consecutive Int32 values from mem at CountStep, one per level, and advances
		/// CountStep by 40. BitConverter uses the machine byte order.
		/// </summary>
		internal void FunctionCounterArrayLevel(int[] CounterArray, byte[] mem, ref int CountStep)
		{
			int num = 0;
			while (num < 10)
			{
				CounterArray[num] = BitConverter.ToInt32(mem, CountStep);
				num++;
				CountStep += 4;
			}
		}

		/// <summary>
		/// Reads count ints in little-endian order into ptr starting at offset. If the arguments
		/// are out of range or the stream is too short, nothing is read and CountStep comes back
		/// unchanged. That unchanged offset is the only sign of failure.
		/// </summary>
		internal int ReadArrayInt(Stream stream, int[] ptr, int offset, int count, int CountStep)
		{
			if (count < 0 || offset < 0 || ptr == null || count > ptr.Length - offset)
			{
				return CountStep;
			}
			if ((long)CountStep + (long)count * 4L > stream.Length)
			{
				return CountStep;
			}
			int num = count * 4;
			byte[] array = new byte[num];
			stream.Position = (long)CountStep;
			CountStep += num;
			stream.Read(array, 0, array.Length);
			count += offset;
			int i = offset;
			int num2 = 0;
			while (i < count)
			{
				// Builds each int from 4 bytes, least significant first. For example, 01 02 00 00
				// gives 513.
				ptr[i] = (int)array[num2]
					| (int)array[num2 + 1] << 8
					| (int)array[num2 + 2] << 16
					| (int)array[num2 + 3] << 24;
				i++;
				num2 += 4;
			}
			array = null;
			return CountStep;
		}

		/// <summary>
		/// Loop form of ReadOneLineAndDecryption1251, filling ptr[offset] through
		/// ptr[offset+count-1] with the same rules for markers and empty strings. It stops early at
		/// the end of the stream, and the remaining entries are left untouched.
		/// </summary>
		internal int ReadArrayLineAndDecryptionMask_1251(Stream stream, string[] ptr, int offset, int count, int CountStep)
		{
			count += offset;
			for (int i = offset; i < count; i++)
			{
				int num = (1024 > (int)stream.Length - CountStep) ? ((int)stream.Length - CountStep) : 1024;
				if (num <= 0)
				{
					break;
				}
				stream.Position = (long)CountStep;
				stream.Read(this.GlobalArrayBytesToLoad, 0, num);
				int num2 = 0;
				while (num2 < num && this.GlobalArrayBytesToLoad[num2] != 0)
				{
					num2++;
				}
				if (num2 > 0)
				{
					CountStep += num2 + 1;
					this.EncryptionMask(this.GlobalArrayBytesToLoad, num2, false);
					bool flag = num2 == 6 && this.GlobalArrayBytesToLoad[0] == 40 && this.GlobalArrayBytesToLoad[1] == 110 && this.GlobalArrayBytesToLoad[2] == 117 && this.GlobalArrayBytesToLoad[3] == 108 && this.GlobalArrayBytesToLoad[4] == 108 && this.GlobalArrayBytesToLoad[5] == 41;
					if (flag)
					{
						ptr[i] = string.Empty;
					}
					else
					{
						ptr[i] = Encoding.GetEncoding(1251).GetString(this.GlobalArrayBytesToLoad, 0, num2);
					}
				}
				else
				{
					CountStep++;
					ptr[i] = string.Empty;
				}
			}
			return CountStep;
		}

		/// <summary>
		/// Reads one block of count strings ending in zero bytes and decodes them from code page
		/// 1251 into arrayStrings starting at offset. CountByte is the unpadded byte size stored in
		/// the header. When count is 0 it returns true without moving CountStep. A false result
		/// from a bad argument or a short stream also leaves CountStep unchanged.
		/// </summary>
		internal bool ReadArrayStringsAndDecryption_1251(Stream stream, string[] arrayStrings, int offset, int count, int CountByte, ref int CountStep, GOSTAlgorithm GostAlgorithm)
		{
			if (count == 0)
			{
				return true;
			}
			if (count < 0 || offset < 0 || CountByte < 0 || arrayStrings == null || count > arrayStrings.Length - offset)
			{
				return false;
			}
			// Rounds CountByte up to a multiple of 4 to match the padding the writer adds before
			// gostofb. For example, 10 becomes 12 and 12 stays 12.
			if (CountByte % 4 != 0)
			{
				CountByte -= CountByte % 4;
				CountByte += 4;
			}
			if ((long)CountStep + (long)CountByte > stream.Length)
			{
				return false;
			}
			byte[] block = new byte[CountByte];
			stream.Position = (long)CountStep;
			stream.Read(block, 0, block.Length);
			// Processes the whole padded block in place. CountStep then moves by the padded size
			// even if the split below fails.
			GostAlgorithm.gostofb(block, 0, block, 0, block.Length);
			CountStep += CountByte;
			int pos = 0;
			count += offset;
			int i = offset;
			int start = pos;
			int found = 0;
			while (i < count)
			{
				// Each outer pass scans forward to the next zero byte and takes the bytes since
				// the previous terminator as one string. A string is only assigned when a
				// terminator is found.
				while (pos < CountByte)
				{
					if (block[pos] == 0)
					{
						int length = pos - start;
						if (length > 0)
						{
							arrayStrings[i] = Encoding.GetEncoding(1251).GetString(block, start, length);
						}
						else
						{
							arrayStrings[i] = string.Empty;
						}
						found++;
						pos++;
						start = pos;
						break;
					}
					pos++;
				}
				i++;
			}
			block = null;
			// Success needs every string found and the final terminator inside the last 4 bytes,
			// which can only be padding. For example, "abc\0defg\0" is 9 bytes, padded to 12, and
			// ends at pos 9, which is at least 8, so it succeeds.
			return found == count - offset && pos >= CountByte - 4;
		}

		/// <summary>
		/// Unicode form of ReadOneLineAndDecryption1251. The terminator is a 00 00 pair at an even
		/// offset, and the offset advances past both bytes, or by 2 for an empty string. The
		/// unmasked UTF-16 bytes are converted to Encoding.Default before decoding, so characters
		/// missing from the default code page do not survive the round trip.
		/// </summary>
		internal int ReadOneLineAndDecryptionUnicode(Stream stream, out string ptr, int CountStep)
		{
			int num = (1024 > (int)stream.Length - CountStep) ? ((int)stream.Length - CountStep) : 1024;
			if (num <= 0)
			{
				ptr = string.Empty;
				return CountStep;
			}
			stream.Position = (long)CountStep;
			stream.Read(this.GlobalArrayBytesToLoad, 0, num);
			int num2 = 0;
			while (num2 < num && (num2 % 2 != 0 || this.GlobalArrayBytesToLoad[num2] != 0 || this.GlobalArrayBytesToLoad[num2 + 1] != 0))
			{
				num2++;
			}
			if (num2 > 0)
			{
				CountStep += num2 + 2;
				this.EncryptionMask(this.GlobalArrayBytesToLoad, num2, true);
				ptr = Encoding.Default.GetString(Encoding.Convert(Encoding.Unicode, Encoding.Default, this.GlobalArrayBytesToLoad, 0, num2));
			}
			else
			{
				CountStep += 2;
				ptr = string.Empty;
			}
			return CountStep;
		}

		/// <summary>
		/// Unicode version of the block reader. Offset is always 0, and terminators count only at
		/// even byte offsets. The result also needs pos &lt;= CountByte.
		/// </summary>
		internal bool ReadArrayStringsAndDecryption_Unicode(Stream stream, string[] arrayStrings, int count, int CountByte, ref int CountStep, GOSTAlgorithm GostAlgorithm)
		{
			if (count == 0)
			{
				return true;
			}
			if (count < 0 || CountByte < 0 || arrayStrings == null || count > arrayStrings.Length)
			{
				return false;
			}
			// Same round-up to a multiple of 4 as in the code page 1251 block reader.
			if (CountByte % 4 != 0)
			{
				CountByte -= CountByte % 4;
				CountByte += 4;
			}
			if ((long)CountStep + (long)CountByte > stream.Length)
			{
				return false;
			}
			byte[] block = new byte[CountByte];
			stream.Position = (long)CountStep;
			stream.Read(block, 0, block.Length);
			GostAlgorithm.gostofb(block, 0, block, 0, block.Length);
			CountStep += CountByte;
			int pos = 0;
			int i = 0;
			int start = pos;
			int found = 0;
			while (i < count)
			{
				while (pos < CountByte)
				{
					// Only even offsets are checked, so a zero pair split across two UTF-16 code
					// units does not end a string.
					if (pos % 2 == 0 && block[pos] == 0 && block[pos + 1] == 0)
					{
						int length = pos - start;
						if (length > 0)
						{
							arrayStrings[i] = Encoding.Default.GetString(Encoding.Convert(Encoding.Unicode, Encoding.Default, block, start, length));
						}
						else
						{
							arrayStrings[i] = string.Empty;
						}
						found++;
						pos += 2;
						start = pos;
						break;
					}
					pos++;
				}
				i++;
			}
			block = null;
			return found == count && pos >= CountByte - 4 && pos <= CountByte;
		}

		/// <summary>
		/// Rewrites each level's loaded polyline ints into the in-memory layout. Each source record
		/// is type, point count n, city/flags, four header values and n coordinate pairs, which is
		/// 7+2n ints. Each output record is an 8-int header, the n pairs, and n running point
		/// indices, which is 8+3n ints. For example, n=2 turns 11 ints into 14. The level array and
		/// its counter are replaced, and any malformed tail is dropped with a false result.
		/// </summary>
		internal bool FormatConverterLine(VectorMapAbstract H)
		{
			bool result = true;
			int num = 3;
			int num2 = 4;
			int num3 = 5;
			int num4 = 6;
			int num5 = 7;
			int num6 = 8;
			int num7 = 7;
			for (int i = 0; i <= H.MaxMpLavel; i++)
			{
				if (H.CounterIntMassPolyline[i] > 0)
				{
					int[] array = H.IntArrayPolyline[i];
					int num8 = Math.Min(H.CounterIntMassPolyline[i], array.Length);
					int num9 = 0;
					int j = 0;
					while (j < num8)
					{
						// A record needs at least the 7 fixed ints, and its n must fit in what
						// remains. Otherwise the record and everything after it are cut off.
						if (num8 - j < num7)
						{
							num8 = j;
							result = false;
							break;
						}
						int num10 = array[j + 1];
						if (num10 < 0 || num10 > (num8 - j - num7) / 2)
						{
							num8 = j;
							result = false;
							break;
						}
						// The first pass only sizes the output, so the new array can be allocated
						// exactly before the copy.
						num9 += num10 * 3 + 8;
						j += num10 * 2 + num7;
					}
					H.IntArrayPolyline[i] = new int[num9];
					int[] array2 = H.IntArrayPolyline[i];
					H.CounterIntMassPolyline[i] = num9;
					int num11 = 0;
					int num12 = 0;
					int num13 = 0;
					while (num13 < num8)
					{
						int num14 = array[num13 + 1];
						num12 = this.SetObjectHeader(num12, array2, array[num13], num14, array[num13 + 2], 0, (double)array[num13 + num], (double)array[num13 + num2], (double)array[num13 + num3], (double)array[num13 + num4]);
						for (int k = 0; k < num14; k++)
						{
							array2[num12++] = array[num13 + num5 + k * 2];
							array2[num12++] = array[num13 + num6 + k * 2];
						}
						// Indices count up across all records of the level, not per record. If the
						// first record has 2 points and the second has 3, the second record gets
						// 2, 3 and 4.
						for (int l = 0; l < num14; l++)
						{
							array2[num12++] = num11;
							num11++;
						}
						num13 += num14 * 2 + num7;
					}
					if (num12 != H.CounterIntMassPolyline[i])
					{
						result = false;
					}
					array = null;
				}
			}
			return result;
		}

		/// <summary>
		/// Polygon form of FormatConverterLine. It uses the same 7+2n source record and validation,
		/// but there are no point indices, so each output is 8+2n ints. For example, n=3 turns 13
		/// ints into 14.
		/// </summary>
		internal bool FormatConverterPolygone(VectorMapAbstract H)
		{
			bool result = true;
			int num = 3;
			int num2 = 4;
			int num3 = 5;
			int num4 = 6;
			int num5 = 7;
			int num6 = 8;
			int num7 = 7;
			for (int i = 0; i <= H.MaxMpLavel; i++)
			{
				if (H.CounterIntMassPolygone[i] > 0)
				{
					int[] array = H.IntArrayPolygone[i];
					int num8 = Math.Min(H.CounterIntMassPolygone[i], array.Length);
					int num9 = 0;
					int j = 0;
					while (j < num8)
					{
						if (num8 - j < num7)
						{
							num8 = j;
							result = false;
							break;
						}
						int num10 = array[j + 1];
						if (num10 < 0 || num10 > (num8 - j - num7) / 2)
						{
							num8 = j;
							result = false;
							break;
						}
						num9 += num10 * 2 + 8;
						j += num10 * 2 + num7;
					}
					H.IntArrayPolygone[i] = new int[num9];
					int[] array2 = H.IntArrayPolygone[i];
					H.CounterIntMassPolygone[i] = num9;
					int num11 = 0;
					int num12 = 0;
					while (num12 < num8)
					{
						int num13 = array[num12 + 1];
						num11 = this.SetObjectHeader(num11, array2, array[num12], num13, array[num12 + 2], 0, (double)array[num12 + num], (double)array[num12 + num2], (double)array[num12 + num3], (double)array[num12 + num4]);
						for (int k = 0; k < num13; k++)
						{
							array2[num11++] = array[num12 + num5 + k * 2];
							array2[num11++] = array[num12 + num6 + k * 2];
						}
						num12 += num13 * 2 + num7;
					}
					if (num11 != H.CounterIntMassPolygone[i])
					{
						result = false;
					}
					array = null;
				}
			}
			return result;
		}

		/// <summary>
		/// Point form. Every source record is a fixed 9 ints and becomes a 10-int output: the 8-int
		/// header plus one coordinate pair. A trailing partial record is dropped and the result is
		/// false. For example, 20 ints use 18, giving two records and 20 output ints.
		/// </summary>
		internal bool FormatConverterPointers(VectorMapAbstract H)
		{
			bool result = true;
			int num = 3;
			int num2 = 4;
			int num3 = 5;
			int num4 = 6;
			int num5 = 7;
			int num6 = 8;
			int num7 = 9;
			for (int i = 0; i <= H.MaxMpLavel; i++)
			{
				if (H.CounterIntMassPointers[i] > 0)
				{
					int[] array = H.IntArrayPointers[i];
					int num8 = Math.Min(H.CounterIntMassPointers[i], array.Length);
					if (num8 % num7 != 0)
					{
						num8 -= num8 % num7;
						result = false;
					}
					int num9 = 0;
					int j = 0;
					while (j < num8)
					{
						num9 += 10;
						j += num7;
					}
					H.IntArrayPointers[i] = new int[num9];
					int[] array2 = H.IntArrayPointers[i];
					H.CounterIntMassPointers[i] = num9;
					int num10 = 0;
					int num11 = 0;
					while (num11 < num8)
					{
						num10 = this.SetObjectHeader(num10, array2, array[num11], array[num11 + 1], array[num11 + 2], 0, (double)array[num11 + num], (double)array[num11 + num2], (double)array[num11 + num3], (double)array[num11 + num4]);
						array2[num10++] = array[num11 + num5];
						array2[num10++] = array[num11 + num6];
						num11 += num7;
					}
					if (num10 != H.CounterIntMassPointers[i])
					{
						result = false;
					}
					array = null;
				}
			}
			return result;
		}

		/// <summary>
		/// Copies 10 per-level values into the header array and returns the next free index.
		/// </summary>
		private int LoadParametricArray(int[] parametricArray, int offset, int[] loadArray)
		{
			int num = 0;
			while (num < 10)
			{
				parametricArray[offset] = loadArray[num];
				num++;
				offset++;
			}
			return offset;
		}

		/// <summary>
		/// Stores the byte size of each level's string array, as ReturnCountByte computes it, into
		/// the header.
		/// </summary>
		private int LoadParametricArray(int[] parametricArray, int offset, string[][] loadArray)
		{
			int num = 0;
			while (num < 10)
			{
				parametricArray[offset] = this.ReturnCountByte(loadArray[num]);
				num++;
				offset++;
			}
			return offset;
		}

		/// <summary>
		/// Byte size of a string array as UTF-16 with a 2-byte terminator each: (Length+1)*2 per
		/// string. For example, ["ab","c"] gives 6+4=10, and null gives 0. The size is unpadded,
		/// and the readers round it up to a multiple of 4.
		/// </summary>
		private int ReturnCountByte(string[] arrayString)
		{
			int num = 0;
			if (arrayString != null)
			{
				for (int i = 0; i < arrayString.Length; i++)
				{
					num += (arrayString[i].Length + 1) * 2;
				}
			}
			return num;
		}

		/// <summary>
		/// Writes the first count strings as one block. Each string is converted to UTF-16, capped
		/// at 1022 bytes, followed by 00 00, padded with zeros to a multiple of 4, run through
		/// gostofb and written. The return value is the padded length. For example, "ab" takes
		/// 4+2=6 bytes and writes 8. The shared list is cleared after each block, so every call
		/// starts empty.
		/// </summary>
		private int WriteArrayStringsToFileEncryptionGOST(Stream recordStream, string[] arrayString, int count, GOSTAlgorithm GostAlgorithm)
		{
			if (count == 0)
			{
				return 0;
			}
			for (int i = 0; i < count; i++)
			{
				byte[] bytes = Encoding.Default.GetBytes(arrayString[i]);
				byte[] bytes2 = Encoding.Convert(Encoding.Default, Encoding.Unicode, bytes);
				for (int j = 0; j < bytes2.Length; j++)
				{
					if (j >= 1022)
					{
						break;
					}
					this.GlobalListBytesToSave.Add(bytes2[j]);
				}
				this.GlobalListBytesToSave.Add(0);
				this.GlobalListBytesToSave.Add(0);
			}
			int num = this.GlobalListBytesToSave.Count;
			if (num % 4 != 0)
			{
				num -= num % 4;
				num += 4;
			}
			byte[] array = new byte[num];
			Array.Copy(this.GlobalListBytesToSave.ToArray(), array, this.GlobalListBytesToSave.Count);
			this.GlobalListBytesToSave.Clear();
			GostAlgorithm.gostofb(array, 0, array, 0, array.Length);
			recordStream.Write(array, 0, num);
			return num;
		}

		/// <summary>
		/// Writes count ints with BitConverter, which uses the machine byte order. A count of zero
		/// or less writes nothing.
		/// </summary>
		private void WriteArrayIntToFile(Stream recordStream, int[] array, int count)
		{
			if (count > 0)
			{
				byte[] array2 = new byte[count * 4];
				for (int i = 0; i < count; i++)
				{
					Array.Copy(BitConverter.GetBytes(array[i]), 0, array2, i * 4, 4);
				}
				recordStream.Write(array2, 0, array2.Length);
			}
		}

		/// <summary>
		/// Writes str as UTF-16 capped at 1022 bytes, masks it with the same pair rule as the
		/// Unicode branch of EncryptionMask, and adds 00 00. ReadOneLineAndDecryptionUnicode reads
		/// this layout back, and its byte count matches the header's (Length+1)*2 when no cap
		/// applies.
		/// </summary>
		private void WriteStringWithEncryptionMask(Stream recordStream, string str)
		{
			int num = str.Length * 2;
			if (num > 1022)
			{
				num = 1022;
			}
			byte[] bytes = Encoding.Default.GetBytes(str);
			byte[] bytes2 = Encoding.Convert(Encoding.Default, Encoding.Unicode, bytes);
			Array.Copy(bytes2, this.GlobalArrayBytesToLoad, num);
			for (int i = 0; i < num; i++)
			{
				if (i % 2 != 0 || this.GlobalArrayBytesToLoad[i] != 255 || this.GlobalArrayBytesToLoad[i + 1] != 255)
				{
					this.GlobalArrayBytesToLoad[i] ^= 255;
				}
				else
				{
					i += 2;
				}
			}
			this.GlobalArrayBytesToLoad[num] = 0;
			this.GlobalArrayBytesToLoad[num + 1] = 0;
			recordStream.Write(this.GlobalArrayBytesToLoad, 0, num + 2);
		}

		/// <summary>
		/// Writes the body of the map file after the header in the exact order a loader must read
		/// it: country, region and city names and indices, layers, traffic points, then each
		/// level's boundaries, polygons, polylines and points, and finally the graph ints. It
		/// writes nothing and returns false when H.SecureFormatMein is set.
		/// </summary>
		private bool SaveAgvMapToFile(VectorMapAbstract H, string SaveFileName, int[] arrayOptions, int[] graphArray)
		{
			uint[] array = new uint[2];
			uint[] array2 = new uint[8];
			// Placeholder key material.
			array[0] = 0x00000000u;
			array[1] = 0x00000000u;
			array2[0] = 0x00000000u;
			array2[1] = 0x00000000u;
			array2[2] = 0x00000000u;
			array2[3] = 0x00000000u;
			array2[4] = 0x00000000u;
			array2[5] = 0x00000000u;
			array2[6] = 0x00000000u;
			array2[7] = 0x00000000u;
			// One GOSTAlgorithm instance, built from these two arrays, processes every string
			// block in the file.
			GOSTAlgorithm hCoder = new GOSTAlgorithm(array, array2);
			bool result = false;
			int num = 0;
			if (!H.SecureFormatMein)
			{
				Stream stream = new FileStream(SaveFileName, FileMode.Create);
				if (stream != null)
				{
					this.WriteArrayIntToFile(stream, arrayOptions, arrayOptions.Length);
					this.WriteStringWithEncryptionMask(stream, H.NameMapMpRead);
					this.WriteStringWithEncryptionMask(stream, H.PravaMpRead);
					this.WriteArrayStringsToFileEncryptionGOST(stream, H.NameCountry, H.CountNameCountry, hCoder);
					this.WriteArrayStringsToFileEncryptionGOST(stream, H.NameRegions, H.CountNameRegions, hCoder);
					this.WriteArrayIntToFile(stream, H.IndexRegionInCountries, H.CountNameRegions);
					this.WriteArrayStringsToFileEncryptionGOST(stream, H.NameSity, H.CountNameSity, hCoder);
					this.WriteArrayIntToFile(stream, H.IndexSityInRegions, H.CountNameSity);
					this.WriteArrayIntToFile(stream, H.MassNumberOfLayers, 10);
					this.WriteArrayIntToFile(stream, H.IntTraffPoints, H.CountIntTraffPoints);
					num = 0;
					while (num <= H.MaxMpLavel)
					{
						this.WriteArrayIntToFile(stream, H.MassBoundaryMaps[num], H.CountBoundaryMaps[num]);
						this.WriteArrayStringsToFileEncryptionGOST(stream, H.StringArrayPolygone[num], H.CounterStringPolygone[num], hCoder);
						this.WriteArrayStringsToFileEncryptionGOST(stream, H.AllInfArrayPolygone[num], H.CounterStringPolygone[num], hCoder);
						this.WriteArrayIntToFile(stream, H.IntArrayPolygone[num], H.CounterIntMassPolygone[num]);
						this.WriteArrayStringsToFileEncryptionGOST(stream, H.StringArrayPolyline[num], H.CounterStringPolyline[num], hCoder);
						this.WriteArrayStringsToFileEncryptionGOST(stream, H.AllInfArrayPolyline[num], H.CounterStringPolyline[num], hCoder);
						this.WriteArrayIntToFile(stream, H.IntArrayPolyline[num], H.CounterIntMassPolyline[num]);
						this.WriteArrayStringsToFileEncryptionGOST(stream, H.StringArrayPointers[num], H.CounterStringPointers[num], hCoder);
						this.WriteArrayStringsToFileEncryptionGOST(stream, H.AllInfArrayPointers[num], H.CounterStringPointers[num], hCoder);
						this.WriteArrayIntToFile(stream, H.IntArrayPointers[num], H.CounterIntMassPointers[num]);
						num++;
					}
					if (graphArray != null && graphArray.Length > 0)
					{
						this.WriteArrayIntToFile(stream, graphArray, graphArray.Length);
					}
					// The level loop ends at MaxMpLavel+1, so this reports true once the file has
					// been written.
					if (num == H.MaxMpLavel + 1)
					{
						result = true;
					}
					stream.Close();
				}
			}
			return result;
		}

		/// <summary>
		/// Parses one object's coordinate text and appends its record to IntMass[mpLevel], its
		/// label and extra text to StringMass and AllInf, and advances the H counters. It also
		/// widens the bounding box held in InFindStringClass. The method always returns true.
		/// </summary>
		internal bool CreationSingleObject(VectorMapAbstract H, string stringData, TypeGeoObject linePolygon, int type, string Label, string FileStreet, int mpLevel, int IntCityIdx, bool VnutrenniiPolygon, BaseLoader.FindGeoSizeMap InFindStringClass, int SpLim, int OneWay, int classofroad, List<BaseLoader.NodeSettings> NodeMalerReadIn, List<string>[] StringMass, List<string>[] AllInf, List<int>[] IntMass)
		{
			// Spaces are removed, the outer parentheses stripped and "),(" joined, so
			// "(1.5,2.5),(3,4)" becomes the tokens 1.5, 2.5, 3, 4.
			string[] tokens = stringData.Replace(" ", "").TrimEnd(new char[] { ')' }).TrimStart(new char[] { '(' }).Replace("),(", ",").Split(new char[] { ',' });
			// The point count starts from the token count and is set to the stored pairs after parsing.
			int pointCount = tokens.Length / 2;
			double xmax = InFindStringClass.Xmax;
			double ymax = InFindStringClass.Ymax;
			double xmin = InFindStringClass.Xmin;
			double ymin = InFindStringClass.Ymin;
			if (linePolygon == TypeGeoObject.POLYLINE)
			{
				// Packs the polyline flags above the 16-bit city index. SpLim 0–7 goes in bits
				// 17–19, OneWay is shifted to bit 20 without a range check, and classofroad 0–4
				// goes in bits 21–23.
				int flags = (SpLim > -1 && SpLim < 8) ? (SpLim << 17) : 0;
				int flagsToo = 0;
				flags |= OneWay << 20;
				if (classofroad > -1 && classofroad < 5)
				{
					flags |= classofroad << 21;
				}
				List<int> list = IntMass[mpLevel];
				int position = this.SetObjectHeader(H.CounterIntMassPolyline[mpLevel], list, type, pointCount, IntCityIdx, flags, flagsToo, 0.0, 0.0, 0.0, 0.0);
				int lastToken = tokens.Length - 1;
				int i = 0;
				// Tokens are read as latitude then longitude. If the latitude fails to parse, the
				// next token is skipped too, and if the longitude fails, the pair is dropped. An
				// odd last token is ignored because the loop stops at Length-1.
				while (i < lastToken)
				{
					double latitude;
					if (double.TryParse(tokens[i++], NumberStyles.Number, CultureInfo.InvariantCulture, out latitude))
					{
						double longitude;
						if (double.TryParse(tokens[i++], NumberStyles.Number, CultureInfo.InvariantCulture, out longitude))
						{
							if (xmin > longitude)
							{
								xmin = longitude;
							}
							if (xmax < longitude)
							{
								xmax = longitude;
							}
							if (ymin > latitude)
							{
								ymin = latitude;
							}
							if (ymax < latitude)
							{
								ymax = latitude;
							}
							// Stored longitude first, scaled by 1e7 and rounded by
							// Convert.ToInt32. For example, 55.75 becomes 557500000.
							list.Add(Convert.ToInt32(longitude * 10000000.0));
							list.Add(Convert.ToInt32(latitude * 10000000.0));
							position += 2;
						}
					}
					else
					{
						i++;
					}
				}
				// Recounts the points actually stored, using the fact that position grew by 8 for
				// the header and 2 per pair. Index Count-2n-7 is the header's counter slot, which
				// comes after the type and before 6 more header ints and the 2n coordinates.
				pointCount = (position - H.CounterIntMassPolyline[mpLevel] - 8) / 2;
				list[list.Count - pointCount * 2 - 7] = pointCount;
				// Adds one node id per point. NodeMalerReadIn must be sorted by point number
				// ascending. Points with no entry get -1, and the largest id is kept in
				// H.MaxNodeId. A polyline record is therefore 8+3n ints.
				if (NodeMalerReadIn.Count > 0)
				{
					int node = 0;
					for (int j = 0; j < pointCount; j++)
					{
						if (node < NodeMalerReadIn.Count && NodeMalerReadIn[node].number == j)
						{
							int nodeId = NodeMalerReadIn[node++].nodeid;
							if (H.MaxNodeId < nodeId)
							{
								H.MaxNodeId = nodeId;
							}
							list.Add(nodeId);
						}
						else
						{
							list.Add(-1);
						}
					}
					position += pointCount;
				}
				else
				{
					for (int k = 0; k < pointCount; k++)
					{
						list.Add(-1);
					}
					position += pointCount;
				}
				StringMass[mpLevel].Add(Label);
				AllInf[mpLevel].Add(FileStreet);
				H.CounterIntMassPolyline[mpLevel] = position;
				H.CounterStringPolyline[mpLevel]++;
			}
			else if (linePolygon == TypeGeoObject.POLYGONE)
			{
				// 65536 sets bit 16, just above the 16-bit city index, to mark an inner polygon.
				int flags = VnutrenniiPolygon ? 65536 : 0;
				int flagsToo = 0;
				List<int> list = IntMass[mpLevel];
				int position = this.SetObjectHeader(H.CounterIntMassPolygone[mpLevel], list, type, pointCount, IntCityIdx, flags, flagsToo, 0.0, 0.0, 0.0, 0.0);
				int lastToken = tokens.Length - 1;
				int l = 0;
				while (l < lastToken)
				{
					double latitude;
					if (double.TryParse(tokens[l++], NumberStyles.Number, CultureInfo.InvariantCulture, out latitude))
					{
						double longitude;
						if (double.TryParse(tokens[l++], NumberStyles.Number, CultureInfo.InvariantCulture, out longitude))
						{
							if (xmin > longitude)
							{
								xmin = longitude;
							}
							if (xmax < longitude)
							{
								xmax = longitude;
							}
							if (ymin > latitude)
							{
								ymin = latitude;
							}
							if (ymax < latitude)
							{
								ymax = latitude;
							}
							list.Add(Convert.ToInt32(longitude * 10000000.0));
							list.Add(Convert.ToInt32(latitude * 10000000.0));
							position += 2;
						}
					}
					else
					{
						l++;
					}
				}
				StringMass[mpLevel].Add(Label);
				AllInf[mpLevel].Add(FileStreet);
				pointCount = (position - H.CounterIntMassPolygone[mpLevel] - 8) / 2;
				list[list.Count - pointCount * 2 - 7] = pointCount;
				H.CounterIntMassPolygone[mpLevel] = position;
				H.CounterStringPolygone[mpLevel]++;
			}
			else if (linePolygon == TypeGeoObject.POINTERS)
			{
				int flags = 0;
				int flagsToo = 0;
				List<int> list = IntMass[mpLevel];
				int position = this.SetObjectHeader(H.CounterIntMassPointers[mpLevel], list, type, pointCount, IntCityIdx, flags, flagsToo, 0.0, 0.0, 0.0, 0.0);
				int lastToken = tokens.Length - 1;
				int m = 0;
				while (m < lastToken)
				{
					double latitude;
					if (double.TryParse(tokens[m++], NumberStyles.Number, CultureInfo.InvariantCulture, out latitude))
					{
						double longitude;
						if (double.TryParse(tokens[m++], NumberStyles.Number, CultureInfo.InvariantCulture, out longitude))
						{
							if (xmin > longitude)
							{
								xmin = longitude;
							}
							if (xmax < longitude)
							{
								xmax = longitude;
							}
							if (ymin > latitude)
							{
								ymin = latitude;
							}
							if (ymax < latitude)
							{
								ymax = latitude;
							}
							list.Add(Convert.ToInt32(longitude * 10000000.0));
							list.Add(Convert.ToInt32(latitude * 10000000.0));
							position += 2;
						}
					}
					else
					{
						m++;
					}
				}
				StringMass[mpLevel].Add(Label);
				AllInf[mpLevel].Add(FileStreet);
				pointCount = (position - H.CounterIntMassPointers[mpLevel] - 8) / 2;
				list[list.Count - pointCount * 2 - 7] = pointCount;
				H.CounterIntMassPointers[mpLevel] = position;
				H.CounterStringPointers[mpLevel]++;
			}
			InFindStringClass.Xmax = xmax;
			InFindStringClass.Ymax = ymax;
			InFindStringClass.Xmin = xmin;
			InFindStringClass.Ymin = ymin;
			return true;
		}

		/// <summary>
		/// Writes an 8-int header into an array at position and returns position+8. The double
		/// bounds are truncated toward zero.
		/// </summary>
		private int SetObjectHeader(int position, int[] arrayInt, int type, int counter, int IntCityIdxAndFlagVar, int FlagVarToo, double minx, double miny, double maxx, double maxy)
		{
			arrayInt[position++] = type;
			arrayInt[position++] = counter;
			arrayInt[position++] = IntCityIdxAndFlagVar;
			arrayInt[position++] = FlagVarToo;
			arrayInt[position++] = (int)minx;
			arrayInt[position++] = (int)miny;
			arrayInt[position++] = (int)maxx;
			arrayInt[position++] = (int)maxy;
			return position;
		}

		/// <summary>
		/// List form used by CreationSingleObject. The city index is masked to its low 16 bits
		/// before the flags are ORed in. For example, 70000 becomes 4464.
		/// </summary>
		private int SetObjectHeader(int position, List<int> listInt, int type, int counter, int IntCityIdx, int FlagVar, int FlagVarToo, double minx, double miny, double maxx, double maxy)
		{
			listInt.Add(type);
			listInt.Add(counter);
			listInt.Add((IntCityIdx & 65535) | FlagVar);
			listInt.Add(FlagVarToo);
			listInt.Add((int)minx);
			listInt.Add((int)miny);
			listInt.Add((int)maxx);
			listInt.Add((int)maxy);
			position += 8;
			return position;
		}

		/// <summary>
		/// Appends 8 header ints that have already been combined, with no masking and no position
		/// tracking.
		/// </summary>
		private void SetObjectHeader(List<int> listInt, int type, int counter, int IntCityIdxAndFlagVar, int FlagVarToo, int minx, int miny, int maxx, int maxy)
		{
			listInt.Add(type);
			listInt.Add(counter);
			listInt.Add(IntCityIdxAndFlagVar);
			listInt.Add(FlagVarToo);
			listInt.Add(minx);
			listInt.Add(miny);
			listInt.Add(maxx);
			listInt.Add(maxy);
		}

		/// <summary>
		/// Chooses the database loader for H. If System.Data.SQLite.dll sits next to this assembly,
		/// the database path becomes the map name with a .db3 extension (city.agv becomes city.db3)
		/// and an SQLiteDBLoader is used. Otherwise it uses an EmptyDBLoader. A null H is ignored.
		/// </summary>
		internal void SetConnectSqlite(string lpMapFileName, VectorMap H)
		{
			if (H != null)
			{
				string text = string.Empty;
				try
				{
					text = Assembly.GetExecutingAssembly().Location;
				}
				catch
				{
					text = string.Empty;
				}
				if (!string.IsNullOrEmpty(text) && File.Exists(Path.Combine(Path.GetDirectoryName(text), "System.Data.SQLite.dll")))
				{
					H.strPathSQLite = Path.ChangeExtension(lpMapFileName, ".db3");
					H.abstractDBLoader = new SQLiteDBLoader();
					return;
				}
				H.abstractDBLoader = new EmptyDBLoader();
			}
		}

		/// <summary>
		/// Builds one map per file in the top level of dirName. Files with no matching loader, or
		/// whose CreateMap returns null, are skipped.
		/// </summary>
		internal static VectorMap[] LoadAtlas(string dirName, bool fPriorityMp)
		{
			List<VectorMap> list = new List<VectorMap>();
			foreach (string text in Directory.GetFiles(dirName))
			{
				BaseLoader baseLoader = BaseLoader.LoaderByFileName(text);
				if (baseLoader != null)
				{
					VectorMap vectorMap = baseLoader.CreateMap(text, fPriorityMp);
					if (vectorMap != null)
					{
						list.Add(vectorMap);
					}
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Merges each loaded map into H. When AddMap returns a map, that map becomes the target
		/// for the remaining merges and is the one returned.
		/// </summary>
		internal static VectorMap AddAtlas(string dirName, VectorMap H, bool fPriorityMp)
		{
			VectorMap[] array = BaseLoader.LoadAtlas(dirName, fPriorityMp);
			foreach (VectorMap vectorMap in array)
			{
				VectorMap vectorMap2 = H.AddMap(vectorMap);
				if (vectorMap2 != null)
				{
					H = vectorMap2;
				}
			}
			return H;
		}

		/// <summary>
		/// Reads the first 4 bytes as an Int32 and picks the loader for that format marker, or
		/// returns null for an unknown one. 24233 is the marker SaveMap writes for unencrypted
		/// files. The stream is left 4 bytes further on.
		/// </summary>
		public static BaseLoader AGVLoaderByStream(Stream stream)
		{
			byte[] array = new byte[4];
			stream.Read(array, 0, array.Length);
			switch (BitConverter.ToInt32(array, 0))
			{
			case 62891:
				return new AGVLoader1();
			case 62892:
				return new AGVLoader2();
			case 62925:
				return new AGVLoader3();
			case 24233:
				return new AGVLoader4();
			}
			return null;
		}

		/// <summary>
		/// The extension is compared in lower case. For .agv the file is opened only to read its
		/// marker and is then closed. A file of 4 bytes or fewer gives null, as does any other
		/// extension, including .agvp.
		/// </summary>
		public static BaseLoader LoaderByFileName(string fileName)
		{
			string a = Path.GetExtension(fileName).ToLower();
			switch (a)
			{
			case ".mp":
				return new MPLoader();
			case ".agv":
				{
					Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
					if (stream.Length > 4L)
					{
						BaseLoader result = BaseLoader.AGVLoaderByStream(stream);
						stream.Close();
						return result;
					}
					stream.Close();
					return null;
				}
			case ".gpx":
				return new GPXLoader();
			}
			return null;
		}

		public virtual VectorMap CreateMap(string lpMapFileName, bool fPriorityMp)
		{
			return null;
		}

		public virtual VectorMap CreateMap(Stream str, bool fPriorityMp)
		{
			return null;
		}

		/// <summary>
		/// Builds the 210-int header (840 bytes) and then writes the file. The layout is: 0 the
		/// marker, 1 zero, 2 a constant, 3–132 thirteen blocks of 10 per-level values, 133–134 the
		/// level range, 135–140 the extents and centre scaled by 1e7, 141–154 the counts and byte
		/// sizes, and 155 the graph length, with the rest zero. Only the unencrypted path calls
		/// SaveAgvMapToFile, and with IsEncrypt the method returns false.
		/// </summary>
		public virtual bool SaveMap(VectorMap H, string lpMapFileName, Graph graph, string PutKeyBin, bool IsEncrypt)
		{
			if (H.SecureFormat)
			{
				return false;
			}
			int[] array = new int[210];
			int i = 0;
			if (IsEncrypt)
			{
				lpMapFileName = Path.ChangeExtension(lpMapFileName, ".agvp");
				array[i] = 24218;
			}
			else
			{
				lpMapFileName = Path.ChangeExtension(lpMapFileName, ".agv");
				array[i] = 24233;
			}
			i++;
			array[i++] = 0;
			array[i++] = -1985229329;
			i = this.LoadParametricArray(array, i, H.CounterIntMassPolygone);
			i = this.LoadParametricArray(array, i, H.CounterIntMassPolyline);
			i = this.LoadParametricArray(array, i, H.CounterIntMassPointers);
			i = this.LoadParametricArray(array, i, H.CounterStringPolygone);
			i = this.LoadParametricArray(array, i, H.CounterStringPolyline);
			i = this.LoadParametricArray(array, i, H.CounterStringPointers);
			i = this.LoadParametricArray(array, i, H.CountBoundaryMaps);
			i = this.LoadParametricArray(array, i, H.StringArrayPolygone);
			i = this.LoadParametricArray(array, i, H.AllInfArrayPolygone);
			i = this.LoadParametricArray(array, i, H.StringArrayPolyline);
			i = this.LoadParametricArray(array, i, H.AllInfArrayPolyline);
			i = this.LoadParametricArray(array, i, H.StringArrayPointers);
			i = this.LoadParametricArray(array, i, H.AllInfArrayPointers);
			array[i++] = H.MinMpLavel;
			array[i++] = H.MaxMpLavel;
			array[i++] = Convert.ToInt32(H.HandleInXmax * 10000000.0);
			array[i++] = Convert.ToInt32(H.HandleInYmax * 10000000.0);
			array[i++] = Convert.ToInt32(H.HandleInXmin * 10000000.0);
			array[i++] = Convert.ToInt32(H.HandleInYmin * 10000000.0);
			array[i++] = Convert.ToInt32(H.HandleCentrX * 10000000.0);
			array[i++] = Convert.ToInt32(H.HandleCentrY * 10000000.0);
			// Total ints on level 0 across polygons, polylines and points.
			array[i++] = H.CounterIntMassPolygone[0] + H.CounterIntMassPolyline[0] + H.CounterIntMassPointers[0];
			array[i++] = (H.NameMapMpRead.Length + 1) * 2;
			array[i++] = (H.PravaMpRead.Length + 1) * 2;
			array[i++] = H.CoefficientMass;
			array[i] = (int)H.ProjectionMercatorFlag;
			i++;
			array[i++] = H.NumberOfLayers;
			array[i++] = H.CountNameSity;
			array[i++] = this.ReturnCountByte(H.NameSity);
			array[i++] = H.CountIntTraffPoints;
			array[i++] = H.MaxNodeId;
			array[i++] = H.CountNameCountry;
			array[i++] = this.ReturnCountByte(H.NameCountry);
			array[i++] = H.CountNameRegions;
			array[i++] = this.ReturnCountByte(H.NameRegions);
			int[] array2 = null;
			int num = 0;
			if (graph != null)
			{
				array2 = graph.SaveGraphToInt();
				num = array2.Length;
			}
			array[i] = num;
			i++;
			while (i < 210)
			{
				array[i] = 0;
				i++;
			}
			// The graph ints go last in the body, and their count is stored at header index 155.
			return !IsEncrypt && this.SaveAgvMapToFile(H, lpMapFileName, array, array2);
		}

		/// <summary>
		/// Sets the palette priority for a type when SetGetPalette is true, or reads it into
		/// Priority when it is false. On set the value is truncated to a byte, so 300 becomes 44.
		/// It returns false only when the type is missing from the palette for that kind. Any other
		/// kind returns true and does nothing.
		/// </summary>
		public static bool PrioritySetGet(int type, ref int Priority, TypeGeoObject LinePolygon, bool SetGetPalette)
		{
			if (LinePolygon == TypeGeoObject.POLYLINE)
			{
				int num = PaletteInfoArray.TypeFind(PaletteInfoArray.PolylinePalItems, type);
				if (num == -1)
				{
					return false;
				}
				if (SetGetPalette)
				{
					PaletteInfoArray.PolylinePalItems[num].LayerPriority = (byte)Priority;
				}
				else
				{
					Priority = (int)PaletteInfoArray.PolylinePalItems[num].LayerPriority;
				}
			}
			if (LinePolygon == TypeGeoObject.POLYGONE)
			{
				int num2 = PaletteInfoArray.TypeFind(PaletteInfoArray.PolygonePalItems, type);
				if (num2 == -1)
				{
					return false;
				}
				if (SetGetPalette)
				{
					PaletteInfoArray.PolygonePalItems[num2].LayerPriority = (byte)Priority;
				}
				else
				{
					Priority = (int)PaletteInfoArray.PolygonePalItems[num2].LayerPriority;
				}
			}
			if (LinePolygon == TypeGeoObject.POINTERS)
			{
				int num3 = PaletteInfoArray.TypeFind(PaletteInfoArray.PointPalItems, type);
				if (num3 == -1)
				{
					return false;
				}
				if (SetGetPalette)
				{
					PaletteInfoArray.PointPalItems[num3].LayerPriority = (byte)Priority;
				}
				else
				{
					Priority = (int)PaletteInfoArray.PointPalItems[num3].LayerPriority;
				}
			}
			return true;
		}

		/// <summary>
		/// Sets the shared projection when its byte value is below 3, and returns false otherwise.
		/// Getting always succeeds.
		/// </summary>
		public static bool SetGetTypeProjections(ref MapProjection TypeProjections, bool SetGet)
		{
			if (SetGet)
			{
				if ((byte)TypeProjections < 3)
				{
					PaletteInfoArray.ProjectionMercator = TypeProjections;
					return true;
				}
				return false;
			}
			else
			{
				TypeProjections = PaletteInfoArray.ProjectionMercator;
			}
			return true;
		}

		/// <summary>
		/// Scratch buffer used by the line readers and by WriteStringWithEncryptionMask. Each call
		/// overwrites its contents.
		/// </summary>
		internal byte[] GlobalArrayBytesToLoad = new byte[1024];

		/// <summary>
		/// Collects the bytes of one GOST block while it is written. It is cleared after each
		/// block.
		/// </summary>
		internal List<byte> GlobalListBytesToSave = new List<byte>();

		/// <summary>
		/// Starts outside any valid degree range, so the first coordinate sets both the minimum and
		/// the maximum on each axis.
		/// </summary>
		internal class FindGeoSizeMap
		{
			internal double Xmax = -400.0;

			internal double Ymax = -400.0;

			internal double Xmin = 400.0;

			internal double Ymin = 400.0;
		}

		/// <summary>
		/// One node entry in CreationSingleObject: number is the point index within the object, and
		/// nodeid is the id recorded for that point.
		/// </summary>
		internal class NodeSettings
		{
			internal int number;

			internal int nodeid;

			internal int var;
		}

	}
}
