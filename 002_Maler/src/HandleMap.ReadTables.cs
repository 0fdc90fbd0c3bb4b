/*
 * Parses map objects and reads the binary tables behind a map handle. LoadMapData splits a
 * comma-separated coordinate string into value pairs and appends them as scaled integers to a
 * per-layer list. It advances one of three pairs of per-layer counters, chosen by object type, and
 * widens the shared bounds. ApplyFlag then sizes its per-layer arrays from those same counters, so
 * the counts must be complete before it runs. The read methods walk a byte buffer through a ref
 * offset, and every string reader shares the RawBytes list as scratch space, so the readers must
 * not run at the same time.
 */
#pragma warning disable 1634, 1691

using System;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using App.Loader;

namespace Maler {
	public partial class HandleMap : HandleMapAbstract {
		internal override bool LoadMapData(string coordinates, TypeTheObject objectType, int typeCode, string label, string name, int layer, int level, bool marked, GeoBounds bounds, int firstFlag, int secondFlag, int thirdFlag, List<MapLabel> labels, List<string>[] labelLists, List<string>[] nameLists, List<int>[] dataLists) {
			// The three StringTable values are removed before splitting, so only commas separate
			// values.
			string cleaned = coordinates.Replace(StringTable.gu(17298),"").Replace(StringTable.gu(17301),"").Replace(StringTable.gu(17304),"");
			string[] parts;
			int pointCount;
			double lon;
			double lat;
			int flags;
			int extra;
			double maxLat;
			double maxLon;
			double minLat;
			double minLon;
			List<int> points;
			int lastIndex;
			int index;
			int labelIndex;
			int labelValue;
			int pointIndex;
			int padIndex;
			List<int> frontPoints;
			int frontLast;
			int frontIndex;
			List<int> backPoints;
			int backLast;
			int backIndex;

			parts= cleaned.Split(new char[]{',' });
			// pointCount comes from the raw split, not from how many pairs parse. Example: "1,2,3"
			// gives 3 parts, pointCount 1, and the loop below reads only the pair at indexes 0 and
			// 1.
			pointCount= parts.Length/2;
			flags= 0;
			extra= 0;
			// The four bound fields are copied into locals, widened by every parsed pair, and
			// written back at the end.
			maxLat= bounds.ii;
			maxLon= bounds.ij;
			minLat= bounds.ik;
			minLon= bounds.il;
			switch(objectType) {
				case TypeTheObject.TheObject:

					// A firstFlag in 0..7 lands in bits 17-19. Values outside that range are
					// dropped, while secondFlag is shifted in unconditionally.
					if(firstFlag>= 0 && firstFlag< 8) {
						firstFlag<<= 17;
						flags|= firstFlag;
					}

					flags|= secondFlag<<20;

					if(thirdFlag>= 0 && thirdFlag< 5) {
						thirdFlag<<= 21;
						flags|= thirdFlag;
					}

					// The TheObject branch tracks values in LayerOffsets and objects in
					// SubtypeIds. ApplyFlag later sizes SecondIndexes and SecondaryLists from
					// these two counters.
					points= dataLists[layer];
					PartX= LayerOffsets[layer];
					PartY= SubtypeIds[layer];
					// ComputeRouteCost receives the running value count and the list, and its
					// return value replaces the count before the coordinates are appended.
					PartX= ComputeRouteCost(PartX, points, typeCode, pointCount, level, flags, extra, 0.0,0.0,0.0,0.0);
					lastIndex= parts.Length-1;
					index= 0;
					// If the first value fails to parse, the index moves on by one only, so later
					// pairs shift by one position. If the second value fails, both values are
					// skipped.
					while(index< lastIndex) {
						if(double.TryParse(parts[index], NumberStyles.Number, CultureInfo.InvariantCulture, out lon)) {
							index++;
							if(double.TryParse(parts[index], NumberStyles.Number, CultureInfo.InvariantCulture, out lat)) { 

								if(minLat> lat) 
									minLat= lat;

								if(maxLat< lat) 
									maxLat= lat;

								if(minLon> lon) 
									minLon= lon;

								if(maxLon< lon) 
									maxLon= lon;

								// 10e+6 is 10,000,000, so a value of 55.75 is stored as
								// 557,500,000. Convert.ToInt32 throws OverflowException for
								// magnitudes above about 214.748.
								points.Add(Convert.ToInt32(lat*10e+6));
								PartX++;
								points.Add(Convert.ToInt32(lon*10e+6));
								PartX++;
							}
						}
						index++;
					}

					if(labels.Count> 0) {
						labelIndex= 0;
						pointIndex= 0;
						// Exactly pointCount values are added: the label's hn for a point whose
						// index matches the next label's hm, otherwise -1. Labels are matched only
						// in list order, so an hm that is never reached blocks every later label.
						// DefaultZoomIndex keeps the largest hn seen.
						while(pointIndex< pointCount) {
							if(labelIndex< labels.Count && labels[labelIndex].hm== pointIndex) {
								labelValue= labels[labelIndex].hn;
								if(DefaultZoomIndex< labelValue) 
									DefaultZoomIndex= labelValue;

								points.Add(labelValue);
								PartX++;
								labelIndex++;
							}
							else {
								points.Add(-1);
								PartX++;
							}
							pointIndex++;
						}
					}
					else {
						for(padIndex= 0; padIndex< pointCount; padIndex++) {
							points.Add(-1);
							PartX++;
						}
					}

					// One entry is always added to each text list per object, "" when empty, which
					// keeps the list positions aligned with the object count.
					if(label.Length> 0) {
						labelLists[layer].Add(label);
					}
					else labelLists[layer].Add("");
					if(name.Length> 0) {
						nameLists[layer].Add(name);
					}
					else nameLists[layer].Add("");

					PartY++;
					LayerOffsets[layer]= PartX;
					SubtypeIds[layer]= PartY;
					break;
				// The FrontLightMap branch uses LayerCounts and TypeIds, which size FirstIndexes
				// and PrimaryLists. A marked object sets bit 16 (0x10000) in flags. The branch
				// adds no per-point label values.
				case TypeTheObject.FrontLightMap:
		
					if(marked)
						flags|= 0x10000;

					frontPoints= dataLists[layer];
					PartZoom= LayerCounts[layer];
					ShiftKey= TypeIds[layer];
					PartZoom= ComputeRouteCost(PartZoom, frontPoints, typeCode, pointCount, level, flags, extra, 0.0,0.0,0.0,0.0);
					frontLast= parts.Length-1;
					frontIndex= 0;
					while(frontIndex< frontLast) {
						if(double.TryParse(parts[frontIndex], NumberStyles.Number, CultureInfo.InvariantCulture, out lon)) {
							frontIndex++;
							if(double.TryParse(parts[frontIndex], NumberStyles.Number, CultureInfo.InvariantCulture, out lat)) { 

								if(minLat> lat) 
									minLat= lat;

								if(maxLat< lat) 
									maxLat= lat;

								if(minLon> lon) 
									minLon= lon;

								if(maxLon< lon) 
									maxLon= lon;

								frontPoints.Add(Convert.ToInt32(lat*10e+6));
								PartZoom++;
								frontPoints.Add(Convert.ToInt32(lon*10e+6));
								PartZoom++;
							}
						}
						frontIndex++;
					}

					if(label.Length> 0) {
						labelLists[layer].Add(label);
					}
					else labelLists[layer].Add("");
					if(name.Length> 0) {
						nameLists[layer].Add(name);
					}
					else nameLists[layer].Add("");

					ShiftKey++;
					LayerCounts[layer]= PartZoom;
					TypeIds[layer]= ShiftKey;
					break;
				// The BackLightMap branch uses LayerSizes and LevelIds, which size ThirdIndexes
				// and TertiaryLists. Its flags stay 0.
				case TypeTheObject.BackLightMap: 
					backPoints= dataLists[layer];
					ColorCount= LayerSizes[layer];
					BlockCount= LevelIds[layer];
					ColorCount= ComputeRouteCost(ColorCount, backPoints, typeCode, pointCount, level, flags, extra, 0.0,0.0,0.0,0.0);
					backLast= parts.Length-1;
					backIndex= 0;
					while(backIndex< backLast) {
						if(double.TryParse(parts[backIndex], NumberStyles.Number, CultureInfo.InvariantCulture, out lon)) {
							backIndex++;
							if(double.TryParse(parts[backIndex], NumberStyles.Number, CultureInfo.InvariantCulture, out lat)) { 

								if(minLat> lat) 
									minLat= lat;

								if(maxLat< lat) 
									maxLat= lat;

								if(minLon> lon) 
									minLon= lon;

								if(maxLon< lon) 
									maxLon= lon;

								backPoints.Add(Convert.ToInt32(lat*10e+6));
								ColorCount++;
								backPoints.Add(Convert.ToInt32(lon*10e+6));
								ColorCount++;
							}
						}
						backIndex++;
					}

					if(label.Length> 0) {
						labelLists[layer].Add(label);
					}
					else labelLists[layer].Add("");
					if(name.Length> 0) {
						nameLists[layer].Add(name);
					}
					else nameLists[layer].Add("");

					BlockCount++;
					LayerSizes[layer]= ColorCount;
					LevelIds[layer]= BlockCount;
					break;
			}	
			bounds.ii= maxLat;
			bounds.ij= maxLon;
			bounds.ik= minLat;
			bounds.il= minLon;
			return true;
		}

