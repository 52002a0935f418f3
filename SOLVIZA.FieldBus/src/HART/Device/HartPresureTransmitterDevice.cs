using System.Collections.Generic;
using SOLVIZA.FieldBus.HARTDD;
using SOLVIZA.FieldBus.HARTDD.Parser.Common;

namespace SOLVIZA.FieldBus.HART.Device
{
    /// <summary>
    /// A pressure transmitter. Its sensor trim goes through the parameters of its description
    /// named LowTrimPoint, HighTrimPoint and SensorTrimRestore; a driver (VDD) of a device with
    /// its own trim commands overrides the setters and registers the reply parsers in
    /// SensorTrimCommandParsers.
    /// </summary>
    public class HartPresureTransmitterDevice : HartDDDevice
    {
        public HartPresureTransmitterDevice(Hart hart, UniqueIdentifier uniqIdentifier)
            : base(hart, uniqIdentifier)
        {
        }

        protected Dictionary<byte, CommandParserHandler> SensorTrimCommandParsers
        {
            get { return CommandParsers; }
        }

        public virtual float LowTrimPoint
        {
            set { WriteParam("LowTrimPoint", value); }
        }

        public virtual float HighTrimPoint
        {
            set { WriteParam("HighTrimPoint", value); }
        }

        public virtual byte TrimRestore
        {
            set { WriteParam("SensorTrimRestore", value); }
        }

        /// <summary>
        /// Writes a value through the write command of a description parameter; a device without
        /// it answers as a device without the command (response code 64).
        /// </summary>
        protected void WriteParam(string name, object value)
        {
            Param param = FindParam(name);
            HartError error;
            if (param == null || param.WriteCommand == null)
                error = HartError.ResponseCodeError(0, 64);
            else
            {
                param.SetValue(value);
                error = SendCommand(param.WriteCommand);
            }
            if (!HartError.IsNullOrNoError(error))
                throw new HartException(error);
        }
    }
}
