/*
 * Switch-channel transfer form: the current switch status plus one LDSwitch_Value per action in
 * the module channel's action list, each holding status, value, unit id and decimals. Every member
 * is marked required, so zeros and default statuses are still written.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.Base;

namespace SOLVIZA.RemoteLink
{
    //S1-S9参数类，包含有无及相应的单位，值
    [ProtoContract]
    public class LDSwitch_Value
    {
        private SwitchStatus status;

        [ProtoMember(1, IsRequired = true)]
        public SwitchStatus Status
        {
            get { return this.status; }
            set { this.status = value; }
        }

        private double value;

        [ProtoMember(2, IsRequired = true)]
        public double Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        private int unitId;

        [ProtoMember(3, IsRequired = true)]
        public int UnitId
        {
            get { return this.unitId; }
            set { this.unitId = value; }
        }

        /// <summary>
        /// The trailing underscore keeps the field name clear of the decimal keyword.
        /// </summary>
        private int decimal_;

        [ProtoMember(4, IsRequired = true)]
        public int Decimal
        {
            get { return this.decimal_; }
            set { this.decimal_ = value; }
        }
    }

    //开关量类
    [ProtoContract]
    public class LDSwitch_Channel : LDBaseChannel
    {
        private SwitchStatus currentStatus;

        [ProtoMember(1, IsRequired = true)]
        public SwitchStatus Current_Status
        {
            get { return this.currentStatus; }
            set { this.currentStatus = value; }
        }

        private List<LDSwitch_Value> thisSwitch_List;

        /// <summary>
        /// Switch1 - Switch9 包括物理量及单位
        /// </summary>
        [ProtoMember(2, IsRequired = true)]
        public List<LDSwitch_Value> SwitchValues
        {
            get { return this.thisSwitch_List; }
            set { this.thisSwitch_List = value; }
        }

        public LDSwitch_Channel()
            : base()
        {
        }

        public LDSwitch_Channel(EMSwitchChannel channel)
            : base(channel)
        {
            this.Current_Status = channel.CurrentStatus;
            this.SwitchValues = new List<LDSwitch_Value>();
            // Actions are copied in list order with no count limit, so the list length follows
            // ActionList.Count.
            List<SwitchAction> sactions = channel.ActionList;
            if (sactions != null)
            {
                for (int i = 0; i < sactions.Count; i++)
                {
                    LDSwitch_Value sv = new LDSwitch_Value();
                    // Each action must have a non-null Unit and Value; otherwise the loop throws
                    // partway through and the constructor fails.
                    sv.Status = sactions[i].Status;
                    sv.UnitId = sactions[i].Unit.Id;
                    sv.Value = sactions[i].Value.Value;
                    sv.Decimal = sactions[i].Value.Decimals;
                    this.SwitchValues.Add(sv);
                }
            }
        }
    }
}
