/*
 * Frequency-output transfer form. After the shared electrical copying, it adds the ES2 marker,
 * duty cycle text, wave shape, amplitude type and amplitude value of an ESFrequencyChannel.
 */
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.ElectricS.Channels;
using ProtoBuf;

namespace SOLVIZA.RemoteLink
{
    //频率输出通道类
    [ProtoContract]
    public class LDHzOutput_Channel : LDEle_Channel
    {
        private int is_ES2;

        [ProtoMember(1)]
        public int isES2
        {
            get { return this.is_ES2; }
            set { this.is_ES2 = value; }
        }

        private string dutyCycle;

        [ProtoMember(2)]
        public string DutyCycle
        {
            get { return this.dutyCycle; }
            set { this.dutyCycle = value; }
        }

        private ESWaveShapeAmplitudeType ampType;

        [ProtoMember(3)]
        public ESWaveShapeAmplitudeType AmpType
        {
            get { return this.ampType; }
            set { this.ampType = value; }
        }

        private ESWaveShape wave;

        [ProtoMember(4)]
        public ESWaveShape Wave
        {
            get { return this.wave; }
            set { this.wave = value; }
        }

        private double amplitude;

        [ProtoMember(5)]
        public double Amplitude
        {
            get { return this.amplitude; }
            set { this.amplitude = value; }
        }

        public LDHzOutput_Channel()
            : base()
        {

        }

        public LDHzOutput_Channel(ESFrequencyChannel freqChannel)
            : base(freqChannel)
        {
            // The ES2 flag is sent as 1 or 0.
            this.isES2 = freqChannel.isES2 ? 1 : 0;
            // The duty cycle is filled whatever the ES2 flag says, as its value followed by a
            // percent sign; for example, 25 becomes "25%".
            this.DutyCycle = freqChannel.DutyCycle + "%";
            this.AmpType = freqChannel.AmpType;
            this.Wave = freqChannel.Wave;
            // Only the numeric value of the amplitude variable is copied, and no unit or decimals
            // go with it.
            this.Amplitude = freqChannel.AmplitudeVar.Value;
        }
    }
}
