/*
 * Adds HART command 140 to a pressure transmitter device: setting TrimRestore sends command 140
 * with one data byte, and the constructor registers a parser for that command's replies.
 */
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.FieldBus.HART;

namespace BradaTia.FieldBus.HART.Device.DD
{
    public class VDD_00C3 : HartPresureTransmitterDevice
    {
        public VDD_00C3(Hart hart, UniqueIdentifier uniqIdentifier)
            : base(hart, uniqIdentifier)
        {
            // Stores the parser in the base class's SensorTrimCommandParsers table under key 140,
            // the same number TrimRestore sends.
            SensorTrimCommandParsers[140] = Command140_Parser; 
        }

        #region ParserMethods

        #region Cmd 140 - Set Sensor Trim Adjustments To Default

        public HartError Command140_Parser(HartFrame rcvFrame)
        {
            // The frame is never read, so every reply to command 140 is treated as a success.
            return HartError.NoError;
        }

        #endregion

        #endregion

        #region Setter

        #region Cmd 140 - Set Sensor Trim Adjustments To Default

        public override byte TrimRestore
        {
            set
            {
                int cmdNumber = 140;
                // The payload is exactly one byte, the assigned value; 140 fits in a byte, so the
                // cast keeps it unchanged.
                HartError error = SendCommand((byte)cmdNumber, new byte[] { value });
                // Both a null result and NoError count as success; any other error is thrown to
                // the caller as a HartException.
                if(!HartError.IsNullOrNoError(error))
                    throw new HartException(error);
            }
        }

        #endregion

        #endregion
    }
}
