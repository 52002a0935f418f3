/*
 * Serializable form of a measuring range, holding name, lower and upper range values, their
 * limits, unit, digit count and accuracy text as protobuf members 1 to 8. ProtoInclude tag 10 lets
 * a DIPressureRange be written and read through a DITRange reference. The implicit operators
 * convert to and from TRange and test the runtime type first, so a pressure range stays a pressure
 * range in both directions.
 */
using SOLVIZA.Module.Common;
using XmasCE.Application.Core;
using SOLVIZA.Documenting.DataInterface;
using ProtoBuf;

namespace SOLVIZA.Documenting.DataInterface
{
    [ProtoContract]
    [ProtoInclude(10, typeof(DIPressureRange))]
    public class DITRange
    {
        string _name;

        [ProtoMember(1)]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        double _lrv;

        [ProtoMember(2)]
        public double LRV
        {
            get { return _lrv; }
            set { _lrv = value; }
        }

        double _urv;

        [ProtoMember(3)]
        public double URV
        {
            get { return _urv; }
            set { _urv = value; }
        }

        /// <summary>
        /// Both limits have protected setters, so outside this class hierarchy they are set only
        /// through a constructor.
        /// </summary>
        double _lrvLimit;

        [ProtoMember(4)]
        public double LrvLimit
        {
            get { return _lrvLimit; }
            protected set { _lrvLimit = value; }
        }

        double _urvLimit;

        [ProtoMember(5)]
        public double UrvLimit
        {
            get { return _urvLimit; }
            protected set { _urvLimit = value; }
        }

        DIUnit _unit;

        [ProtoMember(6)]
        public DIUnit Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        int _digits;

        [ProtoMember(7)]
        public int Digits
        {
            get { return _digits; }
            set { _digits = value; }
        }

        string _accuracy;

        [ProtoMember(8)]
        public string Accuracy
        {
            get { return _accuracy; }
            set { _accuracy = value; }
        }

        /// <summary>
        /// Leaves every field at its default. protobuf-net creates instances through it when
        /// reading.
        /// </summary>
        public DITRange()
        {
        }

        public DITRange(string name,int digits, double lrv, double urv, double lrvLimit, double urvLimit,DIUnit unit,string accuracy)
        {
            Name = name;
            Digits = digits;
            LRV = lrv;
            URV = urv;
            LrvLimit = lrvLimit;
            UrvLimit = urvLimit;
            Unit = unit;
            Accuracy = accuracy;
        }

        /// <summary>
        /// Null maps to null. A DIPressureRange becomes a TPressureRange that carries its PType,
        /// and anything else becomes a plain TRange. Both calls pass the limits after unit and
        /// accuracy, unlike the constructor order here.
        /// </summary>
        public static implicit operator TRange(DITRange diInfo)
        {
            if (diInfo == null)
                return null;

            if (diInfo is DIPressureRange)
            {
                DIPressureRange diPressureRange = diInfo as DIPressureRange;
                return new TPressureRange(diPressureRange.Name, diPressureRange.Digits, diPressureRange.LRV, diPressureRange.URV, (PressureUnit)((Unit)diPressureRange.Unit), diPressureRange.Accuracy, diPressureRange.LrvLimit, diPressureRange.UrvLimit, 7, diPressureRange.PType);
            }

            return new TRange(diInfo.Name, diInfo.Digits, diInfo.LRV, diInfo.URV, (Unit)diInfo.Unit, diInfo.Accuracy, diInfo.LrvLimit, diInfo.UrvLimit, 7);
        }

        /// <summary>
        /// Also tests for TPressureRange first, so casting a pressure range through a base-typed
        /// reference keeps its PType.
        /// </summary>
        public static implicit operator DITRange(TRange info)
        {
            if (info == null)
                return null;

            if (info is TPressureRange)
            {
                TPressureRange pressureRange = info as TPressureRange;
                return new DIPressureRange(pressureRange.Name, pressureRange.Digits, pressureRange.LRV, pressureRange.URV, pressureRange.LrvLimit, pressureRange.UrvLimit, (DIUnit)pressureRange.Unit, pressureRange.Accuracy, pressureRange.PType);
            }

            return new DITRange(info.Name, info.Digits, info.LRV, info.URV, info.LrvLimit, info.UrvLimit, (DIUnit)info.Unit, info.Accuracy);
        }
    }
}
