using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using SDCModule;
using SOLVIZA.Resources.Themes;
using SOLVIZA.SDCControls.BaseComponent;
using SOLVIZA.SDCControls.Forms;
using SOLVIZA.SDC.UI;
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

        /// <summary>
        /// Brings the module online through the connecting form, with the main form taking the
        /// engine's notifications and the module's threads running, as SDCManager.StartUpSDCModule
        /// and RunSDCMainForm set them up.
        /// </summary>
        private SDCMainForm StartMainForm()
        {
            SDCMainForm form = SDCMainForm.SDCMainFormInstance;
            SDCModule.SDCModule module = SDCModule.SDCModule.SDCInstance;
            module.NotifyUIUpdateAsyncEvent = form.NotifyUIUpdate;
            module.CommunicationSupport = device;
            module.MethodSupport = new SDCMethodSupport();
            module.SystemSleepEvent = Thread.Sleep;
            module.DeviceIdentity = new DeviceIdentity() { wManufacturer = 0x26, wDeviceType = 0x12 };
            using (SDCConnectingForm connectingForm = new SDCConnectingForm(module, false))
                Assert.Equal(DialogResult.OK, connectingForm.ShowDialog());
            module.SDCModuleOperatingInfo = null;
            module.ContinueSDCModuleMainThreads();
            module.EnableAppCommunicationRequest();
            Assert.Equal(SDCModuleOperatingState.eModuleReady, module.SDCModuleState);
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new Point(0, 0);
            return form;
        }

        public void Dispose()
        {
            SDCModule.SDCModule module = SDCModule.SDCModule.SDCInstance;
            if (module.SDCModuleState != SDCModuleOperatingState.Closed)
                module.CloseSDCModule();
            module.Dispose();
        }

        [Fact]
        public void TheMainFormListsTheDevicesRootMenuWithItsValues()
        {
            SDCMainForm form = StartMainForm();
            form.Show();
            ucSDCDrawBasePageGrid list = (ucSDCDrawBasePageGrid)form.Controls.Find("subItemListBox", true)[0];
            Pump(() => form.IsRunning, 10000);
            Pump(() => list.SDCItemList.Count > 0 && list.SDCItemList[0].TailText == "12.50", 8000);

            Assert.True(form.IsRunning);
            Assert.Equal(new[] { "PV", "PV Unit", "Long Tag", "Damping", "Device Status", "Self test", "Device info" },
                list.SDCItemList.Select(i => i.HeadText).ToArray());
            Assert.Equal("12.50", list.SDCItemList[0].TailText);
            Assert.Equal("TT-101", list.SDCItemList[2].TailText.Trim());
            Assert.Equal("0.40", list.SDCItemList[3].TailText);
            Pump(() => false, 300);
            using (Bitmap shot = new Bitmap(form.Width, form.Height))
            {
                using (Graphics g = Graphics.FromImage(shot))
                    g.CopyFromScreen(form.Location, Point.Empty, form.Size);
                shot.Save("SDCMainForm.png", ImageFormat.Png);
            }
            form.Close();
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
