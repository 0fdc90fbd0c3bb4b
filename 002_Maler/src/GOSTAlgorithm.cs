/*
 * Encrypts byte ranges with the GOST 28147-89 block cipher in gamma mode. The constructor stores
 * the IV and key and folds the eight 4-bit substitution tables into four byte tables. gostofb
 * builds a keystream block by block through gostcrypt, which runs 32 rounds using f. The temp and
 * gamma arrays are shared working state, so overlapping calls on one instance would share them.
 */
using System;

namespace Maler
{
    // класс для работы с алгоритмом шифрования ГОСТ 28147-89
    public class GOSTAlgorithm
    {
        // длина таблиц подстановки
        private const int length = 256;

        /// <summary>
        /// Counter steps added to the two halves of the gamma state on every 8-byte block.
        /// </summary>
        private const UInt32 C1 = 0x01010104;
        private const UInt32 C2 = 0x01010101;

        /// <summary>
        /// Both arrays are kept by reference, not copied; the key needs at least eight words and
        /// the IV two.
        /// </summary>
        private UInt32[] _iv = null;
        private UInt32[] _key = null;

        private Byte[] k87 = new Byte[256];
        private Byte[] k65 = new Byte[256];
        private Byte[] k43 = new Byte[256];
        private Byte[] k21 = new Byte[256];

        private UInt32[] temp = new UInt32[2];
        private UInt32[] gamma = new UInt32[2];

        // таблицы подстановки
        private Byte[] k8 = { 14, 4, 13, 1, 2, 15, 11, 8, 3, 10, 6, 12, 5, 9, 0, 7 };
        private Byte[] k7 = { 15, 1, 8, 14, 6, 11, 3, 4, 9, 7, 2, 13, 12, 0, 5, 10 };
        private Byte[] k6 = { 10, 0, 9, 14, 6, 3, 15, 5, 1, 13, 12, 7, 11, 4, 2, 8 };
        private Byte[] k5 = { 7, 13, 14, 3, 0, 6, 9, 10, 1, 2, 8, 5, 11, 12, 4, 15 };
        private Byte[] k4 = { 2, 12, 4, 1, 7, 10, 11, 6, 8, 5, 3, 15, 13, 0, 14, 9 };
        private Byte[] k3 = { 12, 1, 10, 15, 9, 2, 6, 8, 0, 13, 3, 4, 14, 7, 5, 11 };
        private Byte[] k2 = { 4, 11, 2, 14, 15, 0, 8, 13, 3, 12, 9, 7, 5, 10, 6, 1 };
        private Byte[] k1 = { 13, 2, 8, 4, 6, 15, 11, 1, 10, 9, 3, 14, 5, 0, 12, 7 };

        public GOSTAlgorithm(UInt32[] iv, UInt32[] key)
        {
            _iv = iv;
            _key = key;
            for (int i = 0; i < length; i++)
            {
                // Each combined table maps a byte through two 4-bit tables at once: for i = 0x12,
                // k8[1] = 4 and k7[2] = 8 give k87[0x12] = 0x48.
                this.k87[i] = (byte)((this.k8[i >> 4] << 4) | this.k7[i & 0xF]);
                this.k65[i] = (byte)((this.k6[i >> 4] << 4) | this.k5[i & 0xF]);
                this.k43[i] = (byte)((this.k4[i >> 4] << 4) | this.k3[i & 0xF]);
                this.k21[i] = (byte)((this.k2[i >> 4] << 4) | this.k1[i & 0xF]);
            }
        }

