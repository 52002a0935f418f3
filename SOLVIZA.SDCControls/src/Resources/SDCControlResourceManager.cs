using System;
using System.Drawing;
using SOLVIZA.Resources;
using SDCModule;

namespace SOLVIZA.SDCControls.Resources
{
    /// <summary>
    /// Texts, colours and defaults of the SDC screens. The texts come from the program's language
    /// files (StringsManager); a key with no text shows as the key itself.
    /// </summary>
    public static class SDCControlResourceManager
    {
        /// <summary>Seconds in which a repeated response-code error is not shown again.</summary>
        public const uint DefaultIgnoreResponseCodeErrorSecond = 10;

        /// <summary>Device status reads for which an abnormal status, once seen, is not reported again.</summary>
        public const uint DefaultIgnoreAbnormalDeviceStatusCount = 10;

        /// <summary>Background of a row whose value was changed and not yet sent.</summary>
        public static Color HighlightColor
        {
            get { return ThemesManager.Theme.MenuActiveBackClr; }
        }

        public static string GetString(string key)
        {
            return StringsManager.GetString(key);
        }

        /// <summary>The failed start's result bits, by name (SDCModuleOperatingResultCode).</summary>
        public static string GetSDCModuleErrorString(uint errorCode)
        {
            return string.Format("{0} ({1})", GetString("SDC_Module_Error"), (SDCModuleOperatingResultCode)errorCode);
        }

        public static string GetSDCModuleWarningString(uint warningCode)
        {
            return string.Format("{0} ({1})", GetString("SDC_Module_Warning"), warningCode);
        }

        /// <summary>The engine's refusal of a value (the nonzero result of a set call).</summary>
        public static string GetSDC625APPErrorString(int errorCode)
        {
            return string.Format("{0} ({1})", GetString("SDC_Variable_Invalid_Input_Message"), errorCode);
        }
    }
}
