/*
 * Runs the whole application inside xUnit and checks it through its home form and its USB command
 * port. The static constructor writes a readings file, builds a Devices host, runs the assembly's
 * entry point on a background thread, waits for the home form to show, and opens both ends of the
 * USB link file. Tests then either reach into the running program by reflection and UI-thread
 * calls, or send newline-ended command lines through Send, whose answers arrive on a queue filled
 * by a reader thread. All tests share this one program, one answer queue and one Devices host, so
 * most of them turn calibrator mode off and restore changed settings in finally blocks.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DeviceHost;
using SOLVIZA.App.Base;
using SOLVIZA.UI;
using SOLVIZA.UI.Base;
using SOLVIZA.Windows;
using SOLVIZA.Windows.Forms;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// The program (019) as Program.Main starts it, on the device stand-ins of the start command:
    /// its home screen, and the SCPI lines a PC sends over the USB port.
    /// </summary>
    [Collection("GUI")]
    public class ProgramTests
    {
        /// <summary>
        /// File that serves as the USB cable: Send writes command lines into it, the ReadAnswers
        /// thread reads answer lines out of it, and it is passed to Devices as its second argument.
        /// </summary>
        private static readonly string Link = Path.GetFullPath("program-usb");
        private static readonly Devices Devices;
        internal static readonly MainForm Home;
        private static readonly FileStream Usb;
        /// <summary>
        /// Answer lines in arrival order. Send takes exactly one per query, so an answer that no
        /// test takes stays queued and is handed out as the answer to the next query.
        /// </summary>
        private static readonly BlockingCollection<string> Answers;

        /// <summary>
        /// Runs once, before the first test of the class, and starts the one program instance that
        /// every test here drives.
        /// </summary>
        static ProgramTests()
        {
            string readings = Path.GetFullPath("program-readings.ini");
            // Puts a fieldbus module on port B and gives the measure board a current reading of
            // 12.5, the value the calibrator test later expects from CALibrator:MEASure:VALUE?.
            File.WriteAllText(readings, "[Ports]\nPortB = Fieldbus\n[MeasureBoard]\nCurrent = 12.5\n");
            Devices = new Devices(readings, Link, Path.GetFullPath("program-ble"));
            // The memory card is in.
            Directory.CreateDirectory(SOLVIZA.Core.FilePath.SDCard);
            // Main is found as the assembly's entry point and invoked with no arguments on a
            // background thread, so the program's message loop runs inside this test process and
            // ends with it.
            MethodInfo main = typeof(MainForm).Assembly.EntryPoint;
            new Thread(delegate() { main.Invoke(null, null); }) { IsBackground = true }.Start();
            FieldInfo mainform = main.DeclaringType.GetField("Mainform");
            // Main's declaring type has a public static Mainform field; it is polled for up to 90
            // s until it is set and the form is visible, because the home form exists only after
            // start-up has built it.
            SourceBoardTests.WaitFor(() => mainform.GetValue(null) != null && ((Form)mainform.GetValue(null)).Visible, 90000);
            Home = (MainForm)mainform.GetValue(null);
            // The reader thread is started before the write handle is opened, so the reading side
            // is already in place when the first command goes out.
            Answers = ReadAnswers();
            // A buffer size of 1, together with the Flush in Send, makes each command reach the
            // file at once; ReadWrite sharing lets the reader thread and the program keep the same
            // file open.
            Usb = new FileStream(Link, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            // The USB port serves SCPI once the start-up, going on behind the home screen, joins it.
            Thread.Sleep(10000);
        }

        /// <summary>Sends a line over the USB port; a query's (or an answered line's) answer line, or null.</summary>
        internal static string Send(string line, bool answered = false)
        {
            // One command per line, sent as ASCII and ended by a newline.
            byte[] bytes = Encoding.ASCII.GetBytes(line + "\n");
            Usb.Write(bytes, 0, bytes.Length);
            Usb.Flush();
            // A line without a question mark gets no answer unless the caller passes answered, so
            // Send only pauses 1 s to let the program act. Send("MODE:CALIbrator 0") returns null
            // after that second, while Send("*IDN?") waits up to 10 s for a line and fails the
            // test if none arrives.
            if (!line.Contains("?") && !answered)
            {
                Thread.Sleep(1000);
                return null;
            }
            string answer;
            Assert.True(Answers.TryTake(out answer, 10000), "no answer to " + line);
            return answer;
        }

        /// <summary>The answer lines read at the PC's end of the cable.</summary>
        private static BlockingCollection<string> ReadAnswers(string link = null)
        {
            // With no argument it reads the USB link; the BLE test passes its own path and so gets
            // a second, separate queue.
            link = link ?? Link;
            BlockingCollection<string> answers = new BlockingCollection<string>();
            new Thread(delegate()
            {
                // The file is opened read-only with ReadWrite sharing, so writers keep their
                // handles. When ReadLine returns null, the loop and the thread both end.
                using (StreamReader reader = new StreamReader(new FileStream(link, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1)))
                {
                    string text;
                    while ((text = reader.ReadLine()) != null)
                        answers.Add(text.Trim());
                }
            }) { IsBackground = true }.Start();
            return answers;
        }

        /// <summary>Whether the home screen shows its calibrator screen.</summary>
        private static bool CalibratorShown()
        {
            // The private CalibratorForm field is read off the home form. It is null until the
            // calibrator screen has been created, and its Visible flag is read on the UI thread.
            Form form = (Form)typeof(MainForm).GetField("CalibratorForm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Home);
            return form != null && OnHome(() => form.Visible);
        }

        /// <summary>Whether the home screen holds its calibrator screen open.</summary>
        private static bool CalibratorOpen()
        {
            // Unlike CalibratorShown, this checks the channel manager's mode rather than a form,
            // and it reads it from the test thread.
            return SOLVIZA.UI.Base.ChannelManager.Entity.Mode == SOLVIZA.UI.Base.ManagerMode.Calibrator;
        }

        /// <summary>
        /// Runs f on the home form's UI thread through Control.Invoke, blocks until it returns, and
        /// casts the boxed result back to T. Control state in these tests is read through it.
        /// </summary>
        internal static T OnHome<T>(Func<T> f)
        {
            return (T)Home.Invoke(f);
        }

        /// <summary>
        /// Native entry points of TdxAllLibrariesDll.dll that take a slave, a register and bytes,
        /// or a pin and a level. The battery test calls them to change what the program reads, then
        /// puts the old values back.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        private static extern void Sim_SetI2c(uint slave, uint reg, byte[] data, uint count);

        [DllImport("TdxAllLibrariesDll.dll")]
        private static extern void Sim_SetGpio(uint pin, int level);

        [Fact]
        public void WithTheMemoryCardInTheStartBacksUpTheSettings()
        {
            // The memory-card directory made in the static constructor was there at start-up; the
            // host profile must appear under its BackUp folder within 10 s.
            Assert.True(SourceBoardTests.WaitFor(() => File.Exists(SOLVIZA.Core.FilePath.SDCard + "/BackUp/data/userdata/Profiles/SOLVIZA.Host"), 10000));
        }

        [Fact]
        public void ABatteryRunningLowOffTheAdapterIsWarnedOf()
        {
            // Private flag on the home form, named isBatterAlarmAlramed, that is polled until it
            // turns true.
            FieldInfo warned = typeof(MainForm).GetField("isBatterAlarmAlramed", BindingFlags.NonPublic | BindingFlags.Instance);
            // Pin 1 goes low and the register gets 700. The finally block restores 3000 and pin 1
            // high, so later tests do not start from these values.
            Sim_SetGpio(1, 0);
            // 700 mAh left: low (under 800), not yet the shutdown limit (600).
            Sim_SetI2c(0x0B, 0x0F, BitConverter.GetBytes((ushort)700), 2);
            try
            {
                // Up to 30 s is allowed for the program to notice the new reading and set the
                // flag.
                Assert.True(SourceBoardTests.WaitFor(() => (bool)warned.GetValue(Home), 30000));
                // The warning popup is answered, as its OK button does.
                var popups = (System.Collections.IDictionary)typeof(SOLVIZA.UI.Components.PopupForms.GlobalPopupManager)
                    .GetField("_PopupDic", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                // The popup manager keeps open popups in a private static dictionary. The test
                // waits for a message popup to appear in it, sets each one's Result to OK on that
                // popup's own thread, then waits until none is left.
                Assert.True(SourceBoardTests.WaitFor(() => popups.Values.OfType<SOLVIZA.UI.Components.PopupForms.IMessagePopup>().Any(), 10000));
                foreach (var popup in popups.Values.OfType<SOLVIZA.UI.Components.PopupForms.IMessagePopup>().ToList())
                    popup.Invoke(new Action(delegate { popup.Result = DialogResult.OK; }));
                Assert.True(SourceBoardTests.WaitFor(() => !popups.Values.OfType<SOLVIZA.UI.Components.PopupForms.IMessagePopup>().Any(), 10000));
            }
            finally
            {
                Sim_SetI2c(0x0B, 0x0F, BitConverter.GetBytes((ushort)3000), 2);
                Sim_SetGpio(1, 1);
            }
        }

        [Fact]
        public void TheHomeScreenHasATileForEachAppThatOpensItsScreen()
        {
            Assert.NotNull(Home);
            // Tiles are the ucButton controls on every page of the home form's ucFlipTabControl;
            // Single throws unless there is exactly one such control.
            var tiles = OnHome(() => Home.Controls.OfType<ucFlipTabControl>().Single().Controls.Cast<Control>()
                .SelectMany(page => page.Controls.OfType<ucButton>()).ToList());
            // There must be one tile per registered application, and each tile's BindingObject is
            // the application it opens.
            Assert.Equal(Applications.Apps.Count, tiles.Count);
            Assert.Contains(tiles, t => t.BindingObject.GetType().FullName == "SOLVIZA.App.Calibrator.CalibratorApp");
            Assert.Contains(tiles, t => t.BindingObject.GetType().FullName == "SOLVIZA.App.Setup.SetupApp");
            // Waits for any calibrator mode left over by an earlier test to end before the tile
            // opens it.
            Assert.True(SourceBoardTests.WaitFor(() => !CalibratorOpen(), 10000));
            ucButton calibrator = tiles.First(t => t.BindingObject.GetType().FullName == "SOLVIZA.App.Calibrator.CalibratorApp");
            // Open is posted with BeginInvoke rather than Invoke, so a call that does not return
            // at once, such as one showing a modal screen, does not hold up the test thread.
            Home.BeginInvoke(new Action(delegate { ((IApplication)calibrator.BindingObject).Open(); }));
            Assert.True(SourceBoardTests.WaitFor(() => CalibratorShown(), 20000));
            // The screen is closed over USB, and the mode is then polled until it is off.
            Send("MODE:CALIbrator 0");
            Assert.True(SourceBoardTests.WaitFor(() => !CalibratorOpen(), 10000));
        }

        [Fact]
        public void TheFieldbusTilesSearchTheSegmentThroughTheCommModuleOnPortB()
        {
            // The FF tile must list 2 devices and the PROFIBUS PA tile 1, through the module on
            // port B.
            foreach (var tile in new[] { new { App = "SOLVIZA.App.FF.FFApp", Count = 2 }, new { App = "SOLVIZA.App.ProfibusPA.ProfibusPAApp", Count = 1 } })
            {
                IApplication app = Applications.Apps.First(a => a.GetType().FullName == tile.App);
                Home.BeginInvoke(new Action(delegate { app.Open(); }));
                Form form = null;
                // The search screen is found among the open forms by its form name and visibility.
                // The 60 s limit covers opening the app as well.
                Assert.True(SourceBoardTests.WaitFor(() => (form = OnHome(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "SearchingForm" && f.Visible))) != null, 60000), tile.App);
                // First page grid of search items inside the form; its first page's row count is
                // polled until it equals the expected count.
                var grid = OnHome(() => UILibsTests.All<SOLVIZA.Windows.Forms.ucPageGrid<SOLVIZA.UI.Fieldbus.FieldbusUI.SearchDisplayItem>>(form).First());
                Assert.True(SourceBoardTests.WaitFor(() => OnHome(() => grid.GetPageData(0).Count) == tile.Count, 60000), tile.App);
                // Setting DialogResult closes the modal form. Waiting for it to hide keeps the
                // next app from opening on top of it.
                Home.Invoke(new Action(delegate { form.DialogResult = DialogResult.Cancel; }));
                Assert.True(SourceBoardTests.WaitFor(() => OnHome(() => !form.Visible), 10000));
            }
            // Over USB, the comm module's FF and PA stack versions.
            Assert.Matches("^FF .+;PA .+$", Send("FIELDBUS:FMWVersion?"));
        }

        [Fact]
        public void TheHomeScreensHartButtonsOpenTheCommunicatorAndTheAutomaticMode()
        {
            Assert.True(SourceBoardTests.WaitFor(() => !CalibratorOpen(), 10000));
            // The calibrator's saved measure channel type is taken now, before the HART screens
            // can change it, and written back at the end.
            SOLVIZA.Module.Base.FunctionType measured = SOLVIZA.UI.Base.CalibratorChannelSettings.MChannelType;
            foreach (var button in new[] { new { Handler = "btnCommunicatorDD_Tapped", Form = "SDCMainHomeForm" }, new { Handler = "btnCalDD_Tapped", Form = "ucCalDDForm" } })
            {
                // The private tap handler is invoked directly with a null sender, posted to the UI
                // thread, and the named form must then show within 20 s.
                MethodInfo tapped = typeof(MainForm).GetMethod(button.Handler, BindingFlags.NonPublic | BindingFlags.Instance);
                Home.BeginInvoke(new Action(delegate { tapped.Invoke(Home, new object[] { null, EventArgs.Empty }); }));
                Form form = null;
                Assert.True(SourceBoardTests.WaitFor(() => (form = OnHome(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == button.Form && f.Visible))) != null, 20000), button.Form);
                Home.Invoke(new Action(delegate { form.DialogResult = DialogResult.Cancel; }));
                Assert.True(SourceBoardTests.WaitFor(() => OnHome(() => !form.Visible), 10000));
            }
            // The HART modes leave the HART channel as the measure board's and as the calibrator's
            // saved choice (settings the other tests start from): both as they were.
            Assert.True(SOLVIZA.Module.ElectricM.ElectricityM.Entity.LoadChannel(SOLVIZA.Module.Base.FunctionType.Current));
            SOLVIZA.UI.Base.CalibratorChannelSettings.MChannelType = measured;
        }

        [Fact]
        public void ShuttingDownCountsDownForConfirmationAndCanBeCancelled()
        {
            Exception error = null;
            // The power-off timer callback runs on its own thread because it only returns after
            // the countdown is cancelled. Any exception it throws is kept, so the failure message
            // shows it if the form never appears.
            Thread shutdown = new Thread(delegate() { try { SOLVIZA.Core.Power.PowerManager.PowerOffTimerCallback(null); } catch (Exception e) { error = e; } }) { IsBackground = true };
            shutdown.Start();
            Form form = null;
            // The waiting form keeps the instance it shows in a private static field, which is
            // null until that instance is shown.
            FieldInfo shown = typeof(PowerOffWaitingForm).GetField("_powerOffOrWakeUpForm", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.True(SourceBoardTests.WaitFor(() => (form = (Form)shown.GetValue(null)) != null && OnHome(() => form.Visible), 30000), error == null ? "not shown" : error.ToString());
            // The first all-digit text anywhere in the form's control tree is taken as the
            // countdown. If there is none, 20 is used as the starting value.
            string first = OnHome(() => Texts(form).FirstOrDefault(t => t.Length > 0 && t.All(char.IsDigit)));
            // Within 5 s some all-digit text must drop below that first value, for example 15
            // followed by 14, which shows that the count is going down.
            Assert.True(SourceBoardTests.WaitFor(() => OnHome(() => Texts(form).Any(t => t.Length > 0 && t.All(char.IsDigit) && int.Parse(t) < int.Parse(first ?? "20"))), 5000));
            MethodInfo cancel = typeof(PowerOffWaitingForm).GetMethod("btnCancel_Tapped", BindingFlags.NonPublic | BindingFlags.Instance);
            // Cancel is pressed through its private handler on the UI thread; the callback thread
            // must then return within 10 s.
            Home.Invoke(new Action(delegate { cancel.Invoke(form, new object[] { null, EventArgs.Empty }); }));
            Assert.True(shutdown.Join(10000));
        }

        [Fact]
        public void AfterSleepTheWakingScreenShowsUntilTheBoardsAreBackUp()
        {
            // The sleep handler's only argument is read back from the array after the call, which
            // is how reflection returns a ref or out value; it must come back true.
            object[] intoSleep = { false };
            typeof(MainForm).GetMethod("PowerManager_OnPowerToSleeped", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Home, intoSleep);
            Assert.True((bool)intoSleep[0]);
            // Resume runs on its own thread because it only returns once the boards are back.
            // Meanwhile the test thread watches the waking screen appear and then hide, and allows
            // up to 30 s for the thread to finish.
            Thread resume = new Thread(delegate() { typeof(MainForm).GetMethod("PowerManager_OnPowerResumed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Home, new object[] { true }); }) { IsBackground = true };
            resume.Start();
            Assert.True(SourceBoardTests.WaitFor(() => OnHome(() => WakingUpForm.Entity.Visible), 10000));
            Assert.True(SourceBoardTests.WaitFor(() => OnHome(() => !WakingUpForm.Entity.Visible), 30000));
            Assert.True(resume.Join(30000));
            // Once resumed, the measure module must report itself online again.
            Assert.True(SOLVIZA.Module.ElectricM.ElectricityM.Entity.IsOnline);
        }

        private static System.Collections.Generic.IEnumerable<string> Texts(Control control)
        {
            // Yields the control's own text, then the texts of all its descendants depth first. A
            // form holding a panel that holds a label "10" gives the form's text, the panel's
            // text, then "10".
            return new[] { control.Text }.Concat(control.Controls.Cast<Control>().SelectMany(Texts));
        }

        [Fact]
        public void TheCalibratorOverUsbReadsTheMeasureBoardAndSetsTheSourceBoard()
        {
            // Calibrator mode is turned on over USB, then the screen is polled until it is
            // visible.
            Send("MODE:CALIbrator 1");
            Assert.True(SourceBoardTests.WaitFor(() => CalibratorShown(), 20000));
            // The measure panel's function (the last one chosen, kept in the settings).
            Assert.NotEmpty(Send("CALibrator:MEASure:FUNCtion?"));
            // After the mA measure function is chosen, the second comma field of the measured
            // value is polled until it reads 12.5, the current written into the readings file.
            Send("CALibrator:MEASure:FUNCtion EM_mA");
            Assert.True(SourceBoardTests.WaitFor(() => float.Parse(Send("CALibrator:MEASure:VALUE?").Split(',')[1]) == 12.5f, 10000));
            Send("CALibrator:OUTPut:FUNCtion DCmA");
            Send("CALibrator:OUTPut:VALUE 5");
            // The program's COM3 is the board of SourceBoardTests, which WaitFor starts in this process.
            var board = SourceBoardTests.Board;
            // The last telegram the source board recorded must carry 5 as its target.
            Assert.True(SourceBoardTests.WaitFor(() => board.Outputs.Count > 0 && board.Outputs[board.Outputs.Count - 1].Target == 5f, 10000));
            Assert.Equal(5f, float.Parse(Send("CALibrator:OUTPut:VALUE?").Split(',')[1]));
            // OUTPut:VALUE? answers the source board's setpoint: the current's with its unit, then
            // the voltage's that the source panel's menu and number pad put out.
            Assert.Equal(new[] { "5", XmasCE.Application.Core.ElectricUnit.mA.Id.ToString() }, Send("OUTPut:VALUE?").Split(',').Skip(1));
            // Loading another function and starting output 1 at 1.25 on the UI thread must change
            // what OUTPut:VALUE? reports to 1.25.
            Assert.True(OnHome(() => ChannelManager.Entity.LoadChannel(SOLVIZA.Module.Base.FunctionType.ESMPOA, null, false)));
            Assert.True(OnHome(() => ChannelManager.Entity.StartOutput(1, 1.25)));
            Assert.Equal("1.25", Send("OUTPut:VALUE?").Split(',')[1]);
            // An empty error queue answers 0 with "No error", so any command error raised earlier
            // in the test shows up here.
            Assert.Equal("0,\"No error\"", Send("SYSTem:ERRor?"));
            Send("MODE:CALIbrator 0");
            Assert.True(SourceBoardTests.WaitFor(() => !CalibratorOpen(), 10000));
        }

        [Fact]
        public void TheHartDeviceIsFoundAndReadOverUsbOnceTheMeasureFunctionIsHart()
        {
            Send("MODE:CALIbrator 1");
            Assert.True(SourceBoardTests.WaitFor(() => CalibratorShown(), 20000));
            Send("CALibrator:MEASure:FUNCtion HART");
            // After the search, the device list is polled until it begins with "1;0,".
            Send("HART:SEARCH Zero");
            Assert.True(SourceBoardTests.WaitFor(() => Send("HART:DEVICES?").StartsWith("1;0,"), 20000));
            Send("HART:CONnect 0");
            // Connected is polled until it reads 1; the PV read over USB must then equal the PV of
            // Devices.Hart.
            Assert.True(SourceBoardTests.WaitFor(() => Send("HART:ONLDEVice:CONNected?") == "1", 20000));
            Assert.Equal(Devices.Hart.PV, float.Parse(Send("HART:ONLDEVice:PROCess:VALue? PV").Split(',')[0]));
            Assert.Equal("0,\"No error\"", Send("SYSTem:ERRor?"));
            // The measure function is set back to mA before mode goes off, because the function is
            // kept in the settings that later tests start from.
            Send("CALibrator:MEASure:FUNCtion EM_mA");
            Send("MODE:CALIbrator 0");
            Assert.True(SourceBoardTests.WaitFor(() => !CalibratorOpen(), 10000));
        }

        [Fact]
        public void BoardAndModuleCommandsAreForwardedOverUsbAndAnswered()
        {
            // Firmware version (code 6) of the measure board, as a whole frame.
            byte[] frame = new XmasCE.Protocols.Cppi.iCppiV2Telegram(1, 6).GetBytes();
            // The frame goes base64-encoded inside a quoted argument after the prefix EM:.
            // answered is true because the line has no question mark but still gets a reply.
            string answer = Send("DIAGnostic:FORWard \"EM:" + Convert.ToBase64String(frame) + "\"", true);
            Assert.StartsWith("EM:", answer);
            // The answer repeats the EM: prefix. The rest is decoded from base64 and parsed as a
            // telegram whose block, read as ASCII, must equal the measure board's firmware
            // version.
            Assert.Equal(Devices.Measure.FirmwareVersion, Encoding.ASCII.GetString(new XmasCE.Protocols.Cppi.iCppiTelegram(Convert.FromBase64String(answer.Substring(3))).Block));
            // The pressure of the module on port A (address 131).
            Assert.Equal(Devices.PortA.Pressure, double.Parse(Send("131:R:MRMD", true).Split(':')[3]), 3);
        }

        [Fact]
        public void TheLogIsListedAndReadOverUsb()
        {
            // The catalog lists file names, each followed by a semicolon.
            Assert.Contains("log.txt;", Send("TRACe:CATalog?"));
            Assert.Equal("0,\"No error\"", Send("SYSTem:ERRor?"));
        }

        [Fact]
        public void AFileWrittenOverUsbKeepsItsContentWhenTheDataIsNotBase64()
        {
            string path = Path.GetFullPath("program-mmem.txt");
            File.WriteAllText(path, "kept");
            // "@@@@" is not valid base64, so the write must leave the file unchanged and queue an
            // error. The valid write after it replaces the content and leaves the queue empty.
            Send("MMEMory:DATA \"" + path + "\",@@@@,TRUNcate");
            Assert.Equal("kept", File.ReadAllText(path));
            Assert.NotEqual("0,\"No error\"", Send("SYSTem:ERRor?"));
            Send("MMEMory:DATA \"" + path + "\"," + Convert.ToBase64String(Encoding.ASCII.GetBytes("new")) + ",TRUNcate");
            Assert.Equal("new", File.ReadAllText(path));
            Assert.Equal("0,\"No error\"", Send("SYSTem:ERRor?"));
        }

        [Fact]
        public void TheBrightnessSetByItsRawValueIsTheOneQueried()
        {
            // The current percentage is saved first and restored in finally.
            string percent = Send("SYSTem:BRIGhtness? Percentage");
            try
            {
                Send("SYSTem:BRIGhtness Percentage,60");
                // The raw value is read at 60 %, the percentage is moved to 20, and that raw value
                // is written back; the percentage must then read 60 again.
                string value = Send("SYSTem:BRIGhtness? Value");
                Send("SYSTem:BRIGhtness Percentage,20");
                Send("SYSTem:BRIGhtness Value," + value);
                Assert.Equal("60", Send("SYSTem:BRIGhtness? Percentage"));
                Assert.Equal("0,\"No error\"", Send("SYSTem:ERRor?"));
            }
            finally
            {
                Send("SYSTem:BRIGhtness Percentage," + percent);
            }
        }

        [Fact]
        public void TheDataManagerAndTheLiveDataAnswerOverUsb()
        {
            int count;
            // The count only has to parse as an integer, whatever its value.
            Assert.True(int.TryParse(Send("DATamanager:COUNt?"), out count));
            // Live data answers two comma fields, the second of which is base64 and not empty.
            string[] live = Send("DATA:LIVe?").Split(',');
            Assert.Equal(2, live.Length);
            Assert.NotEmpty(Convert.FromBase64String(live[1]));
            Assert.Equal("0,\"No error\"", Send("SYSTem:ERRor?"));
        }

        [Fact]
        public void APhoneConnectedOverBleIsAnswered()
        {
            // Bluetooth is switched on over USB, and the Devices BLE side must report advertising
            // within 20 s.
            Send("SYSTem:BLUEtooth:STATe 1");
            Assert.True(SourceBoardTests.WaitFor(() => Devices.Ble.Advertising, 20000));
            string ble = Path.GetFullPath("program-ble");
            // The BLE link file gets its own reader and queue, separate from the USB answers.
            BlockingCollection<string> answers = ReadAnswers(ble);
            using (FileStream phone = new FileStream(ble, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1))
            {
                string answer;
                Action<string> write = delegate(string line)
                {
                    byte[] bytes = Encoding.ASCII.GetBytes(line + "\n");
                    phone.Write(bytes, 0, bytes.Length);
                    phone.Flush();
                };
                // The first line connects the phone; the program asks it for its code first.
                write("*IDN?");
                Assert.True(answers.TryTake(out answer, 10000) && answer == "CODE?", answer);
                // "@" is sent as the code reply. After a second, the same query must be answered,
                // starting with the host name and a comma.
                write("@");
                Thread.Sleep(1000);
                write("*IDN?");
                Assert.True(answers.TryTake(out answer, 10000), "no answer over BLE");
                Assert.StartsWith(SOLVIZA.Core.Settings.SOLVIZAHost.Name + ",", answer);
            }
        }

        /// <summary>
        /// The control centre of the calibrator screen's status bar, the screen activated as Windows
        /// CE activates it (Xvfb has no window manager to do it).
        /// </summary>
        private static ucControlCenter OpenControlCentre()
        {
            // Calibrator mode is turned on over USB only when the screen is not already shown.
            if (!CalibratorShown())
            {
                Send("MODE:CALIbrator 1");
                Assert.True(SourceBoardTests.WaitFor(() => CalibratorShown(), 20000));
                // Its start stops the source's outputs (more than once when retried): the boards
                // are left to it until the source board has had no telegram for 1.5 s.
                for (int i = 0, count = -1; i < 8 && count != Devices.Source.Outputs.Count; i++)
                {
                    // The source board's output count is read every 1.5 s, at most 8 times, until
                    // two reads agree. For counts 3, 5, 5 the body runs twice and the loop exits
                    // at the third check.
                    count = Devices.Source.Outputs.Count;
                    Thread.Sleep(1500);
                }
            }
            Form screen = (Form)typeof(MainForm).GetField("CalibratorForm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Home);
            // OnActivated is invoked on the screen by reflection. The status bar must then have
            // the screen as its parent before it is tapped.
            screen.Invoke(new Action(delegate { typeof(Form).GetMethod("OnActivated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, new object[] { EventArgs.Empty }); }));
            Assert.Same(screen, ucStatusBar.Entity.Parent);
            UILibsTests.Tap(ucStatusBar.Entity, false);
            // Tapping the status bar opens the control centre, which is returned as the first
            // visible form of that type.
            return WaitForShown<ucControlCenter>();
        }

        private static T Field<T>(object owner, string name)
        {
            // Reads a private instance field by name from the owner's runtime type. Private fields
            // declared only on a base class are not found there.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static T WaitForShown<T>() where T : Form
        {
            T form = null;
            // Open forms are polled on the UI thread for up to 10 s for a visible T.
            Assert.True(SourceBoardTests.WaitFor(() => (form = OnHome(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible))) != null, 10000), typeof(T).Name);
            // The extra half second gives the form time to finish showing before the test taps
            // into it.
            Thread.Sleep(500);
            return form;
        }

        private static void Close(Form form)
        {
            // Setting DialogResult to Cancel ends the modal form; the wait confirms it is hidden
            // and fails after 10 s.
            form.Invoke(new Action(delegate { form.DialogResult = DialogResult.Cancel; }));
            Assert.True(SourceBoardTests.WaitFor(() => OnHome(() => !form.Visible), 10000));
        }

        [Fact]
        public void TheStatusBarShowsTheTimeTheBatteryBleAndTheModules()
        {
            // The control centre is opened only to bring the status bar onto the calibrator
            // screen, and is closed again at once.
            Close(OpenControlCentre());
            ucStatusBar bar = ucStatusBar.Entity;
            OnHome(() =>
            {
                // The shown time may be up to 5 s ahead of the clock or 60 s behind it. At
                // 12:00:30 with 12:00:00 shown the difference is 30 s, which is in range.
                Assert.InRange((DateTime.Now.TimeOfDay - TimeSpan.Parse(Field<Control>(bar, "lblTime").Text)).TotalSeconds, -5, 60);
                var battery = Field<SOLVIZA.UI.Componets.Components.ucBatteryStatusIndicator>(bar, "batteryIndicator").BatteryStatus;
                // The indicator's percentage must be above zero and equal the power manager's.
                Assert.True(battery.LifePercent > 0 && battery.LifePercent == SOLVIZA.Core.Power.PowerManager.BatteryInfo.LifePercent);
                foreach (string icon in new[] { "lblBluetooth", "lblExtAIndicator", "lblExtBIndicator" })
                    Assert.True(Field<Control>(bar, icon).Visible, icon);
                // OnHome needs a result type, so the block returns true once its asserts pass.
                return true;
            });
            Send("MODE:CALIbrator 0");
        }

        [Fact]
        public void AModuleTileOfTheControlCentreShowsTheModulesInformation()
        {
            ucControlCenter centre = OpenControlCentre();
            // Tapping the port-A tile opens the module information form. Its three tail texts are
            // read first, and the screens are closed and mode turned off before the comparison, so
            // a mismatch does not leave them open.
            UILibsTests.Tap(Field<Control>(centre, "_EPAInfo"), false);
            var info = WaitForShown<SOLVIZA.UI.Base.ModuleInformation.ModuleInformationForm>();
            string[] shown = OnHome(() => new[] { "uclbSerialNumber", "uclbFirmwareVersion", "uclbRange" }.Select(n => Field<ucListItem>(info, n).TailText).ToArray());
            Close(info);
            Close(centre);
            Send("MODE:CALIbrator 0");
            Assert.Equal(new[] { Devices.PortA.SerialNumber, "DPI150 V2.01", "(0~700) kPa" }, shown);
        }

        [Fact]
        public void TheControlCentreLocksTheScreenAndItsStatusBarOpensItAgainToUnlock()
        {
            try
            {
                // Locking from the centre must set both the screen locker and the status bar to
                // locked. The centre then opens again through the status bar, and its lock button
                // unlocks.
                UILibsTests.Tap(Field<Control>(OpenControlCentre(), "btnLock"), false);
                Assert.True(SourceBoardTests.WaitFor(() => ScreenLocker.Entity.Locked && ucStatusBar.Entity.Locked, 5000));
                UILibsTests.Tap(Field<Control>(OpenControlCentre(), "btnLock"), false);
                Assert.True(SourceBoardTests.WaitFor(() => !ScreenLocker.Entity.Locked, 5000));
            }
            finally
            {
                // Forced unlocked in finally so that later tests never start on a locked screen.
                ScreenLocker.Entity.Locked = false;
                Send("MODE:CALIbrator 0");
            }
        }

        [Fact]
        public void TheControlCentreOpensTheExtConfigAndTheDiagnosisCentre()
        {
            // The host's SelmetraEnable flag is saved, turned on for the Ext button's form, and
            // restored in finally.
            bool selmetra = SOLVIZA.Core.Settings.SOLVIZAHost.SelmetraEnable;
            SOLVIZA.Core.Settings.SOLVIZAHost.SelmetraEnable = true;
            try
            {
                ucControlCenter centre = OpenControlCentre();
                UILibsTests.Tap(Field<Control>(centre, "btnExt"), false);
                Close(WaitForShown<SOLVIZA.UI.Base.SettingForms.ExternSelmetraConfigForm>());
                UILibsTests.Tap(Field<Control>(centre, "btnNotify"), false);
                Close(WaitForShown<SOLVIZA.UI.Diagnosis.DiagnosisCenterForm>());
                Close(centre);
            }
            finally
            {
                SOLVIZA.Core.Settings.SOLVIZAHost.SelmetraEnable = selmetra;
                Send("MODE:CALIbrator 0");
            }
        }

        [Fact]
        public void TheControlCentreSwitchesTheLoopPowerAndBleAndSavesASnapshot()
        {
            var measure = SOLVIZA.Module.ElectricM.ElectricityM.Entity;
            // Loop power and BLE state are saved so the test can check that each one flips, and
            // restore them in finally.
            bool loop = Devices.Measure.LoopPower, ble = Devices.Ble.Advertising;
            try
            {
                ucControlCenter centre = OpenControlCentre();
                UILibsTests.Tap(Field<Control>(centre, "btnBlueTooth"), false);
                Assert.True(SourceBoardTests.WaitFor(() => Devices.Ble.Advertising != ble, 20000), "BLE");
                // Off the middle: a press at the same point of a window of the same size within
                // the double-click time is a double click to Mono.
                Control power = Field<Control>(centre, "btn24V");
                // Taps at a quarter of the 24 V button's width and height, a point the other taps
                // do not use.
                UILibsTests.TapAt(OnHome(() => power.PointToScreen(new System.Drawing.Point(power.Width / 4, power.Height / 4))), false);
                Assert.True(SourceBoardTests.WaitFor(() => Devices.Measure.LoopPower != loop && measure.LoopPowerEnabled != loop, 5000), "24 V");
                // The time floor is set one second early, so a snapshot written within the same
                // second still counts.
                DateTime tapped = DateTime.Now.AddSeconds(-1);
                UILibsTests.Tap(Field<Control>(centre, "btnSnapShot"), false);
                Assert.True(SourceBoardTests.WaitFor(() => Directory.Exists(SOLVIZA.Core.FilePath.Snapshots)
                    && new DirectoryInfo(SOLVIZA.Core.FilePath.Snapshots).GetFiles("*.png").Any(f => f.LastWriteTime >= tapped), 10000));
                // Taking a snapshot must also close the centre.
                Assert.True(SourceBoardTests.WaitFor(() => OnHome(() => !centre.Visible), 10000));
            }
            finally
            {
                // Closes any control centre still visible, for example after an assertion failed
                // partway through.
                foreach (ucControlCenter open in OnHome(() => Application.OpenForms.OfType<ucControlCenter>().Where(f => f.Visible).ToList()))
                    Close(open);
                measure.SetLoopPower(loop);
                Send("SYSTem:BLUEtooth:STATe " + (ble ? 1 : 0));
                // The memory card stays behind for the classes run after (the data manager counts its snapshots).
                if (Directory.Exists(SOLVIZA.Core.FilePath.Snapshots))
                    Directory.Delete(SOLVIZA.Core.FilePath.Snapshots, true);
                Send("MODE:CALIbrator 0");
            }
        }

        [Fact]
        public void CommandErrorsQueueTheirCodesUntilRead()
        {
            Assert.StartsWith(SOLVIZA.Core.Settings.SOLVIZAHost.Name + ",", Send("*IDN?"));
            // An unknown header must queue -113, and reading it takes it off the queue.
            Send("NO:SUCH:HEADer");
            Assert.StartsWith("-113,", Send("SYSTem:ERRor?"));
            Send("MODE:CALIbrator 1");
            Send("CALibrator:OUTPut:FUNCtion DCmA");
            // For DCmA, 99 must be refused with -220.
            Send("CALibrator:OUTPut:VALUE 99");
            Assert.StartsWith("-220,", Send("SYSTem:ERRor?"));
            Send("MODE:CALIbrator 0");
            // Both errors have been read, so the queue answers empty.
            Assert.Equal("0,\"No error\"", Send("SYSTem:ERRor?"));
            Assert.True(SourceBoardTests.WaitFor(() => !CalibratorOpen(), 10000));
        }

        [Fact]
        public void TheBarometersProductionCalibrationOfThreePointsIsWrittenAndReadBack()
        {
            // As the start does on a device with the barometer (ATM).
            SOLVIZA.Core.Platform.BMP.BMP388.Initialize();
            // Two quoted lists are written; the read-back interleaves them entry by entry (1000,
            // 1001, then 1010, 1011, and so on) and ends with three zeros.
            Send("CALibration:BARosensor:DATA 3721,2,\"1000,1010,1020\",\"1001,1011,1021\",2026,12,20");
            Assert.Equal("1000,1001,1010,1011,1020,1021,0,0,0", Send("CALibration:BARosensor:DATA? 3721,2"));
        }

        [Fact]
        public void AnUpdatePackageDownloadedUnderItsDefaultNameIsHandedToTheUpdater()
        {
            // The package holds an App.Updater.exe that writes down its arguments (the registry
            // initializer's stand-in under the updater's name).
            string content = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // A copy of App.InitialRegistry.exe, renamed App.Updater.exe, goes into a temp folder.
            Directory.CreateDirectory(content);
            File.Copy("App.InitialRegistry.exe", Path.Combine(content, "App.Updater.exe"));
            string zipped = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // FastZip is loaded by name and used through dynamic, so the test needs no
            // compile-time reference to the zip library.
            dynamic zip = Activator.CreateInstance(Type.GetType("ICSharpCode.SharpZipLib.Zip.FastZip, ICSharpCode.SharpZipLib"));
            zip.Password = "UPDATE_PACKAGE_PASSWORD";
            zip.CreateZip(zipped, content, true, null);
            byte[] package = File.ReadAllBytes(zipped);
            // UPDate:INIt must answer 1 before any chunk is sent.
            Assert.Equal("1", Send("UPDate:INIt", true));
            // The package goes in 3000-byte chunks, each sent as base64 with its CRC-16 sum. A
            // 7000-byte package goes as 3000, 3000 and 1000 bytes, and each chunk must be answered
            // 1.
            for (int i = 0; i < package.Length; i += 3000)
            {
                byte[] chunk = package.Skip(i).Take(3000).ToArray();
                Assert.Equal("1", Send("UPDate:DOWNload " + Convert.ToBase64String(chunk) + "," + new XmasCE.CRC.CRCEntity(XmasCE.CRC.CRCCoding.Method_CRC_16).Sum(chunk), true));
            }
            // The reported size must equal the package length.
            Assert.Equal(package.Length.ToString(), Send("UPDate:INFo?"));
            // The start time is set one second early, so a folder created within the same second
            // still counts.
            DateTime start = DateTime.Now.AddSeconds(-1);

            Send("UPDate:STARt");
            Assert.Equal("0,\"No error\"", Send("SYSTem:ERRor?"));
            string log = null;
            // Polls for up to 20 s for an Update* folder created after the start, under Temp in
            // the update path, that holds App.InitialRegistry.log.
            Assert.True(SourceBoardTests.WaitFor(() => (log = new DirectoryInfo(SOLVIZA.Core.FilePath.AppUpdateZipPath + "/Temp").GetDirectories("Update*")
                .Where(d => d.CreationTime >= start).Select(d => Path.Combine(d.FullName, "App.InitialRegistry.log")).FirstOrDefault(File.Exists)) != null, 20000));
            // Asked to confirm and to show the result.
            Assert.Contains(";ShowResult=True", File.ReadAllText(log));
            Assert.DoesNotContain("NeedComfirm=False", File.ReadAllText(log));
            // After the run, another INIt must still answer 1.
            Assert.Equal("1", Send("UPDate:INIt", true));
        }
    }
}
