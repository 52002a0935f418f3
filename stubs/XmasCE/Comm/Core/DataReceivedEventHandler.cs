// Stand-in for the outside framework's XmasCE.Comm.Core.DataReceivedEventHandler: raised by a
// channel when bytes have come in.
namespace XmasCE.Comm.Core
{
    public delegate void DataReceivedEventHandler(IComm sender);
}
