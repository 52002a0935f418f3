/*
 * Converts integer, float, date and time values of a device description to and from the big-endian
 * bytes that the HART commands carry. IntegerParam does the work for every integer kind: the
 * fixed-size subclasses only pick a byte count and signedness, and DateParam and TimeParam add a
 * view of the stored integer as a date or a time. Each SetValue checks that the buffer is long
 * enough, decodes, marks the parameter Good and reports whether the value changed.
 * ToBigEndianBytes(object) encodes a candidate value without changing the parameter.
 */
using System;
using System.Globalization;

namespace SOLVIZA.FieldBus.HARTDD.Parser.Common
{
    /// <summary>
    /// An unsigned or signed integer of 1 to 4 bytes.
    /// </summary>
    public class IntegerParam : Param
    {
        private long value;
        /// <summary>
        /// When set, SetValue reads a first byte with its top bit set as negative.
        /// </summary>
        private bool signed;

        public IntegerParam(string name, string label, ushort size, StoreType storeage, bool signed)
            : base(name, label, size, storeage)
        {
            this.signed = signed;
        }

        public long Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Writes the low bytesNumber bytes of value, most significant first, so 0x1234 in 2 bytes
        /// gives 12 34. A negative value yields its two's complement, so -2 gives FF FE.
        /// </summary>
        public override byte[] ToBigEndianBytes()
        {
            byte[] bytes = new byte[bytesNumber];
            for (int i = 0; i < bytesNumber; i++)
                bytes[i] = (byte)(value >> (8 * (bytesNumber - 1 - i)));
            return bytes;
        }

        public override byte[] ToBigEndianBytes(object valObj)
        {
            try
            {
                // Text is parsed with the invariant culture; any other object goes through
                // Convert.ToInt64.
                long v = valObj is string ? long.Parse((string)valObj, CultureInfo.InvariantCulture) : Convert.ToInt64(valObj);
                // Encodes through a clone so that this parameter's own value stays as it is.
                IntegerParam tmp = (IntegerParam)Clone();
                tmp.value = v;
                return tmp.ToBigEndianBytes();
            }
            catch { }
            return null;
        }

