using SOLVIZA.Core.Settings;
using SOLVIZA.Module.Base;
using XmasCE.Application.Core;

namespace SOLVIZA.Module.ElectricM.Channels
{
    /// <summary>
    /// Voltage input of the measure board, (-30~30)V (item 0).
    /// </summary>
    public class EMVoltageChannel : EMItemChannel
    {
        public EMVoltageChannel()
            : base(1, "(-30~30)V", FunctionType.Voltage, 0, ElectricUnit.V, -30, 30,
            ChannelOverRangeLimitConfig.EM_V_LRV, ChannelOverRangeLimitConfig.EM_V_URV, "Measure_Voltage")
        {
        }
    }
}
