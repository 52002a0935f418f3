using System;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.DataInterface.Error;

namespace SOLVIZA.Documenting.Error
{
    /// <summary>
    /// this is used to store the segment error tolerance information.
    /// </summary>
    public class SegmentError
    {
        #region Member
        /// <summary>
        /// The Error Type.
        /// </summary>
        private ErrorType _errorType = ErrorType.RELATIVETOSPAN;
        #endregion

        #region Property
        /// <summary>
        /// Gets or sets the error type.
        /// </summary>
        /// <value>The error type.</value>
        public ErrorType ErrorType
        {
            // RELATIVETOSPAN is the error type whenever no constructor sets one, including after
            // the parameterless constructor.
            get { return _errorType; }
            set { _errorType = value; }
        }

        /// <summary>
        /// Gets or sets the segment info.
        /// </summary>
        /// <value>The segment info.</value>
        private SegmentInfo _segmentInfo;
        public SegmentInfo SegmentInfo
        {
            get { return _segmentInfo; }
            set { _segmentInfo = value; }
        }

        /// <summary>
        /// Gets or sets the tolerace.
        /// </summary>
        /// <value>The tolerace.</value>
        private Tolerance _tolerace;
        /// <summary>
        /// Any concrete Tolerance subtype can be held here. Converting to DITolerance goes through
        /// the tolerance's own ConvertToDITolerance, so each subtype picks its own data-interface
        /// form.
        /// </summary>
        public Tolerance Tolerace
        {
            get { return _tolerace; }
            set { _tolerace = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="SegmentError"/> class.
        /// </summary>
        public SegmentError()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SegmentError"/> class.
        /// </summary>
        /// <param name="errorType">Type of the error.</param>
        /// <param name="segmentInfo">The segment info.</param>
        /// <param name="tolerance">The tolerance.</param>
        public SegmentError(ErrorType errorType, SegmentInfo segmentInfo, Tolerance tolerance)
        {
            // The DISegmentError constructor also ends here. Its casts run the data-interface
            // conversions, and a null tolerance in the source becomes null here instead of
            // throwing. The DISegmentError itself must be non-null because its members are read
            // directly.
            ErrorType = errorType;
            SegmentInfo = segmentInfo;
            Tolerace = tolerance;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SegmentError"/> class.
        /// </summary>
        /// <param name="diInfo">The di info.</param>
        public SegmentError(DISegmentError diInfo)
            : this(diInfo.ErrorType, (SegmentInfo)diInfo.SegmentInfo, (Tolerance)diInfo.Tolerace)
        {
        }
        #endregion    
    }
}
