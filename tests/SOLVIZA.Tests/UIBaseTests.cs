/*
 * Exercises the calibrator's UI panels and forms against simulated measure and source boards and
 * two simulated external modules, a pressure module on COM5 and a current clamp on COM6. Controls
 * are tapped from a script thread while the form under test runs its own modal loop. Start runs
 * once through the static Started field: it switches the modules on, hands the status bar to each
 * activated form and waits for both electric modules to come online. ShowWith runs a script beside
 * ShowDialog and rethrows its failure. WithPanels places the measure and source panels on top of
 * that and restores the saved channel choices, and Field reads private controls by name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ElectricBoards;
using ExternalModuleSim;
using SOLVIZA.Core;
using SOLVIZA.Core.Settings;
using SOLVIZA.Module.Pressure;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;
using XmasCE.Application.Core;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.Resources.Themes;
using SOLVIZA.UI.Base;
using SOLVIZA.UI.Base.Channels;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using XmasCE.IO.Profile;
using Xunit;

using ModuleSim = ExternalModuleSim.ExternalModuleSim;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// 022 SOLVIZA.UI.Base: the channel manager and the measure and source panels on the board
    /// stand-ins, laid out as the calibrator screen lays them (measure above, source below), driven
    /// by real taps from a script thread while the screen runs its own modal loop.
    /// </summary>
    public class UIBaseTests
    {
        /// <summary>
        /// The simulated boards and modules are created before Started, whose Start waits for the
        /// modules that talk to them.
        /// </summary>
        private static readonly MeasureBoardSim MeasureBoard = new MeasureBoardSim();
        private static readonly SourceBoardSim SourceBoard = new SourceBoardSim();
        private static readonly ModuleSim PortA = new ModuleSim("COM5", ModuleKind.Pressure);
        private static readonly ModuleSim PortB = new ModuleSim("COM6", ModuleKind.CurrentClamp);
        /// <summary>
        /// Started is false when the modules are not both online within 20 s; tests assert it, so a
        /// failed start shows up in each test instead of only once.
        /// </summary>
        private static readonly bool Started = Start();

        private static bool Start()
        {
            // The theme is set before any form or panel is built.
            ThemeResourceManager.CurrentThemeName = "Dark";
            // The calibrator's measure choice as on a new device (a HART test before may have saved HART).
            CalibratorChannelSettings.MChannelType = FunctionType.Current;
            // As ApplicationInitializer starts them: the external modules, the boards, and the
            // status bar handed to each form that becomes active.
            SOLVIZAHost.SelmetraEnable = false;
            SOLVIZAHost.PressureEnable = true;
            SOLVIZAHost.CurrentClampEnable = true;
            ExternalModules.Entity.Start();
            // Every form that becomes active takes the single status bar as its child and shows it
            // at full strength.
            ucForm.OnucFormActivated = form =>
            {
                ucStatusBar.Entity.Parent = form;
                ucStatusBar.Entity.Weakened = false;
            };
            ucForm.OnucFormClosing = form =>
            {
                // The bar is detached only when ucFormList holds two forms or fewer at closing
                // time. With more, it stays where it is until the next activation moves it.
                if (ucForm.ucFormList.Count <= 2)
                    ucStatusBar.Entity.Parent = null;
            };
            ElectricityM.Initializer();
            ElectricityS.Initializer();
            // Both electric modules must finish initialising and be online within one shared 20 s
            // limit.
            return SourceBoardTests.WaitFor(() => ElectricityM.IsElectricityInitializedFinish && ElectricityM.Entity.IsOnline
                && ElectricityS.IsElectricityInitializedFinish && ElectricityS.Entity.IsOnline, 20000);
        }

        private static T Field<T>(object owner, string name)
        {
            // Reflection on the runtime type with NonPublic|Instance finds private fields declared
            // on that exact type only. An unknown name leaves GetField null and throws on
            // GetValue, and a wrong T throws on the cast.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static bool Shows(Control label, double value)
        {
            double shown;
            // Non-numeric or empty text gives false instead of throwing, so a label can be polled
            // before it shows a number. The comparison is exact, e.g. "7.25" matches 7.25.
            return double.TryParse(label.Text, out shown) && shown == value;
        }

        private static T WaitForForm<T>() where T : Form
        {
            T form = null;
            // The form is assigned inside the condition so the match survives the wait. It stays
            // null when no visible form of type T appears within 5 s.
            SourceBoardTests.WaitFor(() => (form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible)) != null, 5000);
            // The pause gives the form time to finish showing before the script taps into it.
            Thread.Sleep(500);
            return form;
        }

        /// <summary>Shows the form as a dialog and runs the script on its own thread meanwhile.</summary>
        private static void ShowWith(Form form, Action script)
        {
            // With a Manual start position, ShowDialog keeps the Location set here instead of
            // choosing its own.
            form.StartPosition = FormStartPosition.Manual;
            form.Location = Point.Empty;
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    // The second's delay gives ShowDialog time to create the form's handle, which
                    // the script's and the finally block's Invoke calls need.
                    Thread.Sleep(1000);
                    script();
                }
                catch (Exception ex)
                {
                    // An exception left unhandled on this thread would end the process, so it is
                    // kept and rethrown on the test thread.
                    failure = ex;
                }
                finally
                {
                    // Setting DialogResult on the form's own thread ends the modal loop, and it
                    // does so even after a failure, so ShowDialog always returns.
                    form.Invoke((MethodInvoker)delegate { form.DialogResult = DialogResult.Cancel; });
                }
            });
            thread.Start();
            form.ShowDialog();
            // Join makes sure the script has finished and failure has been written before it is
            // read.
            thread.Join();
            if (failure != null)
                throw new Exception("script", failure);
        }

        /// <summary>
        /// The mode's start stops the source's outputs (more than once when retried): this returns
        /// once the board has had no telegram for 1.5 s.
        /// </summary>
        private static void SourceSettled()
        {
            // Starting at -1 makes the first round always sample. The loop ends when two samples
            // 1.5 s apart match, or after 8 rounds (about 12 s). For example, counts of 3 then 5
            // then 5 return after two sleeps, about 3 s.
            int count = -1;
            for (int i = 0; i < 8 && count != SourceBoard.Outputs.Count; i++)
            {
                count = SourceBoard.Outputs.Count;
                Thread.Sleep(1500);
            }
        }

        /// <summary>
        /// Opens the panels in the calibrator's mode and runs the script on its own thread while the
        /// screen is shown; the screen closes when the script ends.
        /// </summary>
        private static void WithPanels(Action<ucMeasure, ucSource> script)
        {
            // The failure message carries both modules' statuses to show which one did not come
            // online.
            Assert.True(Started, "EM " + ElectricityM.Entity.ModuleStatus + ", ES " + ElectricityS.Entity.ModuleStatus);
            // The calibrator keeps the channels picked in its settings file: they are put back.
            FunctionType measured = CalibratorChannelSettings.MChannelType, sourced = CalibratorChannelSettings.SChannelType;
            // The panels start on the source's mA, whatever another test left picked.
            CalibratorChannelSettings.SChannelType = FunctionType.ElectricS_Current;
            // Measure mode holds only for the test; the finally block puts Normal back.
            ChannelManager.Entity.Mode = ManagerMode.Measure;
            using (ucThreadForm form = new ucThreadForm())
            {
                // The measure panel sits at y 120 and the source panel at y 460 on a 480 by 800
                // form.
                form.Size = new Size(480, 800);
                ucMeasure measure = new ucMeasure { Location = new Point(0, 120), Parent = form };
                ucSource source = new ucSource { Location = new Point(0, 460), Parent = form };
                try
                {
                    ShowWith(form, () =>
                    {
                        // Waiting here keeps the stop telegrams of the mode's start out of the
                        // output counts that scripts take.
                        SourceSettled();
                        // Activated as Windows CE activates a dialog it shows (Xvfb has no window
                        // manager to do it).
                        form.Invoke((MethodInvoker)delegate
                        {
                            // OnActivated is protected, so it is reached by reflection, and it
                            // runs on the form's thread through Invoke.
                            typeof(Form).GetMethod("OnActivated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { EventArgs.Empty });
                        });
                        script(measure, source);
                    });
                }
                finally
                {
                    // The panels are disposed and the mode and channel choices restored even when
                    // the script failed.
                    measure.SafeDispose();
                    source.SafeDispose();
                    ChannelManager.Entity.Mode = ManagerMode.Normal;
                    CalibratorChannelSettings.MChannelType = measured;
                    CalibratorChannelSettings.SChannelType = sourced;
                }
            }
        }

        [Fact]
        public void TheMeasurePanelShowsTheBoardsReadingWithItsUnit()
        {
            WithPanels((measure, source) =>
            {
                // The load runs on the panel's thread. Control.Invoke rethrows a failing assert on
                // the calling script thread, where ShowWith catches it.
                measure.Invoke((MethodInvoker)delegate { Assert.True(ChannelManager.Entity.LoadChannel(FunctionType.Voltage, null)); });
                // The panel must follow the manager's change to the measure module's own voltage
                // channel.
                Assert.True(SourceBoardTests.WaitFor(() => measure.CurrentChannel == ElectricityM.Entity.CurrentChannel
                    && measure.CurrentChannel.FunctionType == FunctionType.Voltage, 5000));
                // The new board voltage has to travel through the module into the panel's value
                // label.
                MeasureBoard.Voltage = 7.25f;
                ucNumericLabel value = Field<ucNumericLabel>(measure, "lblValue");
                Assert.True(SourceBoardTests.WaitFor(() => Shows(value, 7.25), 5000), "shown " + value.Text);
                Assert.Equal("V", Field<ucLabel>(measure, "lblUnit").Text);
            });
        }

        [Fact]
        public void ASetpointTypedOnTheSourcePanelAndItsAutoStepGoOutOnTheBoard()
        {
            WithPanels((measure, source) =>
            {
                // Tapping the value label opens the numeric entry box, which is then found among
                // the open forms.
                UILibsTests.Tap(Field<Control>(source, "lblValue"), false);
                NewNumericBox box = WaitForForm<NewNumericBox>();
                Assert.NotNull(box);
                // The box is moved to the origin before typing so the taps land on its keys.
                box.Invoke((MethodInvoker)delegate { box.Location = Point.Empty; });
                Thread.Sleep(300);
                UILibsTests.Type(box, "12.5", false);
                // The right button of the box's first title bar submits the typed value.
                UILibsTests.Tap(UILibsTests.All<ucTitleBar>(box).First().RightButton, false);
                // 12.5 is exact in float, so the last telegram's target can be compared with ==.
                Assert.True(SourceBoardTests.WaitFor(() => SourceBoard.Outputs.Last().Target == 12.5f, 5000),
                    "sent " + string.Join(",", SourceBoard.Outputs.Select(o => o.Target)));
                Assert.True(SourceBoardTests.WaitFor(() => Math.Abs(source.CurrentChannel.PV.Value - 12.5) < 1e-6, 5000), "PV " + source.CurrentChannel.PV.Value);

                UILibsTests.Tap(Field<Control>(source, "btnMenu"), false);
                Thread.Sleep(500);
                UILibsTests.Tap(Field<ucSourceMenu>(source, "menu").MenuAutoStep, false);
                var settings = WaitForForm<SOLVIZA.UI.Base.SettingForms.AutoStepSettingForm>();
                Assert.NotNull(settings);
                settings.Invoke((MethodInvoker)delegate { settings.Location = Point.Empty; });
                Thread.Sleep(300);
                // Only telegrams sent after this count belong to the auto step run.
                int sent = SourceBoard.Outputs.Count;
                // Confirming the auto step form with its defaults starts the run.
                UILibsTests.Tap(UILibsTests.All<ucTitleBar>(settings).First().RightButton, false);
                // Five points over the range (0~25)mA, each held for its dwell time of 5 s.
                Assert.True(SourceBoardTests.WaitFor(() => SourceBoard.Outputs.Skip(sent).Any(o => o.Target == 6.25f), 15000),
                    "sent " + string.Join(",", SourceBoard.Outputs.Skip(sent).Select(o => o.Target)));
                // The first two distinct targets of the run must be 0 and then 6.25, so the run
                // starts at the low end of the range.
                Assert.Equal(new[] { 0f, 6.25f }, SourceBoard.Outputs.Skip(sent).Select(o => o.Target).Distinct().Take(2));
            });
        }

        [Fact]
        public void APressureModuleOnPortAIsMeasuredAndZeroedInTheMeasurePanel()
        {
            // The module's pressure is set before waiting for it to come online, so the first
            // reading is already 0.25.
            PortA.Pressure = 0.25;
            Assert.True(SourceBoardTests.WaitFor(() => ExternalModules.Entity.ExtPA.IsOnline, 15000), "A " + ExternalModules.Entity.ExtPA.ModuleStatus);
            WithPanels((measure, source) =>
            {
                measure.Invoke((MethodInvoker)delegate { Assert.True(ChannelManager.Entity.LoadChannel(FunctionType.ExternalPressureModuleA, null)); });
                // The panel must show the pressure module object itself as its channel.
                Assert.True(SourceBoardTests.WaitFor(() => measure.CurrentChannel == ExternalModules.Entity.ExtPA, 5000));
                ucNumericLabel value = Field<ucNumericLabel>(measure, "lblValue");
                Assert.True(SourceBoardTests.WaitFor(() => Shows(value, 0.25), 5000), "shown " + value.Text);
                Assert.Equal("kPa", Field<ucLabel>(measure, "lblUnit").Text);
                // The zero button's effect is checked in the module's command log, not in the
                // shown value.
                UILibsTests.Tap(measure.btnZero, false);
                Assert.True(SourceBoardTests.WaitFor(() => PortA.Commands.ToArray().Any(c => c.Contains("W:OZERO")), 5000));
            });
        }

        [Fact]
        public void TheStatusBarOfTheActiveScreenOpensTheControlCentreWithTheModules()
        {
            PortA.Pressure = 101.5;
            Assert.True(SourceBoardTests.WaitFor(() => ExternalModules.Entity.ExtPA.IsOnline, 15000), "A " + ExternalModules.Entity.ExtPA.ModuleStatus);
            WithPanels((measure, source) =>
            {
                // The activation done by WithPanels ran the Start hook, which put the status bar
                // on the panels' form.
                Assert.Same(measure.FindForm(), ucStatusBar.Entity.Parent);
                UILibsTests.Tap(ucStatusBar.Entity, false);
                ucControlCenter centre = WaitForForm<ucControlCenter>();
                Assert.NotNull(centre);
                try
                {
                    string[] shown = null;
                    centre.Invoke((MethodInvoker)delegate
                    {
                        // The tiles are read on the centre's thread; each visible tile yields
                        // "unit value".
                        shown = UILibsTests.All<ucRuningInfoButton>(centre).Where(c => c.Visible).Select(c => c.UnitText + " " + c.ValueText).ToArray();
                    });
                    // One tile's unit text begins with today's date in yyyy-MM-dd form.
                    Assert.Contains(shown, t => t.StartsWith(DateTime.Now.ToString("yyyy-MM-dd")));
                    // Substring(4) skips "kPa ", so "kPa 101.5" yields 101.5. This must equal the
                    // module's PV exactly.
                    Assert.Contains(shown, t => t.StartsWith("kPa ") && double.Parse(t.Substring(4)) == ExternalModules.Entity.ExtPA.PV.Value);
                }
                finally
                {
                    // The centre is a modal form over the panels, so it is closed here before
                    // ShowWith closes the panels' form.
                    centre.Invoke((MethodInvoker)delegate { centre.DialogResult = DialogResult.Cancel; });
                }
            });
        }

        [Fact]
        public void TheDataManagerListsTheSnapshotViewAndOpensIt()
        {
            // The SD card folder is created for the snapshot and deleted with everything in it at
            // the end.
            Directory.CreateDirectory(FilePath.SDCard);
            try
            {
                // One screen copy is taken before the form opens, and the snapshot button is then
                // expected to show a progress value of 1.
                SOLVIZA.Core.Snapshot.Entity.CopyScreen();
                using (DataManagerForm form = new DataManagerForm())
                {
                    ShowWith(form, () =>
                    {
                        ucProgressButton button = null;
                        // The snapshot button is found by the type of its BindingObject within 10
                        // s, since the form fills its buttons after it is shown.
                        Assert.True(SourceBoardTests.WaitFor(() => (button = UILibsTests.All<ucProgressButton>(form)
                            .FirstOrDefault(b => b.BindingObject is SOLVIZA.UI.Snapshot.SnapshotDataManager)) != null, 10000));
                        Assert.Equal(1, button.ProgressValue);
                        UILibsTests.Tap(button, false);
                        var list = WaitForForm<SOLVIZA.UI.Snapshot.SnapshotMgrForm>();
                        Assert.NotNull(list);
                        // Only the list form is closed here; ShowWith then closes the data
                        // manager.
                        list.Invoke((MethodInvoker)delegate { list.DialogResult = DialogResult.Cancel; });
                    });
                }
            }
            finally
            {
                Directory.Delete(FilePath.SDCard, true);
            }
        }

        [Fact]
        public void SwitchingTheFrequencyAmplitudeToRMSKeepsTheAmplitudeOutput()
        {
            // The config starts in Hz with amplitude 10 given as Vpp, so any conversion to RMS
            // would change that 10.
            var config = new SOLVIZA.Module.ChannelConfigs.ESFrequencyConfig(ElectricUnit.Hz, 10,
                SOLVIZA.Module.ChannelConfigs.ESWaveShape.Sine, SOLVIZA.Module.ChannelConfigs.ESWaveShapeAmplitudeType.Vpp, 50);
            using (var form = new SOLVIZA.UI.Base.SettingForms.ESFrequencySettingFrom(config, true))
            {
                // As the amplitude type's list sets it when RMS is tapped.
                Field<ucListComboItem>(form, "liAmpType").SelectedIndex = 1;
                // The selection handler is private and is called directly with a null sender.
                form.GetType().GetMethod("liAmpType_OnOptionsSelectedChanged", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                // The amplitude is kept in Vpp: only the row shows it as RMS.
                Assert.Equal(10, form.ESFrequencyConfig.AmplitudeV);
            }
        }

        [Fact]
        public void TheClampSelfCalibrationShowsTheClampsStoredCalibration()
        {
            // The clamp on port B must be online before its calibration can be written.
            var clamp = ExternalModules.Entity.ExtCCB;
            Assert.True(SourceBoardTests.WaitFor(() => clamp.IsOnline, 15000), "B " + clamp.ModuleStatus);
            // A calibration kept in the clamp for its current range (the user's data, type 70).
            Assert.True(clamp.CClampCommands.SetCalibrationData(CalibrationRole.COMMISSIONING,
                new CalibrationData(clamp.CurrentRange, 70, 2, new float[] { -20f, 20f }, new float[] { -19.99f, 20.01f }, new DateTime(2026, 12, 1))));
            using (var form = new SOLVIZA.UI.Base.SelfCalibration.CurrentClampSelfCalibratorForm(CalibrationRole.COMMISSIONING, clamp))
            {
                ShowWith(form, () =>
                {
                    string[] cells = null;
                    form.Invoke((MethodInvoker)delegate
                    {
                        ucTable table = Field<ucTable>(form, "tbResult");
                        cells = table.Rows.SelectMany(r => r.Select(c => c.Text)).ToArray();
                    });
                    // The table's cells are flattened row by row, each row giving a point and then
                    // its actual reading with three decimals: -20 becomes "-20.000" and -19.99
                    // becomes "-19.990".
                    Assert.Equal(new[] { "-20.000", "-19.990", "20.000", "20.010" }, cells);
                });
            }
        }

        /// <summary>
        /// Run by HartAutomaticTests, in a process of its own with the HART modem stand-in. HART
        /// automatic mode as the home screen's button opens it: the device found, its PV read at each
        /// point that the source panel's manual step puts out on the board.
        /// </summary>
        internal static void TheHartAutomaticModeReadsTheDevicesPVAtEachPointTheSourceStepsTo()
        {
            Assert.True(Started);
            // The simulated field device answers the HART reads and is disposed in the finally
            // block.
            var device = new HartModem.HartFieldDevice();
            FunctionType measured = CalibratorChannelSettings.MChannelType;
            ChannelManager.Entity.Mode = ManagerMode.HartAutomatic;
            try
            {
                using (var form = new SOLVIZA.UI.Base.CalDD.ucCalDDForm())
                {
                    // The HART current channel is loaded with its own current config before the
                    // form is shown.
                    ChannelManager.Entity.LoadChannel(FunctionType.HartCurrentChannel, ElectricityM.ChannelDic[FunctionType.HartCurrentChannel].CurrentConfig);
                    // The service's current process item is applied again through its setter.
                    SOLVIZA.Module.ElectricM.Hart.HartService.Entity.SetProccessItem(SOLVIZA.Module.ElectricM.Hart.HartService.Entity.ProccessItem);
                    ShowWith(form, () =>
                    {
                        // The manual step control sits inside the form's private source panel, so
                        // two Field reads reach it.
                        Control measure = Field<Control>(form, "measure"), step = Field<Control>(Field<Control>(form, "source"), "ucManualStep");
                        ucNumericLabel value = Field<ucNumericLabel>(measure, "lblValue");
                        // The source's points, 25 % of its range 3.8~21 mA apart, and the pressure at the device at each.
                        foreach (var point in new[] { new { mA = 8.1f, PV = 2.5f }, new { mA = 12.4f, PV = 5f } })
                        {
                            // From the range's low end of 3.8 mA, one step of 25 % of 17.2 mA,
                            // that is 4.3 mA, gives 8.1 and a second gives 12.4.
                            device.PV = point.PV;
                            // Only telegrams after this count are searched for the step's target,
                            // and the float comparison uses a tolerance of 1e-4.
                            int sent = SourceBoard.Outputs.Count;
                            UILibsTests.Tap(Field<Control>(step, "btnNextStep"), false);
                            Assert.True(SourceBoardTests.WaitFor(() => SourceBoard.Outputs.Skip(sent).Any(o => Math.Abs(o.Target - point.mA) < 1e-4), 5000), "sent " + SourceBoard.Outputs.Last().Target);
                            // The device's PV is read over HART, so the shown value is given up to
                            // 15 s.
                            Assert.True(SourceBoardTests.WaitFor(() => Shows(value, point.PV), 15000), "shown " + value.Text);
                        }
                        // In the unit of the device's PV (7: bar), not the loop current's.
                        Assert.Equal("bar", Field<ucLabel>(measure, "lblUnit").Text);
                        // The unit that the control centre's tile and MEAS:VALUE? take from the channel's PV.
                        Assert.Equal("bar", ElectricityM.Entity.CurrentChannel.PV.UnitName);
                    });
                }
            }
            finally
            {
                ChannelManager.Entity.Mode = ManagerMode.Normal;
                // The HART channel leaves the measure board's and the calibrator's saved choice as they were.
                Assert.True(ElectricityM.Entity.LoadChannel(FunctionType.Current));
                CalibratorChannelSettings.MChannelType = measured;
                device.Dispose();
            }
        }

        /// <summary>Run by ClampSelfCalibrationTests, in a process of its own: the run leaves the source board calibrated and the popups stopped.</summary>
        internal static void AClampSelfCalibrationRunMeasuresTheSourcedPointsAndWritesThemToTheClamp()
        {
            // Both electric modules must be up, and the clamp on port B must be online, before the
            // run.
            Assert.True(Started);
            var clamp = ExternalModules.Entity.ExtCCB;
            Assert.True(SourceBoardTests.WaitFor(() => clamp.IsOnline, 15000), "B " + clamp.ModuleStatus);
            // The source drives current, which the clamp measures around the loop.
            Assert.True(ElectricityS.Entity.LoadChannel(FunctionType.ElectricS_Current));
            SourceSettled();
            // The clamp is around the source's loop, which puts out 2 % more than asked.
            PortB.Loop = SourceBoard;
            // This user calibration of the source's current channel is cleared again in the
            // finally block.
            Assert.True(ElectricityS.Commands.SetCalibrationData(CalibrationRole.User, new CalibrationData(ElectricityS.Entity.CurrentChannel.ItemCode,
                70, 2, new float[] { 0, 20 }, new float[] { 0, 20 / 1.02f }, new DateTime(2026, 12, 18))));
            // The event is taken before Start; when it is null, there is nothing to wait for.
            AutoResetEvent started = GlobalPopupManager.InitializedEvent;
            GlobalPopupManager.Start();
            Assert.True(started == null || started.WaitOne(5000));
            try
            {
                using (var form = new SOLVIZA.UI.Base.SelfCalibration.CurrentClampSelfCalibratorForm(CalibrationRole.COMMISSIONING, clamp))
                {
                    ShowWith(form, () =>
                    {
                        // The right button starts the run; each later tap on it records the
                        // current point.
                        UILibsTests.Tap(Field<Control>(form, "btnright"), false);
                        for (int i = 0; i < 2; i++)
                        {
                            double point = new[] { 4.0, 20.0 }[i];
                            // The source board's own restarts put it back to 0 now and then: a point
                            // taken then is taken again (a second tap sooner than the double tap time
                            // would be a double tap).
                            for (int tries = 0; tries < 3 && !(Field<CalibrationData>(form, "newCalData").ActualsPoints[i] > 0); tries++)
                            {
                                if (tries > 0)
                                    UILibsTests.Tap(Field<Control>(form, "btnleft"), false);
                                Thread.Sleep(SystemInformation.DoubleClickTime);
                                // The outer wait repeats the output request until, within 2 s of
                                // it, the form reads the point plus 2 %: 4 gives 4.08 and 20 gives
                                // 20.4.
                                Assert.True(SourceBoardTests.WaitFor(() => ElectricityS.Entity.CurrentChannel.StartOutput(point)
                                    && SourceBoardTests.WaitFor(() => Math.Abs(Field<double>(form, "CurrentValue") - point * 1.02) < 1e-4, 2000), 8000),
                                    "read " + Field<double>(form, "CurrentValue"));
                                UILibsTests.Tap(Field<Control>(form, "btnright"), false);
                            }
                        }
                        // The finished run raises a popup, whose OK button is the visible button
                        // at (240, 240).
                        Assert.True(SourceBoardTests.WaitFor(() => !GlobalPopupManager.NoPopup, 5000));
                        Thread.Sleep(500);
                        Form popup = GlobalPopupManager.PopupDic.Values.First();
                        ucButton ok = null;
                        popup.Invoke((MethodInvoker)delegate { ok = UILibsTests.All<ucButton>(popup).First(b => b.Visible && b.Location == new Point(240, 240)); });
                        UILibsTests.Tap(ok, false);
                        // Confirming the popup closes the form with OK.
                        Assert.True(SourceBoardTests.WaitFor(() => form.DialogResult == DialogResult.OK, 5000));
                    });
                }
                CalibrationData stored;
                // The clamp's stored calibration is read back for its current range.
                Assert.True(clamp.CClampCommands.GetCalibrationData(CalibrationRole.COMMISSIONING, clamp.CurrentRange, out stored));
                Assert.Equal(new[] { 4f, 20f }, stored.CalibrationPoints);
                // The readings are rounded to 4 places to drop float noise before comparing with
                // 4.08 and 20.4.
                Assert.Equal(new[] { 4.08f, 20.4f }, stored.ActualsPoints.Select(v => (float)Math.Round(v, 4)));
                // Through the calibration written, the clamp now reads the loop as the source was asked.
                Assert.True(SourceBoardTests.WaitFor(() => ElectricityS.Entity.CurrentChannel.StartOutput(12)
                    && SourceBoardTests.WaitFor(() => Math.Abs(clamp.PV.Value - 12) < 1e-3, 2000), 8000), "PV " + clamp.PV.Value);
            }
            finally
            {
                // The loop, the source's user calibration and the popup manager are all undone
                // even after a failure.
                PortB.Loop = null;
                ElectricityS.Commands.ClearCalibrationData(CalibrationRole.User, ElectricityS.Entity.CurrentChannel.ItemCode);
                GlobalPopupManager.Stop();
            }
        }

        [Fact]
        public void TheLiveDataCarriesTheChannelsOfTheChannelManager()
        {
            Assert.True(Started);
            FunctionType measured = CalibratorChannelSettings.MChannelType;
            ChannelManager.Entity.Mode = ManagerMode.Measure;
            try
            {
                // The voltage channel is loaded through the manager in Measure mode, and the board
                // then reads 3.5 V.
                Assert.True(ChannelManager.Entity.LoadChannel(FunctionType.Voltage, null));
                MeasureBoard.Voltage = 3.5f;
                Assert.True(SourceBoardTests.WaitFor(() => ElectricityM.Entity.CurrentChannel.PV.Value == 3.5, 5000), "PV " + ElectricityM.Entity.CurrentChannel.PV.Value);
                // As DATA:LIVe? answers it: the protobuf bytes of a new Livedata.
                byte[] answer = new SOLVIZA.RemoteLink.Serialization.ProtobufSerializer().Serialize(new SOLVIZA.RemoteLink.Livedata());
                // The serialized bytes are read back to check what a remote client would receive.
                var read = new SOLVIZA.RemoteLink.Serialization.ProtobufSerializer().Deserialize<SOLVIZA.RemoteLink.Livedata>(answer);
                // The measure part must be a channel record; IsType returns it cast.
                var channel = Assert.IsType<SOLVIZA.RemoteLink.LDEle_Channel>(read.ElectricM.Data);
                Assert.Equal(3.5, channel.PV.Value);
                // Slot 0 of the manager's current channels is the measure side and slot 1 the
                // source side.
                Assert.Equal(ChannelManager.Entity.CurrentChannels[0].FunctionType, read.MeasureType);
                Assert.Equal(ChannelManager.Entity.CurrentChannels[1].FunctionType, read.SourceType);
                // The app type reads Calibrator while the manager is in Measure mode.
                Assert.Equal(ManagerMode.Calibrator, read.APPType);
            }
            finally
            {
                ChannelManager.Entity.Mode = ManagerMode.Normal;
                CalibratorChannelSettings.MChannelType = measured;
            }
        }

        [Fact]
        public void TheCalibratorsSourceChoiceIsKeptInItsSettingsFile()
        {
            // Whichever of the two types is not already chosen is picked, so the write is always a
            // change.
            FunctionType other = CalibratorChannelSettings.SChannelType == FunctionType.ElectricS_Frequency
                ? FunctionType.ElectricS_Current : FunctionType.ElectricS_Frequency;
            CalibratorChannelSettings.SChannelType = other;
            // The settings file is read afresh, so the check sees what was written to disk.
            iProfile file = new iProfile(FilePath.Profiles_Config + "/CalibratorSettings.Config");
            // The choice is stored as the enum's integer value in text.
            Assert.Equal(((int)other).ToString(), file.GetValue("General", "SChannelType"));
        }
    }

    /// <summary>
    /// This class only calls the body kept in UIBaseTests, which gives the clamp run a test class
    /// of its own.
    /// </summary>
    public class ClampSelfCalibrationTests
    {
        [Fact]
        public void AClampSelfCalibrationRunMeasuresTheSourcedPointsAndWritesThemToTheClamp()
        {
            UIBaseTests.AClampSelfCalibrationRunMeasuresTheSourcedPointsAndWritesThemToTheClamp();
        }
    }

    /// <summary>
    /// This class only calls the body kept in UIBaseTests, which gives the HART run a test class of
    /// its own.
    /// </summary>
    public class HartAutomaticTests
    {
        [Fact]
        public void TheHartAutomaticModeReadsTheDevicesPVAtEachPointTheSourceStepsTo()
        {
            UIBaseTests.TheHartAutomaticModeReadsTheDevicesPVAtEachPointTheSourceStepsTo();
        }
    }
}
