/*
 * Abstract serializable tolerance that carries a unit. Its concrete kinds are registered as
 * protobuf-net subtypes under tags 10 to 40. Converting to the domain Tolerance dispatches through
 * the abstract ConvertToTolerance. Converting back calls ConvertToDITolerance on the Tolerance, so
 * each side picks the matching concrete type. The reading-error kind adds an accuracy stored as a
 * double and its decimal count.
 */
using ProtoBuf;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.Common;
namespace SOLVIZA.Documenting.DataInterface.Error
{
    /// <summary>
    /// Subtype tags 10, 20, 30 and 40 identify the concrete class in the stream. Renumbering one
    /// would stop existing data from reading back as the same type.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(10, typeof(DISpanErrorTolerance))]
    [ProtoInclude(20, typeof(DIReadingErrorTolerance))]
    [ProtoInclude(30, typeof(DIAbsoluteErrorTolerance))]
    [ProtoInclude(40, typeof(DIFixReadingErrorTolerance))]
    public abstract class DITolerance
    {
        #region Member
        private DIUnit _toleranceUnit;
        #endregion

        #region Property
        [ProtoMember(1)]
        public DIUnit ToleranceUnit
        {
            get { return _toleranceUnit; }
            set { _toleranceUnit = value; }
        }

        #endregion

        #region Construction
        public DITolerance()
        { }

        public DITolerance(DIUnit unit)
        {
            ToleranceUnit = unit;
        }

        /// <summary>
        /// Copies only the unit; subclasses copy their own fields after this runs.
        /// </summary>
        public DITolerance(Tolerance info)
        {
            ToleranceUnit = info.ToleranceUnit;
        }
        #endregion
        #region operator etc
        public static implicit operator Tolerance(DITolerance diInfo)
        {
            if (diInfo != null)
                return diInfo.ConvertToTolerance();
            else
                return null;
        }

        public static implicit operator DITolerance(Tolerance info)
        {
            if (info != null)
                return info.ConvertToDITolerance();
            else
                return null;
        }

        public abstract Tolerance ConvertToTolerance();
        #endregion
    }

    [ProtoContract]
    public class DIReadingErrorTolerance : DITolerance
    {
        #region Member
        private double _accuracy;
        private int _accuracyDecimals;
        #endregion

        #region Property
        [ProtoMember(1)]
        public double Accuracy
        {
            get { return _accuracy; }
            set { _accuracy = value; }
        }

        [ProtoMember(2)]
        public int AccuracyDecimals
        {
            get { return _accuracyDecimals; }
            set { _accuracyDecimals = value; }
        }
        #endregion

        #region Construction
        public DIReadingErrorTolerance()
        { }

        public DIReadingErrorTolerance(double accuracy, int accuracyDecimals, DIUnit unit)
            : base(unit)
        {
            Accuracy = accuracy;
            AccuracyDecimals = accuracyDecimals;
        }

        /// <summary>
        /// The accuracy is split into Value and Decimals, and the unit goes to the base
        /// constructor. For example, 0.25 with 2 decimals becomes Accuracy 0.25 and
        /// AccuracyDecimals 2.
        /// </summary>
        public DIReadingErrorTolerance(ReadingErrorTolerance info)
            : this(info.Accuracy.Value, info.Accuracy.Decimals, info.ToleranceUnit)
        {
        }


        #endregion

        /// <summary>
        /// Builds a ReadingErrorTolerance from this object; the base implicit operator returns that
        /// result.
        /// </summary>
        public override Tolerance ConvertToTolerance()
        {
            return new ReadingErrorTolerance(this);
        }
    }
}
