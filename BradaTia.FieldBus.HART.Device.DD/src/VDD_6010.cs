/*
 * Defines a pressure transmitter whose trim-restore setter sends HART command 140, with a
 * registered parser that accepts any reply.
 */
using SOLVIZA.FieldBus.HART;

using SOLVIZA.FieldBus.HART.Device;

namespace BradaTia.FieldBus.HART.Device.DD
{
  public class VDD_6010 : HartPresureTransmitterDevice
  {
    public VDD_6010(Hart hart, UniqueIdentifier  uniqIdentifier) : base(hart, uniqIdentifier)
    {
      // The parser is stored under key 140 so it matches the command number sent by TrimRestore.
      SensorTrimCommandParsers[140] = Command140_Parser;
    }
    public HartError Command140_Parser(HartFrame rcvFrame)
    {
      return HartError.NoError;
    }


    public override byte TrimRestore
    {
      set 
      {
        // The assigned value is ignored: every set sends command 140 with no data, and any error
        // result becomes a HartException.
        HartError hartError = SendCommand(140, null);
        if (!HartError.IsNullOrNoError(hartError))
          throw new HartException(hartError);
      }
    }
  }
}
