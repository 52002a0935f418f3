// Stand-in for the outside framework's XmasCE.Protocols.Cppi.iCppiV2TelegramStatus: NONE where no
// answer came, Ok where the device carried the command out, Failed where it refused it.
namespace XmasCE.Protocols.Cppi
{
    public enum iCppiV2TelegramStatus : byte
    {
        Ok = 0,
        Failed = 1,
        NONE = 0xFF
    }
}
