/*
 * Drives the FF application on the home form that ProgramTests starts. OpenSearch looks the FF app
 * up in Applications.Apps, opens it on the UI thread and returns once a visible SearchingForm
 * lists two devices on its first page. One test taps device 20 to reach its main menu and service
 * rows, and the other sends FF commands through ProgramTests.Send. Close cancels a form and waits
 * until the channel manager is back in Home mode, the state every test here must leave for the
 * next one.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SOLVIZA.App.Base;
using SOLVIZA.Module.Base;
using SOLVIZA.UI;
using SOLVIZA.UI.Base;
using SOLVIZA.UI.Fieldbus.FieldbusUI;
using SOLVIZA.Windows.Forms;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// The FF H1 tile of the running program (ProgramTests' start, the comm module on port B) as the
    /// fieldbus communicator: the search, the connected device's menus, the FF commands over USB.
    /// </summary>
    [Collection("GUI")]
    public class FieldbusTilesTests
    {
        /// <summary>
        /// Every test in this class shares this single form, so each one has to end with
        /// ChannelManager back in Home mode.
        /// </summary>
        private static readonly MainForm Home = ProgramTests.Home;

        private static T OnHome<T>(Func<T> f)
        {
            return ProgramTests.OnHome(f);
        }

        /// <summary>Opens the FF tile as the home screen does; its search screen once it lists the segment.</summary>
        private static SearchingForm OpenSearch()
        {
            IApplication app = Applications.Apps.First(a => a.GetType().FullName == "SOLVIZA.App.FF.FFApp");
            // BeginInvoke queues Open without waiting for it to return, so this thread can go on
            // polling for the search form.
            Home.BeginInvoke(new Action(delegate { app.Open(); }));
            SearchingForm search = null;
            // The assignment inside the predicate keeps the form that the last successful poll
            // found.
            Assert.True(SourceBoardTests.WaitFor(() => (search = OnHome(() => Application.OpenForms.OfType<SearchingForm>().FirstOrDefault(f => f.Visible))) != null, 60000));
            // OpenSearch returns only once these two entries are listed, so callers can pick
            // device 20 straight away.
            Assert.True(SourceBoardTests.WaitFor(() => OnHome(() => Grid(search).GetPageData(0).Count) == 2, 60000));
            return search;
        }

        private static ucPageGrid<SearchDisplayItem> Grid(SearchingForm search)
        {
            return UILibsTests.All<ucPageGrid<SearchDisplayItem>>(search).First();
        }

        private static void Close(Form form)
        {
            // Setting DialogResult on the UI thread closes the form, and the wait then fails the
            // test if the communicator has not ended within 10 s.
            Home.Invoke(new Action(delegate { form.DialogResult = DialogResult.Cancel; }));
            Assert.True(SourceBoardTests.WaitFor(() => ChannelManager.Entity.Mode == ManagerMode.Home, 10000));
        }

        [Fact]
        public void TheFFTileConnectsADeviceAndOpensItsProcessSetupAndServiceMenus()
        {
            SearchingForm search = OpenSearch();
            // The communicator's measure channel is the FF bus.
            Assert.Equal(FunctionType.FF, ChannelManager.Entity.CurrentChannels[0].FunctionType);
            // First throws if no entry has address 20, and BeginInvoke keeps this thread free
            // while the device connects.
            Home.BeginInvoke(new Action(delegate { Grid(search).OnItemClicked(Grid(search).GetPageData(0).First(i => i.DeviceAddress == 20)); }));
            Form menu = null;
            Assert.True(SourceBoardTests.WaitFor(() => (menu = OnHome(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "MainMenuForm" && f.Visible))) != null, 30000));
            // btnService is private and is read by reflection, so renaming the field breaks this
            // line.
            ucButton service = (ucButton)menu.GetType().GetField("btnService", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
            Assert.True(OnHome(() => service.Visible));
            UILibsTests.Tap(service, false);
            var rows = OnHome(() => UILibsTests.All<ucPageGrid<FieldbusSetupItemInfo>>(menu).First());
            // The service rows load into a page grid of the same menu form, and the test polls
            // until the zero-trim row appears.
            Assert.True(SourceBoardTests.WaitFor(() => OnHome(() => rows.GetPageData(0).Any(i => i.Label == "Sensor Zero Trim")), 10000));
            // The menus closed, the search closes and the communicator ends.
            Close(menu);
            Assert.False(OnHome(() => search.Visible));
        }

        [Fact]
        public void OverUsbTheFFCommandsConnectADeviceOfTheCommunicatorAndReadItsParameters()
        {
            SearchingForm search = OpenSearch();
            // Disconnecting first means the connect starts from a known state whatever the earlier
            // tests left behind.
            Assert.Equal("0", ProgramTests.Send("FF:DISconnect 20", true));
            Assert.Equal("0", ProgramTests.Send("FF:CONnect 20", true));
            Assert.Equal("1", ProgramTests.Send("FF:ONLDEVice:CONNected? 20"));
            // The reply is value, integer and unit joined by commas, compared as exact text.
            Assert.Equal("101.3254,128,kPa", ProgramTests.Send("FF:ONLDEVice:PARAmeter? AI_PV,20"));
            Assert.Equal("0,\"No error\"", ProgramTests.Send("SYSTem:ERRor?"));
            Close(search);
        }
    }
}
