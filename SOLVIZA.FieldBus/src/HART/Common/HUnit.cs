/*
 * Translates between one-byte engineering-unit codes and their display names using a fixed static
 * table, searched linearly in either direction. GetUnitByCode matches on the byte and
 * GetUnitByName matches case-insensitively on the text; each returns the first table entry that
 * matches, or null when none does. The table is built once when the class is first used, and
 * lookups hand back the table's own instances rather than new objects, so all callers share them.
 */
using System;

namespace SOLVIZA.FieldBus.HART.Common
{
    /// <summary>
    /// Holds one code and name pair, both readable and writable; the static table holds the
    /// predefined pairs, and callers can also build their own through the public constructor.
    /// </summary>
    public class HUnit
    {
        /// <summary>
        /// Because lookups return the shared table instances, assigning Code on a returned unit
        /// changes what later GetUnitByCode calls find for both the old and the new value.
        /// </summary>
        public byte Code
        {
            get { return _Code; }
            set { _Code = value; }
        }
        
        /// <summary>
        /// The same sharing applies here: renaming a returned unit changes the results of
        /// GetUnitByName for every later caller.
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        /// <summary>
        /// Stores both values as given with no range or null checks; any byte is accepted,
        /// including ones that appear nowhere in the table.
        /// </summary>
        public HUnit(byte code, string name)
        {
            _Code = code;
            _Name = name;
        }

        /// <summary>
        /// Walks the table in declaration order and stops at the first equal code, so the cost
        /// grows with the position of the entry. For example, GetUnitByCode(7) returns the "bar"
        /// entry, while GetUnitByCode(200) runs through the whole table without a match and returns
        /// null.
        /// </summary>
        public static HUnit GetUnitByCode(byte code)
        {
            foreach (HUnit unit in UnitCollection)
            {
                if (unit.Code == code)
                    return unit;
            }
            // Reached only when no entry carries the code; callers must handle the null rather
            // than expect a placeholder unit.
            return null;
        }

        /// <summary>
        /// Upper-cases both sides with the current culture on every iteration, so "PSI" finds the
        /// "psi" entry (code 6). A null name throws NullReferenceException at the first comparison.
        /// Several entries share the name "%" (codes 57, 105, 106, 148 and 150), so
        /// GetUnitByName("%") always yields code 57, the earliest of them in the table.
        /// </summary>
        public static HUnit GetUnitByName(string name)
        {
            foreach (HUnit unit in UnitCollection)
            {
                // Only letter case is ignored; spaces and symbols must match exactly, so entries
                // such as " oP" and "μg/m3 " are found only when their leading or trailing space
                // is included.
                if (name.ToUpper() == unit.Name.ToUpper())
                    return unit;
            }
            return null;
        }

