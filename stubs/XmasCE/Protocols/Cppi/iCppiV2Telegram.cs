// Stand-in for the outside framework's XmasCE.Protocols.Cppi.iCppiV2Telegram: a command code and
// its data block for the device at an address; the answer comes back in the same form (see
// iCppiTelegram for the frame).
namespace XmasCE.Protocols.Cppi
{
    public class iCppiV2Telegram : iCppiTelegram
    {
        public iCppiV2Telegram(byte address, ushort code) : this(address, code, null)
        {
        }

        public iCppiV2Telegram(byte address, ushort code, byte[] block)
        {
            Address = address;
            Code = code;
            Block = block ?? new byte[0];
        }
    }
}
