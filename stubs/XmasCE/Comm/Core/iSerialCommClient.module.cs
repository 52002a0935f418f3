// Stand-in for the outside framework's XmasCE.Comm.Core.iSerialCommClient (members that the
// external modules call, beside iSerialCommClient.cs).
namespace XmasCE.Comm.Core
{
    public partial class iSerialCommClient
    {
        /// <summary>Opens the port where it is closed; false where it can't be opened.</summary>
        public bool Open()
        {
            return Connect();
        }
    }
}
