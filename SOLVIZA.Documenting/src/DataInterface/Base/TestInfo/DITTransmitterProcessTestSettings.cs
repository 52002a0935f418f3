/*
 * Adds a loop-current flag to the common process test settings and serializes it with
 * protobuf-net. Both non-default constructors let DITProcessTestSettings store the shared settings
 * first and then set the flag. ConvetToTProcessTestSettings passes the object to
 * TTransmitterProcessTestSettings to get the domain type back.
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

namespace SOLVIZA.Documenting.DataInterface.Base.TestInfo
{
    [ProtoContractAttribute]
    public class DITTransmitterProcessTestSettings : DITProcessTestSettings
    {

        private Boolean _loopCurrent;
        /// <summary>
        /// Tag 1 belongs to this class's own contract, separate from the tags inside
        /// DITProcessTestSettings.
        /// </summary>
        [ProtoMemberAttribute(1)]
        public Boolean LoopCurrent
        {
            get { return _loopCurrent; }
            set { _loopCurrent = value; }
        }

        public DITTransmitterProcessTestSettings() { }

        public DITTransmitterProcessTestSettings(UInt16 repeats, DIStroke processMode, UInt16 readingTimes,
            UInt16 dwellTimeSeconds, UInt16 readingIntervalSeconds, List<DITPoint> testPoints, Boolean loopCurrent)
            : base( repeats, processMode, readingTimes,
             dwellTimeSeconds, readingIntervalSeconds, testPoints)
        {
            LoopCurrent = loopCurrent;
        }

        public DITTransmitterProcessTestSettings(TTransmitterProcessTestSettings settings)
            : base( settings)
        {
            LoopCurrent = settings.LoopCurrent;
        }

        /// <summary>
        /// Returns the transmitter subtype so that LoopCurrent is carried over.
        /// </summary>
        public override TProcessTestSettings ConvetToTProcessTestSettings()
        {
            return new TTransmitterProcessTestSettings(this);

        }
    }
}
