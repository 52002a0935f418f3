// Stand-in for the outside framework's XmasCE.Protocols.Cppi.iCppiV2Policy: how long a Cppi
// dispatcher waits for the answer.
using XmasCE.Comm.Dispatcher;

namespace XmasCE.Protocols.Cppi
{
    public class iCppiV2Policy : IPolicy
    {
        public iCppiV2Policy() : this(500)
        {
        }

        public iCppiV2Policy(int timeout)
        {
            Timeout = timeout;
        }

        public int Timeout { get; private set; }
    }
}
