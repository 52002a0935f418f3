/*
 * Builds a borderless menu form with three list items for pressure-sensor calibration. Each tap
 * either opens a modal BMPCalibrationForm or calls static BMP388 routines. The constructor stores
 * the role once and wires the tap handlers after InitializeComponent has created the controls. All
 * three handlers read that stored role. Both calibration items disable the status bar's ATM tab
 * while their dialog is open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.UI.Base;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Core.Platform.BMP;
using SOLVIZA.Resources;
using XmasCE.Application.Core;

namespace SOLVIZA.UI.Setup.Calibration
{
    /// <summary>
    /// Pressure-sensor calibration menu: single-point, dual-point, and a third item that resets or
    /// clears. The role passed in decides the third item's wording, its messages, and which data it
    /// clears.
    /// </summary>
    public class BMPCalSelectForm : ucForm
    {
        /// <summary>
        /// Assigned only in the constructor and read by every tap handler, so it fixes the
        /// behaviour for the form's lifetime.
        /// </summary>
        private CalibrationRole Role;
        public BMPCalSelectForm(CalibrationRole role)
        {
            // Must run first: it creates titleBar and the three list items, and the lines below
            // set their texts and subscribe to their Tapped events.
            this.InitializeComponent();
            this.Role = role;
            // Batches the title and text changes; ResumeLayout(false) below ends the batch without
            // forcing an immediate layout pass.
            this.SuspendLayout();

            // Replaces the BothButtons style assigned in InitializeComponent, so only the right
            // close button is shown.
            this.titleBar.Style = TitleBarStyle.RightButtonClose;
            this.titleBar.Title = StringsManager.GetString("Calibration_ATM");

            this.liSigle.HeadText = StringsManager.GetString("Calibration_SinglePoint");
            this.liSigle.Tapped += new EventHandler(liSigle_Tapped);
            this.liTwo.HeadText = StringsManager.GetString("Calibration_DualPoints");
            this.liTwo.Tapped += new EventHandler(liTwo_Tapped);
            // The Factory role gets the reset wording and every other role gets the clear wording.
            // The handler itself is the same for all roles.
            if (this.Role == CalibrationRole.Factory)
                this.liRecovery.HeadText = StringsManager.GetString("Calibration_Reset");
            else
                this.liRecovery.HeadText = StringsManager.GetString("Calibration_Clear");
            this.liRecovery.Tapped += new EventHandler(liReCovery_Tapped);
            this.ResumeLayout(false);

        }
        /// <summary>
        /// The true argument selects dual-point mode. The single-point handler passes false.
        /// </summary>
        private void liTwo_Tapped(object sender, EventArgs e)
        {
            // The using block disposes the calibration form once ShowDialog returns.
            using (BMPCalibrationForm f = new BMPCalibrationForm(this.Role, true))
            {
                // The ATM tab stays disabled while the modal calibration form is open and is
                // re-enabled after it closes.
                ucStatusBar.Entity.SetATMTabEnable(false);
                f.ShowDialog();
                ucStatusBar.Entity.SetATMTabEnable(true);
            }
        }

        private void liSigle_Tapped(object sender, EventArgs e)
        {
            // For non-factory roles, existing multi-point user data must be cleared, after
            // confirmation, before single-point calibration opens. Cancelling returns without
            // opening the form. The Factory role skips this check.
            if(this.Role != CalibrationRole.Factory)
            {
                if(BMP388.IsMultiCaliDataUser)
                {
                    if(GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_BeforeFactoryAskToClear"),
                        StringsManager.GetString("Services_Calibration"),
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Question)==DialogResult.OK)
                    {
                        // Passes CalibrationRole.Factory whatever the stored role is, and does not
                        // read the returned bool. The single-point form opens next whether or not
                        // the clear succeeds.
                        BMP388.ClearMultiPointCalibrationData(CalibrationRole.Factory);
                        // Calibration data is re-initialised after each clear, here and in the
                        // reset handler.
                        BMP388.InitialCalibrationData();
                    }
                    else
                    {
                        return;
                    }
                }
            }

            // The false argument selects single-point mode.
            using (BMPCalibrationForm f = new BMPCalibrationForm(this.Role, false))
            {
                ucStatusBar.Entity.SetATMTabEnable(false);
                f.ShowDialog();
                ucStatusBar.Entity.SetATMTabEnable(true);
            }
        }

        /// <summary>
        /// Asks for confirmation before clearing. Cancelling changes nothing. On failure, an error
        /// sound and a warning are shown. On success, calibration data is re-initialised, then the
        /// success text is shown.
        /// </summary>
        private void liReCovery_Tapped(object sender, EventArgs e)
        {
            // These empty defaults are always replaced, because one branch of the role check below
            // assigns all three strings.
            string askStr = string.Empty;
            string successStr = string.Empty;
            string failedStr = string.Empty;
            // The Factory role uses the restore-user texts, and other roles use the
            // restore-factory texts.
            if (this.Role==CalibrationRole.Factory)
            {
                askStr = StringsManager.GetString("Calibration_Msg_AskToResotre");
                successStr = StringsManager.GetString("Calibration_Msg_RestoreUserSuccess");
                failedStr = StringsManager.GetString("Calibration_Msg_RestoreUserFailed");
            }
            else
            {
                askStr = StringsManager.GetString("Calibration_Msg_AskToClear");
                successStr = StringsManager.GetString("Calibration_Msg_RestoreFactorySuccess");
                failedStr = StringsManager.GetString("Calibration_Msg_RestoreFactoryFailed");
            }

            if (GlobalPopupManager.ShowMessagePopup(askStr,
                StringsManager.GetString("Services_Calibration"),
                MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {

                // Unlike the single-point path, this clears data for the stored role and branches
                // on the result. A false result shows the failure popup and skips
                // re-initialisation.
                if (!BMP388.ClearMultiPointCalibrationData(this.Role))
                {
                    Sound.Error();
                    GlobalPopupManager.ShowMessagePopup(failedStr,
                        StringsManager.GetString("Services_Calibration"),
                        MessageBoxButtons.OK, MessageBoxIcon.Warning
                    );
                }
                else
                {
                    // Runs only after a successful clear, so the success popup appears once the
                    // data has been re-initialised.
                    BMP388.InitialCalibrationData();
                    GlobalPopupManager.ShowMessagePopup(successStr,
                        StringsManager.GetString("Services_Calibration"),
                        MessageBoxButtons.OK, MessageBoxIcon.Information
                    );
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so the child-container dispose runs
            // only if it is set elsewhere. The base dispose always runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a 480x800 client area with the title bar at y=50. Below it sit three 480x75
        /// items stacked without gaps at y=120, 195 and 270 (120+75=195, 195+75=270). The head
        /// texts set here are replaced by localised strings in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.liSigle = new SOLVIZA.Windows.Forms.ucListItem();
            this.liTwo = new SOLVIZA.Windows.Forms.ucListItem();
            this.liRecovery = new SOLVIZA.Windows.Forms.ucListItem();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.BothButtons;
            this.titleBar.TabIndex = 0;
            // 
            // liSigle
            // 
            this.liSigle.LocalizableHeadTextKeyword = "";
            this.liSigle.Location = new System.Drawing.Point(0, 120);
            this.liSigle.Name = "liSigle";
            this.liSigle.Size = new System.Drawing.Size(480, 75);
            this.liSigle.TabIndex = 1;
            this.liSigle.Text = "ucListItem1";
            // 
            // liTwo
            // 
            this.liTwo.LocalizableHeadTextKeyword = "";
            this.liTwo.Location = new System.Drawing.Point(0, 195);
            this.liTwo.Name = "liTwo";
            this.liTwo.Size = new System.Drawing.Size(480, 75);
            this.liTwo.TabIndex = 2;
            this.liTwo.Text = "ucListItem1";
            // 
            // liRecovery
            // 
            this.liRecovery.LocalizableHeadTextKeyword = "";
            this.liRecovery.Location = new System.Drawing.Point(0, 270);
            this.liRecovery.Name = "liRecovery";
            this.liRecovery.Size = new System.Drawing.Size(480, 75);
            this.liRecovery.TabIndex = 2;
            this.liRecovery.Text = "ucListItem1";
            // 
            // BMPCalSelectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.liTwo);
            this.Controls.Add(this.liSigle);
            this.Controls.Add(this.liRecovery);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "BMPCalSelectForm";
            this.Text = "BMPCalSelectForm";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// These controls are created in InitializeComponent and configured further in the
        /// constructor.
        /// </summary>
        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private SOLVIZA.Windows.Forms.ucListItem liSigle;
        private SOLVIZA.Windows.Forms.ucListItem liTwo;
        private SOLVIZA.Windows.Forms.ucListItem liRecovery;
        private System.ComponentModel.IContainer components = null;
    }
}
