/*
 * Holds an instrument's test options: whether indication is enabled and the process test settings.
 * The one-argument constructor enables indication by default. A third constructor copies both
 * fields from a stored data-interface record.
 */
using XmasCE.Application.Core;
using SOLVIZA.Documenting.DataInterface.Base;

namespace SOLVIZA.Documenting.Base
{
    public class TTestInfo
    {
        private bool _indicationEnable;
        public bool IndicationEnable
        {
            get { return _indicationEnable; }
            set { _indicationEnable = value; }
        }
        private TProcessTestSettings _processSetting;
        public TProcessTestSettings ProcessSetting
        {
            get { return _processSetting; }
            set { _processSetting = value; }
        }

        public TTestInfo(TProcessTestSettings processSetting)
            : this(true, processSetting)
        { }

        public TTestInfo(bool indicationEnable, TProcessTestSettings processSetting)
        {
            IndicationEnable = indicationEnable;
            ProcessSetting = processSetting;
        }

        public TTestInfo(DITTestInfo diInfo)
        {
            IndicationEnable = diInfo.IndicationEnable;
            ProcessSetting = diInfo.ProcessSetting;
        }
    }
}
