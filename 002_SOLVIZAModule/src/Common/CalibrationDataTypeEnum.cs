namespace SOLVIZA.Module.Common
{
    /// <summary>
    /// The data type of a current clamp's stored calibration (CalibrationData.DataType), as the
    /// clamp's self-calibration screen names it. The numbers are those the modules and 020's
    /// calibration forms store and test: 85 the maker's data (never shown), 70 the user's data
    /// (what the user's role writes), 79 the third kind, which the sensor role is not shown.
    /// </summary>
    public enum CalibrationDataTypeEnum : byte
    {
        FactoryCalG = 85,
        BackupUserCalG = 70,
        BackupFactoryCalG = 79
    }
}
