namespace SOLVIZA.Windows.Forms
{
    /// <summary>How an image is drawn: as it is, or with a key colour left transparent.</summary>
    public enum ImageDrawingMode
    {
        Normal,
        DefaultKeyColor,
        SetKeyColor,
        /// <summary>Stretched over the whole control.</summary>
        FillParent,
    }
}
