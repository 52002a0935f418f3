/*
 * Two display variants of EnumParam: one shows a unit code through the enum table or the HART unit
 * list, and the other treats Value as bit flags and joins the labels of every set flag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SOLVIZA.FieldBus.HARTDD.Parser.Common
{
    /// <summary>
    /// 单位参数类
    /// </summary>
    public class UnitEnumParam : EnumParam
    {
        public UnitEnumParam(string name, string label, ushort size, StoreType storeage)
            : base(name, label, size, storeage)
        {
            
        }

        public override string ToString()
        {
            // Falls back in order to the table label, then the name of the HART unit whose code is
            // Value's low byte, then the number itself.
            string label = this[this.Value];

            if (label != null)
                return label;
            else
            {
                SOLVIZA.FieldBus.HART.Common.HUnit unit = SOLVIZA.FieldBus.HART.Common.HUnit.GetUnitByCode((byte)Value);

                if (unit != null)
                    return unit.Name;
                else
                    return Value.ToString();
            }
        }
    }

    /// <summary>
    /// 位枚举参数类
    /// </summary>
    public class BitEnumParam : EnumParam
    {
        private string separator = null;

        public BitEnumParam(string name, string label, ushort size, StoreType storeage)
            : base(name, label, size, storeage)
        {
            // Flags are capped at four bytes, that is 32 bits.
            if (bytesNumber > 4)    //最大32位
                bytesNumber = 4;

            separator = ", ";       //默认以逗号作为分隔符
        }

        public override string this[uint key]
        {
            get
            {
                // The key argument is not read; each table entry whose bits are all set in Value
                // adds its label in table order. With entries 1=A, 2=B, 4=C and Value 5 the result
                // is "A, C", an entry with key 0 always matches, and no table gives null.
                if (tables != null)
                {
                    StringBuilder sb = new StringBuilder();

                    foreach (KeyValuePair<uint, string> kv in Tables)
                    {
                        if ((kv.Key & Value) == kv.Key)
                        {
                            if (sb.Length > 0 && !string.IsNullOrEmpty(separator))
                                sb.Append(separator);
                            sb.Append(kv.Value);
                        }
                    }

                    return sb.ToString();
                }

                return null;
            }
        }

        public string Separator
        {
            get 
            {
                return separator;
            }
            set
            {
                separator = value;
            }
        }
    }
}
