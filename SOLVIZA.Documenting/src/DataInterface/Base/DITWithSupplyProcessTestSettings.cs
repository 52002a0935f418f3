/*
 * Holds process test settings that also record the supply used while running: its type, its value
 * and whether loop power comes from the source, serialized with protobuf-net. Shared settings such
 * as repeats, stroke mode, reading timing and test points go to DITProcessTestSettings.
 * ConvetToTProcessTestSettings turns the object back into TWithSupplyProcessTestSettings.
 */
using System;
using System.Collections.Generic;

using ProtoBuf;

using SOLVIZA.Module.Functions;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Base.TestInfo;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Base.TestInfo;
using SOLVIZA.Documenting.DataInterface.XFerFunction;

namespace SOLVIZA.Documenting.DataInterface.Base
{
    [ProtoContractAttribute]
    public class DITWithSupplyProcessTestSettings : DITProcessTestSettings
    {
        private SupplyType _runningSupplyType;
        /// <summary>
        /// Tags 1 to 3 number only this class's own members; the base class's members are numbered
        /// in its own contract.
        /// </summary>
        [ProtoMember(1)]
        public SupplyType RunningSupplyType
        {
            get { return _runningSupplyType; }
            set { _runningSupplyType = value; }
        }

        private Double _runningSupplyValue;
        [ProtoMember(2)]
        public Double RunningSupplyValue
        {
            get { return _runningSupplyValue; }
            set { _runningSupplyValue = value; }
        }

        private Boolean _eSourceLoopPower;
        [ProtoMember(3)]
        public Boolean ESourceLoopPower
        {
            get { return _eSourceLoopPower; }
            set { _eSourceLoopPower = value; }
        }

        public DITWithSupplyProcessTestSettings() { }

        /// <summary>
        /// The supply values are set after the base constructor has stored the common settings and
        /// test points.
        /// </summary>
        public DITWithSupplyProcessTestSettings(UInt16 repeats, DIStroke processMode, UInt16 readingTimes,
            UInt16 dwellTimeSeconds, UInt16 readingIntervalSeconds, List<DITPoint> testPoints, SupplyType supplyType, Double supplyValue, Boolean eSourceLoop)
            : base(repeats, processMode, readingTimes,
             dwellTimeSeconds, readingIntervalSeconds, testPoints)
        {
            RunningSupplyType = supplyType;
            RunningSupplyValue = supplyValue;
            ESourceLoopPower = eSourceLoop;
        }

        public DITWithSupplyProcessTestSettings(TWithSupplyProcessTestSettings settings)
            : base(settings)
        {
            RunningSupplyType = settings.RunningSupplyType;
            RunningSupplyValue = settings.RunningSupplyValue;
            ESourceLoopPower = settings.ESourceLoopPower;
        }

        /// <summary>
        /// Returns the supply-aware subtype so that the three supply fields survive the conversion.
        /// </summary>
        public override TProcessTestSettings ConvetToTProcessTestSettings()
        {
            return new TWithSupplyProcessTestSettings(this);
        }
    }
}
