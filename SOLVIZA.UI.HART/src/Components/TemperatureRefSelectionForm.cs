/*
 * Modal dialog for picking a temperature reference from three list items whose Tags hold the
 * RefType values 1, 2 and 0. All three items share one Tapped handler, which stores the tapped
 * item's value in Selection and closes the dialog with DialogResult.OK. The caller reads Selection
 * after the dialog returns.
 */
using System;

using System.Windows.Forms;

using SOLVIZA.Resources;

namespace SOLVIZA.UI.HART.Components
{
    public class TemperatureRefSelectionForm : SOLVIZA.Windows.Forms.ucForm
    {
        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private SOLVIZA.Windows.Forms.ucListItem liTempratureMeasure;
        private SOLVIZA.Windows.Forms.ucListItem liTemperatureSource;
        private SOLVIZA.Windows.Forms.ucListItem liExtReference;

        /// <summary>
        /// Only listItem_Tapped sets this. Until then it holds default(RefType), which is 0, the
        /// same value as the External_Reference item's Tag. Check DialogResult to tell a real pick
        /// from a dialog closed without one.
        /// </summary>
        public RefType Selection
        {
            get;
            private set;
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public TemperatureRefSelectionForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shared by all three items. Setting DialogResult ends the modal dialog, and the caller
        /// then reads Selection.
        /// </summary>
        private void listItem_Tapped(object sender, EventArgs e)
        {
            SOLVIZA.Windows.Forms.ucListItem listItem = sender as SOLVIZA.Windows.Forms.ucListItem;
            // The Tag is a boxed int, so it is unboxed as int before the enum cast. An item
            // without an int Tag throws here.
            Selection = (RefType)(int)listItem.Tag;
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent here never assigns components, so it stays null unless set
            // elsewhere.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.liTempratureMeasure = new SOLVIZA.Windows.Forms.ucListItem();
            this.liTemperatureSource = new SOLVIZA.Windows.Forms.ucListItem();
            this.liExtReference = new SOLVIZA.Windows.Forms.ucListItem();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.LocalizableTitleKeyword = "Reference_Selection";
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.LocalizableKeyword;
            this.titleBar.TabIndex = 0;
            this.titleBar.Title = "Reference_Selection";
            // 
            // liTempratureMeasure
            // 
            this.liTempratureMeasure.HeadText = "TemperatureM";
            this.liTempratureMeasure.LocalizableHeadTextKeyword = "TemperatureM";
            this.liTempratureMeasure.Location = new System.Drawing.Point(0, 120);
            this.liTempratureMeasure.Name = "liTempratureMeasure";
            this.liTempratureMeasure.Size = new System.Drawing.Size(480, 75);
            this.liTempratureMeasure.TabIndex = 1;
            this.liTempratureMeasure.Tag = 1;
            this.liTempratureMeasure.TouchEnabled = false;
            this.liTempratureMeasure.Tapped += new System.EventHandler(this.listItem_Tapped);
            // 
            // liTemperatureSource
            // 
            this.liTemperatureSource.HeadText = "TemperatureS";
            this.liTemperatureSource.LocalizableHeadTextKeyword = "TemperatureS";
            this.liTemperatureSource.Location = new System.Drawing.Point(0, 195);
            this.liTemperatureSource.Name = "liTemperatureSource";
            this.liTemperatureSource.Size = new System.Drawing.Size(480, 75);
            this.liTemperatureSource.TabIndex = 2;
            this.liTemperatureSource.Tag = 2;
            this.liTemperatureSource.Text = "ucListItem1";
            this.liTemperatureSource.TouchEnabled = false;
            this.liTemperatureSource.Tapped += new System.EventHandler(this.listItem_Tapped);
            // 
            // liExtReference
            // 
            this.liExtReference.HeadText = "External_Reference";
            this.liExtReference.LocalizableHeadTextKeyword = "External_Reference";
            this.liExtReference.Location = new System.Drawing.Point(0, 270);
            this.liExtReference.Name = "liExtReference";
            this.liExtReference.Size = new System.Drawing.Size(480, 75);
            this.liExtReference.TabIndex = 3;
            this.liExtReference.Tag = 0;
            this.liExtReference.TouchEnabled = false;
            this.liExtReference.Tapped += new System.EventHandler(this.listItem_Tapped);
            // 
            // TemperatureRefSelectionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.liExtReference);
            this.Controls.Add(this.liTemperatureSource);
            this.Controls.Add(this.liTempratureMeasure);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "TemperatureRefSelectionForm";
            this.Text = "TemperatureRefSelectionForm";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
