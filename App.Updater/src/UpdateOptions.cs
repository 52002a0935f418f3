using System.Collections.Generic;

namespace App.Updater
{
    /// <summary>
    /// 数据更新模块配置
    /// </summary>
    public class UpdateOptions
    {
        private bool _MatchFirmware;

        /// <summary>
        /// 与firmware匹配
        /// </summary>
        public bool MatchFirmware
        {
            get { return _MatchFirmware; }
            set { _MatchFirmware = value; }
        }
        private bool _MatchHardware;

        /// <summary>
        /// 更新与硬件版本匹配的firmware
        /// </summary>
        public bool MatchHardware
        {
            get { return _MatchHardware; }
            set { _MatchHardware = value; }
        }

        private bool _ShowResult;

        /// <summary>
        /// 显示更新结果
        /// </summary>
        public bool ShowResult
        {
            get { return _ShowResult; }
            set { _ShowResult = value; }
        }

        private bool _NeedConfirm;

        /// <summary>
        /// 需要用户确认
        /// </summary>
        public bool NeedConfirm
        {
            get { return _NeedConfirm; }
            set { _NeedConfirm = value; }
        }

        /// <summary>
        /// ushort matches the 16-bit vendor and product ID fields defined by USB.
        /// </summary>
        private ushort _VID;

        /// <summary>
        /// USB混杂器的VID
        /// </summary>
        public ushort VID
        {
            get { return _VID; }
            set { _VID = value; }
        }
        private ushort _PID;

        /// <summary>
        /// USB混杂器的PID
        /// </summary>
        public ushort PID
        {
            get { return _PID; }
            set { _PID = value; }
        }

        private LanguageOption _LanguageOption;
        /// <summary>
        /// 语言设置
        /// </summary>
        public LanguageOption LanguageOption
        {
            get { return _LanguageOption; }
            set { _LanguageOption = value; }
        }
        /// <summary>
        /// Each FileOption's Mode and Path are acted on by FileOptionHelper.UpdateFileOptions.
        /// </summary>
        private List<FileOption> _FileOptions;
        /// <summary>
        /// 文件拷贝设置
        /// </summary>
        public List<FileOption> FileOptions
        {
            get { return _FileOptions; }
            set { _FileOptions = value; }
        }

        private bool _LinkStart;
        /// <summary>
        /// 是否启动硬件互联
        /// </summary>
        public bool LinkStart
        {
            get { return _LinkStart; }
            set { _LinkStart = value; }
        }

        private bool _FactoryRestore;

        /// <summary>
        /// 重置配置文件
        /// </summary>
        public bool FactoryRestore
        {
            get { return _FactoryRestore; }
            set { _FactoryRestore = value; }
        }

        /// <summary>
        /// Left null by the constructor, like the other lists.
        /// </summary>
        private List<ProfileOption> _ProfileOptions;

        /// <summary>
        /// 配置文件设置集合
        /// </summary>
        public List<ProfileOption> ProfileOptions
        {
            get { return _ProfileOptions; }
            set { _ProfileOptions = value; }
        }

        private string _SNLists;

        /// <summary>
        /// Passed to UpdateEntity.MatchSerialNumber together with each FileOption's SNListName and
        /// the device serial number.
        /// </summary>
        public string SNLists
        {
            get { return _SNLists; }
            set { _SNLists = value; }
        }


        public UpdateOptions()
        {
            // The four behaviour flags default to on, while FactoryRestore and LinkStart below
            // default to off.
            MatchFirmware = true;
            MatchHardware = true;
            ShowResult = true;
            NeedConfirm = true;
            // Default USB IDs; they are used unless a caller sets others.
            PID = 0xce;
            VID = 0x45E;
            FactoryRestore = false;
            LinkStart = false;
        }
    }
}
