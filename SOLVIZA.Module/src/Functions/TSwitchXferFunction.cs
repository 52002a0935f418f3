/*
 * Switch-type transfer function that returns its argument unchanged in both directions.
 */
using SOLVIZA.Module.Common;

namespace SOLVIZA.Module.Functions
{
    public class TSwitchXferFunction : TXferFunction
    {
        public TSwitchXferFunction() : base(XferFunType.Switch)
        {
        }

        public override double GetNominalOutput(double input)
        {
            return input;
        }

        public override double GetNominalInput(double output)
        {
            return output;
        }
    }
}
