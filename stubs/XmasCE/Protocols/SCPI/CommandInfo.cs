// Stand-in for the outside framework's XmasCE.Protocols.SCPI.CommandInfo: a received command as
// the listener hands it to its handler.
namespace XmasCE.Protocols.SCPI
{
    public class CommandInfo
    {
        public string HeaderPart { get; set; }
        public string ParamPart { get; set; }
        public ParamInfo[] ParamInfo { get; set; } = new ParamInfo[0];
        /// <summary>The numeric suffix of each header node written with '#', in order.</summary>
        public int[] NumericSuffix { get; set; } = new int[0];
        public CommandError ErrorMessage { get; set; }
    }
}
