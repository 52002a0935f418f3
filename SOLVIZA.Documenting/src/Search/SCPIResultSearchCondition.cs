using System;
using System.Collections.Generic;

namespace SOLVIZA.Documenting.Search
{
    /// <summary>
    /// Filter for result searches. Each criterion has an off value: -1 for the integer fields,
    /// false for the two time flags, and Guid.Empty for TaskID.
    /// </summary>
    public class SCPIResultSearchCondition
    {
        /// <summary>
        /// An int rather than an enum, so that -1 can mean any result type.
        /// </summary>
        private int _ResultType = -1;
        /// <summary>
        /// value = -1: no matter it's As Found, As Left or Factory.
        /// </summary>
        public int ResultType
        {
            get { return _ResultType; }
            set { _ResultType = value; }
        }

        private int _IsPassed = -1;
        /// <summary>
        /// value == -1: no matter it's passed or failed;
        /// value == 0: only failed result is returned.
        /// value == 1: only passed result is returned.
        /// </summary>
        public int IsPassed
        {
            get { return _IsPassed; }
            set { _IsPassed = value; }
        }

        private List<string> _Operators = new List<string>();
        public List<string> Operators
        {
            get { return _Operators; }
            set { _Operators = value; }
        }

        /// <summary>
        /// StartExecuteTime is a bound only when this flag is set.
        /// </summary>
        private bool _StartExecuteTimeEnable = false;
        public bool StartExecuteTimeEnable
        {
            get { return _StartExecuteTimeEnable; }
            set { _StartExecuteTimeEnable = value; }
        }

        /// <summary>
        /// EndExecuteTime is a bound only when this flag is set.
        /// </summary>
        private bool _EndExecuteTimeEnable = false;
        public bool EndExecuteTimeEnable
        {
            get { return _EndExecuteTimeEnable; }
            set { _EndExecuteTimeEnable = value; }
        }

        /// <summary>
        /// Defaults to the moment the condition object was built, which matters only when the
        /// matching flag is enabled.
        /// </summary>
        private DateTime _StartExecuteTime = DateTime.Now;
        public DateTime StartExecuteTime
        {
            get { return _StartExecuteTime; }
            set { _StartExecuteTime = value; }
        }
        private DateTime _EndExecuteTime = DateTime.Now;
        public DateTime EndExecuteTime
        {
            get { return _EndExecuteTime; }
            set { _EndExecuteTime = value; }
        }
        private int _LatestCount = -1;
        /// <summary>
        ///  if -1 or <0, return all results; 
        /// else only the latest _LatestCount results are returned.
        /// </summary>
        public int LatestCount
        {
            get { return _LatestCount; }
            set { _LatestCount = value; }
        }

        private Guid _TaskID = Guid.Empty;
        /// <summary>
        /// if Guid.Empty, all Results is returned;
        /// else, only results of this task are returned.
        /// </summary>
        public Guid TaskID
        {
            get { return _TaskID; }
            set { _TaskID = value; }
        }
    }
}
