/*
 * Shows a confirmation message under a settable title. Tapping the send button sets DialogResult
 * to OK, which the caller reads after showing the form as a dialog.
 */
using System;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;

namespace SOLVIZA.UI.HART.Service
{
    public partial class SensorTrimReset : ucForm
    {
        public SensorTrimReset()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes through to the title bar's own Title.
        /// </summary>
        public string Title
        {
            get
            {
                return titleBar.Title;
            }
            set
            {
                this.titleBar.Title = value;
            }
        }



        private void btnSend_Tapped(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }
    }
}
