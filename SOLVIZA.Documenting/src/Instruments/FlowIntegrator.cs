/*
 * Models a flow integrator whose input is a frequency and whose output is a flow quantity. It
 * keeps the flow unit, frequency unit, frequency, voltage, K value, total flow and permissible
 * error. The ranges are derived from these flow settings rather than kept as given, and both Edit
 * and the constructor from DIFlowIntegrator rebuild them. The transfer function is linear between
 * the output and input ranges, and ConvertToDIInstrument rebuilds it from the current ranges
 * before packing into DIFlowIntegrator.
 */
using System;
using System.Linq;

using XmasCE.Application.Core;

using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.Search;
using SOLVIZA.Documenting.DataInterface.Instruments;

namespace SOLVIZA.Documenting.Instruments
{
    public class FlowIntegrator : FlowInstrument
    {
        private TextualUnit _flowUnit;
        public  TextualUnit FlowUnit
        {
            get { return _flowUnit; }
            set { _flowUnit = value; }
        }

        private ElectricUnit _frequencyUnit;
        public ElectricUnit FrequencyUnit
        {
            get { return _frequencyUnit; }
            set { _frequencyUnit = value; }
        }

        private double _frequency;
        public double Frequency
        {
            get { return _frequency; }
            set { _frequency = value; }
        }

        private double _voltage;
        public double Voltage
        {
            get { return _voltage; }
            set { _voltage = value; }
        }

        private double _kParam;
        public double KParam
        {
            get { return _kParam; }
            set { _kParam = value; }
        }

        private double _totalFlow;
        public double TotalFlow
        {
            get { return _totalFlow; }
            set { _totalFlow = value; }
        }

        private double _permissibleeError;
        public double PermissibleeError
        {
            get { return _permissibleeError; }
            set { _permissibleeError = value; }
        }

        /// <summary>
        /// Six accuracy classes from 0.5 to 4.0 in ascending order, shared by all instances.
        /// </summary>
        public static readonly Single[] AccuracyArray = new Single[] { 0.5F, 1.0F, 1.5F, 2.0F, 2.5F, 4.0F };

        public override InstrumentCategory InstrumentCategory
        {
            get { return InstrumentCategory.FlowIntegrator; }
        }

        /// <summary>
        /// Takes the ranges as given and builds the transfer function from the output and input
        /// ranges. Edit and loading from storage later replace both ranges with derived ones.
        /// </summary>
        public FlowIntegrator(String name, String sn, String note,
                              String owner, String location, String model, CreationFlag creationFlag,
                              TRange input, TRange output, TError error, TTestInfo testInfo, Guid groupID,
                              int resultCount, TaskFuzzySearchKey searchKey, int decimalNum,
                              TextualUnit flowUnit, ElectricUnit frequencyUnit, double frequency, double volt, double k, double flow, double errorP)
            : base(name, sn, note, owner, location, model, creationFlag, input, output,
            new TStandardXferFunction(XferFunType.LINEAR, output, input), error, testInfo, groupID, resultCount, searchKey, decimalNum)
        {
            FlowUnit = flowUnit;

            FrequencyUnit = frequencyUnit;

            Voltage = volt;

            Frequency = frequency;

            TotalFlow = flow;

            KParam = k;

            PermissibleeError = errorP;
        }

        /// <summary>
        /// The base copies the shared instrument data under the new name and serial number, and the
        /// seven flow settings are copied here.
        /// </summary>
        public FlowIntegrator(FlowIntegrator device, String name, String sn)
            : base(device, name, sn)
        {
            this.FlowUnit = device.FlowUnit;

            this.FrequencyUnit = device.FrequencyUnit;

            this.Voltage = device.Voltage;

            this.Frequency = device.Frequency;

            this.TotalFlow = device.TotalFlow;

            this.KParam = device.KParam;

            this.PermissibleeError = device.PermissibleeError;
        }

