// Stand-in for the outside framework's XmasCE.Formulae.Temperature.SPRTS.SPRT_LR_Type.
namespace XmasCE.Formulae.Temperature.SPRTS
{
    /// <summary>The ITS-90 subrange below the triple point of water the calibration covers.</summary>
    public enum SPRT_LR_Type
    {
        None,
        SubRange4
    }
}
