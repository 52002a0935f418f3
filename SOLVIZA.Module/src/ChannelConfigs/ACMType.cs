namespace SOLVIZA.Module.ChannelConfigs
{
    /// <summary>
    /// The kind of an ACM channel and the value it shows as PV.
    /// </summary>
    public enum ACMType
    {
        AC,
        LIQ
    }

    public enum ACMPV
    {
        AC,
        CONDUCTIVITY,
        RESISTANCE
    }
}
