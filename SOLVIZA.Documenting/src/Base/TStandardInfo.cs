/*
 * Describes the reference standard used in a test: the host calibrator's model, serial and
 * application version, plus the model, serial, range, accuracy, version and extra sensor text of
 * the channel or module that did the measuring. GetStandard builds it from a live channel and
 * picks the fields by channel type. Another constructor restores it from a stored data-interface
 * record.
 */
using System;
using SOLVIZA.Core.Settings;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Pressure;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Documenting.DataInterface.Base;

namespace SOLVIZA.Documenting.Base
{
    public class TStandardInfo
    {
        private String _calibratorModel;
        public String CalibratorModel
        {
            get { return _calibratorModel; }
            set { _calibratorModel = value; }
        }
        private String _calibratorSN;
        public String CalibratorSN
        {
            get { return _calibratorSN; }
            set { _calibratorSN = value; }
        }
        private String _calibratorVersion;
        public String CalibratorVersion
        {
            get { return _calibratorVersion; }
            set { _calibratorVersion = value; }
        }
        private String _moduleModel;
        public String ModuleModel
        {
            get { return _moduleModel; }
            set { _moduleModel = value; }
        }
        private String _moduleSN;
        public String ModuleSN
        {
            get { return _moduleSN; }
            set { _moduleSN = value; }
        }
        private String _moduleRange;
        public String ModuleRange
        {
            get { return _moduleRange; }
            set { _moduleRange = value; }
        }
        private String _moduleAccuracy;
        public String ModuleAccuracy
        {
            get { return _moduleAccuracy; }
            set { _moduleAccuracy = value; }
        }
        private String _moduleVersion;
        public String ModuleVersion
        {
            get { return _moduleVersion; }
            set { _moduleVersion = value; }
        }
        private String _sensorInfo;
        public String SensorInfo
        {
            get { return _sensorInfo; }
            set { _sensorInfo = value; }
        }

        public TStandardInfo(String calibratorModel, String calibratorSN, String calibratorVersion, String moduleModel, String moduleSN, String moduleRange, String moduleAccuracy, String moduleVersion, String sensorInfo)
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
        /// Returns null for a null channel. The type checks run in order, so a pressure module is
        /// matched before the general BaseChannel case. Any other channel uses its name, its range
        /// text and its range accuracy.
        /// </summary>
        public static TStandardInfo GetStandard(IChannel channel, Object info)
        {
            TStandardInfo ret = null;
            if (channel != null)
            {
                if (channel is PressureModule)
                {
                    PressureModule pm = channel as PressureModule;
                    // A pressure module fills every module field from the module itself and leaves
                    // the sensor text empty.
                    ret = new TStandardInfo(SOLVIZAHost.Model, SOLVIZAHost.SerialNumber, SOLVIZAHost.AppVersion.ToString(),
                            pm.Model.ToString(), pm.SN, pm.RangeText, pm.Accuracy.ToString(), pm.HWVersion.ToString(), String.Empty);
                }
                else if (channel is BaseChannel)
                {
                    BaseChannel moCha = channel as BaseChannel;
                    // For a BaseChannel, the task name fills the model field, and the serial,
                    // accuracy and version are left empty. info is cast to String for the sensor
                    // text, so it must be a string or null, or the cast throws
                    // InvalidCastException. Channels named HART, FF H1 or PA report their item
                    // text in the range field instead of their range text.
                    ret = new TStandardInfo(SOLVIZAHost.Model, SOLVIZAHost.SerialNumber, SOLVIZAHost.AppVersion.ToString(),
                            moCha.TaskName, "", (moCha.Name == "HART" || moCha.Name == "FF H1" || moCha.Name=="PA")?moCha.ItemText:moCha.RangeText, "", "", (String)info);
                }
                else
                    ret = new TStandardInfo(SOLVIZAHost.Model, SOLVIZAHost.SerialNumber, SOLVIZAHost.AppVersion.ToString(),
                            channel.Name, "", channel.Range.RangeText, channel.Range.Accuracy, "", String.Empty);
            }
            
            return ret;
        }


        /// <summary>
        /// Restores every field except SensorInfo, which stays null after this constructor.
        /// </summary>
        public TStandardInfo(DITStandardInfo diInfo)
        {
            CalibratorModel = diInfo.CalibratorModel;
            CalibratorSN = diInfo.CalibratorSN;
            CalibratorVersion = diInfo.CalibratorVersion;
            ModuleModel = diInfo.ModuleModel;
            ModuleSN = diInfo.ModuleSN;
            ModuleRange = diInfo.ModuleRange;
            ModuleAccuracy = diInfo.ModuleAccuracy;
            ModuleVersion = diInfo.ModuleVersion;
        }
    }
}
