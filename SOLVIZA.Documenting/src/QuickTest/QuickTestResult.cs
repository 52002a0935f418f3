using System;
using System.Linq;
using SOLVIZA.Documenting.Base;
using XmasCE.Application.Core;
using SOLVIZA.Documenting.Instruments;
using SOLVIZA.Documenting.Error;
namespace SOLVIZA.Documenting.QuickTest
{
    /// <summary>
    /// Class represents the result data from the quick test
    /// </summary>
    [Serializable]
    public class QuickTestResult
    {
        #region Properties

        Guid _ID;
        string _name = string.Empty;
        string _operator = string.Empty;
        DateTime _executeDateTime;
        /// <summary>
        /// Ambient defaults are 25 °C and 60 % humidity. The constructors always overwrite them.
        /// </summary>
        double _Temperature = 25; // in centigrade
        TemperatureUnit _TemperatureUnit = TemperatureUnit.C;
        double _Humidity = 60;  // in percent
        Instrument _device;
        bool _calculateError = false;
        TStandardInfo[] _inputStandards;
        TStandardInfo[] _outputStandards;
        TResultData _resultData;

        /// <summary>
        /// Gets or sets a guid key of the quick test result
        /// </summary>
        public Guid ID
        {
            get { return _ID; }
            set { this._ID = value; }
        }
        /// <summary>
        /// Gets or sets name of the quick test result
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets or sets name of the operator who executes the quick test
        /// </summary>
        public string Operator
        {
            get { return _operator; }
            set { _operator = value; }
        }

        /// <summary>
        /// Gets or sets the execution time
        /// </summary>
        public DateTime ExecuteDateTime
        {
            get { return _executeDateTime; }
            set { _executeDateTime = value; }
        }
        /// <summary>
        /// Gets the temperature when execute test
        /// </summary>
        public double Temperature
        {
            get { return _Temperature; }
            // Ambient values have protected setters, so only constructors and subclasses can
            // change them after creation.
            protected set { _Temperature = value; }
        }

        /// <summary>
        /// Gets the temperature unit
        /// </summary>
        public TemperatureUnit TemperatureUnit
        {
            get { return _TemperatureUnit; }
            protected set { _TemperatureUnit = value; }
        }

        /// <summary>
        /// Gets the humidity when execute test
        /// </summary>
        public double Humidity
        {
            get { return _Humidity; }
            protected set { _Humidity = value; }
        }

        /// <summary>
        /// Gets or sets the Instrument
        /// </summary>
        public Instrument Device
        {
            get { return _device; }
            set { _device = value; }
        }

        /// <summary>
        /// Gets or sets a value whether to calculate the error
        /// </summary>
        public bool CalculateError
        {
            get { return _calculateError; }
            set { _calculateError = value; }
        }

        /// <summary>
        /// Gets or sets a array of input standards
        /// </summary>
        public TStandardInfo[] InputStandards
        {
            get { return _inputStandards; }
            set { _inputStandards = value; }
        }
        
        /// <summary>
        /// Gets or sets a array of output standards
        /// </summary>
        public TStandardInfo[] OutputStandards
        {
            get { return _outputStandards; }
            set { _outputStandards = value; }
        }

        /// <summary>
        /// Gets or sets the result one time execution
        /// </summary>
        public TResultData ResultData
        {
            get { return _resultData; }
            set { _resultData = value; }
        }

        #endregion

        #region Ctors
        /// <summary>
        /// Constructor
        /// </summary>
        public QuickTestResult(string name, string person,
            DateTime executeDate, double temperature, TemperatureUnit temUnit, double humidity,
            Instrument device, bool calculateError,
            TStandardInfo[] inputStandards, TStandardInfo[] outputStandards, TResultData resultData)
        {
            // Every new result gets a fresh ID. A result rebuilt from stored data keeps its stored
            // ID instead.
            this.ID = Guid.NewGuid();
            this.Name = name;
            this.Operator = person;
            this.ExecuteDateTime = executeDate;
            this.Temperature = temperature;
            this.TemperatureUnit = temUnit;
            this.Humidity = humidity;
            this.Device = device;
            this.CalculateError = calculateError;
            this.InputStandards = inputStandards;
            this.OutputStandards = outputStandards;
            this.ResultData = resultData;
        }

        public QuickTestResult(SOLVIZA.Documenting.DataInterface.QuickTest.DIQuickTestResult diResult)
        {
            this.ID = diResult.ID;
            this.Name = diResult.Name;
            this.Operator = diResult.Operator;
            this.ExecuteDateTime = diResult.ExecuteDateTime;
            this.Temperature = diResult.Temperature;
            // The stored unit id is looked up and cast. The explicit cast throws
            // InvalidCastException if the id names a unit that is not a TemperatureUnit.
            this.TemperatureUnit = (TemperatureUnit)XmasCE.Application.Core.Units.GetUnitById(diResult.TemperatureUnit);
            this.Humidity = diResult.Humidity;
            this.Device = diResult.Device;
            this.CalculateError = diResult.CalculateError;
            // A null stored array leaves the property null. Otherwise a new array of the same
            // length is built, so this result does not share the array object with diResult.
            if (diResult.InputStandards != null)
            {
                this.InputStandards = new TStandardInfo[diResult.InputStandards.Length];
                for (int nIndex = 0; nIndex < diResult.InputStandards.Length; nIndex++)
                    this.InputStandards[nIndex] = diResult.InputStandards[nIndex];
            }
            if (diResult.OutputStandards != null)
            {
                this.OutputStandards = new TStandardInfo[diResult.OutputStandards.Length];
                for (int nIndex = 0; nIndex < diResult.OutputStandards.Length; nIndex++)
                    this.OutputStandards[nIndex] = diResult.OutputStandards[nIndex];
            }
            this.ResultData = diResult.ResultData;
        }
        #endregion
    }
}
