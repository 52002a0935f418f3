using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FieldbusCommServer;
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
