// Stand-in for the outside framework's XmasCE.Protocols.SCPI.StatusByteEnableRegister: the
// IEEE 488.2 service request enable mask (*SRE).
using System;

namespace XmasCE.Protocols.SCPI
{
    [Flags]
    public enum StatusByteEnableRegister : byte
    {
        None = 0
    }
}
