/*
 * Checks that the launcher's simulated devices drive the program end to end: a voltage written
 * into the readings file reaches the measure module's voltage channel and follows a later edit, a
 * newly shown form lands at the top-left corner, and a command line written at the USB link end is
 * answered on the same stream. The static fields build the readings file and the Devices object
 * once for the class, so every test here runs against the same devices.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using DeviceHost;
using SOLVIZA.Communication.Comm;
using SOLVIZA.Core.Settings;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Windows.Forms;
using XmasCE.OS;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// The start command's launcher (stubs/DeviceHost): the device stand-ins it brings up give the
    /// readings of the settings file a user edits, and its USB cable end carries command lines to
    /// the program's USB port (035) and the answers back. Screens open where Windows CE opens them.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Static fields initialise in textual order, so Readings and Link already hold their full
        /// paths when Start runs for Devices below.
        /// </summary>
        private static readonly string Readings = Path.GetFullPath("start-readings.ini");
        private static readonly string Link = Path.GetFullPath("start-usb");
        private static readonly Devices Devices = Start();

        private static Devices Start()
        {
            // The readings file must exist before Devices is built. Its first version carries a
            // trailing "; V" part, and the first test expects the value to come through as exactly
            // 3.5 despite it.
            File.WriteAllText(Readings, "[MeasureBoard]\nVoltage = 3.5 ; V\n");
            return new Devices(Readings, Link, Path.GetFullPath("start-ble"));
        }

        /// <summary>
        /// The same channel object is polled before and after the edit, so the new value has to
        /// arrive in that object, not in a replacement.
        /// </summary>
        [Fact]
        public void TheMeasuredVoltageFollowsTheReadingsFile()
        {
            ElectricityM.Initializer();
            // A channel can only be loaded once the module has both finished initialising and
            // reported online; up to 20 s is allowed.
            Assert.True(SourceBoardTests.WaitFor(() => ElectricityM.IsElectricityInitializedFinish && ElectricityM.Entity.IsOnline, 20000));
            Assert.True(ElectricityM.Entity.LoadChannel(FunctionType.Voltage));
            var channel = ElectricityM.Entity.CurrentChannel;
            Assert.True(SourceBoardTests.WaitFor(() => Math.Abs(channel.PV.Value - 3.5) < 1e-6, 5000), "PV " + channel.PV.Value);

            // The second version has no trailing part, and 4.25 differs from the first value, so a
            // match proves the edit was taken up.
            File.WriteAllText(Readings, "[MeasureBoard]\nVoltage = 4.25\n");
            // The write time is moved 5 s ahead so it is clearly later than the first write's,
            // even if both writes fall within one timestamp step of the file system.
            File.SetLastWriteTimeUtc(Readings, DateTime.UtcNow.AddSeconds(5));
            Assert.True(SourceBoardTests.WaitFor(() => Math.Abs(channel.PV.Value - 4.25) < 1e-6, 5000), "PV " + channel.PV.Value);
        }

        [Fact]
        public void AScreenOpensAtTheTopLeftCorner()
        {
            // DoEvents lets the queued show messages run, so Location reflects where the form was
            // finally placed rather than where it was constructed.
            using (ucForm screen = new ucForm())
            {
                screen.Show();
                Application.DoEvents();
                Assert.Equal(Point.Empty, screen.Location);
            }
        }

        [Fact]
        public void ACommandLineWrittenAtTheUsbLinkIsAnsweredThere()
        {
            // Both named events are manual-reset. The active one starts unsignalled and the
            // inactive one starts signalled, and both are created before the comm clients start.
            IntPtr active = Native.CreateEvent(IntPtr.Zero, true, false, "PowerManager/CommActivity_Active");
            IntPtr inactive = Native.CreateEvent(IntPtr.Zero, true, true, "PowerManager/CommActivity_InActive");
            // The system command table is filled before the clients start, so *IDN? is known when
            // the first line arrives.
            SOLVIZA.Communication.SCPI.SCPICommand.InitialSystemCommands();
            CommClients.Initialize();
            try
            {
                // One read/write stream on the link end both sends the line and receives the
                // answer.
                using (FileStream port = new FileStream(Link, FileMode.Open, FileAccess.ReadWrite))
                {
                    byte[] line = Encoding.ASCII.GetBytes("*IDN?\n");
                    port.Write(line, 0, line.Length);
                    port.Flush();
                    // The read runs on a task so the 5 s wait below can give up instead of
                    // blocking on ReadByte. It stops at a newline or at end of stream (-1) and
                    // drops carriage returns, so "x\r\n" and "x\n" both yield "x".
                    Task<string> answer = Task.Run(delegate()
                    {
                        StringBuilder text = new StringBuilder();
                        int c;
                        while ((c = port.ReadByte()) >= 0 && c != '\n')
                            if (c != '\r')
                                text.Append((char)c);
                        return text.ToString();
                    });
                    Assert.True(answer.Wait(5000));
                    // The identification answer is the four host fields joined by commas in this
                    // order.
                    Assert.Equal(string.Format("{0},{1},{2},{3}", SOLVIZAHost.Name, SOLVIZAHost.Model, SOLVIZAHost.SerialNumber, SOLVIZAHost.AppVersion), answer.Result);
                }
            }
            finally
            {
                // The comm thread is stopped even when an assert above has thrown.
                CommClients.ExitThread();
            }
        }
    }
}
