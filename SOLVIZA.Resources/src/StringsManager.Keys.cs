/*
 * Holds the string keys that several screens share, grouped by prefix: calibration messages and
 * labels, HART connection and setting texts, a pump efficiency index, the SDC device reconnect
 * title and message, and the calibration service. Each value is the same text as its constant's
 * name, spellings included, so the name alone shows the key.
 */
namespace SOLVIZA.Resources
{
    public partial class StringsManager
    {
        /// <summary>Names of the strings that several screens share.</summary>
        public static class Keys
        {
            /// <summary>
            /// The Calibration_Msg_ keys are the ask, success and failure prompts of the
            /// calibration steps; the AskTo keys pair with the Failed and Succeed results.
            /// </summary>
            public const string Calibration_AcutalValue = "Calibration_AcutalValue";
            public const string Calibration_CalPoint = "Calibration_CalPoint";
            public const string Calibration_Msg_AskToAbort = "Calibration_Msg_AskToAbort";
            public const string Calibration_Msg_AskToResotre = "Calibration_Msg_AskToResotre";
            public const string Calibration_Msg_AskToSave = "Calibration_Msg_AskToSave";
            public const string Calibration_Msg_RestoreFailed = "Calibration_Msg_RestoreFailed";
            public const string Calibration_Msg_RestoreSucceed = "Calibration_Msg_RestoreSucceed";
            public const string Calibration_Msg_SaveFailed = "Calibration_Msg_SaveFailed";
            public const string Calibration_Reference = "Calibration_Reference";
            public const string Calibration_SetTargetFailedMessage = "Calibration_SetTargetFailedMessage";
            /// <summary>
            /// HART and the HART_ keys name the connection states, the device and the trim and
            /// apply actions, and the second sensor's offline message.
            /// </summary>
            public const string HART = "HART";
            public const string HART_Apply_Setting = "HART_Apply_Setting";
            public const string HART_Connectting = "HART_Connectting";
            public const string HART_ConnecttingFailed = "HART_ConnecttingFailed";
            public const string HART_Device = "HART_Device";
            public const string HART_Msg_Sensor02NotOnline = "HART_Msg_Sensor02NotOnline";
            public const string HART_Sensor_Trim = "HART_Sensor_Trim";
            public const string PumpEfficiencyTest_Index = "PumpEfficiencyTest_Index";
            /// <summary>
            /// Title and message form a pair for one reconnect prompt.
            /// </summary>
            public const string SDC_Device_Reconnect_Message = "SDC_Device_Reconnect_Message";
            public const string SDC_Device_Reconnect_Title = "SDC_Device_Reconnect_Title";
            public const string Services_Calibration = "Services_Calibration";
        }
    }
}
