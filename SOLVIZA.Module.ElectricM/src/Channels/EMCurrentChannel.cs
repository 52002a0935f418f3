using SOLVIZA.Core.Settings;
using SOLVIZA.Module.Base;
using XmasCE.Application.Core;

namespace SOLVIZA.Module.ElectricM.Channels
{
    /// <summary>
    /// Current input of the measure board, (-30~30)mA (item 2).
    /// </summary>
    public class EMCurrentChannel : EMItemChannel
    {
        public EMCurrentChannel()
            : base(3, "(-30~30)mA", FunctionType.Current, 2, ElectricUnit.mA, -30, 30,
            ChannelOverRangeLimitConfig.EM_mA_LRV, ChannelOverRangeLimitConfig.EM_mA_URV, "Measure_Current")
        {
        }
    }
}
