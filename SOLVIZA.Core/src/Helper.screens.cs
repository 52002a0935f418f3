namespace SOLVIZA.Core
{
    using SOLVIZA.Resources;

    /// <summary>The member of Helper that the HART and fieldbus trim screens call.</summary>
    public static partial class Helper
    {
        /// <summary>The message shown when a reference channel could not be set up.</summary>
        public static string GetChannelConfigDetailsText(ChannelConfigDetails details)
        {
            return StringsManager.GetString(details == ChannelConfigDetails.ParameterInvalid ? "ChannelConfig_ParameterInvalid" : "ChannelConfig_InnerErrorRef");
        }
    }
}
