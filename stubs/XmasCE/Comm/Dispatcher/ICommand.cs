// Stand-in for the outside framework's XmasCE.Comm.Dispatcher.ICommand: a request that a
// dispatcher writes to a device.
namespace XmasCE.Comm.Dispatcher
{
    public interface ICommand
    {
    }
}
