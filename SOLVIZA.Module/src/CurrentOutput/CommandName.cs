namespace SOLVIZA.Module.CurrentOutput
{
    /// <summary>
    /// The Cppi V2 command codes of the current output module, numbered as the current clamp's
    /// (CClampModuleCommands).
    /// </summary>
    public enum CommandName : ushort
    {
        SetAutoUpload = 30,
        GetProcessValue = 31,
        SetSourceValue = 40,
        StartSlopeMode = 41,
        EnableDiagnosisMode = 60,
        UserSetCalData = 71,
        FactorySetCalData = 72,
        UserGetCalData = 78,
        FactoryGetCalData = 79,
        UserRestoreCalData = 81,
        FactoryRestoreCalData = 82,
        SetMCUSleepMode = 110,
        GetMCUSleepMode = 111,
        SetBaudrate = 120,
        Update = 200,
        GetLoaderInfo = 240
    }

    /// <summary>
    /// The code under which the current output module uploads its live data on its own.
    /// </summary>
    public enum CommandMode : ushort
    {
        SysCalParamMode = CommandName.GetProcessValue
    }
}
