/*
 * Turns text from SCPI command parameters into sensor and function values for the partial
 * SCPICommand class. GetRTDSensorBySensorName tries two RTD lookups in turn and falls back to
 * Pt100_385 when neither finds a match. GetFunctionType runs up to three parsing stages in order
 * (integer, enum name, then a fixed table) and keeps the first result that succeeds. Both methods
 * are static and share no state.
 */
using System;
using XmasCE.Formulae.Temperature;
using XmasCE.Formulae.Temperature.RTDS;
using XmasCE.Formulae.Temperature.TCS;
using XmasCE.Formulae;
using XmasCE.Protocols;
using SOLVIZA.Module.Base;

namespace SOLVIZA.SCPI
{
    public partial class SCPICommand
    {
        /// <summary>
        /// Lookup order matters here. A name matched by GetRTDByName wins, even if
        /// GetRTDByOfficalName would map the same string to a different sensor.
        /// </summary>
        public static TemperatureSensor GetRTDSensorBySensorName(string name)
        {
            TemperatureSensor ret = XmasCE.Formulae.Temperature.RTDS.RTD.GetRTDByName(name, false);
            if (ret == null)
                ret = XmasCE.Formulae.Temperature.RTDS.RTD.GetRTDByOfficalName(name, false);

            // This is reached only when both lookups returned null. An unknown or misspelt name
            // quietly yields Pt100_385 rather than an error, so callers cannot tell the fallback
            // apart from a real match.
            if (ret == null)
                ret = XmasCE.Formulae.Temperature.RTDS.RTD.Pt100_385;

            return ret;
        }

        /// <summary>
        /// When no stage understands typeStr, this returns (FunctionType)(-1). Callers should
        /// compare the result against that value before using it.
        /// </summary>
        public static FunctionType GetFunctionType(string typeStr)
        {
            // The unchecked cast makes negative one a sentinel meaning no match. It stays only if
            // every stage below fails.
            FunctionType ret = unchecked((FunctionType)(-1));

            try
            {
                // int.Parse accepts any integer text with a sign and surrounding whitespace. The
                // cast does no range check, so "99" yields (FunctionType)99 whether or not a
                // member has that value. Non-numeric, null or overflowing text throws and moves on
                // to the next stage.
                int typeNo = int.Parse(typeStr);
                ret = (FunctionType)typeNo;
            }
            catch
            {
                try
                {
                    // The match ignores case, so "em_v" gives EM_V. Enum.Parse throws on null,
                    // empty or unknown names, and that drops control into the switch.
                    ret = (FunctionType)Enum.Parse(typeof(FunctionType), typeStr, true);
                }
                catch
                {
                    // As the last resort, this compares typeStr exactly and case-sensitively
                    // against the listed number strings and member names. A null typeStr matches
                    // no case, so a null input finishes here with the sentinel still set.
                    switch (typeStr)
                    {
                        case "0":
                        case "EM_mA":
                            ret = FunctionType.EM_mA;
                            break;
                        case "1":
                        case "EM_V":
                            ret = FunctionType.EM_V;
                            break;
                        case "2":
                        case "EM_mV":
                            ret = FunctionType.EM_mV;
                            break;
                        case "3":
                        case "EM_Hz":
                            ret = FunctionType.EM_Hz;
                            break;
                        case "4":
                        case "EM_Pulse":
                            ret = FunctionType.EM_Pulse;
                            break;
                        case "5":
                        case "EM_Switch":
                            ret = FunctionType.EM_Switch;
                            break;
                        case "6":
                        case "EM_HART":
                            ret = FunctionType.EM_HART;
                            break;
                        case "10":
                        case "PA":
                            ret = FunctionType.PA;
                            break;
                        case "11":
                        case "FF":
                            ret = FunctionType.FF;
                            break;
                        case "20":
                        case "ES_mA":
                            ret = FunctionType.ES_mA;
                            break;
                        case "21":
                        case "ES_V":
                            ret = FunctionType.ES_V;
                            break;
                        case "22":
                        case "ES_Hz":
                            ret = FunctionType.ES_Hz;
                            break;
                        case "23":
                        case "ES_Pulse":
                            ret = FunctionType.ES_Pulse;
                            break;
                        case "24":
                        case "ES_mV":
                            ret = FunctionType.ES_mV;
                            break;
                        case "25":
                        case "ES_V_L":
                            ret = FunctionType.ES_V_L;
                            break;
                        case "26":
                        case "ES_V_H":
                            ret = FunctionType.ES_V_H;
                            break;
                        case "27":
                        case "ES_Clock":
                            ret = FunctionType.ES_Clock;
                            break;
                        case "30":
                        case "TM_TC":
                            ret = FunctionType.TM_TC;
                            break;
                        case "31":
                        case "TM_RTD":
                            ret = FunctionType.TM_RTD;
                            break;
                        case "40":
                        case "TS_TC":
                            ret = FunctionType.TS_TC;
                            break;
                        case "41":
                        case "TS_RTD":
                            ret = FunctionType.TS_RTD;
                            break;
                        case "50":
                        case "PM_ExtA":
                            ret = FunctionType.PM_ExtA;
                            break;
                        case "51":
                        case "PM_ExtAS":
                            ret = FunctionType.PM_ExtAS;
                            break;
                        case "52":
                        case "PM_ExtB":
                            ret = FunctionType.PM_ExtB;
                            break;
                        case "53":
                        case "PM_ExtBS":
                            ret = FunctionType.PM_ExtBS;
                            break;
                        case "54":
                        case "PM_ATM":
                            ret = FunctionType.PM_ATM;
                            break;
                        case "60":
                        case "ACDC_Volt":
                            ret = FunctionType.ACDC_Volt;
                            break;
                        case "70":
                        case "Ext_CO_A":
                            ret = FunctionType.Ext_CO_A;
                            break;
                        case "71":
                        case "Ext_CO_B":
                            ret = FunctionType.Ext_CO_A;
                            break;
                        case "72":
                        case "Ext_CC_A":
                            ret = FunctionType.Ext_CO_A;
                            break;
                        case "73":
                        case "Ext_CC_B":
                            ret = FunctionType.Ext_CO_A;
                            break;

                    }
                }
            }

            // Traces: "31" returns (FunctionType)31 from the integer stage, "ts_tc" returns TS_TC
            // from Enum.Parse, and "xyz" fails all three stages and returns the -1 sentinel.
            return ret;
        }
    }
}
