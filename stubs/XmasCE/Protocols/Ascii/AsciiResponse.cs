// Stand-in for the outside framework's XmasCE.Protocols.Ascii.AsciiResponse: the answer line of a
// text command. A line that starts with '!' is the device's refusal; no line at all is a timeout.
using XmasCE.Comm.Dispatcher;

namespace XmasCE.Protocols.Ascii
{
    public class AsciiResponse : IResponse
    {
        public AsciiResponse(string line)
        {
            Data = line;
        }

        /// <summary>The answer line without its line end; null where none came.</summary>
        public string Data { get; private set; }

        public bool IsNormal
        {
            get { return !string.IsNullOrEmpty(Data) && !Data.StartsWith("!"); }
        }

        public static bool IsNullOrNotNormalResponse(AsciiResponse response)
        {
            return response == null || !response.IsNormal;
        }
    }
}