        byte _Code;
        string _Name;
        /// <summary>
        /// The entries are grouped by kind of quantity rather than sorted by code, and their order
        /// is significant: when names collide, GetUnitByName returns whichever entry comes first.
        /// Moving the code 57 "%" entry below another "%" entry would therefore change the unit
        /// that name lookups return. Some codes are written in hex with the decimal value in a
        /// trailing comment, and others as cast decimal literals; both forms yield the same byte
        /// value.
        /// </summary>
        private static readonly HUnit[] UnitCollection = new HUnit[]{
		    new HUnit(0x20/*32*/,"°C"),
		    new HUnit(0x21/*33*/,"°F"),
            new HUnit(0x22/*34*/,"°R"),
            new HUnit(0x23/*35*/,"K"),
            new HUnit(0x39/*57*/,"%"),
            new HUnit((byte)1 ,"inH2O @ 68°F"),
            new HUnit((byte)2 ,"inHg @ 0°C"),
            new HUnit((byte)3 ,"ftH2O @ 68°F"),
            new HUnit((byte)4 ,"mmH2O @ 68°F"),
            new HUnit((byte)5 ,"mmHg @ 0°C"),
            new HUnit((byte)6 ,"psi"),
            new HUnit((byte)7 ,"bar"),
            new HUnit((byte)8 ,"mbar"),
            new HUnit((byte)9 ,"gf/cm2"),
            new HUnit((byte)10 ,"kgf/cm2"),
            new HUnit((byte)11 ,"Pa"),
            new HUnit((byte)12 ,"kPa"),
            new HUnit((byte)13 ,"torr"),
            new HUnit((byte)14 ,"atm"),
            new HUnit((byte)145 ,"inH2O @ 60°F"),
            new HUnit((byte)170 ,"cmH2O @ 4°C"),
            new HUnit((byte)171 ,"mH2O @ 4°C"),
            new HUnit((byte)172 ,"cmHg @ 0°C"),
            new HUnit((byte)173 ,"psf"),
            new HUnit((byte)174 ,"hPa"),
            new HUnit((byte)175 ,"psia"),
            new HUnit((byte)176 ,"kg/m2"),
            new HUnit((byte)177 ,"ftH2O @ 4°C"),
            new HUnit((byte)178 ,"ftH2O @ 60°F"),
            new HUnit((byte)179 ,"mHg @ 0°C"),
            new HUnit((byte)237 ,"MPa"),
            new HUnit((byte)238 ,"inH2O @ 4°C"),
            new HUnit((byte)239 ,"mmH2O @ 4°C"),
            new HUnit(0x24/*36*/,"mV"),
            new HUnit(0x3A/*58*/,"V"),
            new HUnit(0x27/*39*/,"mA"),
            new HUnit(0x25/*37*/,"Ω"),
            new HUnit(0xa3/*163*/,"kΩ"),
            new HUnit((byte)15 ,"ft3/min"),
            new HUnit((byte)16 ,"gal/min"),
            new HUnit((byte)17 ,"l/min"),
            new HUnit((byte)18 ,"gal @ UK /min"),
            new HUnit((byte)19 ,"m3/h"),
            new HUnit((byte)22 ,"gal/s"),
            new HUnit((byte)23 ,"Mgal/d"),
            new HUnit((byte)24 ,"l/s"),
            new HUnit((byte)25 ,"Ml/d"),
            new HUnit((byte)26 ,"ft3/s"),
            new HUnit((byte)27 ,"ft3/d"),
            new HUnit((byte)28 ,"m3/s"),
            new HUnit((byte)29 ,"m3/d"),
            new HUnit((byte)30 ,"gal@ UK /h"),
            new HUnit((byte)31 ,"gal@ UK /d"),
            new HUnit((byte)121 ,"Nm3/s"),
            new HUnit((byte)122 ,"Nl/h"),
            new HUnit((byte)123 ,"SCF/min"),
            new HUnit((byte)130 ,"ft3/h"),
            new HUnit((byte)131 ,"m3/min"),
            new HUnit((byte)132 ,"bbl/s"),
            new HUnit((byte)133 ,"bbl/min"),
            new HUnit((byte)134 ,"bbl/h"),
            new HUnit((byte)135 ,"bbl/d"),
            new HUnit((byte)136 ,"gal/h"),
            new HUnit((byte)137 ,"gal@ UK /s"),
            new HUnit((byte)138 ,"l/h"),
            new HUnit((byte)235 ,"gal/d"),
            new HUnit((byte)20 ,"ft/s"),
            new HUnit((byte)21 ,"m/s"),
			new HUnit((byte)114 ,"in/s"),
            new HUnit((byte)115 ,"in/min"),
            new HUnit((byte)116 ,"ft/min"),
            new HUnit((byte)120 ,"m/h"),
			new HUnit((byte)40 ,"gal"),
			new HUnit((byte)41 ,"l"),
			new HUnit((byte)42 ,"gal@ UK"),
			new HUnit((byte)43 ,"m3"),
			new HUnit((byte)46 ,"bbl"),
			new HUnit((byte)110 ,"bu"),
			new HUnit((byte)111 ,"yd3"),
			new HUnit((byte)112 ,"ft3"),
			new HUnit((byte)113 ,"in3"),
			new HUnit((byte)124 ,"bbl@ US"),
			new HUnit((byte)166 ,"Nm3"),
			new HUnit((byte)167 ,"Nl"),
			new HUnit((byte)168 ,"SCF"),
			new HUnit((byte)236 ,"hl"),
            new HUnit((byte)44 ,"ft"),
            new HUnit((byte)45 ,"m"),
            new HUnit((byte)47 ,"in"),
            new HUnit((byte)48 ,"cm"),
            new HUnit((byte)49 ,"mm"),
			new HUnit((byte)151 , "ft-16"),
            new HUnit((byte)50 ,"min"),
            new HUnit((byte)51 ,"s"),
            new HUnit((byte)52 ,"h"),
            new HUnit((byte)53 ,"d"),
            new HUnit((byte)60 ,"g"),
            new HUnit((byte)61 ,"kg"),
            new HUnit((byte)62 ,"t"),
            new HUnit((byte)63 ,"lb"),
            new HUnit((byte)64 ,"ton"),
            new HUnit((byte)65 ,"ton@ UK"),
            new HUnit((byte)125 ,"oz"),
            new HUnit((byte)70 ,"g/s"),
            new HUnit((byte)71 ,"g/min"),
            new HUnit((byte)72 ,"g/h"),
            new HUnit((byte)73 ,"kg/s"),
            new HUnit((byte)74 ,"kg/min"),
            new HUnit((byte)75 ,"kg/h"),
            new HUnit((byte)76 ,"kg/d"),
            new HUnit((byte)77 ,"t/min"),
            new HUnit((byte)78 ,"t/h"),
            new HUnit((byte)79 ,"t/d"),
            new HUnit((byte)80 ,"lb/s"),
            new HUnit((byte)81 ,"lb/min"),
            new HUnit((byte)82 ,"lb/h"),
            new HUnit((byte)83 ,"lb/d"),
            new HUnit((byte)84 ,"ton/min"),
            new HUnit((byte)85 ,"ton/h"),
            new HUnit((byte)86 ,"ton/d"),
            new HUnit((byte)87 ,"ton @ UK /h"),
            new HUnit((byte)88 ,"ton @ UK /d"),
            new HUnit((byte)90 ,"SG"),
            new HUnit((byte)91 ,"g/cm3"),
            new HUnit((byte)92 ,"kg/m3"),
            new HUnit((byte)93 ,"lb/gal"),
            new HUnit((byte)94 ,"lb/ft3"),
            new HUnit((byte)95 ,"g/ml"),
            new HUnit((byte)96 ,"kg/l"),
            new HUnit((byte)97 ,"g/l"),
            new HUnit((byte)98 ,"lb/in3"),
            new HUnit((byte)99 ,"ton/yd3"),
            new HUnit((byte)100 ,"°Tw"),
            new HUnit((byte)102 ,"B°"),
            new HUnit((byte)103 ,"B°@light"),
            new HUnit((byte)104 ,"Degrees API"),
			new HUnit((byte)146 ,"μg/l"),
			new HUnit((byte)147 ,"μg/m3 "),
            new HUnit(0x36 ,"cSt"),
            new HUnit(0x37 ,"cP"),
            new HUnit((byte)0x45 ,"J"),
            new HUnit((byte)89 ,"DTH"),
            new HUnit((byte)126 ,"lbf"),
            new HUnit((byte)128 ,"kWh"),
            new HUnit((byte)162 ,"Mcal@ th"),
            new HUnit((byte)164 ,"MJ"),
            new HUnit((byte)165 ,"Btu"),
            new HUnit((byte)127 ,"kW"),
            new HUnit((byte)129 ,"hp"),
			new HUnit((byte)140 ,"Mcal @th /h"),
            new HUnit((byte)141 ,"MJ/h"),
            new HUnit((byte)142 ,"Btu/h"),
            new HUnit((byte)117 ,"%s"),
			new HUnit((byte)118 ,"rps"),
            new HUnit((byte)119 ,"rpm"),
            new HUnit((byte)38 ,"Hz"),
			new HUnit((byte)59 ,"pH"),
            new HUnit((byte)101 ,"°Bx"),
            new HUnit((byte)105 ,"%"),
            new HUnit((byte)106 ,"%"),
            new HUnit((byte)107 ,"°Bg"),
            new HUnit((byte)108 ,"proof/vol"),
            new HUnit((byte)109 ,"proof/mass"),
            new HUnit((byte)139 ,"ppm"),
            new HUnit((byte)148 ,"%"),
            new HUnit((byte)149 ,"vol%"),
            new HUnit((byte)150 ,"%"),
            new HUnit((byte)152 ,"ft3/lb"),
            new HUnit((byte)153 ,"pF"),
            new HUnit((byte)154 ,"ml/l"),
            new HUnit((byte)155 ,"μl/l"),
            new HUnit((byte)156 ,"dB"),
            new HUnit((byte)160 ," oP"),
            new HUnit((byte)161 ,"%LEL"),
            new HUnit((byte)169 ,"ppb"),
            new HUnit((byte)0xfa,"Not Used"),
            new HUnit((byte)0xfb,"None"),
            new HUnit((byte)0xfc,"Unknown"),
            new HUnit((byte)0xfd,"special")
		};
    }
}
