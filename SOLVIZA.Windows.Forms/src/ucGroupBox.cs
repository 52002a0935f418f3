using System.Drawing;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>A panel that groups controls, drawn over an optional image.</summary>
    public class ucGroupBox : ucPanel
    {
        public Image InitialImage
        {
            get { return Image; }
            set { Image = value; }
        }
    }
}
