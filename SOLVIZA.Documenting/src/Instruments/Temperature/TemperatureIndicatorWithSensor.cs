/*
 * Models a temperature indicator used together with a sensor, built on TemperatureInstrument. The
 * input range serves as both input and output with a linear transfer function. All sensor and
 * cold-junction settings are stored and resolved in the base. This class changes only the reported
 * category, the DI type it converts to, and the argument order of its main constructor.
 */
using System;
using SOLVIZA.Core;
using SOLVIZA.Core.Module;
using SOLVIZA.Module;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.Search;
using SOLVIZA.Documenting.DataInterface.Instruments;
using XmasCE.SensorLib;
using SOLVIZA.Module.ChannelConfigs;
using XmasCE.Application.Core;
namespace SOLVIZA.Documenting.Instruments.Temperature
{
    /// <summary>
    /// Class represents the model of a Temperature indicator with sensor, it is a kind of temperatrue meter or indicator
    /// </summary>
    [Serializable]
    public class TemperatureIndicatorWithSensor : TemperatureInstrument
    {
        #region Properties
        /// <summary>
        /// Overrides the TemperatureIndicator category that TemperatureInstrument reports by
        /// default.
        /// </summary>
        public override InstrumentCategory InstrumentCategory
        {
            get { return InstrumentCategory.TemperatureIndicatorWithSensor; }
        }
        #endregion

        #region Ctors
        /// <summary>
        /// Here the cold-junction arguments come in the order cjcSensorName, cjcSensorSN, fixedCjc.
        /// The base expects fixedCjc first, and the call reorders them to match. The base keeps
        /// fixedCjc only when cjcType is FixedValue.
        /// </summary>
        public TemperatureIndicatorWithSensor(string name, string sn
            , string note, string owner
            , string location, string model
            , CreationFlag creationFlag
            , TRange input
            , TError error, TTestInfo testInfo, Guid groupID
            , int resultCount, TaskFuzzySearchKey searchKey
            , bool isTC, string sensorName, string sensorSN,bool innerCjc,CJCType cjcType,string cjcSensorName,string cjcSensorSN,float fixedCjc, Wires wire)
            : base(name, sn, note, owner, location, model, creationFlag
            , input, input, new TStandardXferFunction(XferFunType.Linear, input, input), error, testInfo, groupID,
            resultCount, searchKey,isTC,sensorName,sensorSN,innerCjc,cjcType,fixedCjc,cjcSensorName,cjcSensorSN,wire)
        {
        }
        /// <summary>
        /// The base copies every sensor and cold-junction field. CjcFixedValue is copied only for
        /// the FixedValue type.
        /// </summary>
        public TemperatureIndicatorWithSensor(TemperatureIndicatorWithSensor device, string name, string sn)
            : base(device, name, sn)
        {
        }
        #endregion

        internal TemperatureIndicatorWithSensor(SOLVIZA.Documenting.DataInterface.Instruments.DITemperatureIndicatorWithSensor diInstrument)
            : base(diInstrument)
        {

        }

        #region Interface Methods

        /// <summary>
        /// DITemperatureIndicatorWithSensor builds its data form from this instance; the internal
        /// constructor above reads it back.
        /// </summary>
        public override DIInstrument ConvertToDIInstrument()
        {
            return new DITemperatureIndicatorWithSensor(this);
        }
        #endregion
    }
}
