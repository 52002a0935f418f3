/*
 * Marks a temperature instrument as an indicator with its own sensor in serialized form, with no
 * fields of its own. Besides the common instrument values, the constructor forwards the sensor
 * details to DITemperatureInstrument: the isTC flag, the sensor name and serial number, the CJC
 * type and fixed CJC value, the wiring, and the CJC sensor's name and serial number.
 * ConvertToInstrument turns the object back into a TemperatureIndicatorWithSensor.
 */
using System;

using ProtoBuf;

using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Search;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.Instruments;
using SOLVIZA.Documenting.DataInterface.Search;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Documenting.Instruments;
using SOLVIZA.Documenting.Instruments.Temperature;

namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    [ProtoContract]
    public class DITemperatureIndicatorWithSensor : DITemperatureInstrument
    {
        public DITemperatureIndicatorWithSensor() { }

        /// <summary>
        /// Arguments pass to the base in declaration order: the nineteen common ones first, then
        /// the eight sensor ones.
        /// </summary>
        public DITemperatureIndicatorWithSensor(Guid id, String name, String sn, String note, String owner, String location,
            String model, CreationFlag creationFlag, InstrumentCategory category, DITRange input, DITRange output,
            DIXferFunction xferFunction, DITError error, DITTestInfo testInfo, Guid groupID, int resultCount, DITaskFuzzySearchKey searchKey, DateTime createTime, DateTime updateTime,
            Boolean isTC, String sensorName, String sensorSN, CJCType cjcType, float fixedCjc, Wires wire, String cjcSensorName, String cjcSensorSN)
            : base(id, name, sn, note, owner, location, model,
            creationFlag, category, input, output, xferFunction, error, testInfo, groupID, resultCount, searchKey,
            createTime, updateTime, isTC, sensorName, sensorSN, cjcType, fixedCjc, wire, cjcSensorName, cjcSensorSN)
        {
            
        }

        public DITemperatureIndicatorWithSensor(TemperatureIndicatorWithSensor instrument)
            : base(instrument)
        {
            
        }

        /// <summary>
        /// Conversion back to the domain type goes through the TemperatureIndicatorWithSensor
        /// constructor that takes this object.
        /// </summary>
        public override Instrument ConvertToInstrument()
        {
            return new TemperatureIndicatorWithSensor(this);
        }
    }
}
