// Stand-in for the outside framework's XmasCE.Comm.Dispatcher.IPolicy: how long a dispatcher waits
// for an answer.
namespace XmasCE.Comm.Dispatcher
{
    public interface IPolicy
    {
        /// <summary>Milliseconds to wait for the answer.</summary>
        int Timeout { get; }
    }
}
