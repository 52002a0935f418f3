/*
 * Reading-rate modes; Rate_10Hz shares NormalMode's value 1, so the two compare equal.
 */
using XmasCE.Application.Core;

namespace SOLVIZA.Module.Common
{
    public enum PMReadingRate
    {
        [EnumDescription("ControllerMode")]
        ControllerMode = 0,
        [EnumDescription("NormalMode")]
        NormalMode = 1,
        [EnumDescription("LowPowerMode")]
        LowPowerMode = 2,
        Rate_10Hz = NormalMode
    }
}
