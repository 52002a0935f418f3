/*
 * Shows a full-screen warning page. The constructor lays out a bold 16-point label under the title
 * bar, hides the help button, then sets the Form title bar style and the warning title. Callers
 * fill MessageBox.Text and show the form as a dialog, as the method support's variable change
 * warning does. DisableStatusButton hides or shows the toolbar's device and comm status buttons.
 */
using System.Drawing;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using SOLVIZA.SDCControls.BaseComponent;
using SOLVIZA.SDCControls.Resources;

namespace SOLVIZA.SDCControls.Forms
{
    /// <summary>
    /// Full-screen message page with a large bold label. The help button is always hidden.
    /// </summary>
    public class SDCMessageForm : SDCBaseForm
    {
        /// <summary>
        /// Starts false, so setting DisableStatusButton to false before any true does not touch the
        /// buttons.
        /// </summary>
        private bool disableStatusButton = false;

        public SDCMessageForm()
		{
			InitializeComponent();

            // Runs after InitializeComponent, so the Form style replaces the PageSubPage style set
            // there.
            titleBar.Style = TitleBarStyle.Form;

            // Set after InitializeComponent so the warning title replaces any designer value;
            // callers may still set Title afterwards.
            Title = SDCControlResourceManager.GetString(SDCControlResourceKeys.SDC_Title_Warn);
		}

        private void InitializeComponent()
        {
            this.MessageBox = new SOLVIZA.Windows.Forms.ucLabel();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.PageSubPage;
            // 
            // sdcToolBar
            // 
            this.sdcToolBar.ButtonHelp.Enabled = false;
            this.sdcToolBar.ButtonHelp.Visible = false;
            // 
            // MessageBox
            // 
            this.MessageBox.Location = new System.Drawing.Point(0, 120);
            this.MessageBox.Name = "MessageBox";
            this.MessageBox.Size = new System.Drawing.Size(480, 620);
            this.MessageBox.TabIndex = 2;
            this.MessageBox.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
            this.MessageBox.Font = new Font("Lucida Sans Unicode", 16, FontStyle.Bold);
            // 
            // SDCMessageForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.MessageBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SDCMessageForm";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// InitializeComponent assigns this and adds it to Controls; assigning a new label later
        /// does not add it to the form.
        /// </summary>
        public ucLabel MessageBox
        {
            get;
            set;
        }

        /// <summary>
        /// Hides or shows the device and comm status buttons together. Setting the current value
        /// again does nothing.
        /// </summary>
        public bool DisableStatusButton
        {
            get { return disableStatusButton; }
            set
            {
                if (value != disableStatusButton)
                {
                    disableStatusButton = value;
                    if (disableStatusButton)
                    {
                        this.sdcToolBar.ButtonDeviceStatus.Visible = false;
                        this.sdcToolBar.ButtonCommStatus.Visible = false;
                    }
                    else
                    {
                        this.sdcToolBar.ButtonDeviceStatus.Visible = true;
                        this.sdcToolBar.ButtonCommStatus.Visible = true;
                    }

                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }

            base.Dispose(disposing);
        }
    }
}
