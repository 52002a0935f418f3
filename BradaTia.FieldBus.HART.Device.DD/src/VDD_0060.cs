/*
 * Writes a pressure transmitter's low and high sensor trim points through commands 134 and 135,
 * and registers response parsers for both commands.
 */
using System;
using SOLVIZA.FieldBus.HART;
using SOLVIZA.FieldBus.HART.Device;

namespace BradaTia.FieldBus.HART.Device.DD
{
    public class VDD_0060 : HartPresureTransmitterDevice
    {
        public VDD_0060(Hart hart, UniqueIdentifier uniqIdentifier) : base(hart, uniqIdentifier)
        {
            //FOR TRANSMITTERS
            SensorTrimCommandParsers[135] = Command135_Parser;
            SensorTrimCommandParsers[134] = Command134_Parser;
        }

        /// <summary>
        /// Returns NoError without reading the frame; Command134_Parser does the same.
        /// </summary>
        public HartError Command135_Parser(HartFrame rcvFrame)
        {
            return HartError.NoError;
        }

        public HartError Command134_Parser(HartFrame rcvFrame)
        {
            return HartError.NoError;
        }

        override public float LowTrimPoint
        {
            set
            {
                // Byte 0 is the current primary variable unit code, and bytes 1 to 4 are the four
                // bytes from Hart.FloatToBytes.
                var request = new byte[5];
                request[0] = iPV_Unit_Code.Value;
                Array.Copy(Hart.FloatToBytes(value), 0, request, 1, 4);
                HartError ret = SendCommand(134, request);
                // A null result counts as success; any other error is thrown as a HartException.
                if (!HartError.IsNullOrNoError(ret))
                    throw new HartException(ret);
            }
        }

        override public float HighTrimPoint
        {
            set
            {
                var request = new byte[5];
                request[0] = iPV_Unit_Code.Value;
                Array.Copy(Hart.FloatToBytes(value), 0, request, 1, 4);
                // Uses the same request layout as the low trim point, sent as command 135.
                HartError ret = SendCommand(135, request);
                if (!HartError.IsNullOrNoError(ret))
                    throw new HartException(ret);
            }
        }

    }


}