		internal override void ClearCaches() {
			// Thirteen base values are scaled by OffsetX, and the int cast truncates. With OffsetX
			// 0.3, entry 8 becomes (int)22.5 = 22.
			SectionLengths[0]= (int)(50000.0*OffsetX);
			SectionLengths[1]= (int)(45000.0*OffsetX);
			SectionLengths[2]= (int)(25000.0*OffsetX);
			SectionLengths[3]= (int)(15000.0*OffsetX);
			SectionLengths[4]= (int)(11000.0*OffsetX);
			SectionLengths[5]= (int)(2500.0*OffsetX);
			SectionLengths[6]= (int)(750.0*OffsetX);
			SectionLengths[7]= (int)(350.0*OffsetX);
			SectionLengths[8]= (int)(75.0*OffsetX);
			SectionLengths[9]= (int)(40.0*OffsetX);
			SectionLengths[10]= (int)(30.0*OffsetX);
			SectionLengths[11]= (int)(20.0*OffsetX);
			SectionLengths[12]= (int)(10.0*OffsetX);
		}

		/// <summary>
		/// The ten layers each get entry arrays sized by TypeIds, SubtypeIds and LevelIds, and a
		/// zero count stores null. With withTexts set, the matching text arrays and the three index
		/// arrays are also rebuilt. Without it, those text and index arrays are left as they were.
		/// Any exception, such as a negative count in an array size, makes the method return false.
		/// </summary>
		internal override bool ApplyFlag(bool withTexts) {
			bool result;
			try {
				if (withTexts) {
					for (int layer= 0; layer< 10; layer++) {
						if (TypeIds[layer]!= 0) {
							PrimaryLists[layer]= new PolylineEntry[TypeIds[layer]];
							LabelTexts[layer]= new string[TypeIds[layer]];
							ExtraTexts[layer]= new string[TypeIds[layer]];
							for (int i= 0; i< PrimaryLists[layer].Length; i++)
								PrimaryLists[layer][i]= new PolylineEntry();
						}
						else {
							PrimaryLists[layer]= null;
							LabelTexts[layer]= null;
							ExtraTexts[layer]= null;
						}
						if (SubtypeIds[layer]!= 0) {
							SecondaryLists[layer]= new PolylineEntry[SubtypeIds[layer]];
							NameTexts[layer]= new string[SubtypeIds[layer]];
							ClassTexts[layer]= new string[SubtypeIds[layer]];
							for (int j= 0; j< SecondaryLists[layer].Length; j++)
								SecondaryLists[layer][j]= new PolylineEntry();
						}
						else {
							SecondaryLists[layer]= null;
							NameTexts[layer]= null;
							ClassTexts[layer]= null;
						}
						if (LevelIds[layer]!= 0) {
							TertiaryLists[layer]= new PolylineEntry[LevelIds[layer]];
							StyleTexts[layer]= new string[LevelIds[layer]];
							GroupTexts[layer]= new string[LevelIds[layer]];
							for (int k= 0; k< TertiaryLists[layer].Length; k++)	TertiaryLists[layer][k]= new PolylineEntry();
						}
						else {
							TertiaryLists[layer]= null;
							StyleTexts[layer]= null;
							GroupTexts[layer]= null;
						}
						if (LayerCounts[layer] > 0)	FirstIndexes[layer]= new int[LayerCounts[layer]];
						else FirstIndexes[layer]= null;
						if (LayerOffsets[layer] > 0) 
							SecondIndexes[layer]= new int[LayerOffsets[layer]];
						else SecondIndexes[layer]= null;
						if (LayerSizes[layer] > 0) 
							ThirdIndexes[layer]= new int[LayerSizes[layer]];
						else ThirdIndexes[layer]= null;
						if (GroupCounts[layer]!= 0) {
							GroupIndexes[layer]= new int[GroupCounts[layer]];
						} else 
							GroupIndexes[layer]= null;
					}
				}
				else {
					for (int layer= 0; layer< 10; layer++) {
						if (TypeIds[layer]!= 0) {
							PrimaryLists[layer]= new PolylineEntry[TypeIds[layer]];
							for (int i= 0; i< PrimaryLists[layer].Length; i++)
								PrimaryLists[layer][i]= new PolylineEntry();
						} else
							PrimaryLists[layer]= null;
						if (SubtypeIds[layer]!= 0) {
							SecondaryLists[layer]= new PolylineEntry[SubtypeIds[layer]];
							for (int j= 0; j< SecondaryLists[layer].Length; j++)
								SecondaryLists[layer][j]= new PolylineEntry();
						} else
							SecondaryLists[layer]= null;
						if (LevelIds[layer]!= 0) {
							TertiaryLists[layer]= new PolylineEntry[LevelIds[layer]];
							for (int k= 0; k< TertiaryLists[layer].Length; k++)	TertiaryLists[layer][k]= new PolylineEntry();
						} else
							TertiaryLists[layer]= null;
						if (GroupCounts[layer]!= 0) {
							GroupIndexes[layer]= new int[GroupCounts[layer]];
						} else 
							GroupIndexes[layer]= null;
					}
				}
				result= true;
			}
			catch {
				result= false;
			}
			return result;
		}

