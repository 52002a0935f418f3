/*
 * Presents a calibration menu for one current clamp module with two range items, two
 * linear-correction items and a cancel-zero item. The linear-correction items are shown only when
 * the role is not External. Tapping a range or linear item opens a modal calibration form for
 * range index 0 or 1, titled with the item's head text, but only while the channel is online. The
 * constructor subscribes to the module's status event and OnClosed removes that subscription.
 * Cancel-zero clears the zero on the current range and then on the other range, then switches back
 * to the starting range.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Module;
using SOLVIZA.Module.Base;
using SOLVIZA.Core;
using SOLVIZA.Resources;
using SOLVIZA.Module.ElectricM;
using XmasCE.Application.Core;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.Module.CurrentClamp;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using XmasCE.OS;

namespace SOLVIZA.UI.Setup.Calibration.Calibration.ExtClamp
{
    public class CaliClampSelectForm : ucForm
    {
        private ucTitleBar titleBar;
        /// <summary>
        /// Clamp module handed to the constructor; each tap handler checks its IsOnline before
        /// acting.
        /// </summary>
        private CurrentClampModule Channel;
        private ucListItem liC1;
        private ucListItem liCancelZero;
        private ucListItem liC2;
        private ucListItem liC3;
        private ucListItem liC4;
        private CalibrationRole am;
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// liC3 and liC4 start hidden and are revealed by the constructor; liCancelZero sits at
        /// y=120, above liC1 at y=195, so it heads the list.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.liC1 = new SOLVIZA.Windows.Forms.ucListItem();
            this.liCancelZero = new SOLVIZA.Windows.Forms.ucListItem();
            this.liC2 = new SOLVIZA.Windows.Forms.ucListItem();
            this.liC3 = new SOLVIZA.Windows.Forms.ucListItem();
            this.liC4 = new SOLVIZA.Windows.Forms.ucListItem();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.OkCancel;
            this.titleBar.TabIndex = 0;
            // 
            // liC1
            // 
            this.liC1.LocalizableHeadTextKeyword = "";
            this.liC1.Location = new System.Drawing.Point(0, 195);
            this.liC1.Name = "liC1";
            this.liC1.Size = new System.Drawing.Size(480, 75);
            this.liC1.TabIndex = 1;
            this.liC1.Text = "ucListItem1";
            this.liC1.Tapped += new System.EventHandler(this.liC1_Tapped);
            // 
            // liCancelZero
            // 
            this.liCancelZero.LocalizableHeadTextKeyword = "";
            this.liCancelZero.Location = new System.Drawing.Point(0, 120);
            this.liCancelZero.Name = "liRestore";
            this.liCancelZero.Size = new System.Drawing.Size(480, 75);
            this.liCancelZero.TabIndex = 2;
            this.liCancelZero.Text = "ucListItem1";
            this.liCancelZero.Tapped += new System.EventHandler(this.liCancelZero_Tapped);
            // 
            // liC2
            // 
            this.liC2.LocalizableHeadTextKeyword = "";
            this.liC2.Location = new System.Drawing.Point(0, 270);
            this.liC2.Name = "liC2";
            this.liC2.Size = new System.Drawing.Size(480, 75);
            this.liC2.TabIndex = 3;
            this.liC2.Text = "ucListItem1";
            this.liC2.Tapped += new System.EventHandler(this.liC2_Tapped);
            // 
            // liC3
            // 
            this.liC3.LocalizableHeadTextKeyword = "";
            this.liC3.Location = new System.Drawing.Point(0, 345);
            this.liC3.Name = "liC3";
            this.liC3.Size = new System.Drawing.Size(480, 75);
            this.liC3.TabIndex = 4;
            this.liC3.Text = "ucListItem1";
            this.liC3.Tapped += new System.EventHandler(this.liC3_Tapped);
            this.liC3.Visible = false;
            //
            // liC4
            // 
            this.liC4.LocalizableHeadTextKeyword = "";
            this.liC4.Location = new System.Drawing.Point(0, 420);
            this.liC4.Name = "liC4";
            this.liC4.Size = new System.Drawing.Size(480, 75);
            this.liC4.TabIndex = 5;
            this.liC4.Text = "ucListItem1";
            this.liC4.Tapped += new System.EventHandler(this.liC4_Tapped);
            this.liC4.Visible = false;
            //
            // CaliClampSelectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.liC2);
            this.Controls.Add(this.liCancelZero);
            this.Controls.Add(this.liC1);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.liC3);
            this.Controls.Add(this.liC4);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CaliClampSelectForm";
            this.Text = "CaliClampSelectForm";
            this.ResumeLayout(false);
        }
        #endregion

        private CalibrationRole Role
        {
            get { return am; }
            set { am = value; }
        }

        public string Title
        {
            set
            {
                this.titleBar.Title = value;
            }
        }

        #region Construct
        public CaliClampSelectForm(CalibrationRole role, CurrentClampModule channel)
        {
            InitializeComponent();
            this.Channel = channel;
            this.Role = role;
            this.SuspendLayout();
            // Replaces the OkCancel style set in InitializeComponent, so the title bar shows the
            // default style here.
            this.titleBar.Style = TitleBarStyle.Default;
            this.liC1.HeadText = "(-25~25)mA";
            this.liC2.HeadText = "(-100~100)mA";
            // Only non-External roles get the linear-correction entries; for External they keep
            // the hidden state from InitializeComponent.
            if (this.Role != CalibrationRole.External)
            {
                this.liC3.HeadText = "(-25~25)mA-LinearCorrect";
                this.liC4.HeadText = "(-100~100)mA-LinearCorrect";
                this.liC3.Visible = true;
                this.liC4.Visible = true;
            }
            this.liCancelZero.HeadText = StringsManager.GetString("Calibration_CancelZero");
            // This handler stays attached to the module until OnClosed removes it, so the module
            // keeps a reference to the form while it is open.
            channel.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(module_OnModuleStatusChanged);
            this.ResumeLayout(false);
        }
        #endregion

        #region Common
        protected override void OnClosed(EventArgs e)
        {
            if (this.Channel != null)
            {
                // Removing a freshly created delegate works because delegate equality compares
                // target and method, so it matches the one added in the constructor.
                Channel.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(module_OnModuleStatusChanged);
            }
            base.OnClosed(e);
        }

        private void module_OnModuleStatusChanged(IModule sender, ModuleStatus status)
        {
            // The status event is not tied to this form's thread, so the popup is routed through
            // UIHelper.UIThreadSafe with this form.
            UIHelper.UIThreadSafe(this, new UIThreadDelegate(() =>
            {
                // The warning needs both conditions: the module reports it is not online and the
                // event status is Offline.
                if (!this.Channel.IsOnline && status == ModuleStatus.Offline)
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Ext_Offline"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }));
        }
        #endregion

        #region Tapped Event
        private void liC1_Tapped(object sender, EventArgs e)
        {
            if (this.Channel != null)
            {
                if (this.Channel.IsOnline)
                {
                    try
                    {
                        // Index 0 selects the (-25~25)mA range; the using block disposes the
                        // dialog after ShowDialog returns.
                        using (MultiClampCaliForm form = new MultiClampCaliForm(Role,Channel, 0))
                        {
                            form.Title = this.liC1.HeadText;
                            form.ShowDialog();
                        }
                    }
                    catch (Exception exp)
                    {
                        // Any failure while building or showing the dialog is only written to the
                        // log, so the tap ends quietly with no message to the user.
                        XmasCE.IO.Log.LogHelper.WriteInfo(typeof(int), "font:" + exp.Message + exp.StackTrace);
                    }
                }
            }
        }

        private void liC2_Tapped(object sender, EventArgs e)
        {
            if (this.Channel != null)
            {
                if (this.Channel.IsOnline)
                {
                    try
                    {
                        using (MultiClampCaliForm form = new MultiClampCaliForm(Role ,Channel, 1))
                        {
                            form.Title = this.liC2.HeadText;
                            form.ShowDialog();
                        }
                    }
                    catch (Exception exp)
                    {
                        XmasCE.IO.Log.LogHelper.WriteInfo(typeof(int), "font:" + exp.Message + exp.StackTrace);
                    }
                }
            }
        }

        private void liC3_Tapped(object sender, EventArgs e)
        {
            if (this.Channel != null)
            {
                if (this.Channel.IsOnline)
                {
                    try
                    {
                        // The linear-correction form takes only the channel and range index, not
                        // the role.
                        using (CalibrationLinearClampForm form = new CalibrationLinearClampForm(Channel, 0))
                        {
                            form.Title = this.liC3.HeadText;
                            form.ShowDialog();
                        }
                    }
                    catch (Exception exp)
                    {
                        XmasCE.IO.Log.LogHelper.WriteInfo(typeof(int), "font:" + exp.Message + exp.StackTrace);
                    }
                }
            }
        }

        private void liC4_Tapped(object sender, EventArgs e)
        {
            if (this.Channel != null)
            {
                if (this.Channel.IsOnline)
                {
                    try
                    {
                        using (CalibrationLinearClampForm form = new CalibrationLinearClampForm(Channel, 1))
                        {
                            form.Title = this.liC4.HeadText;
                            form.ShowDialog();
                        }
                    }
                    catch (Exception exp)
                    {
                        XmasCE.IO.Log.LogHelper.WriteInfo(typeof(int), "font:" + exp.Message + exp.StackTrace);
                    }
                }
            }
        }

        private void liCancelZero_Tapped(object sender, EventArgs e)
        {
            // Nothing happens while the module is offline, not even a message.
            if (this.Channel.IsOnline)
            {
                if (GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskCancelZero"),
                    StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    // Saves the active range so it can be put back once both ranges are handled.
                    byte range = this.Channel.CurrentRange;
                    if (!this.Channel.CancelZero())
                    {
                        Sound.Error();
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_CancelZeroFailed"),
                            StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    else
                    {
                        // Switches to the other range: a saved range of 0 becomes 1, and any other
                        // value becomes 0. The second CancelZero then runs on that range.
                        this.Channel.CClampCommands.SetRange(range == 0 ? (byte)1 : (byte)0);
                        if (!this.Channel.CancelZero())
                        {
                            Sound.Error();
                            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_CancelZeroFailed"),
                                StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                        else
                        {
                            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_CancelZeroSuccessed"),
                            StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        // Runs after the second attempt whether it succeeded or failed. If the
                        // first attempt fails, the range was never changed, so nothing needs
                        // restoring.
                        this.Channel.CClampCommands.SetRange(range);
                    }
                }
            }
        }
        #endregion
    }
}
