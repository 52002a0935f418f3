using System;
using System.Text;

namespace SOLVIZA.Core.Platform
{
    /// <summary>
    /// The battery gauge, a Smart Battery on SMBus address 11 of "I2C2". Each value is one
    /// command of the Smart Battery Data specification, read as a little-endian word or, for the
    /// device name, as a block that starts with its length. Every Get returns false on a failed
    /// read and leaves the value 0.
    /// </summary>
    public static class SMBus
    {
        private const byte Temperature = 0x08;
        private const byte Voltage = 0x09;
        private const byte Current = 0x0A;
        private const byte RemainingCapacity = 0x0F;
        private const byte FullChargeCapacity = 0x10;
        private const byte RunTimeToEmpty = 0x11;
        private const byte AverageTimeToFull = 0x13;
        private const byte BatteryStatus = 0x16;
        private const byte CycleCount = 0x17;
        private const byte SpecificationInfo = 0x1A;
        private const byte ManufactureDate = 0x1B;
        private const byte SerialNumber = 0x1C;
        private const byte DeviceName = 0x21;

        private static readonly object syncObject = new object();
        private static bool initialized;

        private static bool ReadWord(byte command, out ushort value)
        {
            value = 0;
            lock (syncObject)
            {
                if (!initialized)
                    initialized = SMBusDriver.Initialize() == 0;
                byte[] buff = new byte[2];
                if (!initialized || SMBusDriver.Read(command, 2, ref buff) != 2)
                    return false;
                value = (ushort)(buff[0] | buff[1] << 8);
                return true;
            }
        }

        /// <summary>
        /// 温度 (°C; the gauge counts 0.1 K)
        /// </summary>
        public static bool GetTemperature(out float value)
        {
            ushort raw;
            bool ok = ReadWord(Temperature, out raw);
            value = ok ? raw / 10f - 273.15f : 0;
            return ok;
        }

        /// <summary>
        /// 电压 (mV)
        /// </summary>
        public static bool GetVoltage(out ushort value) { return ReadWord(Voltage, out value); }

        /// <summary>
        /// 电流 (mA, negative while discharging)
        /// </summary>
        public static bool GetCurrent(out short value)
        {
            ushort raw;
            bool ok = ReadWord(Current, out raw);
            value = (short)raw;
            return ok;
        }

        /// <summary>
        /// 剩余容量 (mAh)
        /// </summary>
        public static bool GetRemainingCapacity(out ushort value) { return ReadWord(RemainingCapacity, out value); }

        /// <summary>
        /// 满充容量 (mAh)
        /// </summary>
        public static bool GetFullChargeCapacity(out ushort value) { return ReadWord(FullChargeCapacity, out value); }

        /// <summary>
        /// 剩余使用时间 (min)
        /// </summary>
        public static bool GetAvailableRunTime(out ushort value) { return ReadWord(RunTimeToEmpty, out value); }

        /// <summary>
        /// 充满所需时间 (min)
        /// </summary>
        public static bool GetRemainingTimeForChargingToFull(out ushort value) { return ReadWord(AverageTimeToFull, out value); }

        public static bool GetBatteryStatus(out ushort value) { return ReadWord(BatteryStatus, out value); }

        public static bool GetCycleCount(out ushort value) { return ReadWord(CycleCount, out value); }

        public static bool GetSpecificationInfo(out ushort value) { return ReadWord(SpecificationInfo, out value); }

        public static bool GetManufactureDateData(out ushort value) { return ReadWord(ManufactureDate, out value); }

        public static bool GetSerialNumber(out ushort value) { return ReadWord(SerialNumber, out value); }

        /// <summary>
        /// The date packed as (year - 1980) * 512 + month * 32 + day; an invalid date throws.
        /// </summary>
        public static DateTime ConvertToDate(ushort value)
        {
            return new DateTime(1980 + (value >> 9), (value >> 5) & 0x0F, value & 0x1F);
        }

        public static bool GetDeviceName(out string name)
        {
            name = string.Empty;
            lock (syncObject)
            {
                if (!initialized)
                    initialized = SMBusDriver.Initialize() == 0;
                byte[] buff = new byte[33];
                if (!initialized || SMBusDriver.Read(DeviceName, (byte)buff.Length, ref buff) == 0)
                    return false;
                int length = Math.Min((int)buff[0], buff.Length - 1);
                name = Encoding.ASCII.GetString(buff, 1, length).TrimEnd('\0');
                return true;
            }
        }
    }
}
