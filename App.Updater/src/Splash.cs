/*
 * Gives the update steps one progress window to write into: each message goes through ShowMessage
 * on the shared instance, which stores the text, puts it on the label and shows the form again if
 * it was hidden.
 */
namespace App.Updater
{
    using System.ComponentModel;
    using SOLVIZA.Windows.Forms;

    /// <summary>
    /// Single borderless, topmost progress window, created and shown on first access to Entity.
    /// Refresh repaints at once, so the text appears even while the calling thread stays busy.
    /// </summary>
    public class Splash : ucForm
    {
        private ucLabel lblMessage;
        private IContainer components = null;
        private string _Message = string.Empty;
        /// <summary>
        /// Set once by Entity and never cleared in this class, so every caller shares the same
        /// form.
        /// </summary>
        private static Splash _entity = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblMessage = new ucLabel();
            base.SuspendLayout();
            this.lblMessage.Location = new System.Drawing.Point(0, 100);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(480, 300);
            this.lblMessage.TabIndex = 0;
            base.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            base.ClientSize = new System.Drawing.Size(480, 800);
            base.ControlBox = false;
            base.Controls.Add(this.lblMessage);
            base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            base.Name = "Splash";
            base.TopMost = true;
            base.ResumeLayout(false);
        }

        private Splash()
        {
            this.InitializeComponent();
            this.lblMessage.Transparent = false;
        }

        public void ShowMessage(string message)
        {
            this._Message = message;
            this.lblMessage.Text = message;
            // Handles a form hidden after creation, since Entity already shows it when first
            // built.
            if (!base.Visible)
            {
                base.Visible = true;
            }
            base.Refresh();
        }

        public static Splash Entity
        {
            get
            {
                if (_entity == null)
                {
                    _entity = new Splash();
                    _entity.Show();
                }
                return _entity;
            }
        }
    }
}