        // метод шифрования (64-битный режим гаммирования)
        public void gostofb(byte[] InArray, int startIndexIn, byte[] OutArray, int startIndexOut, int len)
        {
            // The IV is encrypted afresh on each call, so every call restarts the keystream from
            // the same point.
            gostcrypt(_iv, temp);
            // Only whole 8-byte blocks are processed: with len = 20, two blocks (16 bytes) are
            // written and the last 4 bytes are left untouched.
            len /= 8;
            while (len-- != 0)
            {
                temp[0] += C2;
                // A wrap past 2^32 adds the lost carry back, which makes this addition modulo 2^32
                // - 1.
                if (temp[0] < C2)
                    temp[0]++;
                temp[1] += C1;
                if (temp[1] < C1)
                    temp[1]++;
                gostcrypt(temp, gamma);

                // Gamma words are applied low byte first, eight input bytes per block; running the
                // same call on the output restores the input.
                OutArray[startIndexOut++] = (byte)(InArray[startIndexIn++] ^ (byte)gamma[0]);
                OutArray[startIndexOut++] = (byte)(InArray[startIndexIn++] ^ (byte)(gamma[0] >> 8));
                OutArray[startIndexOut++] = (byte)(InArray[startIndexIn++] ^ (byte)(gamma[0] >> 16));
                OutArray[startIndexOut++] = (byte)(InArray[startIndexIn++] ^ (byte)(gamma[0] >> 24));
                OutArray[startIndexOut++] = (byte)(InArray[startIndexIn++] ^ (byte)gamma[1]);
                OutArray[startIndexOut++] = (byte)(InArray[startIndexIn++] ^ (byte)(gamma[1] >> 8));
                OutArray[startIndexOut++] = (byte)(InArray[startIndexIn++] ^ (byte)(gamma[1] >> 16));
                OutArray[startIndexOut++] = (byte)(InArray[startIndexIn++] ^ (byte)(gamma[1] >> 24));
            }
        }

        private UInt32 f(UInt32 x)
        {
            // Each byte of x passes through its combined substitution table, then the word is
            // rotated left by 11 bits.
            x = (UInt32)(this.k87[(x >> 24) & 0xFF] << 24 | this.k65[(x >> 16) & 0xFF] << 16 | this.k43[(x >> 8) & 0xFF] << 8 | this.k21[x & 0xFF]);
            return (x << 11) | (x >> 21);
        }

        // преобразование шифрования
        private void gostcrypt(UInt32[] In, UInt32[] Out)
        {
            UInt32 n1 = In[0];
            UInt32 n2 = In[1];

            // The sums wrap modulo 2^32 under C#'s default unchecked UInt32 arithmetic; key words
            // are used in order 0 to 7 for three passes.
            n2 ^= f(n1 + _key[0]);
            n1 ^= f(n2 + _key[1]);
            n2 ^= f(n1 + _key[2]);
            n1 ^= f(n2 + _key[3]);
            n2 ^= f(n1 + _key[4]);
            n1 ^= f(n2 + _key[5]);
            n2 ^= f(n1 + _key[6]);
            n1 ^= f(n2 + _key[7]);

            n2 ^= f(n1 + _key[0]);
            n1 ^= f(n2 + _key[1]);
            n2 ^= f(n1 + _key[2]);
            n1 ^= f(n2 + _key[3]);
            n2 ^= f(n1 + _key[4]);
            n1 ^= f(n2 + _key[5]);
            n2 ^= f(n1 + _key[6]);
            n1 ^= f(n2 + _key[7]);

            n2 ^= f(n1 + _key[0]);
            n1 ^= f(n2 + _key[1]);
            n2 ^= f(n1 + _key[2]);
            n1 ^= f(n2 + _key[3]);
            n2 ^= f(n1 + _key[4]);
            n1 ^= f(n2 + _key[5]);
            n2 ^= f(n1 + _key[6]);
            n1 ^= f(n2 + _key[7]);

            // The last eight rounds take the key words in reverse order.
            n2 ^= f(n1 + _key[7]);
            n1 ^= f(n2 + _key[6]);
            n2 ^= f(n1 + _key[5]);
            n1 ^= f(n2 + _key[4]);
            n2 ^= f(n1 + _key[3]);
            n1 ^= f(n2 + _key[2]);
            n2 ^= f(n1 + _key[1]);
            n1 ^= f(n2 + _key[0]);

            // The result is written with n2 first and n1 second.
            Out[0] = n2;
            Out[1] = n1;
        }
    }
}
