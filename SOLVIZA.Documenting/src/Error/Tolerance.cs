using System;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.DataInterface.Error;
using XmasCE.Application.Core;
namespace SOLVIZA.Documenting.Error
{
    /// <summary>
    /// This class is a generic abstract class used to set error tolerance
    /// </summary>
    [Serializable]
    public abstract class Tolerance
    {
        #region Properties
        XmasCE.Application.Core.Unit _toleranceUnit;
        /// <summary>
        /// Gets or sets the unit of tolerance
        /// </summary>
        public XmasCE.Application.Core.Unit ToleranceUnit
        {
            get { return _toleranceUnit; }
            set { _toleranceUnit = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gets the decimal digit of tolerance.
        /// </summary>
        public abstract int GetToleranceDecimals();
        /// <summary>
        /// Gets the string of tolerance
        /// </summary>
        public abstract string GetToleranceStr();
        /// <summary>
        /// Gets the maximum tolerange
        /// </summary>
        public abstract TValue GetTolerange();
        /// <summary>
        /// Gets the absolute tolerance by an ideal value and a span
        /// </summary>
        public abstract void GetAbsoluteTolerance(double span, double idealValue, out double toleranceLower, out double toleranceUpper);
        #endregion

        #region Ctors
        /// <summary>
        /// Constructor
        /// </summary>
        public Tolerance() { }

        /// <summary>
        /// Constructor with parameters
        /// </summary>
        public Tolerance(XmasCE.Application.Core.Unit unit)
        {
            this.ToleranceUnit = unit;
        }
        /// <summary>
        /// The stored unit is cast to Unit. Subclasses restore their own values from their specific
        /// data-interface type.
        /// </summary>
        public Tolerance(DITolerance diInfo)
        {
            this.ToleranceUnit = (Unit)diInfo.ToleranceUnit;
        }
        #endregion

        #region Interface Methods
        public abstract DITolerance ConvertToDITolerance();
        #endregion
    }
}
