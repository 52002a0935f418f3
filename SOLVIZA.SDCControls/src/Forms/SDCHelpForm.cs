/*
 * Dialog that shows a help text in a 480x620 label below the title bar, with the help button
 * hidden.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using SOLVIZA.UI.Components;
using SDCModule;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.SDCControls.Forms
{
    public class SDCHelpForm : SDCBaseForm
    {
        private ucLabel sdcHelp;
        private System.ComponentModel.IContainer components = null;

        public SDCHelpForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent runs first through this(), so the label and title bar exist before
        /// help and ddItemTitle are assigned.
        /// </summary>
        public SDCHelpForm(string help, string ddItemTitle)
            : this()
        {
            this.sdcHelp.Text = help;
            titleBar.Title = ddItemTitle;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.sdcHelp = new SOLVIZA.Windows.Forms.ucLabel();
            this.SuspendLayout();
            
            // 
            // titleBar
            //          
            this.titleBar.Style = TitleBarStyle.Dialogue;

            // 
            // sdcToolBar
            //
            this.sdcToolBar.ButtonHelp.Enabled = false;
            this.sdcToolBar.ButtonHelp.Visible = false;

            //
            // sdcHelp
            //
            this.sdcHelp.Location = new Point(0, 120);
            this.sdcHelp.Name = "sdcHelp";
            this.sdcHelp.Size = new Size(480, 620);
            this.sdcHelp.TabIndex = 2;
            this.sdcHelp.TextImageRelationStyle = TextImageRelationStyle.TextLeft;
           
            // 
            // SDCHelpForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.sdcHelp);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SDCHelpForm";
            this.ResumeLayout(false);
        }
    }
}
