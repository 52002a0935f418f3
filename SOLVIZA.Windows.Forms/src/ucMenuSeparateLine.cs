/*
 * Draws a menu separator as a ucLine in the theme's separator colour. Its Size setter forces the
 * height to 1 pixel whatever is assigned.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SOLVIZA.Core;

namespace SOLVIZA.Windows.Forms
{
    public class ucMenuSeparateLine : ucLine 
    {
        new public Size Size
        {
            get 
            {
                return base.Size; 
            }
            set
            {
                // Example: assigning 200×5 stores 200×1.
                if (value.Height != 1)
                    value.Height = 1;
                base.Size = value;
            }
        }

        /// <summary> 構造</summary>
        public ucMenuSeparateLine()
        {
            ForeColor = SOLVIZA.Resources.ThemesManager.Theme.MenuSeparateLineClr;
        }

    }
}
