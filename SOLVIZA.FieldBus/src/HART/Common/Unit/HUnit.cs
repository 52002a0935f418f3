/*
 * Describes a HART unit by a numeric code and three names, and finds a unit in an array by its
 * code or by any of its names. HUnit's Convert yields NaN. HTempUnit overrides Convert, holds two
 * conversion delegates, and runs the base lookups over its own static unit array.
 */
using System;

namespace SOLVIZA.FieldBus.HART.Common.Unit
{
    public class HUnit : IHUnitConverter
    {
        #region Variables
        private byte _Code;
        /// <summary>
        /// Xmids의 단위 열거 코드
        /// </summary>
        public byte Code
        {
            get { return _Code; }
            set { _Code = value; }
        }

        private string _Name;
        /// <summary>
        /// Xmids의 단위 열거 명칭
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private string _Alias;
        /// <summary>
        /// Xmids의 단위 맵핑 명칭
        /// </summary>
        public string Alias
        {
            get { return _Alias; }
            set { _Alias = value; }
        }

        private string _Official;
        /// <summary>
        /// HART 공식 단위 명칭
        /// </summary>
        public string Official
        {
            get { return _Official; }
            set { _Official = value; }
        }

        private bool _Enabled = true;
        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; }
        }
        #endregion Variables

        #region Constructors
        /// <summary>
        /// Private, so code outside the class cannot create a unit without a code and a name.
        /// </summary>
        private HUnit() { }
        public HUnit(byte code, string name, string alias, string offical)
        {
            this.Code = code;
            this.Name = name;
            this.Alias = alias;
            this.Official = offical;
        }
        /// <summary>
        /// Uses one string for Name, Alias and Official, so a name lookup can match that string
        /// through any of the three.
        /// </summary>
        public HUnit(byte code, string name)
        {
            this.Code = code;
            this.Name = this.Alias = this.Official = name;
        }
        #endregion Constructors

        /// <summary>
        /// NaN means this unit type defines no conversion; subclasses override this method.
        /// </summary>
        public virtual double Convert(double source, HUnit destUnit)
        {
            return double.NaN;
        }

        /// <summary>
        /// Scans the array in order and returns the first unit with a matching code, or null if
        /// none matches. If two units share a code, the later one is never returned.
        /// </summary>
        public static HUnit GetUnitByCode(byte code, HUnit[] unitCollection)
        {
            foreach (HUnit unit in unitCollection)
            {
                if (unit.Code == code) return unit;
            }
            return null;
        }

        /// <summary>
        /// Compares upper-cased strings, so "degC" and "DEGC" match, and returns the first unit
        /// whose Name, Alias or Official matches. The name, and all three names of every unit
        /// scanned, must be non-null because each is upper-cased.
        /// </summary>
        public static HUnit GetUnitByName(string name, HUnit[] unitCollection)
        {
            foreach (HUnit unit in unitCollection)
            {
                if (name.ToUpper() == unit.Name.ToUpper() ||
                    name.ToUpper() == unit.Alias.ToUpper() ||
                    name.ToUpper() == unit.Official.ToUpper())
                {
                    return unit;
                }
            }
            return null;
        }
    }

    public class HTempUnit : HUnit
    {
        #region Variables & Properties

        public ConvertFromCelsiusHandler ConvertFromeCelsiusHandle = null;
        public ConvertToCelsiusHandler ConvertToCelsiusHandle = null;
        #endregion Variables & Properties

        #region Constructors
        public HTempUnit(byte code, string name, string alias, string offical,
            ConvertFromCelsiusHandler convertFrom, ConvertToCelsiusHandler convertTo)
            : base(code, name, alias, offical)
        {
            this.ConvertFromeCelsiusHandle = convertFrom;
            this.ConvertToCelsiusHandle = convertTo;
        }
        /// <summary>
        /// Passes name for all three name fields and leaves both conversion handlers null.
        /// </summary>
        public HTempUnit(byte code, string name)
            : base(code, name, name, name)
        { }
        #endregion Constructors

        public override double Convert(double source, HUnit destUnit)
        {
            if (destUnit is HTempUnit)
            {
                return 0;
            }
            return double.NaN;
        }

        private static readonly HTempUnit[] UnitCollection = new HTempUnit[]
        {
        };

        /// <summary>
        /// Searches only this class's static collection, not an array supplied by the caller.
        /// </summary>
        public static HUnit GetUnitByCode(byte code)
        {
            return GetUnitByCode(code, UnitCollection);
        }

        public static HUnit GetUnitByName(string name)
        {
            return GetUnitByName(name, UnitCollection);
        }

        public delegate double ConvertFromCelsiusHandler(double celsius);
        public delegate double ConvertToCelsiusHandler(double tempValue);
    }
}
