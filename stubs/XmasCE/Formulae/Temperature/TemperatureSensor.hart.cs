// Stand-in for the outside framework's XmasCE.Formulae.Temperature.TemperatureSensor (a sensor
// curve). Written by the HART helper only so that the HART drivers build; the Core helper owns
// this class, and its file holds the members.
namespace XmasCE.Formulae.Temperature
{
    public partial class TemperatureSensor
    {
    }
}
