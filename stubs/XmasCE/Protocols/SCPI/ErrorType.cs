// Stand-in for the outside framework's XmasCE.Protocols.SCPI.ErrorType: the class of an error queue
// entry, which sets its bit of the standard event status register.
namespace XmasCE.Protocols.SCPI
{
    public enum ErrorType
    {
        CommandError,
        ExecutionError,
        DeviceSpecificError,
        QueryError
    }
}
