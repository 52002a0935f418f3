// Stand-in for the outside framework's XmasCE.Comm.Core.IClient: where a remote command came from,
// and where its answer is sent back.
namespace XmasCE.Comm.Core
{
    public interface IClient
    {
        void Send(string message);
        void Send(byte[] bytes);
    }
}
