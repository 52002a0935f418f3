using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using CommDevices;
using SOLVIZA.BGM111;
using SOLVIZA.Communication.Comm;
using SOLVIZA.Core.Settings;
using XmasCE.OS;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// The PC on the USB virtual COM port and the BLE module, both stand-ins, with the program's
    /// remote command transport started as ApplicationInitializer starts it.
    /// </summary>
    public class CommFixture : IDisposable
    {
        public readonly UsbHost Usb = new UsbHost();
        public readonly Bgm111Module Ble = new Bgm111Module();
        // The power manager's events of communication activity, made as it makes them.
        public readonly IntPtr CommActive = Native.CreateEvent(IntPtr.Zero, true, false, "PowerManager/CommActivity_Active");
        public readonly IntPtr CommInActive = Native.CreateEvent(IntPtr.Zero, true, true, "PowerManager/CommActivity_InActive");

        public CommFixture()
        {
            SOLVIZAHost.BTEnable = true;
            SOLVIZA.Core.Settings.Configs.BLESettings.IsOpened = true;
            SOLVIZA.Communication.SCPI.SCPICommand.InitialSystemCommands();
            CommClients.Initialize();
        }

        public void Dispose()
        {
            CommClients.ExitThread();
            Usb.Dispose();
            Ble.Dispose();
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
            get { return string.Format("{0},{1},{2},{3}", SOLVIZAHost.Name, SOLVIZAHost.Model, SOLVIZAHost.SerialNumber, SOLVIZAHost.AppVersion); }
        }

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
            _Devices.Usb.WriteLine("*CLS;FOO:BAR 1");
            _Devices.Usb.WriteLine("*ESR?;*ESR?");
            Assert.Equal("32;0", _Devices.Usb.ReadLine(5000));
        }

        [Fact]
        public void BleClientHandshakesAndSendsACommand()
        {
            WaitFor(() => _Devices.Ble.Advertising);
            Assert.Contains(BLEService.Instance.BLEName, Encoding.UTF8.GetString(_Devices.Ble.AdvertisingData));

            _Devices.Ble.Connect();
            Assert.Equal("CODE?\r\n", _Devices.Ble.ReadNotification(5000));
            _Devices.Ble.Write("@");
            // A line may come in pieces; it is run once it is whole.
            _Devices.Ble.Write("*ID");
            _Devices.Ble.Write("N?\r\n");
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
    }
}
