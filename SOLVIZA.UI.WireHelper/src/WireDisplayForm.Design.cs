/*
 * Declares the previous and next buttons, picture box and title bar that WireDisplayForm lays out.
 */
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources.Themes;
namespace SOLVIZA.UI.WireHelper
{
    partial class WireDisplayForm : ucForm
    {
        private ucButton btnPre;
        private ucButton btnNext;
        private ucPictureBox pictureBox;
        private SOLVIZA.UI.Components.ucTitleBar titleBar;
    }


}
