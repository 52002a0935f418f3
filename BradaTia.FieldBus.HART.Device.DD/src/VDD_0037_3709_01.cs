/*
 * Device-description variant that inherits all behaviour from VDD_0037_3709_02 and differs only in
 * reporting the CJC fixed-value option as disabled.
 */
using SOLVIZA.FieldBus.HART;
using XmasCE.Formulae;

namespace BradaTia.FieldBus.HART.Device.DD
{
    public class VDD_0037_3709_01 : VDD_0037_3709_02
    {
        public VDD_0037_3709_01(Hart hart, SOLVIZA.FieldBus.HART.Device.UniqueIdentifier uniqIdentifier)
            : base(hart, uniqIdentifier)
        {
        }

        /// <summary>
        /// Constant false, whatever the device or its settings report.
        /// </summary>
        public override bool IsCJCFixedValueEnable01 { get { return false; } }
    }
}
