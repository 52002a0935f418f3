// Stand-in for the outside framework's XmasCE.Formulae.Temperature.RTDS.RTD (the resistance thermometer curves).
// Written by the HART helper only so that the HART drivers build: the names the drivers use.
// The Core helper owns this class; its file gives each curve.
namespace XmasCE.Formulae.Temperature.RTDS
{
    public static partial class RTD
    {
        public static TemperatureSensor Cu100_100M;
        public static TemperatureSensor Cu100_426;
        public static TemperatureSensor Cu100_428;
        public static TemperatureSensor Cu10_427;
        public static TemperatureSensor Cu50_426;
        public static TemperatureSensor Cu50_428;
        public static TemperatureSensor Ni1000;
        public static TemperatureSensor Ni100_617;
        public static TemperatureSensor Ni100_618;
        public static TemperatureSensor Ni120_672;
        public static TemperatureSensor Pt1000_385;
        public static TemperatureSensor Pt100_385;
        public static TemperatureSensor Pt100_3916;
        public static TemperatureSensor Pt200_385;
        public static TemperatureSensor Pt500_385;
        public static TemperatureSensor Pt50_385;
    }
}