		/// <summary>
		/// Exactly ten ints are read in the machine's byte order into values, advancing offset by
		/// 40. values needs at least ten slots and buffer 40 bytes from offset.
		/// </summary>
		internal override void WriteIntArray(int[] values, byte[] buffer, ref int offset) {
			for (int i= 0; i< 10; i++) {	
				values[i]= BitConverter.ToInt32(buffer, offset);
				offset+= 4;
			}
		}

		/// <summary>
		/// In wide mode the method edits RawBytes, not the list it is given, using bytes.Count as
		/// the length; ReadStringValue passes RawBytes itself. An even-aligned 0xFF 0xFF pair is
		/// left alone and every other byte is XORed with 0xFF. In narrow mode each byte except 0xFF
		/// is XORed with 0xFF, so 0x3E becomes 0xC1.
		/// </summary>
		internal override void WriteByteList(List<byte> bytes, bool wide) {
			int index= 0;
			int count= bytes.Count;
			
			if(wide) {
				for(;index< count;) {
					if(index%2== 0 && RawBytes[index]== 0xFF && RawBytes[index+1]== 0xFF) {	index+= 2;
						continue;
					}
					RawBytes[index]^= 0xFF;
					index++;
				}
			}
			else {
				for(;index< count;) {
					if(bytes[index]!= 0xFF) {	bytes[index]^= 0xFF;
					}
					index++;
				}
			}
		}

