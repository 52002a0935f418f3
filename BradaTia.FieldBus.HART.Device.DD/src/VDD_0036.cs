/*
 * Adapts a HART pressure transmitter to device-specific trim commands. Setting the low or high
 * trim point sends command 131 or 130 with no data, and restoring trim sends command 192. Any
 * error returned by these commands is thrown as a HartException.
 */
using SOLVIZA.FieldBus.HART;
using SOLVIZA.FieldBus.HART.Device;


namespace BradaTia.FieldBus.HART.Device.DD
{
    public class VDD_0036 : HartPresureTransmitterDevice
    {
        public VDD_0036(Hart hart, UniqueIdentifier uniqIdentifier)
            : base(hart, uniqIdentifier)
        {
            // Maps command number 192 to its reply parser in the inherited parser table.
            SensorTrimCommandParsers[192] = Command192_Parser;
        }

        public HartError Command192_Parser(HartFrame rcvFrame)
        {
            // Reply content is not read, so any frame parses as success.
            return HartError.NoError;
        }

        public override float LowTrimPoint
        {
            set
            {
                HartError error = SendCommand(131, null);
                if (!HartError.IsNullOrNoError(error))
                    throw new HartException(error);
            }
        }

        public override float HighTrimPoint
        {
            set
            {
                HartError error = SendCommand(130, null);
                if (!HartError.IsNullOrNoError(error))
                    throw new HartException(error);
            }
        }

        public override byte TrimRestore
        {
            set
            {
                HartError error = SendCommand(192, null);
                if (!HartError.IsNullOrNoError(error))
                    throw new HartException(error);
            }
        }
    }
}
