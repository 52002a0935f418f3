/*
 * Models a digital pressure gauge on top of PressureInstrument. Its input range serves as both
 * input and output, joined by a linear transfer function. The pressure type is passed down and
 * stored in the base as PType, so it survives copying, editing and the round trip through
 * DIPressureDigitalGauge.
 */
using System;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Search;
using SOLVIZA.Core;
using SOLVIZA.Core.Module;
using SOLVIZA.Module;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using XmasCE.Application.Core;
using SOLVIZA.Documenting.DataInterface.Instruments;
namespace SOLVIZA.Documenting.Instruments
{
    /// <summary>
    /// Class represents the model of a digital gauge
    /// </summary>
    [Serializable]
    public class PressureDigitalGauge : PressureInstrument
    {
        #region Properties
        public override InstrumentCategory InstrumentCategory
        {
            get { return InstrumentCategory.PressureDigitalGauge; }
        }
        /// <summary>
        /// Ten accuracy values from 0.025 to 4, starting lower than the loop tables, which begin at
        /// 0.06.
        /// </summary>
        public static readonly float[] AccuracyArray = new float[] { 0.025f, 0.05f, 0.10f, 0.16f, 0.25f, 0.4f, 1f, 1.6f, 2.5f, 4 };
        #endregion

        #region Ctors
        /// <summary>
        /// pType goes to PressureInstrument, which stores it after Instrument has been built. The
        /// input range fills both range slots as in the loop types.
        /// </summary>
        public PressureDigitalGauge(string name, string sn
            , string note, string owner
            , string location, string model, CreationFlag creationFlag
            , TRange input
            , TError error, TTestInfo testInfo, Guid groupID
            , int resultCount, TaskFuzzySearchKey searchKey, PressureType pType)
            : base(name, sn, note, owner, location, model, creationFlag, input, input, new TStandardXferFunction(XferFunType.Linear, input, input), error, testInfo, groupID,
            resultCount, searchKey, pType)
        {
        }

        /// <summary>
        /// PressureInstrument copies PType from the source device, so the copy keeps the same
        /// pressure type.
        /// </summary>
        public PressureDigitalGauge(PressureDigitalGauge device, string name, string sn)
            : base(device, name, sn)
        {
        }
        #endregion

        internal PressureDigitalGauge(SOLVIZA.Documenting.DataInterface.Instruments.DIPressureDigitalGauge diInstrument)
            : base(diInstrument)
        {
        }

        #region Interface Methods

        /// <summary>
        /// DIPressureDigitalGauge builds its data form from this instance, the inverse of the
        /// internal constructor above.
        /// </summary>
        public override DIInstrument ConvertToDIInstrument()
        {
            return new DIPressureDigitalGauge(this);
        }
        #endregion
    }
}
