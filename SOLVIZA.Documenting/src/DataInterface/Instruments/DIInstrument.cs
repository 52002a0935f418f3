/*
 * Holds an instrument's common data in a form protobuf-net can serialize, and converts between
 * that form and the Instrument model. Concrete subclasses add their own members and implement
 * ConvertToInstrument, while Instrument implements ConvertToDIInstrument. The two implicit
 * operators dispatch through these virtual methods, so each side picks the concrete type to build.
 * The constructor that takes an Instrument copies its shared fields across.
 */
using System;
using SOLVIZA.Documenting.Common;
using ProtoBuf;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Documenting.DataInterface.Search;
using SOLVIZA.Documenting.Instruments;

namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    /// <summary>
    /// ProtoInclude tags 100 to 104 record which subclass a serialized object is. They must stay
    /// distinct from the ProtoMember numbers 1 to 19 below, and must not be renumbered, or stored
    /// data would map to the wrong type.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(101, typeof(DITemperatureInstrument))]
    [ProtoInclude(102, typeof(DILoopInstrument))]
    [ProtoInclude(103, typeof(DIFlowInstrument))]
    [ProtoInclude(104, typeof(DIValveInstrument))]
    [ProtoInclude(100, typeof(DIPressureInstrument))]
    public abstract class DIInstrument
    {
        private Guid _id;
        private string _name;
        private string _sn;
        private string _note;
        private string _owner;
        private string _location;
        private string _model;
        private CreationFlag _creationFlag;
        private InstrumentCategory _category;
        private DITRange _inputRange;
        private DITRange _outputRange;
        private DIXferFunction _xferFunction;
        private DITError _tError;
        private DateTime _createTime;
        private DateTime _updateTime;
        private DITTestInfo _testInfo;
        private int _resultCount;
        private Guid _groupID;
        private DITaskFuzzySearchKey _searchKey;

        /// <summary>
        /// The ProtoMember number, not the property name, identifies each value in the serialized
        /// data, so a number must never be reused for a different member.
        /// </summary>
        [ProtoMember(1)]
        public Guid ID
        {
            get { return _id; }
            set { _id = value; }
        }
        [ProtoMember(2)]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        [ProtoMember(3)]
        public string SN
        {
            get { return _sn; }
            set { _sn = value; }
        }
        [ProtoMember(4)]
        public string Note
        {
            get { return _note; }
            set { _note = value; }
        }
        [ProtoMember(5)]
        public string Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }
        [ProtoMember(6)]
        public string Location
        {
            get { return _location; }
            set { _location = value; }
        }
        [ProtoMember(7)]
        public string Model
        {
            get { return _model; }
            set { _model = value; }
        }
        [ProtoMember(8)]
        public CreationFlag CreationFlag
        {
            get { return _creationFlag; }
            set { _creationFlag = value; }
        }
        /// <summary>
        /// Stored as data here, while Instrument exposes it as an abstract computed property; the
        /// copy constructor fills it from that property.
        /// </summary>
        [ProtoMember(9)]
        public InstrumentCategory Category
        {
            get { return _category; }
            set { _category = value; }
        }
        [ProtoMember(10)]
        public DITRange InputRange
        {
            get { return _inputRange; }
            set { _inputRange = value; }
        }
        [ProtoMember(11)]
        public DITRange OutputRange
        {
            get { return _outputRange; }
            set { _outputRange = value; }
        }
        [ProtoMember(12)]
        public DIXferFunction XferFunction
        {
            get { return _xferFunction; }
            set { _xferFunction = value; }
        }
        [ProtoMember(13)]
        public DITError TError
        {
            get { return _tError; }
            set { _tError = value; }
        }
        [ProtoMember(14)]
        public DateTime CreateTime
        {
            get { return _createTime; }
            set { _createTime = value; }
        }
        [ProtoMember(15)]
        public DateTime UpdateTime
        {
            get { return _updateTime; }
            set { _updateTime = value; }
        }
        [ProtoMember(16)]
        public DITTestInfo TestInfo
        {
            get { return _testInfo; }
            set { _testInfo = value; }
        }
        [ProtoMember(17)]
        public int ResultCount
        {
            get { return _resultCount; }
            set { _resultCount = value; }
        }
        [ProtoMember(18)]
        public Guid GroupID
        {
            get { return _groupID; }
            set { _groupID = value; }
        }
        [ProtoMember(19)]
        public DITaskFuzzySearchKey SearchKey
        {
            get { return _searchKey; }
            set { _searchKey = value; }
        }

        /// <summary>
        /// Lets protobuf-net create the object and then set each ProtoMember property from the
        /// stream.
        /// </summary>
        public DIInstrument()
        {
        }

        /// <summary>
        /// Every subclass constructor forwards these same 19 arguments in this order, with groupID
        /// before resultCount and the two timestamps last, so any reordering here must be repeated
        /// down the chain.
        /// </summary>
        public DIInstrument(Guid id, string name, string sn, string note, string owner, string location, string model, 
            CreationFlag creationFlag, InstrumentCategory category, DITRange input, DITRange output, DIXferFunction xferFunction,
            DITError error, DITTestInfo testInfo, Guid groupID, int resultCount, DITaskFuzzySearchKey searchKey, DateTime createTime, DateTime updateTime)
        {
            ID = id;
            Name = name;
            SN = sn;
            Note = note;
            Owner = owner;
            Location = location;
            Model = model;
            CreationFlag = creationFlag;
            Category = category;
            InputRange = input;
            OutputRange = output;
            XferFunction = xferFunction;
            TError = error;
            CreateTime = createTime;
            UpdateTime = updateTime;
            TestInfo = testInfo;
            GroupID = groupID;
            ResultCount = resultCount;
            SearchKey = searchKey;
        }

        /// <summary>
        /// Category is taken from the instrument's InstrumentCategory property. The range,
        /// transfer-function, error, test-info and search-key values are passed into DI-typed
        /// parameters, so conversions to those types are applied here. A null instrument throws
        /// NullReferenceException, unlike the implicit operators.
        /// </summary>
        public DIInstrument(SOLVIZA.Documenting.Instruments.Instrument instrument) 
            : this(instrument.ID,instrument.Name,instrument.SN,instrument.Note,instrument.Owner,instrument.Location,
            instrument.Model,instrument.CreationFlag,instrument.InstrumentCategory,instrument.InputRange,instrument.OutputRange,
            instrument.XferFunction,instrument.TError,instrument.TestInfo,instrument.GroupID,instrument.ResultCount,instrument.SearchKey,instrument.CreateTime,instrument.UpdateTime) { }

        /// <summary>
        /// Each concrete subclass builds the matching Instrument subtype from itself; for example,
        /// DIPressureTransmitter returns new PressureTransmitter(this).
        /// </summary>
        public abstract Instrument ConvertToInstrument();

        /// <summary>
        /// Null maps to null. Otherwise the runtime subclass's ConvertToInstrument is called, so a
        /// DIInstrument can be assigned directly to an Instrument variable.
        /// </summary>
        public static implicit operator Instrument(DIInstrument diInfo)
        {
            if (diInfo != null)
                return diInfo.ConvertToInstrument();
            else
                return null;
        }

        /// <summary>
        /// Mirrors the operator above: null stays null, and otherwise the instrument's own
        /// ConvertToDIInstrument chooses the DI subtype.
        /// </summary>
        public static implicit operator DIInstrument(SOLVIZA.Documenting.Instruments.Instrument info)
        {
            if (info != null)
                return info.ConvertToDIInstrument();
            else
                return null;
        }
    }
}
