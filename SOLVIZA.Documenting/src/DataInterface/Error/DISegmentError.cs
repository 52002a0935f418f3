/*
 * Serializable counterpart of SegmentError that holds an error type, a segment description and a
 * tolerance. Its constructors and implicit operators pass the nested values across, and the
 * implicit operators of those nested values turn SegmentInfo and Tolerance into the data-interface
 * types. Both operators here map null to null.
 */
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Error;
using ProtoBuf;
namespace SOLVIZA.Documenting.DataInterface.Error
{
    [ProtoContract]
    public class DISegmentError
    {
        #region Member
        /// <summary>
        /// RELATIVETOSPAN stays in place when the object is built with the parameterless
        /// constructor and no error type is supplied.
        /// </summary>
        private ErrorType _errorType = ErrorType.RELATIVETOSPAN;
        private DISegmentInfo _segmentInfo;
        private DITolerance _tolerace;
        #endregion

        #region Property
        [ProtoMember(1)]
        public ErrorType ErrorType
        {
            get { return _errorType; }
            set { _errorType = value; }
        }

        [ProtoMember(2)]
        public DISegmentInfo SegmentInfo
        {
            get { return _segmentInfo; }
            set { _segmentInfo = value; }
        }

        [ProtoMember(3)]
        public DITolerance Tolerace
        {
            get { return _tolerace; }
            set { _tolerace = value; }
        }
        #endregion

        #region Constructor
        public DISegmentError()
        { }

        public DISegmentError(ErrorType errorType, DISegmentInfo segmentInfo, DITolerance tolerance)
        {
            ErrorType = errorType;
            SegmentInfo = segmentInfo;
            Tolerace = tolerance;
        }

        /// <summary>
        /// info.Tolerace is converted by DITolerance's implicit operator. That operator returns
        /// null for a null tolerance and otherwise calls the tolerance's ConvertToDITolerance.
        /// </summary>
        public DISegmentError(SegmentError info)
            : this(info.ErrorType, info.SegmentInfo, info.Tolerace)
        { }
        #endregion

        public static implicit operator SegmentError(DISegmentError diInfo)
        {
            return diInfo == null ? null : new SegmentError(diInfo);
        }

        public static implicit operator DISegmentError(SegmentError info)
        {
            return info == null ? null : new DISegmentError(info);
        }
    }
}
