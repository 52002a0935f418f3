/*
 * Serializable record of one quick test: identity, operator, execution time, ambient temperature
 * and humidity, the device tested, the input and output standards and the result data. The
 * constructor from QuickTestResult copies each value. It turns the temperature unit into its
 * integer id and copies each standards array element by element. The implicit operators wrap that
 * constructor and QuickTestResult's constructor, and map null to null.
 */
using System;
using System.Xml.Serialization;
using ProtoBuf;
using SOLVIZA.Documenting.DataInterface.Instruments;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.Search;
using SOLVIZA.Documenting.QuickTest;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Module.Common;
using XmasCE.Application.Core;

namespace SOLVIZA.Documenting.DataInterface.QuickTest
{
    [ProtoContract]
    public class DIQuickTestResult
    {
        #region Member
        private Guid _ID;
        private string _name;
        private string _operator;
        private DateTime _executeDateTime;
        /// <summary>
        /// The ambient defaults of 25 for temperature, unit 0 and 60 for humidity remain when the
        /// object is built with the parameterless constructor and nothing overwrites them.
        /// </summary>
        private double _Temperature = 25;
        private int _TemperatureUnit = 0;
        private double _Humidity = 60;
        private DIInstrument _device;
        private bool _calculateError;
        private DITStandardInfo[] _inputStandards;
        private DITStandardInfo[] _outputStandards;
        private DITResultData _resultData;
        #endregion

        #region Properties
        [ProtoMember(1)]
        public Guid ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        [ProtoMember(2)]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [ProtoMember(3)]
        public string Operator
        {
            get { return _operator; }
            set { _operator = value; }
        }

        [ProtoMember(4)]
        public DateTime ExecuteDateTime
        {
            get { return _executeDateTime; }
            set { _executeDateTime = value; }
        }

        /// <summary>
        /// IsRequired keeps a temperature of 0 in the stream. Without it protobuf-net skips zero
        /// values on write, and on reading the field initializer of 25 would remain.
        /// </summary>
        [ProtoMember(5, IsRequired = true)]
        public double Temperature
        {
            get { return _Temperature; }
            // The setter is protected, so outside code sets the ambient values only through the
            // converting constructor or deserialization.
            protected set { _Temperature = value; }
        }

        [ProtoMember(6)]
        public int TemperatureUnit
        {
            get { return _TemperatureUnit; }
            protected set { _TemperatureUnit = value; }
        }

        /// <summary>
        /// Like Temperature, IsRequired keeps a humidity of 0 from reading back as the
        /// initializer's 60.
        /// </summary>
        [ProtoMember(7, IsRequired = true)]
        public double Humidity
        {
            get { return _Humidity; }
            protected set { _Humidity = value; }
        }

        [ProtoMember(8)]
        public DIInstrument Device
        {
            get { return _device; }
            set { _device = value; }
        }

        [ProtoMember(9)]
        public bool CalculateError
        {
            get { return _calculateError; }
            set { _calculateError = value; }
        }

        [ProtoMember(10)]
        public DITStandardInfo[] InputStandards
        {
            get { return _inputStandards; }
            set { _inputStandards = value; }
        }

        [ProtoMember(11)]
        public DITStandardInfo[] OutputStandards
        {
            get { return _outputStandards; }
            set { _outputStandards = value; }
        }

        [ProtoMember(12)]
        public DITResultData ResultData
        {
            get { return _resultData; }
            set { _resultData = value; }
        }
        #endregion

        #region Constructor
        public DIQuickTestResult()
        {
        }

        public DIQuickTestResult(QuickTestResult result)
        {
            ID = result.ID;
            Name = result.Name;
            Operator = result.Operator;
            ExecuteDateTime = result.ExecuteDateTime;
            Temperature = result.Temperature;
            // The source unit is cast to Unit and only its Id integer is kept.
            TemperatureUnit = ((Unit)result.TemperatureUnit).Id;
            Humidity = result.Humidity;
            // Device and ResultData are assigned straight from the source. Where their types
            // differ from these properties, the compiler applies the implicit conversions declared
            // on those types.
            Device = result.Device;
            CalculateError = result.CalculateError;
            // A null source array leaves the property null, and an empty one gives an empty array.
            // Elements are assigned one at a time, so any element conversion runs once per entry.
            if (result.InputStandards != null)
            {
                this.InputStandards = new DITStandardInfo[result.InputStandards.Length];
                for (int i = 0; i < result.InputStandards.Length; i++)
                    this.InputStandards[i] = result.InputStandards[i];
            }
            if (result.OutputStandards != null)
            {
                this.OutputStandards = new DITStandardInfo[result.OutputStandards.Length];
                for (int i = 0; i < result.OutputStandards.Length; i++)
                    this.OutputStandards[i] = result.OutputStandards[i];
            }
            this.ResultData = result.ResultData;
        }

        #endregion
        /// <summary>
        /// Null maps to null; otherwise QuickTestResult builds itself from this object.
        /// </summary>
        public static implicit operator QuickTestResult(DIQuickTestResult diResult)
        {
            return diResult == null ? null : new QuickTestResult(diResult);
        }

        public static implicit operator DIQuickTestResult(QuickTestResult result)
        {
            return result == null ? null : new DIQuickTestResult(result);
        }
    }
}
