/*
 * Shows one list item per external pressure module, A and B, and lets the user open either
 * module's over-range history. The constructor sets each item's icon and text from the module
 * entity, shows only the modules online at that moment, and moves B up when A is hidden. Tapping
 * an item opens PMOverRangeInfoForm modally with that item's text, its module and the role this
 * form was built with.
 */
namespace SOLVIZA.UI.Setup.Services.Maintenance
{
    using static SOLVIZA.Module.Pressure.ExternalModules;
    using SOLVIZA.Resources;
    using SOLVIZA.UI.Components;
    using SOLVIZA.UI.Diagnosis;
    using SOLVIZA.Windows.Forms;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using XmasCE.Application.Core;

    /// <summary>
    /// Offers the external pressure modules that were online when the form opened, each leading to
    /// its over-range history.
    /// </summary>
    public class PMOverRangeModuleForm : ucForm
    {
        /// <summary>
        /// Used only to pass on to each detail form.
        /// </summary>
        private CalibrationRole _role;

        public PMOverRangeModuleForm(CalibrationRole role)
        {
            InitializeComponent();
            this.SuspendLayout();
            _role = role;
            // Replaces the Close style set in the designer.
            titleBar.Style = TitleBarStyle.Back;
            titleBar.Title = StringsManager.GetString("PModuleOverRangeHistory");
            liExtA.HeadImage = Entity.ExtPA.Image;
            liExtA.HeadText = StringsManager.GetString("ExtA");
            liExtA.Tapped += new EventHandler(liExtA_Tapped);

            liExtB.HeadImage = Entity.ExtPB.Image;
            liExtB.HeadText = StringsManager.GetString("ExtB");
            liExtB.Tapped += new EventHandler(liExtB_Tapped);

            // Visibility reflects online state only at construction and is not refreshed later.
            liExtA.Visible = Entity.ExtPA.IsOnline;
            liExtB.Visible = Entity.ExtPB.IsOnline;
            // When A is offline, B moves up into A's slot so no gap is left above it.
            if (!Entity.ExtPA.IsOnline)
            {
                liExtB.Top = liExtA.Top;
                liExtB.Visible = Entity.ExtPB.IsOnline;
            }
            this.ResumeLayout(false);
        }

        #region Form events
        void liExtA_Tapped(object sender, EventArgs e)
        {
            // The using block disposes the detail form once its dialog closes. B's handler does
            // the same with ExtPB.
            using (PMOverRangeInfoForm form = new PMOverRangeInfoForm(liExtA.HeadText, Entity.ExtPA, _role))
            {
                form.ShowDialog();
            }
        }

        void liExtB_Tapped(object sender, EventArgs e)
        {
            using (PMOverRangeInfoForm form = new PMOverRangeInfoForm(liExtB.HeadText, Entity.ExtPB, _role))
            {
                form.ShowDialog();
            }
        }
        #endregion

        #region Designer

        private System.ComponentModel.IContainer components = null;
        private ucTitleBar titleBar;
        private ucListItem liExtA;
        private ucListItem liExtB;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both items start hidden, with A at y=120 and B at y=195, which is 75 pixels lower, the
        /// same as an item's height. The constructor then decides which items show and where B
        /// sits.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new ucTitleBar();
            this.liExtA = new ucListItem();
            this.liExtB = new ucListItem();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = TitleBarStyle.Close;
            this.titleBar.TabIndex = 0;
            // 
            // liExtA
            // 
            this.liExtA.LocalizableHeadTextKeyword = "";
            this.liExtA.Location = new Point(0, 120);
            this.liExtA.Name = "liExtA";
            this.liExtA.Size = new Size(480, 75);
            this.liExtA.TabIndex = 1;
            this.liExtA.Visible = false;
            // 
            // liExtB
            // 
            this.liExtB.LocalizableHeadTextKeyword = "";
            this.liExtB.Location = new Point(0, 195);
            this.liExtB.Name = "liExtB";
            this.liExtB.Size = new Size(480, 75);
            this.liExtB.TabIndex = 2;
            this.liExtB.Visible = false;
            // 
            // PMOverRangeModuleForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(480, 800);
            this.Controls.Add(this.liExtB);
            this.Controls.Add(this.liExtA);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "PMOverRangeModuleForm";
            this.Text = "PMOverRangeModuleForm";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
