/*
 * Pulse-output transfer form that adds the ES2 marker, amplitude, frequency, wave shape and edge
 * direction of an ESPulseChannel to the shared electrical channel data.
 */
using SOLVIZA.Module.ElectricS.Channels;
using SOLVIZA.Module.ChannelConfigs;
using ProtoBuf;

namespace SOLVIZA.RemoteLink
{
    [ProtoContract]
    public class LDPulseOutput_Channel : LDEle_Channel
    {
        private int is_ES2;

        [ProtoMember(1)]
        public int isES2
        {
            get { return this.is_ES2; }
            set { this.is_ES2 = value; }
        }

        private double amplitude;

        [ProtoMember(2)]
        public double Amplitude
        {
            get { return this.amplitude; }
            set { this.amplitude = value; }
        }

        private double frequency;

        [ProtoMember(3)]
        public double Frequency
        {
            get { return this.frequency; }
            set { this.frequency = value; }
        }

        private ESWaveShape wave;

        [ProtoMember(4)]
        public ESWaveShape Wave
        {
            get { return this.wave; }
            set { this.wave = value; }
        }

        private int isRisingEdge;

        /// <summary>
        /// 1 for a rising edge and 0 otherwise, kept as an int like isES2.
        /// </summary>
        [ProtoMember(5)]
        public int IsRisingEdge
        {
            get { return this.isRisingEdge; }
            set { this.isRisingEdge = value; }
        }

        public LDPulseOutput_Channel()
            : base()
        {

        }

        public LDPulseOutput_Channel(ESPulseChannel channel)
            : base(channel)
        {
            // Booleans go out as 1 or 0 ints. Amplitude and frequency are copied as bare values
            // from their variables, without units.
            this.isES2 = channel.isES2 ? 1 : 0;
            this.Amplitude = channel.AmplitudeVar.Value;
            this.Frequency = channel.FrequencyVar.Value;
            this.Wave = channel.Wave;
            this.IsRisingEdge = channel.IsRisingEdge ? 1 : 0;
        }
    }
}
