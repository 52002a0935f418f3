/*
 * Models a loop displayer as an instrument whose input range also serves as its output range,
 * joined by a linear standard transfer function. Everything else is handed unchanged to
 * LoopInstrument and on to Instrument. An instance can be built from settings, copied from another
 * displayer under a new name and serial number, or rebuilt from a DILoopDisplayer.
 * ConvertToDIInstrument turns it back into that data form.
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
    /// Class represents the model of a loop displayer
    /// </summary>
    [Serializable]
    public class LoopDisplayer : LoopInstrument
    {
        #region Properties
        /// <summary>
        /// The category is fixed, so every loop displayer reports LoopDisplayer however it was
        /// built.
        /// </summary>
        public override InstrumentCategory InstrumentCategory
        {
            get { return InstrumentCategory.LoopDisplayer; }
        }
        /// <summary>
        /// Ten accuracy values in ascending order, from 0.06 to 4.0. Readonly only stops the field
        /// being reassigned, so the shared array's elements can still be written.
        /// </summary>
        public static readonly float[] AccuracyArray = new float[] { 0.06f, 0.10f, 0.16f, 0.25f, 0.4f, 0.6f, 1.0f, 1.6f, 2.5f, 4.0f };
        #endregion

        #region Ctors
        /// <summary>
        /// The one input range fills both the input and output slots and both ends of the Linear
        /// TStandardXferFunction, so a reading maps one-to-one onto the input.
        /// </summary>
        public LoopDisplayer(string name, string sn
            , string note, string owner
            , string location, string model, CreationFlag creationFlag
            , TRange input
            , TError error, TTestInfo testInfo, Guid groupID
            , int resultCount, TaskFuzzySearchKey searchKey)
            : base(name, sn, note, owner, location, model, creationFlag, input, input, new TStandardXferFunction(XferFunType.Linear, input, input), error, testInfo, groupID,
            resultCount, searchKey)
        {
        }

        public LoopDisplayer(LoopDisplayer device, string name, string sn)
            : base(device, name, sn)
        {
            
        }
        #endregion

        #region Interface Methods

        public override void Edit(Instrument srcInstrument)
        {
            base.Edit(srcInstrument);
        }
        #endregion
        internal LoopDisplayer(SOLVIZA.Documenting.DataInterface.Instruments.DILoopDisplayer diInstrument)
            : base(diInstrument)
        {
        }

        #region Interface Methods

        /// <summary>
        /// DILoopDisplayer builds its data form from this instance; the internal constructor above
        /// does the reverse.
        /// </summary>
        public override DIInstrument ConvertToDIInstrument()
        {
            return new DILoopDisplayer(this);
        }
        #endregion
    }
}
