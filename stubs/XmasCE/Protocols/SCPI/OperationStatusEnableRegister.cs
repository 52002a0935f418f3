// Stand-in for the outside framework's XmasCE.Protocols.SCPI.OperationStatusEnableRegister: the
// enable mask of the SCPI operation status register.
using System;

namespace XmasCE.Protocols.SCPI
{
    [Flags]
    public enum OperationStatusEnableRegister : ushort
    {
        None = 0
    }
}
