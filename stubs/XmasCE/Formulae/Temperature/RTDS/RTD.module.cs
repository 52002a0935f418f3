// Stand-in for the outside framework's XmasCE.Formulae.Temperature.RTDS.RTD: a resistance
// thermometer; Pt100_385 is the IEC 60751 platinum sensor (100 Ω at 0 °C, alpha 0.00385).
namespace XmasCE.Formulae.Temperature.RTDS
{
    public partial class RTD : TemperatureSensor
    {
        public static readonly RTD Pt100_385 = new RTD();
    }
}
