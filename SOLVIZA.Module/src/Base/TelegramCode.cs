namespace SOLVIZA.Module.Base
{
    /// <summary>
    /// The Cppi V2 command codes of the device information that every board and module keeps
    /// (CppiCommands_V2).
    /// </summary>
    public enum TelegramCode : ushort
    {
        GetDeviceType = 1,
        SetDeviceType = 2,
        GetSerialNumber = 3,
        SetSerialNumber = 4,
        GetFirmWareVersion = 6,
        GetHardwareVersion = 7,
        SetHardwareVersion = 8,
        GetTag = 9,
        SetTag = 10,
        GetCopyrightInfo = 11,
        SetCopyrightInfo = 12,
        GetMfrDate = 13,
        SetMfrDate = 14,
        GetLfrDate = 15,
        SetLfrDate = 16
    }
}
