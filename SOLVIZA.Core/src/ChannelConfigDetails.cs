namespace SOLVIZA.Core
{
    /// <summary>
    /// Why a channel could not be set up as the reference of a trim (the HART and fieldbus trim
    /// screens); the fieldbus screens' names are aliases of the HART screens' ones.
    /// </summary>
    public enum ChannelConfigDetails
    {
        InnerErrorRef,
        ParameterInvalid,
        E_COMMAND_NOT_FIND = InnerErrorRef,
        PARAMS_ARE_OUTSIDE_LIMITS = ParameterInvalid,
    }
}
