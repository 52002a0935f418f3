namespace SOLVIZA.Module.Common
{
    /// <summary>
    /// The data type byte of calibration data read back from a linear correction telegram, which
    /// carries none of its own (CalibrationData).
    /// </summary>
    public enum LFrameType : byte
    {
        LinearCorrect = 0x4C
    }
}
