namespace SOLVIZA.Module.Common
{
    /// <summary>
    /// The number of wires of a sensor connection.
    /// </summary>
    public enum Wires
    {
        Two = 2,
        Three = 3,
        Four = 4,

        FourWire = Four
    }
}
