using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DeviceHost;
using SDCModule;
using SOLVIZA.Module.ElectricM.Hart;
using SOLVIZA.SDC;
using SOLVIZA.SDCControls.BaseComponent;
using SOLVIZA.SDCControls.Forms;
using SOLVIZA.UI;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.UI.HART;
using SOLVIZA.Windows.Forms;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// The HART communicator (019's HART manual mode, 033's SDC screens) on the stand-in DD engine:
    /// the program as Main starts it on the start command's devices: online from its home screen, offline
    /// New on the engine.
    /// </summary>
    [Collection("GUI")]
    public class HartCommunicatorTests : IDisposable
    {
        private static readonly Devices Devices;
        private static readonly MainForm Home;

        /// <summary>The program as Main starts it on the start command's devices (as ProgramTests).</summary>
        static HartCommunicatorTests()
        {
            string readings = Path.GetFullPath("hart-readings.ini");
            File.WriteAllText(readings, "[HartDevice]\nPV = 1.25\n");
            Devices = new Devices(readings, Path.GetFullPath("hart-usb"), Path.GetFullPath("hart-ble"));
            Directory.CreateDirectory(SOLVIZA.Core.FilePath.SDCard);
            MethodInfo main = typeof(MainForm).Assembly.EntryPoint;
            new Thread(delegate() { main.Invoke(null, null); }) { IsBackground = true }.Start();
            FieldInfo mainform = main.DeclaringType.GetField("Mainform");
            SourceBoardTests.WaitFor(() => mainform.GetValue(null) != null && ((Form)mainform.GetValue(null)).Visible, 90000);
            Home = (MainForm)mainform.GetValue(null);
            // The start-up goes on behind the home screen for a while (as ProgramTests waits).
            Thread.Sleep(10000);
        }

        public void Dispose()
        {
            SDCModule.SDCModule module = SDCManager.Entity.GetSDCModule();
            if (module != null && module.SDCModuleState != SDCModuleOperatingState.Closed)
                module.CloseSDCModule();
        }

        /// <summary>
        /// HART manual mode, HART online: the engine's commands go through HartService's worker
        /// while the device's reads are paused, the DD check finds the card's library entry, the
        /// device's root menu opens with its values, and a PV unit chosen there (its loop warning
        /// answered OK) is sent (Back before it, the warning answered Back, keeps the session);
        /// Device Status's bits follow the device's status; after the session the worker reads the
        /// PV again.
        /// </summary>
        [Fact]
        public void HartOnlineConnectsThroughThePausedWorkerAndOpensTheRootMenu()
        {
            // The HART manual mode needs the measure board up (MainForm's StartConnectHartDeviceProcess).
            Assert.True(SourceBoardTests.WaitFor(() => SOLVIZA.Module.ElectricM.ElectricityM.IsElectricityInitializedFinish
                && SOLVIZA.Module.ElectricM.ElectricityM.IsElectricityInitializedOk, 90000));
            // The DD library's entry for the device, as the start makes it on the card.
            typeof(Devices).Assembly.GetType("DeviceHost.Program").GetMethod("DDLibrary", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { SOLVIZA.Core.FilePath.SDCard, Devices.Hart });
            try
            {
                MainForm home = Home;
                Form sdcHome = null;
                home.Invoke(new Action(delegate
                {
                    // The wiring (loop powered by the calibrator) and the device the search finds.
                    AppsTests.WhenShown<Form>("HartPreConnectionForm", form =>
                    {
                        ScreensTests.Touch(UILibsTests.All<ucBaseControl>(form).First(c => c.Tag is int && (int)c.Tag == 12));
                        var grid = UILibsTests.All<ucPageGrid<PollingForm.PollingItem>>(form).First();
                        Assert.True(SourceBoardTests.WaitFor(() => { UILibsTests.Pump(100); return grid.GetPageData(0).Any(); }, 15000));
                        grid.OnItemClicked(grid.GetPageData(0).First());
                    });
                    AppsTests.WhenShown<Form>("SDCMainHomeForm", form =>
                    {
                        sdcHome = form;
                        form.GetType().GetMethod("btnHartOnline_Tapped", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                    });
                    home.BeginInvoke(new Action(delegate
                    {
                        typeof(MainForm).GetMethod("btnCommunicatorDD_Tapped", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(home, new object[] { null, EventArgs.Empty });
                    }));
                }));

                SDCMainForm session = null;
                ucSDCDrawBasePageGrid list = null;
                Assert.True(SourceBoardTests.WaitFor(() =>
                {
                    session = SDCMainForm.SDCMainFormInstanceRunTime;
                    if (session == null || !session.IsRunning)
                        return false;
                    list = (ucSDCDrawBasePageGrid)session.Controls.Find("subItemListBox", true)[0];
                    return (bool)session.Invoke(new Func<bool>(() => list.SDCItemList.Count > 0 && list.SDCItemList[0].TailText.Trim() == "1.25"));
                }, 60000), "the online session did not open");
                string[] heads = (string[])session.Invoke(new Func<string[]>(() => list.SDCItemList.Select(i => i.HeadText).ToArray()));
                Assert.Equal(new[] { "PV", "PV Unit", "Long Tag", "Damping", "Device Status" }, heads.Take(5));

                // The PV unit chosen (kPa), its loop warning answered Back (the list undone: each
                // unit once, the stored one checked), then chosen again, answered OK and sent.
                session.BeginInvoke(new Action(() => list.OnItemClicked(list.SDCItemList[1])));
                Form select = WaitForForm(session, "SDCSingleSelectForm");
                SDCComboBox units = UILibsTests.All<SDCComboBox>(select).First();
                Func<string> shown = () => (string)select.Invoke(new Func<string>(() => string.Join(",", units.SDCItemList.Select(i => i.HeadText + (i.Checked ? "*" : "")))));
                string stored = shown();
                select.Invoke(new Action(() => units.OnItemClicked(units.SDCItemList.First(i => i.HeadText == "kPa"))));
                UILibsTests.Tap(RightButton(select), false);
                Form warning = WaitForForm(session, "SDCMessageForm");
                UILibsTests.Tap(TitleBar(warning).LeftButton, false);
                Assert.True(SourceBoardTests.WaitFor(() => !warning.Visible, 10000), "the warning stayed open");
                Assert.Equal("psi,bar*,kPa", stored);
                Assert.Equal(stored, shown());
                select.Invoke(new Action(() => units.OnItemClicked(units.SDCItemList.First(i => i.HeadText == "kPa"))));
                UILibsTests.Tap(RightButton(select), false);
                UILibsTests.Tap(RightButton(WaitForForm(session, "SDCMessageForm")), false);
                Assert.True(SourceBoardTests.WaitFor(() => !select.Visible, 10000), "the unit's form stayed open");
                // Back with the unit unsent (tapped again while the unit's form closes, as Send below):
                // the warning's Back keeps the session and the unit pending.
                Assert.True(SourceBoardTests.WaitFor(() =>
                {
                    UILibsTests.Tap(TitleBar(session).LeftButton, false);
                    return SourceBoardTests.WaitFor(() => (bool)session.Invoke(new Func<bool>(() =>
                        Application.OpenForms.OfType<SDCMessageForm>().Any(f => f.Visible))), 5000);
                }, 20000), "no unsent-changes warning");
                Form unsent = WaitForForm(session, "SDCMessageForm");
                UILibsTests.Tap(TitleBar(unsent).LeftButton, false);
                Assert.True(SourceBoardTests.WaitFor(() => !unsent.Visible, 10000), "the warning stayed open");
                Thread.Sleep(1000);
                Assert.True(session.Visible && session.IsRunning && Devices.Hart.PVUnit == 7, "the session was left");
                // Send (a tap while the unit's form is still closing is lost; sending again with
                // nothing changed sends nothing).
                Assert.True(SourceBoardTests.WaitFor(() =>
                {
                    UILibsTests.Tap(RightButton(session), false);
                    return SourceBoardTests.WaitFor(() => Devices.Hart.PVUnit == 12, 3000);
                }, 20000), "PV unit " + Devices.Hart.PVUnit);

                // Device Status (a read-only bit enumeration) opens the list of its bits; Back returns.
                session.BeginInvoke(new Action(() => list.OnItemClicked(list.SDCItemList[4])));
                Form bits = WaitForForm(session, "SDCDrawBitEnumDisplayForm");
                ucSDCDrawBasePageGrid bitList = (ucSDCDrawBasePageGrid)bits.Controls.Find("subItemListBox", true)[0];
                Assert.Equal(new[] { "Maintenance required", "Device variable alert", "Critical power failure" },
                    (string[])bits.Invoke(new Func<string[]>(() => bitList.SDCItemList.Select(i => i.HeadText).ToArray())));
                // Each bit follows the device (the PV outside the sensor's limits sets the alert).
                Func<bool, bool> alertShown = on => SourceBoardTests.WaitFor(() => (bool)bits.Invoke(new Func<bool>(() => bitList.SDCItemList[1].Checked == on)), 15000);
                Devices.Hart.PV = 25f;
                Assert.True(alertShown(true), "alert set");
                Devices.Hart.PV = 2.5f;
                Assert.True(alertShown(false), "alert cleared");
                UILibsTests.Tap(TitleBar(bits).LeftButton, false);
                Assert.True(SourceBoardTests.WaitFor(() => !bits.Visible, 10000), "the bits' list stayed open");

                session.Invoke(new Action(session.Close));
                Assert.True(SourceBoardTests.WaitFor(() => SDCMainForm.SDCMainFormInstanceRunTime == null, 20000), "the session did not close");
                home.Invoke(new Action(delegate { sdcHome.DialogResult = DialogResult.Cancel; }));
                // The session left no call of the worker held: the PV, asked for again as the HART
                // measure does (again after the session's thread has dropped the calls queued
                // meanwhile), follows the device.
                Devices.Hart.PV = 3.5f;
                Assert.True(SourceBoardTests.WaitFor(() =>
                {
                    HartService.Entity.SetProccessItem(HartProcessItem.PV);
                    Thread.Sleep(2000);
                    return Math.Abs(HartService.Entity.HartPVValue - 3.5) < 1e-3;
                }, 30000), "PV " + HartService.Entity.HartPVValue);
            }
            finally
            {
                // Other classes find the card as they left it.
                Directory.Delete(SOLVIZA.Core.FilePath.SDCard + "/HCF", true);
            }
        }

        /// <summary>The form named that the session's thread shows.</summary>
        private static Form WaitForForm(Form session, string name)
        {
            Form form = null;
            Assert.True(SourceBoardTests.WaitFor(() => (form = (Form)session.Invoke(new Func<Form>(() =>
                Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == name)))) != null, 20000), name);
            Thread.Sleep(500);
            return form;
        }

        /// <summary>An SDC screen's title bar.</summary>
        private static SOLVIZA.UI.Components.ucTitleBar TitleBar(Form form)
        {
            return (SOLVIZA.UI.Components.ucTitleBar)typeof(ucHFCSDCBaseForm).GetField("titleBar", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static ucButton RightButton(Form form)
        {
            return TitleBar(form).RightButton;
        }

        /// <summary>
        /// Offline New: the main form finds the description's upload menu (symbol 1100) among the
        /// root table's items and opens the parameter set with its variables.
        /// </summary>
        [Fact]
        public void OfflineNewOpensTheParameterSetOfTheDescriptionsUploadMenu()
        {
            SDCManager manager = SDCManager.Entity;
            manager.CommModule.SendCommandSyncEvent = delegate(byte command, IntPtr send, byte count, IntPtr received, ref byte receivedCount, IntPtr status) { return -1; };
            manager.DeviceID = new DeviceIdentity() { wManufacturer = 0x60, wDeviceType = 0x01, cUniversalRev = 5, cDeviceRev = 1 };
            manager.SetDeviceEditModeOffline();
            Assert.True(manager.StartUpSDCModule());
            // As the DD library's New sets it.
            SDCModule.SDCModule.SDCInstance.UploadVarMenuMode = UploadVarMenuMode.Online;
            SDCModule.SDCModule.SDCInstance.SendUploadVarFlag = 0;

            string[] names = null;
            // The question whether to read the set is answered OK, as PopupTests answers one.
            new Thread(delegate()
            {
                for (int i = 0; i < 100 && GlobalPopupManager.NoPopup; i++)
                    Thread.Sleep(100);
                Thread.Sleep(500);
                Form popup = GlobalPopupManager.PopupDic.Values.First();
                ucButton ok = null;
                popup.Invoke((System.Windows.Forms.MethodInvoker)delegate { ok = UILibsTests.All<ucButton>(popup).First(b => b.Visible && b.Location == new System.Drawing.Point(240, 240)); });
                UILibsTests.Tap(ok, false);
            }) { IsBackground = true }.Start();
            AppsTests.WhenShown<Form>("UploadVarDataInfoForm", form =>
            {
                var set = (System.Collections.Generic.List<UploadVarDataInfo>)typeof(UploadVarDataInfoForm).GetField("dataInfos", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                names = set.Select(i => i.Label).ToArray();
                form.DialogResult = DialogResult.Cancel;
            });
            manager.RunSDCMainForm();
            Assert.Equal(new[] { "PV Unit", "Long Tag", "Damping" }, names);
        }
    }
}
