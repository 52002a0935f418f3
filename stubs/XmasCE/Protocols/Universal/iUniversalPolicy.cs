// Stand-in for the outside framework's XmasCE.Protocols.Universal.iUniversalPolicy: the wait for
// the answer and the text style of the frames.
using XmasCE.Comm.Dispatcher;

namespace XmasCE.Protocols.Universal
{
    public class iUniversalPolicy : IPolicy
    {
        public iUniversalPolicy() : this(500)
        {
        }

        public iUniversalPolicy(int timeout)
        {
            Timeout = timeout;
            TextStyle = iUniversalTextStyle.Binary;
        }

        public int Timeout { get; private set; }
        public iUniversalTextStyle TextStyle { get; set; }
    }
}
