// Stand-in for the outside framework's XmasCE.Application.Core.PressureType: what a pressure is
// measured against. The parts name the same type several ways; those names are aliases of one value.
namespace XmasCE.Application.Core
{
    public enum PressureType
    {
        Invaild = -1,
        Undefined = Invaild,
        Null = Invaild,
        Un = Invaild,
        Un_Defined = Invaild,

        /// <summary>Against the atmosphere around.</summary>
        Gauge = 0,
        G = Gauge,
        GaugePressure = Gauge,
        PressureTypeGuage = Gauge,

        /// <summary>Against vacuum.</summary>
        Absolute = 1,
        Abs = Absolute,
        PressureTypeAbs = Absolute,

        /// <summary>Between two ports.</summary>
        Differential = 2,
        DIFF = Differential,

        /// <summary>Against a sealed reference.</summary>
        Sealed = 3,
        Sealed_G = Sealed,

        /// <summary>Gauge, zeroed with the barometer.</summary>
        GaugeBaro = 4,

        /// <summary>The atmosphere itself (the barometer).</summary>
        Atm = 5
    }
}
