using System;
using System.Collections.Generic;

namespace SOLVIZA.Module.Fieldbus
{
    /// <summary>
    /// The data type of a device parameter, by the FF data type index; the names for one type
    /// (the E_ names are the types of record members) are aliases of one value.
    /// </summary>
    public enum FFParmCode
    {
        UNKNOWN = 0,
        INT8 = 2,
        E_I8 = INT8,
        UINT8 = 5,
        E_U8 = UINT8,
        UINT16 = 6,
        E_U16 = UINT16,
        UINT32 = 7,
        E_U32 = UINT32,
        UNSIGNED = 0x106,
        FLOAT = 8,
        E_FLOAT = FLOAT,
        VISIBLE_STRING = 9,
        ASCII = VISIBLE_STRING,
        OCTET_STRING = 10,
        DATE = 11,
        TIME_DIFF = 13,
        UNICODE_STRING = 0x1F,
        /// <summary>One value from a list of labels.</summary>
        ENUM = 0x101,
        Enumerated1 = ENUM,
        /// <summary>Bits from a list of labels.</summary>
        ContainedValueList20 = 0x102,
        /// <summary>A record of member parameters.</summary>
        STRUCT = 0x103,
        /// <summary>The status of a process value (a record member).</summary>
        E_DFUNC = 0x104,
        /// <summary>A value and its status, edited as a pair (a record member).</summary>
        V_POLVAL = 0x105,
    }

    /// <summary>Who may read and write a parameter.</summary>
    public enum FFAccessCode
    {
        ACCESS_READ_WRITE = 0,
        RW = ACCESS_READ_WRITE,
        ACCESS_READ_ONLY = 1,
        ReadOnly = ACCESS_READ_ONLY,
        R = ACCESS_READ_ONLY,
        ACCESS_WRITE_ONLY = 2,
    }

    /// <summary>How a device stores a parameter.</summary>
    public enum FFStoreCode
    {
        STATIC = 0,
        DYNAMIC = 1,
        DYN = DYNAMIC,
        COUNTER = 2,
    }

    /// <summary>The state of a parameter's value in the comm server's cache.</summary>
    public enum ParamStatus
    {
        INIT = 0,
        READING = 1,
        VALID = 2,
    }

    /// <summary>One label of an enumerated parameter.</summary>
    public class EnumParam
    {
        public uint valueLower;
        public string strLabel;

        public EnumParam()
        {
        }

        public EnumParam(uint value, string label)
        {
            valueLower = value;
            strLabel = label;
        }
    }

    /// <summary>A device parameter as the comm server describes it.</summary>
    public class Param
    {
        public string strName;
        public string strLabel;
        public string strUnit = string.Empty;
        public ushort index;
        public uint size;
        public FFParmCode emParmCode;
        public FFAccessCode emAccess;
        public FFStoreCode emStoreType;
        public List<EnumParam> enumItem = new List<EnumParam>();
        public List<Param> subParam = new List<Param>();
        /// <summary>The parameters to read again after this one is written.</summary>
        public List<string> Relations = new List<string>();
    }
}
