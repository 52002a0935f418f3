// Stand-in for the outside framework's XmasCE.Protocols.Ascii.AsciiDispatcher: the ASCII
// dispatcher of a module that answers only what it is asked (see AsyncAsciiDispatcher).
using XmasCE.Comm.Core;

namespace XmasCE.Protocols.Ascii
{
    public class AsciiDispatcher : AsyncAsciiDispatcher
    {
        public AsciiDispatcher(IComm client) : base(client)
        {
        }
    }
}
