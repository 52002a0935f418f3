using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using CommDevices;
using SOLVIZA.BGM111;
using SOLVIZA.Communication.Comm;
using SOLVIZA.Core.Settings;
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
        public void UnknownHeaderSetsTheCommandErrorEvent()
        {
            _Devices.Usb.WriteLine("*CLS;FOO:BAR 1");
            _Devices.Usb.WriteLine("*ESR?;*ESR?");
            Assert.Equal("32;0", _Devices.Usb.ReadLine(5000));
        }
    }
}
