namespace SOLVIZA.Windows.Forms
{
    /// <summary>How a menu item places its image against its text.</summary>
    public enum TextImageLayout
    {
        ImageLeftTextRight,
        TextLeftImageRight,
        ImageAboveText,
        ImageTop = ImageAboveText,
        ImageTextOverlap,
        TextOnly,
        AjustToFit,
        ImageIn305075LayoutC,
        TextImage,
        VerticalTextCenter_ImageCenter,
    }
}
