/*
 * Shows a modal choice between manual HART mode and automatic calibration mode. Each button
 * records the choice in selectIndex: 0 for manual, 1 for calibration. The caller reads SelectIndex
 * after ShowDialog returns OK. Before closing, each handler checks whether the needed device
 * description exists. If it does not, an OK/Cancel popup lets the user either continue anyway or
 * stay on the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Module.ElectricM.Hart;
using System.Data;

namespace SOLVIZA.App.HARTCommunicator
{
    public class HARTModeSelectForm : ucForm
    {
        private ucTitleBar ucTitleBar;

        private HARTButton btHart;
        private HARTButton btCalibration;
        /// <summary>
        /// Set before the description check, so it keeps the last tapped choice even when the form
        /// stays open.
        /// </summary>
        private int selectIndex;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region [ Windows form Designer generated code]

        private void InitializeComponent()
        {
            this.ucTitleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.btCalibration = new HARTButton();
            this.btHart = new HARTButton();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.ucTitleBar.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar.Name = "ucTitleBar";
            this.ucTitleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Style1;
            this.ucTitleBar.TabIndex = 0;
            //
            // HARTButton
            // 
            this.btHart.Size = new System.Drawing.Size(480,340);
            this.btHart.Location = new System.Drawing.Point(0, 120);
            this.btHart.ItemImage = ImagesManager.HART.HartMode;
            this.btHart.ItemTitle = StringsManager.GetString("HAR_Manual_Mode");
            this.btHart.ItemContext = StringsManager.GetString("Hart_Context");
            this.btHart.Tapped += new System.EventHandler(this.btHart_Tapped);
            //
            // HARTButton
            //
            this.btCalibration.Size = new System.Drawing.Size(480, 340);
            this.btCalibration.Location = new System.Drawing.Point(0, 460);
            this.btCalibration.ItemImage = ImagesManager.HART.CalibratorMode;
            this.btCalibration.ItemTitle = StringsManager.GetString("HART_Automatic_Mode");
            this.btCalibration.ItemContext = StringsManager.GetString("Calibaration_Context");
            this.btCalibration.Tapped += new System.EventHandler(this.btCalibration_Tapped);
            // 
            // HARTModeSelect
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Controls.Add(this.ucTitleBar);
            this.Controls.Add(this.btHart);
            this.Controls.Add(this.btCalibration);
            this.Text = "HARTModeSelect";
            this.ResumeLayout(false);
        }

        #endregion

        public int SelectIndex
        {
            get
            {
                return selectIndex;
            }
        }

        public HARTModeSelectForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            
            ucTitleBar.Title = StringsManager.GetString("title_Hart");
            ucTitleBar.IsShowHome = false;
            ucTitleBar.LeftButton.Image = ImagesManager.General.Home;
           
        }

        private void btHart_Tapped(object sender, EventArgs e)
        {
            this.selectIndex = 0;
            string msg;
            string title;
            var isExistSDCDD = SOLVIZA.Module.ElectricM.Hart.HartService.Entity.IsSDCDDExists(out msg, out title);
            if (!isExistSDCDD)
            {
                // Only Cancel keeps the form open; any other popup result counts as agreeing to
                // continue without the SDC description.
                isExistSDCDD = !(DialogResult.Cancel == GlobalPopupManager.ShowMessagePopup(title, msg, MessageBoxButtons.OKCancel, MessageBoxIcon.Question));
                if (!isExistSDCDD)
                {
                    return;
                }
            }
            // Assigning DialogResult on a form shown with ShowDialog closes it, and the caller
            // then reads SelectIndex.
            this.DialogResult = DialogResult.OK;
        }

        private void btCalibration_Tapped(object sender, EventArgs e)
        {
            this.selectIndex = 1;

            string ddName = "";
            // ddName is filled by IsExitDD and is formatted into the notice below when the check
            // fails.
            var exitDD = SOLVIZA.Module.ElectricM.Hart.HartService.Entity.HART.OnlineHartDDDevice.IsExitDD(out ddName);
            if (!exitDD)
            {
                // Same rule as the manual button: only Cancel keeps the user on this form.
                exitDD = !(DialogResult.Cancel == GlobalPopupManager.ShowMessagePopup(string.Format(StringsManager.GetString("SDC_DD_Generic_Enable_Notice"), ddName), StringsManager.GetString("HART_Automatic_Mode"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question));
                if (!exitDD)
                {
                    return;
                }
            }
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

    }
}
