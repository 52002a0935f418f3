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
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// The DD menu screens (041) over SDCModule and the stand-in engine, with the HART device of
    /// SDCModuleTests behind it.
    /// </summary>
    public class SDCControlsTests : IDisposable
    {
        private readonly SDCModuleTests.HartDevice device = new SDCModuleTests.HartDevice();

        static SDCControlsTests()
        {
            ThemeResourceManager.CurrentThemeName = "Dark";
        }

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
            if (module != null && module.SDCModuleState != SDCModuleOperatingState.Closed)
                module.CloseSDCModule();
            SDCManager.Entity.CloseSDCModule();
        }

        /// <summary>Connects as HartService.ConnectToSDC does: the device, online, the connecting form.</summary>
        private SDCManager StartSession()
        {
            SDCManager manager = SDCManager.Entity;
            manager.CommModule.SendCommandSyncEvent = device.SendCommandSyncEvent;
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
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                SDCMainForm form = SDCMainForm.SDCMainFormInstanceRunTime;
                if (form == null || !form.IsRunning)
                    return;
                ucSDCDrawBasePageGrid list = (ucSDCDrawBasePageGrid)form.Controls.Find("subItemListBox", true)[0];
                if (DateTime.Now < end && (list.SDCItemList.Count == 0 || list.SDCItemList[0].TailText != "12.50"))
                    return;
                timer.Stop();
                Pump(() => false, 300);
                heads.AddRange(list.SDCItemList.Select(i => i.HeadText));
                tails.AddRange(list.SDCItemList.Select(i => i.TailText.Trim()));
                form.Close();
            };
            timer.Start();
            manager.RunSDCMainForm();

            Assert.Equal(new[] { "PV", "PV Unit", "Long Tag", "Damping", "Device Status", "Self test", "Device info" }, heads);
            Assert.Equal(new[] { "12.50", "kPa", "TT-101", "0.40" }, tails.Take(4));
        }

        /// <summary>
        /// Damping edited in its editor on the main form and sent with the title bar's Send
        /// button reaches the device.
        /// </summary>
        [Fact]
        public void AVariableEditedOnTheMainFormIsSentToTheDevice()
        {
            SDCManager manager = StartSession();

            int step = 0;
            string edited = null;
            DateTime end = DateTime.Now.AddSeconds(15);
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                SDCMainForm form = SDCMainForm.SDCMainFormInstanceRunTime;
                if (DateTime.Now > end && form != null)
                {
                    timer.Stop();
                    form.Close();
                }
                if (form == null || !form.IsRunning)
                    return;
                ucSDCDrawBasePageGrid list = (ucSDCDrawBasePageGrid)form.Controls.Find("subItemListBox", true)[0];
                if (step == 0 && list.SDCItemList.Count > 3 && list.SDCItemList[3].TailText == "0.40")
                {
                    step = 1;
                    // The editor is modal: a second timer types into it while it is shown.
                    System.Windows.Forms.Timer typing = new System.Windows.Forms.Timer { Interval = 100 };
                    typing.Tick += delegate
                    {
                        if (ucThreadForm.SDCFormList.LastOrDefault() is SDCNumericEditForm editForm)
                        {
                            typing.Stop();
                            SDCNumericEditBox pad = editForm.Controls.OfType<SDCNumericEditBox>().First();
                            pad.editBox.Text = "2.5";
                            pad.SDCNumericEditBoxOnPadEnter(pad, EventArgs.Empty);
                        }
                    };
                    typing.Start();
                    list.OnItemClicked(list.SDCItemList[3]);
                    typing.Stop();
                    Tap(((SOLVIZA.UI.Components.ucTitleBar)form.Controls.Find("titleBar", true)[0]).RightButton);
                    step = 3;
                }
                else if (step == 3 && device.Damping == 2.5f && list.SDCItemList[3].TailText == "2.50")
                {
                    edited = list.SDCItemList[3].TailText;
                    timer.Stop();
                    form.Close();
                }
            };
            timer.Start();
            manager.RunSDCMainForm();

            Assert.Equal(2.5f, device.Damping);
            Assert.Equal("2.50", edited);
        }

        /// <summary>A tap on a button, as its gesture reaches it.</summary>
        private static void Tap(SOLVIZA.Windows.Forms.ucBaseControl control)
        {
            typeof(SOLVIZA.Windows.Forms.ucBaseControl).GetMethod("OnTap", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(control, new object[] { new SOLVIZA.Windows.Forms.GestureEventArgs(1, 1) });
        }

        [Fact]
        public void TheDDLibraryIndexAndFoldersArePreloadedAndNameManufacturersModelsAndFiles()
        {
            string library = SDCUploadVarMenuSupport.ddLibraryFolderPath;
            bool hadCard = Directory.Exists("SD Card");
            try
            {
                Directory.CreateDirectory(Path.Combine(library, "DDList"));
                File.WriteAllLines(SDCUploadVarMenuSupport.ddLibraryListPath, new[] {
                    "Manufacturer,_Code,_Device,_DeviceCode,_Revision,_DD",
                    "Acme,_0x000026,_TT300,_0x12,_5,_0a01",
                    "Acme,_0x000026,_PT200,_0x13,_1,_0101" });
                string model = Path.Combine(library, "000026", "0012");
                Directory.CreateDirectory(model);
                foreach (string name in new[] { "0a01.fm8", "0a02.fm6", "0a03.fm8", "0b01.fm8" })
                    File.WriteAllText(Path.Combine(model, name), string.Empty);

                // As Program.Main preloads them.
                DDListUtils.Entity.test();
                DDFacModelUtils.Entity.test();

                Assert.Equal("Acme(0x000026)", DDListUtils.Entity.GetManufacturerNameByMfrCode("000026"));
                Assert.Equal("TT300(0x12)", DDListUtils.Entity.GetModelByDevCode("000026", "12"));
                Assert.Equal("0x99", DDListUtils.Entity.GetModelByDevCode("000026", "99"));
                Assert.Equal(new[] { "000026" }, DDFacModelUtils.Entity.GetFacList());
                Assert.Equal(new[] { "0012" }, DDFacModelUtils.Entity.GetModelsList("000026"));
                Assert.Equal(new[] { "0a03.fm8", "0b01.fm8" }, DDFacModelUtils.Entity.GetDDList("000026", "0012").Select(f => f.Name).OrderBy(n => n).ToArray());
            }
            finally
            {
                Directory.Delete(hadCard ? Path.Combine("SD Card", "HCF") : "SD Card", true);
            }
        }
    }
}
