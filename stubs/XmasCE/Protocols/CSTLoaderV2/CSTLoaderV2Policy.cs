// Stand-in for the outside framework's XmasCE.Protocols.CSTLoaderV2.CSTLoaderV2Policy: how long the
// loader dispatcher waits for the answer (0: no answer awaited), and the pause after the exchange.
using XmasCE.Comm.Dispatcher;

namespace XmasCE.Protocols.CSTLoaderV2
{
    public class CSTLoaderV2Policy : IPolicy
    {
        public CSTLoaderV2Policy(int timeout, int interval)
        {
            Timeout = timeout;
            Interval = interval;
        }

        public int Timeout { get; private set; }
        public int Interval { get; private set; }
    }
}
