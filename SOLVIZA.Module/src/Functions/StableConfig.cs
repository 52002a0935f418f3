/*
 * Settings for stability detection: an enable flag, a unit Id, an optional target deviation, the
 * required stable time in seconds and a tolerance. The convenience constructors chain to the full
 * one, fixing enable to true, or target deviation off with a value of 0, or both. The copy
 * constructor duplicates all six fields. The == and != operators compare all six fields by value,
 * treat two nulls as equal, and treat null against non-null as unequal.
 */
using System;

namespace SOLVIZA.Module.Functions
{
    public class StableConfig
    {
        private bool _enable;
        private int _unitID;
        private bool _targetDeviationEnable;
        private double _targetDeviation;
        private int _stableTimeSeconds;
        private double _stableTolerance;

        public bool Enable
        {
            get { return _enable; }
            set { _enable = value; }
        }

        public int UnitID
        {
            get { return _unitID; }
            set { _unitID = value; }
        }

        public bool TargetDeviationEnable
        {
            get { return _targetDeviationEnable; }
            set { _targetDeviationEnable = value; }
        }
        public double TargetDeviation
        {
            get { return _targetDeviation; }
            set { _targetDeviation = value; }
        }
        public int StableTimeSeconds
        {
            get { return _stableTimeSeconds; }
            set { _stableTimeSeconds = value; }
        }
        public double StableTolerance
        {
            get { return _stableTolerance; }
            set { _stableTolerance = value; }
        }


        public StableConfig()
        { 
        }
        /// <summary>
        /// Reads the argument's fields directly, so a null config throws NullReferenceException on
        /// the first access.
        /// </summary>
        public StableConfig(StableConfig config)
        {
            this.Enable = config.Enable;
            this.UnitID = config.UnitID;
            this.TargetDeviationEnable = config.TargetDeviationEnable;
            this.TargetDeviation = config.TargetDeviation;
            this.StableTimeSeconds = config.StableTimeSeconds;
            this.StableTolerance = config.StableTolerance;
        }

        /// <summary>
        /// Target deviation is switched off and set to 0; the enable flag is up to the caller.
        /// </summary>
        public StableConfig(bool enable, int unitID, int stableTimeSeconds, double tolerance)
            : this(enable, unitID, false, 0, stableTimeSeconds, tolerance)
        {
        }
        /// <summary>
        /// Always enabled, with target deviation off and 0.
        /// </summary>
        public StableConfig(int unitID, int stableTimeSeconds, double tolerance)
            : this(true, unitID, false, 0, stableTimeSeconds, tolerance)
        {
        }

        /// <summary>
        /// Always enabled, with target deviation switched on at the given value.
        /// </summary>
        public StableConfig(int unitID, double deviation, int stableTimeSeconds, double tolerance)
            : this(true, unitID, true, deviation, stableTimeSeconds, tolerance)
        {
        }


        public StableConfig(bool enable, int unitID, bool targetDeviationEnable, double deviation, int stableTimeSeconds, double tolerance)
        {
            this.Enable = enable;
            this.UnitID = unitID;
            this.TargetDeviationEnable = targetDeviationEnable;
            this.TargetDeviation = deviation;
            this.StableTimeSeconds = stableTimeSeconds;
            this.StableTolerance = tolerance;
        }


        public static bool operator ==(StableConfig config1, StableConfig config2)
        {
            // Object.Equals is used for the null checks so this operator is not called again
            // recursively. If either side is null, the result is true only when both are null.
            if (Object.Equals(config1, null) || Object.Equals(config2, null))
                return Object.Equals(config1, config2);
            else if (
                config1.Enable == config2.Enable &&
                config1.TargetDeviationEnable == config2.TargetDeviationEnable &&
                config1.TargetDeviation == config2.TargetDeviation &&
                config1.StableTimeSeconds == config2.StableTimeSeconds &&
                config1.StableTolerance == config2.StableTolerance &&
                config1.UnitID == config2.UnitID)
                return true;
            else
                return false;
        }

        public static bool operator !=(StableConfig config1, StableConfig config2)
        {
            // This repeats the field list with the opposite logic rather than negating ==, so a
            // new field must be added to both operators to keep them consistent.
            if (Object.Equals(config1, null) || Object.Equals(config2, null))
                return !Object.Equals(config1, config2);
            else if (
                config1.Enable != config2.Enable ||
                config1.TargetDeviationEnable != config2.TargetDeviationEnable ||
                config1.TargetDeviation != config2.TargetDeviation ||
                config1.StableTimeSeconds != config2.StableTimeSeconds ||
                config1.StableTolerance != config2.StableTolerance ||
                config1.UnitID != config2.UnitID)
                return true;
            else
                return false;
        }
    }
}
