namespace SOLVIZA.Module.Base
{
    /// <summary>
    /// The kind of a channel.
    /// </summary>
    public enum ChannelType
    {
        None,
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
        ESPotentiometerChannel,
        ESRTDChannel,
        ESThermoResChannel,
        ESThermocoupleChannel,
        ESValveChannel,

        UNKNOWN = None,
        CurrentOut = CurrentOutput,
        // The source board's channels (018 ElectricSChannel reports OutputChannel): 022's source
        // panel names them Electricity, its manual step ESGeneralResChannel.
        Electricity = OutputChannel,
        ESGeneralResChannel = OutputChannel
    }
}
