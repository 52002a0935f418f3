/*
 * Protobuf-net transfer forms for a sensor channel and for a HART channel, which is registered as
 * subtype 4 of the sensor form. The HART constructor reads the EMHartChannel and also the shared
 * ElectricityM.Entity and HartService.Entity state at the moment it runs, so the snapshot reflects
 * whatever connection and process item are current then. Over-range, range text, loop power and
 * connection state are always set. Everything else depends on a successful handshake.
 */
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.ElectricM.Hart;
using ProtoBuf;

namespace SOLVIZA.RemoteLink
{
    [ProtoContract]
    [ProtoInclude(4, typeof(LDHart_Channel))]
    public class LDSensor_Channel : LDEle_Channel
    {
        private LDValue sv;

        /// <summary>
        /// SV and IsSVVisible are required members, so they are written even when they hold their
        /// defaults.
        /// </summary>
        [ProtoMember(1, IsRequired = true)]
        public LDValue SV
        {
            get { return this.sv; }
            set { this.sv = value; }
        }

        private bool isSVVisible;

        [ProtoMember(2, IsRequired = true)]
        public bool IsSVVisible
        {
            get { return this.isSVVisible; }
            set { this.isSVVisible = value; }
        }

        private string graduation;//刻文

        [ProtoMember(5)]
        public string Graduation
        {
            get
            {
                return graduation;
            }
            set
            {
                graduation = value;
            }
        }
    }

    [ProtoContract]
    public class LDHart_Channel : LDSensor_Channel
    {
        private bool isConnected;

        /// <summary>
        /// Required, so a disconnected state is sent explicitly as false. In that case PV, DevType,
        /// PVUnitName and the loop current values stay unset.
        /// </summary>
        [ProtoMember(1, IsRequired = true)]
        public bool IsConnected
        {
            get { return this.isConnected; }
            set { this.isConnected = value; }
        }

        private string devType;

        [ProtoMember(2)]
        public string DevType
        {
            get
            {
                return devType;
            }
            set
            {
                devType = value;
            }
        }

        private string unitName;

        [ProtoMember(3)]
        public string PVUnitName
        {
            get
            {
                return unitName;
            }
            set
            {
                unitName = value;
            }
        }

        private bool isLoopPowerEnabled;

        [ProtoMember(4)]
        public bool IsLoopPowerEnabled
        {
            get
            {
                return isLoopPowerEnabled;
            }
            set
            {
                isLoopPowerEnabled = value;
            }
        }

        private double loopCurrent;

        [ProtoMember(5)]
        public double LoopCurrent
        {
            get
            {
                return loopCurrent;
            }
            set
            {
                loopCurrent = value;
            }
        }

        private int loopCurrentDecimals;

        [ProtoMember(6)]
        public int LoopCurrent_Decimals
        {
            get
            {
                return loopCurrentDecimals;
            }
            set
            {
                loopCurrentDecimals = value;
            }
        }

        public LDHart_Channel()
            : base()
        {
        }

        public LDHart_Channel(EMHartChannel ch)
            : base()
        {
            this.IsOverRange = ch.IsOverRange ? (ch.IsOverRangeAlarm ? 2 : 1) : 0;
            // RangeText carries the channel name here, not a range.
            this.RangeText = ch.Name;
            this.IsLoopPowerEnabled = ElectricityM.Entity.LoopPowerEnabled;
            this.IsConnected = HartService.Entity.IsHartConnected;
            if (this.IsConnected)//成功握手时，才有剩余的参数
            {
                this.PV = new LDValue();
                // When the HART process item is loop current, the PV value and its decimals come
                // from the channel's loop current; otherwise they come from the HART PV value and
                // the channel's decimals.
                this.PV.Value = HartService.Entity.ProccessItem == HartProcessItem.LoopCurrent ? ch.LoopCurrent : HartService.Entity.HartPVValue;
                this.PV.UnitId = ch.Unit.Id;
                this.PV.Digits = ch.Digits;
                this.PV.Value_Decimal = HartService.Entity.ProccessItem == HartProcessItem.LoopCurrent ? ch.LoopCurrentDecimals : ch.Decimals;
                // Requires the online device to be a HartUniversalDevice; any other type makes
                // this cast throw.
                this.DevType = ((HartUniversalDevice)HartService.Entity.HART.OnlineHartDDDevice).DeviceType;
                this.PVUnitName = ch.Unit.Name;
                this.LoopCurrent = ch.LoopCurrent;
                this.LoopCurrent_Decimals = ch.LoopCurrentDecimals;
            }
        }
    }
}
