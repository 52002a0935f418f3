using System;
namespace SOLVIZA.Windows.Forms
{
    public static class AlignmentHelper
    {
        /// <summary>
        /// Values below 15 give Top, values below 255 give Middle, and all others give Bottom. For
        /// example, 0x204 (516) gives Bottom.
        /// </summary>
        public static VerticalAlignment VerticalAlign(Alignment align)
        {
            uint iAlign = (uint)align;
            if (iAlign < 15u) return VerticalAlignment.Top;
            if (iAlign < 255u) return VerticalAlignment.Middle;
            return VerticalAlignment.Bottom;
        }

        /// <summary>
        /// Convert a Alignment type to a System.Windows.Forms.HorizontalAlignment type
        /// </summary>
        /// <param name="align">Set a value based from the Alignment type (SOLVIZA.Windows.Forms.Alignment)<para />which contains Top, Middle or Bottom and Left, Center or Right.</param>
        public static System.Windows.Forms.HorizontalAlignment HorizonAlign(Alignment align)
        {
            uint iAlign = (uint)align;
            // Right is checked before Center, so 0x204 gives Right even though it also has a 0x200
            // bit set. A value with no bit in 0x666 gives Left.
            if ((iAlign & 0x444) > 0) return System.Windows.Forms.HorizontalAlignment.Right;
            if ((iAlign & 0x222) > 0) return System.Windows.Forms.HorizontalAlignment.Center;
            return System.Windows.Forms.HorizontalAlignment.Left;
        }
    }
}
