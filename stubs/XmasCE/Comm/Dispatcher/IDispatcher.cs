// Stand-in for the outside framework's XmasCE.Comm.Dispatcher.IDispatcher: runs one command on a
// byte channel and returns the answer.
using XmasCE.Comm.Core;

namespace XmasCE.Comm.Dispatcher
{
    public partial interface IDispatcher
    {
        IComm Client { get; }
        IPolicy DefaultPolicy { get; set; }
        IResponse Execute(ICommand command);
        IResponse Execute(ICommand command, IPolicy policy);
        IResponse Execute(IComm client, ICommand command, IPolicy policy);
    }
}