		internal override void ReadStringValue(byte[] data, out string value, ref int offset, int length) {
			value= "";
			RawBytes.Clear();
			// The loop stops at a two-zero terminator that starts on an even count, which keeps
			// the check on two-byte boundaries; that terminator is consumed. It also stops when
			// fewer than two bytes remain, or after 1023 bytes without consuming a terminator.
			for(int i= 0; i< 1023;i++) {
				if(offset+1>= length)
					break;
				if(RawBytes.Count%2== 0 && data[offset]== 0 && data[offset+1]== 0) {
					offset+= 2;
					break;
				}
				RawBytes.Add(data[offset]);
				offset++;
			}
			if(RawBytes.Count> 0) {
				WriteByteList(RawBytes, true);
				// The flipped bytes are converted from UTF-16 little-endian (Encoding.Unicode) to
				// Encoding.Default bytes and then decoded with the same Default encoding.
				value= System.Text.Encoding.Default.GetString(System.Text.Encoding.Convert(System.Text.Encoding.Unicode, System.Text.Encoding.Default, RawBytes.ToArray()));
			}
		}

		internal override void ReadStringTable(byte[] data, out string value, ref int offset, int length) {
			value= "";
			RawBytes.Clear();
			// The loop reads up to 1023 bytes up to a zero byte, which is consumed, or up to the
			// end of the data.
			for(int i= 0; i< 1023;i++) {
				if(offset>= length)
					break;
				if(data[offset]== 0) {
					offset++;
					break;
				}
				RawBytes.Add(data[offset]);
				offset++;
			}
			WriteByteList(RawBytes, false);

			// After the flip, this fixed six-byte sequence yields ""; anything else is decoded
			// with code page 1251.
			if(RawBytes.Count== 6 && RawBytes[0]== 40 && RawBytes[1]== 110 && RawBytes[2]== 117 && RawBytes[3]== 108 && RawBytes[4]== 108 && RawBytes[5]== 41)
				value= "";
			else value= Encoding.GetEncoding(1251).GetString(RawBytes.ToArray());
		}

