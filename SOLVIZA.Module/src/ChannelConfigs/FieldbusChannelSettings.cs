/*
 * Settings type with no feature overrides, so every feature property inherited from
 * ChannelSettings reads null and ignores assignment.
 */
using SOLVIZA.Core;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using Newtonsoft.Json;

namespace SOLVIZA.Module.ChannelConfigs
{
    /// <summary>
    /// 现场总线
    /// </summary>
    public class FieldbusChannelSettings : ChannelSettings
    {
        #region Constructor
        public FieldbusChannelSettings()
        {

        }
        #endregion
    }
}
