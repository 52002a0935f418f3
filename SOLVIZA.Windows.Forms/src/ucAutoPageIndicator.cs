namespace SOLVIZA.Windows.Forms
{
    /// <summary>The page indicator with its page buttons, under the name most screens use.</summary>
    public class ucAutoPageIndicator : ucAutoPageNewIndicator
    {
    }
}
