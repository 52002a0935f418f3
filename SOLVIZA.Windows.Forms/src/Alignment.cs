namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// Where text or an image sits in a rectangle: one bit per cell, rows Top (0x00F), Middle
    /// (0x0F0) and Bottom (0xF00), columns Left (0x111), Center (0x222) and Right (0x444), as
    /// AlignmentHelper reads them.
    /// </summary>
    public enum Alignment
    {
        TopLeft = 0x001,
        TopCenter = 0x002,
        TopRight = 0x004,
        MiddleLeft = 0x010,
        MiddleCenter = 0x020,
        MiddleRight = 0x040,
        BottomLeft = 0x100,
        BottomCenter = 0x200,
        BottomRight = 0x400,
        // The other names the callers give the same places.
        Top_Center = TopCenter,
        Center = MiddleCenter, CenterMiddle = MiddleCenter, Central = MiddleCenter, HCenter = MiddleCenter, Middle = MiddleCenter,
        VCenter = MiddleCenter, VCenter_Middle = MiddleCenter, Center_VCenter = MiddleCenter, VertCenter = MiddleCenter,
        VerticalCenter = MiddleCenter, xH = MiddleCenter,
        Left = MiddleLeft, CenterLeft = MiddleLeft, Center_Left = MiddleLeft, HorzLeft = MiddleLeft, LeftCenter = MiddleLeft,
        VCenter_Left = MiddleLeft, VMiddle_HLeft = MiddleLeft, VerticalLeft = MiddleLeft, MiddleLeft_VCenter_Indent = MiddleLeft,
        Right = MiddleRight, HorzRight = MiddleRight, RightCenter = MiddleRight, RightMiddle = MiddleRight,
        VMiddle_HRight = MiddleRight, VerticalRight = MiddleRight,
    }
}
