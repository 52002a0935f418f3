/*
 * Pressure sensor: a PressureInstrument whose only additions are its constant category and its
 * conversion to and from DIPressureSensor. The pressure type and every other constructor argument
 * go unchanged to the base class.
 */
using System;
using XmasCE.IO.Log;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.Search;

using SOLVIZA.Documenting.DataInterface.Instruments;
using SOLVIZA.Documenting.Common;

using SOLVIZA.Module.Functions;
using SOLVIZA.Module.Common;

namespace SOLVIZA.Documenting.Instruments.Pressure
{
    public class PressureSensor : PressureInstrument
    {
        public PressureSensor(string name, string sn, string note, string owner, string location, string model, CreationFlag creationFlag, TRange input, TRange output, TXferFunction xferFunction, TError error, TTestInfo testInfo, Guid groupID, int resultCount, TaskFuzzySearchKey searchKey, XmasCE.Application.Core.PressureType pType)
            : base(name, sn, note, owner, location, model, creationFlag, input, output, xferFunction, error, testInfo, groupID, resultCount, searchKey, pType)
        {
        }
        public override InstrumentCategory InstrumentCategory
        {
            get { return InstrumentCategory.PressureSensor; }
        }
        #region ConvertToDIInstrument
        /// <summary>
        /// Pairs with the internal constructor below, which rebuilds the sensor from the same
        /// data-interface type.
        /// </summary>
        public override DIInstrument ConvertToDIInstrument()
        {
            return new DIPressureSensor(this);
        }
        internal PressureSensor(DIPressureSensor diInstrument)
            : base(diInstrument)
        {
        }
        #endregion

        /// <summary>
        /// Copy constructor that takes the new name and serial number; all other copying is left to
        /// the base class.
        /// </summary>
        public PressureSensor(PressureSensor device, string name, string sn)
            : base(device, name, sn)
        {
        }
    }

}
