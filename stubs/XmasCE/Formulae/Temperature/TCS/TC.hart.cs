// Stand-in for the outside framework's XmasCE.Formulae.Temperature.TCS.TC (the thermocouple curves).
// Written by the HART helper only so that the HART drivers build: the names the drivers use.
// The Core helper owns this class; its file gives each curve.
namespace XmasCE.Formulae.Temperature.TCS
{
    public static partial class TC
    {
        public static TemperatureSensor B;
        public static TemperatureSensor E;
        public static TemperatureSensor J;
        public static TemperatureSensor K;
        public static TemperatureSensor L;
        public static TemperatureSensor LR;
        public static TemperatureSensor N;
        public static TemperatureSensor R;
        public static TemperatureSensor S;
        public static TemperatureSensor T;
        public static TemperatureSensor U;
    }
}
