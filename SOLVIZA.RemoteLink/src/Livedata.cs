/*
 * Snapshot of the instrument's live state for the remote link. The parameterless constructor
 * copies current values from module singletons (electric, pressure, barometer, power, channel
 * manager, screen lock) into a protobuf-net contract. protobuf-net calls that constructor when it
 * creates an instance during deserialization. Reading a Livedata therefore also reads these local
 * singletons before the received fields overwrite them.
 */
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.RemoteLink;
using SOLVIZA.UI.Base;
using SOLVIZA.Core.Settings;
using ProtoBuf;
using System;

namespace SOLVIZA.RemoteLink
{
    [ProtoContract]
    public class Livedata
    {
        [ProtoMember(1)]
        public string Version { get; set; }

        [ProtoMember(2)]
        public string DeviceID { get; set; }

        [ProtoMember(3)]
        public LivedataChannel ElectricM { get; set; }

        [ProtoMember(4)]
        public LivedataChannel ElectricS { get; set; }

        [ProtoMember(8)]
        public LivedataChannel PressureExternalA { get; set; }

        [ProtoMember(9)]
        public LivedataChannel PressureExternalB { get; set; }

        [ProtoMember(10)]
        public LivedataChannel Pressure_Diff { get; set; }

        [ProtoMember(11)]
        public LDValue Atmosphere { get; set; }

        [ProtoMember(12)]
        public PowerInfoData PowInfo { get; set; }

        /// <summary>
        /// 保存当前的测量通道类型
        /// </summary>

        [ProtoMember(13)]
        public SOLVIZA.Module.Base.FunctionType MeasureType { get; set; }

        /// <summary>
        /// 保存当先的源的通道类型
        /// </summary>
        [ProtoMember(14)]
        public SOLVIZA.Module.Base.FunctionType SourceType { get; set; }

        [ProtoMember(15)]
        public bool IsLoopPowerEnabled { get; set; }

        [ProtoMember(16)]
        public ManagerMode APPType { get; set; }

        [ProtoMember(17)]
        public bool Locked { get; set; }
        public Livedata()
        {
            Version = "1.0.0";
            DeviceID = SOLVIZAHost.SerialNumber;

            // Atmosphere copies the barometric module's present value, unit id, decimals and
            // digits.
            Atmosphere = new LDValue();
            Atmosphere.Value = SOLVIZA.Module.Pressure.BMP.Entity.PV.Value;
            Atmosphere.UnitId = SOLVIZA.Module.Pressure.BMP.Entity.PV.Unit.Id;
            Atmosphere.Value_Decimal = SOLVIZA.Module.Pressure.BMP.Entity.PV.Decimals;
            Atmosphere.Digits = SOLVIZA.Module.Pressure.BMP.Entity.PV.Digits;

            PowInfo = new PowerInfoData();

            // The electric channels carry their module's online flag, whereas the three external
            // pressure channels below are always marked online.
            ElectricM = new LivedataChannel(SOLVIZA.Module.ElectricM.ElectricityM.Entity.IsOnline, SOLVIZA.Module.ElectricM.ElectricityM.Entity.CurrentChannel);
            ElectricS = new LivedataChannel(SOLVIZA.Module.ElectricS.ElectricityS.Entity.IsOnline, SOLVIZA.Module.ElectricS.ElectricityS.Entity.CurrentChannel);

            PressureExternalA = new LivedataChannel(true, SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPA);
            PressureExternalB = new LivedataChannel(true, SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPB);
            Pressure_Diff = new LivedataChannel(true, SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtDiff);

            // Measure and source types are read only in Both mode. CurrentChannels must then hold
            // at least two entries, with index 0 as the measure channel and index 1 as the source
            // channel.
            if (ChannelManager.Entity.Mode == ManagerMode.Both)
            {
                MeasureType = ChannelManager.Entity.CurrentChannels[0].FunctionType;
                SourceType = ChannelManager.Entity.CurrentChannels[1].FunctionType;
                // The three M variants of the combined pressure/temperature types are reported as
                // their P counterparts, so CANPressureTemperatureM becomes
                // CANPressureTemperatureP. Other types pass through unchanged.
                if (SourceType == SOLVIZA.Module.Base.FunctionType.BLEPressureLithiumTempM) SourceType = SOLVIZA.Module.Base.FunctionType.BLEPressureLithiumTempP;
                if (SourceType == SOLVIZA.Module.Base.FunctionType.CANPressureTemperatureM) SourceType = SOLVIZA.Module.Base.FunctionType.CANPressureTemperatureP;
                if (SourceType == SOLVIZA.Module.Base.FunctionType.BLEPressureNiMHTemperatureM) SourceType = SOLVIZA.Module.Base.FunctionType.BLEPressureNiMHTemperatureP;
            }
            else
            {
                // Outside Both mode both types are ElectricUnknown. APPType below still carries
                // the actual mode for the receiver.
                MeasureType = SOLVIZA.Module.Base.FunctionType.ElectricUnknown;
                SourceType = SOLVIZA.Module.Base.FunctionType.ElectricUnknown;
            }

            IsLoopPowerEnabled = SOLVIZA.Module.ElectricM.ElectricityM.Entity.LoopPowerEnabled;
            APPType = SOLVIZA.UI.Base.ChannelManager.Entity.Mode;
            Locked = SOLVIZA.Windows.ScreenLocker.Entity.Locked;

        }
    }
}
