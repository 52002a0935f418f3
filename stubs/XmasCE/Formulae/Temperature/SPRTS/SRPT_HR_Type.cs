// Stand-in for the outside framework's XmasCE.Formulae.Temperature.SPRTS.SRPT_HR_Type.
namespace XmasCE.Formulae.Temperature.SPRTS
{
    /// <summary>The ITS-90 subrange above the triple point of water the calibration covers.</summary>
    public enum SRPT_HR_Type
    {
        None,
        SubRange6,
        SubRange7,
        SubRange8,
        SubRange9,
        SubRange10,
        SubRange11
    }
}
