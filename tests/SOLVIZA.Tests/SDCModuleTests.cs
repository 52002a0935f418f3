/*
 * Tests SDCModule directly. Start configures the shared SDCModule instance with the device as
 * communication support, a recorder for UI notifications and an operating-info handler. That
 * handler stores the result code and signals once the state reaches Online or Started. Start then
 * starts the module thread and waits up to ten seconds. RootMenu builds the root draw tables from
 * the running engine. Tests read and write variables through the draw objects, check the error
 * callbacks, upload progress and offline defaults, and export the menu to XML, while Dispose
 * closes and disposes the shared instance and the device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using HartModem;
using SDCModule;
using SDCModule.SDCDataExchange;
using SDCModule.SDCDrawClass;
using SDCModule.SDCSupportModule;
using SOLVIZA.FieldBus.HART;
using SOLVIZA.FieldBus.HART.DataLink;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// SDCModule over the stand-in engine (stubs/SDCDll), which talks to the HART device below
    /// through the module's SendCommand callback.
    /// </summary>
    public class SDCModuleTests : IDisposable
    {
        /// <summary>
        /// The field device stand-in (stubs/HartModem) behind the HART master (023), reached the
        /// way HartService hands it to the engine: the connected device's SendCommandForSDC.
        /// Without Answers the link reports no reply. Tag is the device's long tag.
        /// </summary>
        internal class HartDevice : ISDCCommunicationSupport, IDisposable
        {
            /// <summary>
            /// When false, Send still records the command but returns -1 without reaching the
            /// device.
            /// </summary>
            public bool Answers = true;
            /// <summary>
            /// Starting values of the device: PV 12.5 in unit code 12, damping 0.4 and tag TT-101,
            /// the values the menu tests expect.
            /// </summary>
            public readonly HartFieldDevice Field = new HartFieldDevice { DeviceType = 0x2612, DeviceId = 0x010203, PV = 12.5f, Damping = 0.4f, PVUnit = 12, LongTag = "TT-101" };
            /// <summary>
            /// Every command number the engine sends, in order, whether the device answers or not.
            /// </summary>
            public List<byte> Commands = new List<byte>();
            private readonly Hart hart;

            public HartDevice()
            {
                hart = new Hart(new ADDriverPDUDataLink(Field.PortName));
                Assert.True(hart.Initialize());
                Assert.NotNull(hart.StartPolling((byte)0));
                Assert.True(hart.ConnectToDevice(0));
                // Send is the default send path. The other callbacks do nothing, and the retry
                // handler returns 0.
                SendCommandSyncEvent = Send;
                HandleCommRetrySyncEvent = delegate { return 0; };
                NotifyCommErrorResponseCodeSyncEvent = delegate { };
                NotifyErrorResponseCodeSyncEvent = delegate { };
                NotifyHostNoResponseSyncEvent = delegate { };
                NotifyUIAbnormalDeviceStatusSyncEvent = delegate(IntPtr d, ref bool ignore, ref uint count) { };
            }

            public float PV { get { return Field.PV; } set { Field.PV = value; } }
            public float Damping { get { return Field.Damping; } set { Field.Damping = value; } }
            public byte UnitCode { get { return Field.PVUnit; } set { Field.PVUnit = value; } }
            public string Tag { get { return Field.LongTag; } set { Field.LongTag = value; } }

            public SendCommandSyncEventHandler SendCommandSyncEvent { get; set; }
            public HandleCommRetrySyncEventHandler HandleCommRetrySyncEvent { get; set; }
            public NotifyCommErrorResponseCodeSyncEventHandler NotifyCommErrorResponseCodeSyncEvent { get; set; }
            public NotifyErrorResponseCodeSyncEventHandler NotifyErrorResponseCodeSyncEvent { get; set; }
            public NotifyHostNoResponseSyncEventHandler NotifyHostNoResponseSyncEvent { get; set; }
            public NotifyUIAbnormalDeviceStatusSyncEventHandler NotifyUIAbnormalDeviceStatusSyncEvent { get; set; }

            /// <summary>
            /// Matches the engine's send callback. It records the command, then the connected
            /// device fills the received buffer and count and returns its result.
            /// </summary>
            private int Send(byte command, IntPtr sendData, byte sendCount, IntPtr received, ref byte receivedCount, IntPtr commStatus)
            {
                Commands.Add(command);
                if (!Answers)
                {
                    return -1;
                }
                return hart.OnlineHartDDDevice.SendCommandForSDC(command, sendData, sendCount, received, ref receivedCount, commStatus);
            }

            public void Dispose()
            {
                hart.Dispose();
                Field.Dispose();
            }
        }

        private readonly HartDevice device = new HartDevice();
        /// <summary>
        /// Signalled by the operating-info callback; resultCode holds the result it reported.
        /// </summary>
        private readonly ManualResetEvent done = new ManualResetEvent(false);
        private uint resultCode;
        /// <summary>
        /// Message and symbol id pairs from NotifyUIUpdateAsyncEvent, in the order they arrived.
        /// </summary>
        private readonly List<KeyValuePair<uint, uint>> notifications = new List<KeyValuePair<uint, uint>>();

        private SDCModule.SDCModule Start(bool withCommunication = true)
        {
            SDCModule.SDCModule module = SDCModule.SDCModule.SDCInstance;
            // Passing false leaves the module without communication support, which one test uses
            // to get the registration error.
            module.CommunicationSupport = withCommunication ? device : null;
            // The engine's sleep requests are mapped to Thread.Sleep.
            module.SystemSleepEvent = Thread.Sleep;
            module.NotifyUIUpdateAsyncEvent = delegate(uint message, uint symbolID) { notifications.Add(new KeyValuePair<uint, uint>(message, symbolID)); };
            module.DeviceIdentity = new DeviceIdentity() { wManufacturer = 0x26, wDeviceType = 0x12 };
            module.SDCModuleOperatingInfo = delegate(uint result, uint warning, uint progress, ref bool cancel, SDCModuleOperatingState state)
            {
                // Only the Online and Started states end the wait; reports in other states leave
                // done unset.
                if (state == SDCModuleOperatingState.Online || state == SDCModuleOperatingState.Started)
                {
                    resultCode = result;
                    done.Set();
                }
            };
            Assert.True(module.RunStartSDCModuleThread());
            // Start fails the test if neither state is reported within ten seconds.
            Assert.True(done.WaitOne(10000));
            return module;
        }

        private static SDCDrawMainTable RootMenu()
        {
            SDCDrawMainTable root = new SDCDrawMainTable();
            Assert.True(root.GenerateRootTables());
            return root;
        }

        public void Dispose()
        {
            SDCModule.SDCModule module = SDCModule.SDCModule.SDCInstance;
            // Closing is skipped when the module is already closed, as after tests that close it
            // themselves.
            if (module.SDCModuleState != SDCModuleOperatingState.Closed)
            {
                module.CloseSDCModule();
            }
            // The instance is shared between tests, so it is disposed after every test.
            module.Dispose();
            device.Dispose();
        }

        [Fact]
        public void StartingBringsTheModuleOnlineAndClosingBackToClosed()
        {
            SDCModule.SDCModule module = Start();

            Assert.Equal(0u, resultCode);
            Assert.Equal(SDCModuleOperatingState.eModuleReady, module.SDCModuleState);
            // The first command the engine sends while starting is command 0.
            Assert.Equal(0, device.Commands[0]);
            Assert.True(SDCModule.SDCModule.IsDeviceExist(module.DeviceIdentity));

            module.CloseSDCModule();
            Assert.Equal(SDCModuleOperatingState.Closed, module.SDCModuleState);
        }

        /// <summary>With the method support set and no method running, closing does not wait for the method.</summary>
        [Fact]
        public void ClosingWithNoMethodRunningDoesNotWaitForIt()
        {
            SDCModule.SDCModule module = SDCModule.SDCModule.SDCInstance;
            // With method support set and a 20 s close wait, a close that finishes in under ten
            // seconds shows the module did not wait the full time.
            module.MethodSupport = new SOLVIZA.SDCControls.Forms.SDCMethodSupport();
            module.WaitSDCModuleReadyToCloseTimeInMS = 20000;
            Start();
            Assert.False(module.IsMethodExcuting());

            DateTime begin = DateTime.Now;
            module.CloseSDCModule();
            Assert.True((DateTime.Now - begin).TotalSeconds < 10);
        }

        [Fact]
        public void ADeviceThatDoesNotAnswerEndsTheStartWithTheEngineError()
        {
            // The callback reports the engine error while Online or Started; by the time Start
            // returns, the module state has moved on to Complete.
            device.Answers = false;
            SDCModule.SDCModule module = Start();

            Assert.Equal(SDCMacro.SDCDLL_GENERATE_DEVICE_ERROR, resultCode);
            Assert.Equal(SDCModuleOperatingState.Complete, module.SDCModuleState);
        }

        [Fact]
        public void AStartWithoutCommunicationSupportReportsTheRegistrationError()
        {
            SDCModule.SDCModule module = Start(false);

            Assert.Equal((uint)SDCModuleOperatingResultCode.CommunicationSupport, resultCode);
            Assert.Equal(SDCModuleOperatingState.Started, module.SDCModuleState);
            // No device was created, so CurrentDevice stays zero.
            Assert.Equal(IntPtr.Zero, module.CurrentSDCDLL.CurrentDevice);
        }

        [Fact]
        public void CallsBeforeTheEngineStartsReturnTheModulesError()
        {
            // The instance is used without Start, so the engine is not running for any of these
            // calls.
            SDCModule.SDCModule module = SDCModule.SDCModule.SDCInstance;
            string value = "unchanged";

            Assert.False(module.ReadVarValue(1001, ref value));
            // A failed read leaves the ref argument as it was.
            Assert.Equal("unchanged", value);
            Assert.Equal(RETURNCODE.FAILURE, module.ReadVariables(new List<IntPtr>() { new IntPtr(1) }));
            Assert.Equal(-1, module.GetStandardCommStatus());
            Assert.False(new SDCDrawMainTable().GenerateRootTables());
            // None of these calls reached the device.
            Assert.Empty(device.Commands);
        }

        [Fact]
        public void TheRootMenuComesBackAsDrawObjects()
        {
            Start();
            SDCDrawMainTable root = RootMenu();

            Assert.Equal(new[] { "PV", "PV Unit", "Long Tag", "Damping", "Device Status", "Self test", "Range setup", "Device info" },
                root.DrawList.Select(d => d.GetLabel()).ToArray());
            Assert.IsType<SDCDrawVariable>(root.DrawList[0]);
            Assert.Equal(menuItemDrawingStyles.Enumeration, root.DrawList[1].DisplayType);
            Assert.IsType<SDCDrawMethod>(root.DrawList[5]);
            SDCDrawLayout info = Assert.IsType<SDCDrawPage>(root.DrawList[7]);
            // The page's own items exist only after FillSelfForTable runs with a new menu history.
            // It then holds a single item, Device ID.
            info.FillSelfForTable(info.SymbolID, new menuHist());
            Assert.Equal("Device ID", info.DrawList.Single().GetLabel());
        }

        [Fact]
        public void ReadingGivesTheDevicesValueAndWritingChangesIt()
        {
            SDCModule.SDCModule module = Start();
            SDCDrawMainTable root = RootMenu();
            string value = null;

            Assert.True(module.ReadVarValue(root.DrawList[0], ref value));
            Assert.Equal("12.50", value);
            // The display value joins the formatted value and the unit label.
            Assert.Equal("12.50 kPa", root.DrawList[0].GetDisplayValue());

            SDCVariable unit = new SDCVariable(root.DrawList[1].GetItem());
            Assert.Equal(RETURNCODE.SUCCESS, unit.InitialVariable());
            Assert.Equal(VariableEditControlType.comboBoxType, unit.EditControlType);
            // Code 99 is rejected and code 7 accepted. After the write, PV shows bar, so PV's
            // display unit follows the device's unit code.
            Assert.Equal((int)ERROR_CODE.SDC_ERR_INVALID_VALUE, unit.SetComboBoxValue(99));
            Assert.Equal(0, unit.SetComboBoxValue(7));
            Assert.True(module.WriteVarValue(root.DrawList[1]));
            Assert.Equal(7, device.UnitCode);
            Assert.Equal("12.50 bar", root.DrawList[0].GetDisplayValue());

            SDCVariable damping = new SDCVariable(root.DrawList[3].GetItem());
            damping.InitialVariable();
            // Non-numeric text is rejected; 2.5 is accepted and marks the value as changed.
            Assert.Equal((int)ERROR_CODE.SDC_ERR_INVALID_VALUE, damping.SetEditBoxValue("fast"));
            Assert.Equal(0, damping.SetEditBoxValue("2.5"));
            Assert.True(damping.IsValueChanged());
            Assert.True(module.WriteVarValue(root.DrawList[3]));
            Assert.Equal(2.5f, device.Damping);
            // The write sends a DDUpdate notification carrying the written variable's symbol id.
            Assert.Contains(new KeyValuePair<uint, uint>((uint)MessageList.DDUpdate, root.DrawList[3].SymbolID), notifications);
            List<UpdateType> updates = new List<UpdateType>();
            // Handlers on two items: updating the damping symbol must reach only the damping item,
            // once, with VALUE. A call on PV would add None.
            root.DrawList[3].SDCControlUpdateEvent = delegate(UpdateType type, int symbolID) { updates.Add(type); return true; };
            root.DrawList[0].SDCControlUpdateEvent = delegate(UpdateType type, int symbolID) { updates.Add(UpdateType.None); return true; };
            root.UpdateFromRootTable(UpdateType.VALUE, (int)root.DrawList[3].SymbolID);
            Assert.Equal(UpdateType.VALUE, Assert.Single(updates));
            Assert.True(module.ReadVarValue(root.DrawList[3], ref value));
            Assert.Equal("2.50", value);

            device.Answers = false;
            // With the device silent, the read fails and PV's state becomes IDS_INVALID.
            Assert.False(module.ReadVarValue(root.DrawList[0], ref value));
            Assert.Equal(instanceDataState.IDS_INVALID, root.DrawList[0].GetVariableStatus());
        }

        [Fact]
        public void ADevicesErrorResponseGoesToTheErrorResponseHandler()
        {
            List<string> errors = new List<string>();
            device.NotifyErrorResponseCodeSyncEvent = delegate(IntPtr text) { errors.Add(Marshal.PtrToStringUni(text)); };
            SDCModule.SDCModule module = Start();
            SDCDrawMainTable root = RootMenu();
            device.Field.WriteProtected = true;
            new SDCVariable(root.DrawList[3].GetItem()).SetEditBoxValue("2.5");

            // With the device write protected, the write fails and the error text goes to
            // NotifyErrorResponseCodeSyncEvent as a UTF-16 string pointer, read with
            // PtrToStringUni.
            Assert.False(module.WriteVarValue(root.DrawList[3]));
            Assert.Equal("Command 34: response code 7", Assert.Single(errors));
        }

        [Fact]
        public void AReadOfUploadVariablesBesideMenusAfterACancelledOneReadsThemAllToAHundred()
        {
            SDCModule.SDCModule module = Start();
            SDCDrawMainTable root = RootMenu();
            // Setting cancel in the progress callback makes the read return false.
            Assert.False(module.GetDeviceUploadVarMenuData(root, delegate(float p, ref bool cancel) { cancel = true; }));

            List<float> progress = new List<float>();
            Assert.True(module.GetDeviceUploadVarMenuData(root, delegate(float p, ref bool cancel) { progress.Add(p); }));
            // The uncancelled read reports progress in five equal steps of 20, ending at 100.
            Assert.Equal(new float[] { 20, 40, 60, 80, 100 }, progress);
        }

        [Fact]
        public void AnOfflineSessionShowsTheDescriptionsDefaultsWithoutTheDevice()
        {
            // Offline mode is set before Start. The module goes Online without sending a single
            // command, and damping reads 0.50 instead of the device's 0.4.
            SDCModule.SDCModule.SDCInstance.DeviceEditMode = DeviceEditMode.Offline;
            SDCModule.SDCModule module = Start();
            SDCDrawMainTable root = RootMenu();
            string value = null;

            Assert.Equal(SDCModuleOperatingState.Online, module.SDCModuleState);
            Assert.True(module.ReadVarValue(root.DrawList[3], ref value));
            Assert.Equal("0.50", value);
            Assert.Empty(device.Commands);
        }

        [Fact]
        public void TheUploaderWritesTheMenuAsXml()
        {
            device.Field.SensorUpperLimit = 10f;
            SDCModule.SDCModule module = Start();
            SDCDrawMainTable root = RootMenu();
            string value = null;
            // Every variable is read first, so the exported items carry the device's values.
            foreach (SDCDrawBase item in root.DrawList.Where(d => d.IsVariable()))
            {
                Assert.True(module.ReadVarValue(item, ref value));
            }
            string path = Path.Combine(Path.GetTempPath(), "sdc-upload-test.xml");

            Assert.True(SDCDeviceUploader.GenerateDeviceData(root, path));

            XmlDocument xml = new XmlDocument();
            xml.Load(path);
            XmlElement pv = (XmlElement)xml.SelectSingleNode("/Device/ITEM[@Item='PV']");
            Assert.Equal("12.50", pv.GetAttribute("Value"));
            Assert.Equal("kPa", pv.GetAttribute("Units"));
            Assert.Equal("kPa", ((XmlElement)xml.SelectSingleNode("/Device/ITEM[@Item='PV Unit']")).GetAttribute("Value"));
            Assert.Equal("TT-101", ((XmlElement)xml.SelectSingleNode("/Device/ITEM[@Item='Long Tag']")).GetAttribute("Value"));
            Assert.Equal("Device variable alert",
                ((XmlElement)xml.SelectSingleNode("/Device/ITEM[@Item='Device Status']")).GetAttribute("Value"));
            // Device ID is exported inside a DIRECTORY element for the Device info page. Its value
            // is the device id 0x010203 in decimal: 65536 + 512 + 3 = 66051.
            Assert.Equal("66051", ((XmlElement)xml.SelectSingleNode("/Device/DIRECTORY[@Item='Device info']/ITEM[@Item='Device ID']")).GetAttribute("Value"));
            // No element for the Self test method appears anywhere in the export.
            Assert.Null(xml.SelectSingleNode("//*[@Item='Self test']"));
        }
    }
}
