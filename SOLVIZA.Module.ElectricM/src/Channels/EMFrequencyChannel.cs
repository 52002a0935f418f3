using SOLVIZA.Core.Settings;
using SOLVIZA.Module.Base;
using XmasCE.Application.Core;

namespace SOLVIZA.Module.ElectricM.Channels
{
    /// <summary>
    /// Frequency input of the measure board, (0.01~50000)Hz (item 3), with the duty cycle.
    /// </summary>
    public class EMFrequencyChannel : EMItemChannel
    {
        public EMFrequencyChannel()
            : base(6, "(0.01~50000)Hz", FunctionType.Frequency, 3, ElectricUnit.Hz, 0.01, 50000,
            ChannelOverRangeLimitConfig.EM_Hz_LRV, ChannelOverRangeLimitConfig.EM_Hz_URV, "Frequency")
        {
        }

        /// <summary>
        /// The duty cycle (%) the board measured with the frequency.
        /// </summary>
        public double DutyCycle { get; private set; }

        /// <summary>
        /// The third value of a reading is the duty cycle.
        /// </summary>
        public override bool SetProcessValues(params double[] processValues)
        {
            if (processValues.Length > 2)
                DutyCycle = processValues[2];
            return base.SetProcessValues(processValues);
        }
    }
}
