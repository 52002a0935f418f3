/*
 * A loop instrument that reports the signal-isolator category and offers a fixed table of accuracy
 * classes. Its constructors and its Edit method pass everything on to LoopInstrument and keep no
 * extra state. ConvertToDIInstrument wraps the instrument in a DISignalIsolator for storage, and
 * the internal constructor restores one from that form.
 */
using System;
using XmasCE.Application.Core;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.Search;
using SOLVIZA.Documenting.DataInterface.Instruments;

namespace SOLVIZA.Documenting.Instruments
{
    /// <summary>
    /// 信号隔离器类
    /// </summary>
    public class SignalIsolator : LoopInstrument
    {
        /// <summary>
        /// Always returns SignalIsolator, whatever data the instance holds.
        /// </summary>
        public override InstrumentCategory InstrumentCategory
        {
            get
            {
                return InstrumentCategory.SignalIsolator;
            }
        }

        /// <summary>
        /// Accuracy classes in ascending order. The array reference is readonly, but its elements
        /// can still be overwritten by any code.
        /// </summary>
        public static readonly float[] AccuracyArray = new float[] { 0.05f, 0.1f, 0.2f, 0.5f, 1.0f, 1.5f, 2.0f, 2.5f };


        public SignalIsolator(string name, string sn, string note, string owner, string location, string model, CreationFlag creationFlag,
            TRange input, TRange output, TXferFunction xferFunction, TError error, TTestInfo testInfo, Guid groupID, int resultCount, TaskFuzzySearchKey searchKey)
            : base(name, sn, note, owner, location, model, creationFlag, input, output, xferFunction, error, testInfo, groupID, resultCount, searchKey)
        {
        }

        /// <summary>
        /// Copies an existing isolator under a new name and serial number; the copying itself
        /// happens in the base constructor.
        /// </summary>
        public SignalIsolator(SignalIsolator device, string name, string sn)
            : base(device, name, sn)
        {
        }


        /// <summary>
        /// Adds nothing to the base edit, since this class has no fields of its own.
        /// </summary>
        public override void Edit(Instrument srcInstrument)
        {
            base.Edit(srcInstrument);
        }

        /// <summary>
        /// Internal so that only this assembly's storage layer restores isolators from the
        /// data-interface form.
        /// </summary>
        internal SignalIsolator(DISignalIsolator diInstrument)
            : base(diInstrument)
        {
        }

        /// <summary>
        /// Creates the storage form from this instance.
        /// </summary>
        public override DataInterface.Instruments.DIInstrument ConvertToDIInstrument()
        {
            return new DISignalIsolator(this);
        }

    }//class end
}
