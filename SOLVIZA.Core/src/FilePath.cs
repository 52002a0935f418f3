/*
 * Builds, once per process, the fixed set of storage locations that device code reads and writes,
 * as strings joined with forward slashes. Most fields are built from a parent field, which forms
 * three trees. The flash disk under Root holds system files and user data. The SD card under
 * SDCard holds measurement records and maintenance records. Two folders sit under
 * Utility.StartupPath. Callers just read the readonly fields; Sound, for example, loads its wave
 * files from Waves. Nothing here creates folders or checks that they exist.
 */
using XmasCE.OS;

namespace SOLVIZA.Core
{
    /// <summary>
    /// Every path is built once when the type initializes. Static initializers run in textual
    /// order, so each field must stay below the field it is built from; above it, a null base would
    /// format as an empty string and give a path starting with a bare slash.
    /// </summary>
    public class FilePath
    {
        /// <summary>
        /// There is no leading separator, so every flash-disk path below begins with the bare name
        /// FlashDisk.
        /// </summary>
        public static readonly string Root = @"FlashDisk/SOLVIZA";
        /// <summary>
        /// Each child joins its parent with a single forward slash, so System becomes
        /// FlashDisk/SOLVIZA/system.
        /// </summary>
        public static readonly string System = string.Format(@"{0}/system", Root);
        public static readonly string UserData = string.Format(@"{0}/userdata", Root);
        public static readonly string Boot_A = string.Format(@"{0}/boot_a", Root);
        public static readonly string Boot_B = string.Format(@"{0}/boot_b", Root);

        /// <summary>
        /// Fonts, Waves, Drivers and IME sit under System, so Waves resolves to
        /// FlashDisk/SOLVIZA/system/Waves.
        /// </summary>
        public static readonly string Font = string.Format(@"{0}/Fonts", System);
        public static readonly string Waves = string.Format(@"{0}/Waves", System);
        public static readonly string Drivers = string.Format(@"{0}/Drivers", System);
        public static readonly string IME = string.Format(@"{0}/IME", System);

        public static readonly string Profiles = string.Format(@"{0}/Profiles", UserData);
        /// <summary>
        /// This is four folders below Root: FlashDisk/SOLVIZA/userdata/Profiles/Config.
        /// </summary>
        public static readonly string Profiles_Config = string.Format(@"{0}/Config", Profiles);
        public static readonly string Profiles_Diagnosis = string.Format(@"{0}/Diagnosis", Profiles);
        public static readonly string Profiles_Task = string.Format(@"{0}/Task", Profiles);
        public static readonly string Profiles_QuickTest = string.Format(@"{0}/QuickTest", Profiles);
        /// <summary>
        /// Log and UpdateLog hang directly off UserData, beside Profiles rather than inside it.
        /// </summary>
        public static readonly string Log = string.Format(@"{0}/Log", UserData);
        public static readonly string UpdateLog = string.Format(@"{0}/UpdateLog", UserData);
        /// <summary>
        /// Built from Profiles, not UserData, so this is
        /// FlashDisk/SOLVIZA/userdata/Profiles/SwitchData, even though it is listed after the
        /// userdata-level entries.
        /// </summary>
        public static readonly string SwitchData = string.Format(@"{0}/SwitchData", Profiles);

        /// <summary>
        /// Utility.StartupPath is read during type initialization, so Lang and Apps keep the value
        /// it returns when FilePath is first touched and do not follow later changes.
        /// </summary>
        public static readonly string Lang = string.Format(@"{0}/Lang", Utility.StartupPath);
        public static readonly string Apps = string.Format(@"{0}/Apps", Utility.StartupPath);
        /// <summary>
        /// A plain folder name containing a space, with no drive or root prefix; every SD-card path
        /// below inherits it.
        /// </summary>
        public static readonly string SDCard = @"SD Card";
        public static readonly string DataManagement = string.Format(@"{0}/DataManagement", SDCard);
        public static readonly string Snapshots = string.Format(@"{0}/Snapshots", DataManagement);
        /// <summary>
        /// Resolves to SD Card/DataManagement/Snapshots/Header.
        /// </summary>
        public static readonly string SnapshotHeaders = string.Format(@"{0}/Header", Snapshots);

