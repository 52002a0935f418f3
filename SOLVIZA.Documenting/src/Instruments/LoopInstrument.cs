/*
 * A shared base for loop instruments that adds no state of its own. Every constructor argument,
 * the copy arguments and the DILoopInstrument form go straight through to Instrument, and Edit
 * only calls the base. Derived types such as LoopDisplayer and LoopTransmitter therefore get
 * Instrument's behaviour unchanged.
 */
using System;
using SOLVIZA.Module.Common;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Module.Functions;
using SOLVIZA.Core;
using SOLVIZA.Core.Module;
using SOLVIZA.Module;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Search;
using XmasCE.Application.Core;
namespace SOLVIZA.Documenting.Instruments
{
    /// <summary>
    /// Base class for loop instrument such as loop transmitter or loop displayer
    /// </summary>
    [Serializable]
    public abstract class LoopInstrument : Instrument
    {
        #region Ctors
        /// <summary>
        /// This constructor takes the input range, output range and transfer function separately,
        /// so each subclass decides how they relate.
        /// </summary>
        public LoopInstrument(string name, string sn
            , string note, string owner
            , string location, string model, CreationFlag creationFlag
            , TRange input, TRange output, TXferFunction xferFunction
            , TError error, TTestInfo testInfo, Guid groupID
            , int resultCount, TaskFuzzySearchKey searchKey)
            : base(name, sn, note, owner, location, model, creationFlag, input, output, xferFunction,
            error, testInfo, groupID, resultCount, searchKey)
        {

        }

        public LoopInstrument(LoopInstrument device, string name, string sn)
            : base(device, name, sn)
        {

        }
        #endregion

        #region Interface Methods

        /// <summary>
        /// Adds nothing before or after Instrument.Edit.
        /// </summary>
        public override void Edit(Instrument srcInstrument)
        {
            base.Edit(srcInstrument);
        }
        #endregion

        /// <summary>
        /// Internal, so only code in this assembly can rebuild an instance from a DILoopInstrument.
        /// </summary>
        internal LoopInstrument(SOLVIZA.Documenting.DataInterface.Instruments.DILoopInstrument diInstrument)
            : base(diInstrument)
        {

        }
    }
}
