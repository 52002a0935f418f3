// Stand-in for the outside framework's XmasCE.Formulae.Temperature.TCS.TC: a thermocouple; K is the
// nickel-chromium/nickel-aluminium type (IEC 60584).
namespace XmasCE.Formulae.Temperature.TCS
{
    public partial class TC : TemperatureSensor
    {
        public static readonly TC K = new TC();
    }
}
