namespace SOLVIZA.Module.CurrentClamp
{
    /// <summary>
    /// The kind of calibration data a clamp record holds (CalibrationData.DataType). The clamp's
    /// SetCalibrationData stores 85 for the master's (factory) data and 70 for the slave's (user)
    /// data; the backup kinds are the self-calibration's own records.
    /// </summary>
    public enum CalibrationDataTypeEnum : byte
    {
        UserCalG = 70,
        BackupUserCalG = 71,
        FactoryCalG = 85,
        BackupFactoryCalG = 86
    }
}
