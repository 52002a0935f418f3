/*
 * Shows a fixed wiring help screen: a title bar above a label holding a wiring image, with no
 * other behavior.
 */
using System.Windows.Forms;
using XmasCE.OS.Async;
using XmasCE.OS;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Module.Fieldbus;
using XmasCE.Application.Core;

using SOLVIZA.Core;
using XmasCE.IO.Log;

namespace SOLVIZA.UI.Fieldbus.FieldbusUI
{
    public partial class WireHelpForm : ucForm
    {
        public WireHelpForm()
        {
            // The designer method sets up the title text, the image and the layout, so the
            // constructor needs nothing else.
            InitializeComponent();
        }
    }
}
