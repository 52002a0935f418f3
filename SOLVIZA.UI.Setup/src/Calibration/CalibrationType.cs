namespace SOLVIZA.UI.Setup
{
    /// <summary>
    /// The data type of a stored calibration (CalibrationData.DataType), under the names the
    /// calibration forms give it (CALTYPE, DataPurpose): 70 the user's, 85 the maker's, 79 data
    /// that no role is shown, as ElectricCalibrationForm writes and tests them.
    /// </summary>
    public enum CalibrationType : byte
    {
        User = 70,
        Calibration = User,
        Factory = 85,
        Correction = Factory,
        OEM = 79,
        Sensor = OEM,
        Verification = OEM
    }

    /// <summary>The same data types as bytes, for the forms that compare DataType with them directly (also as Validity).</summary>
    public static class CalibrationDataType
    {
        public const byte REAL = (byte)CalibrationType.User;
        public const byte USER_CALIRATION = REAL;
        public const byte VALID_WITH_USER_DATA = REAL;
        public const byte PRECISION = (byte)CalibrationType.Factory;
        public const byte FACTORY_CALIBRATION = PRECISION;
        public const byte STANDARD = (byte)CalibrationType.OEM;
        public const byte NOT_COUNT_USERCAL = STANDARD;
    }

    /// <summary>Calibration item codes of the source board.</summary>
    public static class ESElectIndex
    {
        /// <summary>The linear correction of the frequency item 9 (ElectricityS.GetLinearCorrectInfo builds it with item code 10).</summary>
        public const byte Freq_Pulse = 10;
    }
}
