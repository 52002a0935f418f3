/*
 * Serializable form of a temperature indicator that adds no members of its own. Every sensor, CJC
 * and wire value passed to its constructors is handled by the DITemperatureInstrument base.
 * ConvertToInstrument rebuilds a TemperatureIndicator from this object.
 */
using System;
using ProtoBuf;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Documenting.DataInterface.Search;
using SOLVIZA.Documenting.Instruments;

namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    [ProtoContract]
    public class DITemperatureIndicator : DITemperatureInstrument
    {
        public DITemperatureIndicator()
        { }
        /// <summary>
        /// The 19 shared arguments come first, then the temperature values, all forwarded unchanged
        /// to the base constructor in the same order.
        /// </summary>
        public DITemperatureIndicator(Guid id, string name, string sn, string note, string owner, string location, string model,
            CreationFlag creationFlag, InstrumentCategory category, DITRange input, DITRange output, DIXferFunction xferFunction,
            DITError error, DITTestInfo testInfo, Guid groupID, int resultCount, DITaskFuzzySearchKey searchKey, DateTime createTime, DateTime updateTime,
            bool isTC, string sensorName, string sensorSN, CJCType cjcType, float fixedCjc, Wires wire, string cjcSensorName, string cjcSensorSN)
            : base(id, name, sn, note, owner, location, model, creationFlag, category, input, output, xferFunction,
            error, testInfo, groupID, resultCount, searchKey, createTime, updateTime, isTC, sensorName, sensorSN, cjcType, fixedCjc, wire, cjcSensorName, cjcSensorSN)
        { }

        /// <summary>
        /// All copying from the model indicator happens in the base constructors.
        /// </summary>
        public DITemperatureIndicator(TemperatureIndicator instrument)
            : base(instrument) { }

        /// <summary>
        /// Each call constructs a new TemperatureIndicator from this object.
        /// </summary>
        public override Instrument ConvertToInstrument()
        {
            return new TemperatureIndicator(this);
        }
    }
}
