/*
 * Serializable form of a flow integrator. It stores flow unit, frequency unit, frequency, voltage,
 * K factor, total flow and permissible error as protobuf members 1 to 7, next to the fields it
 * inherits. Both constructors derive the input and output ranges instead of copying them: input is
 * a Hz range up to total flow divided by K, and output spans 0 to 99999 in the flow unit.
 * ConvertToInstrument turns the stored data back into a FlowIntegrator.
 */
using System;
using System.Linq;
using SOLVIZA.Module.Common;
using SOLVIZA.Documenting.DataInterface;
using XmasCE.Application.Core;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Instruments;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.Search;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Instruments;
using ProtoBuf;

namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    [ProtoContract]
    public class DIFlowIntegrator : DIFlowInstrument
    {
        private DIUnit _flowUnit;

        [ProtoMember(1)]
        public DIUnit FlowUnit
        {
            get { return _flowUnit; }
            set { _flowUnit = value; }
        }
        private DIUnit _frequencyUnit;

        [ProtoMember(2)]
        public DIUnit FrequencyUnit
        {
            get { return _frequencyUnit; }
            set { _frequencyUnit = value; }
        }
        private double _frequency;

        [ProtoMember(3)]
        public double Frequency
        {
            get { return _frequency; }
            set { _frequency = value; }
        }
        private double _voltage;

        [ProtoMember(4)]
        public double Voltage
        {
            get { return _voltage; }
            set { _voltage = value; }
        }
        private double _kParam;

        [ProtoMember(5)]
        public double KParam
        {
            get { return _kParam; }
            set { _kParam = value; }
        }
        private double _totalFlow;

        [ProtoMember(6)]
        public double TotalFlow
        {
            get { return _totalFlow; }
            set { _totalFlow = value; }
        }
        private double _permissibleeError;

        [ProtoMember(7)]
        public double PermissibleeError
        {
            get { return _permissibleeError; }
            set { _permissibleeError = value; }
        }

        public DIFlowIntegrator()
            : base()
        { }

        /// <summary>
        /// Sets the inherited fields directly rather than through a base constructor, then fills in
        /// the flow-specific members.
        /// </summary>
        public DIFlowIntegrator(Guid id, string name, string sn, string note, string owner, string location, string model, CreationFlag creationFlag, InstrumentCategory category, DITRange input, DITRange output, DIXferFunction xferFunction, DITError error, DITTestInfo testInfo, Guid groupID, int resultCount, DITaskFuzzySearchKey searchKey, DateTime createTime, DateTime updateTime, int decimalNum, TextualUnit flowUnit, ElectricUnit frequencyUnit, double frequency, double volt, double k, double flow, double errorP)
        {
            ID = id;
            Name = name;
            SN = sn;
            Note = note;
            Owner = owner;
            Location = location;
            Model = model;
            CreationFlag = creationFlag;
            Category = category;
            // The upper range value is flow / k capped at 99999. Flow 5000 with k 2 gives 2500,
            // and flow 500000 with k 2 gives 99999. A k of 0 with positive flow gives infinity,
            // which caps to 99999, while 0 / 0 gives NaN, which is taken as 0.
            InputRange = new DITRange("", 3, 0, double.IsNaN(flow / k) ? 0 : Math.Min(99999, flow / k), 0, 99999, (DIUnit)ElectricUnit.Hz, "");

            // Output is always 0 to 99999 with 6 digits in the given flow unit. The input range
            // above uses 3 digits and Hz, whatever frequencyUnit is.
            OutputRange = new DITRange("", 6, 0, 99999, 0, 99999, (DIUnit)flowUnit, "");
            XferFunction = xferFunction;
            TError = error;
            TestInfo = testInfo;
            GroupID = groupID;
            ResultCount = resultCount;
            SearchKey = searchKey;
            CreateTime = createTime;
            UpdateTime = updateTime;
            Decimals = decimalNum;
            FlowUnit = (DIUnit)flowUnit;
            FrequencyUnit = (DIUnit)frequencyUnit;
            Voltage = volt;
            Frequency = frequency;
            TotalFlow = flow;
            KParam = k;
            PermissibleeError = errorP;
        }
        /// <summary>
        /// Copies from the domain object. It converts nested parts to their DI forms with casts and
        /// reads Category from InstrumentCategory.
        /// </summary>
        public DIFlowIntegrator(FlowIntegrator instrument)
        {
            ID = instrument.ID;
            Name = instrument.Name;
            SN = instrument.SN;
            Note = instrument.Note;
            Owner = instrument.Owner;
            Location = instrument.Location;
            Model = instrument.Model;
            CreationFlag = instrument.CreationFlag;
            Category = instrument.InstrumentCategory;
            // Uses the same derivation as the other constructor, from TotalFlow and KParam, so
            // both paths give the same input range. For example, TotalFlow 3000 with KParam 4
            // gives an upper value of 750.
            InputRange = new DITRange("", 3, 0, double.IsNaN(instrument.TotalFlow / instrument.KParam) ? 0 : Math.Min(99999, instrument.TotalFlow / instrument.KParam), 0, 99999, (DIUnit)XmasCE.Application.Core.ElectricUnit.Hz, "");
            OutputRange = new DITRange("", 6, 0, 99999, 0, 99999, (DIUnit)instrument.FlowUnit, "");
            XferFunction = (DIXferFunction)instrument.XferFunction;
            TError = (DITError)instrument.TError;
            TestInfo = (DITTestInfo)instrument.TestInfo;
            GroupID = instrument.GroupID;
            ResultCount = instrument.ResultCount;
            SearchKey = (DITaskFuzzySearchKey)instrument.SearchKey;
            CreateTime = instrument.CreateTime;
            UpdateTime = instrument.UpdateTime;
            Decimals = instrument.Decimals;
            FlowUnit = (DIUnit)instrument.FlowUnit;
            FrequencyUnit = (DIUnit)instrument.FrequencyUnit;
            Voltage = instrument.Voltage;
            Frequency = instrument.Frequency;
            TotalFlow = instrument.TotalFlow;
            KParam = instrument.KParam;
            PermissibleeError = instrument.PermissibleeError;
        }
        /// <summary>
        /// 获取仪器容器对象
        /// </summary>
        /// <returns>仪器容器对象</returns>
        public override Instrument ConvertToInstrument()
        {
            // Builds a new FlowIntegrator from this object's data.
            return new FlowIntegrator(this);
        }
    }
}
