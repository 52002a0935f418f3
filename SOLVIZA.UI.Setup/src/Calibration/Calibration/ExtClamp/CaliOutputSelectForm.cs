/*
 * Calibration menu for one current output module. The first item opens MultiOutputCaliForm under
 * this menu's role. The restore item asks for confirmation, then restores the module's calibration
 * data and cancels zero. A status handler warns when the module disconnects. The constructor
 * subscribes that handler, and OnClosed removes it, so the module stops calling into a closed
 * form. Each tap handler first checks IsOnline and does nothing while the module is offline.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.CurrentOutput;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using XmasCE.Application.Core;
using XmasCE.IO.Log;
using XmasCE.OS;
using SOLVIZA.Core;

namespace SOLVIZA.UI.Setup.Calibration.Calibration.ExtClamp
{
	public class CaliOutputSelectForm : ucForm
	{
		private CurrentOutputModule Channel;
		private ucTitleBar titleBar;
		private ucListItem liC1;
		private ucListItem liRestore;
		private ucListItem liC2;
		private CalibrationRole ck;
		private CalibrationRole Role
		{
			get { return ck; }
			set { ck = value; }
		}
		public string Title
		{
			set { titleBar.Title = value; }
		}
		private System.ComponentModel.IContainer components = null;

		public CaliOutputSelectForm(CalibrationRole role, CurrentOutputModule channel)
		{
			InitializeComponent();
			// The module is kept for the tap handlers and for the unsubscribe in OnClosed.
			Channel = channel;
			Role = role;

			SuspendLayout();
			// This replaces the CaptionOnly style that InitializeComponent set.
			titleBar.Style = TitleBarStyle.CaptionAndOKButton;
			liC1.HeadText = StringsManager.GetString("Calibration_MultiplePoints");
			// Only the Analog role sees the Restore label, and every other role sees Clear. The
			// same Role is passed to RestoreCalibrationData.
			liRestore.HeadText = role == CalibrationRole.Analog ? StringsManager.GetString("Calibration_Restore") : StringsManager.GetString("Calibration_Clear");
			channel.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(module_OnModuleStatusChanged);
			ResumeLayout(false);
		}

		protected override void OnClosed(EventArgs e)
		{
			if (Channel != null)
			{
				Channel.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(module_OnModuleStatusChanged);
			}
			base.OnClosed(e);
		}
		void module_OnModuleStatusChanged(IModule sender, ModuleStatus status)
		{
			// The status event is passed through UIThreadSafe before the popup is shown. The
			// warning appears only for Disconnect while IsOnline is false.
			UIHelper.UIThreadSafe(this, delegate()
				{
					if (!Channel.IsOnline)
					{
						if (status == ModuleStatus.Disconnect)
							GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Ext_Offline"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
				});
		}
		private void liC1_Tapped(object sender, EventArgs e)
		{
			if (Channel != null)
			{
				if (Channel.IsOnline)
				{
					try
					{
						// The form runs modally under this menu's role and module. ShowDialog does
						// not dispose it, so it is disposed here.
						MultiOutputCaliForm ask = new MultiOutputCaliForm(Role, Channel);
						ask.Title = titleBar.Title;
						ask.ShowDialog();
						ask.Dispose();
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from opening the form are logged and not rethrown, so this
                        // menu stays usable.
                        LogHelper.WriteInfo(typeof(int), "font:" + ex.Message + ex.StackTrace);
                    }
				}
			}
		}

		/// <summary>
		/// Same action as liC1_Tapped. Its item is set invisible in InitializeComponent, so taps
		/// reach it only if it is shown.
		/// </summary>
		private void liC2_Tapped(object sender, EventArgs e)
		{
			if (Channel != null)
			{
				if (Channel.IsOnline)
				{
					try
					{
						MultiOutputCaliForm ask = new MultiOutputCaliForm(Role, Channel);
						ask.Title = titleBar.Title;
						ask.ShowDialog();
						ask.Dispose();
					}
					catch (Exception ex)
					{
                        LogHelper.WriteInfo(typeof(int), "font:" + ex.Message + ex.StackTrace);
					}
				}
			}
		}

		private void liRestore_Tapped(object sender, EventArgs e)
		{
			if (Channel.IsOnline)
			{
				if (GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToResotre"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
				{
					// Calibration item 0 is restored. A false result plays the error sound before
					// the warning.
					if (Channel != null && !Channel.Commands.RestoreCalibrationData(Role, 0))
					{
						Sound.Error();
						GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_RestoreFailed"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
					else
					{
						GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_RestoreSucceed"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						// A successful restore is followed by a zero cancel. Its result is not
						// reported, and the success popup has already been shown.
						Channel.CancelZero();
					}
				}
			}
		}

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
			this.liC1 = new SOLVIZA.Windows.Forms.ucListItem();
			this.liRestore = new SOLVIZA.Windows.Forms.ucListItem();
			this.liC2 = new SOLVIZA.Windows.Forms.ucListItem();
			this.SuspendLayout();
			// 
			// titleBar
			// 
			this.titleBar.Location = new System.Drawing.Point(0, 50);
			this.titleBar.Name = "titleBar";
			this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.CaptionOnly;
			this.titleBar.TabIndex = 0;
			// 
			// liC1
			// 
			this.liC1.LocalizableHeadTextKeyword = "";
			this.liC1.Location = new System.Drawing.Point(0, 120);
			this.liC1.Name = "liC1";
			this.liC1.Size = new System.Drawing.Size(480, 75);
			this.liC1.TabIndex = 1;
			this.liC1.Text = "ucListItem1";
			this.liC1.Tapped += new System.EventHandler(this.liC1_Tapped);
			// 
			// liRestore
			// 
			this.liRestore.LocalizableHeadTextKeyword = "";
			this.liRestore.Location = new System.Drawing.Point(0, 195);
			this.liRestore.Name = "liRestore";
			this.liRestore.Size = new System.Drawing.Size(480, 75);
			this.liRestore.TabIndex = 2;
			this.liRestore.Text = "ucListItem1";
			this.liRestore.Tapped += new System.EventHandler(this.liRestore_Tapped);
			// 
			// liC2
			// 
			this.liC2.LocalizableHeadTextKeyword = "";
			this.liC2.Location = new System.Drawing.Point(0, 195);
			this.liC2.Name = "liC2";
			this.liC2.Size = new System.Drawing.Size(480, 75);
			this.liC2.TabIndex = 3;
			this.liC2.Text = "ucListItem1";
			this.liC2.Visible = false;
			this.liC2.Tapped += new System.EventHandler(this.liC2_Tapped);
			// 
			// CaliClampSelectForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(480, 800);
			this.Controls.Add(this.liC2);
			this.Controls.Add(this.liRestore);
			this.Controls.Add(this.liC1);
			this.Controls.Add(this.titleBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "CaliClampSelectForm";
			this.Text = "CaliClampSelectForm";
			this.ResumeLayout(false);

		}

		#endregion
	}
}
