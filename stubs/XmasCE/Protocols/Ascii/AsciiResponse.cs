// Stand-in for the outside framework's XmasCE.Protocols.Ascii.AsciiResponse: the answer line of a
// text command. A module answers "<address>:F:<command>:<data>" where it carried the command out
// and "<address>:E:<command>:<error code>" where it refused it; any other line is plain data.
// No line at all (a timeout) is no normal answer either.
using System.Text.RegularExpressions;
using XmasCE.Comm.Dispatcher;

namespace XmasCE.Protocols.Ascii
{
    public class AsciiResponse : IResponse
    {
        private static readonly Regex Framed = new Regex(@"^(\d{3}):([FE]):([^:]*):?(.*)$");

        public AsciiResponse(string line)
        {
            Text = line;
            if (string.IsNullOrEmpty(line))
                return;
            Match m = Framed.Match(line);
            IsNormal = !m.Success || m.Groups[2].Value == "F";
            Command = m.Success ? m.Groups[3].Value : string.Empty;
            Data = m.Success ? m.Groups[4].Value : line;
        }

        /// <summary>The whole answer line without its line end; null where none came.</summary>
        public string Text { get; private set; }
        public string Command { get; private set; }
        /// <summary>The answer's data (the error code of a refusal).</summary>
        public string Data { get; private set; }
        public bool IsNormal { get; private set; }

        public static bool IsNullOrNotNormalResponse(AsciiResponse response)
        {
            return response == null || !response.IsNormal;
        }
    }
}
