namespace SOLVIZA.Module.Base
{
    /// <summary>
    /// The kind of a channel.
    /// </summary>
    public enum ChannelType
    {
        None,
        Electricity,
        EPM,
        Pressure,
        EXT,
        CurrentClamp,
        CurrentOutput,
        Indication,
        AIChannel,
        ANALOG,
        CT_MEASURE,
        Level,
        RTD,
        RUN,
        OutputChannel,
        ESGeneralResChannel,
        ESPotentiometerChannel,
        ESRTDChannel,
        ESThermoResChannel,
        ESThermocoupleChannel,
        ESValveChannel,

        UNKNOWN = None,
        CurrentOut = CurrentOutput
    }
}
