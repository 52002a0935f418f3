/*
 * Describes the host device for the remote link as a protobuf-net contract, plus a plain key/range
 * pair. InitialData fills every DeviceInfo field from the host singletons and the BLE service, so
 * a new instance holds only nulls and defaults until it is called. GetSystemVersion reads the
 * kernel and board versions from the registry.
 */
using SOLVIZA;
using SOLVIZA.Core.Settings;
using SOLVIZA.FieldBus.HART;
using SOLVIZA.Module;
using Microsoft.Win32;
using ProtoBuf;
using System;

namespace SOLVIZA.RemoteLink
{
    [ProtoContract]
    public class DeviceInfo
    {
        [ProtoMember(1)]
        public string Category { get; set; }

        [ProtoMember(2)]
        public string MainVersion { get; set; }

        [ProtoMember(3)]
        public string ComponentsVersion {get;set;} 

        [ProtoMember(4)]
        public string DeviceID {get;set;}
               
        [ProtoMember(5)]
        public string Model {get;set;}
        
        [ProtoMember(6)]
        public string SN { get; set; }
        
        [ProtoMember(7)]
        public string Range {get;set;} 

        [ProtoMember(8)]
        public string Name {get;set;}
        
        [ProtoMember(9)]
        public string ManufactureName {get;set;}

        [ProtoMember(10)]
        public DateTime ManufactureDate {get;set;}

        /// <summary>
        /// Takes a snapshot of the device at call time. DeviceID and SN both take the host serial
        /// number, while Range, Name and ManufactureName become empty and ManufactureDate becomes
        /// DateTime.MinValue.
        /// </summary>
        public void InitialData()
        {
            DeviceID = SOLVIZAHost.SerialNumber;
            Model = SOLVIZAHost.Model;
            Range = string.Empty;
            SN = SOLVIZAHost.SerialNumber;
            Name = "";
            ManufactureName = "";
            ManufactureDate = DateTime.MinValue;
            string editionSoft;
            string epromSoft;
            GetSystemVersion(out editionSoft, out epromSoft);
            Category = "SOLVIZA";
            MainVersion = SOLVIZAHost.AppVersion.ToString();
            // Builds a one-key JSON object text, so firmware version 2.1 gives
            // {"BleVersion":"2.1"}.
            ComponentsVersion = @"{" + string.Format("\"BleVersion\":\"{0}\"", BGM111.BLEService.Instance.FirmwareVersion) + "}";
           
        }

        /// <summary>
        /// 获取系统版本号
        /// </summary>
        private bool GetSystemVersion(out string  softVer, out string hardVer)
        {
            // Both outputs are set first so they are empty strings if a read throws; softVer may
            // already hold the kernel version when the board read fails.
            softVer = string.Empty;
            hardVer = string.Empty;
            try
            {
                //软件版本
                softVer = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Ident", "KernelVersion", "").ToString();
                //硬件版本
                hardVer = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Ident", "BoardVersion", "").ToString();
            }
            catch
            {
                // Registry.GetValue returns null when the key itself is missing, so ToString
                // throws and the method reports false instead of raising.
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// Holds a key and its range text. It is not a protobuf contract, and the constructor may store
    /// null over the empty-string field defaults.
    /// </summary>
    public class RangeInfo
    {
        public string Key {
            get {
                return _key;
            }
            set {
                _key = value;
            }
        }

        public string Range
        {
            get
            {              
                return _range;
            }
            set
            {
                _range = value;
            }
        }
        private string _key = string.Empty;
        private string _range = string.Empty;
        public RangeInfo(string key, string range)
        {
            _key = key;
            _range = range;
        }
    }
}
