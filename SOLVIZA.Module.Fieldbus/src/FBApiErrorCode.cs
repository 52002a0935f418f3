using System;

namespace SOLVIZA.Module.Fieldbus
{
    /// <summary>The names of the PROFIBUS PA result codes of the comm server (the device settings screen).</summary>
    public static class FBApiErrorCode
    {
        /// <summary>The name of a status code; "unknown" where it has none.</summary>
        public static string GetPApiSatusErrorName(ushort code)
        {
            return GetFBApiErrorName((short)code) ?? "unknown";
        }

        /// <summary>The name of a result code; null where it has none.</summary>
        public static string GetFBApiErrorName(short code)
        {
            return Enum.IsDefined(typeof(HCI_ERR_CODE), (int)code) ? ((HCI_ERR_CODE)code).ToString() : null;
        }
    }
}
