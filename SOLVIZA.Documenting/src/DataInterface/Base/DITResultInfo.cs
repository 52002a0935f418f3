/*
 * Protobuf-serializable snapshot of a test result: its identity, pass state, result type,
 * operator, time, ambient conditions, test settings, input and output standards, and result data.
 * It converts to and from TResultInfo through implicit operators, and each operator returns null
 * for null input. The copy constructor pulls every field from the domain object, turns the
 * temperature unit into its id, and copies the standard arrays element by element.
 */
using System;
using ProtoBuf;
using SOLVIZA.Documenting.DataInterface.Instruments;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Common;
using XmasCE.Application.Core;

namespace SOLVIZA.Documenting.DataInterface.Base
{
    [ProtoContract]
    public class DITResultInfo
    {
        /// <summary>
        /// These defaults of 25 and 60 hold when an object is created through the parameterless
        /// constructor, as the serializer does, before members 7 and 9 are read.
        /// </summary>
        double _Temperature = 25d;
        double _Humidity = 60d;

        private Guid _id;

        /// <summary>
        /// Protobuf tag numbers identify the fields in stored data, so changing or reusing one
        /// breaks the reading of records already written. Tag 14 belongs to Note, which is declared
        /// out of numeric order.
        /// </summary>
        [ProtoMember(1)]
        public Guid ID
        {
            get { return _id; }
            set { _id = value; }
        }


        private Guid _instrumentID;

        [ProtoMember(2)]
        public Guid InstrumentID
        {
            get { return _instrumentID; }
            set { _instrumentID = value; }
        }

        private bool _isPassed;
        [ProtoMember(3)]
        public bool IsPassed
        {
            get { return _isPassed; }
            set { _isPassed = value; }
        }

        private ResultType _resultType;
        [ProtoMember(4)]
        public ResultType ResultType
        {
            get { return _resultType; }
            set { _resultType = value; }
        }

        private string _operator;
        [ProtoMember(5)]
        public string Operator
        {
            get { return _operator; }
            set { _operator = value; }
        }

        private DateTime _executeDateTime;
        [ProtoMember(6)]
        public DateTime ExecuteDateTime
        {
            get { return _executeDateTime; }
            set { _executeDateTime = value; }
        }

        /// <summary>
        /// IsRequired makes the serializer write the temperature even when it is zero. A stored
        /// zero is therefore read back as zero instead of being left at the 25 default.
        /// </summary>
        [ProtoMember(7, IsRequired = true)]
        public Double Temperature
        {
            get { return _Temperature; }
            set { _Temperature = value; }
        }

        private int _tempUnitID;
        [ProtoMember(8)]
        public int TempUnitID
        {
            get { return _tempUnitID; }
            set { _tempUnitID = value; }
        }

        [ProtoMember(9, IsRequired = true)]
        public Double Humidity
        {
            get { return _Humidity; }
            // The setter is protected, so code outside the class sets humidity only through the
            // copy constructor or deserialization.
            protected set { _Humidity = value; }
        }

        private string _note;
        [ProtoMember(14)]
        public string Note
        {
            get { return _note; }
            protected set { _note = value; }
        }

        private DITTestInfo _testInfo;
        [ProtoMember(10)]
        public DITTestInfo TestInfo
        {
            get { return _testInfo; }
            set { _testInfo = value; }
        }

        private DITStandardInfo[] _inputStandards;

        /// <summary>
        /// OverwriteList makes deserialization replace the array instead of appending to one
        /// already present.
        /// </summary>
        [ProtoMember(11, OverwriteList = true)]
        public DITStandardInfo[] InputStandards
        {
            get { return _inputStandards; }
            set { _inputStandards = value; }
        }

        private DITStandardInfo[] _outputStandards;
        [ProtoMember(12, OverwriteList = true)]
        public DITStandardInfo[] OutputStandards
        {
            get { return _outputStandards; }
            set { _outputStandards = value; }
        }

        private DITResultData _resultData;
        [ProtoMember(13)]
        public DITResultData ResultData
        {
            get { return _resultData; }
            set { _resultData = value; }
        }


        public DITResultInfo() { }

        public DITResultInfo(TResultInfo result)
        {
            ID = result.ID;
            InstrumentID = result.InstrumentID;
            ResultType = result.ResultType;
            IsPassed = result.IsPassed;
            Operator = result.Operator;
            ExecuteDateTime = result.ExecuteDateTime;
            Note = result.Note;
            Temperature = result.Temperature;
            TempUnitID = result.TemperatureUnit.Id;
            Humidity = result.Humidity;
            TestInfo = result.TestInfo;
            // A null standards array on the source leaves this array null. Otherwise a new array
            // of the same length is made and filled element by element.
            if(result.InputStandards!=null)
            {
                InputStandards = new DITStandardInfo[result.InputStandards.Length];
                for (int i = 0; i < result.InputStandards.Length; i++)
                    InputStandards[i] = result.InputStandards[i];
            }
            if (result.OutputStandards != null)
            {
                OutputStandards = new DITStandardInfo[result.OutputStandards.Length];
                for (int i = 0; i < result.OutputStandards.Length; i++)
                    OutputStandards[i] = result.OutputStandards[i];
            }
            
            ResultData = result.ResultData;
            Note = result.Note;
        }

        /// <summary>
        /// These null-preserving conversions let callers pass either type where the other is
        /// expected.
        /// </summary>
        public static implicit operator TResultInfo(DITResultInfo taskResult)
        {
            if (taskResult == null) return null;
            return new TResultInfo(taskResult);
        }

        public static implicit operator DITResultInfo(TResultInfo taskResult)
        {
            if (taskResult == null) return null;
            return new DITResultInfo(taskResult);
        }
    }
}