        public override int SetValue(byte[] bigEndianBytes, int startIndex)
        {
            // Returns 0 without touching value or Status when the bytes stop short of the field.
            if (bigEndianBytes == null || startIndex + bytesNumber > bigEndianBytes.Length) return 0;
            long v = 0;
            for (int i = 0; i < bytesNumber; i++)
                v = (v << 8) | bigEndianBytes[startIndex + i];
            // Sign extension: for a signed 2-byte field FF FE, v is 65534, and subtracting 1 << 16
            // gives -2.
            if (signed && bytesNumber > 0 && (bigEndianBytes[startIndex] & 0x80) != 0)
                v -= 1L << (8 * bytesNumber);
            // The result is -1 only when the parameter was already Good and holds the same number.
            // A first read after Bad or Waiting always returns 1.
            bool same = IsGood && v == value;
            value = v;
            Status = ParamStatus.Good;
            return same ? -1 : 1;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    public class Int8Param : IntegerParam
    {
        /// <summary>
        /// The size argument is ignored: this field is always 1 byte and signed, as the other fixed
        /// kinds below fix theirs.
        /// </summary>
        public Int8Param(string name, string label, ushort size, StoreType storeage) : base(name, label, 1, storeage, true) { }
    }

    public class Int16Param : IntegerParam
    {
        public Int16Param(string name, string label, ushort size, StoreType storeage) : base(name, label, 2, storeage, true) { }
    }

    public class UInt8Param : IntegerParam
    {
        public UInt8Param(string name, string label, ushort size, StoreType storeage) : base(name, label, 1, storeage, false) { }
    }

    public class UInt16Param : IntegerParam
    {
        public UInt16Param(string name, string label, ushort size, StoreType storeage) : base(name, label, 2, storeage, false) { }
    }

    public class UInt24Param : IntegerParam
    {
        public UInt24Param(string name, string label, ushort size, StoreType storeage) : base(name, label, 3, storeage, false) { }
    }

    /// <summary>
    /// A 4-byte IEEE 754 float.
    /// </summary>
    public class SingleParam : Param
    {
        /// <summary>
        /// Starts as NaN, which ToString shows until a reply sets the value.
        /// </summary>
        private float value = float.NaN;

        public SingleParam(string name, string label, ushort size, StoreType storeage)
            : base(name, label, 4, storeage)
        {
        }

        public float Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public override byte[] ToBigEndianBytes()
        {
            return HART.Hart.FloatToBytes(value);
        }

        public override byte[] ToBigEndianBytes(object valObj)
        {
            try
            {
                // Text is parsed with the invariant culture, so "1.5" is read the same way on any
                // system locale.
                float v = valObj is string ? float.Parse((string)valObj, CultureInfo.InvariantCulture) : Convert.ToSingle(valObj);
                return HART.Hart.FloatToBytes(v);
            }
            catch { }
            return null;
        }

        public override int SetValue(byte[] bigEndianBytes, int startIndex)
        {
            if (bigEndianBytes == null || startIndex + 4 > bigEndianBytes.Length) return 0;
            float v = HART.Hart.BytesToFloat(bigEndianBytes, startIndex);
            // float.Equals treats NaN as equal to NaN, so a repeated NaN reply counts as
            // unchanged.
            bool same = IsGood && v.Equals(value);
            value = v;
            Status = ParamStatus.Good;
            return same ? -1 : 1;
        }

        /// <summary>
        /// With a Resolution, shows that many significant digits (as DoubleParam does).
        /// </summary>
        public override string ToString()
        {
            if (Resolution > 0)
            {
                // The digits of the integer part are subtracted from Resolution to get the
                // decimals. With 12.3456 and Resolution 5, intBits is 2, so the format is F3 and
                // the text is "12.346". When the integer part has Resolution digits or more, F0 is
                // used.
                int intBits = Param.Integerbits((long)value);
                return value.ToString(string.Format("F{0}", intBits < Resolution ? Resolution - intBits : 0));
            }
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

    /// <summary>
    /// A date of 3 bytes: day, month, year - 1900.
    /// </summary>
    public class DateParam : IntegerParam
    {
        public DateParam(string name, string label, ushort size, StoreType storeage) : base(name, label, 3, storeage, false) { }

        /// <summary>The date held (1 January 1900 when the bytes hold no date).</summary>
        public DateTime Date
        {
            get
            {
                // The stored integer's three big-endian bytes are day, month and year - 1900, in
                // that order.
                byte[] b = ToBigEndianBytes();
                // Bytes that form no real date, including the all-zero value of a parameter never
                // read, fall back to 1 January 1900.
                try { return new DateTime(b[2] + 1900, b[1], b[0]); }
                catch (ArgumentOutOfRangeException) { return new DateTime(1900, 1, 1); }
            }
        }

        /// <summary>A DateTime is sent as day, month, year - 1900.</summary>
        public override byte[] ToBigEndianBytes(object valObj)
        {
            if (valObj is DateTime)
            {
                DateTime date = (DateTime)valObj;
                // Only years from 1900 to 2155 fit in the year byte, so any other year returns
                // null.
                if (date.Year < 1900 || date.Year > 1900 + 255) return null;
                // 15 March 2024 becomes 15, 3, 124, which the integer holds as 983932.
                return new byte[] { (byte)date.Day, (byte)date.Month, (byte)(date.Year - 1900) };
            }
            return base.ToBigEndianBytes(valObj);
        }

        public override string ToString()
        {
            byte[] b = ToBigEndianBytes();
            // The text is month/day/year, so the bytes 15, 3, 124 show as 03/15/2024.
            return string.Format("{0:D2}/{1:D2}/{2:D4}", b[1], b[0], b[2] + 1900);
        }
    }

    /// <summary>
    /// A time of day of 4 bytes, in 1/32 ms.
    /// </summary>
    public class TimeParam : IntegerParam
    {
        public TimeParam(string name, string label, ushort size, StoreType storeage) : base(name, label, 4, storeage, false) { }

        /// <summary>The time in milliseconds.</summary>
        public double Millisecond
        {
            // The stored count is in units of 1/32 ms, so 48 gives 1.5.
            get { return Value / 32.0; }
        }

        /// <summary>A TimeSpan is sent in 1/32 ms.</summary>
        public override byte[] ToBigEndianBytes(object valObj)
        {
            if (valObj is TimeSpan)
                return base.ToBigEndianBytes((long)(((TimeSpan)valObj).TotalMilliseconds * 32));
            return base.ToBigEndianBytes(valObj);
        }

        public override string ToString()
        {
            return TimeSpan.FromMilliseconds(Value / 32.0).ToString();
        }
    }

    /// <summary>
    /// Bytes of a command that carry no value of their own (reserved bytes).
    /// </summary>
    public class NullParam : IntegerParam
    {
        /// <summary>
        /// Keeps whatever size it is given, unsigned, so the reserved bytes are read and written as
        /// one number.
        /// </summary>
        public NullParam(string name, string label, ushort size, StoreType storeage) : base(name, label, size, storeage, false) { }
    }

    /// <summary>
    /// A value that belongs to this side (a property of the calibrator), not to a command.
    /// </summary>
    public class PropertyParam : IntegerParam
    {
        /// <summary>
        /// A size of 0 becomes 4 bytes.
        /// </summary>
        public PropertyParam(string name, string label, ushort size, StoreType storeage) : base(name, label, size == 0 ? (ushort)4 : size, storeage, false) { }
    }
}
