// Stand-in for the outside framework's XmasCE.Protocols.Universal.iUniversalCommand: a request
// frame given whole by its caller.
using System;
using System.Text;
using XmasCE.Comm.Dispatcher;

namespace XmasCE.Protocols.Universal
{
    public class iUniversalCommand : ICommand
    {
        public iUniversalCommand(byte[] request)
        {
            Request = request ?? new byte[0];
        }

        public byte[] Request { get; private set; }

        public byte[] GetBytes(iUniversalTextStyle style)
        {
            if (style == iUniversalTextStyle.Binary)
                return Request;
            return Encoding.ASCII.GetBytes(BitConverter.ToString(Request).Replace("-", "") + "\r\n");
        }
    }
}
