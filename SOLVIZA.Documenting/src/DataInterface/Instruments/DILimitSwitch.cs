/*
 * Serializable form of a limit switch. It adds the set point (a value and its decimal count), set
 * action type, switch category, deadband bounds and test time as protobuf members 1 to 7 on top of
 * DILoopInstrument. One constructor takes every field explicitly and the other copies from a
 * LimitSwitch, and both hand the common instrument fields to the base. ConvertToInstrument goes
 * the other way.
 */
using System;
using SOLVIZA.Module.Common;
using XmasCE.Application.Core;
using SOLVIZA.Documenting.DataInterface;
using SOLVIZA.Documenting.DataInterface.Search;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Instruments;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Instruments;
using ProtoBuf;

namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    [ProtoContract]
    public class DILimitSwitch : DILoopInstrument
    {
        double _setPoint;

        [ProtoMember(1)]
        public double SetPoint
        {
            get { return _setPoint; }
            set { _setPoint = value; }
        }

        /// <summary>
        /// SetPoint and SetpointDecimals together hold one TValue split into plain numbers for the
        /// contract.
        /// </summary>
        int _setpointDecimals;

        [ProtoMember(2)]
        public int SetpointDecimals
        {
            get { return _setpointDecimals; }
            set { _setpointDecimals = value; }
        }

        SwitchSetActionType _setActionType;

        [ProtoMember(3)]
        public SwitchSetActionType SetActionType
        {
            get { return _setActionType; }
            set { _setActionType = value; }
        }

        SwitchCategory _switchCategory;

        [ProtoMember(4)]
        public SwitchCategory SwitchCategory
        {
            get { return _switchCategory; }
            set { _switchCategory = value; }
        }

        /// <summary>
        /// Both deadband bounds are 0 until they are set.
        /// </summary>
        double _deadbandMin = 0;

        [ProtoMember(5)]
        public double DeadbandMin
        {
            get { return _deadbandMin; }
            set { _deadbandMin = value; }
        }

        double _deadbandMax = 0;

        [ProtoMember(6)]
        public double DeadbandMax
        {
            get { return _deadbandMax; }
            set { _deadbandMax = value; }
        }

        /// <summary>
        /// TestTime is unsigned, so it cannot hold a negative value.
        /// </summary>
        uint _testTime;

        [ProtoMember(7)]
        public uint TestTime
        {
            get { return _testTime; }
            set { _testTime = value; }
        }

        public DILimitSwitch()
            : base()
        { }

        public DILimitSwitch(Guid id, string name, string sn, string note, string owner, string location, string model, 
            CreationFlag creationFlag, InstrumentCategory category, DITRange input, DITRange output, DIXferFunction xferFunction, 
            DITError error, DITTestInfo testInfo, Guid groupID, int resultCount, DITaskFuzzySearchKey searchKey, DateTime createTime, 
            DateTime updateTime, double setpoint, int setpointDecimals, SwitchSetActionType setActionType, SwitchCategory switchCategory, double dbMin, double dbMax,uint testTime)
            : base(id, name, sn, note, owner, location, model, creationFlag, category, input, output, xferFunction, error, testInfo, groupID, resultCount, searchKey, createTime, updateTime)
        {
            SetPoint = setpoint;
            SetpointDecimals = setpointDecimals;
            SetActionType = setActionType;
            SwitchCategory = switchCategory;
            DeadbandMin = dbMin;
            DeadbandMax = dbMax;
            TestTime = testTime;
        }
        /// <summary>
        /// Splits the set point TValue into its Value and Decimals. The other fields are copied as
        /// they are.
        /// </summary>
        public DILimitSwitch(LimitSwitch instrument)
            : base(instrument)
        {
            SetPoint = instrument.SetPoint.Value;
            SetpointDecimals = instrument.SetPoint.Decimals;
            SetActionType = instrument.SetActionType;
            SwitchCategory = instrument.SwitchCategory;
            DeadbandMin = instrument.DeadbandMin;
            DeadbandMax = instrument.DeadbandMax;
            TestTime = instrument.TestTime;
        }
        /// <summary>
        /// Returns a new LimitSwitch built from this object, the reverse of the constructor above.
        /// </summary>
        public override Instrument ConvertToInstrument()
        {
            return new LimitSwitch(this);
        }
    }
}
