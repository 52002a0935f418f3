/*
 * Pressure instrument specialised as an I/P converter. It adds no state of its own, reports
 * InstrumentCategory.IPConverter, and lists fixed accuracy levels running from 0.025 to 4. It can
 * be built from fields, cloned from another converter under a new name and serial, or restored
 * from its stored DIIPConverter form, and ConvertToDIInstrument converts it back to that form.
 */
using System;
using SOLVIZA.Module.Common;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Module.Functions;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Search;
using SOLVIZA.Module.Pressure;
using SOLVIZA.Module.BaseChannels;
using XmasCE.Application.Core;
using SOLVIZA.Documenting.DataInterface.Instruments;

namespace SOLVIZA.Documenting.Instruments
{
    public class IPConverter : PressureInstrument
    {
        public override InstrumentCategory InstrumentCategory
        {
            get
            {
                return InstrumentCategory.IPConverter;
            }
        }

        /// <summary>
        /// Accuracy levels.
        /// </summary>
        public readonly static float[] AccuracyArray = { 25f / 1000, 50f / 1000, 100f / 1000, 160f / 1000, 250f / 1000, 400f / 1000, 1f, 1.6f, 2.5f, 4f };

        public IPConverter(String name, String sn, String note, String owner, String location,
                    String model, CreationFlag creationFlag, TRange input, TRange output, TXferFunction xferFunction, TError error, TTestInfo testInfo,
                    Guid groupID, int resultCount, TaskFuzzySearchKey searchKey, PressureType pType)
            : base(name, sn, note, owner, location, model, creationFlag, input, output, xferFunction, error, testInfo, groupID, resultCount, searchKey, pType)
        {
        }

        /// <summary>
        /// Copies the source converter's settings through the base class, replacing only the name
        /// and serial.
        /// </summary>
        public IPConverter(IPConverter device, String name, String sn)
            : base(device, name, sn)
        { }

        /// <summary>
        /// Internal, so only this assembly restores converters from stored records.
        /// </summary>
        internal IPConverter(DIIPConverter diInstrument)
            : base(diInstrument)
        {
        }

        public override DataInterface.Instruments.DIInstrument ConvertToDIInstrument()
        {
            return new DIIPConverter(this);
        }
    }
}
