/*
 * Holds one test result for an instrument: its identity, pass flag, result type, operator and
 * execution time, the ambient conditions, the test settings, the standards used and the result
 * data. The value constructor makes a new identifier and stamps the current local time, so it
 * suits results created now. The constructor that takes a DITResultInfo keeps the stored
 * identifier and time, and it casts each nested data interface object back to its domain type.
 * Temperature, its unit and humidity have protected setters, so code outside this class and
 * derived classes can set them only through a constructor.
 */
using System;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Common;
using XmasCE.Application.Core;
using SOLVIZA.Documenting.DataInterface.Base;

namespace SOLVIZA.Documenting.Base
{
    /// <summary>
    /// Common test results.
    /// </summary>
    public class TResultInfo
    {
        private Guid _id;
        private Guid _instrumentID;
        private Boolean _isPassed;
        private ResultType _resultType;
        private string _operator;
        private DateTime _executeDateTime;
        /// <summary>
        /// Both constructors shown overwrite these defaults of 25, C and 60.
        /// </summary>
        private double _Temperature = 25;
        private TemperatureUnit _TemperatureUnit = TemperatureUnit.C;
        private double _Humidity = 60;
        private TTestInfo _testInfo;
        private TStandardInfo[] _inputStandards;
        private TStandardInfo[] _outputStandards;
        private TResultData _resultData;

        /// <summary>
        /// Specifies the identifier of the result.
        /// </summary>
        public Guid ID
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Specifies identifier of the instrument.
        /// </summary>
        public Guid InstrumentID
        {
            get { return _instrumentID; }
            set { _instrumentID = value; }
        }

        /// <summary>
        /// The pass or fail outcome is taken as given from the caller or the stored record. It is
        /// not worked out here.
        /// </summary>
        public Boolean IsPassed
        {
            get { return _isPassed; }
            set { _isPassed = value; }
        }

        /// <summary>
        /// Specifies the type of result.
        /// </summary>
        public ResultType ResultType
        {
            get { return _resultType; }
            set { _resultType = value; }
        }

        /// <summary>
        /// Specifies the executed person.
        /// </summary>
        public String Operator
        {
            get { return _operator; }
            set { _operator = value; }
        }

        /// <summary>
        /// Specifies the executed date and time.
        /// </summary>
        public DateTime ExecuteDateTime
        {
            get { return _executeDateTime; }
            set { _executeDateTime = value; }
        }

        /// <summary>
        /// The temperature of the instrument test.
        /// </summary>
        public double Temperature
        {
            get { return _Temperature; }
            // The setter is protected, so only this class and derived classes can change the
            // recorded condition after construction.
            protected set { _Temperature = value; }
        }

        public TemperatureUnit TemperatureUnit
        {
            get { return _TemperatureUnit; }
            protected set { _TemperatureUnit = value; }
        }

        /// <summary>
        /// The relative humidity of the instrument test.
        /// </summary>
        public double Humidity
        {
            get { return _Humidity; }
            protected set { _Humidity = value; }

        }

        private String _note;
        /// <summary>
        /// User comment.
        /// </summary>
        public String Note
        {
            get { return _note; }
            set { _note = value; }
        }

        /// <summary>
        /// The information of the test settings.
        /// </summary>
        public TTestInfo TestInfo
        {
            get { return _testInfo; }
            set { _testInfo = value; }
        }

        /// <summary>
        /// The information of the standards.
        /// </summary>
        public TStandardInfo[] InputStandards
        {
            get { return _inputStandards; }
            set { _inputStandards = value; }
        }

        /// <summary>
        /// The information of the transfer standards.
        /// </summary>
        public TStandardInfo[] OutputStandards
        {
            get { return _outputStandards; }
            set { _outputStandards = value; }
        }

        /// <summary>
        /// Result data.
        /// </summary>
        public TResultData ResultData
        {
            get { return _resultData; }
            set { _resultData = value; }
        }


        /// <summary>
        /// executePerson becomes Operator. The arrays and objects are stored as passed, so the
        /// caller and this result share the same instances.
        /// </summary>
        public TResultInfo(Guid instrumentID, ResultType resultType, bool isPassed, String executePerson,
            double temperature, TemperatureUnit temUnit, double humidity,
            TTestInfo testInfo, TStandardInfo[] inputStandards, TStandardInfo[] outputStandards,
            TResultData resultData, String note)
        {
            // Each call makes a new Guid, so two results built from the same inputs get different
            // IDs.
            this.ID = Guid.NewGuid();
            this.InstrumentID = instrumentID;
            this.ResultType = resultType;
            this.IsPassed = isPassed;
            this.Operator = executePerson;
            // The time is local rather than UTC, and it is taken when the result is built, not
            // passed in.
            this.ExecuteDateTime = DateTime.Now;
            this.Temperature = temperature;
            this.TemperatureUnit = temUnit;
            this.Humidity = humidity;
            this.TestInfo = testInfo;
            this.InputStandards = inputStandards;
            this.OutputStandards = outputStandards;
            this.ResultData = resultData;
            this.Note = note;
        }

        /// <summary>
        /// diInfo must not be null, because its members are read directly.
        /// </summary>
        public TResultInfo(DITResultInfo diInfo)
        {
            this.ID = diInfo.ID;
            this.InstrumentID = diInfo.InstrumentID;
            this.ResultType = diInfo.ResultType;
            this.IsPassed = diInfo.IsPassed;
            this.Operator = diInfo.Operator;
            this.ExecuteDateTime = diInfo.ExecuteDateTime;
            this.Temperature = diInfo.Temperature;
            // The stored form carries only a unit id, which is resolved through Units.GetUnitById
            // and then cast to TemperatureUnit.
            this.TemperatureUnit = (TemperatureUnit)(Units.GetUnitById(diInfo.TempUnitID));
            this.Humidity = diInfo.Humidity;
            // Converted by cast, like the standards and the result data below.
            this.TestInfo = (TTestInfo)(diInfo.TestInfo);
            this.Note = diInfo.Note;
            // A null array in the source leaves the property null, while an empty array gives an
            // empty array.
            if (null != diInfo.InputStandards)
            {
                this.InputStandards = new TStandardInfo[diInfo.InputStandards.Length];
                // Each element is cast separately because the source element type is not
                // TStandardInfo.
                for (int i = 0; i < diInfo.InputStandards.Length; i++)
                    this.InputStandards[i] = (TStandardInfo)(diInfo.InputStandards[i]);
            }

            if (null != diInfo.OutputStandards)
            {
                this.OutputStandards = new TStandardInfo[diInfo.OutputStandards.Length];
                for (int i = 0; i < diInfo.OutputStandards.Length; i++)
                    this.OutputStandards[i] = (TStandardInfo)(diInfo.OutputStandards[i]);
            }
            // The result data is cast without the null check that the standards arrays get.
            this.ResultData = (TResultData)diInfo.ResultData;
        }
    }
}
