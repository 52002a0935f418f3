/*
 * A temperature instrument whose output range is the same as its input range. The main constructor
 * passes the input range as both input and output and builds a linear TStandardXferFunction from
 * input to input, so callers cannot give a separate output range or transfer function. The other
 * constructors copy an existing indicator or restore one from DITemperatureIndicator, and
 * ConvertToDIInstrument produces that storage form.
 */
using System;
using XmasCE.Application.Core;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Functions;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.Search;
using XmasCE.Formulae;
using SOLVIZA.Documenting.DataInterface.Instruments;

namespace SOLVIZA.Documenting.Instruments
{
    /// <summary>
    /// 温度指示器，输入输出均为温度。
    /// </summary>
    public class TemperatureIndicator : TemperatureInstrument
    {
        /// <summary>
        /// Always reports TemperatureIndicator.
        /// </summary>
        public override InstrumentCategory InstrumentCategory
        {
            get
            {
                return InstrumentCategory.TemperatureIndicator;
            }
        }

        /// <summary>
        /// There is no output or transfer-function parameter. The same input range object is passed
        /// twice, so input and output refer to one range, and the linear function maps it onto
        /// itself.
        /// </summary>
        public TemperatureIndicator(string name, string sn, string note, string owner, string location, string model, CreationFlag creationFlag,
            TRange input, TError error, TTestInfo testInfo, Guid groupID, int resultCount, TaskFuzzySearchKey searchKey, bool isTC, string sensorName,
            string sensorSN, bool innerCjc, CJCType cjcType, string cjcSensorName, string cjcSensorSN, float fixedCjc, Wires wire)
            : base(name, sn, note, owner, location, model, creationFlag, input,input, new TStandardXferFunction(XferFunType.Linear, input, input), error, testInfo, groupID, resultCount, searchKey,
            isTC, sensorName, sensorSN, innerCjc, cjcType, fixedCjc, cjcSensorName, cjcSensorSN, wire)
        {
        }

        /// <summary>
        /// Copies another indicator under a new name and serial number; the base constructor does
        /// the copying.
        /// </summary>
        public TemperatureIndicator(TemperatureIndicator device, string name, string sn)
            : base(device, name, sn)
        {
        }

        /// <summary>
        /// Rebuilds an indicator from its storage form; the base constructor reads all the fields.
        /// </summary>
        internal TemperatureIndicator(DITemperatureIndicator diInstrument)
            : base(diInstrument)
        {
        }

        /// <summary>
        /// Creates the storage form from this instance.
        /// </summary>
        public override DataInterface.Instruments.DIInstrument ConvertToDIInstrument()
        {
            return new DITemperatureIndicator(this);
        }


    }//class end
}
