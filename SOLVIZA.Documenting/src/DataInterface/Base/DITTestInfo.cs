/*
 * Protobuf-serialized test settings: whether indication is enabled and the process test settings.
 * Implicit operators convert to and from TTestInfo and map null to null.
 */
using SOLVIZA.Documenting.Base;
using ProtoBuf;

namespace SOLVIZA.Documenting.DataInterface.Base
{
    [ProtoContract]
    public class DITTestInfo
    {
        public DITTestInfo()
        {
        }

        public DITTestInfo(bool indicationEnable, DITProcessTestSettings processSetting)
        {
            IndicationEnable = indicationEnable;
            ProcessSetting = processSetting;
        }

        public DITTestInfo(TTestInfo info)
        {
            IndicationEnable = info.IndicationEnable;
            // The cast to DITProcessTestSettings relies on a conversion defined by those settings
            // types.
            ProcessSetting = (DITProcessTestSettings)info.ProcessSetting;
        }

        private bool _indicationEnable;
        [ProtoMember(1)]
        public bool IndicationEnable
        {
            get { return _indicationEnable; }
            set { _indicationEnable = value; }
        }

        private DITProcessTestSettings _processSetting;
        /// <summary>
        /// This class uses tags 1 and 3 only. Both must keep their numbers for stored data to read
        /// back.
        /// </summary>
        [ProtoMember(3)]
        public DITProcessTestSettings ProcessSetting
        {
            get { return _processSetting; }
            set { _processSetting = value; }
        }

        /// <summary>
        /// A null TTestInfo gives null, so the constructor below never receives null through this
        /// operator.
        /// </summary>
        public static implicit operator DITTestInfo(TTestInfo info)
        {
            return info == null ? null : new DITTestInfo(info);
        }

        public static implicit operator TTestInfo(DITTestInfo diInfo)
        {
            return diInfo == null ? null : new TTestInfo(diInfo);
        }
    }
}
