/*
 * Battery snapshot taken in the constructor from PowerManager.BatteryInfo. protobuf-net also runs
 * it on deserialization, before the received values replace it.
 */
using SOLVIZA.BGM111;
using SOLVIZA.Core.Power;
using ProtoBuf;

namespace SOLVIZA.RemoteLink
{
    [ProtoContract]
    public class PowerInfoData
    {
        [ProtoMember(1)]
        public int Status {get;set;}
        
        [ProtoMember(2)]
        public byte Value { get; set; }

        [ProtoMember(3)]
        public int IsCharging {get;set;}

        [ProtoMember(4)]
        public int AdapterOnline {get;set;}

        public PowerInfoData()
        {
            // Booleans travel as ints, 1 for true and 0 for false, so charging on AC gives
            // IsCharging 1 and AdapterOnline 1.
            Status = PowerManager.BatteryInfo.IsBatteryOnline ? 1 : 0;
            Value = PowerManager.BatteryInfo.LifePercent;
            IsCharging =  PowerManager.BatteryInfo.IsCharging ? 1 : 0;
            AdapterOnline = PowerManager.BatteryInfo.IsACOnline ? 1: 0;
        }
    }
}
