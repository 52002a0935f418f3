namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// How a control places its image against its text (TextImageRelation lays them out). The
    /// callers name the same placement in several ways; those names are aliases of one value.
    /// </summary>
    public enum TextImageRelationStyle
    {
        /// <summary>Image and text share the whole control.</summary>
        Overlay,
        Default = Overlay, None = Overlay, TextOverImage = Overlay, ImageCenter = Overlay, TextCenter = Overlay, WindowsXP = Overlay,
        /// <summary>Image at the left, text in the rest.</summary>
        ImageBeforeText,
        ImageLeftOfText = ImageBeforeText, ImageAtLeft = ImageBeforeText, Image_BeforeText = ImageBeforeText, ImageToText = ImageBeforeText,
        ImageOnLeftAreaOfTextArea = ImageBeforeText, ImageAtLeftCenter = ImageBeforeText, ImageBeforeTextCenter = ImageBeforeText,
        /// <summary>Image above, text in the bottom TextHeight.</summary>
        ImageAboveText,
        TextUnderImage = ImageAboveText, Vertical = ImageAboveText,
        /// <summary>Text in the top TextHeight, image below.</summary>
        TextAboveImage,
        /// <summary>Text at the left, image at the right.</summary>
        TextBeforeImage,
        ImageAfterText = TextBeforeImage, TextBeforeImageCenter = TextBeforeImage, TextLeft = TextBeforeImage,
        /// <summary>No image is drawn.</summary>
        TextOnly,
    }
}
