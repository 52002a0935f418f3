/*
 * Serializable form of a pressure range. It adds the pressure type as its own protobuf member 1 on
 * top of the DITRange fields and converts to and from TPressureRange through implicit operators.
 */
using SOLVIZA.Module.Common;
using XmasCE.Application.Core;
using SOLVIZA.Documenting.DataInterface;
using ProtoBuf;

namespace SOLVIZA.Documenting.DataInterface
{
    [ProtoContract]
    public class DIPressureRange : DITRange
    {
        private PressureType _pType;
        [ProtoMember(1)]
        public PressureType PType
        {
            get { return _pType; }
            set { _pType = value; }
        }

        public DIPressureRange()
            : base()
        {
        }
        public DIPressureRange(string name, int digits, double lrv, double urv, double lrvLimit, double urvLimit, 
            DIUnit unit, string accuracy,PressureType ptype)
            : base(name, digits, lrv, urv, lrvLimit, urvLimit, unit, accuracy)
        {
            PType = ptype;
        }

        /// <summary>
        /// TPressureRange takes unit and accuracy before the two limits, the reverse of this
        /// class's constructor. Keep that order when editing. The unit passes through Unit before
        /// it becomes a PressureUnit.
        /// </summary>
        public static implicit operator TPressureRange(DIPressureRange diInfo)
        {
            return new TPressureRange(diInfo.Name, diInfo.Digits, diInfo.LRV, diInfo.URV, (PressureUnit)((Unit)diInfo.Unit), diInfo.Accuracy, diInfo.LrvLimit, diInfo.UrvLimit, 7, diInfo.PType);
        }

        public static implicit operator DIPressureRange(TPressureRange info)
        {
            return new DIPressureRange(info.Name, info.Digits, info.LRV, info.URV, info.LrvLimit, info.UrvLimit, (DIUnit)info.Unit, info.Accuracy, info.PType);
        }
    }
}
