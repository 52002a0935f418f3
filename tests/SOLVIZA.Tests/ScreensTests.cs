using System;
using System.Collections;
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
using SOLVIZA.Module.ElectricM.Hart;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.UI.HART;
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
    /// The screens of 006 and 009 as the program opens them: the fieldbus screens against the comm
    /// server stand-in's segment, the HART screens against the modem stand-in's field device.
    /// </summary>
    [Collection("GUI")]
    public class ScreensTests
    {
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
                ElectricityM.Initializer();
                Assert.True(SourceBoardTests.WaitFor(() => ElectricityM.IsElectricityInitializedFinish && ElectricityM.Entity.IsOnline, 20000));
            }
            if (HartService.Entity.IsHartConnected)
                return null;
            string found = null;
            AppsTests.WhenShown<Form>("HartPreConnectionForm", form =>
            {
                UILibsTests.Tap(UILibsTests.All<ucBaseControl>(form).First(c => c.Tag is int && (int)c.Tag == 12));
                Assert.True(SourceBoardTests.WaitFor(() => { UILibsTests.Pump(100); return HartList(form).Any(); }, 15000));
                PollingForm.PollingItem item = HartList(form).First();
                found = item.DeviceType + " " + item.Device.PollingAddress;
                UILibsTests.All<ucPageGrid<PollingForm.PollingItem>>(form).First().OnItemClicked(item);
            });
            Assert.Equal(DialogResult.OK, HartFormManager.ShowHartForms("PollingForm"));
            Assert.True(HartService.Entity.IsHartConnected);
            return found;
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
            string[] process = null;
            AppsTests.WhenShown<Form>("ProcessForm", form =>
            {
                UILibsTests.Pump(3000);
                process = new[] { "PV", "SV", "TV", "FV" }.Select(n => HartService.Entity.HART.OnlineHartDDDevice.FindParam(n).ToString()).ToArray();
                form.DialogResult = DialogResult.Cancel;
            });
            HartFormManager.ShowHartForms("ProcessForm");
            Assert.Equal("3.5", process[0]);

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
                UILibsTests.Tap(buttons.First(b => b.Text == "kPa"));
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
                Shot("hart-app");
                form.DialogResult = DialogResult.Cancel;
            });
            app.Open();
            Assert.True(shown);
        }

        internal static void Shot(string name)
        {
            System.Diagnostics.Process.Start("sh", "-c \"xwd -root -silent | convert xwd:- /tmp/h009_" + name + ".png\"").WaitForExit();
        }

        [Fact]
        public void TheFieldbusSearchFormListsTheDevicesOfTheSegment()
        {
            CommServer server = new CommServer(0, Segment.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FieldbusSegment.ini")));
            server.Start();
            FieldbusIpcComm.IpcPort = server.Port;
            // What ExternalModules sets when the fieldbus module answers on port A.
            FieldbusService.SerialPortNum = 5;
            FieldbusService.Entity.FieldbusModuleIsOnline = true;
            FieldInfo listField = typeof(SearchingForm).GetField("list", BindingFlags.NonPublic | BindingFlags.Instance);
            string found = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            DateTime end = DateTime.Now.AddSeconds(20);
            timer.Tick += (s, e) =>
            {
                SearchingForm searching = null;
                foreach (Form form in Application.OpenForms)
                    searching = form as SearchingForm ?? searching;
                IList list = searching == null ? null : (IList)listField.GetValue(searching);
                if (list != null && (list.Count >= 2 || DateTime.Now > end))
                {
                    found = string.Empty;
                    foreach (SearchDisplayItem item in list)
                        found += item.DeviceAddress + " " + item.DeviceType + ";";
                    timer.Stop();
                    searching.DialogResult = DialogResult.Cancel;
                }
            };
            timer.Start();
            try
            {
                FieldbusFormManager.ShowFieldbusForms(FieldbusType.FF, FieldbusFormType.SEARCHING);
            }
            finally
            {
                timer.Dispose();
                FieldbusService.Entity.ClearAllDevices();
                FieldbusService.Entity.IpcServerCloseProc(false);
                server.Stop();
            }
            Assert.Equal("20 PT-101;21 TT-201;", found);
        }
    }
}
