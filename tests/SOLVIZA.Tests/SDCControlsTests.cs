/*
 * Runs the DD menu screens and the parameter-set files against SDCModule, with an
 * SDCModuleTests.HartDevice as the field device behind each session. StartSession wires the
 * device's send callback into SDCManager's comm module, sets the edit mode to online and starts
 * the module. Dispose closes the module and the manager's session and disposes the device. UI
 * steps run from a WinForms timer or a background thread while a form's message loop runs. File
 * tests write parameter sets and DD library folders and remove them in finally blocks.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using SDCModule;
using SOLVIZA.Resources.Themes;
using SOLVIZA.SDCControls.BaseComponent;
using SOLVIZA.SDCControls.Forms;
using SOLVIZA.SDC;
using SOLVIZA.SDC.UI;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// The DD menu screens (041) over SDCModule and the stand-in engine, with the field device
    /// stand-in behind the HART master as SDCModuleTests connects it.
    /// </summary>
    public class SDCControlsTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own device, created before the constructor runs and disposed
        /// in Dispose.
        /// </summary>
        private readonly SDCModuleTests.HartDevice device = new SDCModuleTests.HartDevice();

        static SDCControlsTests()
        {
            // Runs once, before any test of this class builds a control, so every control is drawn
            // with the dark theme.
            ThemeResourceManager.CurrentThemeName = "Dark";
        }

        /// <summary>
        /// Keeps the message loop running by calling DoEvents every 10 ms until the condition holds
        /// or the time is up. With a condition that is always false, it processes messages for the
        /// whole period.
        /// </summary>
        private static void Pump(Func<bool> until, int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end && !until())
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            // Closed here and not on the module's closing thread, so the next test's session
            // starts on a closed engine.
            SDCModule.SDCModule module = SDCManager.Entity.GetSDCModule();
            // The module is closed only when it is not already in the Closed state.
            if (module != null && module.SDCModuleState != SDCModuleOperatingState.Closed)
                module.CloseSDCModule();
            SDCManager.Entity.CloseSDCModule();
            device.Dispose();
        }

        /// <summary>Connects as HartService.ConnectToSDC does: the device, online, the connecting form.</summary>
        private SDCManager StartSession()
        {
            SDCManager manager = SDCManager.Entity;
            // Engine commands go through the device's Send, which records each command number and
            // forwards it to the HART master.
            manager.CommModule.SendCommandSyncEvent = device.SendCommandSyncEvent;
            // Manufacturer 0x26 and device type 0x12 are the same identity SDCModuleTests.Start
            // gives the module.
            manager.DeviceID = new DeviceIdentity() { wManufacturer = 0x26, wDeviceType = 0x12 };
            manager.SetDeviceEditModeOnline();
            Assert.True(manager.StartUpSDCModule());
            return manager;
        }

        /// <summary>
        /// The online session as HartService.ConnectToSDC runs it: SDCManager starts the module
        /// through the connecting form, then shows the main form until it is closed.
        /// </summary>
        [Fact]
        public void AnOnlineSessionListsTheDevicesRootMenuWithItsValues()
        {
            SDCManager manager = StartSession();

            List<string> heads = new List<string>(), tails = new List<string>();
            DateTime end = DateTime.Now.AddSeconds(10);
            // The timer ticks on the UI thread inside RunSDCMainForm's loop. It waits until the
            // main form is running and its first row shows 12.50, or until ten seconds have
            // passed. It then reads the rows and closes the form, which lets RunSDCMainForm
            // return.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                SDCMainForm form = SDCMainForm.SDCMainFormInstanceRunTime;
                if (form == null || !form.IsRunning)
                    return;
                // Find with searchAll set to true also searches nested controls. Indexing [0]
                // throws if no control has that name.
                ucSDCDrawBasePageGrid list = (ucSDCDrawBasePageGrid)form.Controls.Find("subItemListBox", true)[0];
                if (DateTime.Now < end && (list.SDCItemList.Count == 0 || list.SDCItemList[0].TailText != "12.50"))
                    return;
                timer.Stop();
                // Another 300 ms of message processing gives the remaining rows time to get their
                // values before they are copied.
                Pump(() => false, 300);
                heads.AddRange(list.SDCItemList.Select(i => i.HeadText));
                // Tail texts are trimmed so padded values compare equal to the plain strings.
                tails.AddRange(list.SDCItemList.Select(i => i.TailText.Trim()));
                form.Close();
            };
            timer.Start();
            manager.RunSDCMainForm();

            Assert.Equal(new[] { "PV", "PV Unit", "Long Tag", "Damping", "Device Status", "Self test", "Range setup", "Device info" }, heads);
            // Only the first four tails are checked: PV, its unit, the long tag and the damping.
            Assert.Equal(new[] { "12.50", "kPa", "TT-101", "0.40" }, tails.Take(4));
        }

        /// <summary>
        /// The device's parameter set (the DD's upload variables) read, saved to a file, loaded
        /// and sent back after the device changed.
        /// </summary>
        [Fact]
        public void AParameterSetIsReadSavedAndSentBackToTheDevice()
        {
            SDCModule.SDCModule module = StartSession().GetSDCModule();
            // The module's main threads are resumed before the root tables and the upload variable
            // menu are generated from it.
            module.ContinueSDCModuleMainThreads();
            SDCModule.SDCDrawClass.SDCDrawMainTable root = new SDCModule.SDCDrawClass.SDCDrawMainTable();
            Assert.True(root.GenerateRootTables() && root.GenerateUploadVariableMenu());
            SDCUploadMenu menu = new SDCUploadMenu();
            menu.SetUploadVarItems(root.UploadVariableMenu);

            Assert.True(menu.GetUploadVarMenuDataProc(true));
            // The upload variables read are the unit, the tag and the damping, but not PV itself.
            Assert.Equal(new[] { "kPa", "TT-101", "0.40" }, menu.GetUploadVarDataList().Select(i => i.Value.Trim()));
            // The file name is derived from the menu's file info, so the save and the load below
            // use the same path.
            string file = SDCUploadVarMenuSupport.GetUploadVarFileName(menu.GetUploadVarFileInfo());
            try
            {
                SDCUploadVarMenuSupport.SaveDataToFile(menu.GetUploadVarFileInfo(), menu.GetUploadVarDataList(), file);
                // The device's values are changed after saving, so the send must restore them:
                // damping from 9 to 0.4, tag from XX to TT-101, unit code from 6 to 12.
                device.Damping = 9f;
                device.Tag = "XX";
                device.UnitCode = 6;
                List<UploadVarDataInfo> loaded = SDCUploadVarMenuSupport.LoadUploadVarMenuDataFile(file);
                // Every loaded variable is marked, so each one takes part in the send.
                loaded.ForEach(i => i.IsMark = true);

                Assert.True(SDCUploadMenu.SendUploadVarDataProc(loaded, root.UploadVariableMenu));
                Assert.Equal(0.4f, device.Damping);
                Assert.Equal("TT-101", device.Tag);
                Assert.Equal(12, device.UnitCode);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>A saved parameter set as the upload menu writes it, with one unmarked variable.</summary>
        private static string SaveParameterSet(string name)
        {
            UploadVarFileInfo info = new UploadVarFileInfo(name, "Device", "2024-05-06 07:08:09", "000026_0012_05_01", "Line 3");
            // The file path comes from the info, so the name passed in is the one
            // GetUploadFileInfoList reports.
            string file = SDCUploadVarMenuSupport.GetUploadVarFileName(info);
            SDCUploadVarMenuSupport.SaveDataToFile(info, new List<UploadVarDataInfo> {
                new UploadVarDataInfo(101, "Damping", "Float", 4, "0.40", "s", false, "", "", 0) }, file);
            return file;
        }

        /// <summary>An empty file among the saved parameter sets (a save cut short) is left out of their list.</summary>
        [Fact]
        public void AnEmptyFileIsLeftOutOfTheSavedParameterSets()
        {
            string file = SaveParameterSet("Pump");
            // The empty file sits in the same folder as the saved set, so the listing sees both.
            string empty = Path.Combine(Path.GetDirectoryName(file), "Empty.csv");
            try
            {
                File.WriteAllText(empty, string.Empty);
                // Only the saved set's name is listed; the empty file yields no entry.
                Assert.Equal(new[] { "Pump" }, SDCUploadVarMenuSupport.GetUploadFileInfoList().Keys.Select(i => i.name));
            }
            finally
            {
                File.Delete(file);
                File.Delete(empty);
            }
        }

        /// <summary>
        /// A saved parameter set opened offline, its variables marked and then deleted from its menu
        /// (the question answered OK) stays deleted when its screen closes.
        /// </summary>
        [Fact]
        public void AParameterSetDeletedFromItsMenuStaysDeleted()
        {
            // Offline upload mode and a send flag of zero are set on the shared engine instance
            // before the form opens.
            SDCModule.SDCModule.SDCInstance.UploadVarMenuMode = UploadVarMenuMode.HartOffline;
            SDCModule.SDCModule.SDCInstance.SendUploadVarFlag = 0;
            string file = SaveParameterSet("Pump");
            // The initialized event is read before Start and waited on after it, for up to five
            // seconds.
            AutoResetEvent started = GlobalPopupManager.InitializedEvent;
            GlobalPopupManager.Start();
            Assert.True(started.WaitOne(5000));
            try
            {
                // A background thread answers the question. It polls up to 300 times at 100 ms for
                // a popup, then waits half a second. It then finds, on the UI thread, the visible
                // button at (240, 240) on the first popup and taps it.
                new Thread(delegate()
                {
                    for (int i = 0; i < 300 && GlobalPopupManager.NoPopup; i++)
                        Thread.Sleep(100);
                    Thread.Sleep(500);
                    Form popup = GlobalPopupManager.PopupDic.Values.First();
                    ucButton ok = null;
                    popup.Invoke((System.Windows.Forms.MethodInvoker)delegate { ok = UILibsTests.All<ucButton>(popup).First(b => b.Visible && b.Location == new Point(240, 240)); });
                    UILibsTests.Tap(ok, false);
                }) { IsBackground = true }.Start();
                using (UploadVarDataInfoForm form = new UploadVarDataInfoForm(file))
                {
                    // Once the form is shown, the steps mark all variables, open the title bar's
                    // right-button menu and tap Delete. The thread above answers the question that
                    // follows.
                    AppsTests.WhenShown<Form>("UploadVarDataInfoForm", shown =>
                    {
                        UILibsTests.Tap(UILibsTests.All<ucButton>(shown).First(b => b.Text == SOLVIZA.Resources.StringsManager.GetString("SDC_MarkAll")));
                        UILibsTests.Tap(UILibsTests.All<ucTitleBar>(shown).First().RightButton);
                        ucUploadVarDataInfoMenu menu = Application.OpenForms.OfType<ucUploadVarDataInfoMenu>().First(m => m.Visible);
                        UILibsTests.Tap(UILibsTests.All<ucMenuItem>(menu).First(b => b.Text == SOLVIZA.Resources.StringsManager.GetString("Delete")));
                    });
                    // ShowDialog blocks until the form closes, and the steps above run inside its
                    // message loop.
                    form.ShowDialog();
                }
                // The saved file must be gone once the screen has closed.
                Assert.False(File.Exists(file));
            }
            finally
            {
                GlobalPopupManager.Stop();
                // Deleting again in the finally block covers a failure before the form removed the
                // file.
                File.Delete(file);
            }
        }

        /// <summary>An update form whose variables are added as the grid form adds its cells'.</summary>
        private class UpdateForm : SDCBaseUpdateForm
        {
            public UpdateForm(IntPtr variable) { updateVariableList.Add(variable); }
        }

        /// <summary>The variables an update form adds are the ones its base counts and sends on activation.</summary>
        [Fact]
        public void AnUpdateFormsVariablesAreTheOnesItsBaseCounts()
        {
            // The single handle added in the constructor must be counted once by
            // GetUpdateVariableListCount.
            using (UpdateForm form = new UpdateForm(new IntPtr(1001)))
                Assert.Equal(1, form.GetUpdateVariableListCount());
        }

        [Fact]
        public void TheDDLibraryIndexAndFoldersArePreloadedAndNameManufacturersModelsAndFiles()
        {
            string library = SDCUploadVarMenuSupport.ddLibraryFolderPath;
            // Records whether an SD card folder already existed. The finally block then removes
            // only the HCF folder inside an existing card, or the whole card folder the test
            // created.
            bool hadCard = Directory.Exists("SD Card");
            try
            {
                Directory.CreateDirectory(Path.Combine(library, "DDList"));
                // A header row and two model rows under one manufacturer code. Fields are
                // separated by a comma followed by an underscore.
                File.WriteAllLines(SDCUploadVarMenuSupport.ddLibraryListPath, new[] {
                    "Manufacturer,_Code,_Device,_DeviceCode,_Revision,_DD",
                    "Acme,_0x000026,_TT300,_0x12,_5,_0a01",
                    "Acme,_0x000026,_PT200,_0x13,_1,_0101" });
                string model = Path.Combine(library, "000026", "0012");
                Directory.CreateDirectory(model);
                // Four empty DD files for manufacturer 000026 and device 0012. Only 0a03.fm8 and
                // 0b01.fm8 are expected back from GetDDList.
                foreach (string name in new[] { "0a01.fm8", "0a02.fm6", "0a03.fm8", "0b01.fm8" })
                    File.WriteAllText(Path.Combine(model, name), string.Empty);

                // As Program.Main preloads them.
                DDListUtils.Entity.test();
                DDFacModelUtils.Entity.test();

                // A known manufacturer code is shown as the name followed by the hex code in
                // brackets.
                Assert.Equal("Acme(0x000026)", DDListUtils.Entity.GetManufacturerNameByMfrCode("000026"));
                Assert.Equal("TT300(0x12)", DDListUtils.Entity.GetModelByDevCode("000026", "12"));
                // A device code missing from the list falls back to the hex form of the code
                // alone.
                Assert.Equal("0x99", DDListUtils.Entity.GetModelByDevCode("000026", "99"));
                Assert.Equal(new[] { "000026" }, DDFacModelUtils.Entity.GetFacList());
                Assert.Equal(new[] { "0012" }, DDFacModelUtils.Entity.GetModelsList("000026"));
                // Names are sorted before comparing because directory listing order is not fixed.
                Assert.Equal(new[] { "0a03.fm8", "0b01.fm8" }, DDFacModelUtils.Entity.GetDDList("000026", "0012").Select(f => f.Name).OrderBy(n => n).ToArray());
            }
            finally
            {
                Directory.Delete(hadCard ? Path.Combine("SD Card", "HCF") : "SD Card", true);
            }
        }
    }
}
