namespace SOLVIZA.Documenting.Instruments
{
    /// <summary>
    /// An instrument that switches a contact at a set point: the pressure, temperature and limit
    /// switches.
    /// </summary>
    public interface ISwitchInstrument
    {
    }
}
