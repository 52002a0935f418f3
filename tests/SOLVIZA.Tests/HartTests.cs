/*
 * Drives a HART master through its modem data link against a simulated field device. xUnit builds
 * a new instance of the class for every fact, so each test gets its own simulator and master. The
 * constructor opens the link on the simulator's port and initializes the master. Connect then
 * polls address 3 and connects, in that order, and returns the device object the master built from
 * the device description. Each test changes the simulator's state (PV, device type, write
 * protection, reply corruption) and checks what the master reads, writes and reports.
 */
using System;
using System.Linq;
using HartModem;
using SOLVIZA.FieldBus.HART;
using SOLVIZA.FieldBus.HART.DataLink;
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.FieldBus.HARTDD;
using SOLVIZA.FieldBus.HARTDD.Parser.Common;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// The HART master over the AD5700 modem driver, talking to the modem and field device
    /// stand-in (stubs/HartModem) at polling address 3.
    /// </summary>
    public class HartTests : IDisposable
    {
        /// <summary>
        /// Address 3 is set here, so every poll in these tests targets 3 unless a test moves the
        /// device.
        /// </summary>
        private readonly HartFieldDevice field = new HartFieldDevice { PollingAddress = 3 };
        private readonly Hart hart;

        public HartTests()
        {
            hart = new Hart(new ADDriverPDUDataLink(field.PortName));
            // Every test depends on an initialized link, so a failed initialize fails the test
            // before any of its steps run.
            Assert.True(hart.Initialize());
        }

        public void Dispose()
        {
            hart.Dispose();
            field.Dispose();
        }

        private HartDDDevice Connect()
        {
            // ConnectToDevice is called only after a poll has found the device at the same
            // address.
            Assert.NotNull(hart.StartPolling((byte)3));
            Assert.True(hart.ConnectToDevice(3));
            return hart.OnlineHartDDDevice;
        }

        [Fact]
        public void PollingFindsTheDeviceAtItsAddressOnly()
        {
            // A poll at an empty address returns null rather than throwing.
            Assert.Null(hart.StartPolling((byte)2));
            HartUniversalDevice device = hart.StartPolling((byte)3);
            Assert.NotNull(device);
            Assert.Equal(0x60, device.IdentifierInfo.Manufacture_ID);
            Assert.Equal(0x6001, device.IdentifierInfo.Device_Type);
            Assert.Equal(0x123456u, device.IdentifierInfo.Device_ID);
            // The last three of these five bytes are the device ID asserted just above.
            Assert.Equal(new byte[] { 0x20, 0x01, 0x12, 0x34, 0x56 }, device.IdentifierInfo.UniqueAddress);
        }

        [Fact]
        public void ConnectingLoadsTheDriverThatTheDescriptionNamesAndReadsThePrimaryVariable()
        {
            // These values are set before connecting, so the first read already returns them.
            field.PV = 2.5f;
            field.PVUnit = 12;
            HartDDDevice device = Connect();
            // The device type decides which driver class is loaded from the driver assembly.
            // Compare the fallback to the base class in the next test.
            Assert.Equal("BradaTia.FieldBus.HART.Device.DD.VDD_0060", device.GetType().FullName);
            Assert.Equal("HART.devices", device.GetType().Assembly.GetName().Name);

            Param pv = device.FindParam("PV");
            Assert.True(device.SendCommand(pv.ReadCommand, null).IsNoError);
            // The parameter's text is parsed back, so this passes only if its formatting
            // round-trips 2.5.
            Assert.Equal(2.5, double.Parse(pv.ToString()));
            // The unit code set on the simulator comes back as its text through the description.
            Assert.Equal("kPa", device.FindParam("PVUnit").ToString());
        }

        [Fact]
        public void ADeviceWithoutDescriptionGetsTheCommonOne()
        {
            // This device type has no description of its own, so the master falls back to the base
            // device class.
            field.DeviceType = 0x6002;
            field.Tag = "TT-7";
            HartDDDevice device = Connect();
            Assert.Equal(typeof(HartDDDevice), device.GetType());
            Param tag = device.FindParam("Tag");
            Assert.True(device.SendCommand(tag.ReadCommand).IsNoError);
            Assert.Equal("TT-7", tag.ToString());

            // Its writes (18, 17, 34, 19) are kept: the reads after them (13, 12, 15, 16) give them back.
            string[] names = { "Tag", "Message", "Damping", "FinalAssamblyNumber" };
            object[] values = { "TT-8", "CHECKED 12/2026", 2.5f, 4711 };
            for (int i = 0; i < names.Length; i++)
            {
                Param param = device.FindParam(names[i]);
                // SetValue returns 1 when the value is accepted into the parameter.
                Assert.Equal(1, param.SetValue(values[i]));
                Assert.True(device.SendCommand(param.WriteCommand).IsNoError);
            }
            // SensorUpperLimit is only read, never written, so its expected text is the
            // simulator's own value.
            foreach (string name in names.Concat(new[] { "SensorUpperLimit" }))
                Assert.True(device.SendCommand(device.FindParam(name).ReadCommand).IsNoError);
            Assert.Equal(new[] { "TT-8", "CHECKED 12/2026", "2.5", "4711", "20" }, names.Concat(new[] { "SensorUpperLimit" }).Select(n => device.FindParam(n).ToString()));
        }

        /// <summary>
        /// The loop current follows the PV through the range, holds a fixed current while one is
        /// set (the loop test's FixedCurrent), and stays at 4 mA once a polling address other
        /// than 0 puts the device in multidrop.
        /// </summary>
        [Fact]
        public void TheLoopCurrentFollowsThePVAndTheRangeOrTheFixedCurrent()
        {
            field.PV = 5f;
            HartDDDevice device = Connect();
            Param current = device.FindParam("PVAO"), urv = device.FindParam("URV"), fixedCurrent = device.FindParam("FixedCurrent");
            Func<float> read = () =>
            {
                Assert.True(device.SendCommand(current.ReadCommand).IsNoError);
                return device.iLoop_Current.Value;
            };
            // PV 5 lies at mid-span, so the current is halfway between 4 and 20 mA.
            Assert.Equal(12f, read());

            Assert.True(device.SendCommand(urv.ReadCommand).IsNoError);
            urv.SetValue(20f);
            Assert.True(device.SendCommand(urv.WriteCommand).IsNoError);
            // Raising the upper range value to 20 gives 4 + 16 × 5 / 20 = 8 mA.
            Assert.Equal(8f, read());

            fixedCurrent.SetValue(20f);
            Assert.True(device.SendCommand(fixedCurrent.WriteCommand).IsNoError);
            field.PV = 15f;
            // While 20 mA is held, the PV change to 15 has no effect on the current.
            Assert.Equal(20f, read());
            fixedCurrent.SetValue(0f);
            Assert.True(device.SendCommand(fixedCurrent.WriteCommand).IsNoError);
            // Writing 0 releases the hold, and the current follows PV 15 again: 4 + 16 × 15 / 20 =
            // 16 mA.
            Assert.Equal(16f, read());

            // Command 6 moves the device to polling address 5. From then on it answers polls only
            // there, and the loop stays at 4 mA.
            Assert.True(device.SendCommand(6, new byte[] { 5 }).IsNoError);
            Assert.Equal(4f, read());
            Assert.Null(hart.StartPolling((byte)3));
            Assert.NotNull(hart.StartPolling((byte)5));
        }

        /// <summary>
        /// The zero trim (43) zeroes the PV the device reports; the loop current trims (45, 46)
        /// need the loop held at their point and then correct the current that flows.
        /// </summary>
        [Fact]
        public void TheTrimsCorrectThePVAndTheLoopCurrent()
        {
            field.PV = 0.2f;
            HartDDDevice device = Connect();
            Param pv = device.FindParam("PV"), fixedCurrent = device.FindParam("FixedCurrent"), zero = device.FindParam("LoopCurrentZero");
            Assert.True(device.SendCommand(device.FindParam("PressureZero").WriteCommand).IsNoError);
            Assert.True(device.SendCommand(pv.ReadCommand).IsNoError);
            // The zero trim taken at PV 0.2 makes the next read report 0.
            Assert.Equal(0.0, double.Parse(pv.ToString()));

            zero.SetValue(4.2f);
            // The trim is refused with response code 9 while no fixed current holds the loop.
            Assert.Equal(9, device.SendCommand(zero.WriteCommand).ResponseCode);
            fixedCurrent.SetValue(4f);
            Assert.True(device.SendCommand(fixedCurrent.WriteCommand).IsNoError);
            // The same trim is accepted once the loop is held at 4 mA.
            Assert.True(device.SendCommand(zero.WriteCommand).IsNoError);
            // 4.2 mA measured where 4 were held: the output is lowered by the excess.
            Assert.Equal(3.8f, field.AnalogOutput, 4);
        }

        [Fact]
        public void TheDriversTrimCommandReachesTheDeviceAndARefusalThrows()
        {
            // The cast throws if the description led to another driver class.
            HartPresureTransmitterDevice device = (HartPresureTransmitterDevice)Connect();
            Assert.True(device.SendCommand(device.FindParam("PV").ReadCommand).IsNoError);
            device.LowTrimPoint = 1.5f;
            // Setting the trim point sends a command at once. Received logs each command number
            // with its data bytes, so the last entry is that write.
            var last = field.Received[field.Received.Count - 1];
            Assert.Equal(134, last.Key);
            Assert.Equal(new byte[] { 7, 0x3F, 0xC0, 0x00, 0x00 }, last.Value);
            // The applied 1.25 now reads as the lower trim point.
            Assert.True(device.SendCommand(device.FindParam("PV").ReadCommand).IsNoError);
            Assert.Equal(1.5, double.Parse(device.FindParam("PV").ToString()));

            field.WriteProtected = true;
            // With the simulator write-protected the device refuses, and the property setter
            // raises the response code as a HartException.
            HartException e = Assert.Throws<HartException>(() => device.HighTrimPoint = 2f);
            Assert.Equal(HartErrorCode.ResponseCode, e.Error.ErrorCode);
            Assert.Equal(7, e.Error.ResponseCode);
        }

        [Fact]
        public void AReplyWithAWrongChecksumIsRejected()
        {
            HartDDDevice device = Connect();
            HartError published = null;
            // The handler captures what the master publishes, so the test can check it is the very
            // object SendCommand returns.
            hart.ErrorReceived += (s, e) => published = e.Error;
            field.CorruptReplies = true;
            HartError error = device.SendCommand(device.FindParam("PV").ReadCommand);
            // The bad checksum is caught while parsing the reply frame, not reported as a device
            // response code.
            Assert.Equal(HartErrorCode.FrameParseError, error.ErrorCode);
            Assert.Same(error, published);
        }
    }
}
