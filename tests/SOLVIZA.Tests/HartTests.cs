using System;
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
        private readonly HartFieldDevice field = new HartFieldDevice { PollingAddress = 3 };
        private readonly Hart hart;

        public HartTests()
        {
            hart = new Hart(new ADDriverPDUDataLink(field.PortName));
            Assert.True(hart.Initialize());
        }

        public void Dispose()
        {
            hart.Dispose();
            field.Dispose();
        }

        private HartDDDevice Connect()
        {
            Assert.NotNull(hart.StartPolling((byte)3));
            Assert.True(hart.ConnectToDevice(3));
            return hart.OnlineHartDDDevice;
        }

        [Fact]
        public void PollingFindsTheDeviceAtItsAddressOnly()
        {
            Assert.Null(hart.StartPolling((byte)2));
            HartUniversalDevice device = hart.StartPolling((byte)3);
            Assert.NotNull(device);
            Assert.Equal(0x60, device.IdentifierInfo.Manufacture_ID);
            Assert.Equal(0x6001, device.IdentifierInfo.Device_Type);
            Assert.Equal(0x123456u, device.IdentifierInfo.Device_ID);
            Assert.Equal(new byte[] { 0x20, 0x01, 0x12, 0x34, 0x56 }, device.IdentifierInfo.UniqueAddress);
        }

        [Fact]
        public void ConnectingLoadsTheDriverThatTheDescriptionNamesAndReadsThePrimaryVariable()
        {
            field.PV = 2.5f;
            field.PVUnit = 12;
            HartDDDevice device = Connect();
            Assert.Equal("BradaTia.FieldBus.HART.Device.DD.VDD_0060", device.GetType().FullName);
            Assert.Equal("HART.devices", device.GetType().Assembly.GetName().Name);

            Param pv = device.FindParam("PV");
            Assert.True(device.SendCommand(pv.ReadCommand, null).IsNoError);
            Assert.Equal(2.5, double.Parse(pv.ToString()));
            Assert.Equal("kPa", device.FindParam("PVUnit").ToString());
        }

        [Fact]
        public void ADeviceWithoutDescriptionGetsTheCommonOne()
        {
            field.DeviceType = 0x6002;
            field.Tag = "TT-7";
            HartDDDevice device = Connect();
            Assert.Equal(typeof(HartDDDevice), device.GetType());
            Param tag = device.FindParam("Tag");
            Assert.True(device.SendCommand(tag.ReadCommand).IsNoError);
            Assert.Equal("TT-7", tag.ToString());
        }

        [Fact]
        public void TheDriversTrimCommandReachesTheDeviceAndARefusalThrows()
        {
            HartPresureTransmitterDevice device = (HartPresureTransmitterDevice)Connect();
            Assert.True(device.SendCommand(device.FindParam("PV").ReadCommand).IsNoError);
            device.LowTrimPoint = 1.5f;
            var last = field.Received[field.Received.Count - 1];
            Assert.Equal(134, last.Key);
            Assert.Equal(new byte[] { 7, 0x3F, 0xC0, 0x00, 0x00 }, last.Value);

            field.WriteProtected = true;
            HartException e = Assert.Throws<HartException>(() => device.HighTrimPoint = 2f);
            Assert.Equal(HartErrorCode.ResponseCode, e.Error.ErrorCode);
            Assert.Equal(7, e.Error.ResponseCode);
        }

        [Fact]
        public void AReplyWithAWrongChecksumIsRejected()
        {
            HartDDDevice device = Connect();
            HartError published = null;
            hart.ErrorReceived += (s, e) => published = e.Error;
            field.CorruptReplies = true;
            HartError error = device.SendCommand(device.FindParam("PV").ReadCommand);
            Assert.Equal(HartErrorCode.FrameParseError, error.ErrorCode);
            Assert.Same(error, published);
        }
    }
}
