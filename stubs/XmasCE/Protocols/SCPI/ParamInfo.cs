// Stand-in for the outside framework's XmasCE.Protocols.SCPI.ParamInfo: one parameter of a
// received command, as written (a quoted string keeps its quotes; a number with a unit is
// converted to the base unit).
namespace XmasCE.Protocols.SCPI
{
    public class ParamInfo
    {
        public string Value { get; set; }
        public ParameterType Type { get; set; }
    }
}
