/*
 * Runs the updater end to end and checks its effects. Each test builds a package folder and a root
 * folder under the temp path, runs UpdateHelper.Update or the updater's Main on one shared
 * background thread, and then checks the boot data file, the copied application or the text the
 * result view showed. While the updater's dialogs hold that thread, Windows Forms timers on the
 * same thread poll the open forms, reading controls by reflection or clicking them with XTest
 * pointer events. The static constructor runs before any test, so the worker thread exists and the
 * registry initializer is in place before an update asks for a reboot.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using App.Updater;
using SOLVIZA.Windows.Forms;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// 007 App.Updater: an update of a service package into a root folder (the serial-number gate,
    /// the application into the backup boot slot, a module's firmware into the stand-in board), and
    /// the recovery started without arguments, driven by real clicks under Xvfb. The boot slots are
    /// the boot.dll stand-in's (FlashDisk/SOLVIZA/boot.data below the working folder); the reboot is
    /// asked of the App.InitialRegistry stand-in (LinkStart).
    /// </summary>
    public class UpdaterTests
    {
        /// <summary>
        /// Relative to the working folder and shared by all tests, so each test reads the slot
        /// before and after an update instead of assuming one.
        /// </summary>
        private const string BootData = "FlashDisk/SOLVIZA/boot.data";

        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11.so.6")] private static extern int XFlush(IntPtr display);
        [DllImport("libXtst.so.6")] private static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, UIntPtr delay);
        [DllImport("libXtst.so.6")] private static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool isPress, UIntPtr delay);

        // The updater's windows (its splash screen first of all) belong to the one thread that runs
        // the updater, as in the program: every test runs the updater on this thread.
        private static readonly System.Collections.Concurrent.BlockingCollection<Action> work = new System.Collections.Concurrent.BlockingCollection<Action>();

        /// <summary>
        /// Queues the action for the worker thread and blocks the caller until it has run. Any
        /// exception is rethrown here, wrapped, so the test fails on its own thread.
        /// </summary>
        private static void OnUpdaterThread(Action action)
        {
            Exception failure = null;
            using (System.Threading.ManualResetEvent done = new System.Threading.ManualResetEvent(false))
            {
                work.Add(delegate
                {
                    try { action(); }
                    catch (Exception e) { failure = e; }
                    // Set sits outside the try, so the waiting caller is released even when the
                    // action throws.
                    done.Set();
                });
                done.WaitOne();
            }
            if (failure != null)
                throw new Exception("on the updater's thread", failure);
        }

        static UpdaterTests()
        {
            // A single consumer takes queued actions one at a time in the order they were added,
            // so tests that run at the same time still take turns. IsBackground keeps it from
            // holding the process open.
            new System.Threading.Thread(delegate () { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
            // Where the device keeps the registry initializer the updater starts.
            Directory.CreateDirectory("FlashDisk/SOLVIZA/registry");
            // Overwrite is true so a second run does not fail on the existing copy.
            File.Copy("App.InitialRegistry.exe", "FlashDisk/SOLVIZA/registry/App.InitialRegistry.exe", true);
        }

        private static string NewFolder()
        {
            // The "N" format gives a Guid of 32 hex digits, so every call makes a fresh, empty
            // folder.
            string path = Path.Combine(Path.GetTempPath(), "updater-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>A service package: Update.ini, and the application's SOLVIZA.exe with the text given.</summary>
        private static string Package(string updateIni, string app)
        {
            string path = NewFolder();
            File.WriteAllText(Path.Combine(path, "Update.ini"), updateIni);
            Directory.CreateDirectory(Path.Combine(path, "Application"));
            File.WriteAllText(Path.Combine(path, "Application/SOLVIZA.exe"), app);
            return path;
        }

        /// <summary>A root folder whose host settings hold the instrument's serial number.</summary>
        private static string Root(string serialNumber)
        {
            string root = NewFolder();
            Directory.CreateDirectory(Path.Combine(root, "userdata/Profiles"));
            // Writes the serial number under a [General] section with CRLF line ends.
            File.WriteAllText(Path.Combine(root, "userdata/Profiles/SOLVIZA.Host"), "[General]\r\nSerialNumber=" + serialNumber + "\r\n");
            return root;
        }

        private static string CurrentSlot()
        {
            // Only the exact trimmed text "current=1" selects boot_b. A missing file or any other
            // content, such as "current=0", gives boot_a.
            return File.Exists(BootData) && File.ReadAllText(BootData).Trim() == "current=1" ? "boot_b" : "boot_a";
        }

        [Fact]
        public void AnUpdateCopiesTheApplicationIntoTheBackupSlotOnlyForAListedSerialNumber()
        {
            string package = Package("{\"SNLists\": \"SN1001, SN1002\", \"LinkStart\": true}", "new application");

            // SN9999 is not in the package's list. The current slot must stay the same and the
            // other slot under this root must get no application.
            string refused = Root("SN9999");
            string slot = CurrentSlot();
            OnUpdaterThread(() => UpdateHelper.Update(new UpdateInfo(string.Format("ServicePath={0};RootPath={1};ShowResult=False", package, refused))));
            Assert.Equal(slot, CurrentSlot());
            Assert.False(File.Exists(Path.Combine(refused, slot == "boot_a" ? "boot_b" : "boot_a", "SOLVIZA.exe")));

            // SN1002 is listed, so the same package must switch the current slot and leave the new
            // application in it.
            string root = Root("SN1002");
            OnUpdaterThread(() => UpdateHelper.Update(new UpdateInfo(string.Format("ServicePath={0};RootPath={1};ShowResult=False", package, root))));
            Assert.NotEqual(slot, CurrentSlot());
            Assert.Equal("new application", File.ReadAllText(Path.Combine(root, CurrentSlot(), "SOLVIZA.exe")));
        }

        [Fact]
        public void AnUpdateWritesTheModuleFirmwareIntoTheBoardThroughItsLoader()
        {
            // The board listens on COM3 and is disposed when the test ends.
            using (ModuleLoaderSim.ModuleLoaderSim board = new ModuleLoaderSim.ModuleLoaderSim("COM3"))
            {
                string package = Package("{\"LinkStart\": true}", "application");
                // A 0x500-byte (1280) image filled by a Random seeded with 7, so every run writes
                // the same bytes. The version text is then placed at offset 0x200 (512).
                byte[] image = new byte[0x500];
                new Random(7).NextBytes(image);
                byte[] version = System.Text.Encoding.ASCII.GetBytes("ES-EX V1.01.00.00 ES-EX V1.0");
                Array.Copy(version, 0, image, 0x200, version.Length);
                File.WriteAllBytes(Path.Combine(package, "ES.bin"), image);

                string root = Root("SN1");
                string shown = null;
                // The arguments report V1.00 as the board's current firmware, against V1.01 in the
                // image, so an update is due.
                OnUpdaterThread(() => shown = UpdateShowingResult(string.Format(
                    "ServicePath={0};RootPath={1};ShowResult=True;ESModuleResetType=0;ESModuleFWVersion=ES-EX V1.00.00.00;ESModuleHWVersion=V1.0",
                    package, root), "AppUpdate_Electricity_Source"));

                Assert.True(board.Reset);
                // Only the first 1280 bytes of the board's flash are compared with the image.
                Assert.Equal(image, board.Flash.Take(image.Length).ToArray());
                Assert.True(board.Completed);
                Assert.True(board.Exited);
                Assert.Equal("ES-EX V1.01.00.00 √", shown);
            }
        }

        [Fact]
        public void AModuleUpdateThatNoBoardTakesIsShownAsFailed()
        {
            // No temperature module answers its loader on COM4.
            string package = Package("{\"LinkStart\": true}", "application");
            // No board is opened on any port here, and the file holds only the version text.
            File.WriteAllBytes(Path.Combine(package, "TMS.bin"), System.Text.Encoding.ASCII.GetBytes("TMS-EX V1.01.00.00 TMS-EX V1.0"));
            string shown = null;
            OnUpdaterThread(() => shown = UpdateShowingResult(string.Format(
                "ServicePath={0};RootPath={1};ShowResult=True;TMSModuleResetType=1;TMSModuleFWVersion=TMS-EX V1.00.00.00;TMSModuleHWVersion=V1.0",
                package, Root("SN1")), "AppUpdate_TMSModule"));
            Assert.Equal("TMS-EX V1.01.00.00 ×", shown);
        }

        [Fact]
        public void TheRecoveryUpdatesFromThePackageChosenBesideTheUpdater()
        {
            // Each package's application text equals its own file name, which shows which package
            // was installed.
            string[] packages = { "RecoveryA.HFCupdate", "RecoveryB.HFCupdate" };
            foreach (string name in packages)
            {
                string folder = Package("{\"LinkStart\": true}", name);
                // FastZip is created by type name and driven through dynamic. CreateZip takes the
                // zip path, the source folder, whether to recurse and a file filter.
                dynamic zip = Activator.CreateInstance(Type.GetType("ICSharpCode.SharpZipLib.Zip.FastZip, ICSharpCode.SharpZipLib"));
                zip.Password = "PACKAGE_PASSWORD_PLACEHOLDER";
                zip.CreateZip(Path.Combine(XmasCE.OS.Utility.StartupPath, name), folder, true, null);
            }
            int step = 0;
            try
            {
                OnUpdaterThread(() => step = DriveRecovery());
                // A result of 3 means all three taps landed on their expected screens.
                Assert.Equal(3, step);
                Assert.Equal("RecoveryB.HFCupdate", File.ReadAllText(Path.Combine(SOLVIZA.Core.FilePath.Root, CurrentSlot(), "SOLVIZA.exe")));
            }
            finally
            {
                // Removes the zips beside the updater so no later run finds them.
                foreach (string name in packages)
                    File.Delete(Path.Combine(XmasCE.OS.Utility.StartupPath, name));
            }
        }

        [Fact]
        public void TheProgramStartedInAProcessOfItsOwnEndsWhenTheUpdaterAsksItToExit()
        {
            // Runs DeviceHost.exe under mono as a separate process.
            System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceHost.exe")) { UseShellExecute = false };
            using (System.Diagnostics.Process program = System.Diagnostics.Process.Start(start))
            {
                try
                {
                    // Waits up to 120 s for the main window to appear before asking the program to
                    // exit.
                    Assert.True(SourceBoardTests.WaitFor(() => XmasCE.OS.Native.FindWindow(null, FilePathHelper.AppMainFormText) != IntPtr.Zero, 120000));
                    UpdateEntity.KillApp();
                    Assert.True(program.WaitForExit(30000));
                }
                finally
                {
                    // Kills the program if it is still running after a failure, so no process is
                    // left behind.
                    if (!program.HasExited)
                        program.Kill();
                }
            }
        }

        /// <summary>Updates with the arguments given; returns the version and the result that the result view shows in the row named.</summary>
        private static string UpdateShowingResult(string arguments, string rowName)
        {
            string shown = null;
            // A Forms timer fires on this thread's message loop, so it still ticks every 300 ms
            // while Update's modal windows pump messages.
            Timer reader = new Timer { Interval = 300 };
            reader.Tick += delegate
            {
                UpdateInfomationNew view = Application.OpenForms.OfType<UpdateInfomationNew>().FirstOrDefault();
                if (view == null)
                    return;
                // Stops first so a second tick cannot act on the same view.
                reader.Stop();
                // First throws if no row carries the localized name. The exception is raised on
                // the updater thread and reported through OnUpdaterThread.
                TableRow row = Field<ucTable>(view, "table", null).Rows.First(r => r[0].Text == StrResources.GetString(rowName));
                shown = row[1].Text + " " + row[2].Text;
                // Setting DialogResult closes the modal view, which lets Update return.
                view.DialogResult = DialogResult.Cancel;
            };
            reader.Start();
            UpdateHelper.Update(new UpdateInfo(arguments));
            // If no view ever opened, the timer is stopped here and null is returned.
            reader.Stop();
            return shown;
        }

        /// <summary>Starts the updater without arguments and taps OK, package B, OK as the screens come; returns the taps.</summary>
        private static int DriveRecovery()
        {
            IntPtr display = XOpenDisplay(null);
            int step = 0;
            Timer driver = new Timer { Interval = 300 };
            driver.Tick += delegate
            {
                // The last visible open form is taken as the screen in front.
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                Control target = null;
                // Each step acts only on the form it expects. Any other form leaves target null
                // and the next tick tries again.
                if (step == 0 && form is RecoveryTipForm)
                    target = Field<ucButton>(form, "titleBar", "RightButton");
                else if (step == 1 && form is PackSelectForm)
                    target = Field<Control>(form, "panel", null).Controls.Cast<Control>().First(c => c.Text == "RecoveryB");
                else if (step == 2 && form is PackSelectForm)
                    target = Field<ucButton>(form, "titleBar", "RightButton");
                if (target == null)
                    return;
                // Counted before the click so a later tick cannot tap the same target twice.
                step++;
                System.Drawing.Point point = target.PointToScreen(new System.Drawing.Point(target.Width / 2, target.Height / 2));
                // Stopped during the click because Pump calls DoEvents, which could otherwise run
                // this handler again.
                driver.Stop();
                // Screen -1 means the current screen. The pointer moves to the control's centre
                // and messages are pumped for 100 ms, then button 1 is pressed and released 50 ms
                // apart.
                XTestFakeMotionEvent(display, -1, point.X, point.Y, UIntPtr.Zero);
                XFlush(display);
                Pump(100);
                XTestFakeButtonEvent(display, 1, true, UIntPtr.Zero);
                XFlush(display);
                Pump(50);
                XTestFakeButtonEvent(display, 1, false, UIntPtr.Zero);
                XFlush(display);
                driver.Start();
            };
            driver.Start();
            // Calls the non-public static Main with an empty argument array, which starts the
            // recovery and returns only when the updater ends.
            typeof(UpdateHelper).Assembly.GetType("App.Updater.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new string[0] });
            driver.Stop();
            return step;
        }

        private static void Pump(int milliseconds)
        {
            // Keeps handling window messages for the given time, sleeping 10 ms between passes so
            // it does not spin.
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>The form's private field, or the property of it named.</summary>
        private static T Field<T>(Form form, string field, string property) where T : class
        {
            // Looks the field up on the form's runtime type.
            object value = form.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            // With a null property name the field's own value is returned. Otherwise the named
            // public property is read from that value.
            return (T)(property == null ? value : value.GetType().GetProperty(property).GetValue(value, null));
        }
    }
}
