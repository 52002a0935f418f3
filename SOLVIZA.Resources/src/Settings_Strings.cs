/*
 * Holds the fixed string keys for the fieldbus device settings screen; each constant's value is
 * its own name, letter for letter.
 */
namespace SOLVIZA.Resources
{
    /// <summary>Names of the strings of the fieldbus device settings screen.</summary>
    public static class Settings_Strings
    {
        /// <summary>
        /// A renamed constant keeps its old key until its string is edited too, since only the
        /// value is used.
        /// </summary>
        public const string Fieldbus_Confirm = "Fieldbus_Confirm";
        public const string Fieldbus_Device_Settings = "Fieldbus_Device_Settings";
        public const string Fieldbus_SetAddressTag = "Fieldbus_SetAddressTag";
        public const string Fieldbus_SetTemporaryAddress = "Fieldbus_SetTemporaryAddress";
        public const string Fieldbus_TemporaryAddrRepeatTips = "Fieldbus_TemporaryAddrRepeatTips";
        public const string Fieldbus_UseTemporaryAddr = "Fieldbus_UseTemporaryAddr";
        public const string Fieldbus_UseTemporaryAddrTips = "Fieldbus_UseTemporaryAddrTips";
    }
}
