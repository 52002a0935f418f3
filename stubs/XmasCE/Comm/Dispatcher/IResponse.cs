// Stand-in for the outside framework's XmasCE.Comm.Dispatcher.IResponse: the answer a dispatcher
// read back.
namespace XmasCE.Comm.Dispatcher
{
    public interface IResponse
    {
    }
}
