// Stand-in for the outside framework's XmasCE.Protocols.Cppi.iCppiV2TelegramStatus: Ok (also named
// NONE, no error) where the device carried the command out, Failed where it refused it, Timeout
// where no answer came.
namespace XmasCE.Protocols.Cppi
{
    public enum iCppiV2TelegramStatus : byte
    {
        Ok = 0,
        NONE = Ok,
        Failed = 1,
        Timeout = 0xFF
    }
}
