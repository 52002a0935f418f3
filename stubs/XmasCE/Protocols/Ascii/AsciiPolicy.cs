// Stand-in for the outside framework's XmasCE.Protocols.Ascii.AsciiPolicy: how long an ASCII
// dispatcher waits for the answer line.
using XmasCE.Comm.Dispatcher;

namespace XmasCE.Protocols.Ascii
{
    public class AsciiPolicy : IPolicy
    {
        public AsciiPolicy() : this(500)
        {
        }

        public AsciiPolicy(int timeout)
        {
            Timeout = timeout;
        }

        public int Timeout { get; private set; }
    }
}
