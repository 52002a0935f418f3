/*
 * Process test settings for dial gauge tests, adding a readout format and a tap flag to the shared
 * repeat, stroke, reading, dwell and interval settings. Objects can be built from single values or
 * from the data interface class, and ConvertToDITProcessTestSettings builds that data interface
 * class again, so the three form a round trip.
 */
using System;
using System.Collections.Generic;
using SOLVIZA.Module.Common;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.DataInterface.Base;

namespace SOLVIZA.Documenting.Base
{
    public class TDialGaugeProcessTestSettings : TProcessTestSettings
    {
        private ReadoutFormatType _readoutFormat = ReadoutFormatType.Value;
        public ReadoutFormatType ReadoutFormat
        {
            get { return _readoutFormat; }
            set { _readoutFormat = value; }
        }
        private Boolean _tapEnable = false;
        public Boolean TapEnable
        {
            get { return _tapEnable; }
            set { _tapEnable = value; }
        }

        public TDialGaugeProcessTestSettings(ushort repeats, Module.Common.Stroke processMode,
            ushort readingTimes, ushort dwellTimeSeconds, ushort readingIntervalSeconds, ReadoutFormatType readoutFormat,
            Boolean tapEnable, List<TPoint> testPoints)
            : base(repeats, processMode, readingTimes, dwellTimeSeconds, readingIntervalSeconds, testPoints)
        {
            this.ReadoutFormat = readoutFormat;
            this.TapEnable = tapEnable;
        }
        /// <summary>
        /// The base constructor copies the shared settings first, and only the two dial gauge
        /// fields are read here.
        /// </summary>
        public TDialGaugeProcessTestSettings(DITDialGaugeProcessTestSettings diSetting)
            : base(diSetting)
        {
            this.ReadoutFormat = diSetting.ReadoutFormat;
            this.TapEnable = diSetting.TapEnable;
        }
        /// <summary>
        /// Returns the dial gauge data interface type, so callers that hold the base settings type
        /// keep the readout format and tap flag when they convert.
        /// </summary>
        public override DITProcessTestSettings ConvertToDITProcessTestSettings()
        {
            return new DITDialGaugeProcessTestSettings(this);
        }
    }
}
