/*
 * Storage form of a pressure dial gauge. It extends the pressure instrument record with a scale
 * division stored under this type's protobuf tag 1. It is built from explicit fields or from a
 * PressureDialGauge, and ConvertToInstrument rebuilds the domain gauge, so the scale division
 * travels in both directions.
 */
using System;
using ProtoBuf;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Instruments;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.Search;

namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    [ProtoContract]
    public class DIPressureDialGauge : DIPressureInstrument
    {
        /// <summary>
        /// Zero is kept when no scale division is supplied, which matches the domain gauge's
        /// default.
        /// </summary>
        private double _scaleDivision = 0d;
        [ProtoMember(1)]
        public double ScaleDivision
        {
            get { return _scaleDivision; }
            set{ _scaleDivision = value; }
        }

        /// <summary>
        /// Parameterless constructor used by the serializer before it fills members.
        /// </summary>
        public DIPressureDialGauge()
        { }

        public DIPressureDialGauge(Guid id, String name, String sn, String note, String owner, String location, String model, CreationFlag creationFlag, InstrumentCategory category,
                                    DITRange input, DITRange output, DIXferFunction xferFunction, DITError error, DITTestInfo testInfo, Guid groupID, int resultCount,
                                    DITaskFuzzySearchKey searchKey, DateTime createTime, DateTime updateTime, DIPressureType pType, double scaleDivision)
            : base(id, name, sn, note, owner, location, model, creationFlag, category, input, output, xferFunction, error, testInfo, groupID, resultCount, searchKey, createTime, updateTime, pType)
        {
            ScaleDivision = scaleDivision;
        }

        public DIPressureDialGauge(SOLVIZA.Documenting.Instruments.PressureDialGauge instrument)
            : base(instrument)
        {
            ScaleDivision = instrument.ScaleDivision;
        }

        public override Instrument ConvertToInstrument()
        {          
            return new PressureDialGauge(this);
        }
    }
}
