using System;
using System.IO;
using SOLVIZA.Module;
using SOLVIZA.Module.Common;
using SOLVIZA.UI.Setup;
using XmasCE.Application.Core;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>020 SOLVIZA.UI.Setup.</summary>
    public class SetupTests
    {
        [Fact]
        public void CalibrationRecordManager_KeepsTheRecordOfASavedCalibration()
        {
            DateTime time = new DateTime(2026, 12, 18, 12, 30, 5);
            CalibrationItemInfo item = new CalibrationItemInfo(null, 3, "(0~25)mA", ElectricUnit.mA, 1, new double[] { 0.1, 10, 20 });
            CalibrationData data = new CalibrationData(3, 70, 3, new float[] { 0.1f, 10f, 20f }, new float[] { 0.1002f, 10.003f, 19.998f }, time);

            CalibrationRecordManager.SaveElectricSCaliRecord(CalibrationRole.User, item, data);

            string file = Path.Combine(CalibrationRecordManager.ElectricSCaliRecordFolder, "3_20261218123005.txt");
            string[] lines = File.ReadAllLines(file);
            File.Delete(file);
            Assert.Equal(3, lines.Length);
            // RecordDisplayForm shows field 0 and field 5 of each line.
            string[] fields = lines[2].Split(' ');
            Assert.Equal("2026-12-18", fields[0]);
            Assert.Equal("19.998", fields[5]);
            Assert.Equal("20", fields[4]);
        }
    }
}
