/*
 * Reads and writes the name tables, integer lists and encoded strings that make up a saved map
 * file, and resolves label text from the loaded tables. Name tables are UTF-16 strings, each
 * ending in two zero bytes, padded to whole 32-bit words and passed through TeaCipher.Transform
 * with a key and table. SaveToFile writes these pieces in one fixed order, so a reader has to take
 * them back in that same order. The shared RawBytes list is scratch space for the name-table
 * methods, and each one clears it before use. TeaCipher.Initialize is called before any transform
 * in SaveToFile and DecryptBuffer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using App.Loader;

namespace Maler
{
    public partial class HandleMap : HandleMapAbstract
    {
        /// <summary>
        /// Fills names[0..count) from a padded block of size bytes at offset, and moves offset past
        /// that block. It returns false if the block runs past length, or if the parsed names end
        /// too far from the block's end.
        /// </summary>
        internal override bool ReadNameTableWithChecksum(byte[] data, string[] names, int count, int size, ref int offset, int length, uint[] key, uint[] table)
        {
            if (count == 0) return true;
            // Rounds up to whole words, e.g. size 10 becomes 10 - 2 + 4 = 12 bytes, or 3 words.
            if ((size % 4) != 0)
            {
                size -= size % 4;
                size += 4;
            }
            if ((offset + size) > length)
            {
                return false;
            }
            byte[] decrypted = new byte[size];

            size /= 4;
            int[] words = new int[size];

            int index = 0;

            // Copying section of data to new array.
            for (; index < size; index++, offset += 4)
            {
                // BitConverter reads in machine byte order, and GetBytes below writes back in the
                // same order, so the bytes round-trip unchanged apart from the transform.
                words[index] = BitConverter.ToInt32(data, offset);
            }

            TeaCipher.Transform(words, words, size, key, table);

            for (index = 0; index < size; index++)
            {
                Array.Copy(BitConverter.GetBytes(words[index]), 0,
                    decrypted, index * 4, 4);
            }

            size *= 4;

            index = 0; // Index counter for decrypted info.
            int nameIndex = 0; // Index counter for second array.

            // Index keeps running across names, so each name starts right after the previous
            // terminator. For example, bytes 41 00 00 00 42 00 00 00 give "A" then "B", and leave
            // index at 8.
            for (; nameIndex < count; nameIndex++)
            {
                RawBytes.Clear();
                for (; index < size; index++)
                {
                    // Check if we are beginning a string.
                    if ((index % 2) == 0)
                    {
                        // The zero pair is only tested at even offsets, so a high byte of zero
                        // followed by a low byte of zero from the next character is never taken as
                        // a terminator.
                        if ((decrypted[index] == 0)
                            && (decrypted[index + 1] == 0))
                        {
                            // The current byte is part of a terminatig 2-null bytes.
                            index += 2;
                            break;
                        }
                    }
                    RawBytes.Add(decrypted[index]);
                }

                if (RawBytes.Count > 0)
                {
                    // The raw UTF-16 bytes are converted to the default code page, then decoded
                    // with it.
                    names[nameIndex] = Encoding.Default.GetString(
                        Encoding.Convert(Encoding.Unicode, Encoding.Default,
                        RawBytes.ToArray()));
                }
                else
                {
                    // An empty entry keeps names aligned with its slot number.
                    names[nameIndex] = "";
                }
            }

            // Check for a mismatch.
            if (index < size - 4)
            {
                return false;
            }
            if (index > size)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Works the same as the array overload, but appends to names instead of filling slots, so
        /// the list grows by exactly count entries.
        /// </summary>
        internal override bool ReadNameTableWithChecksum(byte[] data, List<string> names, int count, int size, ref int offset, int length, uint[] key, uint[] table)
        {
            if (count == 0) return true;
            if ((size % 4) != 0)
            {
                size -= size % 4;
                size += 4;
            }
            if ((offset + size) > length)
            {
                return false;
            }
            byte[] decrypted = new byte[size];

            size /= 4;
            int[] words = new int[size];

            int index = 0;

            // Copying section of data to new array.
            for (; index < size; index++, offset += 4)
            {
                words[index] = BitConverter.ToInt32(data, offset);
            }

            TeaCipher.Transform(words, words, size, key, table);

            for (index = 0; index < size; index++)
            {
                Array.Copy(BitConverter.GetBytes(words[index]), 0,
                    decrypted, index * 4, 4);
            }

            size *= 4;

            index = 0; // Index counter for decrypted info.
            int nameIndex = 0; // Index counter for second array.

            for (; nameIndex < count; nameIndex++)
            {
                RawBytes.Clear();
                for (; index < size; index++)
                {
                    // Check if we are beginning a string.
                    if ((index % 2) == 0)
                    {
                        if ((decrypted[index] == 0)
                            && (decrypted[index + 1] == 0))
                        {
                            index += 2;
                            break;
                        }
                    }
                    RawBytes.Add(decrypted[index]);
                }

                // Converts from UTF-16 to the default code page and back into a string, the same
                // way as the array overload.
                if (RawBytes.Count > 0)
                {
                    names.Add(Encoding.Default.GetString(Encoding.Convert(Encoding.Unicode, Encoding.Default, RawBytes.ToArray())));
                }
                else
                {
                    // Skip to preserve counting indexes.
                    names.Add("");
                }
            }

            // Check for a mismatch.
            if (index < size - 4)
            {
                return false;
            }
            if (index > size)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sums two bytes per character plus a two-byte terminator per name, e.g. "Main" counts as
        /// 10. A null array gives 0.
        /// </summary>
        internal override int CountNames(string[] names)
        {
            int total = 0;
            if (names != null)
            {
                for (int index = 0;
                    index < names.Length;
                    index++)
                {
                    total += ((names[index].Length + 1) * 2);
                }
            }
            return total;
        }

        /// <summary>
        /// The list overload has no null check.
        /// </summary>
        internal override int CountNames(List<string> names)
        {
            int total = 0;
            for (int index = 0;
               index < names.Count;
               index++)
            {
                total += ((names[index].Length + 1) * 2);
            }
            return total;
        }

        /// <summary>
        /// Packs names[0..count) as terminated UTF-16, pads with zero bytes to a word boundary,
        /// transforms the words and writes them. It returns the number of 32-bit words written. For
        /// example, "A" and "BC" give 10 bytes, padded to 12, so it returns 3. It writes nothing
        /// and returns 0 when AccessRequired is set or count is 0.
        /// </summary>
        internal override int WriteNameTable(FileStream stream, string[] names,
            int count, uint[] key, uint[] table)
        {
            if (AccessRequired) return 0;
            if (count == 0) return 0;

            RawBytes.Clear();
            int nameIndex = 0;
            for (; nameIndex < count; nameIndex++)
            {
                // Gets the UTF-16 bytes by converting the default-code-page bytes of the name.
                byte[] nameBytes = Encoding.Convert(Encoding.Default, Encoding.Unicode, Encoding.Default.GetBytes(names[nameIndex]));
                for (int byteIndex = 0; byteIndex < nameBytes.Length; byteIndex++)
                {
                    RawBytes.Add(nameBytes[byteIndex]);
                }
                RawBytes.Add(0);
                RawBytes.Add(0);
            }

            int size = RawBytes.Count;

            if ((size % 4) != 0)
            {
                size -= size % 4;
                size += 4;
            }

            byte[] buffer = new byte[size];

            size /= 4;
            int[] words = new int[size];

            // Only RawBytes.Count bytes are copied, so the padding bytes stay zero from the array
            // allocation.
            Array.Copy(RawBytes.ToArray(), buffer, RawBytes.Count);

            // RawBytes is cleared here so no name bytes are left in the shared list.
            RawBytes.Clear();

            for (int wordIndex = 0, byteOffset = 0; wordIndex < size; wordIndex++, byteOffset += 4)
            {
                words[wordIndex] = BitConverter.ToInt32(buffer, byteOffset);
            }

            TeaCipher.Transform(words, words, size, key, table);

            for (int wordIndex = 0; wordIndex < size; wordIndex++)
            {
                Array.Copy(BitConverter.GetBytes(words[wordIndex]), 0,
                    buffer, wordIndex * 4, 4);
            }

            stream.Write(buffer, 0, size * 4);

            return size;
        }

        /// <summary>
        /// The list overload of the packing above, with the same padding, return value and early
        /// exits.
        /// </summary>
        internal override int WriteNameTable(FileStream stream, List<string> names,
            int count, uint[] key, uint[] table)
        {
            if (AccessRequired) return 0;
            if (count == 0) return 0;

            RawBytes.Clear();
            int nameIndex = 0;
            for (; nameIndex < count; nameIndex++)
            {
                // Each name is converted to UTF-16 through the default code page before its two
                // zero terminator bytes are added.
                byte[] nameBytes = Encoding.Convert(Encoding.Default, Encoding.Unicode, Encoding.Default.GetBytes(names[nameIndex]));
                for (int byteIndex = 0; byteIndex < nameBytes.Length; byteIndex++)
                {
                    RawBytes.Add(nameBytes[byteIndex]);
                }
                RawBytes.Add(0);
                RawBytes.Add(0);
            }

            int size = RawBytes.Count;

            if ((size % 4) != 0)
            {
                size -= size % 4;
                size += 4;
            }

            byte[] buffer = new byte[size];

            size /= 4;
            int[] words = new int[size];

            // The bytes past RawBytes.Count stay zero and become the padding.
            Array.Copy(RawBytes.ToArray(), buffer, RawBytes.Count);

            RawBytes.Clear();

            for (int wordIndex = 0, byteOffset = 0; wordIndex < size; wordIndex++, byteOffset += 4)
            {
                words[wordIndex] = BitConverter.ToInt32(buffer, byteOffset);
            }

            TeaCipher.Transform(words, words, size, key, table);

            for (int wordIndex = 0; wordIndex < size; wordIndex++)
            {
                Array.Copy(BitConverter.GetBytes(words[wordIndex]), 0,
                    buffer, wordIndex * 4, 4);
            }

            stream.Write(buffer, 0, size * 4);

            return size;
        }

        /// <summary>
        /// Writes values[0..count) as raw 4-byte integers in BitConverter order. A count of zero or
        /// below writes nothing. Values past count are ignored.
        /// </summary>
        internal override void WriteIntList(FileStream stream, int[] values, int count)
        {
            int total = count;
            if (total <= 0) { return; }

            byte[] buffer = new byte[count * 4];

            int index = 0;
            for (; index < count; index++)
            {
                Array.Copy(BitConverter.GetBytes(values[index]), 0,
                    buffer, index * 4, 4);
            }

            stream.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// The same as the array overload, for a list.
        /// </summary>
        internal override void WriteIntList(FileStream stream, List<int> values, int count)
        {
            int total = count;
            if (total <= 0) { return; }

            byte[] buffer = new byte[count * 4];

            int index = 0;
            for (; index < count; index++)
            {
                Array.Copy(BitConverter.GetBytes(values[index]), 0,
                    buffer, index * 4, 4);
            }

            stream.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Writes text as UTF-16 with every byte inverted by XOR 0xFF, followed by two zero bytes.
        /// For example, 'A' (41 00) becomes BE FF 00 00.
        /// </summary>
        internal override void WriteEncodedString(FileStream stream, string text)
        {
            int length = (text.Length + 1) * 2;
            byte[] buffer = new byte[length];
            // The terminator is left out of the flip loop and set afterward.
            length -= 2; // Skip the null bytes.

            Array.Copy(Encoding.Convert(Encoding.Default, Encoding.Unicode, Encoding.Default.GetBytes(
                text)), buffer, length);

            // Flip-Flop the chars.
            for (int index = 0; index < length; index++)
            {
                // At an even offset, an FF FF pair is not flipped, and the index skips ahead.
                if ((index % 2) != 0
                    || !(buffer[index] == 0XFF
                    && buffer[index + 1] == 0XFF))
                {
                    buffer[index] ^= 0XFF;
                }
                else // Skip the 2nd byte.
                {
                    index += 2;
                }
            }

            // The terminator is written as plain zeros after flipping, so it stays 00 00 and is
            // not inverted to FF FF.
            buffer[buffer.Length - 1] = 0;
            buffer[buffer.Length - 2] = 0;

            stream.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Writes the whole map to path in a fixed sequence: the header, two encoded strings, the
        /// global name tables with their offset lists, 10 section offsets, the object flags, then
        /// one block of lists and tables for each zoom level. It returns true only when every level
        /// from 0 to MaxZoomLevel was written.
        /// </summary>
        internal override bool SaveToFile(string path, int[] header, int[] debugData)
        {
            uint[] key;
            uint[] table;

            key = new uint[2];
            table = new uint[8];

            // Key and table are filled element by element, and the same arrays are handed to every
            // WriteNameTable call.
            key[0] = 0x00000000u;
            key[1] = 0x00000000u;
            table[0] = 0x00000000u;
            table[1] = 0x00000000u;
            table[2] = 0x00000000u;
            table[3] = 0x00000000u;
            table[4] = 0x00000000u;
            table[5] = 0x00000000u;
            table[6] = 0x00000000u;
            table[7] = 0x00000000u;

            TeaCipher.Initialize();

            FileStream stream = null;

            bool result = false;

            // The file is only created when AccessGranted is false. Otherwise nothing is written
            // and the result stays false.
            if (!AccessGranted)
            {
                stream = new FileStream(path, FileMode.Create);
            }

            if (stream != null)
            {
                int level = 0;

                WriteIntList(stream, header, header.Length);

                // Write map name.
                WriteEncodedString(stream, MapNameText);

                WriteEncodedString(stream, MapCopyrightText);

                // Each name table is written with the count it belongs to, e.g. ObjectInfos with
                // EdgeCount. The same pairing of table and count holds inside the loop.
                WriteNameTable(stream, ObjectInfos, EdgeCount,
                    key, table);

                WriteNameTable(stream, StreetNames, NodeCount,
                    key, table);

                WriteIntList(stream, StreetOffsets, NodeCount);

                WriteNameTable(stream, ObjectNames, StreetCount,
                    key, table);

                WriteIntList(stream, ObjectOffsets, StreetCount);

                WriteIntList(stream, SectionOffsets, 10);

                WriteIntList(stream, ObjectFlags, ObjectFlags.Count);

                // The loop also stops as soon as AccessGranted becomes true, and then level ends
                // below MaxZoomLevel + 1.
                for (level = 0; level <= MaxZoomLevel && !AccessGranted; level++)
                {
                    WriteIntList(stream, GroupIndexes[level], GroupCounts[level]);

                    WriteNameTable(stream, LabelTexts[level], TypeIds[level],
                        key, table);

                    WriteNameTable(stream, ExtraTexts[level], TypeIds[level],
                        key, table);

                    WriteIntList(stream, FirstIndexes[level], LayerCounts[level]);

                    WriteNameTable(stream, NameTexts[level], SubtypeIds[level],
                        key, table);

                    WriteNameTable(stream, ClassTexts[level], SubtypeIds[level],
                        key, table);

                    WriteIntList(stream, SecondIndexes[level], LayerOffsets[level]);

                    WriteNameTable(stream, StyleTexts[level], LevelIds[level],
                        key, table);

                    WriteNameTable(stream, GroupTexts[level], LevelIds[level],
                        key, table);

                    WriteIntList(stream, ThirdIndexes[level], LayerSizes[level]);
                }

                // Debug integers are only appended when the array is not null and not empty.
                if (debugData != null)
                {
                    if (debugData.Length > 0)
                    {
                        WriteIntList(stream, debugData, debugData.Length);
                    }
                }

                // Check if the file was written correctly.
                if (level
                    == MaxZoomLevel + 1)
                {
                    result = true;
                }

                stream.Close();

            }   // End file write.
            return result;
        }

        /// <summary>
        /// Appends label lines to text for an entry numbered from 1. It follows a chain of 1-based
        /// links from ObjectNames, to StreetNames through ObjectOffsets, to ObjectInfos through
        /// StreetOffsets. The chain stops at the first link that is out of range. For example,
        /// index 3 reads ObjectNames[2]; if ObjectOffsets[2] is 5 it reads StreetNames[4]; if
        /// StreetOffsets[4] is 0 it appends the fixed string from StringTable and stops.
        /// </summary>
        internal override void GetLabelText(int index, ref string text)
        {
            if (index <= 0)
            {
                return;
            }
            if (index > StreetCount)
            {
                return;
            }

            index--;
            // An empty object name adds nothing at all, not even the later street or info lines.
            if (ObjectNames[index].Length <= 0)
            {
                return;
            }

            text = text.Insert(text.Length
                , String.Format(StringTable.Get(16852), ObjectNames[index]));

            if (index >= ObjectOffsets.Count)
            {
                return;
            }

            // A stored link of 0 becomes -1 here, which counts as no street.
            int streetIndex = ObjectOffsets[index] - 1;
            if (streetIndex <= -1 || streetIndex >= NodeCount)
            {
                return;
            }

            text = text.Insert(text.Length
                , String.Format(StringTable.Get(17307), StreetNames[streetIndex]));

            // An info link out of range appends the StringTable entry in place of an info line.
            int infoIndex = StreetOffsets[streetIndex] - 1;
            if (infoIndex <= -1 || infoIndex >= EdgeCount)
            {
                text = text.Insert(text.Length
                    , StringTable.Get(17301));
                return;
            }

            text = text.Insert(text.Length
                , String.Format(StringTable.Get(17318), ObjectInfos[infoIndex]));
        }

        /// <summary>
        /// Transforms the first length bytes of data in place and returns true if a key could be
        /// set up. When useHash is set, the key and table come from the password if one is given,
        /// and from ComputeHashes if not. Otherwise the arrays are filled directly.
        /// </summary>
        internal override bool DecryptBuffer(byte[] data, int length, string password, bool useHash)
        {
            bool result = false;
            int paddedLength;
            uint[] key = new uint[2];
            uint[] table = new uint[8];
            byte[] hash = new byte[16];

            if (useHash)
            {
                if (password.Length > 0)
                {
                    if (!BuildHashTable(password, key, table))
                    {
                        return result;
                    }
                }
                else
                {
                    if (!ComputeHashes(key, table, hash))
                    {
                        return result;
                    }
                }
            }
            else
            {
                key[0] = 0x00000000u;
                key[1] = 0x00000000u;
                table[0] = 0x00000000u;
                table[1] = 0x00000000u;
                table[2] = 0x00000000u;
                table[3] = 0x00000000u;
                table[4] = 0x00000000u;
                table[5] = 0x00000000u;
                table[6] = 0x00000000u;
                table[7] = 0x00000000u;
            }

            TeaCipher.Initialize();

            result = true; // Assume it worked out.

            // Pads up to whole words, e.g. length 10 gives paddedLength 12. The two extra bytes
            // are zero from the allocation.
            if ((length % 4) != 0)
            {
                paddedLength = (length + 4) - (length % 4);
            }
            else
            {
                paddedLength = length;
            }

            int wordCount = paddedLength / 4;
            int[] words = new int[wordCount];
            // Create array of copied data.
            byte[] buffer = new byte[paddedLength];

            int byteIndex;

            for (byteIndex = 0; byteIndex < length; byteIndex++)
            {
                buffer[byteIndex] = data[byteIndex];
            }

            int wordIndex = 0;
            int offset = 0;

            // Copying section of data to new array.
            for (; wordIndex < wordCount; wordIndex++, offset += 4)
            {
                words[wordIndex] = BitConverter.ToInt32(buffer, offset);
            }

            TeaCipher.Transform(words, words, wordCount, key, table);

            for (wordIndex = 0; wordIndex < wordCount; wordIndex++)
                Array.Copy(BitConverter.GetBytes(words[wordIndex]), 0, buffer, wordIndex * 4, 4);

            // Only length bytes are copied back, so data keeps its size and the padding bytes are
            // dropped.
            for (byteIndex = 0; byteIndex < length; byteIndex++)
            {
                data[byteIndex] = buffer[byteIndex];
            }

            return result;
        }

        internal override bool BuildHashTable(string text, uint[] key, uint[] table)
        {
            bool result = false;

            return result;
        }

        /// <summary>
        /// Fills key and table from AltCopyrightText when it has text. The hash argument is not
        /// written here.
        /// </summary>
        internal override bool ComputeHashes(uint[] key, uint[] table,
            byte[] hash)
        {
            bool result = false;

            if (AltCopyrightText.Length > 0)
            {
                BuildHashTable(AltCopyrightText, key, table);
            }

            result = true;
            return result;
        }

        /// <summary>
        /// Copies 8 consecutive source values starting at start into target at index, and returns
        /// the next free index. For example, index 16 returns 24.
        /// </summary>
        internal override int FindSplitIndex(int index, int[] target, int[] source, int start)
        {
            for (int offset = 0; offset < 8; offset++)
            {
                target[index] = source[start + offset];
                index++;
            }
            return index;
        }

        /// <summary>
        /// Appends 8 route values and returns count + 8. The third value keeps the low 16 bits of
        /// lowPart and ORs in highPart, e.g. 0x12345 and 0x70000 give 0x72345. The coordinates are
        /// truncated toward zero by the int casts.
        /// </summary>
        internal override int ComputeRouteCost(int count, List<int> values, int first, int second, int lowPart, int highPart, int third,
            double startX, double startY, double endX, double endY)
        {
            values.Add(first);
            values.Add(second);
            values.Add((lowPart & 0xFFFF) | highPart);
            values.Add(third);
            values.Add((int)startX);
            values.Add((int)startY);
            values.Add((int)endX);
            values.Add((int)endY);
            count += 8;
            return count;
        }

        /// <summary>
        /// Appends the eight values in argument order and does not track a count.
        /// </summary>
        internal override void ComputeRouteCost(List<int> values, int first, int second, int third, int fourth,
            int fifth, int sixth, int seventh, int eighth)
        {
            values.Add(first);
            values.Add(second);
            values.Add(third);
            values.Add(fourth);
            values.Add(fifth);
            values.Add(sixth);
            values.Add(seventh);
            values.Add(eighth);
        }

        /// <summary>
        /// Copies the first 10 source values to target and moves position forward by 10.
        /// </summary>
        internal override void WriteLayerIndex(int[] target, ref int position, int[] source)
        {
            for (int index = 0; index < 10; index++)
            {
                target[position] = source[index];
                position++;
            }
        }

        /// <summary>
        /// Stores the byte size of each of the 10 name arrays, as CountNames gives it, so a null
        /// array counts as 0.
        /// </summary>
        internal override void WriteLayerIndex(int[] target, ref int position, string[][] source)
        {
            for (int index = 0; index < 10; index++)
            {
                target[position] = CountNames(source[index]);
                position++;
            }
        }

        /// <summary>
        /// Returns true only when both entries have exactly the same X and Y.
        /// </summary>
        internal override bool CheckRoutePoints(HandleEntry[] entries, int first, int second)
        {
            if (entries[first].X != entries[second].X)
            {
                return false;
            }
            if (entries[first].Y != entries[second].Y)
            {
                return false;
            }
            return true;
        }
    }
}
