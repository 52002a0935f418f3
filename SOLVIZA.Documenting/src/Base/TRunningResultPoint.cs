/*
 * Pairs a running point from the test sequence with the result produced for it. The abstract base
 * exposes that result through ResultPoint. The contact subclass builds a TResultContactPoint from
 * the running point, the switch status and the action value when it is constructed, and returns it
 * from ResultPoint.
 */
using SOLVIZA.Module;
using SOLVIZA.Module.Common;
using XmasCE.Application.Core;
using XmasCE.Conversion;

namespace SOLVIZA.Documenting.Base
{
    public abstract class TRunningResultPoint
    {
        private TRunningPoint _runningPoint;
        public TRunningPoint RunningPoint
        {
            get { return _runningPoint; }
            set { _runningPoint = value; }
        }

        public abstract TResultPoint ResultPoint { get; }

        public TRunningResultPoint(TRunningPoint runningPoint)
        {
            RunningPoint = runningPoint;
        }
    }

    public class TContactRunningResultPoint : TRunningResultPoint
    {
        private TResultContactPoint _contactResultPoint;
        public TResultContactPoint ContactResultPoint
        {
            get { return _contactResultPoint; }
            set { _contactResultPoint = value; }
        }

        /// <summary>
        /// Returns the same object as ContactResultPoint, so replacing that property changes what
        /// ResultPoint yields.
        /// </summary>
        public override TResultPoint ResultPoint
        {
            get { return ContactResultPoint; }
        }

        public TContactRunningResultPoint(TContactRunningPoint runningPoint, SwitchStatus status, TValue actionValue)
            :base(runningPoint)
        {
            ContactResultPoint = new TResultContactPoint(runningPoint, status, actionValue);
        }
    }
}
