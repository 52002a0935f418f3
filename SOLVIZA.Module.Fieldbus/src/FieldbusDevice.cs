using System;
using System.Collections.Generic;

namespace SOLVIZA.Module.Fieldbus
{
    /// <summary>
    /// The state of a device found on the segment. Found by a search: NotInit (screen) or
    /// DeviceStatus_OffLine (SCPI); being connected: Init or Detect; Online (also read as Ready and
    /// ONLINE) once its process value reads; Connected after a SCPI connect.
    /// </summary>
    public enum DeviceStatus
    {
        NotInit = 0,
        DeviceStatus_OffLine = 1,
        Init = 2,
        Detect = 3,
        Online = 4,
        ONLINE = Online,
        Ready = Online,
        Connected = 5,
        DeviceStatus_Connected = Connected,
    }

    /// <summary>The kind of measurement of a device; names that mean the same kind are aliases.</summary>
    public enum DeviceCategory
    {
        UNKNOWN = 0,
        Pressure = 1,
        PRESSURE = Pressure,
        Instrument = Pressure,
        /// <summary>022's ucMeasureMenu names Pressure so (the same test as SearchingForm's and MainMenuForm's).</summary>
        F軟件約定 = Pressure,
        Temperature = 2,
        TEMPERATURE = Temperature,
        Sensor = Temperature,
        SingleChannelPressure = 3,
    }

    /// <summary>The kind of an entry of a device menu.</summary>
    public enum MenuCode
    {
        NONE = 0,
        Block = 1,
    }

    /// <summary>
    /// One entry of a device menu: a menu (with sub-menus), a block (with its parameters as
    /// sub-menus) or a parameter (no sub-menus).
    /// </summary>
    public class FieldbusMenu
    {
        public string strName;
        public string strLabel;
        public MenuCode emMenuCode = MenuCode.NONE;
        public List<FieldbusMenu> subMenu = new List<FieldbusMenu>();

        public FieldbusMenu()
        {
        }

        public FieldbusMenu(string name, MenuCode code)
        {
            strName = name;
            strLabel = name;
            emMenuCode = code;
        }
    }

    /// <summary>A device on the segment, as a search and a connect describe it.</summary>
    public class FieldbusDevice
    {
        public DeviceStatus deviceStatus = DeviceStatus.NotInit;
        public DeviceCategory deviceType = DeviceCategory.UNKNOWN;
        public string deviceTypeName = string.Empty;
        public string strDeviceId = string.Empty;
        public string strDevicePdTag = string.Empty;
        public string strManufacName = string.Empty;
        public string strIdentNumber = string.Empty;
        public FieldbusMenu processMenu;
        public FieldbusMenu setupMenu;
    }

    /// <summary>A HART host or slave found through the fieldbus module.</summary>
    public class HartDevice
    {
        public string strAddress;
        public string strManufacName;
        public string deviceTypeName;
        public string strDeviceId;
    }

    /// <summary>The name and category of a device type, found from its manufacturer and type ids.</summary>
    public class DeviceType
    {
        public DeviceCategory DeviceCategory { get; private set; }
        public string DeviceTypeName { get; private set; }

        public DeviceType(DeviceCategory category, string name)
        {
            DeviceCategory = category;
            DeviceTypeName = name;
        }

        /// <summary>
        /// The device type of an FF device. No type table ships with the program, so the name is
        /// the manufacturer and type ids in hex and the category is taken when the device is read.
        /// </summary>
        public static DeviceType GetHDeviceTypeById(uint manufacturerId, ushort deviceType)
        {
            return new DeviceType(DeviceCategory.UNKNOWN, string.Format("{0:X6}-{1:X4}", manufacturerId, deviceType));
        }

        /// <summary>
        /// The category of a PROFIBUS PA device from its ident number (4 hex digits). No ident
        /// table ships with the program, so it is unknown; SearchingForm asks only when the
        /// device's TRANS1_PARENT_CLASS names no category.
        /// </summary>
        public static DeviceCategory GetPaDeviceCategory(string identNumber)
        {
            return DeviceCategory.UNKNOWN;
        }
    }

    /// <summary>Manufacturer names from the manufacturer ids that devices report.</summary>
    public static class Manufacturer
    {
        /// <summary>The FF manufacturer id (6 hex digits); no name table ships, so the id is the name.</summary>
        public static string GetManufacturerName(uint manufacturerId)
        {
            return string.Format("{0:X6}", manufacturerId);
        }

        /// <summary>The PROFIBUS manufacturer id; no name table ships, so the id is the name.</summary>
        public static string GetPaManufacturerName(ushort manufacturerId)
        {
            return string.Format("{0:X4}", manufacturerId);
        }
    }
}