		internal override void ReadStringTable(byte[] data, string[] values, int start, int count, ref int offset, int length) {
			RawBytes.Clear();
			// The loop fills values[start] through values[start+count-1], up to 1022 bytes each.
			// If the data ends first, the remaining slots keep their old contents.
			count+= start;
			for(int entry= start; entry< count && offset< length;entry++) {
				for(int i= 0; i< 1022;i++) {
					if(offset>= length)
						break;
					if(data[offset]== 0) {
						offset++;
						break;
					}
					RawBytes.Add(data[offset]);
					offset++;
				}
				WriteByteList(RawBytes, false);
				if(RawBytes.Count== 6 && RawBytes[0]== 40 && RawBytes[1]== 110 && RawBytes[2]== 117 && RawBytes[3]== 108 && RawBytes[4]== 108 && RawBytes[5]== 41)
					values[entry]= "";
				else values[entry]= Encoding.GetEncoding(1251).GetString(RawBytes.ToArray());
				// RawBytes is cleared after each entry so the next string starts empty.
				RawBytes.Clear();
			}
		}

		/// <summary>
		/// This variant appends to values rather than filling slots, and stops appending once
		/// offset reaches length.
		/// </summary>
		internal override void ReadStringTable(byte[] data, List<string> values, int count, ref int offset, int length) {
			RawBytes.Clear();
			for(int entry= 0; entry< count && offset< length;entry++) {
				for(int i= 0; i< 1022;i++) {
					if(offset>= length)
						break;
					if(data[offset]== 0) {
						offset++;
						break;
					}
					RawBytes.Add(data[offset]);
					offset++;
				}
				WriteByteList(RawBytes, false);
				if(RawBytes.Count== 6 && RawBytes[0]== 40 && RawBytes[1]== 110 && RawBytes[2]== 117 && RawBytes[3]== 108 && RawBytes[4]== 108 && RawBytes[5]== 41)
					values.Add("");
				else values.Add(Encoding.GetEncoding(1251).GetString(RawBytes.ToArray()));
				RawBytes.Clear();
			}
		}

