using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ElectricBoards;
using SOLVIZA.Module;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.Resources.Themes;
using SOLVIZA.UI.Base;
using SOLVIZA.UI.Base.Channels;
using SOLVIZA.UI.Calibrator;
using SOLVIZA.UI.Setup;
using XmasCE.Application.Core;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// 004 SOLVIZA.UI.Calibrator and 020 SOLVIZA.UI.Setup, on the board stand-ins
    /// (stubs/ElectricBoards, the measure board on COM1, the source board on COM3).
    /// </summary>
    [Collection("GUI")]
    public class SetupTests
    {
        private static readonly MeasureBoardSim MeasureBoard = new MeasureBoardSim();
        private static readonly SourceBoardSim SourceBoard = new SourceBoardSim();
        private static readonly bool Started = Start();

        private static bool Start()
        {
            ThemeResourceManager.CurrentThemeName = "Dark";
            ElectricityM.Initializer();
            ElectricityS.Initializer();
            return WaitWithEvents(() => ElectricityM.IsElectricityInitializedFinish && ElectricityM.Entity.IsOnline
                && ElectricityS.IsElectricityInitializedFinish && ElectricityS.Entity.IsOnline, 20000);
        }

        private static bool WaitWithEvents(Func<bool> condition, int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return true;
        }

        [Fact]
        public void TheCalibratorScreenMeasuresWhileItSources()
        {
            Assert.True(Started);
            // As MainForm.btnCalibrator_Tapped opens it.
            ChannelManager.Entity.Mode = ManagerMode.Measure;
            using (CalibratorForm form = new CalibratorForm())
            {
                form.Show();
                ucMeasure measure = form.Controls.OfType<ucMeasure>().Single();
                ucSource source = form.Controls.OfType<ucSource>().Single();
                Assert.True(form.titleBar.Bottom <= measure.Top && measure.Top < source.Top);

                MeasureBoard.Current = 7.25f;
                // The source panel's setpoint entry sends its value so.
                Assert.True(ChannelManager.Entity.StartOutput(1, 12.5));
                Assert.Equal(12.5f, SourceBoard.Outputs.Last().Target);
                Assert.True(WaitWithEvents(() => Math.Abs(source.CurrentChannel.PV.Value - 12.5) < 1e-6
                    && Math.Abs(measure.CurrentChannel.PV.Value - 7.25) < 1e-6, 5000),
                    "measure " + measure.CurrentChannel.PV.Value + ", source " + source.CurrentChannel.PV.Value);
                form.Close();
            }
            ChannelManager.Entity.Mode = ManagerMode.Normal;
        }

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
