/*
 * Serializable result point that adds a repeat index, a process direction and a process index to
 * DITPoint. Its concrete kinds are told apart by protobuf-net subtype tags 601 and 602. Converting
 * to the domain TResultPoint goes through the abstract ConvertToTResultPoint, so the implicit
 * operator returns the matching subclass. The reverse direction asks the TResultPoint itself
 * through ConverToDITResultPoint. Contact results also carry a switch status and an action value,
 * which is flattened to a double and its decimal count.
 */
using ProtoBuf;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Common;
namespace SOLVIZA.Documenting.DataInterface.Base
{
    [ProtoContract]
    [ProtoInclude(601, typeof(DITResultProcessPoint))]
    [ProtoInclude(602, typeof(DITResultContactPoint))]
    public abstract class DITResultPoint : DITPoint
    {
        #region Member
        private int _repeatIndex;
        private ProcessDirection _processDirection;
        private int _processIndex;
        #endregion

        #region Property
        /// <summary>
        /// Tags 1 to 3 live in this subtype's own nested message, so they do not clash with
        /// DITPoint's tags 1 and 2.
        /// </summary>
        [ProtoMember(1)]
        public int RepeatIndex
        {
            get { return _repeatIndex; }
            set { _repeatIndex = value; }
        }

        [ProtoMember(2)]
        public ProcessDirection ProcessDirection
        {
            get { return _processDirection; }
            set { _processDirection = value; }
        }

        [ProtoMember(3)]
        public int ProcessIndex
        {
            get { return _processIndex; }
            set { _processIndex = value; }
        }
        #endregion

        #region Constructor
        public DITResultPoint()
        { }

        /// <summary>
        /// The set value's Value and Decimals go to the DITPoint constructor. For example, a set
        /// value of 12.5 with 2 decimals becomes SetValue 12.5 and SetValueDecimals 2.
        /// </summary>
        public DITResultPoint(TResultPoint point)
            : base(point.SetValue.Value, point.SetValue.Decimals)
        {
            RepeatIndex = point.RepeatIndex;
            ProcessDirection = point.ProcessDirection;
            ProcessIndex = point.ProcessIndex;
        }
        #endregion

        #region operation
        /// <summary>
        /// Null maps to null; otherwise the source object chooses which DITResultPoint subclass to
        /// build.
        /// </summary>
        public static implicit operator DITResultPoint(TResultPoint point)
        {
            if (point != null)
                return point.ConverToDITResultPoint();
            else
                return null;
        }

        public static implicit operator TResultPoint(DITResultPoint diPoint)
        {
            if (diPoint != null)
                return diPoint.ConvertToTResultPoint();
            else
                return null;
        }

        /// <summary>
        /// Each concrete subclass returns its own TResultPoint kind here, and the implicit operator
        /// above relies on that dispatch.
        /// </summary>
        public abstract TResultPoint ConvertToTResultPoint();
        #endregion
    }

    [ProtoContract]
    public class DITResultContactPoint : DITResultPoint
    {
        #region Member
        private DISwitchStatus _swStatus;
        private double _actionValue;
        private int _actionValueDecimal;
        #endregion

        #region Property
        [ProtoMember(1)]
        public DISwitchStatus SwStatus
        {
            get { return _swStatus; }
            set { _swStatus = value; }
        }

        [ProtoMember(2)]
        public double ActionValue
        {
            get { return _actionValue; }
            set { _actionValue = value; }
        }

        [ProtoMember(3)]
        public int ActionValueDecimal
        {
            get { return _actionValueDecimal; }
            set { _actionValueDecimal = value; }
        }
        #endregion

        #region Constructor
        public DITResultContactPoint()
        { }

        /// <summary>
        /// The base constructor copies the set value and the process fields first. The action value
        /// is then split into its number and decimal count, in the same way as the set value.
        /// </summary>
        public DITResultContactPoint(TResultContactPoint point)
            : base(point)
        {
            SwStatus = point.SwStatus;
            ActionValue = point.ActionValue.Value;
            ActionValueDecimal = point.ActionValue.Decimals;
        }
        #endregion

        #region operation
        /// <summary>
        /// Returns a TResultContactPoint, so converting through the abstract base keeps the contact
        /// kind.
        /// </summary>
        public override TResultPoint ConvertToTResultPoint()
        {
            return new TResultContactPoint(this);
        }

        public static implicit operator TResultContactPoint(DITResultContactPoint diContactResultPoint)
        {
            return new TResultContactPoint(diContactResultPoint);
        }

        public static implicit operator DITResultContactPoint(TResultContactPoint resultPoint)
        {
            return new DITResultContactPoint(resultPoint);
        }
        #endregion
    }
}
