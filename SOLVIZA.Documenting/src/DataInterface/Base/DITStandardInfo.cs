/*
 * Protobuf-serialized record of the calibrator and module used as the standard: model, serial
 * number and version of each, plus the module's range and accuracy and optional sensor details. It
 * converts to and from TStandardInfo through implicit operators, so code can assign one type to
 * the other directly.
 */
using SOLVIZA.Documenting.Base;
using ProtoBuf;

namespace SOLVIZA.Documenting.DataInterface.Base
{
    /// <summary>
    /// Without SkipConstructor, deserialization goes through the public parameterless constructor.
    /// </summary>
    [ProtoContract]
    public class DITStandardInfo
    {
        public DITStandardInfo()
        {
        }

        /// <summary>
        /// This overload leaves SensorInfo null. The nine-argument overload also sets it.
        /// </summary>
        public DITStandardInfo(string calibratorModel, string calibratorSN, string calibratorVersion, string moduleModel, string moduleSN, string moduleRange, string moduleAccuracy, string moduleVersion)
        {
            CalibratorModel = calibratorModel;
            CalibratorSN = calibratorSN;
            CalibratorVersion = calibratorVersion;
            ModuleModel = moduleModel;
            ModuleSN = moduleSN;
            ModuleRange = moduleRange;
            ModuleAccuracy = moduleAccuracy;
            ModuleVersion = moduleVersion;
        }

        public DITStandardInfo(string calibratorModel, string calibratorSN, string calibratorVersion, string moduleModel, string moduleSN, string moduleRange, string moduleAccuracy, string moduleVersion, string sensorInfo)
        {
            CalibratorModel = calibratorModel;
            CalibratorSN = calibratorSN;
            CalibratorVersion = calibratorVersion;
            ModuleModel = moduleModel;
            ModuleSN = moduleSN;
            ModuleRange = moduleRange;
            ModuleAccuracy = moduleAccuracy;
            ModuleVersion = moduleVersion;
            SensorInfo = sensorInfo;
        }

        /// <summary>
        /// All nine fields are copied. info must not be null, and the implicit operator below
        /// checks that before calling here.
        /// </summary>
        public DITStandardInfo(TStandardInfo info)
        {
            CalibratorModel = info.CalibratorModel;
            CalibratorSN = info.CalibratorSN;
            CalibratorVersion = info.CalibratorVersion;
            ModuleModel = info.ModuleModel;
            ModuleSN = info.ModuleSN;
            ModuleRange = info.ModuleRange;
            ModuleAccuracy = info.ModuleAccuracy;
            ModuleVersion = info.ModuleVersion;
            SensorInfo = info.SensorInfo;
        }

        private string _calibratorModel;
        [ProtoMember(1)]
        public string CalibratorModel
        {
            get { return _calibratorModel; }
            set { _calibratorModel = value; }
        }

        private string _calibratorSN;
        [ProtoMember(2)]
        public string CalibratorSN
        {
            get { return _calibratorSN; }
            set { _calibratorSN = value; }
        }

        private string _calibratorVersion;
        [ProtoMember(3)]
        public string CalibratorVersion
        {
            get { return _calibratorVersion; }
            set { _calibratorVersion = value; }
        }

        private string _moduleModel;
        [ProtoMember(4)]
        public string ModuleModel
        {
            get { return _moduleModel; }
            set { _moduleModel = value; }
        }

        private string _moduleSN;
        [ProtoMember(5)]
        public string ModuleSN
        {
            get { return _moduleSN; }
            set { _moduleSN = value; }
        }

        private string _moduleRange;
        [ProtoMember(6)]
        public string ModuleRange
        {
            get { return _moduleRange; }
            set { _moduleRange = value; }
        }

        private string _moduleAccuracy;
        [ProtoMember(7)]
        public string ModuleAccuracy
        {
            get { return _moduleAccuracy; }
            set { _moduleAccuracy = value; }
        }

        private string _moduleVersion;
        [ProtoMember(8)]
        public string ModuleVersion
        {
            get { return _moduleVersion; }
            set { _moduleVersion = value; }
        }

        private string _sensorInfo;
        /// <summary>
        /// SensorInfo has tag 9. Data without that field reads back with SensorInfo null.
        /// </summary>
        [ProtoMember(9)]
        public string SensorInfo
        {
            get { return _sensorInfo; }
            set { _sensorInfo = value; }
        }

        /// <summary>
        /// A null TStandardInfo converts to null rather than to an empty object, and the reverse
        /// operator does the same.
        /// </summary>
        public static implicit operator DITStandardInfo(TStandardInfo info)
        {
            return info == null ? null : new DITStandardInfo(info);
        }

        public static implicit operator TStandardInfo(DITStandardInfo diInfo)
        {
            // The reverse conversion builds TStandardInfo through its constructor that takes a
            // DITStandardInfo.
            return diInfo == null ? null : new TStandardInfo(diInfo);
        }
    }
}
