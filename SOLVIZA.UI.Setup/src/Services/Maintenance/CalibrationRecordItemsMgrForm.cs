/*
 * Builds a menu of calibration record categories and opens the record files of a category when its
 * row is tapped. Rows start at their designer positions, and the constructor then hides the
 * temperature, ACM and atmospheric rows according to host flags and moves the later rows up into
 * the freed slots. Each tap handler opens a modal files form for one record folder and passes
 * along the role given at construction. The electricity rows are never hidden or moved.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Setup.Calibration;
using SOLVIZA.Resources;
using XmasCE.Application.Core;
using SOLVIZA.Core.Settings;
using XmasCE.Conversion;

namespace SOLVIZA.UI.Setup.Services.Maintenance
{
    /// <summary>
    /// Lists the calibration record categories; each row opens the record files of one folder. Rows
    /// are restacked at construction so hidden categories leave no gap.
    /// </summary>
    public class CalibrationRecordItemsMgrForm : ucForm
    {
        private ucTitleBar titleBar;
        /// <summary>
        /// Set once in the constructor and read by every tap handler.
        /// </summary>
        private XmasCE.Application.Core.CalibrationRole _role;
        private ucListItem liAC;
        private ucListItem liExt;
        private ucListItem liATM;
        private ucListItem liTM;
        private ucListItem liES;
        private ucListItem liEm;

        private ucListItem liTS;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The role is passed unchanged to every record-file form opened from here.
        /// </summary>
        public CalibrationRecordItemsMgrForm(CalibrationRole role)
        {
            InitializeComponent();
            this._role = role;
            // Paired with ResumeLayout(false) at the end, so the row moves below are applied as
            // one batch rather than each triggering a layout pass.
            this.SuspendLayout();
           
            titleBar.Title = SOLVIZA.Resources.StringsManager.GetString("Maintenance_CalibrationRecord");
            // This overrides the BackTitle style set in InitializeComponent.
            titleBar.Style = TitleBarStyle.Caption;
            //Electricity
            this.liEm.HeadText = SOLVIZA.Resources.StringsManager.GetString("Calibration_ElectricityM");
            // Both electricity rows keep their designer tops of 120 and 195 in every flag
            // combination.
            this.liES.HeadText = SOLVIZA.Resources.StringsManager.GetString("Calibration_ElectricityS");
            
            //Temp
            this.liTM.HeadText = SOLVIZA.Resources.StringsManager.GetString("TemperatureM");
            this.liTS.HeadText = SOLVIZA.Resources.StringsManager.GetString("TemperatureS");
            // The designer places rows 75 px apart from 120, so TS ends at 345 + 75 = 420, which
            // is AC's designer top. Setting it here makes the moves below relative to each other.
            this.liAC.Top = this.liTS.Bottom;
            if (!SOLVIZA.Core.Settings.SOLVIZAHost.TemperatureEnable)
            {
                this.liTM.Visible = false;
                // Hidden rows keep their tops, so liTM.Top still reads 270 and can serve as the
                // free slot for AC.
                this.liTS.Visible = false;
                // Hiding both temperature rows frees two slots, so AC moves up from 420 to 270.
                this.liAC.Top = this.liTM.Top;
            }

            //Atmospheric 
            this.liATM.HeadText = SOLVIZA.Resources.StringsManager.GetString("Calibration_ATM");            
            // Each row is placed from the row above after that row has been moved. These blocks
            // must stay in this order.
            this.liATM.Top = this.liAC.Bottom;
            // With temperature enabled and ACM disabled, ATM moves from AC's bottom at 495 to AC's
            // top at 420.
            if (!SOLVIZAHost.ACMEnable)
            {
                // ATM takes AC's slot, not AC's bottom, which closes the gap left by the hidden AC
                // row.
                this.liATM.Top = this.liAC.Top;
                this.liAC.Visible = false;
            }

            //ADC ACM
            this.liAC.HeadText = SOLVIZA.Resources.StringsManager.GetString("Calibration_ACM");            

            //Enxternal Module
            this.liExt.Top = this.liATM.Bottom;
            this.liExt.HeadText = SOLVIZA.Resources.StringsManager.GetString("ExtModule");
            // The atmospheric row is hidden by this flag, and Ext then takes its slot. With every
            // flag off, AC, ATM and Ext all get top 270 and only Ext is visible.
            if (!SOLVIZAHost.IsSupportPTypeChange)
            {
                this.liATM.Visible = false;
                // liATM.Top already reflects the earlier moves, so Ext lands in whichever slot ATM
                // would have used. With only this flag off and the rest on, Ext goes to 495.
                this.liExt.Top = this.liATM.Top;
            }

            this.ResumeLayout(false);

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Rows are 75 px tall and stacked from 120 in the order Em, ES, TM, TS, AC, ATM, Ext,
        /// ending at 645. The constructor changes only the tops of AC, ATM and Ext.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.liAC = new SOLVIZA.Windows.Forms.ucListItem();
            this.liExt = new SOLVIZA.Windows.Forms.ucListItem();
            this.liATM = new SOLVIZA.Windows.Forms.ucListItem();
            this.liTM = new SOLVIZA.Windows.Forms.ucListItem();
            this.liES = new SOLVIZA.Windows.Forms.ucListItem();
            this.liEm = new SOLVIZA.Windows.Forms.ucListItem();
            this.liTS = new SOLVIZA.Windows.Forms.ucListItem();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.BackTitle;
            this.titleBar.TabIndex = 0;
            // 
            // liAC
            // 
            this.liAC.LocalizableHeadTextKeyword = "";
            this.liAC.Location = new System.Drawing.Point(0, 420);
            this.liAC.Name = "liAC";
            this.liAC.Size = new System.Drawing.Size(480, 75);
            this.liAC.TabIndex = 18;
            this.liAC.Text = "ucListItem1";
            this.liAC.Tapped += new System.EventHandler(this.liAC_Tapped);
            // 
            // liExt
            // 
            this.liExt.LocalizableHeadTextKeyword = "";
            this.liExt.Location = new System.Drawing.Point(0, 570);
            this.liExt.Name = "liExt";
            this.liExt.Size = new System.Drawing.Size(480, 75);
            this.liExt.TabIndex = 17;
            this.liExt.Text = "ucListItem1";
            this.liExt.Tapped += new System.EventHandler(this.liExt_Tapped);
            // 
            // liATM
            // 
            this.liATM.LocalizableHeadTextKeyword = "";
            this.liATM.Location = new System.Drawing.Point(0, 495);
            this.liATM.Name = "liATM";
            this.liATM.Size = new System.Drawing.Size(480, 75);
            this.liATM.TabIndex = 16;
            this.liATM.Text = "ucListItem1";
            this.liATM.Tapped += new System.EventHandler(this.liATM_Tapped);
            // 
            // liTM
            // 
            this.liTM.LocalizableHeadTextKeyword = "";
            this.liTM.Location = new System.Drawing.Point(0, 270);
            this.liTM.Name = "liTMS";
            this.liTM.Size = new System.Drawing.Size(480, 75);
            this.liTM.TabIndex = 15;
            this.liTM.Text = "ucListItem1";
            this.liTM.Tapped += new System.EventHandler(this.liTM_Tapped);
            // 
            // liES
            // 
            this.liES.LocalizableHeadTextKeyword = "";
            this.liES.Location = new System.Drawing.Point(0, 195);
            this.liES.Name = "liES";
            this.liES.Size = new System.Drawing.Size(480, 75);
            this.liES.TabIndex = 14;
            this.liES.Text = "ucListItem1";
            this.liES.Tapped += new System.EventHandler(this.liES_Tapped);
            // 
            // liEm
            // 
            this.liEm.LocalizableHeadTextKeyword = "";
            this.liEm.Location = new System.Drawing.Point(0, 120);
            this.liEm.Name = "liEm";
            this.liEm.Size = new System.Drawing.Size(480, 75);
            this.liEm.TabIndex = 13;
            this.liEm.Text = "ucListItem1";
            this.liEm.Tapped += new System.EventHandler(this.liEm_Tapped);
            // 
            // liTS
            // 
            this.liTS.LocalizableHeadTextKeyword = "";
            this.liTS.Location = new System.Drawing.Point(0, 345);
            this.liTS.Name = "li_TS";
            this.liTS.Size = new System.Drawing.Size(480, 75);
            this.liTS.TabIndex = 19;
            this.liTS.Text = "ucListItem1";
            this.liTS.Tapped += new System.EventHandler(this.liTS_Tapped);
            // 
            // CalibrationRecordItemsMgrForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.liTS);
            this.Controls.Add(this.liAC);
            this.Controls.Add(this.liExt);
            this.Controls.Add(this.liATM);
            this.Controls.Add(this.liTM);
            this.Controls.Add(this.liES);
            this.Controls.Add(this.liEm);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CalibrationRecordItemsMgrForm";
            this.Text = "CalibrationRecordItemsMgrForm";
            this.ResumeLayout(false);
        }

        private void liEm_Tapped(object sender, EventArgs e)
        {
            // The dialog is modal, and the using block disposes the files form once it closes. The
            // folder decides which records it lists.
            using (CalibrationRecordFilesMgrForm f = new CalibrationRecordFilesMgrForm(this.liEm.HeadText,
               CalibrationRecordManager.ElectricMCaliRecordFolder, _role))
            {
                f.ShowDialog();
            }

        }

        /// <summary>
        /// Same pattern as the other handlers: a modal files form for this row's folder, disposed
        /// when the using block ends.
        /// </summary>
        private void liES_Tapped(object sender, EventArgs e)
        {
            using (CalibrationRecordFilesMgrForm f = new CalibrationRecordFilesMgrForm(this.liES.HeadText,
              CalibrationRecordManager.ElectricSCaliRecordFolder, _role))
            {
                f.ShowDialog();
            }
        }

        /// <summary>
        /// Hidden controls receive no taps, so the two temperature handlers run only when
        /// TemperatureEnable is set.
        /// </summary>
        private void liTM_Tapped(object sender, EventArgs e)
        {
            using (CalibrationRecordFilesMgrForm f = new CalibrationRecordFilesMgrForm(this.liTM.HeadText,
              CalibrationRecordManager.TempetureMCaliRecordFolder, _role))
            {
                f.ShowDialog();
            }
        }

        private void liTS_Tapped(object sender, EventArgs e)
        {
            using (CalibrationRecordFilesMgrForm f = new CalibrationRecordFilesMgrForm(this.liTS.HeadText,
              CalibrationRecordManager.TempetureSCaliRecordFolder, _role))
            {
                f.ShowDialog();
            }
        }

        /// <summary>
        /// Reachable only when ACMEnable is set, because the AC row is hidden otherwise.
        /// </summary>
        private void liAC_Tapped(object sender, EventArgs e)
        {
            using (CalibrationRecordFilesMgrForm f = new CalibrationRecordFilesMgrForm(this.liAC.HeadText,
              CalibrationRecordManager.ACMCaliRecordFolder, _role))
            {
                f.ShowDialog();
            }
        }

        /// <summary>
        /// Reachable only when IsSupportPTypeChange is set, because the ATM row is hidden
        /// otherwise.
        /// </summary>
        private void liATM_Tapped(object sender, EventArgs e)
        {
            // Atmospheric records are read from BMPCaliRecordFolder.
            using (CalibrationRecordFilesMgrForm f = new CalibrationRecordFilesMgrForm(this.liATM.HeadText,
              CalibrationRecordManager.BMPCaliRecordFolder, _role))
            {
                f.ShowDialog();
            }
        }

        private void liExt_Tapped(object sender, EventArgs e)
        {
            // External module records are read from PMCaliRecordFolder.
            using (CalibrationRecordFilesMgrForm f = new CalibrationRecordFilesMgrForm(this.liExt.HeadText,
              CalibrationRecordManager.PMCaliRecordFolder, _role))
            {
                // ShowDialog blocks here until the files form closes, and the form is disposed on
                // leaving the using block.
                f.ShowDialog();
            }
        }  
    }
}
