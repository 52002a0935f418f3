using System;
using SOLVIZA.Documenting.Error;
using Range = SOLVIZA.Module.Common.TRange;
using XferFunc = SOLVIZA.Module.Functions.TXferFunction;
using TaskError = SOLVIZA.Documenting.Error.TError;
using TestInfo = SOLVIZA.Documenting.Base.TTestInfo;
using SOLVIZA.Documenting.Base;
using XmasCE.Conversion;
using System.Reflection;
using System.Linq;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Search;
using SOLVIZA.Documenting.DataInterface.Instruments;

namespace SOLVIZA.Documenting.Instruments
{
    #region Instrument
    /// <summary>
    /// Defines an instrument.
    /// </summary>
    public abstract class Instrument : IDisposable
    {
        #region Private Field

        private Guid _id; // The instrument ID.
        private string _name; // The task name.
        private string _sn; // The instrument serial number.
        private string _note; // The instrument note.
        private string _owner; // The instrument owner.
        private string _location; // The instrument location.
        private string _model;
        private CreationFlag _creationFlag; // The instrument creation flag.
        private Range _inputRange; // The input range.
        private Range _outputRange; // The output range.
        private XferFunc _xferFunction; // The output transform function.
        private TaskError _tError; // The error calculation for acceptance test.
        private DateTime _createTime; // The instrument creation time.
        private DateTime _updateTime; // The instrument task update time.
        private TestInfo _testInfo; //The test mode ans some relevant information.
        private int _resultCount; // The result count of this instrument executed.
        private Guid _groupID; // The group id.
        private TaskFuzzySearchKey _searchKey;

        #endregion

        #region Property


        /// <summary>
        /// Gets or sets the instrument ID.
        /// </summary>
        public Guid ID
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Gets or sets the task name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets or sets the instrument serial number.
        /// </summary>
        public string SN
        {
            get { return _sn; }
            set { _sn = value; }
        }

        /// <summary>
        /// Gets or sets the instrument note.
        /// </summary>
        public string Note
        {
            get { return _note; }
            set { _note = value; }
        }

        /// <summary>
        /// Gets or sets the instrument owner.
        /// </summary>
        public string Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        /// <summary>
        /// Gets or sets the instrument location.
        /// </summary>
        public string Location
        {
            get { return _location; }
            set { _location = value; }
        }

        /// <summary>
        /// Gets or sets the instrument model.
        /// </summary>
        public string Model
        {
            get { return _model; }
            set { _model = value; }
        }

        /// <summary>
        /// Gets or sets the instrument creation flag.
        /// </summary>
        public CreationFlag CreationFlag
        {
            get { return _creationFlag; }
            set { _creationFlag = value; }
        }

        /// <summary>
        /// Gets or sets the input range.
        /// </summary>
        public Range InputRange
        {
            get { return _inputRange; }
            set { _inputRange = value; }
        }

        /// <summary>
        /// Gets or sets the output range.
        /// </summary>
        public Range OutputRange
        {
            get { return _outputRange; }
            set { _outputRange = value; }
        }

        /// <summary>
        /// Gets or sets the output transform function.
        /// </summary>
        public XferFunc XferFunction
        {
            get { return _xferFunction; }
            set { _xferFunction = value; }
        }

        /// <summary>
        /// Gets or sets the error calculation for acceptance test.
        /// </summary>
        public TaskError TError
        {
            get { return _tError; }
            set { _tError = value; }
        }

        /// <summary>
        /// Gets or sets the instrument creation time.
        /// </summary>
        public DateTime CreateTime
        {
            get { return _createTime; }
            set { _createTime = value; }
        }

        /// <summary>
        /// Gets or sets the instrument task update time.
        /// </summary>
        public DateTime UpdateTime
        {
            get { return _updateTime; }
            set { _updateTime = value; }
        }

        /// <summary>
        /// Gets or sets the test mode and some relevant information.
        /// </summary>
        public TestInfo TestInfo
        {
            get { return _testInfo; }
            set { _testInfo = value; }
        }
        
        /// <summary>
        /// Gets or sets the result count of this instrument executed.
        /// </summary>
        public int ResultCount
        {
            get { return _resultCount; }
            set { _resultCount = value; }
        }

        /// <summary>
        /// Gets or sets The group id.
        /// </summary>
        public Guid GroupID
        {
            get { return _groupID; }
            set { _groupID = value; }
        }

        /// <summary>
        /// Edit writes into this object in place, and the DI constructor clears its OperatorDic, so
        /// it must be non-null on those paths.
        /// </summary>
        public TaskFuzzySearchKey SearchKey
        {
            get { return _searchKey; }
            set { _searchKey = value; }
        }

        /// <summary>
        /// Has no setter. Each concrete type fixes its category, and no constructor here takes one.
        /// </summary>
        public abstract InstrumentCategory InstrumentCategory{get;}

