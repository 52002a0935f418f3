// Stand-in for the outside framework's XmasCE.Protocols.SCPI.QuestionableDataStatusEnableRegister: the
// enable mask of the SCPI questionable data status register.
using System;

namespace XmasCE.Protocols.SCPI
{
    [Flags]
    public enum QuestionableDataStatusEnableRegister : ushort
    {
        None = 0
    }
}
