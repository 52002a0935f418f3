/*
 * A pressure switch instrument: a PressureInstrument that also implements ISwitchInstrument and
 * stores a set point, its action type, the switch category and a deadband range. The full
 * constructor passes the input range as both the input and the output range and gives the base a
 * new TSwitchXferFunction. The duplicating constructor, Edit and the data interface constructor
 * each copy the same five switch fields, and ConvertToDIInstrument goes the other way through
 * DIPressureSwitch. A new switch field therefore needs handling in all four.
 */
using System;
using SOLVIZA.Module.Functions;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.Search;
using ProtoBuf;

using XmasCE.Application.Core;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Module.Common;
using SOLVIZA.Documenting.Base;

namespace SOLVIZA.Documenting.Instruments
{
    /// <summary>
    /// Pressure switch.
    /// </summary>
    public class PressureSwitch : PressureInstrument, ISwitchInstrument
    {
        /// <summary>
        /// Range available accuracies.
        /// </summary>
        public static readonly float[] AccuracyArray = new float[] { 0.5f, 1f, 1.5f, 2f, 2.5f, 4f };

        public override InstrumentCategory InstrumentCategory
        {
            get { return InstrumentCategory.PressureSwitch; }
        }

        /// <summary>
        /// Specifies the set point.
        /// </summary>
        private TValue _setPoint;
        public TValue SetPoint
        {
            get { return _setPoint; }
            set { _setPoint = value; }
        }
        private SwitchSetActionType _setActionType;
        public SwitchSetActionType SetActionType
        {
            get { return _setActionType; }
            set { _setActionType = value; }
        }
        private SwitchCategory _switchCategory;
        public SwitchCategory SwitchCategory
        {
            get { return _switchCategory; }
            set { _switchCategory = value; }
        }

        /// <summary>
        /// Both deadband limits default to 0, but every constructor shown overwrites them.
        /// </summary>
        private Double _deadbandMin = 0;
        public Double DeadbandMin
        {
            get { return _deadbandMin; }
            set { _deadbandMin = value; }
        }
        private Double _deadbandMax = 0;
        public Double DeadbandMax
        {
            get { return _deadbandMax; }
            set { _deadbandMax = value; }
        }

        /// <summary>
        /// setpoint, dbMin and dbMax become SetPoint, DeadbandMin and DeadbandMax. input is passed
        /// to the base twice, once as input and once as output.
        /// </summary>
        public PressureSwitch(String name, String sn, String note, String owner, String location,
            String model, CreationFlag creationFlag, TRange input, TError error, TTestInfo testInfo, Guid groupID,
            int resultCount, TaskFuzzySearchKey searchKey, PressureType pType,
            TValue setpoint, SwitchSetActionType setActionType, SwitchCategory switchCategory, Double dbMin, Double dbMax)
            : base(name, sn, note, owner, location, model, creationFlag, input, input,
            new TSwitchXferFunction(), error, testInfo, groupID, resultCount, searchKey, pType)
        {
            this.SetPoint = setpoint;
            this.SetActionType = setActionType;
            this.SwitchCategory = switchCategory;
            this.DeadbandMin = dbMin;
            this.DeadbandMax = dbMax;
        }

        // New duplication.
        public PressureSwitch(PressureSwitch device, String name, String sn)
            : base(device, name, sn)
        {
            // The switch fields are copied after the base has duplicated the common instrument
            // data with the new name and serial number.
            this.SetPoint = device.SetPoint;
            this.SetActionType = device.SetActionType;
            this.SwitchCategory = device.SwitchCategory;
            this.DeadbandMin = device.DeadbandMin;
            this.DeadbandMax = device.DeadbandMax;
        }
        /// <summary>
        /// The switch fields are copied only when the source is a PressureSwitch, but any other
        /// instrument still goes on to base.Edit.
        /// </summary>
        public override void Edit(Instrument srcInstrument)
        {
            if (srcInstrument is PressureSwitch)
            {
                PressureSwitch srcDev = (PressureSwitch)srcInstrument;
                SetPoint = srcDev.SetPoint;
                SetActionType = srcDev.SetActionType;
                SwitchCategory = srcDev.SwitchCategory;
                DeadbandMin = srcDev.DeadbandMin;
                DeadbandMax = srcDev.DeadbandMax;
            }
            // Runs after the switch fields for every source type.
            base.Edit(srcInstrument);
        }

        /// <summary>
        /// The base reads the common instrument data from diInstrument before the switch fields
        /// below.
        /// </summary>
        internal PressureSwitch(Documenting.DataInterface.Instruments.DIPressureSwitch diInstrument)
            : base(diInstrument)
        {
            // The stored set point is converted to double before it becomes a TValue.
            SetPoint = (TValue)(double)diInstrument.SetPoint;
            SetActionType = diInstrument.SetActionType;
            SwitchCategory = diInstrument.SwitchCategory;
            DeadbandMin = diInstrument.DeadbandMin;
            DeadbandMax = diInstrument.DeadbandMax;
        }
        /// <summary>
        /// The reverse of the internal constructor, handing the switch fields to DIPressureSwitch.
        /// </summary>
        public override Documenting.DataInterface.Instruments.DIInstrument ConvertToDIInstrument()
        {
            return new Documenting.DataInterface.Instruments.DIPressureSwitch(this);
        }
    }
}
