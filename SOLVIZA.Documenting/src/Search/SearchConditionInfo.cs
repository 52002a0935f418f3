using SOLVIZA.Documenting.Common;
using System;
using System.Collections.Generic;

namespace SOLVIZA.Documenting.Search
{
    /// <summary>
    /// Filter set up in one go through the constructor. Each Enable flag says whether its paired
    /// value takes part in the search. The paired value is stored either way.
    /// </summary>
    public class SearchCondition
    {
        private string[] _searchKeys;
        private bool _isCategoryEnable;
        private InstrumentCategory _category;
        private bool _isExtcuteEnable;
        private bool _isExecute;
        private DateTimeInternal _creationTime;
        private DateTimeInternal _updateTime;

        /// <summary>
        /// The execute pair arrives as isExecute then isExecuteEnable, the reverse of the property
        /// order, so callers pass the value before its flag. The keys array is kept by reference,
        /// so later changes the caller makes to it show through here.
        /// </summary>
        public SearchCondition(string[] keys, bool isCategoryEnable, InstrumentCategory category, bool isExecute, bool isExecuteEnable, DateTimeInternal creationTime, DateTimeInternal updateTime)
        {
            SearchKeys = keys;
            IsCategoryEnable = isCategoryEnable;
            Category = category;
            IsExecute = isExecute;
            IsExtcuteEnable = isExecuteEnable;
            CreationTime = creationTime;
            UpdateTime = updateTime;
        }

        public string[] SearchKeys
        {
            get { return _searchKeys; }
            set { _searchKeys = value; }
        }

        public bool IsCategoryEnable
        {
            get { return _isCategoryEnable; }
            set { _isCategoryEnable = value; }
        }

        public InstrumentCategory Category
        {
            get { return _category; }
            set { _category = value; }
        }

        /// <summary>
        /// Turns the IsExecute filter on or off. The IsExecute value is kept even while this is
        /// false.
        /// </summary>
        public bool IsExtcuteEnable
        {
            get { return _isExtcuteEnable; }
            set { _isExtcuteEnable = value; }
        }
        public bool IsExecute
        {
            get { return _isExecute; }
            set { _isExecute = value; }
        }

        public DateTimeInternal CreationTime
        {
            get { return _creationTime; }
            set { _creationTime = value; }
        }

        public DateTimeInternal UpdateTime
        {
            get { return _updateTime; }
            set { _updateTime = value; }
        }
    }

    /// <summary>
    /// Filter for stored tasks. Each time bound has its own Enable flag, so start and end can be
    /// switched on separately and a range may stay open on one side. The time values default to
    /// DateTime.Now taken when this object is built, not when a search runs.
    /// </summary>
    public class SCPITaskSearchCondition
    {
        // The categorys for search.
        private List<int> _categorys = new List<int>();
        // Sets if filtering with start creation time.
        private bool _StartCreateTimeEnable = false;
        // Sets if filtering with end creation time.
        private bool _EndCreateTimeEnable = false;
        // The start creation time.
        private DateTime _StartCreateTime = DateTime.Now;
        // The end creation time.
        private DateTime _EndCreateTime = DateTime.Now;
        // Sets if filtering with start update time.
        private bool _StartUpdateTimeEnable = false;
        // Sets if filtering with end update time.
        private bool _EndUpdateTimeEnable = false;
        // The start update time.
        private DateTime _StartUpdateTime = DateTime.Now;
        // The end update time.
        private DateTime _EndUpdateTime = DateTime.Now;
        // The number of top count for search.
        private int _LatestCount = -1;
        // Sets if searching with creation flag.
        private bool _CreationFlagEnable = false;
        // Tha creation flag for search.
        private CreationFlag _CreationFlag = CreationFlag.Local;
        // Sets if searching with group id.
        private bool _GroupIdFlagEnable = false;
        // The groip id for search.
        private Guid groupGuid = Guid.Empty;

        /// <summary>
        /// Gets or sets the categorys for search.
        /// </summary>
        public List<int> Categorys
        {
            // The list starts empty rather than null, but the setter accepts null.
            get { return _categorys; }
            set { _categorys = value; }
        }

        /// <summary>
        /// Gets  or sets if filtering with start creation time.
        /// </summary>
        public bool StartCreateTimeEnable
        {
            get { return _StartCreateTimeEnable; }
            set { _StartCreateTimeEnable = value; }
        }

        /// <summary>
        /// Gets or sets if filtering with end creation time.
        /// </summary>
        public bool EndCreateTimeEnable
        {
            get { return _EndCreateTimeEnable; }
            set { _EndCreateTimeEnable = value; }
        }

        /// <summary>
        /// Gets or sets the start creation time.
        /// </summary>
        public DateTime StartCreateTime
        {
            get { return _StartCreateTime; }
            set { _StartCreateTime = value; }
        }

        /// <summary>
        /// Gets or sets the end creation time.
        /// </summary>
        public DateTime EndCreateTime
        {
            get { return _EndCreateTime; }
            set { _EndCreateTime = value; }
        }

        /// <summary>
        /// Gets or sets if filtering with start update time.
        /// </summary>
        public bool StartUpdateTimeEnable
        {
            get { return _StartUpdateTimeEnable; }
            set { _StartUpdateTimeEnable = value; }
        }

        /// <summary>
        /// Gets or sets if filtering with end update time.
        /// </summary>
        public bool EndUpdateTimeEnable
        {
            get { return _EndUpdateTimeEnable; }
            set { _EndUpdateTimeEnable = value; }
        }

        /// <summary>
        /// Gets or sets the start update time.
        /// </summary>
        public DateTime StartUpdateTime
        {
            get { return _StartUpdateTime; }
            set { _StartUpdateTime = value; }
        }

        /// <summary>
        /// Gets or sets the end update time.
        /// </summary>
        public DateTime EndUpdateTime
        {
            get { return _EndUpdateTime; }
            set { _EndUpdateTime = value; }
        }

        /// <summary>
        /// Gets or sets the number of top count for search.
        /// </summary>
        public int LatestCount
        {
            // Holds -1 until a caller sets a count.
            get { return _LatestCount; }
            set { _LatestCount = value; }
        }

        /// <summary>
        ///Gets or sets if searching with creation flag.
        /// </summary>
        public bool CreationFlagEnable
        {
            get { return _CreationFlagEnable; }
            set { _CreationFlagEnable = value; }
        }

        /// <summary>
        /// Gets or sets the creation flag for search.
        /// </summary>
        public CreationFlag CreationFlag
        {
            get { return _CreationFlag; }
            set { _CreationFlag = value; }
        }

        /// <summary>
        /// Gets or sets if searching with group id.
        /// </summary>
        public bool GroupIdFlagEnable
        {
            get { return _GroupIdFlagEnable; }
            set { _GroupIdFlagEnable = value; }
        }

        /// <summary>
        /// Gets or sets the groip id for search.
        /// </summary>
        public Guid GroupGuid
        {
            // Guid.Empty by default. It is paired with GroupIdFlagEnable.
            get { return groupGuid; }
            set { groupGuid = value; }
        }
    }
}