        /// <summary>
        /// DataLogger and AirTightness share one layout: Header, Data and Image folders, plus a
        /// Temp folder whose Temp.json, Temp.txt, Temp.png and TempDataIndex.txt entries are file
        /// names rather than folders.
        /// </summary>
        public static readonly string DataLogger = string.Format(@"{0}/DataLogger", DataManagement);
        public static readonly string DataLoggerHeader = string.Format(@"{0}/Header", DataLogger);
        public static readonly string DataLoggerData = string.Format(@"{0}/Data", DataLogger);
        public static readonly string DataLoggerImage = string.Format(@"{0}/Image", DataLogger);
        public static readonly string DataLoggerTemp = string.Format(@"{0}/Temp", DataLogger);
        /// <summary>
        /// A file, not a folder: SD Card/DataManagement/DataLogger/Temp/Temp.json.
        /// </summary>
        public static readonly string DataLoggerTempHeader = string.Format(@"{0}/Temp.json", DataLoggerTemp);
        public static readonly string DataLoggerTempData = string.Format(@"{0}/Temp.txt", DataLoggerTemp);
        public static readonly string DataLoggerTempImage = string.Format(@"{0}/Temp.png", DataLoggerTemp);
        public static readonly string DataLoggerTempDataIndex = string.Format(@"{0}/TempDataIndex.txt", DataLoggerTemp); // 新增來紀錄數據索引值

        public static readonly string AirTightness = string.Format(@"{0}/AirTightness", DataManagement);
        public static readonly string AirTightnessHeader = string.Format(@"{0}/Header", AirTightness);
        public static readonly string AirTightnessData = string.Format(@"{0}/Data", AirTightness);
        public static readonly string AirTightnessImage = string.Format(@"{0}/Image", AirTightness);
        public static readonly string AirTightnessTemp = string.Format(@"{0}/Temp", AirTightness);
        public static readonly string AirTightnessTempHeader = string.Format(@"{0}/Temp.json", AirTightnessTemp);
        public static readonly string AirTightnessTempData = string.Format(@"{0}/Temp.txt", AirTightnessTemp);
        public static readonly string AirTightnessTempImage = string.Format(@"{0}/Temp.png", AirTightnessTemp);
        public static readonly string AirTightnessTempDataIndex = string.Format(@"{0}/TempDataIndex.txt", AirTightnessTemp); // 新增來紀錄數據索引值

        /// <summary>
        /// LeakTest and SafetyValveTest have Header, Data and Image folders but no Temp folder.
        /// </summary>
        public static readonly string LeakTest = string.Format(@"{0}/LeakTest", DataManagement);
        public static readonly string LeakTestHeader = string.Format(@"{0}/Header", LeakTest);
        public static readonly string LeakTestData = string.Format(@"{0}/Data", LeakTest);
        public static readonly string LeakTestImage = string.Format(@"{0}/Image", LeakTest);

        public static readonly string SafetyValveTest = string.Format(@"{0}/SafetyValveTest", DataManagement);
        public static readonly string SafetyValveTestHeader = string.Format(@"{0}/Header", SafetyValveTest);
        public static readonly string SafetyValveTestData = string.Format(@"{0}/Data", SafetyValveTest);
        public static readonly string SafetyValveTestImage = string.Format(@"{0}/Image", SafetyValveTest);

        /// <summary>
        /// Only a Header folder is defined for this record type.
        /// </summary>
        public static readonly string MultiChannelTester = string.Format(@"{0}/MultiChannelTester", DataManagement);
        public static readonly string MultiChannelTesterHeaders = string.Format(@"{0}/Header", MultiChannelTester);
        /// <summary>
        /// Maintenance sits directly under the card root, not under DataManagement.
        /// </summary>
        public static readonly string Maintenance = string.Format(@"{0}/Maintenance", SDCard);
        public static readonly string CalibrationHistory = string.Format(@"{0}/CalibrationHistory", Maintenance);
        public static readonly string RepairHistory = string.Format(@"{0}/RepairHistory", Maintenance);
        public static readonly string MainBoardProfilePath = string.Format(@"{0}/MainBoardProfilePath", Maintenance);

        /// <summary>
        /// The card that holds the update tools (AutoRun) and the service packs.
        /// </summary>
        public static readonly string AppPath = SDCard;
        /// <summary>
        /// Where a service pack for the external modules is unpacked.
        /// </summary>
        public static readonly string ExternalModelPath = string.Format(@"{0}/ExternalModel", SDCard);

        /// <summary> 升級包ZIP文件路徑。</summary>
        public static readonly string AppUpdateZipPath = string.Format(@"{0}/ZipPath", SDCard);
    }
}
