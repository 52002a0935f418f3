using SOLVIZA.Module.Base;

namespace SOLVIZA.Module.ChannelConfigs
{
    /// <summary>
    /// Represent the method that will handle the change of a feature's settings.
    /// </summary>
    public delegate void OnChannelFeatureSettingsChangedEventHandler(FeatureType type);
}
