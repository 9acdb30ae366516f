/*
 * Parses a flat run of BER-TLV elements into BerTlv objects and converts between byte arrays and
 * hex strings. parseTlv walks the input once, reading each element's tag bytes, then its length
 * field, then skipping over the value. GetInt turns tag bytes and long-form length bytes into
 * big-endian integers. Each element keeps its own copy of its complete tag-length-value bytes,
 * with the tag number, value length and value offset alongside. Elements are read at one level
 * only, and SubTlv is filled only by whoever sets it.
 */
namespace melleLor
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Each instance describes one element, and Value is cut out of that element's own rawData
    /// rather than out of the original input.
    /// </summary>
    internal class BerTlv
    {
        private int tag;
        private int length;
        /// <summary>
        /// Offset of the first value byte within rawData, which is the count of tag bytes plus
        /// length bytes; for 5F 20 02 41 42 it is 3.
        /// </summary>
        private int valueoffset;
        private byte[] rawData;
        private List<BerTlv> subTlv;

        private BerTlv(int tag, int length, int valueoffset, byte[] rawData)
        {
            this.tag = tag;
            this.length = length;
            this.valueoffset = valueoffset;
            this.rawData = rawData;
        }

        public int Tag
        {
            get
            {
                return this.tag;
            }
        }

        public byte[] RawData
        {
            get
            {
                return this.rawData;
            }
        }

        public byte[] Value
        {
            get
            {
                byte[] value = new byte[this.length];
                // A new array is built on every read, so changing the returned bytes leaves
                // rawData as it was.
                Array.Copy(this.rawData, this.valueoffset, value, 0, this.length);
                return value;
            }
        }

        public List<BerTlv> SubTlv
        {
            get
            {
                return this.subTlv;
            }

            set
            {
                this.subTlv = value;
            }
        }

        public static List<BerTlv> parseTlv(byte[] rawTlv)
        {
            List<BerTlv> result = new List<BerTlv>();
            parseTlv(rawTlv, result);
            return result;
        }

        private static void parseTlv(byte[] rawTlv, List<BerTlv> result)
        {
            // current marks the start of the element being read and next advances through its tag,
            // length and value; once an element is complete, the loop header moves current up to
            // next.
            for (int next = 0, current = 0; next < rawTlv.Length; current = next)
            {
                bool findSubTag = (rawTlv[next] & 0x20) != 0;
                // Low five bits all set mean the tag number continues in further bytes; for
                // example, a first byte of 0x5F.
                bool multiTagBytes = (rawTlv[next] & 0x1F) == 0x1F;
                next++;
                // Later tag bytes follow while each has its top bit set; the last one has it clear.
                while (multiTagBytes && next < rawTlv.Length && (rawTlv[next] & 0x80) != 0) next++;
                // Steps past the final tag byte, the one whose top bit is clear, so 5F 20 ends up
                // as a two-byte tag.
                if (multiTagBytes) next++;

                // If the input ends right after a tag, no element is made for it, and the loop
                // stops because current then equals the input length.
                if (next < rawTlv.Length)
                {
                    // Tag bytes are read big-endian, so 5F 20 becomes 0x5F20 and a one-byte tag
                    // 0x53 stays 0x53.
                    int index = BerTlv.GetInt(rawTlv, current, next - current);
                    bool multiLenBytes = (rawTlv[next] & 0x80) != 0;
                    // With the top bit clear, the byte itself is the length (0 to 127). With it
                    // set, its low bits give how many following bytes hold the length; for
                    // example, 82 01 00 is two bytes giving 256.
                    int len = multiLenBytes ? GetInt(rawTlv, next + 1, rawTlv[next] & 0x1F) : rawTlv[next];
                    // Moves past the length field: one byte in short form, or the count byte plus
                    // its length bytes in long form.
                    next = multiLenBytes ? next + (rawTlv[next] & 0x1F) + 1 : next + 1;
                    next += len;
                    byte[] tlv = new byte[next - current];
                    // If the stated length runs past the end of the input, Array.Copy throws
                    // ArgumentException here and no element list is returned.
                    Array.Copy(rawTlv, current, tlv, 0, next - current);
                    // valueoffset is the element size minus the value length; for 5F 20 02 41 42
                    // that is 5 - 2 = 3.
                    BerTlv element = new BerTlv(index, len, next - current - len, tlv);
                    result.Add(element);
                }
            }
        }

        private static int GetInt(byte[] data, int offset, int length)
        {
            int result = 0;
            for (int index = 0; index < length; index++)
            {
                // Big-endian accumulation: a length of 0 yields 0, and bytes beyond the fourth
                // push the earliest ones out of the int.
                result = (result << 8) | data[offset + index];
            }

            return result;
        }

        /// <summary>
        /// byteArrayToString.
        /// </summary>
        /// <param name="ba">given byte array.</param>
        /// <returns>byte string.</returns>
        public static string byteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
            {
                // Two lowercase hex digits per byte, so {0x0A, 0xFF} gives "0aff" and an empty
                // array gives an empty string.
                hex.AppendFormat("{0:x2}", b);
            }

            return hex.ToString();
        }

        /// <summary>
        /// StringToByteArray.
        /// </summary>
        /// <see cref="https://stackoverflow.com/questions/311165/how-do-you-convert-byte-array-to-hexadecimal-string-and-vice-versa"/>
        /// <param name="hex">incoming string to convert to byte array.</param>
        /// <returns>byte array.</returns>
        public static byte[] StringToByteArray(string hex)
        {
            try
            {
                int NumberChars = hex.Length;
                byte[] bytes = new byte[]{0xFF, 0xFF};
                // An odd-length string loses its last character, so "abc" is converted as "ab" and
                // yields {0xAB}.
                if (odd(NumberChars))
                {
                    if (NumberChars > 0)
                    {
                        NumberChars--;
                    }
                }

                bytes = new byte[NumberChars / 2];
                for (int i = 0; i < NumberChars; i += 2)
                {
                     // Each pair of characters is parsed as base 16; a pair that is not hex makes
                     // Convert.ToByte throw FormatException.
                     bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
                }

                return bytes;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// odd number.
        /// </summary>
        /// <param name="input">incoming number.</param>
        /// <returns>bool.</returns>
        public static bool odd(int input)
        {
            // input % 2 is -1, 0 or 1, so i is -2, 0 or 2, and any nonzero value counts as odd; -3
            // and 5 both return true.
            int i = input % 2 * 2;
            if (i == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
