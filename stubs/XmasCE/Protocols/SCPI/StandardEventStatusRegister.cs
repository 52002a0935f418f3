// Stand-in for the outside framework's XmasCE.Protocols.SCPI.StandardEventStatusRegister: the
// IEEE 488.2 event status bits (*ESR?).
using System;

namespace XmasCE.Protocols.SCPI
{
    [Flags]
    public enum StandardEventStatusRegister : byte
    {
        None = 0,
        OperationComplete = 0x01,
        RequestControl = 0x02,
        QueryError = 0x04,
        DeviceDependentError = 0x08,
        ExecutionError = 0x10,
        CommandError = 0x20,
        UserRequest = 0x40,
        PowerOn = 0x80
    }
}
