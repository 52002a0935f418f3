using XmasCE.Application.Core;

namespace SOLVIZA.Module.Base
{
    /// <summary>
    /// A channel whose present output a switch test reads (EMSwitchChannel.OnGetSourceValue).
    /// </summary>
    public interface IGetSourceValue
    {
        void GetSourceValue(out TValue outputValue, out Unit outputUnit, out bool isAbsolutePressure);
    }
}
