namespace SOLVIZA.UI.Fieldbus.FieldbusUI
{
    /// <summary>The fieldbus screens draw their rows as the HART screens do.</summary>
    public class FieldbusUIHelper : SOLVIZA.UI.HART.HartUIHelper
    {
    }
}
