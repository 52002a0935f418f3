/*
 * Holds a double-precision parameter and converts it to and from its 8-byte big-endian form. It
 * turns strings or other objects into those bytes and formats the value for display with a number
 * of decimals derived from Resolution.
 */
using SOLVIZA.FieldBus.HART.Common.Unit;
using System;
using System.Text;

namespace SOLVIZA.FieldBus.HARTDD.Parser.Common
{
    public class DoubleParam : Param
    {
        #region Variables & Properties
        private double value;
        public double Value
        {
            get { return value; }
            set { this.value = value; }
        }
        #endregion Variables & Properties

        /// <summary>
        /// The size argument is ignored and 8 is passed to the base. The value starts as NaN and
        /// Resolution starts at 6.
        /// </summary>
        public DoubleParam(string name, string label, ushort size, StoreType storeage)
            : base(name, label, 8, storeage)
        {
            this.value = double.NaN;
            Resolution = 6;
        }

        public override byte[] ToBigEndianBytes()
        {
            // BitConverter uses host byte order, so reversing the bytes gives big-endian order on
            // a little-endian host.
            byte[] nums = BitConverter.GetBytes(this.value);
            Array.Reverse(nums);
            return nums;
        }

        public override byte[] ToBigEndianBytes(object valObj)
        {
            try
            {
                double valReq = 0;
                if (valObj is string) {
                    string strVal = valObj as string;
                    if (strVal == null)
                    {
                        return null;
                    }
                    valReq = Convert.ToDouble(strVal);
                }
                else
                {
                    valReq = Convert.ToDouble(valObj) ;
                }

                byte[] nums = BitConverter.GetBytes(valReq);
                Array.Reverse(nums);
                return nums;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Returns 0 when fewer than 8 bytes are available from startIndex (for example, 10 bytes
        /// with startIndex 3, since 3 + 8 &gt; 10). Returns -1 when the base Equals reports the
        /// bytes already match, and 1 after decoding the bytes into value.
        /// </summary>
        public override int SetValue(byte[] bigEndianBytes, int startIndex)
        {
            if (bigEndianBytes == null || bigEndianBytes.Length == 0) return 0;
            if (startIndex + 8 > bigEndianBytes.Length) return 0;
            if (this.Equals(bigEndianBytes, startIndex)) return -1;

            byte[] bs = new byte[8];
            Array.Copy(bigEndianBytes, startIndex, bs, 0, bs.Length);
            Array.Reverse(bs);
            this.value = BitConverter.ToDouble(bs, 0);
            return 1;
        }

        /// <summary>
        /// The number of decimals is Resolution minus Param.Integerbits of the truncated value,
        /// with a floor of zero; for example, Resolution 6 and a count of 2 give format F4. With
        /// Resolution 0 or below, the default ToString is used.
        /// </summary>
        public override string ToString()
        {
            int intBits = Param.Integerbits((long)value);
            int dight = 0;
            if(intBits < Resolution)
                dight = Resolution - intBits;

            if (Resolution > 0)
                return value.ToString(string.Format("F{0}", dight));
            else
                return value.ToString();
        }

        public override string ToString(string format)
        {
            return value.ToString(format);
        }

        public override string ToString(string format, IFormatProvider formatProvider)
        {
            return value.ToString(format, formatProvider);
        }
    }
}
