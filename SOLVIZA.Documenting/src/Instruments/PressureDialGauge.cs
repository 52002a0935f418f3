using System;
using SOLVIZA.Module.Common;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Module.Functions;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Search;
using SOLVIZA.Documenting.DataInterface.Instruments;
using ProtoBuf;
using XmasCE.Application.Core;

namespace SOLVIZA.Documenting.Instruments
{
    /// <summary>
    /// Represents a pressure dial gauge.
    /// </summary>
    public class PressureDialGauge : PressureInstrument
    {
        /// <summary>
        /// Default value of scaleDivision.
        /// </summary>
        public readonly static Double DefaultScaleDivision = 0;


        /// <summary>
        /// Starts at 0, the same value as DefaultScaleDivision. Every constructor sets it, so it
        /// survives copying and storage.
        /// </summary>
        double _scaleDivision = 0;
        /// <summary>
        /// Gets or sets ScaleDivision.
        /// </summary>
        public Double ScaleDivision
        {
            get { return _scaleDivision; }
            set { _scaleDivision = value; }
        }

        /// <summary>
        /// Creates a new instance of the PressureDialGauge class.
        /// </summary>
        /// <param name="name">Instrument name.</param>
        /// <param name="sn">Instrument S/N.</param>
        /// <param name="note">Instrument note.</param>
        /// <param name="owner">Instrument owner.</param>
        /// <param name="location">Instrument location.</param>
        /// <param name="model">Instrument model.</param>
        /// <param name="resultCount">Result count this instrument has.</param>
        /// <param name="creationFlag">Creation Flag.</param>
        /// <param name="input">This argument is retained.</param>
        /// <param name="output">This argument is retained.</param>
        /// <param name="xferFunction">Instance of TXferFunction object.</param>
        /// <param name="error">Error covering instrument.</param>
        /// <param name="testInfo">Discrete test settings. Contact mode, and Limit mode.</param>
        /// <param name="groupID">Group ID this instrument belong to.</param>
        /// <param name="searchKey">Search key to search the instrument.</param>
        /// <param name="pType">Pressure type to indicate the low end value.</param>
        /// <param name="scaleDivision">Scale division</param>
        public PressureDialGauge(String name, String sn, String note, String owner, String location,
                            String model, CreationFlag creationFlag, TRange input, TRange output, TXferFunction xferFunction, TError error, TTestInfo testInfo, Guid groupID, int resultCount,
                            TaskFuzzySearchKey searchKey, PressureType pType, double scaleDivision)
            : base(name, sn, note, owner, location, model, creationFlag, input, output, xferFunction, error, testInfo, groupID, resultCount, searchKey, pType)
        {
            // Assigned after the base constructor has finished with the shared instrument data.
            _scaleDivision = scaleDivision;
        }

        public override InstrumentCategory InstrumentCategory
        {
            get { return InstrumentCategory.PressureDialGauge; }
        }

        /// <summary>
        /// The copy keeps the scale division along with the base settings. device must be non-null.
        /// </summary>
        public PressureDialGauge(PressureDialGauge device, String name, String sn)
            : base(device, name, sn)
        {
            _scaleDivision = device.ScaleDivision;
        }

        /// <summary>
        /// The scale division comes from the stored form's own field.
        /// </summary>
        internal PressureDialGauge(DIPressureDialGauge diInstrument)
            : base(diInstrument)
        {
            _scaleDivision = diInstrument.ScaleDivision;
        }

        /// <summary>
        /// Only DIPressureDialGauge has a ScaleDivision member, so using this type is what stores
        /// the value.
        /// </summary>
        public override DataInterface.Instruments.DIInstrument ConvertToDIInstrument()
        {
            return new DIPressureDialGauge(this);
        }
    }
}
