// Stand-in for the outside framework's XmasCE.Protocols.SCPI.ParameterType: how a parameter was
// written in the command.
namespace XmasCE.Protocols.SCPI
{
    public enum ParameterType
    {
        Character,
        Numeric,
        Boolean,
        DoubleQuote,
        UnquotedString
    }
}
