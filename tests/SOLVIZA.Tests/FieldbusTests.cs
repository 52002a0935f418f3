/*
 * Drives FieldbusService, its IPC client calls and the fieldbus screens against an in-process
 * CommServer loaded from FieldbusSegment.ini. The service is a shared singleton with static
 * settings, so the constructor and Dispose close IPC and clear its devices, and tests that change
 * static configuration restore it. The API tests follow the order the screens use: create the IPC
 * client, initialise the comm module, configure the stack for a bus, then search, connect and read
 * or write parameters. Error cases check that the server's HCI error codes reach the caller
 * unchanged. The screen tests register handlers for forms that are about to open, then open the
 * entry screen, and assert on the device state the server holds afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using FieldbusCommServer;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.UI.Fieldbus;
using SOLVIZA.UI.Fieldbus.FieldbusUI;
using SOLVIZA.Windows.Forms;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// FieldbusService and its IPC against the comm server stand-in with the segment it ships
    /// (FieldbusSegment.ini: FF devices PT-101 at 20 and TT-201 at 21, PA device PT-PA-5 at 5, a HART
    /// device at 0).
    /// </summary>
    public class FieldbusTests : IDisposable
    {
        /// <summary>
        /// Owns the simulated segment; tests flip its devices' state and read back parameters and
        /// firmware that the service changed.
        /// </summary>
        private readonly CommServer server;
        /// <summary>
        /// The one service instance every test shares, hence the clearing in the constructor and
        /// Dispose.
        /// </summary>
        private readonly FieldbusService service = FieldbusService.Entity;

        public FieldbusTests()
        {
            // The segment file is resolved from the test's base directory; the client is pointed
            // at whatever port the started server reports.
            server = new CommServer(0, Segment.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FieldbusSegment.ini")));
            server.Start();
            // Closing any earlier IPC session and clearing devices keeps state left by a previous
            // test out of this one.
            service.IpcServerCloseProc(false);
            service.ClearAllDevices();
            // Must be set before any IPC call, since every call below connects through this static
            // port.
            FieldbusIpcComm.IpcPort = server.Port;
            // The comm module on the external port, online, as the screens find it.
            FieldbusService.SerialPortNum = 5;
            service.FieldbusModuleIsOnline = true;
        }

        public void Dispose()
        {
            service.ClearAllDevices();
            service.IpcServerCloseProc(false);
            server.Stop();
        }

        /// <summary>The screens' bring-up: IPC, comm module on its port, stack of the bus.</summary>
        private void BringUp(FieldbusType type)
        {
            // Each step's result is asserted, so a test fails at bring-up rather than later with a
            // misleading error.
            Assert.Equal(0, FieldbusService.FieldbusClientIpcCreateProc());
            Assert.True(FieldbusService.FieldbusCommModuleInit(5));
            Assert.True(FieldbusService.FieldbusProtocolStackConfig(type));
        }

        private byte[] Search(FieldbusType type)
        {
            // 31 slots for the addresses; the count returned by the server then trims the array,
            // so an empty segment gives an empty array.
            byte[] addresses = new byte[31];
            byte count = 0;
            Assert.Equal(0, FieldbusIpcApi.SearchDevice(type, ref addresses, ref count));
            Array.Resize(ref addresses, count);
            return addresses;
        }

        private void Connect(FieldbusType type, byte address, string processValue)
        {
            Assert.Equal(0, FieldbusIpcApi.ConnectToDevice(type, address));
            // The service only reads devices it has in its online dictionary and marked as
            // current, so both are set directly after the IPC connect.
            service.dictOnlineDevice[address] = new FieldbusDevice();
            service.CurrentConnectDeviceAddr = address;
            service.SetProcessVariableName(processValue);
        }

        [Fact]
        public void SearchingTheSegmentFindsTheDevicesWithTheirAddressesAndTags()
        {
            BringUp(FieldbusType.FF_H1);
            // FF_H1 finds the two FF devices in address order; the PA and HART devices are not
            // listed.
            Assert.Equal(new byte[] { 20, 21 }, Search(FieldbusType.FF_H1));
            string id = null, tag = null;
            // Reads by address 21, so the tag returned must be the second FF device's, TT-201.
            Assert.Equal(0, FieldbusIpcApi.GetFFDeviceIdTag(21, ref id, ref tag));
            Assert.Equal("TT-201", tag);
            Assert.StartsWith("0011510644", id);

            // The stack's unpolled range hides a device; PA finds only its own devices.
            FieldbusService.ffStackConfig.firstUnpolledNode = 21;
            // Clearing the flag before configuring again, with the first unpolled node at 21,
            // makes the search list only address 20.
            FieldbusService.FFProtocolStackConfigFlag = false;
            Assert.True(FieldbusService.FieldbusProtocolStackConfig(FieldbusType.FF));
            Assert.Equal(new byte[] { 20 }, Search(FieldbusType.FF));
            // ffStackConfig is static, so the default configuration is restored for later tests.
            FieldbusService.ffStackConfig = new FFStackConfig();

            // Configuring PROFIBUS_PA leaves fieldbusType set to PA, which the search then uses to
            // list only address 5.
            Assert.True(FieldbusService.FieldbusProtocolStackConfig(FieldbusType.PROFIBUS_PA));
            Assert.Equal(FieldbusType.PA, FieldbusService.fieldbusType);
            Assert.Equal(new byte[] { 5 }, Search(FieldbusType.PA));
            ushort manufacturer = 0, ident = 0;
            Assert.Equal(0, FieldbusIpcApi.GetPADeviceIdTag(5, ref tag, ref manufacturer, ref ident));
            Assert.Equal("PT-PA-5", tag);
            Assert.Equal(0x9700, ident);
        }

        [Fact]
        public void TheProcessValueIsReadThroughTheServiceAndRoundedOnEachBus()
        {
            BringUp(FieldbusType.FF);
            Connect(FieldbusType.FF, 20, "AI_PV");
            FieldbusDevice device = null;
            // Replaces the device object registered by Connect with one the test holds, so the
            // menu and status filled in below can be read from it.
            service.dictOnlineDevice[20] = device = new FieldbusDevice();
            // The menu tree comes from the server: the process menu's first entry is the process
            // value named in Connect, and the setup menu's second entry is a block holding
            // AI_CAL_POINT.
            Assert.True(FieldbusIpcApi.GetDeviceMenu(20, ref device));
            Assert.Equal("AI_PV", device.processMenu.subMenu[0].strName);
            Assert.Equal(MenuCode.Block, device.setupMenu.subMenu[1].emMenuCode);
            Assert.Contains(device.setupMenu.subMenu[1].subMenu, m => m.strName == "AI_CAL_POINT");

            // The device type must be set before reading, or the process variable would carry no
            // device type.
            service.SetProcessVariableDeviceType();
            service.ReadProcessValue();
            ProcessVariable pv = service.GetProcessVariable();
            // The raw FF value is rounded for display to two decimals here.
            Assert.Equal("101.33", pv.Value);
            Assert.Equal("kPa", pv.Unit);
            Assert.Equal("Pressure transmitter", pv.DeviceType);
            Assert.Equal(DeviceStatus.Ready, device.deviceStatus);

            // PA answers "status,value": the value is the second field.
            service.ClearConnectedDevices();
            // Bringing up the PA stack after the FF session has been cleared; the resolution set
            // next gives the PA value three decimals, 2.500.
            BringUp(FieldbusType.PA);
            Connect(FieldbusType.PA, 5, "FUNC1_OUT_VALUE");
            service.dictProcessVariableResolution["FUNC1_OUT_VALUE"] = 3;
            service.ReadProcessValue();
            Assert.Equal("2.500", service.GetProcessVariable().Value);
            Assert.Equal("bar", service.GetProcessVariable().Unit);
        }

        [Fact]
        public void TheStackOfTheOtherBusDropsTheDevicesOfTheFirst()
        {
            BringUp(FieldbusType.FF);
            Connect(FieldbusType.FF, 20, "AI_PV");
            // Switching the stack to PA while an FF device is connected disconnects it and empties
            // the online device list.
            Assert.True(FieldbusService.FieldbusProtocolStackConfig(FieldbusType.PA));
            Assert.False(service.DeviceIsConnected());
            Assert.Empty(service.dictOnlineDevice);
        }

        [Fact]
        public void ANewAddressAndTagAreSeenOnTheNextSearch()
        {
            BringUp(FieldbusType.FF);
            // A 34-byte tag field padded with spaces; the first byte holds the tag's length, 6 for
            // PT-102, and the text follows from the second byte.
            byte[] tag = new byte[34];
            for (int i = 0; i < tag.Length; i++)
                tag[i] = (byte)' ';
            tag[0] = 6;
            Encoding.ASCII.GetBytes("PT-102").CopyTo(tag, 1);
            // Moves the device at 20 to 30 with the new tag; the next search shows 21 and 30 and
            // no longer 20.
            Assert.Equal(0, FieldbusIpcApi.SetFFDeviceAddrTag(20, 30, tag));
            Assert.Equal(new byte[] { 21, 30 }, Search(FieldbusType.FF));
            string id = null, pdTag = null;
            Assert.Equal(0, FieldbusIpcApi.GetFFDeviceIdTag(30, ref id, ref pdTag));
            Assert.Equal("PT-102", pdTag);

            // An address that another device holds is refused; a cleared address becomes temporary.
            Assert.Equal((short)HCI_ERR_CODE.HCI_ERR_INVALID_PARAM, FieldbusIpcApi.SetFFDeviceAddrTag(30, 21, tag));
            Assert.Equal(0, FieldbusIpcApi.ClearFFDeviceAddr(30));
            // After the clear, the device is listed at 248 instead of 30.
            Assert.Equal(new byte[] { 21, 248 }, Search(FieldbusType.FF));
        }

        [Fact]
        public void ErrorAnswersReachTheCallerAsTheServersCodes()
        {
            string value = null, info = null;
            // Without IPC the call fails on the link: a negative code.
            FieldbusIpcComm.IpcPort = 1;
            Assert.True(FieldbusIpcApi.GetParamValue(FieldbusType.FF, 20, "AI_PV", ref value) < 0);
            FieldbusIpcComm.IpcPort = server.Port;

            BringUp(FieldbusType.FF);
            // Stack configured but no device connected, so the server answers with its
            // not-connected code.
            Assert.Equal((short)HCI_ERR_CODE.HCI_ERR_DEVICE_NOT_CONNECTED, FieldbusIpcApi.GetParamValue(FieldbusType.FF, 20, "AI_PV", ref value));
            Connect(FieldbusType.FF, 20, "AI_PV");
            short rc = FieldbusIpcApi.GetParamValue(FieldbusType.FF, 20, "NO_SUCH", ref value);
            Assert.Equal((short)HCI_ERR_CODE.HCI_ERR_PARAM_NOT_FOUND, rc);
            // A parameter-not-found code maps to the service's refresh-connect error ID, and the
            // info text is the code's name.
            Assert.Equal((byte)FieldbusModuleErrorID.ErrorReadWrite_RefreshConnect_Error, service.GetParamReadWriteErrorInfo(rc, ref info));
            Assert.Equal("HCI_ERR_PARAM_NOT_FOUND", info);
            Assert.Equal((short)HCI_ERR_CODE.HCI_ERR_WRITE_REJECTED, FieldbusIpcApi.SetParamValue(FieldbusType.FF, 20, "RB_BLOCK_ERR", "1"));
            Assert.Equal((short)HCI_ERR_CODE.HCI_ERR_VALUE_OUT_OF_RANGE, FieldbusIpcApi.SetParamValue(FieldbusType.FF, 20, "RB_MODE_BLK", "9"));
            // An enumerated parameter is written by value and read as its label.
            Assert.Equal(0, FieldbusIpcApi.SetParamValue(FieldbusType.FF, 20, "RB_MODE_BLK", "3"));
            FieldbusIpcApi.GetParamValue(FieldbusType.FF, 20, "RB_MODE_BLK", ref value);
            Assert.Equal("Out of service", value);
            // The enumerated parameter's definition is read back; its third item carries the raw
            // value 3 written above.
            Param mode = FieldbusIpcApi.GetSubParam(20, FieldbusIpcApi.GetParam(20, "RB_MODE_BLK"));
            Assert.Equal(FFParmCode.ENUM, mode.emParmCode);
            Assert.Equal(3u, mode.enumItem[2].valueLower);

            // A device that stops answering is dropped after the retries, and the screens are told.
            string offline = null;
            // Kept in a variable so the same delegate can be removed after the loop and later
            // tests see no stale handler.
            FieldbusService.OnNotifyDeviceOfflineEvetHandler handler = name => offline = name;
            service.OnNotifyDeviceOfflineEvent += handler;
            service.dictOnlineDevice[20].deviceTypeName = "PT";
            // Taking the first simulated device offline makes every further read of it fail.
            server.Segment.Devices[0].Online = false;
            // Runs ReadParamMaxRetryTimes + 1 reads: the failures must exhaust the retries before
            // the service drops the device and raises the event.
            for (int i = 0; i <= FieldbusService.ReadParamMaxRetryTimes; i++)
                service.ReadProcessValue();
            service.OnNotifyDeviceOfflineEvent -= handler;
            Assert.Equal("PT", offline);
            Assert.False(service.DeviceIsConnected());
            Assert.Equal(DeviceStatus.DeviceStatus_OffLine, service.dictOnlineDevice[20].deviceStatus);
        }

        [Fact]
        public void ATrimRunsOnlyBetweenItsBeginAndChangesTheProcessValue()
        {
            BringUp(FieldbusType.FF);
            Connect(FieldbusType.FF, 20, "AI_PV");
            // Function number 0xFF asks for the whole list of calibration items rather than one
            // method.
            T_CaliServiceReq all = new T_CaliServiceReq(20, 0xFF, FieldbusType.FF);
            var items = new System.Collections.Generic.List<T_CalibrationItem>();
            Assert.Equal(0, FieldbusIpcMethod.GetCalibrationItems(ref all, items));
            // The first item is the zero trim; the third, used below, is the sensor reset.
            Assert.Equal(MethodType.SensorZeroTrimAsFoundPressure, items[0].GetMethodCode());

            T_CaliServiceReq zero = new T_CaliServiceReq(20, items[0].FuncNum, FieldbusType.FF);
            T_CaliServiceRes res = new T_CaliServiceRes();
            // Proceeding before BeforeSensorTrim is refused and reported in the response detail.
            FieldbusIpcMethod.SensorTrimProceed(ref zero, ref res);
            Assert.Equal("Fieldbus_Method_Not_Started", res.GetDetail());

            // Begin, then proceed: the zero trim succeeds and the process value reads 0.
            FieldbusIpcMethod.BeforeSensorTrim(ref zero, ref res);
            FieldbusIpcMethod.SensorTrimProceed(ref zero, ref res);
            Assert.Equal(0, res.rc);
            string value = null;
            Assert.Equal(0, FieldbusIpcMethod.GetParamValue(FieldbusType.FF, 20, "AI_PV", ref value));
            Assert.Equal("0", value);

            // The reset takes the zero trim back.
            T_CaliServiceReq reset = new T_CaliServiceReq(20, items[2].FuncNum, FieldbusType.FF);
            // Running the reset and then AfterSensorTrim restores the untrimmed value, 101.3254.
            FieldbusIpcMethod.SensorTrimProceed(ref reset, ref res);
            FieldbusIpcMethod.AfterSensorTrim(ref reset, ref res);
            FieldbusIpcMethod.GetParamValue(FieldbusType.FF, 20, "AI_PV", ref value);
            Assert.Equal("101.3254", value);
        }

        [Fact]
        public void AFirmwareImageFromTheFolderIsLoadedIntoTheModule()
        {
            string folder = Path.Combine(Path.GetTempPath(), "FieldbusFirmwareTest");
            Directory.CreateDirectory(folder);
            // A 144-byte part plus 300 bytes; the fixed seed 5 gives the same image on every run.
            byte[] image = new byte[144 + 300];
            new Random(5).NextBytes(image);
            File.WriteAllBytes(Path.Combine(folder, "2.01.005.bin"), image);
            // A 100-byte file still appears in the version list, named after the file, but its
            // update is refused with the firmware error.
            File.WriteAllBytes(Path.Combine(folder, "broken.bin"), new byte[100]);
            var versions = FieldbusFirmwareUpdate.GetFieldbusFirmwareVersionInfo(FieldbusFirmwareUpdate.GetFieldbusFirmwarePathList(folder));
            // Version keys are the file names without extension, in the order the keys are listed.
            Assert.Equal(new[] { "2.01.005", "broken" }, versions.Keys);

            // Progress starts at 0; a successful update leaves it at 100 and clears the FF stack
            // configuration flag.
            FieldbusFirmwareUpdate.CommModuleSetFirmwareUpdateProgress(0);
            Assert.Equal(0, FieldbusFirmwareUpdate.CommModuleFirmwareUpdate(5, versions["2.01.005"]));
            Assert.Equal(100, FieldbusFirmwareUpdate.CommModuleGetFirmwareUpdateProgress());
            Assert.False(FieldbusService.FFProtocolStackConfigFlag);
            // The server stored exactly the bytes of the file.
            Assert.Equal(image, server.Segment.Firmware);
            Assert.Equal((short)HCI_ERR_CODE.HCI_ERR_FIRMWARE, FieldbusFirmwareUpdate.CommModuleFirmwareUpdate(5, versions["broken"]));

            // A block out of order, or an end at another block, fails the download.
            byte[] header = new byte[144];
            // Each InitDownload starts a fresh download, so the rejected sequence does not spoil
            // the next one.
            Assert.Equal(0, FieldbusIpcApi.CommModuleFirmwareInitDownload(FieldbusType.FF, header));
            // The first block sent must be block 1; starting at 2 is refused.
            Assert.Equal((short)HCI_ERR_CODE.HCI_ERR_FIRMWARE, FieldbusIpcApi.CommModuleFirmwareDownload(2, image, 136));
            Assert.Equal(0, FieldbusIpcApi.CommModuleFirmwareInitDownload(FieldbusType.FF, header));
            Assert.Equal(0, FieldbusIpcApi.CommModuleFirmwareDownload(1, image, 136));
            // Ending with a block number other than the last one sent fails, and the firmware
            // stored earlier stays unchanged.
            Assert.Equal((short)HCI_ERR_CODE.HCI_ERR_FIRMWARE, FieldbusIpcApi.CommModuleFirmwareTermDownload(2));
            Assert.Equal(image, server.Segment.Firmware);
        }

        [Fact]
        public void TheHostAndTheSlaveOfAHartLoopAreReadByAddress()
        {
            Assert.Equal(0, FieldbusService.FieldbusClientIpcCreateProc());
            Assert.True(FieldbusService.FieldbusCommModuleInit(5));
            string[] info = null;
            // Address 0 answers with eight fields, checked in order.
            Assert.Equal(0, FieldbusService.SearchForProcessJob.GetHartProcessInfo(0x11, ref info, FieldbusType.HART, 0));
            Assert.Equal(new[] { "1", "0011", "0001", "00F00D", "0", "0026", "2617", "0A1B2C" }, info);
            info = null;
            // Address 1 has no device on the loop.
            Assert.Equal((short)HCI_ERR_CODE.HCI_ERR_DEVICE_NOT_FOUND, FieldbusService.SearchForProcessJob.GetHartProcessInfo(0x11, ref info, FieldbusType.HART, 1));
            // A non-HART bus type is refused as an invalid parameter, and info is left null.
            Assert.Equal((short)HCI_ERR_CODE.HCI_ERR_INVALID_PARAM, FieldbusService.SearchForProcessJob.GetHartProcessInfo(0x11, ref info, FieldbusType.FF, 0));
            Assert.Null(info);
        }

        [Fact]
        public void TheModuleResetStartsTheCommServerThatAnswersTheVersions()
        {
            // No server on this port yet: the reset starts the comm server from the program folder.
            System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            // Starting and stopping a listener on port 0 yields a port that nothing listens on
            // afterwards.
            probe.Start();
            FieldbusIpcComm.IpcPort = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // With no server on that port, the reset starts the comm server process, which the
            // flag then reports.
            service.FieldbusModuleReset();
            try
            {
                Assert.True(service.IsServiceProcessStartFlag);
                string ff;
                Assert.Equal(0, FieldbusIpcComm.GetFieldbusFFVersionInfo(out ff));
                Assert.Equal("2.01.004 (FF", FieldbusIpcApi.FetchVersionInformation(ff + " (FF)").Substring(0, 12));
            }
            finally
            {
                // Closed with true in a finally block, so the started process is stopped even when
                // an assertion fails; afterwards the connection test fails.
                service.IpcServerCloseProc(true);
            }
            Assert.False(FieldbusIpcApi.IpcCommTest(IPC_TEST_CODE.IPC_CONNECTION_TEST));
        }

        /// <summary>Taps the method in the connected device's service menu and runs the script on the screen it opens.</summary>
        private static void RunMethod(string method, string screen, Action<Form> script)
        {
            // Handlers are registered before ShowFieldbusForms, since they must be waiting when
            // the forms open; the main menu handler opens the method screen and then closes
            // itself.
            AppsTests.WhenShown<Form>("MainMenuForm", menu =>
            {
                var grid = UILibsTests.All<ucPageGrid<FieldbusSetupItemInfo>>(menu).First();
                // Registered before the grid click that opens the screen; the script runs on it,
                // then Cancel closes it.
                AppsTests.WhenShown<Form>(screen, form =>
                {
                    script(form);
                    form.DialogResult = DialogResult.Cancel;
                });
                // The grid is searched by label, so the method must appear on its first page.
                grid.OnItemClicked(grid.GetPageData(0).First(i => i.Label == method));
                menu.DialogResult = DialogResult.Cancel;
            });
            // Opening the service menu is what fires the nested handlers above, so this call
            // returns only after both screens have closed.
            FieldbusFormManager.ShowFieldbusForms(FieldbusType.FF, FieldbusFormType.Service);
        }

        private static ucButton Button(Form form, string name)
        {
            return UILibsTests.All<ucButton>(form).First(b => b.Name == name);
        }

        /// <summary>
        /// The service menu's trims as the calibrator's measure panel opens them (after the search,
        /// with the process value read): each screen's send changes what the device holds.
        /// </summary>
        [Fact]
        public void TheTrimScreensZeroSpanAndResetTheDevicesSensor()
        {
            // Searches FF, taps the device at address 20 and starts reading its process
            // information until it is online.
            ScreensTests.SearchAndTap(FieldbusType.FF, 20, 2);
            service.StartToReadProcessInfo();
            Assert.True(SourceBoardTests.WaitFor(() => service.dictOnlineDevice[20].deviceStatus == DeviceStatus.Online, 5000));
            // The device's AI_PV parameter as the server holds it, a value and status pair read
            // after each screen.
            SimParam pv = server.Segment.Devices[0].Param("AI_PV");
            RunMethod("Sensor Zero Trim", "SensorZeroTrimForm", form => ScreensTests.Touch(Button(form, "Reset Zero")));
            // The zero trim's reset button sets the value to 0, with the status 128 unchanged.
            Assert.Equal("0,128", pv.Value);
            RunMethod("Sensor Span Trim", "SensorSpanTrimForm", form =>
            {
                // Answers the numeric box that touching the field opens, entering 150 before Send.
                AppsTests.WhenShown<NewNumericBox>("NewNumericBox", box => { box.Value = 150; box.DialogResult = DialogResult.OK; });
                ScreensTests.Touch(UILibsTests.All<ucFetchNumericSmallBox>(form).First().ucTextBox);
                ScreensTests.Touch(Button(form, "Send"));
                // The send completes asynchronously, so messages are pumped until the value
                // changes, for up to 5 s.
                Assert.True(SourceBoardTests.WaitFor(() => { UILibsTests.Pump(50); return pv.Value == "150,128"; }, 5000));
            });
            // The span entered on the screen is also stored as the calibration point.
            Assert.Equal("150", server.Segment.Devices[0].Param("AI_CAL_POINT").Value);
            RunMethod("Sensor Reset", "SensorResetForm", form => ScreensTests.Touch(Button(form, "Send")));
            // The sensor reset returns the value to 101.3254 with status 128.
            Assert.Equal("101.3254,128", pv.Value);
        }

        /// <summary>The setup menu's AI block shows the number of an FF value and status ("value,status"), not its status.</summary>
        [Fact]
        public void TheSetupMenuShowsTheValueOfAnFFProcessValue()
        {
            ScreensTests.SearchAndTap(FieldbusType.FF, 20, 2);
            string shown = null;
            // Opens the AI block from the setup menu and waits, pumping messages, until the AI_PV
            // row has a value, then closes both screens.
            AppsTests.WhenShown<Form>("MainMenuForm", menu =>
            {
                var blocks = UILibsTests.All<ucPageGrid<FieldbusSetupItemInfo>>(menu).First();
                AppsTests.WhenShown<Form>("SetupForm", setup =>
                {
                    var rows = UILibsTests.All<ucPageGrid<FieldbusSetupItemInfo>>(setup).First();
                    // The row's Tag stays null until the value arrives, which is what the wait
                    // checks, for up to 10 s.
                    SourceBoardTests.WaitFor(() => { UILibsTests.Pump(100); return (shown = (string)rows.GetPageData(0).First(i => i.Name == "AI_PV").Tag) != null; }, 10000);
                    setup.DialogResult = DialogResult.Cancel;
                });
                blocks.OnItemClicked(blocks.GetPageData(0).First(i => i.Label == "AI"));
                menu.DialogResult = DialogResult.Cancel;
            });
            // The setup menu is the entry screen; the handlers above must already be registered.
            FieldbusFormManager.ShowFieldbusForms(FieldbusType.FF, FieldbusFormType.DEVICE_BASIC_SETUP_MENU);
            Assert.Equal("101.33", shown);
        }

        /// <summary>
        /// After a session with the connected device's process menu, the search screen's address
        /// and tag editor moves the device, and the search that follows lists it so.
        /// </summary>
        [Fact]
        public void TheAddressAndTagScreensMoveTheDeviceAndTheNextSearchListsIt()
        {
            ScreensTests.SearchAndTap(FieldbusType.FF, 20, 2);
            ScreensTests.FieldbusMenu(FieldbusType.FF, FieldbusFormType.PROCESS_MENU);
            string found = null;
            // Nested handlers: the search screen opens the device list, which opens the address
            // and tag editor.
            AppsTests.WhenShown<SearchingForm>("SearchingForm", search =>
            {
                var grid = UILibsTests.All<ucPageGrid<SearchDisplayItem>>(search).First();
                AppsTests.WhenShown<Form>("SetDeviceForm", devices =>
                {
                    AppsTests.WhenShown<Form>("SetAddrTagForm", form =>
                    {
                        var rows = UILibsTests.All<ucPageGrid<FieldbusConfigItemInfo>>(form).First();
                        // The first row takes the new address, 30, through a numeric box; the
                        // second takes the tag through a keypad.
                        AppsTests.WhenShown<NewNumericBox>("NewNumericBox", box => { box.Value = 30; box.DialogResult = DialogResult.OK; });
                        rows.OnItemClicked(rows.GetPageData(0)[0]);
                        AppsTests.WhenShown<KeypadBox>("KeypadBox", box => { box.PadText = "PT-102"; box.DialogResult = DialogResult.OK; });
                        rows.OnItemClicked(rows.GetPageData(0)[1]);
                        // The change is confirmed in a popup.
                        var started = GlobalPopupManager.InitializedEvent;
                        GlobalPopupManager.Start();
                        started.WaitOne(5000);
                        // Waits up to 10 s for the confirmation message popup, then answers OK.
                        new Thread(() =>
                        {
                            if (SourceBoardTests.WaitFor(() => GlobalPopupManager.PopupDic.Values.OfType<IMessagePopup>().Any(), 10000))
                                GlobalPopupManager.PopupDic.Values.OfType<IMessagePopup>().First().Result = DialogResult.OK;
                        }).Start();
                        // The title bar's right button sends the address and tag and raises the
                        // confirmation.
                        ScreensTests.Touch(UILibsTests.All<ucTitleBar>(form).First().RightButton);
                    });
                    var list = UILibsTests.All<ucPageGrid<FieldbusSetDevice>>(devices).First();
                    list.OnItemClicked(list.GetPageData(0).First(d => d.Addr == "20"));
                });
                // The left button of the address and tag bar opens the device list; the popup
                // manager is stopped after the edit.
                ScreensTests.Touch(UILibsTests.All<ucTitleBar>(search).First(t => t.Name == "SearchSetAddrTagBar").LeftButton);
                GlobalPopupManager.Stop();
                // The new search runs in the background, so messages are pumped until two devices
                // are listed.
                SourceBoardTests.WaitFor(() => { UILibsTests.Pump(100); return grid.GetPageData(0).Count == 2; }, 20000);
                found = string.Join(";", grid.GetPageData(0).Select(i => i.DeviceAddress + " " + i.DeviceType));
                search.DialogResult = DialogResult.Cancel;
            });
            FieldbusFormManager.ShowFieldbusForms(FieldbusType.FF, FieldbusFormType.SEARCHING);
            // Address 20 is gone: the device now lists at 30 as PT-102, and the server's first
            // device holds the new tag.
            Assert.Equal("21 TT-201;30 PT-102", found);
            Assert.Equal("PT-102", server.Segment.Devices[0].Tag);
        }
    }
}
