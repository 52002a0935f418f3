/*
 * Turns a module channel into a protobuf message holding an enabled flag and a live-data payload.
 * The constructor first checks the arguments. If they pass, it uses the channel's FunctionType to
 * pick the payload class. The plain electrical types share one generic wrapper, and the frequency,
 * switch, HART, pulse-output and pressure types each get a class built from the concrete channel
 * type.
 */
using SOLVIZA.FieldBus.HART;
using SOLVIZA.Module.BaseChannels;
using ProtoBuf;

namespace SOLVIZA.RemoteLink
{
    /// <summary>
    /// Data stays null when the gate fails or when the function type has no mapping. protobuf-net
    /// then omits it.
    /// </summary>
    [ProtoContract]
    public class LivedataChannel
    {
        /// <summary>
        /// 保存通道模块的选择状态,是否选择了d
        /// </summary>
        [ProtoMember(1)]
        public bool IsEnabled { get; set; }

        /// <summary>
        /// 保存通道的具体值
        /// </summary>
        [ProtoMember(2)]
        public LDBaseChannel Data { get; set; }
       

        /// <summary>
        /// The null check comes before ch.IsOnline, so a null channel produces an empty message
        /// instead of a NullReferenceException.
        /// </summary>
        public LivedataChannel(bool isEnable,SOLVIZA.Module.BaseChannels.BaseChannel ch)
        {
            // IsEnabled stays false unless isEnable is true, ch is non-null and ch is online.
            if (isEnable && ch!=null && ch.IsOnline)
            {
              
                // This is always true here because the check required it. For example, an online
                // VoltageMeasure channel with isEnable true gives IsEnabled true and Data set to
                // an LDEle_Channel.
                IsEnabled = isEnable;
                switch (ch.FunctionType)
                {
                    case SOLVIZA.Module.Base.FunctionType.VoltageMeasure:
                    case SOLVIZA.Module.Base.FunctionType.VoltageOutput:
                    case SOLVIZA.Module.Base.FunctionType.CurrentMeasure:
                    case SOLVIZA.Module.Base.FunctionType.CurrentOutput:
                    case SOLVIZA.Module.Base.FunctionType.ResistanceMeasure:
                    case SOLVIZA.Module.Base.FunctionType.ResistanceOutput:
                    case SOLVIZA.Module.Base.FunctionType.ElectricityFx:
                    case SOLVIZA.Module.Base.FunctionType.VoltMeasureFx:
                    case SOLVIZA.Module.Base.FunctionType.VoltOutputFx:
                        // All nine electrical types use LDEle_Channel, which takes the base
                        // channel without a cast, so any channel class is accepted for them.
                        Data = new LDEle_Channel(ch);
                        break;
                    case SOLVIZA.Module.Base.FunctionType.FrequencyMeasure:
                        // FunctionType must match the concrete channel class. The "as" casts pass
                        // null on a mismatch, while the direct casts throw InvalidCastException.
                        Data = new LDHzMeasure_Channel(ch as SOLVIZA.Module.ElectricM.Channels.EMFrequencyChannel);
                        break;
                    case SOLVIZA.Module.Base.FunctionType.SwitchMeasure:
                        // If ch is not an EMSwitchChannel, the cast throws and the constructor
                        // aborts, so the caller gets no message.
                        Data = new LDSwitch_Channel((SOLVIZA.Module.ElectricM.Channels.EMSwitchChannel)ch);
                        break;
                    case SOLVIZA.Module.Base.FunctionType.HartMeasure:
                        Data = new LDHart_Channel((SOLVIZA.Module.ElectricM.Channels.EMHartChannel)ch);
                        break;
                    // HartOutput and EtherNet24VHart leave IsEnabled true with Data null.
                    case SOLVIZA.Module.Base.FunctionType.HartOutput:
                        break;
                    case SOLVIZA.Module.Base.FunctionType.EtherNet24VHart:
                        break;
                    case SOLVIZA.Module.Base.FunctionType.FrequencyOutput:
                        Data = new LDHzOutput_Channel(ch as SOLVIZA.Module.ElectricS.Channels.ESFrequencyChannel);
                        break;
                    case SOLVIZA.Module.Base.FunctionType.PulseOutput:
                        Data = new LDPulseOutput_Channel(ch as SOLVIZA.Module.ElectricS.Channels.ESPulseChannel);
                        break;
                    case SOLVIZA.Module.Base.FunctionType.CANPressureTemperatureM:
                    case SOLVIZA.Module.Base.FunctionType.CANPressureTemperatureP:
                    case SOLVIZA.Module.Base.FunctionType.BLEPressureNiMHTemperatureM:
                    case SOLVIZA.Module.Base.FunctionType.BLEPressureNiMHTemperatureP:
                    case SOLVIZA.Module.Base.FunctionType.BLEPressureLithiumTempM:
                    case SOLVIZA.Module.Base.FunctionType.BLEPressureLithiumTempP:
                        // All six CAN and BLE pressure types, M and P, cast to PressureChannel, so
                        // each of those channels must derive from that class.
                        Data = new LDPressure_Channel((SOLVIZA.Module.BaseChannels.PressureChannel)ch);
                        break;
                    // Any other FunctionType behaves like the HART output cases, leaving IsEnabled
                    // true and Data null.
                    default:
                        break;
                }
            }
        }
    }
}
