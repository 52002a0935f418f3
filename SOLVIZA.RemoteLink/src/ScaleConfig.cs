/*
 * Carries a channel's scaling setup together with the raw reading and its unit. The parameterless
 * constructor lets protobuf-net create instances when deserializing.
 */
using ProtoBuf;
using XmasCE.Conversion;

namespace SOLVIZA.RemoteLink
{
    [ProtoContract]
    public class ScaleConfig
    {
        [ProtoMember(1)]
        public bool Enable { get; set; }
        [ProtoMember(2)]
        public string ScaledRange { get; set; }
        [ProtoMember(3)]
        public int Decimals { get; set; }
        [ProtoMember(4)]
        public double RawValue { get; set; }
        [ProtoMember(5)]
        public string RawUnitName { get; set; }

        public ScaleConfig(SOLVIZA.Module.Functions.ScaleConfig config, double rawValue, string rawUnitName)
        {
            // With a null config, Enable stays false, ScaledRange null and Decimals 0, so only the
            // raw value and unit are filled.
            if(config != null)
            {
                this.Enable = config.ScaleEnable;
                // The range text has the form "(low~high)unit", with both bounds formatted by
                // TextConverter using OutputDecimals.
                this.ScaledRange = $"({TextConverter.Format(config.OutputLrv, config.OutputDecimals, false)}~{TextConverter.Format(config.OutputUrv, config.OutputDecimals, false)}){config.OutputUnitName}";
                this.Decimals = config.OutputDecimals;
                
            }
            this.RawValue = rawValue;
            this.RawUnitName = rawUnitName;
        }

        public ScaleConfig() { }
    }
}
