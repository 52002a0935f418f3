using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Linq;
using System.Windows.Forms;
using ElectricBoards;
using FieldbusCommServer;
using HartModem;
using SOLVIZA.App.Base;
using SOLVIZA.Core.Settings;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.Module.ElectricM.Hart;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.UI.HART;
using SOLVIZA.UI.HART.Components;
using SOLVIZA.UI.HART.HartCommunicatorPreConnection;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.Resources.Themes;
using SOLVIZA.UI.Fieldbus;
using SOLVIZA.UI.Fieldbus.FieldbusUI;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// The screens of 006, 009 and 029 as the program opens them: the fieldbus screens (FF) against
    /// the comm server stand-in's segment, the HART screens against the modem stand-in's field device.
    /// </summary>
    [Collection("GUI")]
    public class ScreensTests : IClassFixture<ScreensTests.MeasureChannel>
    {
        /// <summary>
        /// Leaves the measure board on the voltage channel, as the other tests find it at their
        /// start (the channel chosen is kept in the settings).
        /// </summary>
        public class MeasureChannel : IDisposable
        {
            public void Dispose()
            {
                if (field != null)
                    ElectricityM.Entity.LoadChannel(SOLVIZA.Module.Base.FunctionType.Voltage);
            }
        }

        static ScreensTests()
        {
            ThemeResourceManager.CurrentThemeName = "Dark";
        }

        // The measure board on COM1 and, on the HART modem (COM2), a field device at address 0.
        private static MeasureBoardSim board;
        private static HartFieldDevice field;

        /// <summary>
        /// Connects to the field device as the HART screens do (once, or again after the device was
        /// lost): HartPreConnectionForm's wiring (loop powered by the calibrator), its search, and a
        /// tap on the device found. Returns the row the search listed.
        /// </summary>
        private static string ConnectHart()
        {
            if (field == null)
            {
                board = new MeasureBoardSim();
                field = new HartFieldDevice();
                // The device's loop is wired into the mA input.
                board.Loop = () => field.AnalogOutput;
                ElectricityM.Initializer();
                Assert.True(SourceBoardTests.WaitFor(() => ElectricityM.IsElectricityInitializedFinish && ElectricityM.Entity.IsOnline, 20000));
            }
            if (HartService.Entity.IsHartConnected)
                return null;
            // The HART channel is the measure board's channel, as the home screen has it before it opens the form.
            Assert.True(ElectricityM.Entity.LoadChannel(SOLVIZA.Module.Base.FunctionType.HartCurrentChannel));
            string found = null;
            AppsTests.WhenShown<Form>("HartPreConnectionForm", form =>
            {
                Touch(UILibsTests.All<ucBaseControl>(form).First(c => c.Tag is int && (int)c.Tag == 12));
                Assert.True(SourceBoardTests.WaitFor(() => { UILibsTests.Pump(100); return HartList(form).Any(); }, 15000));
                PollingForm.PollingItem item = HartList(form).First();
                found = item.DeviceType + " " + item.Device.PollingAddress;
                UILibsTests.All<ucPageGrid<PollingForm.PollingItem>>(form).First().OnItemClicked(item);
            });
            Assert.Equal(DialogResult.OK, HartFormManager.ShowHartForms("PollingForm"));
            Assert.True(HartService.Entity.IsHartConnected);
            return found;
        }

        /// <summary>Connects to the device on the loop again: leaving the HART channel drops the one connected.</summary>
        private static string ConnectHartAgain()
        {
            Assert.True(ElectricityM.Entity.LoadChannel(SOLVIZA.Module.Base.FunctionType.Voltage));
            return ConnectHart();
        }

        /// <summary>A tap on the control, as its gesture reports it (wherever the screen shows it).</summary>
        internal static void Touch(ucBaseControl control)
        {
            typeof(ucBaseControl).GetMethod("OnTap", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { null });
            UILibsTests.Pump(300);
        }

        private static List<PollingForm.PollingItem> HartList(Form form)
        {
            return UILibsTests.All<ucPageGrid<PollingForm.PollingItem>>(form).First().GetPageData(0);
        }

        /// <summary>Taps the row of a HART list form (ItemList, ServiceForm) that stands for name.</summary>
        private static void TapHartItem(Form form, string name)
        {
            ucPageGrid<HartItemInfo> grid = UILibsTests.All<ucPageGrid<HartItemInfo>>(form).First();
            grid.OnItemClicked(grid.GetPageData(0).First(i => i.Name == name));
        }

        /// <summary>Edits a setup item in ItemList: the script answers the editor the tap opens.</summary>
        private static void EditHartItem<T>(string name, Action<T> editor) where T : Form
        {
            EditHartItem(name, typeof(T).Name, editor);
        }

        private static void EditHartItem<T>(string name, string editorName, Action<T> editor) where T : Form
        {
            AppsTests.WhenShown<Form>("ItemList", list =>
            {
                AppsTests.WhenShown<T>(editorName, e =>
                {
                    editor(e);
                    UILibsTests.Pump(500);
                });
                // The list reads its items first.
                UILibsTests.Pump(2000);
                TapHartItem(list, name);
                UILibsTests.Pump(1000);
                list.DialogResult = DialogResult.Cancel;
            });
            HartFormManager.ShowHartForms("ItemList");
        }

        /// <summary>
        /// Sets a number in the editor and, as the program runs it, with the popup manager started
        /// (here only once the editor is up); gives the text of the message popup that follows,
        /// answered OK.
        /// </summary>
        private static string EnterHartNumberForMessage(string name, double value)
        {
            string message = null;
            Thread reader = new Thread(() =>
            {
                if (!SourceBoardTests.WaitFor(() => GlobalPopupManager.PopupDic.Values.OfType<IMessagePopup>().Any(), 20000))
                    return;
                IMessagePopup popup = GlobalPopupManager.PopupDic.Values.OfType<IMessagePopup>().First();
                message = (string)typeof(IMessagePopup).GetField("_message", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(popup);
                popup.Result = DialogResult.OK;
            });
            try
            {
                EditHartItem<NewNumericBox>(name, box =>
                {
                    AutoResetEvent started = GlobalPopupManager.InitializedEvent;
                    GlobalPopupManager.Start();
                    if (started != null) started.WaitOne(5000); else Thread.Sleep(1000);
                    reader.Start();
                    box.Value = value;
                    box.DialogResult = DialogResult.OK;
                });
                reader.Join();
            }
            finally
            {
                GlobalPopupManager.Stop();
            }
            return message;
        }

        [Fact]
        public void TheHartScreensConnectShowTheProcessValuesAndSendAnEditedSetupItem()
        {
            string found = ConnectHart();
            Assert.True(found == null || found == "6001 0", found);
            field.PV = 3.5f;
            field.PVUnit = 7;
            string[] process = null;
            AppsTests.WhenShown<Form>("ProcessForm", form =>
            {
                UILibsTests.Pump(3000);
                process = new[] { "PV", "PVUnit" }.Select(n => HartService.Entity.HART.OnlineHartDDDevice.FindParam(n).ToString()).ToArray();
                form.DialogResult = DialogResult.Cancel;
            });
            HartFormManager.ShowHartForms("ProcessForm");
            Assert.Equal(new[] { "3.5", "bar" }, process);

            EditHartItem<NewNumericBox>("Damping", box =>
            {
                box.Value = 2.5;
                box.DialogResult = DialogResult.OK;
            });
            Assert.Equal(2.5f, field.Damping);

            string[] service = null;
            AppsTests.WhenShown<Form>("ServiceForm", form =>
            {
                service = UILibsTests.All<ucPageGrid<HartItemInfo>>(form).First().GetPageData(0).Select(i => i.Name).ToArray();
                form.DialogResult = DialogResult.Cancel;
            });
            HartFormManager.ShowHartForms("ServiceForm");
            Assert.Equal(new[] { "LoopTest", "DATrim", "PressureZero", "SensorTrim", "ReRange" }, service);
        }

        [Fact]
        public void AHartWriteThatTheDeviceRefusesOrLeavesUnansweredIsReported()
        {
            ConnectHart();
            field.WriteProtected = true;
            try
            {
                string message = EnterHartNumberForMessage("Damping", 1.5);
                Assert.Equal("In write protect mode", message);
                Assert.NotEqual(1.5f, field.Damping);
            }
            finally
            {
                field.WriteProtected = false;
            }

            // Another device on the loop: the connected one no longer answers.
            string offline = null;
            OnNotifyDeviceOfflineEvetHandler handler = type => offline = type;
            HartService.Entity.OnNotifyDeviceOffline += handler;
            uint id = field.DeviceId;
            field.DeviceId = id + 1;
            try
            {
                EditHartItem<NewNumericBox>("Damping", box =>
                {
                    box.Value = 1.5;
                    box.DialogResult = DialogResult.OK;
                });
            }
            finally
            {
                field.DeviceId = id;
                HartService.Entity.OnNotifyDeviceOffline -= handler;
            }
            Assert.NotNull(offline);
        }

        [Fact]
        public void ThePVUnitListHoldsTheDevicesUnitsOfItsQuantityAndSendsTheOneChosen()
        {
            ConnectHart();
            string[] units = null;
            EditHartItem<Form>("PVUnit", "RadioListForm", list =>
            {
                List<ucRadioButton> buttons = UILibsTests.All<ucRadioButton>(list).ToList();
                units = buttons.Select(b => b.Text + (b.Checked ? "*" : "")).ToArray();
                Touch(buttons.First(b => b.Text == "kPa"));
            });
            Assert.Equal(new[] { "psi", "bar*", "mbar", "Pa", "kPa" }, units);
            Assert.Equal(12, field.PVUnit);
        }

        [Fact]
        public void TheHartCommunicatorAppIsListedAndOpensItsModeChoiceForTheConnectedDevice()
        {
            ConnectHart();
            ApplicationsConfig.SetAppVisible("SOLVIZA.App.HARTCommunicator", true);
            IApplication app = Applications.LoadApps().FirstOrDefault(a => a.GetType().FullName == "SOLVIZA.App.HARTCommunicator.HARTCommunicatorApp");
            Assert.NotNull(app);
            bool shown = false;
            AppsTests.WhenShown<Form>("HARTModeSelectForm", form =>
            {
                shown = true;
                form.DialogResult = DialogResult.Cancel;
            });
            app.Open();
            Assert.True(shown);
        }

        [Fact]
        public void TheHartDeviceDescriptionIsFoundOnTheMemoryCard()
        {
            ConnectHart();
            // The field device: manufacturer 0x60, type 0x6001 (its low byte below universal revision 7), revision 1.
            string folder = SOLVIZA.Core.FilePath.SDCard + "/HCF/DDL/Library/000060/0001";
            Directory.CreateDirectory(folder);
            string msg, title;
            try
            {
                File.WriteAllText(folder + "/0101.fm8", "");
                Assert.True(HartService.Entity.IsSDCDDExists(out title, out msg), msg);
            }
            finally
            {
                File.Delete(folder + "/0101.fm8");
            }
            Assert.False(HartService.Entity.IsSDCDDExists(out title, out msg));
        }

        /// <summary>Opens the service method named in ServiceForm and runs the script on the form that its tap opens.</summary>
        private static void OpenHartService<T>(string name, string formName, Action<T> script) where T : Form
        {
            AppsTests.WhenShown<Form>("ServiceForm", service =>
            {
                AppsTests.WhenShown<T>(formName, form =>
                {
                    script(form);
                    UILibsTests.Pump(500);
                });
                TapHartItem(service, name);
                service.DialogResult = DialogResult.Cancel;
            });
            HartFormManager.ShowHartForms("ServiceForm");
        }

        /// <summary>Types the value into a service screen's box and taps its send button.</summary>
        private static void EnterAndSend(Form form, double value)
        {
            UILibsTests.All<SOLVIZA.UI.Components.Components.ucFetchNumericSmallBox>(form).First().Value = value;
            Touch(UILibsTests.All<ucButton>(form).First(b => b.Name == "Send"));
        }

        private static bool WaitForField(Func<bool> condition)
        {
            return SourceBoardTests.WaitFor(() => { UILibsTests.Pump(100); return condition(); }, 10000);
        }

        [Fact]
        public void TheLoopTestHoldsTheLoopAtTheCurrentTappedAndShowsItAndLetsItGoOnExit()
        {
            ConnectHart();
            field.PV = 2.5f;
            float held = 0;
            string shown = null;
            double measured = 0, flowing = 0;
            OpenHartService<Form>("LoopTest", "DAService", form =>
            {
                Touch(UILibsTests.All<ucButton>(form).First(b => (string)b.Tag == "12"));
                WaitForField(() => field.LoopCurrent == 12f);
                held = field.LoopCurrent;
                // The device's loop current, as the screen reads it, and as the mA input measures it.
                WaitForField(() => (shown = UILibsTests.All<ucHartPV>(form).First().lblValue.Text.Trim()) == "12.0000");
                flowing = field.AnalogOutput;
                WaitForField(() => Math.Abs((measured = double.Parse(UILibsTests.All<ucTestModule>(form).First().lblValue.Text)) - flowing) < 1e-4);
                form.DialogResult = DialogResult.Cancel;
            });
            Assert.Equal(12f, held);
            Assert.Equal("12.0000", shown);
            Assert.Equal(flowing, measured, 4);
            Assert.Equal(8f, field.LoopCurrent);
        }

        /// <summary>
        /// An exit from the loop test that the device leaves unanswered, where the user keeps the
        /// screen, still lets the loop go when the screen is left once the device answers again.
        /// </summary>
        [Fact]
        public void ALoopTestKeptAfterAnUnansweredExitLetsTheLoopGoWhenLeft()
        {
            ConnectHart();
            field.PV = 2.5f;
            uint id = field.DeviceId;
            bool asked = false;
            try
            {
                OpenHartService<Form>("LoopTest", "DAService", form =>
                {
                    Touch(UILibsTests.All<ucButton>(form).First(b => (string)b.Tag == "12"));
                    WaitForField(() => field.LoopCurrent == 12f);
                    AutoResetEvent started = GlobalPopupManager.InitializedEvent;
                    GlobalPopupManager.Start();
                    if (started != null) started.WaitOne(5000); else Thread.Sleep(1000);
                    Thread reader = new Thread(() =>
                    {
                        if (!SourceBoardTests.WaitFor(() => GlobalPopupManager.PopupDic.Values.OfType<IMessagePopup>().Any(), 60000))
                            return;
                        asked = true;
                        GlobalPopupManager.PopupDic.Values.OfType<IMessagePopup>().First().Result = DialogResult.No;
                    });
                    reader.Start();
                    field.DeviceId = id + 1;
                    Touch(UILibsTests.All<ucTitleBar>(form).First().LeftButton);
                    SourceBoardTests.WaitFor(() => { UILibsTests.Pump(100); return !reader.IsAlive; }, 70000);
                    field.DeviceId = id;
                    form.DialogResult = DialogResult.Cancel;
                });
            }
            finally
            {
                field.DeviceId = id;
                GlobalPopupManager.Stop();
            }
            Assert.True(asked);
            Assert.Equal(8f, field.LoopCurrent);
        }

        /// <summary>
        /// The loop test's PV display opens its entry on a tap only once tapping is on: one left at
        /// its default (CanTap false) ignores a tap.
        /// </summary>
        [Fact]
        public void TheHartPVOpensItsEntryOnATapOnlyOnceTappingIsOn()
        {
            List<Form> opened = new List<Form>();
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };
            closer.Tick += delegate
            {
                foreach (NewNumericBox box in Application.OpenForms.OfType<NewNumericBox>().Where(f => f.Visible && !opened.Contains(f)).ToList())
                {
                    opened.Add(box);
                    box.DialogResult = DialogResult.Cancel;
                }
            };
            closer.Start();
            try
            {
                using (ucHartPV pv = new ucHartPV())
                {
                    Touch(pv.lblValue);
                    int whileOff = opened.Count;
                    pv.CanTap = true;
                    Touch(pv.lblValue);
                    Assert.Equal(new[] { 0, 1 }, new[] { whileOff, opened.Count });
                }
            }
            finally
            {
                closer.Dispose();
            }
        }

        /// <summary>
        /// Each D/A trim holds the loop at its point (4 or 20 mA) and sends the current measured
        /// there: 0.2 mA more than flows lowers the output by 0.2; the current then measured at 20 mA
        /// corrects the gain.
        /// </summary>
        [Fact]
        public void TheDATrimsHoldTheLoopAtTheirPointAndCorrectTheOutputByTheCurrentMeasured()
        {
            ConnectHart();
            float[] held = new float[2], error = new float[2];
            OpenHartService<Form>("DATrim", "DATrim", trim =>
            {
                string[] items = { "lstDAZero", "lstDAGain" };
                for (int i = 0; i < 2; i++)
                {
                    AppsTests.WhenShown<Form>("DAService", form =>
                    {
                        WaitForField(() => field.LoopCurrent == (i == 0 ? 4f : 20f));
                        held[i] = field.LoopCurrent;
                        float expected = i == 0 ? field.AnalogOutput - 0.2f : 20f;
                        EnterAndSend(form, i == 0 ? field.AnalogOutput + 0.2 : Math.Round(field.AnalogOutput, 4));
                        WaitForField(() => Math.Abs(field.AnalogOutput - expected) < 1e-4);
                        error[i] = (float)Math.Round(field.AnalogOutput - expected, 4);
                        form.DialogResult = DialogResult.Cancel;
                    });
                    Touch(UILibsTests.All<ucBaseControl>(trim).First(c => c.Name == items[i]));
                }
                trim.DialogResult = DialogResult.Cancel;
            });
            Assert.Equal(new[] { 4f, 20f }, held);
            Assert.Equal(new[] { 0f, 0f }, error);
        }

        /// <summary>The zero trim (43) and the lower sensor trim (134, in the PV unit) correct the PV the screen shows.</summary>
        [Fact]
        public void TheZeroAndSensorTrimsCorrectThePVShown()
        {
            ConnectHart();
            field.PV = 0.3f;
            List<string> shown = new List<string>();
            Action<Form, string> read = (form, value) =>
            {
                ucNumericLabel label = UILibsTests.All<ucSensorTrimDUTChannelControl>(form).First().lblValue;
                WaitForField(() => label.Text.Trim() == value);
                shown.Add(label.Text.Trim());
            };
            OpenHartService<Form>("PressureZero", "SensorTrimProceed", form =>
            {
                Touch(UILibsTests.All<ucButton>(form).First(b => b.Name == "Send"));
                read(form, "0.000000");
                form.DialogResult = DialogResult.Cancel;
            });
            field.PV = 0.8f;
            OpenHartService<Form>("SensorTrim", "SensorTrim", trim =>
            {
                AppsTests.WhenShown<Form>("SensorTrimProceed", form =>
                {
                    read(form, "0.500000");
                    // An empty box trims nothing.
                    int trims = field.Received.Count(r => r.Key == 134);
                    EnterAndSend(form, double.NaN);
                    EnterAndSend(form, 0.4);
                    read(form, "0.400000");
                    Assert.Equal(trims + 1, field.Received.Count(r => r.Key == 134));
                    form.DialogResult = DialogResult.Cancel;
                });
                TapHartItem(trim, "LowTrimPoint");
                trim.DialogResult = DialogResult.Cancel;
            });
            byte[] sent = field.Received.Last(r => r.Key == 134).Value;
            // The PV reads true again for the other tests.
            ((HartPresureTransmitterDevice)HartService.Entity.HART.OnlineHartDDDevice).LowTrimPoint = field.PV;
            Assert.Equal(new[] { "0.000000", "0.500000", "0.400000" }, shown);
            Assert.Equal(new byte[] { 7, 0x3E, 0xCC, 0xCC, 0xCD }, sent);
        }

        /// <summary>
        /// A temperature transmitter (the driver VDD_0037_373D that its description names) trims its
        /// sensor on its own trim screen: the lower trim point, in the sensor's unit, with command 82.
        /// </summary>
        [Fact]
        public void ATemperatureTransmittersSensorTrimCorrectsTheSensorValueShown()
        {
            ConnectHart();
            Action<ushort, byte, byte> identity = (type, classification, unit) =>
            {
                field.DeviceType = type;
                field.PVClassification = classification;
                field.PVUnit = field.RangeUnit = unit;
                ConnectHartAgain();
            };
            field.PV = 12.5f;
            List<string> shown = new List<string>();
            try
            {
                // A temperature sensor in °C.
                identity(0x373D, 64, 32);
                OpenHartService<Form>("SensorTrim", "SensorTrim", trim =>
                {
                    AppsTests.WhenShown<Form>("SensorTrimProceed", form =>
                    {
                        ucNumericLabel label = UILibsTests.All<ucSensorTrimDUTChannelControl>(form).First().lblValue;
                        WaitForField(() => label.Text.Trim() == "12.50000");
                        shown.Add(label.Text.Trim());
                        EnterAndSend(form, 12);
                        WaitForField(() => label.Text.Trim() == "12.00000");
                        shown.Add(label.Text.Trim());
                        form.DialogResult = DialogResult.Cancel;
                    });
                    TapHartItem(trim, "SensorLowerTrimPoint01");
                    trim.DialogResult = DialogResult.Cancel;
                });
                Assert.Equal(new byte[] { 0, 1, 32, 0x41, 0x40, 0, 0 }, field.Received.Last(r => r.Key == 82).Value);
                ((HartTemperatureTransmitterDevice)HartService.Entity.HART.OnlineHartDDDevice).SensorTrimRestore01 = 0;
            }
            finally
            {
                identity(0x6001, 65, 7);
            }
            Assert.Equal(new[] { "12.50000", "12.00000" }, shown);
        }

        [Fact]
        public void TheReRangeSendsTheUpperRangeValueEntered()
        {
            ConnectHart();
            OpenHartService<Form>("ReRange", "ReRangeSelectForm", select =>
            {
                AppsTests.WhenShown<Form>("ReRangeService", form =>
                {
                    EnterAndSend(form, 16);
                    Assert.True(WaitForField(() => field.URV == 16f));
                    form.DialogResult = DialogResult.Cancel;
                });
                Touch(UILibsTests.All<ucBaseControl>(select).First(c => c.Name == "liURV"));
                select.DialogResult = DialogResult.Cancel;
            });
            Assert.Equal(16f, field.URV);
            field.URV = 10f;
        }

        /// <summary>The sensor trim and the re-range show the device's range low end first.</summary>
        [Fact]
        public void TheSensorTrimAndTheReRangeShowTheRangeLowEndFirst()
        {
            ConnectHart();
            List<string> shown = new List<string>();
            Action<Form> read = form => shown.Add(((ucLabel)typeof(ucSensorTrimDUTChannelControl).GetField("lblChOptions", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(UILibsTests.All<ucSensorTrimDUTChannelControl>(form).First())).Text);
            OpenHartService<Form>("SensorTrim", "SensorTrim", trim =>
            {
                AppsTests.WhenShown<Form>("SensorTrimProceed", form => { read(form); form.DialogResult = DialogResult.Cancel; });
                TapHartItem(trim, "LowTrimPoint");
                trim.DialogResult = DialogResult.Cancel;
            });
            OpenHartService<Form>("ReRange", "ReRangeSelectForm", select =>
            {
                AppsTests.WhenShown<Form>("ReRangeService", form => { read(form); form.DialogResult = DialogResult.Cancel; });
                Touch(UILibsTests.All<ucBaseControl>(select).First(c => c.Name == "liURV"));
                select.DialogResult = DialogResult.Cancel;
            });
            Assert.Equal(new[] { "(0.000000~10.000000)bar", "(0~10)bar" }, shown);
        }

        [Fact]
        public void TheHartSearchPollsTheAddressesAndListsTheDeviceFound()
        {
            ConnectHart();
            field.PollingAddress = 5;
            string found = null;
            AppsTests.WhenShown<Form>("HartPreConnectionForm", form =>
            {
                Touch(UILibsTests.All<ucBaseControl>(form).First(c => c.Tag is int && (int)c.Tag == 12));
                Assert.True(SourceBoardTests.WaitFor(() => { UILibsTests.Pump(100); return HartList(form).Any(); }, 30000));
                found = string.Join(";", HartList(form).Select(i => i.DeviceType + " " + i.Device.PollingAddress));
                form.DialogResult = DialogResult.Cancel;
            });
            HartFormManager.ShowHartForms("PollingForm");
            field.PollingAddress = 0;
            Assert.Equal("6001 5", found);
        }

        /// <summary>The supply configuration is the wiring choice alone: external loop power turns the board's off, the calibrator's on.</summary>
        [Fact]
        public void TheSupplyConfigurationSetsTheBoardsLoopPower()
        {
            ConnectHart();
            foreach (int wiring in new[] { 16, 12 })
            {
                AppsTests.WhenShown<Form>("HartPreConnectionForm", form =>
                    Touch(UILibsTests.All<ucBaseControl>(form).First(c => c.Tag is int && (int)c.Tag == wiring)));
                Assert.Equal(DialogResult.OK, HartFormManager.ShowHartForms("SupplyConfig"));
                Assert.Equal(wiring == 12, board.LoopPower);
            }
        }

        private static CommServer fieldbusServer;

        /// <summary>The comm server stand-in on its segment, and the module online on port A, as ExternalModules finds it.</summary>
        private static void StartFieldbus()
        {
            if (fieldbusServer != null)
                return;
            fieldbusServer = new CommServer(0, Segment.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FieldbusSegment.ini")));
            fieldbusServer.Start();
            FieldbusIpcComm.IpcPort = fieldbusServer.Port;
            FieldbusService.SerialPortNum = 5;
            FieldbusService.Entity.FieldbusModuleIsOnline = true;
        }

        /// <summary>
        /// Searches the segment with SearchingForm and taps the device at the address, which
        /// connects it; gives the devices listed (address and type).
        /// </summary>
        internal static string ConnectFieldbus(FieldbusType type, byte address, int count)
        {
            StartFieldbus();
            return SearchAndTap(type, address, count);
        }

        /// <summary>SearchingForm's search and the tap, on the comm server that FieldbusIpcComm.IpcPort names.</summary>
        internal static string SearchAndTap(FieldbusType type, byte address, int count)
        {
            string found = null;
            AppsTests.WhenShown<SearchingForm>("SearchingForm", form =>
            {
                ucPageGrid<SearchDisplayItem> grid = UILibsTests.All<ucPageGrid<SearchDisplayItem>>(form).First();
                Assert.True(SourceBoardTests.WaitFor(() => { UILibsTests.Pump(100); return grid.GetPageData(0).Count >= count; }, 60000), type + " search");
                found = string.Join(";", grid.GetPageData(0).Select(i => i.DeviceAddress + " " + i.DeviceType));
                grid.OnItemClicked(grid.GetPageData(0).First(i => i.DeviceAddress == address));
            });
            Assert.Equal(DialogResult.OK, FieldbusFormManager.ShowFieldbusForms(type, FieldbusFormType.SEARCHING));
            return found;
        }

        /// <summary>The rows (label and value) of a MainMenuForm page that ShowFieldbusForms opens for the connected device.</summary>
        internal static string[] FieldbusMenu(FieldbusType type, FieldbusFormType menu)
        {
            string[] rows = null;
            AppsTests.WhenShown<Form>("MainMenuForm", form =>
            {
                UILibsTests.Pump(3000);
                rows = UILibsTests.All<ucPageGrid<FieldbusSetupItemInfo>>(form).First().GetPageData(0).Select(i => i.Label + " " + i.Tag).ToArray();
                form.DialogResult = DialogResult.Cancel;
            });
            FieldbusFormManager.ShowFieldbusForms(type, menu);
            return rows;
        }

        [Fact]
        public void TheFFSearchListsTheSegmentAndTheConnectedDevicesMenusShowItsValuesBlocksAndMethods()
        {
            Assert.Equal("20 PT-101;21 TT-201", ConnectFieldbus(FieldbusType.FF, 20, 2));
            Assert.Equal(new[] { "AI_PV 101.33", "AI_OUT 101.33" }, FieldbusMenu(FieldbusType.FF, FieldbusFormType.PROCESS_MENU));
            Assert.Equal(new[] { "RB Auto", "AI Auto" }, FieldbusMenu(FieldbusType.FF, FieldbusFormType.DEVICE_BASIC_SETUP_MENU));
            Assert.Equal(new[] { "Sensor Zero Trim", "Sensor Span Trim", "Sensor Reset" },
                FieldbusMenu(FieldbusType.FF, FieldbusFormType.SERVICE_MENU).Select(r => r.Substring(0, r.Length / 2)));
        }
    }

    /// <summary>The fieldbus screens on a PROFIBUS PA segment (a session of its own).</summary>
    [Collection("GUI")]
    public class PAScreensTests
    {
        static PAScreensTests()
        {
            ThemeResourceManager.CurrentThemeName = "Dark";
        }

        [Fact]
        public void ThePASearchListsTheSegmentAndTheConnectedDevicesProcessMenuShowsItsValue()
        {
            Assert.Equal("5 PT-PA-5", ScreensTests.ConnectFieldbus(FieldbusType.PROFIBUS, 5, 1));
            Assert.Equal(new[] { "FUNC1_OUT_VALUE 2.50" }, ScreensTests.FieldbusMenu(FieldbusType.PROFIBUS, FieldbusFormType.PROCESS_MENU));
        }
    }
}
