namespace SOLVIZA.Module.Fieldbus
{
    /// <summary>The text key of an FF result code of the comm server (the device settings screen).</summary>
    public static class EasyApiErrorCode
    {
        public static string GetEasyApiErrorName(short code)
        {
            return FieldbusService.GetErrorText(code);
        }
    }
}
