namespace SOLVIZA.Module.ChannelConfigs
{
    /// <summary>
    /// The cold junction compensation of a thermocouple channel.
    /// </summary>
    public enum CJCType
    {
        None,
        Auto,
        Fixed,
        Ext,
        RTD,
        TCAdapter,

        System = Auto,
        FixedValue = Fixed,
        External = Ext
    }
}
