/*
 * Abstract base for a recorded result at one set point. It adds the repeat index, process
 * direction and process index, which place the reading within a test run. A result point can be
 * built from a running point, from explicit values or from a stored data-interface record, and
 * each subclass converts itself back into such a record. IsNullOrEmpty treats null as empty and
 * otherwise defers to the subclass's IsEmpty override.
 */
using XmasCE.Application.Core;
using SOLVIZA.Documenting.Common;

namespace SOLVIZA.Documenting.Base
{
    public abstract class TResultPoint : TPoint
    {
        private int _repeatIndex;
        public int RepeatIndex
        {
            get { return _repeatIndex; }
            set { _repeatIndex = value; }
        }
        private ProcessDirection _processDirection;
        public ProcessDirection ProcessDirection
        {
            get { return _processDirection; }
            set { _processDirection = value; }
        }

        private int _processIndex;
        public int ProcessIndex
        {
            get { return _processIndex; }
            set { _processIndex = value; }
        }

        /// <summary>
        /// The base answer is true, so a subclass that does not override this counts as empty in
        /// IsNullOrEmpty whatever it holds.
        /// </summary>
        protected virtual bool IsEmpty
        {
            get { return true; }
        }

        /// <summary>
        /// Takes the set value and all three indices from the running point, so the result lines up
        /// with the step it was measured for.
        /// </summary>
        public TResultPoint(TRunningPoint runningPoint)
            : this(runningPoint.SetValue, runningPoint.RepeatIndex, runningPoint.ProcessDirection, runningPoint.ProcessIndex)
        { }

        public TResultPoint(TValue setValue, int repeatIndex, ProcessDirection processDirection, int processIndex)
            : base(setValue)
        {
            RepeatIndex = repeatIndex;
            ProcessDirection = processDirection;
            ProcessIndex = processIndex;
        }

        public static bool IsNullOrEmpty(TResultPoint resultPoint)
        {
            return resultPoint == null ? true : resultPoint.IsEmpty;
        }

        public abstract SOLVIZA.Documenting.DataInterface.Base.DITResultPoint ConverToDITResultPoint();

        public TResultPoint(SOLVIZA.Documenting.DataInterface.Base.DITResultPoint diPoint)
            : base(new TValue(diPoint.SetValue, diPoint.SetValueDecimals))
        {
            RepeatIndex = diPoint.RepeatIndex;
            ProcessDirection = diPoint.ProcessDirection;
            ProcessIndex = diPoint.ProcessIndex;
        }
    }
}
