namespace SOLVIZA.FieldBus.HART
{
    /// <summary>
    /// Kind of sensor wired to a temperature transmitter. Names used by the drivers for the same
    /// kind are aliases of one value.
    /// </summary>
    public enum SensorClass
    {
        NotConfigured,
        Invalid,
        RTD,
        TC,
        Thermocouple = TC,
        mV,
        Voltage = mV,
        Ohm,
        Resistance = Ohm
    }

    /// <summary>
    /// How a device's sensor trim is offered: the trim points' limits (Edge), a fixed trim, or
    /// a two or four point range trim.
    /// </summary>
    public enum TrimInfoMode
    {
        Unknown,
        Edge,
        FixTrim,
        TwoPointRangeTrim,
        FourPointRangeTrim
    }
}