        /// <summary>
        /// Only a FlowIntegrator source updates the flow settings and ranges; for any other source,
        /// only base.Edit runs. base.Edit is called last, after the ranges are rebuilt.
        /// </summary>
        public override void Edit(Instrument srcInstrument)
        {
            FlowIntegrator srcFlowIntegrator = srcInstrument as FlowIntegrator;
            if (srcFlowIntegrator != null)
            {
                FlowUnit = srcFlowIntegrator.FlowUnit;

                FrequencyUnit = srcFlowIntegrator.FrequencyUnit;

                Voltage = srcFlowIntegrator.Voltage;

                Frequency = srcFlowIntegrator.Frequency;

                TotalFlow = srcFlowIntegrator.TotalFlow;

                KParam = srcFlowIntegrator.KParam;

                PermissibleeError = srcFlowIntegrator.PermissibleeError;

                // The input span is TotalFlow / KParam, capped at 99999, in Hz with 3 decimals.
                // For example, 500 / 0.1 gives 0 to 5000 Hz. KParam 0 with positive flow gives
                // infinity, which the cap turns into 99999. A 0/0 result gives NaN, which is taken
                // as 0.
                InputRange = new TRange("", 3, 0d, double.IsNaN(TotalFlow / KParam) ? 0d : Math.Min(99999d, TotalFlow / KParam), ElectricUnit.Hz, "", 0d, 99999d);
                // The output range does not depend on the flow settings: it is 0 to 99999 in
                // FlowUnit with 6 decimals.
                OutputRange = new TRange("", 6, 0d, 99999d, FlowUnit, "", 0d, 99999d);
            }
            base.Edit(srcInstrument);
        }

        internal FlowIntegrator(DIFlowIntegrator diInstrument)
            : base(diInstrument)
        {
            // After the base constructor, the common instrument values are assigned again from
            // diInstrument.
            ID = diInstrument.ID;

            Name = diInstrument.Name;
            SN = diInstrument.SN;
            Note = diInstrument.Note;
            Owner = diInstrument.Owner;
            Location = diInstrument.Location;
            Model = diInstrument.Model;
            CreationFlag = diInstrument.CreationFlag;
            XferFunction = diInstrument.XferFunction;

            TError = diInstrument.TError;

            CreateTime = diInstrument.CreateTime;
            UpdateTime = diInstrument.UpdateTime;
            TestInfo = diInstrument.TestInfo;
            GroupID = diInstrument.GroupID;
            ResultCount = diInstrument.ResultCount;
            SearchKey = diInstrument.SearchKey;

            // With no results, the search key's operator dictionary is cleared; this reads
            // SearchKey, so SearchKey has to be non-null here.
            if (ResultCount == 0)
                SearchKey.OperatorDic = null;

            Decimals = diInstrument.Decimals;

            // Replaces the function taken from diInstrument with one built from the ranges held at
            // this point, which are replaced again below. ConvertToDIInstrument rebuilds the
            // function from the final ranges.
            XferFunction = new TStandardXferFunction(XferFunType.LINEAR, OutputRange, InputRange);

            // The flow unit is rebuilt from its stored name only, and the frequency unit is looked
            // up by name and cast to ElectricUnit.
            FlowUnit = new TextualUnit(diInstrument.FlowUnit.Name);

            FrequencyUnit = (ElectricUnit)Units.GetUnitByName(diInstrument.FrequencyUnit.Name);

            Voltage = diInstrument.Voltage;

            Frequency = diInstrument.Frequency;

            TotalFlow = diInstrument.TotalFlow;

            KParam = diInstrument.KParam;

            PermissibleeError = diInstrument.PermissibleeError;

            // Uses the same derivation as Edit. A negative quotient is not raised to 0: TotalFlow
            // -100 with KParam 1 gives an upper bound of -100.
            InputRange = new TRange("", 3, 0d, double.IsNaN(TotalFlow / KParam) ? 0d : Math.Min(99999d, TotalFlow / KParam), ElectricUnit.Hz, "", 0d, 99999d);
            OutputRange = new TRange("", 6, 0d, 99999d, FlowUnit, "", 0d, 99999d);

        }

        public override DIInstrument ConvertToDIInstrument()
        {
            // Rebuilding the transfer function here changes this instance, so after conversion it
            // matches the current input and output ranges.
            XferFunction = new TStandardXferFunction(XferFunType.LINEAR, OutputRange, InputRange);

            return new DIFlowIntegrator(this);
        }
    }
}
