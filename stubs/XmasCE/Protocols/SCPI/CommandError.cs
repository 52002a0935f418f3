// Stand-in for the outside framework's XmasCE.Protocols.SCPI.CommandError: SCPI command errors
// (-100 to -199).
namespace XmasCE.Protocols.SCPI
{
    public enum CommandError
    {
        NoError = 0,
        CommandError = -100,
        SyntaxError = -102,
        Data_Type_Error = -104,
        ParameterNotAllowed = -108,
        MissingParameter = -109,
        UndefineHeader = -113,
        Out_of_Range_Data = -120
    }
}
