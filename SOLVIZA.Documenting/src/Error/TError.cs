/*
 * Describes an instrument's error limits as a list of segment errors, each holding a segment range
 * and a tolerance. It also records how the range is divided and which side the error is calculated
 * on. GetSegmentError finds the segment that holds an input value and clamps values below the
 * first segment or above the last one to those ends. The other helpers scan every segment for the
 * largest tolerance decimals or tolerance, and one constructor converts from DITError segment by
 * segment.
 */
using System;
using System.Collections.Generic;
using SOLVIZA.Documenting.Common;
using XmasCE.Application.Core;
using SOLVIZA.Documenting.DataInterface.Error;

namespace SOLVIZA.Documenting.Error
{
    public class TError
    {
        private ErrorDivideType _divideType = ErrorDivideType.Value;
        public ErrorDivideType DivideType
        {
            get { return _divideType; }
            set { _divideType = value; }
        }
        private ErrorCalType _calType = ErrorCalType.Output;
        public ErrorCalType CalType
        {
            get { return _calType; }
            set { _calType = value; }
        }
        /// <summary>
        /// The list starts empty, so a TError from the parameterless constructor returns null from
        /// GetSegmentError and the zero default from GetMaxSpanErrorTolerance.
        /// </summary>
        private List<SegmentError> _errors = new List<SegmentError>();
        public List<SegmentError> Errors
        {
            get { return _errors; }
            set { _errors = value; }
        }

        public TError() { }
        /// <summary>
        /// The segments are added to this object's own list rather than stored as passed, so later
        /// changes to the errors list leave this object unchanged. errors must not be null.
        /// </summary>
        public TError(ErrorDivideType divideType, ErrorCalType calType, List<SegmentError> errors)
        {
            DivideType = divideType;
            CalType = calType;
            Errors.Clear();
            Errors.AddRange(errors);
        }

        /// <summary>
        /// Returns the segment error;
        /// </summary>
        public SegmentError GetSegmentError(double inputValue)
        {
            if (null != Errors && Errors.Count > 0)
            {
                // Starts at 0, so a value in a gap between segments gets the first segment unless
                // one of the end checks below applies.
                int index = 0;
                // Segments are half-open ranges from Lower up to but not including Upper, so with
                // segments 0-10 and 10-20 an input of 10 selects the second.
                for (int i = 0; i < Errors.Count; i++)
                {
                    if (inputValue >= Errors[i].SegmentInfo.Lower
                        && inputValue < Errors[i].SegmentInfo.Upper)
                    {
                        index = i;
                        break;
                    }
                }
                // These checks expect the first segment to have the lowest bound and the last the
                // highest. With segments 0-10 and 10-20, an input of -5 gets the first segment and
                // 25 gets the last.
                if (inputValue < Errors[0].SegmentInfo.Lower)
                    index = 0;
                if (inputValue >= Errors[Errors.Count - 1].SegmentInfo.Upper)
                    index = Errors.Count - 1;

                return Errors[index];
            }
            else
                return null;
        }

        /// <summary>
        /// Returns the max decimals of all errors
        /// </summary>
        public int GetErrorMaxDecimals()
        {
            // Starts at 1, so the result is never below 1, even for an empty list or tolerances
            // with fewer decimals.
            int decimals = 1;
            foreach (var err in this.Errors)
            {
                var tmpDeci = err.Tolerace.GetToleranceDecimals();
                if (decimals < tmpDeci)
                    decimals = tmpDeci;
            }
            return decimals;
        }
        /// <summary>
        /// Returns the maximum span error tolerance. 
        /// </summary>
        public TValue GetMaxSpanErrorTolerance()
        {
            // The value 0 with 3 decimals is what comes back when there are no segments.
            TValue tolerance = new TValue(0, 3);
            if (this.Errors != null && this.Errors.Count > 0)
            {
                foreach (var err in this.Errors)
                {
                    TValue tmpTol = err.Tolerace.GetTolerange();
                    // The comparison uses the < operator of TValue.
                    if (tolerance < tmpTol)
                        tolerance = tmpTol;
                }
            }
            return tolerance;
        }

        /// <summary>
        /// Only the first segment's unit is read, so the list must not be empty.
        /// </summary>
        public String GetTErrorUnitName()
        {
            return Errors[0].Tolerace.ToleranceUnit.Name;
        }

        /// <summary>
        /// diInfo and its Errors array must not be null. Each element is cast to SegmentError.
        /// </summary>
        public TError(DITError diInfo)
        {
            DivideType = diInfo.DivideType;
            CalType = diInfo.CalType;
            Errors.Clear();
            for (int i = 0; i < diInfo.Errors.Length; i++)
                Errors.Add((SegmentError)diInfo.Errors[i]);     
        }
    }
}
