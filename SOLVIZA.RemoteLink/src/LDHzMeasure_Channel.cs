/*
 * Frequency-measure transfer form that adds an EM2 marker and duty cycle text to the copied
 * electrical channel data.
 */
using SOLVIZA.Module.ElectricM.Channels;
using ProtoBuf;

namespace SOLVIZA.RemoteLink
{
    [ProtoContract]
    public class LDHzMeasure_Channel : LDEle_Channel
    {
        private int is_EM2;

        [ProtoMember(1)]
        public int isEM2
        {
            get { return this.is_EM2; }
            set { this.is_EM2 = value; }
        }

        private string dutyCycle;

        /// <summary>
        /// 占空比
        /// </summary>
        [ProtoMember(2)]
        public string DutyCycle//占空比
        {
            get { return this.dutyCycle; }
            set { this.dutyCycle = value; }
        }

        public LDHzMeasure_Channel()
            : base()
        {

        }

        public LDHzMeasure_Channel(EMFrequencyChannel freqChannel)
            : base(freqChannel)
        {
            // Sent as 1 or 0. The duty cycle is filled only for EM2 channels and stays null
            // otherwise; for example, a duty cycle of 50 becomes "50%".
            this.isEM2 = freqChannel.isEM2 ? 1 : 0;
            if (freqChannel.isEM2)
            {
                this.DutyCycle = freqChannel.DutyCycle + "%";
            }
        }
    }
}
