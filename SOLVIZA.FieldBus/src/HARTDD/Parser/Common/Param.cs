using System;
using System.Collections.Generic;
using SOLVIZA.FieldBus.HART.Common;

namespace SOLVIZA.FieldBus.HARTDD.Parser.Common
{
    /// <summary>
    /// How a parameter's value is kept: Local (only on this side; Calc, computed here), Dynamic
    /// (read again each time; Volatile, None: not kept), Const, Static (read once).
    /// </summary>
    public enum StoreType
    {
        Local,
        Dynamic,
        Const,
        Static,
        Volatile = Dynamic,
        None = Dynamic,
        Calc = Local
    }

    /// <summary>
    /// State of a parameter's value: Bad before it is read (or after a write), Waiting while a
    /// request is on the way, Good once a reply has filled it; BadIfHartError: to be read again,
    /// and kept as it is if that read fails.
    /// </summary>
    public enum ParamStatus
    {
        Bad,
        Waiting,
        Good,
        BadIfHartError
    }

    /// <summary>
    /// One variable of a device description. Its value travels big-endian in the data of the
    /// commands that read and write it (ReadCommand, WriteCommand); Status is Good once a reply
    /// has set it.
    /// </summary>
    public abstract class Param
    {
        protected string name;
        protected string label;
        protected int bytesNumber;
        protected StoreType storeage;

        public Param(string name, string label, ushort size, StoreType storeage)
        {
            this.name = name;
            this.label = label;
            this.bytesNumber = size;
            this.storeage = storeage;
            Upper = float.NaN;
            Lower = float.NaN;
            Resolution = -1;
        }

        public string Name { get { return name; } }
        public string Label { get { return label; } }
        public int Size { get { return bytesNumber; } }
        public StoreType Storeage { get { return storeage; } }
        public string ConstantUnit { get; set; }
        public int Resolution { get; set; }
        public float Upper { get; set; }
        public float Lower { get; set; }
        public string Tag { get; set; }
        public ParamStatus Status { get; set; }
        public HARTCommand ReadCommand { get; set; }
        public HARTCommand WriteCommand { get; set; }

        private List<Param> refreshRelatedParams = new List<Param>();
        private List<Param> unitRelatedParams = new List<Param>();

        /// <summary>Parameters to read again once this one is written.</summary>
        public List<Param> RefreshRelatedParams { get { return refreshRelatedParams; } }

        /// <summary>Parameters whose values are in the unit this one holds.</summary>
        public List<Param> UnitRelatedParams { get { return unitRelatedParams; } }

        /// <summary>Marks the related parameters as not read.</summary>
        public void ResetRelatedParamsStatus()
        {
            foreach (Param param in refreshRelatedParams)
                param.Status = ParamStatus.Bad;
            foreach (Param param in unitRelatedParams)
                param.Status = ParamStatus.Bad;
        }

        public bool IsGood
        {
            get { return Status == ParamStatus.Good; }
        }

        public bool HasLimit
        {
            get { return !float.IsNaN(Upper) && !float.IsNaN(Lower); }
        }

        public bool IsCanWrite
        {
            get { return WriteCommand != null; }
        }

        /// <summary>The value as sent in a command.</summary>
        public abstract byte[] ToBigEndianBytes();

        /// <summary>A value (or its text) as it would be sent; null if it does not convert.</summary>
        public abstract byte[] ToBigEndianBytes(object valObj);

        /// <summary>
        /// Reads the value from the bytes at startIndex: 1 when it changed, -1 when it is the same,
        /// 0 when the bytes do not hold it.
        /// </summary>
        public abstract int SetValue(byte[] bigEndianBytes, int startIndex);

        /// <summary>Sets the value from a value or its text: 1 when set, -1 when refused (it does not convert).</summary>
        public int SetValue(object valObj)
        {
            byte[] bytes = ToBigEndianBytes(valObj);
            if (bytes == null || SetValue(bytes, 0) == 0) return -1;
            return 1;
        }

        /// <summary>Whether the bytes at startIndex hold the current value.</summary>
        public virtual bool Equals(byte[] bigEndianBytes, int startIndex)
        {
            byte[] mine = ToBigEndianBytes();
            if (mine == null || bigEndianBytes == null || startIndex + mine.Length > bigEndianBytes.Length) return false;
            for (int i = 0; i < mine.Length; i++)
                if (mine[i] != bigEndianBytes[startIndex + i]) return false;
            return IsGood;
        }

        public virtual string ToString(string format)
        {
            return ToString();
        }

        public virtual string ToString(string format, IFormatProvider formatProvider)
        {
            return ToString();
        }

        /// <summary>
        /// A copy whose commands carry the copy in this parameter's place, so that a value set on
        /// the copy is what its write command sends.
        /// </summary>
        public Param Clone()
        {
            Param clone = (Param)MemberwiseClone();
            clone.ReadCommand = CommandWith(ReadCommand, clone);
            clone.WriteCommand = CommandWith(WriteCommand, clone);
            return clone;
        }

        private HARTCommand CommandWith(HARTCommand command, Param clone)
        {
            if (command == null) return null;
            List<DataItem> request = command.Request.ConvertAll(item => item.Param == this ? new DataItem(clone) : item);
            return new HARTCommand(command, request);
        }

        /// <summary>The parameter of that name (ignoring case), or null.</summary>
        public static Param Find(List<Param> paramList, string name)
        {
            if (paramList == null || name == null) return null;
            foreach (Param param in paramList)
                if (string.Equals(param.Name, name.Trim(), StringComparison.OrdinalIgnoreCase))
                    return param;
            return null;
        }

        /// <summary>Number of digits of the integer part: 0 gives 1, -123 gives 3.</summary>
        public static int Integerbits(long value)
        {
            int bits = 1;
            value = Math.Abs(value);
            while (value >= 10)
            {
                value /= 10;
                bits++;
            }
            return bits;
        }
    }
}
