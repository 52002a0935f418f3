/*
 * Converts enumerated codes and text fields to and from command bytes. EnumParam stores its code
 * through IntegerParam and adds a table of labels. AsciiParam stores text one byte per character.
 * PAsciiParam overrides only Encode and Decode to use the packed form, so it shares SetValue and
 * its change reporting.
 */
using System;
using System.Collections.Generic;

namespace SOLVIZA.FieldBus.HARTDD.Parser.Common
{
    /// <summary>
    /// An unsigned code of 1 to 4 bytes with a label for each known value (Tables).
    /// </summary>
    public class EnumParam : IntegerParam
    {
        protected Dictionary<uint, string> tables = null;

        /// <summary>
        /// A size of 0 becomes 1 byte. The code is always unsigned.
        /// </summary>
        public EnumParam(string name, string label, ushort size, StoreType storeage)
            : base(name, label, size == 0 ? (ushort)1 : size, storeage, false)
        {
        }

        /// <summary>
        /// Hides the base long Value with a uint view of the same stored number.
        /// </summary>
        public new uint Value
        {
            get { return (uint)base.Value; }
            set { base.Value = value; }
        }

        public Dictionary<uint, string> Tables
        {
            get
            {
                // Created on first use. The indexer reads the field directly, so a missing table
                // simply yields no labels.
                if (tables == null) tables = new Dictionary<uint, string>();
                return tables;
            }
        }

        /// <summary>The label of a value, or null when the table has none.</summary>
        public virtual string this[uint key]
        {
            get
            {
                string text;
                if (tables != null && tables.TryGetValue(key, out text)) return text;
                return null;
            }
        }

        public override string ToString()
        {
            // Falls back to the number: with Tables {7: "bar"}, 7 shows "bar" and 9 shows "9".
            return this[Value] ?? Value.ToString();
        }
    }

    /// <summary>
    /// An enumerated value that belongs to this side (a property of the calibrator).
    /// </summary>
    public class PropertyEnumParam : EnumParam
    {
        public PropertyEnumParam(string name, string label, ushort size, StoreType storeage)
            : base(name, label, size, storeage)
        {
        }
    }

    /// <summary>
    /// Text of Size characters, one byte each (ISO Latin-1).
    /// </summary>
    public class AsciiParam : Param
    {
        protected string value = string.Empty;

        public AsciiParam(string name, string label, ushort size, StoreType storeage)
            : base(name, label, size, storeage)
        {
        }

        public string Value
        {
            get { return value; }
            // A null is stored as an empty string, so Encode never receives null from this setter.
            set { this.value = value ?? string.Empty; }
        }

        protected virtual byte[] Encode(string text)
        {
            byte[] bytes = new byte[bytesNumber];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = i < text.Length ? (byte)text[i] : (byte)' ';
            return bytes;
        }

        protected virtual string Decode(byte[] bytes, int startIndex)
        {
            char[] chars = new char[bytesNumber];
            for (int i = 0; i < chars.Length; i++)
                chars[i] = (char)bytes[startIndex + i];
            // Trailing spaces and NUL bytes are dropped, so padded replies compare equal to the
            // text that was written.
            return new string(chars).TrimEnd(' ', '\0');
        }

        public override byte[] ToBigEndianBytes()
        {
            return Encode(value);
        }

        public override byte[] ToBigEndianBytes(object valObj)
        {
            // Any non-null object is encoded by its ToString text.
            return valObj == null ? null : Encode(valObj.ToString());
        }

        public override int SetValue(byte[] bigEndianBytes, int startIndex)
        {
            if (bigEndianBytes == null || startIndex + bytesNumber > bigEndianBytes.Length) return 0;
            string v = Decode(bigEndianBytes, startIndex);
            // The result is -1 only when the text was already Good and the decoded text is the
            // same.
            bool same = IsGood && v == value;
            value = v;
            Status = ParamStatus.Good;
            return same ? -1 : 1;
        }

        public override string ToString()
        {
            return value;
        }
    }

    /// <summary>
    /// Packed ASCII text: Size bytes hold Size * 4 / 3 characters.
    /// </summary>
    public class PAsciiParam : AsciiParam
    {
        public PAsciiParam(string name, string label, ushort size, StoreType storeage)
            : base(name, label, size, storeage)
        {
        }

        protected override byte[] Encode(string text)
        {
            // Four characters fit in three bytes, so a 24-byte field holds 32 characters.
            return PackedASCII.Encode(text, bytesNumber * 4 / 3);
        }

        protected override string Decode(byte[] bytes, int startIndex)
        {
            return System.Text.Encoding.ASCII.GetString(PackedASCII.Decode(bytes, startIndex, bytesNumber)).TrimEnd(' ');
        }
    }
}
