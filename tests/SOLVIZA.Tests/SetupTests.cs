/*
 * Drives the calibrator and setup screens end to end on a live X display. Two module initializers
 * bring the measure and source boards online once per process. Each test then opens a form and
 * feeds it taps, button presses and key-pad entries until the expected dialogs have shown and
 * closed. Run shows a form modally and, from a Windows Forms timer, takes one scripted step per
 * tick; each step is a Func<bool> that answers false until its screen shows, so steps wait for one
 * another without fixed sleeps. Tap, Press and Enter reach controls through fake X pointer events
 * and reflection into non-public handlers, while Field and Shown find fields and forms by name and
 * type. The tests share ChannelManager's static mode, the boards' output logs and files in the
 * profile and record folders, so several of them reset the mode or delete what they wrote.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ElectricBoards;
using SOLVIZA.Core;
using SOLVIZA.Core.Settings;
using SOLVIZA.Module.Base;
using SOLVIZA.Module;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.Resources.Themes;
using SOLVIZA.UI.Base;
using SOLVIZA.UI.Base.Channels;
using SOLVIZA.UI.Calibrator;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.UI.Setup;
using SOLVIZA.UI.Setup.Services;
using SOLVIZA.UI.Setup.Services.Maintenance;
using SOLVIZA.UI.Setup.Service.Maintenance;
using SOLVIZA.UI.Setup.Service.Update;
using SOLVIZA.Marketing.Authoriaztion;
using SOLVIZA.Windows.Forms;
using XmasCE.Application.Core;
using XmasCE.IO.Profile;
using Xunit;
using SOLVIZA.UI.Setup.Calibration;
using SOLVIZA.Module.ChannelConfigs;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// 004 SOLVIZA.UI.Calibrator and 020 SOLVIZA.UI.Setup, on the board stand-ins
    /// (stubs/ElectricBoards, the measure board on COM1, the source board on COM3).
    /// </summary>
    [Collection("GUI")]
    public class SetupTests
    {
        /// <summary>
        /// Static initializers run in textual order, so both board objects are assigned before
        /// Start runs for Started; moving Started above them would run Start first.
        /// </summary>
        private static readonly MeasureBoardSim MeasureBoard = new MeasureBoardSim();
        internal static readonly SourceBoardSim SourceBoard = new SourceBoardSim();
        /// <summary>
        /// Evaluated once per process, when the class is first used; tests assert it, so a module
        /// that never came online fails them instead of hanging them.
        /// </summary>
        internal static readonly bool Started = Start();

        private static bool Start()
        {
            // Set before any form here is built.
            ThemeResourceManager.CurrentThemeName = "Dark";
            // The calibrator's measure choice as on a new device (a HART test before may have saved HART).
            CalibratorChannelSettings.MChannelType = FunctionType.Current;
            // Both modules start before the wait, which polls for up to 20 s while pumping
            // messages; Started is false if either is not initialised and online by then.
            ElectricityM.Initializer();
            ElectricityS.Initializer();
            return WaitWithEvents(() => ElectricityM.IsElectricityInitializedFinish && ElectricityM.Entity.IsOnline
                && ElectricityS.IsElectricityInitializedFinish && ElectricityS.Entity.IsOnline, 20000);
        }

        /// <summary>
        /// Xlib and XTest entry points, loaded by soname on first call, used to make pointer input
        /// on the display the forms run on.
        /// </summary>
        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11.so.6")] private static extern int XSync(IntPtr display, bool discard);
        /// <summary>
        /// A screen of -1 means the current screen and a zero delay sends the event at once;
        /// coordinates are absolute, hence PointToScreen in the callers.
        /// </summary>
        [DllImport("libXtst.so.6")] private static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, UIntPtr delay);
        /// <summary>
        /// Button 1 is the primary button; isPress picks press or release.
        /// </summary>
        [DllImport("libXtst.so.6")] private static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool isPress, UIntPtr delay);
        /// <summary>
        /// A null name takes the display from the DISPLAY environment variable; it stays open for
        /// the process and is set after Started, so Start cannot use it.
        /// </summary>
        private static readonly IntPtr Display = XOpenDisplay(null);

        /// <summary>Has the X server take the fake input now (it handles it on its next wake-up).</summary>
        private static void Flush()
        {
            // XSync sends queued requests and waits for the server to answer them; syncing again
            // after a short pause waits out one more round of server work before the caller goes
            // on.
            XSync(Display, false);
            Thread.Sleep(20);
            XSync(Display, false);
        }

        /// <summary>
        /// A tap on the control (in its middle, or at the point in it) as its gesture handling
        /// passes it on: the pointer is moved there and the control's OnTap runs from the message
        /// loop (the X input and gesture stand-in are FormsTests' part).
        /// </summary>
        internal static void Tap(Control control, Point? at = null)
        {
            // The default point is the centre, so a 100×40 control is tapped at (50, 20) in its
            // own coordinates, the same point GestureEventArgs receives.
            Point p = at ?? new Point(control.Width / 2, control.Height / 2);
            Point screen = control.PointToScreen(p);
            // Only the pointer moves; no button goes down, so X itself makes no click and the tap
            // comes solely from the OnTap call below.
            XTestFakeMotionEvent(Display, -1, screen.X, screen.Y, UIntPtr.Zero);
            Flush();
            // Looked up on the runtime type by its GestureEventArgs parameter; if none is found,
            // onTap is null and the queued call throws on the UI thread rather than here.
            MethodInfo onTap = control.GetType().GetMethod("OnTap", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(GestureEventArgs) }, null);
            // BeginInvoke queues the handler and returns at once, so a step can answer true while
            // the tap, and any dialog it opens, waits for the next turn of the message loop.
            control.BeginInvoke((MethodInvoker)(() => onTap.Invoke(control, new object[] { new GestureEventArgs(p.X, p.Y) })));
        }

        /// <summary>A press and release at the point of the control, as a finger gives it (a list's row takes its tap so).</summary>
        private static void Press(Control control, Point at)
        {
            // Unlike Tap, nothing is invoked directly: press and release go through the X server,
            // so the control's own mouse handling has to turn them into a row choice.
            Point screen = control.PointToScreen(at);
            XTestFakeMotionEvent(Display, -1, screen.X, screen.Y, UIntPtr.Zero);
            XTestFakeButtonEvent(Display, 1, true, UIntPtr.Zero);
            XTestFakeButtonEvent(Display, 1, false, UIntPtr.Zero);
            Flush();
        }

        /// <summary>A step that types the digits into the number box shown, as its key pad does, and enters them.</summary>
        internal static Func<bool> Enter(string digits)
        {
            return () =>
            {
                // The newest visible number box; answering false while none shows makes Run retry
                // next tick, so the step waits for the box.
                NewNumericBox box = Shown<NewNumericBox>();
                if (box == null)
                    return false;
                // The typing runs on the box's thread and the step answers true once it is queued,
                // so a later step must itself wait for the box to close, as the tests do with
                // Shown<NewNumericBox>() == null.
                box.BeginInvoke((MethodInvoker)(() =>
                {
                    ucTextBox text = Field<ucTextBox>(box, "textBox");
                    // Each character goes in on its own as a pad key would, so "30.5" is four
                    // inputs: '3', '0', '.', '5'.
                    foreach (char key in digits)
                        text.InputChar(key.ToString());
                    // Calling the Enter handler with the box as sender applies the text by the
                    // pad's own path; whether the box then closes depends on the value being
                    // accepted.
                    typeof(NewNumericBox).GetMethod("numericKeyPad_OnPadEnter", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(box, new object[] { box, EventArgs.Empty });
                }));
                return true;
            };
        }

        /// <summary>
        /// Walks up the base types because GetField does not return private fields declared on a
        /// base class; a property of that name is tried only when no class in the chain has the
        /// field, and only on the runtime type. The cast to T unboxes, so a double field cannot be
        /// read as float.
        /// </summary>
        internal static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            // With neither a field nor a property of that name, property is null and the next line
            // throws NullReferenceException.
            PropertyInfo property = owner.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            return (T)property.GetValue(owner, null);
        }

        /// <summary>The form of the type shown last, or null.</summary>
        internal static T Shown<T>() where T : Form
        {
            // OpenForms keeps forms in the order they were opened, so the last visible one is the
            // newest; hidden forms are skipped and null comes back when none matches.
            return Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible);
        }

        /// <summary>
        /// Shows the form as a dialog and, while it and the dialogs it opens run, takes each step
        /// once the step before it has acted (a step answers whether it acted). Answers the number
        /// of steps taken; after 40 s the dialogs are closed.
        /// </summary>
        internal static int Run(Form form, params Func<bool>[] stepsAndLists)
        {
            // The Cast yields a copy, so the timer indexes its own array.
            Func<bool>[] steps = stepsAndLists.Cast<Func<bool>>().ToArray();
            int done = 0;
            // The 40 s limit counts from the call, across every dialog the steps open.
            DateTime end = DateTime.Now.AddSeconds(40);
            // A Windows Forms timer ticks on this thread and keeps ticking inside the nested
            // message loops of ShowDialog, those of the dialogs the steps open included, so every
            // step runs on the UI thread.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 400 };
            timer.Tick += delegate
            {
                // At most one step per 400 ms tick: a step answering false is retried and later
                // steps wait behind it, so five steps take at least two seconds.
                if (done < steps.Length && steps[done]())
                    done++;
                // Past the limit every modal form is cancelled on each tick, newest first,
                // unwinding the nested dialogs so ShowDialog returns; done then stays below the
                // step count and the caller's count assertion fails.
                if (DateTime.Now > end)
                    foreach (Form open in Application.OpenForms.Cast<Form>().Reverse().ToArray())
                        if (open.Modal)
                            open.DialogResult = DialogResult.Cancel;
            };
            timer.Start();
            // Blocks until the form closes, by a step or the limit; a run whose steps are all
            // taken still waits here for the form to close. The form is disposed afterwards, so
            // tests read its state inside a step.
            form.ShowDialog();
            timer.Dispose();
            form.Dispose();
            return done;
        }

        /// <summary>A step that taps the control of the form of type T once it shows.</summary>
        internal static Func<bool> TapOn<T>(string control) where T : Form
        {
            return () =>
            {
                // The control is looked up by field name in the form's class; the tap is only
                // queued when the step answers true.
                T form = Shown<T>();
                if (form == null)
                    return false;
                Tap(Field<Control>(form, control));
                return true;
            };
        }

        /// <summary>A step that closes the form of type T once it shows.</summary>
        internal static Func<bool> Close<T>() where T : Form
        {
            return () =>
            {
                T form = Shown<T>();
                // DialogResult closes only a form shown with ShowDialog, so the step waits until
                // the form is modal.
                if (form == null || !form.Modal)
                    return false;
                form.DialogResult = DialogResult.Cancel;
                return true;
            };
        }

        /// <summary>
        /// Checks before each wait, so a condition already true returns at once; between checks it
        /// pumps messages so work queued by BeginInvoke or timers runs, and answers false once the
        /// time is up.
        /// </summary>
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
            // Reading Started also sets off the one-time board start.
            Assert.True(Started);
            // As MainForm.btnCalibrator_Tapped opens it.
            ChannelManager.Entity.Mode = ManagerMode.Measure;
            using (CalibratorForm form = new CalibratorForm())
            {
                form.Show();
                ucMeasure measure = form.Controls.OfType<ucMeasure>().Single();
                ucSource source = form.Controls.OfType<ucSource>().Single();
                // The layout rule: the measure panel starts below the title bar and above the
                // source panel.
                Assert.True(form.titleBar.Bottom <= measure.Top && measure.Top < source.Top);

                // Both values are set so 7.25 is expected whichever of the two the panel reads.
                MeasureBoard.Current = MeasureBoard.Voltage = 7.25f; // the item the panel measures: current, or voltage after a calibration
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
        public void AMeasureCalibrationInTheUsersRoleIsWrittenToTheBoardAndItsRecordShown()
        {
            Assert.True(Started);
            // As ServicesForm and CalibrationItemSelectForm set the mode and load the item.
            ChannelManager.Entity.Mode = ManagerMode.Setup;
            // The channel is loaded in Setup mode before its calibration item is read.
            Assert.True(ChannelManager.Entity.LoadChannel(FunctionType.Voltage));
            CalibrationItemInfo item = ElectricityM.GetCalItemInfo(FunctionType.Voltage);
            // Each actual differs from its nominal point (-30, 0, 30, checked below), so the
            // stored actuals prove the readings were written rather than the points.
            float[] actuals = { -29.95f, 0.02f, 30.05f };
            // The role the user's password opens (ServicesForm).
            ElectricCalibrationForm form = new ElectricCalibrationForm(CalibrationRole.Assemble, ModuleType.ElectricM, item);
            // Index 0 starts the run, 1 to 3 take one point each, 4 saves.
            Func<bool>[] steps = new Func<bool>[5];
            steps[0] = TapOn<ElectricCalibrationForm>("btnright");
            for (int i = 0; i < 3; i++)
            {
                // The for loop's i is one variable shared by all the lambdas; without this copy
                // each would read i == 3 and index past actuals.
                int point = i;
                steps[point + 1] = () =>
                {
                    // The board's voltage is set on every tick until the form's EMValue follows
                    // it, and only then is Next tapped, so each point is taken at its own reading;
                    // the 1e-4 tolerance absorbs widening -29.95f to double, which is not exactly
                    // -29.95.
                    MeasureBoard.Voltage = actuals[point];
                    if (Math.Abs(Field<double>(form, "EMValue") - actuals[point]) > 1e-4)
                        return false;
                    return TapOn<ElectricCalibrationForm>("btnright")();
                };
            }
            // The question to save (no popup manager runs here) leaves the Save button.
            steps[4] = TapOn<ElectricCalibrationForm>("btnright");
            // One second back, so a record written in the same second as the start still passes
            // the LastWriteTime filter below.
            DateTime start = DateTime.Now.AddSeconds(-1);
            Assert.Equal(5, Run(form, steps));

            CalibrationData stored;
            // Read under the User role though the form ran as Assemble: the test holds that an
            // Assemble calibration lands in the user's slot on the board.
            Assert.True(ElectricityM.Commands.GetCalibrationData(CalibrationRole.User, item.ItemId, out stored));
            Assert.Equal(new float[] { -30, 0, 30 }, stored.CalibrationPoints);
            Assert.Equal(actuals, stored.ActualsPoints);

            // Records are named by item id and a suffix; Single fails if none, or more than one,
            // was written since start.
            FileInfo record = new DirectoryInfo(CalibrationRecordManager.ElectricMCaliRecordFolder).GetFiles(item.ItemId + "_*.txt")
                .Where(f => f.LastWriteTime >= start).Single();
            using (RecordDisplayForm display = new RecordDisplayForm(record.FullName))
            {
                Control list = Field<Control>(display, "_listBox");
                // One row per calibration point.
                Assert.Equal(3, Field<int>(list, "TotalItemCount"));
                // GetData(first, count) is the list's data source, called here for rows 0 to 2.
                var rows = (System.Collections.Generic.List<object>)typeof(RecordDisplayForm)
                    .GetMethod("GetData", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(display, new object[] { 0, 3 });
                // Rows are separated by single spaces; field 5 of the third row is its actual,
                // written as "30.05".
                Assert.Equal("30.05", ((string)rows[2]).Trim().Split(' ')[5]);
            }
            record.Delete();
        }

        [Fact]
        public void OnlyTheUsersPasswordOpensTheServicesInTheUsersRole()
        {
            // The user's password as the settings keep it.
            string kept = SystemSettings.DataPassword;
            // The test relies on ServicesForm taking the password hash when it is built, since the
            // setting is restored right after construction, before the form is shown.
            SystemSettings.DataPassword = AuthorityManager.GetPasswordMD5("2468");
            CalibrationRole? opened = null;
            ServicesForm services = new ServicesForm();
            SystemSettings.DataPassword = kept;
            // Six steps: open calibration, a wrong and then the right password, read the role,
            // close both forms.
            int steps = Run(services,
                TapOn<ServicesForm>("liCalibration"),
                Enter("1357"),
                // A wrong password leaves the box open, its text selected for the next entry.
                Enter("2468"),
                () =>
                {
                    CalibrationForm calibration = Shown<CalibrationForm>();
                    if (calibration != null)
                        opened = Field<CalibrationRole>(calibration, "Role");
                    return calibration != null;
                },
                Close<CalibrationForm>(),
                Close<ServicesForm>());
            Assert.Equal(6, steps);
            Assert.Equal(CalibrationRole.User, opened);
        }

        [Fact]
        public void ACalibrationReferenceOutsideThePointsLimitsIsRefused()
        {
            Assert.True(Started);
            ChannelManager.Entity.Mode = ManagerMode.Setup;
            Assert.True(ChannelManager.Entity.LoadChannel(FunctionType.Voltage));
            CalibrationItemInfo item = ElectricityM.GetCalItemInfo(FunctionType.Voltage);
            ElectricCalibrationForm form = new ElectricCalibrationForm(CalibrationRole.Assemble, ModuleType.ElectricM, item);
            CalibrationData data = null;
            // The third point's reference may be 20 to 31 V.
            Func<bool> refer = () =>
            {
                ucTable table = Field<ucTable>(form, "tbProcess");
                // Rows are 50 px under the header, so with a 40 px header the third row is tapped
                // at y = 40 + 100 + 25 = 165, its middle.
                Tap(table, new Point(240, table.ColumnHeadHeight + 2 * 50 + 25));
                return true;
            };
            // 40 is out of range, so the box stays open and the next Enter step finds it again and
            // types 30.5, which is accepted.
            int steps = Run(form,
                TapOn<ElectricCalibrationForm>("btnright"),
                refer,
                Enter("40"),
                Enter("30.5"),
                () =>
                {
                    // Waits until the accepted value has closed the box, then reads newCalData and
                    // cancels inside the step, before Run disposes the form.
                    if (Shown<NewNumericBox>() != null)
                        return false;
                    data = Field<CalibrationData>(form, "newCalData");
                    form.DialogResult = DialogResult.Cancel;
                    return true;
                });
            Assert.Equal(5, steps);
            // The accepted reference took the place of the third point.
            Assert.Equal(30.5f, data.CalibrationPoints[2]);
        }

        [Fact]
        public void TheBacklightTimeChosenIsReadBackFromTheSettingsFile()
        {
            // Always differs from the stored value (3 becomes 2, anything else 3), so the file
            // check below proves a write.
            int option = SystemSettings.AutoBacklightOffOption == 3 ? 2 : 3;
            int steps = Run(new PowerManagerForm(),
                TapOn<PowerManagerForm>("lbBackLightOff"),
                () =>
                {
                    RadioListForm list = Shown<RadioListForm>();
                    if (list == null)
                        return false;
                    // Find searches child controls at any depth; Single needs exactly one button
                    // of that name.
                    Tap(list.Controls.Find("rbtn" + option, true).Single());
                    return true;
                },
                () => Shown<RadioListForm>() == null && Close<PowerManagerForm>()());
            Assert.Equal(3, steps);
            // A fresh iProfile reads the file on disk, not SystemSettings in memory, so the choice
            // must have been saved.
            iProfile file = new iProfile(FilePath.Profiles_Config + "/SystemSettings.config");
            Assert.Equal(option.ToString(), file.GetValue("General", "AutoBacklightOffOption"));
        }

        [Fact]
        public void AnUpdatePackageOnTheMemoryCardIsUnzippedAndTheUpdaterStartedWithItsArguments()
        {
            Assert.True(Started);
            // The package holds an App.Updater.exe that writes down its arguments (the registry
            // initializer's stand-in under the updater's name).
            string content = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(content);
            // The copy keeps writing its log as App.InitialRegistry.log, the file looked for
            // below.
            File.Copy("App.InitialRegistry.exe", Path.Combine(content, "App.Updater.exe"));
            Directory.CreateDirectory(FilePath.AppUpdateZipPath);
            string package = Path.Combine(FilePath.AppUpdateZipPath, "Test.hfcupdate");
            // FastZip is created by type name and used through dynamic, so no compile-time
            // reference to SharpZipLib is needed; CreateZip packs every file of content,
            // recursively, since the filter is null.
            dynamic zip = Activator.CreateInstance(Type.GetType("ICSharpCode.SharpZipLib.Zip.FastZip, ICSharpCode.SharpZipLib"));
            zip.Password = "UPDATE_PACKAGE_PASSWORD";
            zip.CreateZip(package, content, true, null);
            // Update's messages are dropped so no message box blocks the test.
            UpdateHelper.ShowUpdateMessage = message => { };
            DateTime start = DateTime.Now.AddSeconds(-1);

            // The package is deleted straight away; only its unzipped copy is used below.
            Assert.True(UpdateHelper.Update(package, false, false));
            File.Delete(package);
            // The path is relative to the current directory; exactly one Update* folder may have
            // been created since start.
            string unzipped = new DirectoryInfo("SD Card/ZipPath/Temp").GetDirectories("Update*")
                .Where(d => d.CreationTime >= start).Single().FullName;
            string log = Path.Combine(unzipped, "App.InitialRegistry.log");
            // The updater runs as its own process, so its log is polled for up to 20 s.
            Assert.True(SourceBoardTests.WaitFor(() => File.Exists(log), 20000));
            string arguments = File.ReadAllText(log).Trim();
            // Arguments are key=value pairs joined by ';'; the checks pin the first pair and two
            // runs of pairs, one with the measure module's firmware version read from the live
            // entity.
            Assert.StartsWith("LocalAppFilePath=" + SOLVIZA.Windows.Utils.StartupPath + "/SOLVIZA.exe;", arguments);
            Assert.Contains(";IndependentUpdate=True;EMModuleResetType=1;EMModuleFWVersion=" + ElectricityM.Entity.SWVersion, arguments);
            Assert.Contains(";ShowResult=False;NeedComfirm=False", arguments);
        }

        [Fact]
        public void TheExpirySettingScreenKeepsTheDateItIsGiven()
        {
            AuthorizationExpirationManager manager = AuthorizationExpirationManager.Entity;
            // A known start for date 2, put back in the finally block.
            manager.SetSingleDate(2, DateTime.Today.AddDays(30));
            // MaintenanceForm opens the screen in the marketing role only.
            using (MaintenanceForm maintenance = new MaintenanceForm(CalibrationRole.Assemble))
                Assert.False(Field<Control>(maintenance, "liExpire").Visible);
            try
            {
                int steps = Run(new AuthorizationExpirationSettingForm(),
                    TapOn<AuthorizationExpirationSettingForm>("btnD2"),
                    () =>
                    {
                        DateEditForm edit = Shown<DateEditForm>();
                        if (edit == null)
                            return false;
                        // The upper half of the year column counts it up.
                        Control date = Field<Control>(edit, "ucDateTime1");
                        // With three columns of a third of the width each, x = Width/6 is the year
                        // column's centre; below a 60 px top strip, y = 60 + (Height − 60)/4 is
                        // the middle of its upper half, 120 for a height of 300.
                        Tap(date, new Point(date.Width / 6, 60 + (date.Height - 60) / 4));
                        return true;
                    },
                    () =>
                    {
                        DateEditForm edit = Shown<DateEditForm>();
                        if (edit == null)
                            return false;
                        // The title bar's right button confirms the date.
                        Tap(Field<ucTitleBar>(edit, "titleBar").RightButton);
                        return true;
                    },
                    () => Shown<DateEditForm>() == null && Close<AuthorizationExpirationSettingForm>()());
                Assert.Equal(4, steps);
                // One tap counted the year up by one.
                DateTime given = DateTime.Today.AddDays(30).AddYears(1);
                Assert.Equal(given, manager.GetDateByNumber(2));
                // Re-read from the config file, so the date must have been written, not only kept
                // in memory.
                AuthorizationExpirationSettingConfig file = new AuthorizationExpirationSettingConfig(new iProfile(FilePath.Profiles_Config + "/AuthorizationExpiration.config"));
                Assert.Equal(given, file.Dates[2]);
            }
            finally
            {
                manager.ResetSingleDate(2);
            }
        }

        [Fact]
        public void CalibrationRecordManager_KeepsTheRecordOfASavedCalibration()
        {
            // A fixed time gives a known record name: the item id, then the time as
            // yyyyMMddHHmmss.
            DateTime time = new DateTime(2026, 12, 18, 12, 30, 5);
            CalibrationItemInfo item = new CalibrationItemInfo(null, 3, "(0~25)mA", ElectricUnit.mA, 1, new double[] { 0.1, 10, 20 });
            CalibrationData data = new CalibrationData(3, 70, 3, new float[] { 0.1f, 10f, 20f }, new float[] { 0.1002f, 10.003f, 19.998f }, time);

            CalibrationRecordManager.SaveElectricSCaliRecord(CalibrationRole.User, item, data);

            // Built from item 3 and the time's digits.
            string file = Path.Combine(CalibrationRecordManager.ElectricSCaliRecordFolder, "3_20261218123005.txt");
            string[] lines = File.ReadAllLines(file);
            // Deleted before the checks, so a failing check leaves no file behind.
            File.Delete(file);
            // One line per calibration point.
            Assert.Equal(3, lines.Length);
            // RecordDisplayForm shows field 0 and field 5 of each line.
            string[] fields = lines[2].Split(' ');
            Assert.Equal("2026-12-18", fields[0]);
            Assert.Equal("19.998", fields[5]);
            // The nominal 20 is written without decimals, as field 4.
            Assert.Equal("20", fields[4]);
        }

        [Fact]
        public void ARepairRecordAddedIsListedFromItsYearlyFile()
        {
            // The repair date picks the yearly file the record is stored in and deleted from
            // below.
            RepairInfo info = new RepairInfo("Seal replaced", "Tester", new DateTime(2026, 12, 18), "");
            int steps = Run(new RepairInfoMgrForm(CalibrationRole.Engineer),
                TapOn<RepairInfoMgrForm>("btnRight"),
                () =>
                {
                    RepairInfoForm form = Shown<RepairInfoForm>();
                    if (form == null)
                        return false;
                    // The info is handed to the form directly instead of typed in, then saved with
                    // the title bar's right button.
                    form.Info = info;
                    Tap(Field<ucTitleBar>(form, "titleBar").RightButton);
                    return true;
                },
                () => Shown<RepairInfoForm>() == null && Close<RepairInfoMgrForm>()());
            Assert.Equal(3, steps);
            // The screen opened anew reads the record back from the records' folder.
            using (RepairInfoMgrForm again = new RepairInfoMgrForm(CalibrationRole.Engineer))
                Assert.Contains(Field<List<RepairInfo>>(again, "_allRepairInfos"), r => r.Id == info.Id && r.Operator == "Tester");
            // Removed from the repairs' yearly file chosen by the repair date.
            TimeSpanJsonProfile<RepairInfo>.Delete(info, FilePath.RepairHistory, "Maintenance", PeriodType.Year, info.RepairDate);
        }

        [Fact]
        public void EditConfigListsTheProfilesFoldersAndOpensAConfigFile()
        {
            // Two non-empty lines, so exactly two text rows are expected.
            File.WriteAllText(FilePath.Profiles_Config + "/PathsTest.config", "[General]\nKey=1\n");
            string[] rows = null;
            EditProfileForm form = new EditProfileForm(0, "EditConfig");
            // The form opens its one folder (Profiles) at once; a tap on a row opens it.
            Func<string, Func<bool>> tapRow = name => () =>
            {
                // The index is recomputed each tick, so the step waits until the name is listed;
                // rows are 65 px, so row 2 is pressed at y = 160.
                int row = Field<List<FileSystemInfo>>(form, "fileSystemInfoList").FindIndex(f => f.Name == name);
                if (row < 0)
                    return false;
                Press(Field<Control>(form, "pnlList"), new Point(240, row * 65 + 30));
                return true;
            };
            // The folder is opened first; the file's row can only be found once its listing has
            // replaced the list.
            int steps = Run(form, tapRow("Config"), tapRow("PathsTest.config"),
                () =>
                {
                    // Waits until the file's lines are loaded before closing.
                    rows = Field<List<ComplexText>>(form, "textList").Select(t => t.Text).ToArray();
                    return rows.Length > 0 && Close<EditProfileForm>()();
                });
            // Removed before the asserts, so a failing assert leaves no file behind.
            File.Delete(FilePath.Profiles_Config + "/PathsTest.config");
            Assert.Equal(3, steps);
            Assert.Equal(new[] { "[General]", "Key=1" }, rows);
        }

        [Fact]
        public void TheLogosBesideTheProgramAreOfferedAndTheOneChosenIsTaken()
        {
            // Both folders sit next to the program; the forms offer what they hold.
            string logos = Path.Combine(XmasCE.OS.Utility.StartupPath, "Logo");
            string bootLogos = Path.Combine(XmasCE.OS.Utility.StartupPath, "BootLogo");
            Directory.CreateDirectory(logos);
            Directory.CreateDirectory(bootLogos);
            // A blank 20×30 bitmap is enough, since its bytes are compared after the choice.
            using (Bitmap bmp = new Bitmap(20, 30))
                bmp.Save(Path.Combine(logos, "Plant.bmp"), ImageFormat.Bmp);
            File.WriteAllText(Path.Combine(bootLogos, "Plant.tss"), "boot logo");
            int steps = Run(new UpdateLogoForm(), () =>
            {
                UpdateLogoForm form = Shown<UpdateLogoForm>();
                if (form == null)
                    return false;
                // Buttons carry the file name without its extension.
                Tap(form.Controls.OfType<ucRadioButton>().Single(b => b.Text == "Plant"));
                return true;
            });
            Assert.Equal(1, steps);
            // The chosen bitmap is copied byte for byte to FlashDisk/Logo.bmp.
            Assert.Equal(File.ReadAllBytes(Path.Combine(logos, "Plant.bmp")), File.ReadAllBytes("FlashDisk/Logo.bmp"));

            using (UpdateBootLogoForm form = new UpdateBootLogoForm())
            {
                ucPageGrid<string> grid = Field<ucPageGrid<string>>(form, "_pnlList");
                Assert.Equal(new[] { "Plant.tss" }, grid.GetPageData(0));
                // A click takes the boot logo at once: its text lands in the system folder as
                // bootlogo.tss.
                grid.OnItemClicked("Plant.tss");
            }
            Assert.Equal("boot logo", File.ReadAllText(Path.Combine(FilePath.System, "bootlogo.tss")));
        }
        /// <summary>The steps that tap the item's row in the calibration list and then the entry of its calibration screen.</summary>
        internal static Func<bool>[] OpenItem(CalibrationItemSelectForm list, IChannel item, string entry)
        {
            // The row is fixed when the steps are built; rows are 70 px, so row 3 is pressed at y
            // = 245.
            int row = Field<List<IChannel>>(list, "Items").IndexOf(item);
            return new Func<bool>[]
            {
                () => { Press(Field<Control>(list, "liBox"), new Point(240, row * 70 + 35)); return true; },
                TapOn<CalibrationSelectForm>(entry)
            };
        }

        /// <summary>The source board's frequency as the triangle wave (item 9) that the sine and linear corrections calibrate.</summary>
        internal static CalibrationItemSelectForm TriangleFrequencyList()
        {
            ChannelManager.Entity.Mode = ManagerMode.Setup;
            // The wave is set before the list is built, so the frequency is calibrated as the
            // triangle item.
            Assert.True(ChannelManager.Entity.LoadChannel(FunctionType.ElectricS_Frequency) && ElectricityS.ChannelDic[FunctionType.ElectricS_Frequency]
                .SetConfig(new ESFrequencyConfig { Wave = ESWaveShape.Triangle }));
            // Engineer role; callers set the mode back to Normal after their run.
            return new CalibrationItemSelectForm(CalibrationRole.Engineer, ElectricityS.Entity);
        }

        [Fact]
        public void ASourceItemFromTheListIsSourcedAtEachPointAndItsCalibrationReadBack()
        {
            Assert.True(Started);
            ChannelManager.Entity.Mode = ManagerMode.Setup;
            // The measure list offers the measure board's items.
            using (CalibrationItemSelectForm measure = new CalibrationItemSelectForm(CalibrationRole.User, ElectricityM.Entity))
                Assert.Equal(4, Field<List<IChannel>>(measure, "Items").Count);
            CalibrationItemSelectForm list = new CalibrationItemSelectForm(CalibrationRole.User, ElectricityS.Entity);
            // Only outputs logged after this count are checked below.
            int before = SourceBoard.Outputs.Count;
            var steps = OpenItem(list, ElectricityS.ChannelDic[FunctionType.ElectricS_HugeSpanVoltage], "liCalibration").Concat(new[]
            {
                TapOn<ElectricCalibrationForm>("btnright"),
                TapOn<ElectricCalibrationForm>("btnright"),
                () =>
                {
                    // The actual output at the second point, as the reference meter reads it.
                    ucTable table = Field<ucTable>(Shown<ElectricCalibrationForm>(), "tbProcess");
                    // x 400 in the second row: y = header + 75 is the middle of row 1 with 50 px
                    // rows.
                    Tap(table, new Point(400, table.ColumnHeadHeight + 75));
                    return true;
                },
                Enter("0.02"),
                () => Shown<NewNumericBox>() == null && TapOn<ElectricCalibrationForm>("btnright")(),
                TapOn<ElectricCalibrationForm>("btnright"),
                TapOn<ElectricCalibrationForm>("btnright"),
                () => Shown<ElectricCalibrationForm>() == null && Close<CalibrationSelectForm>()(),
                Close<CalibrationItemSelectForm>()
            }).ToArray();
            Assert.Equal(steps.Length, Run(list, steps));
            ChannelManager.Entity.Mode = ManagerMode.Normal;

            CalibrationItemInfo item = ElectricityS.GetCalItemInfo(FunctionType.ElectricS_HugeSpanVoltage, 7);
            // The item 7 targets are joined in order, so Contains proves the three points were
            // sourced one after the other.
            Assert.Contains("7:-15 7:0 7:15", string.Join(" ", SourceBoard.Outputs.Skip(before).Where(o => o.Item == 7).Select(o => o.Item + ":" + o.Target)));
            using (ElectricCalibrationForm again = new ElectricCalibrationForm(CalibrationRole.User, ModuleType.ElectricS, item))
                Assert.Equal("0.02", Field<ucTable>(again, "tbResult")[1][1].Text);
            // Clears item 7's user calibration and its records so later runs start afresh.
            Assert.True(ElectricityS.Commands.ClearCalibrationData(CalibrationRole.User, 7));
            foreach (FileInfo record in new DirectoryInfo(CalibrationRecordManager.ElectricSCaliRecordFolder).GetFiles("7_*.txt"))
                record.Delete();
        }

        [Fact]
        public void TheTriangleFrequencysSineCorrectionSourcesItsPointsAndWritesTheActualsGiven()
        {
            Assert.True(Started);
            CalibrationItemSelectForm list = TriangleFrequencyList();
            int before = SourceBoard.Outputs.Count;
            string[] actuals = { "5.01", "40.02", "70.03", "50001" };
            var steps = OpenItem(list, ElectricityS.ChannelDic[FunctionType.ElectricS_Frequency], "liCalibration").ToList();
            steps.Add(TapOn<ESFrenquencySineCorrectForm>("btnright"));
            for (int i = 0; i < 4; i++)
            {
                int row = i;
                steps.Add(() =>
                {
                    ucTable table = Field<ucTable>(Shown<ESFrenquencySineCorrectForm>(), "CurrentTable");
                    // CurrentTable rows are 60 px under a 50 px header; row 3 is tapped at y = 50
                    // + 180 + 30 = 260, column x 385.
                    Tap(table, new Point(385, 50 + row * 60 + 30));
                    return true;
                });
                steps.Add(Enter(actuals[i]));
                steps.Add(() => Shown<NewNumericBox>() == null && TapOn<ESFrenquencySineCorrectForm>("btnright")());
            }
            steps.Add(() => Shown<ESFrenquencySineCorrectForm>() == null && Close<CalibrationSelectForm>()());
            steps.Add(Close<CalibrationItemSelectForm>());
            Assert.Equal(steps.Count, Run(list, steps.ToArray()));
            ChannelManager.Entity.Mode = ManagerMode.Normal;

            // Item 9's targets must appear in this order among the outputs logged since before.
            Assert.Contains("9:5 9:40 9:70 9:50000", string.Join(" ", SourceBoard.Outputs.Skip(before).Where(o => o.Item == 9).Select(o => o.Item + ":" + o.Target)));
            CalibrationData stored;
            // Read under the Engineer role the list was opened with.
            Assert.True(ElectricityS.Commands.GetCalibrationData(CalibrationRole.Engineer, 9, out stored));
            Assert.Equal(new float[] { 5, 40, 70, 50000 }, stored.CalibrationPoints);
            Assert.Equal(new float[] { 5.01f, 40.02f, 70.03f, 50001 }, stored.ActualsPoints);
            ElectricityS.Commands.ClearCalibrationData(CalibrationRole.Engineer, 9);
            foreach (FileInfo record in new DirectoryInfo(CalibrationRecordManager.ElectricSCaliRecordFolder).GetFiles("9_*.txt"))
                record.Delete();
        }

        [Fact]
        public void TheSineCorrectionsAmplitudeRunIsRecordedUnderTheAmplitudeItem()
        {
            Assert.True(Started);
            CalibrationItemSelectForm list = TriangleFrequencyList();
            DirectoryInfo records = new DirectoryInfo(CalibrationRecordManager.ElectricSCaliRecordFolder);
            // Gives an empty list while the record folder does not exist.
            Func<string, string[]> named = pattern => records.Exists ? records.GetFiles(pattern).Select(f => f.Name).ToArray() : new string[0];
            // Names taken before the run, so only records written by it count.
            string[] frequencyRecords = named("9_*.txt"), amplitudeRecords = named("10_*.txt");
            string[] actuals = { "1.01", "25.02" };
            var steps = OpenItem(list, ElectricityS.ChannelDic[FunctionType.ElectricS_Frequency], "liCalibration").ToList();
            // Switches the correction to its amplitude run before it starts.
            steps.Add(TapOn<ESFrenquencySineCorrectForm>("btnAmplitude"));
            steps.Add(TapOn<ESFrenquencySineCorrectForm>("btnright"));
            for (int i = 0; i < 2; i++)
            {
                int row = i;
                steps.Add(() =>
                {
                    ucTable table = Field<ucTable>(Shown<ESFrenquencySineCorrectForm>(), "CurrentTable");
                    Tap(table, new Point(385, 50 + row * 60 + 30));
                    return true;
                });
                steps.Add(Enter(actuals[i]));
                steps.Add(() => Shown<NewNumericBox>() == null && TapOn<ESFrenquencySineCorrectForm>("btnright")());
            }
            steps.Add(() => Shown<ESFrenquencySineCorrectForm>() == null && Close<CalibrationSelectForm>()());
            steps.Add(Close<CalibrationItemSelectForm>());
            Assert.Equal(steps.Count, Run(list, steps.ToArray()));
            ChannelManager.Entity.Mode = ManagerMode.Normal;

            // The amplitude is item 10: its record is 10_*.txt, and no frequency record is added.
            string[] added = named("10_*.txt").Except(amplitudeRecords).ToArray();
            // The set of frequency records must be unchanged.
            Assert.Equal(frequencyRecords, named("9_*.txt"));
            Assert.Single(added);
            ElectricityS.Commands.ClearCalibrationData(CalibrationRole.Engineer, 10);
            foreach (string record in added)
                File.Delete(Path.Combine(records.FullName, record));
        }
    }

    /// <summary>
    /// The source board's linear correction, in a test process of its own: after SetupTests' update
    /// test the source board's initialisation thread keeps reloading the board's saved channel.
    /// </summary>
    [Collection("GUI")]
    public class SetupLinearCorrectionTests
    {
        [Fact]
        public void TheLinearCorrectionOfTheTriangleFrequencySetsEachAmplitudeAndIsReadBack()
        {
            // Reading SetupTests.Started brings the boards up in this process if nothing has yet.
            Assert.True(SetupTests.Started);
            CalibrationItemSelectForm list = SetupTests.TriangleFrequencyList();
            int before = SetupTests.SourceBoard.Outputs.Count;
            var steps = SetupTests.OpenItem(list, ElectricityS.ChannelDic[FunctionType.ElectricS_Frequency], "liLinearCorrect").ToList();
            // Run shows the points, Start sources the first, Next the others; the last Next leaves Save.
            for (int i = 0; i < 7; i++)
                steps.Add(SetupTests.TapOn<CalibrationLinearCorrectForm>("btnright"));
            steps.Add(() => SetupTests.Shown<CalibrationLinearCorrectForm>() == null && SetupTests.Close<CalibrationSelectForm>()());
            steps.Add(SetupTests.Close<CalibrationItemSelectForm>());
            Assert.Equal(steps.Count, SetupTests.Run(list, steps.ToArray()));
            ChannelManager.Entity.Mode = ManagerMode.Normal;

            // At 10000 Hz, the amplitudes 0, 5, 10 and 15 V.
            Assert.Contains("10000/0 10000/5 10000/10 10000/15", string.Join(" ", SetupTests.SourceBoard.Outputs.Skip(before).Select(o => o.Target + "/" + o.Amplitude)));
            CalibrationItemInfo item = ElectricityS.GetLinearCorrectInfo(FunctionType.ElectricS_Frequency, 9);
            using (CalibrationLinearCorrectForm again = new CalibrationLinearCorrectForm(ModuleType.ElectricS, item))
                Assert.Equal("15", SetupTests.Field<ucTable>(again, "tbResult")[3][0].Text);
            // Puts item 10's linear correction data back after the run.
            Assert.True(ElectricityS.Commands.RestoreLinearCorrectData(10));
        }

        [Fact]
        public void APointAddedByTheCountTakesItsReferenceDuringTheLinearCorrection()
        {
            Assert.True(SetupTests.Started);
            CalibrationItemSelectForm list = SetupTests.TriangleFrequencyList();
            var steps = SetupTests.OpenItem(list, ElectricityS.ChannelDic[FunctionType.ElectricS_Frequency], "liLinearCorrect").ToList();
            // Run shows the 4 points; the count makes them 5, Start sources the first, Next 4 times reaches the fifth.
            steps.Add(SetupTests.TapOn<CalibrationLinearCorrectForm>("btnright"));
            // The count button opens a number box; the pad step below makes it 5.
            steps.Add(SetupTests.TapOn<CalibrationLinearCorrectForm>("btnCount"));
            steps.Add(SetupTests.Enter("5"));
            for (int i = 0; i < 5; i++)
                steps.Add(() => SetupTests.Shown<NewNumericBox>() == null && SetupTests.TapOn<CalibrationLinearCorrectForm>("btnright")());
            steps.Add(() =>
            {
                ucTable table = SetupTests.Field<ucTable>(SetupTests.Shown<CalibrationLinearCorrectForm>(), "tbProcess");
                // The fifth row is index 4: y = header + 200 + 25, its middle.
                SetupTests.Tap(table, new Point(240, table.ColumnHeadHeight + 4 * 50 + 25));
                return true;
            });
            // The fifth point's reference opens its number box (within the added point 0 ± 1).
            steps.Add(() => SetupTests.Shown<NewNumericBox>() != null && SetupTests.Close<NewNumericBox>()());
            steps.Add(() => SetupTests.Shown<NewNumericBox>() == null && SetupTests.Close<CalibrationLinearCorrectForm>()());
            steps.Add(SetupTests.Close<CalibrationSelectForm>());
            steps.Add(SetupTests.Close<CalibrationItemSelectForm>());
            // The only assertion: all steps ran, which needs the fifth row's box to have opened.
            Assert.Equal(steps.Count, SetupTests.Run(list, steps.ToArray()));
            ChannelManager.Entity.Mode = ManagerMode.Normal;
        }
    }
}
