/*
 * Adds HART command 140 to a pressure transmitter device. The constructor registers a reply parser
 * for it that accepts every frame, and setting TrimRestore sends the assigned value as a one-byte
 * payload.
 */
using SOLVIZA.FieldBus.HART;
using SOLVIZA.FieldBus.HART.Device;

namespace BradaTia.FieldBus.HART.Device.DD
{
    public class VDD_002A : HartPresureTransmitterDevice
    {
        public VDD_002A(Hart hart, UniqueIdentifier uniqIdentifier)
            : base(hart, uniqIdentifier)
        {
            SensorTrimCommandParsers[140] = new CommandParserHandler(Command140_Parser);
        }

        public HartError Command140_Parser(HartFrame rcvFrame)
        {
            return HartError.NoError;
        }

        public override byte TrimRestore
        {
            set
            {
                const int cmd = 140;
                HartError err;
                
                err = SendCommand(cmd, new byte[] {value});
                // Any result that IsNullOrNoError rejects is thrown as a HartException.
                if (!HartError.IsNullOrNoError(err))
                    throw new HartException(err);
            }
        }
    }
}