		internal override void ReadIntTable(byte[] data, List<int> values, int count, ref int offset, int length) {
			// The loop reads only while four whole bytes remain, so short data yields fewer than
			// count values and leaves a trailing 1-3 bytes unread.
			for(int i= 0; i< count && offset+4<= length;i++) {
				values.Add(System.BitConverter.ToInt32(data, offset));
				offset+= 4;
			}
		}

		/// <summary>
		/// This variant writes values[start] through values[start+count-1] and leaves later slots
		/// untouched if the data runs short.
		/// </summary>
		internal override void ReadIntTable(byte[] data, int[] values, int start, int count, ref int offset, int length) {
			count+= start;
			for(int entry= start; entry< count && offset+4<= length;entry++) {
				values[entry]= System.BitConverter.ToInt32(data, offset);
				offset+= 4;
			}
		}

		internal override bool ReadNameTable(byte[] data, string[] values, int start, int count, int size, ref int offset, int length, uint[] key, uint[] state) {
			// A zero count returns true without moving offset, even if size is non-zero.
			if(count== 0)
				return true;
			
			if(size< 0 || size> length- offset)
				return false;
			// size is rounded up to a multiple of 4, for example 10 becomes 12, and then checked
			// again against the remaining bytes. A false result from these checks leaves offset
			// unchanged.
			if(size%4!= 0) {
				size-= size%4;
				size+= 4;
			}
			if(size> length- offset)
				return false;

			byte[] plain= new byte[size];
			size/= 4;
			int[] words= new int[size];

			for(int i= 0; i< size;i++) {
				words[i]= System.BitConverter.ToInt32(data, offset);
				offset+= 4;
			}

			// The same words array is passed as both arguments to TeaCipher.lh along with key and
			// state, and the words it leaves are turned back into bytes below.
			TeaCipher.lh(words, words, size, key, state);

			for(int j= 0; j< size;j++) {
				Array.Copy(BitConverter.GetBytes(words[j]), 0, plain, j*4, 4);
			}

			size*= 4;
			int position= 0;
			count+= start;
			// The byte block is split at zero bytes into count strings. Once the block is used up,
			// every remaining entry gets "".
			for(int entry= start; entry< count;entry++) {
				RawBytes.Clear();
				for(;position< size;) {
					if(plain[position]== 0) {
						position++;
						break;
					}
					RawBytes.Add(plain[position]);
					position++;
				}
				if(RawBytes.Count> 0)
					values[entry]= Encoding.GetEncoding(1251).GetString(RawBytes.ToArray());
				else values[entry]= "";
			}
			// offset has already moved past the block here. The call fails if the strings end
			// before the last four bytes: with size 12, position must reach at least 8.
			if(position< size-4)
				return false;
			return true;
		}

		/// <summary>
		/// This variant appends count strings to values instead of filling slots from start. Its
		/// size checks and splitting are the same, as is the final check that position reached the
		/// last four bytes.
		/// </summary>
		internal override bool ReadNameTable(byte[] data, List<string> values, int count, int size, ref int offset, int length, uint[] key, uint[] state) {
			if(count== 0)
				return true;

			if(size< 0 || size> length- offset)
				return false;
			if(size%4!= 0) {
				size-= size%4;
				size+= 4;
			}
			if(size> length- offset)
				return false;

			byte[] plain= new byte[size];
			size/= 4;
			int[] words= new int[size];

			for(int i= 0; i< size;i++) {
				words[i]= System.BitConverter.ToInt32(data, offset);
				offset+= 4;
			}

			TeaCipher.lh(words, words, size, key, state);

			for(int j= 0; j< size;j++) {
				Array.Copy(BitConverter.GetBytes(words[j]), 0, plain, j*4, 4);
			}

			size*= 4;
			int position= 0;
			for(int entry= 0; entry< count;entry++) {
				RawBytes.Clear();
				for(;position< size;) {
					if(plain[position]== 0) {
						position++;
						break;
					}
					RawBytes.Add(plain[position]);
					position++;
				}
				if(RawBytes.Count> 0)
					values.Add(Encoding.GetEncoding(1251).GetString(RawBytes.ToArray()));
				else values.Add("");
			}
			if(position< size-4)
				return false;
			return true;
		}
	}
}
