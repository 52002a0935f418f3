using SOLVIZA.FieldBus.HART;
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.FieldBus.HARTDD.Parser.Common;

namespace BradaTia.FieldBus.HART.Device.DD
{
    /// <summary>
    /// Driver of the 3709 temperature transmitter, which has the commands of the 373D and a
    /// sensor trim mode (1 lower, 2 upper point) that is written before each trim point. The
    /// mode goes through the write command of the description's SensorTrimMode01 parameter;
    /// without one the device has no trim mode to set. Earlier revisions (VDD_0037_3709_02 and
    /// _01) do not write it.
    /// </summary>
    public class VDD_0037_3709_03 : VDD_0037_373D
    {
        public VDD_0037_3709_03(Hart hart, UniqueIdentifier uniqIdentifier)
            : base(hart, uniqIdentifier)
        {
        }

        protected virtual HartError WriteSensorTrimMode(byte mode)
        {
            Param param = FindParam("SensorTrimMode01");
            if (param == null || param.WriteCommand == null || param.SetValue(mode) == -1)
                return HartError.NoError;
            return SendCommand(param.WriteCommand);
        }

        public override float SensorLowerTrimPoint01
        {
            set
            {
                ManagerPropertyHartError("SensorLowerTrimPoint01", WriteSensorTrimMode(1), true);
                base.SensorLowerTrimPoint01 = value;
            }
        }

        public override float SensorUpperTrimPoint01
        {
            set
            {
                ManagerPropertyHartError("SensorUpperTrimPoint01", WriteSensorTrimMode(2), true);
                base.SensorUpperTrimPoint01 = value;
            }
        }
    }
}
