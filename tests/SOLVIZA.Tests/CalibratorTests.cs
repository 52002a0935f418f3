/*
 * These tests drive the calibrator's measure and source modules against simulated boards that are
 * created and started once for the whole class by the static initializers. Tests that use the
 * boards first assert Started, and its message carries the module statuses. The ramp tests load
 * the huge-span voltage output, give it a slope config and watch the channel's PV follow the ramp.
 * Other tests read a simulated current through a scale, drive a range dialog and the source
 * panel's auto-step strip by taps and typing, and paint a saved snapshot. Shared settings such as
 * the scale config, the source channel type and the manager mode are put back in finally blocks,
 * so later tests in the "GUI" collection find them as they were.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ElectricBoards;
using SOLVIZA.Core;
using SOLVIZA.Core.DataManager;
using SOLVIZA.Core.Settings;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.Module.Functions;
using SOLVIZA.Module.Output;
using SOLVIZA.Resources.Themes;
using SOLVIZA.UI.Base;
using SOLVIZA.UI.Base.Channels;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.UI.Snapshot;
using SOLVIZA.Windows.Forms;
using XmasCE.Application.Core;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// The calibrator's jobs on the board stand-ins: the source's ramp and auto step, a range
    /// entered, a scaled measurement, and a snapshot listed and shown in Data.
    /// </summary>
    [Collection("GUI")]
    public class CalibratorTests
    {
        /// <summary>
        /// Static initializers run in textual order, so both board simulators exist before Start
        /// brings the modules up.
        /// </summary>
        private static readonly MeasureBoardSim MeasureBoard = new MeasureBoardSim();
        private static readonly SourceBoardSim SourceBoard = new SourceBoardSim();
        /// <summary>
        /// Computed once, the first time the class is used: true only if both modules report
        /// initialized and online within 20000 ms.
        /// </summary>
        private static readonly bool Started = Start();

        /// <summary>
        /// Forces the saved channel type to Current before initializing, starts the measure module
        /// and then the source module, and polls their finished and online flags instead of
        /// returning straight away.
        /// </summary>
        private static bool Start()
        {
            ThemeResourceManager.CurrentThemeName = "Dark";
            // The board starts on the channel saved last (a HART test before may have saved HART).
            SOLVIZA.Module.ElectricM.Channels.EMChannelProfile.ChannelType = FunctionType.Current;
            ElectricityM.Initializer();
            ElectricityS.Initializer();
            return SourceBoardTests.WaitFor(() => ElectricityM.IsElectricityInitializedFinish && ElectricityM.Entity.IsOnline
                && ElectricityS.IsElectricityInitializedFinish && ElectricityS.Entity.IsOnline, 20000);
        }

        /// <summary>
        /// Uses SourceBoardTests' polling helper, so both test classes wait and time out in the
        /// same way.
        /// </summary>
        private static bool WaitFor(Func<bool> condition, int milliseconds)
        {
            return SourceBoardTests.WaitFor(condition, milliseconds);
        }

        /// <summary>
        /// Reads a private instance field by reflection. A misspelt name makes GetField return
        /// null, and the test then fails with a NullReferenceException instead of an assertion
        /// message.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Loads the huge-span voltage channel, casts its output manager to the slope kind and
        /// applies the config. It returns only once the manager reports SlopeRunning, so each
        /// caller starts from a live ramp.
        /// </summary>
        private static OutputManagerWithSlope LoadRamp(SlopeConfig config)
        {
            Assert.True(Started, "EM " + ElectricityM.Entity.ModuleStatus + ", ES " + ElectricityS.Entity.ModuleStatus);
            Assert.True(ElectricityS.Entity.LoadChannel(FunctionType.ElectricS_HugeSpanVoltage));
            var manager = (OutputManagerWithSlope)ElectricityS.Entity.CurrentChannel.OutputManagerEntity;
            Assert.True(manager.SetSlopeParams(config));
            Assert.Equal(OutputType.SlopeRunning, manager.Type);
            return manager;
        }

        [Fact]
        public void ARampRisesToItsUpperValueAndWaitsAtTheEndOfItsCyclesUntilStopped()
        {
            // One cycle of 1 s at 0 V, a 2 s rise to 2 V, 1 s at the top and a 1 s fall. Halfway
            // up the rise PV is near 1 V, which the 0.5 to 1.5 window catches.
            OutputManagerWithSlope manager = LoadRamp(new SlopeConfig { CycleTime = 1, Lower = 0, Upper = 2, UnitID = ElectricUnit.V.Id, LowerDwellTime = 1, RiseTime = 2, UpperDwellTime = 1, FallTime = 1 });
            TVar pv = ElectricityS.Entity.CurrentChannel.PV;
            Assert.True(WaitFor(() => pv.Value > 0.5 && pv.Value < 1.5, 4000), "rising " + pv.Value);
            // Exact equality is used here, so PV has to reach the upper value itself and not just
            // come close.
            Assert.True(WaitFor(() => pv.Value == 2, 4000), "upper " + pv.Value);
            // Its one cycle done, the board leaves the output at the lower value and the ramp waits.
            Assert.True(WaitFor(() => manager.Type == OutputType.SlopePause, 5000), manager.Type.ToString());
            Assert.True(WaitFor(() => pv.Value == 0, 2000), "lower " + pv.Value);
            // StopSlope must succeed from the paused state and leave the manager in plain Normal
            // output.
            Assert.True(manager.StopSlope());
            Assert.Equal(OutputType.Normal, manager.Type);
        }

        [Fact]
        public void AnotherItemPickedStopsTheRampOnTheBoard()
        {
            // The 60 s rise and fall keep the ramp running well past the point where the test
            // changes channel.
            OutputManagerWithSlope manager = LoadRamp(new SlopeConfig { CycleTime = 0, Lower = 0, Upper = 10, UnitID = ElectricUnit.V.Id, LowerDwellTime = 1, RiseTime = 60, UpperDwellTime = 1, FallTime = 60 });
            TVar pv = ElectricityS.Entity.CurrentChannel.PV;
            Assert.True(WaitFor(() => pv.Value > 0, 4000), "rising " + pv.Value);
            // Picking another item has to end the ramp on both sides: the manager drops to Normal
            // at once, and the board's live data reports a Normal source within 2 s.
            Assert.True(ElectricityS.Entity.LoadChannel(FunctionType.ElectricS_Current));
            Assert.Equal(OutputType.Normal, manager.Type);
            Assert.True(WaitFor(() => ElectricityS.Entity.LiveData.SourceType == SourceType.Normal, 2000));
        }

        [Fact]
        public void AScaledMeasurementIsShownInTheScalesUnit()
        {
            Assert.True(Started, "EM " + ElectricityM.Entity.ModuleStatus);
            // The simulated reading is set before the channel loads. Scaled 4~20 mA onto 0~100, 6
            // mA gives (6 - 4) / (20 - 4) * 100 = 12.5, the value waited for below.
            MeasureBoard.Current = 6;
            Assert.True(ElectricityM.Entity.LoadChannel(FunctionType.Current));
            var channel = ElectricityM.Entity.CurrentChannel;
            // The channel's own scale is kept so that finally can restore it whether the
            // assertions pass or fail.
            ScaleConfig kept = channel.ChannelSettings.ScaleConfig;
            try
            {
                // As the scale's screen hands it on: 4~20 mA onto its own unit's 0~100.
                channel.ChannelSettings.ScaleConfig = new ScaleConfig(kept) { ScaleEnable = true, InputLrv = 4, InputUrv = 20 };
                // With scaling on, the PV's unit is reported as "UNIT" and not as mA.
                Assert.Equal("UNIT", channel.PV.Unit.Name);
                Assert.True(WaitFor(() => Math.Abs(channel.PV.Value - 12.5) < 1e-4, 5000), "PV " + channel.PV.Value);
            }
            finally
            {
                channel.ChannelSettings.ScaleConfig = kept;
            }
        }

        [Fact]
        public void ARangeBoxTakesTheTwoNumbersTyped()
        {
            using (NewNumericRangeBox box = new NewNumericRangeBox("Scale_Input_Range", -30, 30, -100, 100, 2, ElectricUnit.mA))
            {
                box.StartPosition = FormStartPosition.Manual;
                box.Location = Point.Empty;
                // The Shown handler runs inside the modal loop. It types 4 into the box that has
                // focus, taps the high box, types 20 and confirms with the title bar's right
                // button. If nothing closed the dialog, it sets Cancel so that ShowDialog returns
                // and the OK assertion fails, instead of the test hanging.
                box.Shown += delegate
                {
                    UILibsTests.Pump(300);
                    UILibsTests.Type(box, "4");
                    UILibsTests.Tap(Field<Control>(box, "textBoxHigh"));
                    UILibsTests.Type(box, "20");
                    UILibsTests.Tap(UILibsTests.All<ucTitleBar>(box).First().RightButton);
                    if (box.DialogResult == DialogResult.None)
                        box.DialogResult = DialogResult.Cancel;
                };
                Assert.Equal(DialogResult.OK, box.ShowDialog());
                // Lower and Upper are read after the dialog has closed, from the two values typed.
                Assert.Equal(4, box.Lower);
                Assert.Equal(20, box.Upper);
            }
        }

        [Fact]
        public void AnAutoStepRunToItsEndWaitsOnItsStripAndItsStopGivesTheSourcePanelItsMenuBack()
        {
            Assert.True(Started, "EM " + ElectricityM.Entity.ModuleStatus + ", ES " + ElectricityS.Entity.ModuleStatus);
            // The saved source channel type and the Measure mode are changed for this test and
            // restored in the outer finally.
            FunctionType sourced = CalibratorChannelSettings.SChannelType;
            CalibratorChannelSettings.SChannelType = FunctionType.ElectricS_Current;
            ChannelManager.Entity.Mode = ManagerMode.Measure;
            using (ucThreadForm form = new ucThreadForm { Size = new Size(480, 800), StartPosition = FormStartPosition.Manual, Location = Point.Empty })
            {
                // The source panel sits in the lower part of the 480 by 800 form, starting at y
                // 460.
                ucSource source = new ucSource { Location = new Point(0, 460), Parent = form };
                Exception failure = null;
                // The script runs on its own thread because ShowDialog blocks the test thread in
                // the modal loop. Control state is read through form.Invoke on the UI thread, and
                // any exception is kept in failure for the test thread to raise.
                Thread script = new Thread(() =>
                {
                    try
                    {
                        // The mode's start stops the source's outputs (retried): it has settled once
                        // the board has had no telegram for 1.5 s.
                        for (int count = -1; count != SourceBoard.Outputs.Count; Thread.Sleep(1500))
                            count = SourceBoard.Outputs.Count;
                        // The loop above always runs at least once, since -1 never equals a count,
                        // and it ends when the output count is unchanged over one 1.5 s sleep.
                        var channel = (IOutputable)source.CurrentChannel;
                        OutputManager manager = channel.OutputManagerEntity;
                        Control menu = Field<Control>(source, "btnMenu");
                        // Two points, 4 and 8 mA, stepped up with 1 s dwells for one cycle. At the
                        // end the manager should be in AutoStepPause with the board's last output
                        // target at 8.
                        var config = new StepConfig { UnitID = ElectricUnit.mA.Id, Stroke = Stroke.NUp, DwellTimeSeconds = 1, CycleTime = 1 };
                        Assert.True(manager.SetAutoStepManager(config, new List<double> { 4, 8 }, source.CurrentChannel));
                        Assert.True(WaitFor(() => manager.Type == OutputType.AutoStepPause && SourceBoard.Outputs.Last().Target == 8f, 10000),
                            manager.Type + " " + SourceBoard.Outputs.Last().Target);
                        ucAutoStepInfo strip = Field<ucAutoStepInfo>(source, "_stepInfo");
                        // While the run waits at its end, the step strip is shown and the menu
                        // button is hidden.
                        Assert.True(WaitFor(() => (bool)form.Invoke((Func<bool>)(() => strip.Visible && !menu.Visible)), 2000));
                        // Tapping the strip's break button has to hide the strip, bring the menu
                        // back and return the manager to Normal.
                        UILibsTests.Tap(Field<Control>(strip, "btnBreak"), false);
                        Assert.True(WaitFor(() => (bool)form.Invoke((Func<bool>)(() => menu.Visible && !strip.Visible)), 5000));
                        Assert.Equal(OutputType.Normal, manager.Type);
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                    }
                    finally
                    {
                        // Closing the form from this finally lets ShowDialog return and Join
                        // finish even when an assertion throws.
                        form.Invoke((MethodInvoker)delegate { form.DialogResult = DialogResult.Cancel; });
                    }
                });
                try
                {
                    form.Shown += delegate { script.Start(); };
                    form.ShowDialog();
                    script.Join();
                    // The script's exception is rethrown as the inner exception, so its message
                    // and stack survive.
                    if (failure != null)
                        throw new Exception("script", failure);
                }
                finally
                {
                    // Restores in reverse: the panel is disposed, the mode goes back to Normal and
                    // the saved channel type is put back.
                    source.SafeDispose();
                    ChannelManager.Entity.Mode = ManagerMode.Normal;
                    CalibratorChannelSettings.SChannelType = sourced;
                }
            }
        }

        [Fact]
        public void ASnapshotIsListedWithItsRecordAtOnceAndShowsItsPicture()
        {
            // Records whether the SD card folder already existed, so that finally removes only the
            // snapshots folder or else the whole folder created here.
            bool card = Directory.Exists(FilePath.SDCard);
            Directory.CreateDirectory(FilePath.SDCard);
            // Clearing old snapshots leaves exactly one record after CopyScreen, which is what
            // Single checks.
            if (Directory.Exists(FilePath.Snapshots))
                Directory.Delete(FilePath.Snapshots, true);
            try
            {
                Core.Snapshot.Entity.CopyScreen();
                IDataView view = DataManagers.LoadDataManagers().OfType<SnapshotDataManager>().Single();
                // There is no wait after CopyScreen: the first page of up to 5 results must
                // already hold the new record, a JSON header whose ID names the PNG file.
                var head = Newtonsoft.Json.JsonConvert.DeserializeObject<SnapshotHeader>(view.GetResultInfos(0, 5).Single());
                FileInfo picture = new FileInfo(Path.Combine(FilePath.Snapshots, head.ID + ".png"));
                Assert.True(picture.Exists);

                // Overwriting the picture with solid red makes the paint check independent of what
                // the screen showed.
                using (Bitmap red = new Bitmap(48, 80))
                {
                    using (Graphics g = Graphics.FromImage(red))
                        g.Clear(Color.Red);
                    red.Save(picture.FullName);
                }
                using (SnapShotDetailForm detail = new SnapShotDetailForm(new List<FileInfo> { picture }, 0, new Dictionary<string, string>()))
                using (Bitmap shown = new Bitmap(480, 800))
                using (Graphics g = Graphics.FromImage(shown))
                {
                    ucFlipPanel panel = Field<ucFlipPanel>(detail, "flipPanel");
                    // OnPaint is called by reflection onto an off-screen 480 by 800 bitmap, and
                    // the pixel at its centre has to come out red.
                    typeof(ucFlipPanel).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(panel, new object[] { new PaintEventArgs(g, new Rectangle(0, 0, 480, 800)) });
                    panel.Image.Dispose();
                    Assert.Equal(Color.Red.ToArgb(), shown.GetPixel(240, 400).ToArgb());
                }
            }
            finally
            {
                Directory.Delete(card ? FilePath.Snapshots : FilePath.SDCard, true);
            }
        }
    }
}