        public abstract DIInstrument ConvertToDIInstrument();

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new instrument with a fresh ID, ignoring any ID the caller may know of.
        /// </summary>
        public Instrument(string name, string sn, string note, string owner, string location,
            string model, CreationFlag creationFlag, Range input, Range output,
            XferFunc xferFunction, TaskError error, TestInfo testInfo, Guid groupID, int resultCount, TaskFuzzySearchKey searchKey)
        {
            ID = Guid.NewGuid();
            Name = name;
            SN = sn;
            Note = note;
            Owner = owner;
            Location = location;
            Model = model;
            CreationFlag = creationFlag;
            InputRange = input;
            OutputRange = output;
            XferFunction = xferFunction;
            TError = error;
            // Both come from a single read of the clock, so they are equal at creation.
            CreateTime = UpdateTime = DateTime.Now;
            TestInfo = testInfo;
            GroupID = groupID;
            ResultCount = resultCount;
            SearchKey = searchKey;
        }

        /// <summary>
        /// Copy for another device. Name and serial number come from the arguments and the rest
        /// from device, but the copy gets a new ID, new timestamps and ResultCount 0. SearchKey is
        /// the device's own object, passed without copying.
        /// </summary>
        public Instrument(Instrument device, string name, string sn)
            : this(name, sn, device.Note, device.Owner, device.Location, device.Model, device.CreationFlag, device.InputRange,
            device.OutputRange, device.XferFunction, device.TError, device.TestInfo, device.GroupID, 0, device.SearchKey)
        {
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Edit task infomation except creation time and update time.
        /// </summary>
        /// <param name="srcInstrument">The source instrument.</param>
        public virtual void Edit(Instrument srcInstrument)
        {
            // ID, CreationFlag, CreateTime and ResultCount keep their current values. UpdateTime
            // becomes the current time.
            Name = srcInstrument.Name;
            SN = srcInstrument.SN;
            Note = srcInstrument.Note;
            Owner = srcInstrument.Owner;
            Location = srcInstrument.Location;
            Model = srcInstrument.Model;
            InputRange = srcInstrument.InputRange;
            OutputRange = srcInstrument.OutputRange;
            XferFunction = srcInstrument.XferFunction;
            TError = srcInstrument.TError;
            UpdateTime = DateTime.Now;
            TestInfo = srcInstrument.TestInfo;
            GroupID = srcInstrument.GroupID;

            //edit taskfuzzysearchkey
            SearchKey.Name = srcInstrument.SearchKey.Name;
            // The search fields are written into this instrument's existing SearchKey rather than
            // replacing it, so anything holding that object sees the change. Both SearchKey values
            // must be non-null. OperatorDic is not copied.
            SearchKey.SN = srcInstrument.SearchKey.SN;
            SearchKey.Owner = srcInstrument.SearchKey.Owner;
            SearchKey.Location = srcInstrument.SearchKey.Location;
            SearchKey.Note = srcInstrument.SearchKey.Note;
        }

        #endregion

        #region Internal Constructor
        /// <summary>
        /// Rebuilds a working instrument from its transfer form. The stored ID, timestamps and
        /// ResultCount are kept instead of new ones being made. Category is not read because the
        /// concrete type supplies it.
        /// </summary>
        internal Instrument(DataInterface.Instruments.DIInstrument diInstrument)
        {
            ID = diInstrument.ID;
            Name = diInstrument.Name;
            SN = diInstrument.SN;
            Note = diInstrument.Note;
            Owner = diInstrument.Owner;
            Location = diInstrument.Location;
            Model = diInstrument.Model;
            CreationFlag = diInstrument.CreationFlag;
            InputRange = diInstrument.InputRange;
            OutputRange = diInstrument.OutputRange;
            XferFunction = diInstrument.XferFunction;
            TError = diInstrument.TError;
            CreateTime = diInstrument.CreateTime;
            UpdateTime = diInstrument.UpdateTime;
            TestInfo = diInstrument.TestInfo;
            GroupID = diInstrument.GroupID;
            ResultCount = diInstrument.ResultCount;
            // Converts from DITaskFuzzySearchKey to the working key type.
            SearchKey = diInstrument.SearchKey;
            // A task that has never been executed drops its OperatorDic. SearchKey must be
            // non-null here or this line throws.
            if (ResultCount == 0)
                SearchKey.OperatorDic = null;
        }
        #endregion

        #region IDisposable Implementation
        /// <summary>
        /// Becomes true after the first Dispose call.
        /// </summary>
        private bool disposed = false;

        // Implement IDisposable.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer and you should not reference
        // other objects. Only unmanaged resources can be disposed.
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                }
            }
            // Set on every call, so the block above runs its body only on the first call.
            disposed = true;
        }

        #endregion

        /// <summary>
        /// Calls Dispose(false), so only the unmanaged-resource branch applies. Dispose()
        /// suppresses finalization, so this runs only for instruments that were never disposed.
        /// </summary>
        ~Instrument()
        {
            Dispose(false);
        }
    }
    #endregion
}
