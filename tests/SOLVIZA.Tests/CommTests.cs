/*
 * A single fixture per test class starts simulated endpoints: a USB host, a BLE module, the
 * measure board and external modules on two ports. It then starts the external modules, the
 * measure module, the SCPI command sets and the comm clients, all shared by every test. Tests
 * write SCPI lines over USB, or over BLE after answering the "CODE?" prompt with "@", and compare
 * the replies. Several tests put the power manager's named events into the inactive state and
 * check that a command sets them back to active. BLE tests end by disconnecting and waiting for
 * advertising again, so the next test finds the module free.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using CommDevices;
using ElectricBoards;
using ExternalModuleSim;
using SOLVIZA.BGM111;
using SOLVIZA.Communication.Comm;
using SOLVIZA.Core.Settings;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.Pressure;
using XmasCE.OS;
using Xunit;

using ModuleSim = ExternalModuleSim.ExternalModuleSim;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// The PC on the USB virtual COM port and the BLE module, both stand-ins, with the program's
    /// remote command transport and commands started as ApplicationInitializer starts them, over
    /// the measure board and a pressure module on port A.
    /// </summary>
    public class CommFixture : IDisposable
    {
        public readonly UsbHost Usb = new UsbHost();
        public readonly Bgm111Module Ble = new Bgm111Module();
        public readonly MeasureBoardSim Measure = new MeasureBoardSim();
        /// <summary>
        /// Port A carries a pressure module on COM5, and port B on COM6 has none.
        /// </summary>
        public readonly ModuleSim PortA = new ModuleSim("COM5", ModuleKind.Pressure);
        public readonly ModuleSim PortB = new ModuleSim("COM6", ModuleKind.None);
        // The power manager's events of communication activity, made as it makes them.
        public readonly IntPtr CommActive = Native.CreateEvent(IntPtr.Zero, true, false, "PowerManager/CommActivity_Active");
        /// <summary>
        /// Both events are manual-reset. CommInActive starts signalled and CommActive starts
        /// unsignalled, which is the idle state.
        /// </summary>
        public readonly IntPtr CommInActive = Native.CreateEvent(IntPtr.Zero, true, true, "PowerManager/CommActivity_InActive");

        public CommFixture()
        {
            // The Bluetooth, BLE and pressure flags are set before ExternalModules and CommClients
            // start.
            SOLVIZAHost.BTEnable = true;
            SOLVIZA.Core.Settings.Configs.BLESettings.IsOpened = true;
            SOLVIZAHost.PressureEnable = true;
            ExternalModules.Entity.Start();
            // The board starts on the channel saved last (a HART test before may have saved HART).
            SOLVIZA.Module.ElectricM.Channels.EMChannelProfile.ChannelType = FunctionType.Current;
            ElectricityM.Initializer();
            SOLVIZA.SCPI.SCPICommand.InitialApplicationCommands();
            SOLVIZA.Communication.SCPI.SCPICommand.InitialSystemCommands();
            CommClients.Initialize();
        }

        public void Dispose()
        {
            // The comm clients' thread is stopped before the devices it talks to are disposed.
            CommClients.ExitThread();
            Usb.Dispose();
            Ble.Dispose();
            Measure.Dispose();
            PortA.Dispose();
            PortB.Dispose();
        }
    }

    public class CommTests : IClassFixture<CommFixture>
    {
        private readonly CommFixture _Devices;

        public CommTests(CommFixture devices)
        {
            _Devices = devices;
        }

        private static string Identity
        {
            // The *IDN? reply is the name, model, serial number and application version joined by
            // commas.
            get { return string.Format("{0},{1},{2},{3}", SOLVIZAHost.Name, SOLVIZAHost.Model, SOLVIZAHost.SerialNumber, SOLVIZAHost.AppVersion); }
        }

        /// <summary>
        /// Only a line containing "?" gets a reply read back, with a 5 s timeout. A plain command
        /// returns null without reading.
        /// </summary>
        private string Send(string line)
        {
            _Devices.Usb.WriteLine(line);
            return line.Contains("?") ? _Devices.Usb.ReadLine(5000) : null;
        }

        /// <summary>
        /// Polls every 20 ms for up to 15 s, then asserts the condition once more, with the BLE
        /// service status as the failure message.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 15000)
                Thread.Sleep(20);
            Assert.True(condition(), "BLE " + BLEService.Instance.Status);
        }

        /// <summary>An answer comes back in notifications of at most 20 bytes, ended by CR LF.</summary>
        private string ReadBleAnswer()
        {
            StringBuilder answer = new StringBuilder();
            string part;
            // Stops once the text ends in CR LF, or when a read times out and returns null. A
            // cut-short answer is returned as it is and then fails the equality check.
            while (!answer.ToString().EndsWith("\r\n") && (part = _Devices.Ble.ReadNotification(5000)) != null)
                answer.Append(part);
            return answer.ToString();
        }

        [Fact]
        public void UsbCommandLineIsAnsweredOnTheSamePort()
        {
            _Devices.Usb.WriteLine("*IDN?");
            Assert.Equal(Identity, _Devices.Usb.ReadLine(5000));
        }

        [Fact]
        public void CommandsKeepTheDeviceAwake()
        {
            // Forcing the inactive state first means the checks below can only pass if the command
            // itself set it back. WaitForSingleObject with a 0 timeout returns 0 only for a
            // signalled event.
            Native.ResetEvent(_Devices.CommActive);
            Native.SetEvent(_Devices.CommInActive);
            _Devices.Usb.WriteLine("*OPC?");
            Assert.Equal("1", _Devices.Usb.ReadLine(5000));
            Assert.Equal(0u, Native.WaitForSingleObject(_Devices.CommActive, 0));
            Assert.NotEqual(0u, Native.WaitForSingleObject(_Devices.CommInActive, 0));
        }

        [Fact]
        public void UnknownHeaderSetsTheCommandErrorEvent()
        {
            // *CLS clears the status, and the unknown header FOO:BAR sets bit 5 (32) of the
            // standard event register. The first *ESR? reads 32 and clears it, so the second reads
            // 0, and both answers come back on one line separated by ";".
            _Devices.Usb.WriteLine("*CLS;FOO:BAR 1");
            _Devices.Usb.WriteLine("*ESR?;*ESR?");
            Assert.Equal("32;0", _Devices.Usb.ReadLine(5000));
        }

        [Fact]
        public void BleClientHandshakesAndSendsACommand()
        {
            WaitFor(() => _Devices.Ble.Advertising);
            // The advertising payload must carry the service's BLE name.
            Assert.Contains(BLEService.Instance.BLEName, Encoding.UTF8.GetString(_Devices.Ble.AdvertisingData));

            _Devices.Ble.Connect();
            Assert.Equal("CODE?\r\n", _Devices.Ble.ReadNotification(5000));
            // "@" answers the "CODE?" prompt, and only after it are commands run.
            _Devices.Ble.Write("@");
            // A line may come in pieces; it is run once it is whole.
            _Devices.Ble.Write("*ID");
            _Devices.Ble.Write("N?\r\n");
            Assert.Equal(Identity + "\r\n", ReadBleAnswer());

            _Devices.Ble.Disconnect();
            WaitFor(() => _Devices.Ble.Advertising);
        }

        [Fact]
        public void BleCommandsKeepTheDeviceAwake()
        {
            WaitFor(() => _Devices.Ble.Advertising);
            _Devices.Ble.Connect();
            Assert.Equal("CODE?\r\n", _Devices.Ble.ReadNotification(5000));
            _Devices.Ble.Write("@");
            Native.ResetEvent(_Devices.CommActive);
            Native.SetEvent(_Devices.CommInActive);
            _Devices.Ble.Write("*OPC?\r\n");
            Assert.Equal("1\r\n", ReadBleAnswer());
            Assert.Equal(0u, Native.WaitForSingleObject(_Devices.CommActive, 0));
            Assert.NotEqual(0u, Native.WaitForSingleObject(_Devices.CommInActive, 0));
            _Devices.Ble.Disconnect();
            WaitFor(() => _Devices.Ble.Advertising);
        }

        [Fact]
        public void AnEmptyBleWriteLeavesTheLinkAnswering()
        {
            WaitFor(() => _Devices.Ble.Advertising);
            _Devices.Ble.Connect();
            Assert.Equal("CODE?\r\n", _Devices.Ble.ReadNotification(5000));
            _Devices.Ble.Write("@");
            // The empty write sits between the handshake and a command, and the command is still
            // answered.
            _Devices.Ble.Write("");
            _Devices.Ble.Write("*IDN?\r\n");
            Assert.Equal(Identity + "\r\n", ReadBleAnswer());
            _Devices.Ble.Disconnect();
            WaitFor(() => _Devices.Ble.Advertising);
        }

        [Fact]
        public void ClientThatDoesNotHandshakeIsIgnoredAndDropped()
        {
            WaitFor(() => _Devices.Ble.Advertising);
            _Devices.Ble.Connect();
            Assert.Equal("CODE?\r\n", _Devices.Ble.ReadNotification(5000));
            _Devices.Ble.Write("*IDN?\r\n");
            // A command sent without the handshake gets no reply within 1 s, and the device then
            // drops the link and advertises again.
            Assert.Null(_Devices.Ble.ReadNotification(1000));
            WaitFor(() => !_Devices.Ble.Connected && _Devices.Ble.Advertising);
        }

        [Fact]
        public void StoppingBroadcastingStopsAdvertising()
        {
            // The service takes an operation once it is done with the one before.
            WaitFor(() => _Devices.Ble.Advertising && BLEService.Instance.Status == BLEServiceStatus.Broadcasting);
            Thread.Sleep(200);
            BLEService.Instance.StopBroadcasting();
            WaitFor(() => !_Devices.Ble.Advertising && BLEService.Instance.Status == BLEServiceStatus.Booted);
            BLEService.Instance.StartBroadcasting();
            WaitFor(() => _Devices.Ble.Advertising);
        }
    
        [Fact]
        public void BluetoothOnAdvertisesAtOnceAndOffClosesTheLink()
        {
            WaitFor(() => BLEService.Instance.Status == BLEServiceStatus.Broadcasting);
            Thread.Sleep(200);
            Send("SYSTem:BLUEtooth:STATe OFF");
            WaitFor(() => !_Devices.Ble.Advertising && BLEService.Instance.Status == BLEServiceStatus.Booted);
            // Two rounds show that ON works again after an OFF that closed a live connection.
            for (int i = 0; i < 2; i++)
            {
                Send("SYSTem:BLUEtooth:STATe ON");
                WaitFor(() => _Devices.Ble.Advertising);
                _Devices.Ble.Connect();
                Assert.Equal("CODE?\r\n", _Devices.Ble.ReadNotification(5000));
                _Devices.Ble.Write("@");
                _Devices.Ble.Write("*IDN?\r\n");
                Assert.Equal(Identity + "\r\n", ReadBleAnswer());
                Send("SYSTem:BLUEtooth:STATe OFF");
                WaitFor(() => !_Devices.Ble.Connected && !_Devices.Ble.Advertising);
            }
            Send("SYSTem:BLUEtooth:STATe ON");
            WaitFor(() => _Devices.Ble.Advertising);
        }

        [Fact]
        public void AHeaderNodeMayStartWithADigit()
        {
            WaitFor(() => ElectricityM.IsElectricityInitializedFinish && ElectricityM.Entity.IsOnline);
            Assert.True(ElectricityM.Entity.LoadChannel(FunctionType.Voltage));
            // The long form of a node that starts with a digit is set, and its short form is
            // queried. The board simulator's loop power flag shows the command reached the board.
            Send("Diagnosis:24V 1");
            Assert.Equal("1", Send("DIAG:24V?"));
            Assert.True(_Devices.Measure.LoopPower);
        }

        [Fact]
        public void MeasureQueriesAnswerTheChannelsReadingsUnderTheirNames()
        {
            // The simulated readings are set before the channel loads, and the wait needs both
            // readings in place before any query.
            _Devices.Measure.Voltage = 7.5f;
            _Devices.PortA.Pressure = 123.4;
            WaitFor(() => ElectricityM.IsElectricityInitializedFinish && ElectricityM.Entity.IsOnline);
            Assert.True(ElectricityM.Entity.LoadChannel(FunctionType.Voltage));
            // The pressure module reads in kPa until a unit is chosen.
            WaitFor(() => ElectricityM.Entity.CurrentChannel.PV.Value == 7.5 && Math.Abs(ExternalModules.Entity.ExtPA.PV.Value - 123.4) < 1e-4);
            // A single-channel query replies "name,value".
            string[] em = Send("MEASure:VALUE? EM").Split(',');
            Assert.Equal("EM_V", em[0]);
            Assert.Equal(7.5, double.Parse(em[1]));
            string[] exta = Send("MEASure:VALUE? EXTA").Split(',');
            Assert.Equal("PM_ExtA", exta[0]);
            Assert.Equal(123.4, double.Parse(exta[1]));
            // The all-channels query gives name,value pairs separated by ";", with the measure
            // module's reading first.
            Assert.Matches("^EM_V, *7.5.*;PM_ExtA,", Send("MEASure:CHANnel:VALUE?"));
        }
    }
}
