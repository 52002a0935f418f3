/*
 * A base for pressure instruments that adds one piece of state to Instrument, the pressure type.
 * Every way of building an instance sets it: from an explicit argument, from the source device
 * when copying, or from a DIPressureInstrument. Edit copies it from the source before running the
 * base edit, but only when the source is itself a pressure instrument.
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
    /// Base class for pressure instrument such as digital gauge, current transmitter
    /// </summary>
    [Serializable]
    public abstract class PressureInstrument : Instrument
    {
        #region Properties

        /// <summary>
        /// Starts as Gauge through the field initializer. Each constructor below then assigns a
        /// value of its own.
        /// </summary>
        PressureType _pType = PressureType.Gauge;

        /// <summary>
        /// PressureType for differential pressure module
        /// </summary>
        public PressureType PType
        {
            get { return _pType; }
            set { _pType = value; }
        }
        #endregion

        #region Ctors
        public PressureInstrument(string name, string sn
            , string note, string owner
            , string location, string model, CreationFlag creationFlag
            , TRange input, TRange output, TXferFunction xferFunction
            , TError error, TTestInfo testInfo, Guid groupID
            , int resultCount, TaskFuzzySearchKey searchKey, PressureType pType)
            : base(name, sn, note, owner, location, model, creationFlag, input, output, xferFunction,
            error, testInfo, groupID, resultCount, searchKey)
        {
            // Set after the base constructor has run, so Instrument's constructor sees the Gauge
            // default.
            this.PType = pType;
        }
        public PressureInstrument(PressureInstrument device, string name, string sn)
            : base(device, name, sn)
        {
            this.PType = device.PType;
        }
        #endregion

        #region Interface Methods

        public override void Edit(Instrument srcInstrument)
        {
            // The as-cast gives null for a source that is not a pressure instrument. In that case
            // PType keeps its current value, but base.Edit still runs.
            PressureInstrument srcInstr = srcInstrument as PressureInstrument;
            if (srcInstr != null)
                this.PType = srcInstr.PType;
            base.Edit(srcInstrument);
        }
        #endregion

        internal PressureInstrument(SOLVIZA.Documenting.DataInterface.Instruments.DIPressureInstrument diInstrument)
            : base(diInstrument)
        {
            // Resets to Gauge first. The next line then overwrites it, so the stored value ends up
            // as the DI object's PType.
            this._pType = PressureType.Gauge;
            this.PType = diInstrument.PType;
        }
    }
}
