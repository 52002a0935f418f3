/*
 * Converts between 8-bit ASCII and HART packed ASCII, where each character keeps 6 bits and every
 * four characters fill three bytes. The string overload upper-cases the text and pads it with
 * spaces to a fixed width before packing. Decode unpacks the bytes and maps each 6-bit value back
 * to ASCII.
 */
using System;
using System.Text;

namespace SOLVIZA.FieldBus.HARTDD.Parser.Common
{
    /// <summary>
    /// HCF_SPEC 183 - Table A.1
    /// </summary>
    public class PackedASCII
    {
        public static byte[] Encode(byte[] ascs, int startIndex, int length)
        {
            if (ascs == null) return null;

            int i, j;
            uint uiWord;

            // The input is cut to length and limited to 32 characters, which gives at most 24
            // packed bytes. Even 5 characters take ceil(5/4)*3 = 6 bytes.
            int ascLen = ascs.Length - startIndex;
            if (ascLen > length) ascLen = length;
            if (ascLen <= 0 || ascLen > 32) return null;

            byte[] pascs = new byte[(int)Math.Ceiling(ascLen / 4.0) * 3];

            int packetIndex = 0;
            for (i = 0; i < ascLen / 4; i++, startIndex += 4)
            {
                uiWord = 0;
                // Each character's low 6 bits go to bits 7..2 and are then shifted up. After four
                // passes the first character is in bits 31..26 and the 24 packed bits fill bits
                // 31..8, which the next loop writes out high byte first.
                for (j = 0; j < 4; j++)
                {
                    uiWord |= (byte)(ascs[startIndex + j] << 2);
                    uiWord <<= 6;
                }

                for (j = 0; j < 3; j++)
                    pascs[packetIndex++] = (byte)(uiWord >> (8 * (3 - j)));
            }

            if (ascLen % 4 != 0)
            {
                uiWord = 0;
                // A final partial group fills its missing characters with 0x80, whose bits 7..2
                // form the 6-bit value 0x20; Decode turns that value back into an ASCII space.
                for (j = 0; j < 4; j++)
                {
                    // different with origin table
                    if (j < ascLen % 4)
                        uiWord |= (byte)(ascs[startIndex + j] << 2);
                    else
                        uiWord |= (byte)(0x80);
                    uiWord <<= 6;
                }

                for (j = 0; j < 3; j++)
                    pascs[packetIndex++] = (byte)(uiWord >> (8 * (3 - j)));
            }

            return pascs;
        }

        public static byte[] Encode(string str, int capacity)
        {
            if (str == null) return null;

            // Fills a buffer with spaces up to the builder's capacity, then writes the upper-cased
            // text over it. So "abc" with capacity 8 becomes "ABC     " and packs to 6 bytes;
            // longer text is cut off.
            StringBuilder sb = new StringBuilder(capacity);
            int i = 0;
            for (; i < sb.Capacity; i++)
            {
                sb.Append(' ');
            }

            string orgstr = str.ToUpper();
            for (i = 0; i < orgstr.Length && i < sb.Length; i++)
            {
                sb[i] = orgstr[i];
            }

            string newstr = sb.ToString();
            byte[] newstrByte = new byte[Encoding.ASCII.GetByteCount(newstr)];
            int byteLen = Encoding.ASCII.GetBytes(newstr, 0, newstr.Length, newstrByte, 0);

            // If the padded text is wider than 32 characters, Encode returns null.
            return Encode(newstrByte, 0, byteLen);
        }

        public static byte[] Decode(byte[] pascs, int startIndex, int length)
        {
            if (pascs == null) return null;

            int i, j;
            uint uiWord;

            int pascLen = pascs.Length - startIndex;
            if (pascLen > length) pascLen = length;
            // At most 24 packed bytes are accepted, which yields up to 32 characters; the output
            // length is ceil(pascLen/3)*4.
            if (pascLen <= 0 || pascLen > 24) return null;

            byte[] ascs = new byte[(int)Math.Ceiling(pascLen / 3.0) * 4];

            int ascIndex = 0;
            byte[] tmp;

            for (i = 0; i < pascLen / 3; i++, startIndex += 3)
            {
                tmp = new byte[4];
                // The three bytes are loaded in reverse order into a UInt32, so on a little-endian
                // host the first byte forms bits 23..16. Characters are then read from bits 23..18
                // downward.
                tmp[0] = pascs[startIndex + 2];
                tmp[1] = pascs[startIndex + 1];
                tmp[2] = pascs[startIndex + 0];
                uiWord = BitConverter.ToUInt32(tmp, 0);
                for (j = 0; j < 4; j++, ascIndex++)
                {
                    ascs[ascIndex] = (byte)((uiWord >> (6 * (3 - j))) & 0x3F);
                    // Values without bit 0x20 get 0x40 added, so the 6-bit value 0x01 becomes 'A'
                    // (0x41) while 0x21 stays '!'.
                    if ((ascs[ascIndex] & 0x20) == 0)
                        ascs[ascIndex] += 0x40;
                    ascs[ascIndex] &= 0x7F;
                }
            }

            if (pascLen % 3 != 0)
            {
                // Missing bytes of a final group are filled with 0xFF, so characters with no bits
                // left decode as 0x3F. A single leftover byte still yields four characters.
                if (pascLen % 3 == 1)
                {
                    tmp = new byte[4];
                    tmp[0] = 0xFF;
                    tmp[1] = 0xFF;
                    tmp[2] = pascs[startIndex + 0];
                    uiWord = BitConverter.ToUInt32(tmp, 0);
                }
                else
                {
                    tmp = new byte[4];
                    tmp[0] = 0xFF;
                    tmp[1] = pascs[startIndex + 1];
                    tmp[2] = pascs[startIndex + 0];
                    uiWord = BitConverter.ToUInt32(tmp, 0);
                }

                for (j = 0; j < 4; j++, ascIndex++)
                {
                    ascs[ascIndex] = (byte)((uiWord >> (6 * (3 - j))) & 0x3F);
                    if ((ascs[ascIndex] & 0x20) == 0)
                        ascs[ascIndex] += 0x40;
                    ascs[ascIndex] &= 0x7F;
                }
            }

            return ascs;
        }
    }
}
