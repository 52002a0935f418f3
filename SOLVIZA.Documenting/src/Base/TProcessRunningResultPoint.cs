/*
 * Ties a process running point to the result point that holds its readings, and exposes that
 * result point through the base class's ResultPoint.
 */
using XmasCE.Application.Core;

namespace SOLVIZA.Documenting.Base
{
    /// <summary>
    /// Pairs a process running point with the readings recorded for it.
    /// </summary>
    public class TProcessRunningResultPoint : TRunningResultPoint
    {
        private TResultProcessPoint _processResultPoint;
        public TResultProcessPoint ProcessResultPoint
        {
            get { return _processResultPoint; }
            set { _processResultPoint = value; }
        }

        public override TResultPoint ResultPoint
        {
            get { return ProcessResultPoint; }
        }

        public TProcessRunningResultPoint(TProcessRunningPoint runningPoint, TValue inputValue, params TValue[] outputValues)
            : base(runningPoint)
        {
            // The result point is built from the same running point the base gets, with the input
            // value and all the output values handed on as given.
            ProcessResultPoint = new TResultProcessPoint(runningPoint, inputValue, outputValues);
        }
    }
}
