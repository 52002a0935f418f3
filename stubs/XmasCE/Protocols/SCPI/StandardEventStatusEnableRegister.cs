// Stand-in for the outside framework's XmasCE.Protocols.SCPI.StandardEventStatusEnableRegister: the
// IEEE 488.2 event status enable mask (*ESE).
using System;

namespace XmasCE.Protocols.SCPI
{
    [Flags]
    public enum StandardEventStatusEnableRegister : byte
    {
        None = 0
    }
}
