/*
 * Core classes are run against a native device stub loaded through P/Invoke. Tests call Sim_Reset
 * and then place bytes at an I2C slave address and register for the battery gauge and barometer
 * code to read. Persistence of settings is checked by reading them back in a fresh AppDomain. The
 * statistics tests feed known sample sequences into SampledData and check the window's count,
 * extremes, sum and average.
 */
using System;
using System.Runtime.InteropServices;
using System.Linq;
using SOLVIZA.Core.Module;
using SOLVIZA.Core.Platform.BMP;
using SOLVIZA.Core.Power;
using SOLVIZA.Core.Settings;
using SOLVIZA.Core.Stability;
using XmasCE.Application.Core;
using XmasCE.SensorLib;
using XmasCE.SensorLib.DataAccess;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// SOLVIZA.Core on the device stand-in (stubs/TdxAllLibraries): the readings are set on its
    /// registers and the Core classes compute from them.
    /// </summary>
    public class CoreTests
    {
        [DllImport("TdxAllLibrariesDll.dll")]
        private static extern void Sim_Reset();

        [DllImport("TdxAllLibrariesDll.dll")]
        private static extern void Sim_SetI2c(uint slave, uint reg, byte[] data, uint count);

        /// <summary>
        /// Writes a 16-bit value to the gauge at slave 0x0B as two bytes in BitConverter's order,
        /// which is little-endian on x86.
        /// </summary>
        private static void SetBatteryWord(uint command, ushort value)
        {
            Sim_SetI2c(0x0B, command, BitConverter.GetBytes(value), 2);
        }

        /// <summary>
        /// Runs the action in a new application domain, where every static class starts afresh,
        /// as after a restart of the program.
        /// </summary>
        private static object InNewDomain(CrossAppDomainDelegate action)
        {
            // The new domain reuses the current setup information, so it loads the same
            // assemblies. The action cannot return a value across domains, so it leaves its result
            // in the "result" data slot, which is read before the domain is unloaded.
            AppDomain domain = AppDomain.CreateDomain("restart", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(action);
                return domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void SettingsAreReadBackAfterARestart()
        {
            // A fresh GUID makes sure a Tag left over from an earlier run can't pass the check.
            string tag = Guid.NewGuid().ToString("N");
            AppDomain.CurrentDomain.SetData("tag", tag);
            SystemSettings.TempUnitID = TemperatureUnit.F.Id;
            SOLVIZAHost.Tag = tag;

            // The callback reads only statics, which in the new domain start afresh, and reports
            // them as "TempUnitID Tag".
            object read = InNewDomain(() => AppDomain.CurrentDomain.SetData("result",
                SystemSettings.TempUnitID + " " + SOLVIZAHost.Tag));

            Assert.Equal(TemperatureUnit.F.Id + " " + tag, read);
        }

        [Fact]
        public void BatteryStatusComesFromTheGauge()
        {
            Sim_Reset();
            SetBatteryWord(0x0F, 1500);   // remaining capacity, mAh
            SetBatteryWord(0x10, 2000);   // full charge capacity, mAh
            SetBatteryWord(0x09, 3250);   // voltage, mV
            SetBatteryWord(0x0A, unchecked((ushort)-420));   // current, mA
            SetBatteryWord(0x08, 2982);   // temperature, 0.1 K
            SetBatteryWord(0x16, 0x0040); // status: discharging

            Assert.True(PowerManager.InitializeBatteryInfo());
            BatteryStatusInfo info = PowerManager.BatteryInfo;
            // 1500 of 2000 mAh remaining gives 75 %.
            Assert.Equal(75, info.LifePercent);
            Assert.Equal(-420, info.Current);
            // 2982 in units of 0.1 K is 298.2 K, which is 298.2 - 273.15 = 25.05 °C.
            Assert.Equal(25.05f, info.Temperature, 2);
            Assert.False(info.IsCharging);
            Assert.False(PowerManager.IsBatteryLowPower(info));
            // 3.25 V is at or below the 3.30 V shutdown limit.
            Assert.True(PowerManager.IsBatteryShutDownLimit(info));

            // 799 of 2000 mAh is just under 40 %, which counts as low power, and 3.8 V is above
            // the shutdown limit.
            SetBatteryWord(0x0F, 799);
            SetBatteryWord(0x09, 3800);
            Assert.True(PowerManager.InitializeBatteryInfo());
            Assert.True(PowerManager.IsBatteryLowPower(info));
            Assert.False(PowerManager.IsBatteryShutDownLimit(info));
        }

        [Fact]
        public void BarometerCompensatesTheRawReadings()
        {
            Sim_Reset();
            Sim_SetI2c(0x76, 0x00, new byte[] { 0x50 }, 1);
            // Trimming coefficients T1 27037, T2 19002, T3 -10, P1 1208, P2 -2045, P3 35, P4 1,
            // P5 19712, P6 24219, P7 3, P8 -6, P9 15854, P10 15, P11 -60.
            Sim_SetI2c(0x76, 0x31, new byte[] { 0x9D, 0x69, 0x3A, 0x4A, 0xF6, 0xB8, 0x04, 0x03, 0xF8, 0x23, 0x01,
                0x00, 0x4D, 0x9B, 0x5E, 0x03, 0xFA, 0xEE, 0x3D, 0x0F, 0xC4 }, 21);
            // Raw pressure 4400000 and raw temperature 8400000.
            Sim_SetI2c(0x76, 0x04, new byte[] { 0x80, 0x23, 0x43, 0x80, 0x2C, 0x80 }, 6);

            // Initialize is called after the registers are loaded, so it reads the coefficients
            // set above.
            BMP388.Initialize();
            float raw, produce, multi, offset, atm, temperature;
            Assert.True(BMP388.ReadValue(out raw, out produce, out multi, out offset, out atm, out temperature));

            // Both results are compared to 3 decimal places.
            Assert.Equal(100.955, raw, 3);
            Assert.Equal(26.088, temperature, 3);
            // The EEPROM is blank, so no calibration stage changes the reading.
            Assert.Equal(raw, atm);
        }

        [Fact]
        public void StatisticsFollowTheLastSamples()
        {
            // The buffer holds 10 samples and the statistics window covers 5. After adding 1 to
            // 13, the window holds 9 to 13: sum 55, average 11.
            SampledData data = new SampledData(10);
            data.Statistics = SampledData.CreateStatistics(data, 5);
            for (int i = 1; i <= 13; i++)
                data.Add(i);

            StatisticInfo info = data.Statistics.StatisticInfo;
            Assert.Equal(5, info.Count);
            Assert.Equal(9, info.Min);
            Assert.Equal(13, info.Max);
            Assert.Equal(55, info.Sum);
            Assert.Equal(11, info.Average);

            data.Statistics.UpdateStatisticInfo(4, 2);
            Assert.True(data.Statistics.StatisticInfo.IsStabled());
            data.Statistics.UpdateStatisticInfo(3.9, 2);
            Assert.False(data.Statistics.StatisticInfo.IsStabled());
        }

        [Fact]
        public void ClearedSamplesLeaveNoStatistics()
        {
            SampledData data = new SampledData(10);
            data.Statistics = SampledData.CreateStatistics(data, 5);
            // After 1 to 10 the window holds 6 to 10, whose sum is 40.
            for (int i = 1; i <= 10; i++)
                data.Add(i);
            Assert.Equal(40, data.Statistics.StatisticInfo.Sum);

            data.Clear();
            // Clearing the samples leaves an empty window, whose sum is NaN and not 0.
            Assert.True(double.IsNaN(data.Statistics.StatisticInfo.Sum));
        }

        [Fact]
        public void LongWindowsAreKeptInSegments()
        {
            // A 2000-sample buffer fed 2500 values wraps around. The average of 1301 to 2500 is
            // (1301 + 2500) / 2 = 1900.5.
            SampledData data = new SampledData(2000);
            data.Statistics = SampledData.CreateStatistics(data, 1200);
            for (int i = 1; i <= 2500; i++)
                data.Add(i);

            // The last 1200 samples, 1301 to 2500, across the buffer's wrap.
            StatisticInfo info = data.Statistics.StatisticInfo;
            Assert.Equal(1200, info.Count);
            Assert.Equal(1301, info.Min);
            Assert.Equal(2500, info.Max);
            Assert.Equal(1900.5, info.Average);

            // A single NaN sample makes the window's sum NaN.
            data.Add(double.NaN);
            Assert.True(double.IsNaN(data.Statistics.StatisticInfo.Sum));
        }

        [Fact]
        public void TheExternalSerialPortStartsWithOneStopBit()
        {
            // A new profile has no StopBits: a port can't be opened with StopBits.None.
            Assert.Equal(System.IO.Ports.StopBits.One, SerialClientConfig.StopBits);
        }

        [Fact]
        public void TheSensorTableIsSeededWithTheUserRTDs()
        {
            // The sensor library is initialized first, and the seeded table must hold a record
            // named Pt100_385.
            SensorInfosMgr.InitializeSensorLib();
            TemperatureSensorInfo record = TableUUTSensor.GetSensorInfo(new SearchCondition())
                .First(info => info.Name == "Pt100_385");

            // IEC 60751: a Pt100 (α 0.00385) reads 138.5055 Ω at 100 °C and 18.5201 Ω at -200 °C.
            XmasCE.Formulae.Temperature.TemperatureSensor sensor = SensorInfosMgr.GetSensor(record);
            Assert.Equal(138.5055, sensor.ConvertToElectrical(100), 4);
            Assert.Equal(18.5201, sensor.ConvertToElectrical(-200), 4);
            Assert.Equal("Pt100_385", SensorInfosMgr.GetSensorShowStr(sensor));
        }
    }
}
