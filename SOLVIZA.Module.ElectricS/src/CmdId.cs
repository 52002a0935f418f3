namespace SOLVIZA.Module.ElectricS
{
    /// <summary>
    /// The Cppi V2 command codes of the source board, numbered as the other boards' commands
    /// (the current output module's CommandName); the device information codes are TelegramCode.
    /// </summary>
    public enum CmdId : ushort
    {
        SetAutoUpload = 30,
        GetLiveData = 31,
        SetSourceItem = 40,
        SetSlopeState = 41,
        SetPulseOutPut = 42,
        ElectricityS_ClockEnable = 44,
        EnableDiagnosticMode = 60,
        SetUserCalibration = 71,
        SetFactoryCalibration = 72,
        GetLinearCorrectCalibration = 73,
        SetLinearCorrectCalibration = 74,
        GetUserCalib = 78,
        GetFactoryCalib = 79,
        ClearUserCalibration = 81,
        ClearFactoryCalibration = 82,
        ClearLinearCalibration = 83,
        SetDACode = 90,
        SetMcuSleep = 110,
        GetMcuSleepState = 111,
        SetBaudrate = 120,
        SetBoardTyupeNormal = 130,
        Update = 200,
        GetLoaderInfo = 240
    }

    /// <summary>
    /// The code under which a board uploads its live data on its own (the dispatcher's
    /// continuous code).
    /// </summary>
    public enum ModuleID : ushort
    {
        ElectricS = CmdId.GetLiveData
    }

    /// <summary>
    /// Whose calibration data a telegram carries.
    /// </summary>
    public enum DataType : byte
    {
        Factory = 0,
        User = 1
    }
}
