/*
 * Adds the loop-power flag to the process test settings and converts both ways with
 * DITTransmitterProcessTestSettings.
 */
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Base.TestInfo;

namespace SOLVIZA.Documenting.Base.TestInfo
{
    /// <summary>
    /// Process test settings of a transmitter, with whether the calibrator powers its loop.
    /// </summary>
    public class TTransmitterProcessTestSettings : TProcessTestSettings
    {
        private bool _loopCurrent;
        public bool LoopCurrent
        {
            get { return _loopCurrent; }
            set { _loopCurrent = value; }
        }

        public TTransmitterProcessTestSettings(DITTransmitterProcessTestSettings diSetting)
            : base(diSetting)
        {
            // The base constructor reads the shared settings from the same stored object, so only
            // LoopCurrent is read here.
            LoopCurrent = diSetting.LoopCurrent;
        }

        public override DITProcessTestSettings ConvertToDITProcessTestSettings()
        {
            // The override makes a transmitter's settings store in their own form, so LoopCurrent
            // is kept.
            return new DITTransmitterProcessTestSettings(this);
        }
    }
}
