// Stand-in for the outside framework's XmasCE.Formulae.Temperature.TemperatureSensor: a sensor whose
// formula turns its reading into a temperature (the channel configs keep one).
namespace XmasCE.Formulae.Temperature
{
    public abstract partial class TemperatureSensor
    {
    }
}
