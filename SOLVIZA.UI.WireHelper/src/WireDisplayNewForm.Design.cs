/*
 * Declares the title bar that WireDisplayNewForm's designer code creates and places.
 */
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources.Themes;
using SOLVIZA.UI.Components;
namespace SOLVIZA.UI.WireHelper
{
    partial class WireDisplayNewForm : ucForm
    {
        private SOLVIZA.UI.Components.ucTitleBar titleBar;
    }
}
