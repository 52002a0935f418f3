/*
 * Serializable form of an error specification: the divide type, the calculation type and one
 * DISegmentError per segment. Implicit operators convert to and from TError and pass null through
 * unchanged.
 */
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.Base;
using XmasCE.Application.Core;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.Common;
using ProtoBuf;

namespace SOLVIZA.Documenting.DataInterface.Error
{
    [ProtoContract]
    public class DITError
    {
        /// <summary>
        /// These defaults, Value here and Output below, hold for instances made by the
        /// parameterless constructor.
        /// </summary>
        ErrorDivideType _divideType = ErrorDivideType.Value;

        [ProtoMember(1)]
        public ErrorDivideType DivideType
        {
            get { return _divideType; }
            set { _divideType = value; }
        }

        ErrorCalType _calType = ErrorCalType.Output;

        [ProtoMember(2)]
        public ErrorCalType CalType
        {
            get { return _calType; }
            set { _calType = value; }
        }

        DISegmentError[] _errors;

        /// <summary>
        /// OverwriteList makes protobuf-net replace the array when reading instead of appending to
        /// an existing one.
        /// </summary>
        [ProtoMember(3, OverwriteList = true)]
        public DISegmentError[] Errors
        {
            get { return _errors; }
            set { _errors = value; }
        }

        public DITError()
        {

        }
        public DITError(ErrorDivideType divideType, ErrorCalType calType, DISegmentError[] errors)
        {
            DivideType = divideType;
            CalType = calType;
            Errors = errors;
        }
        /// <summary>
        /// Converts the segments one by one with a cast, so the array has exactly info.Errors.Count
        /// entries. Both info and its Errors must be non-null.
        /// </summary>
        public DITError(TError info)
        {
            DivideType = info.DivideType;
            CalType = info.CalType;
            Errors = new DISegmentError[info.Errors.Count];
            for (int i = 0; i < info.Errors.Count; i++)
                Errors[i] = (DISegmentError)info.Errors[i];
        }

        public static implicit operator TError(DITError diInfo)
        {
            if (diInfo == null)
                return null;

            return new TError(diInfo);
        }

        public static implicit operator DITError(TError info)
        {
            if (info == null)
                return null;

            return new DITError(info);
        }
    }
}
