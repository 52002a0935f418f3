/*
 * Device-description variant built on VDD_0037_3709_03 whose only change is that writing the
 * sensor trim mode reports success without any exchange with the device.
 */
using SOLVIZA.FieldBus.HART;
using XmasCE.Formulae;

namespace BradaTia.FieldBus.HART.Device.DD
{
    public class VDD_0037_3709_02 : VDD_0037_3709_03
    {
        public VDD_0037_3709_02(Hart hart, SOLVIZA.FieldBus.HART.Device.UniqueIdentifier uniqIdentifier)
            : base(hart, uniqIdentifier)
        {
        }


        protected override HartError WriteSensorTrimMode(byte mode)
        {
            // Every mode byte, including values the device may not know, yields NoError here.
            return HartError.NoError;
        }
    }
}
