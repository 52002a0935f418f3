/*
 * Protobuf-serialized header of a result record: its ID, instrument ID, pass flag, result type,
 * operator, execution time, note and instrument category, without any point data.
 */
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Common;
using ProtoBuf;
using System;

namespace SOLVIZA.Documenting.DataInterface.Base
{
    /// <summary>
    /// SkipConstructor lets protobuf-net create instances without running a constructor, which it
    /// needs because the only constructor takes parameters.
    /// </summary>
    [ProtoContract(SkipConstructor = true)]
    public class DITRsultInfoHeader
    {
        public DITRsultInfoHeader(Guid id, Guid instrumentID, bool isPassed, ResultType resultType, string executePerson, DateTime executeTime, string note,InstrumentCategory category)
        {
            ID = id;
            InstrumentID = instrumentID;
            IsPassed = isPassed;
            ResultType = resultType;
            // The executePerson argument is stored as Operator.
            Operator = executePerson;
            ExecuteDateTime = executeTime;
            Note = note;
            Catecary = category;
        }

        private Guid _id;
        /// <summary>
        /// Tags 1 to 8 identify the fields in stored bytes. Changing a tag would make existing data
        /// read into the wrong property or none.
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

        private string _note;
        [ProtoMember(7)]
        public string Note
        {
            get { return _note; }
            set { _note = value; }
        }

        private InstrumentCategory _category;
        /// <summary>
        /// Catecary holds the instrument category under tag 8.
        /// </summary>
        [ProtoMember(8)]
        public InstrumentCategory Catecary
        {
            get { return _category; }
            set { _category = value; }
        }

    }
}
