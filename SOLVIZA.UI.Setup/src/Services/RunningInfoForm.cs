/*
 * Shows running information as three list entries: an ATM reading, plus main board and battery
 * entries that each open their own dialog. The ATM entry appears only when
 * SOLVIZAHost.IsSupportPTypeChange is true. In that case it follows the BMP entity's tared-value
 * event, which is detached again when the form closes.
 */
using System;
using System.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Setup.PowerManagement;
using SOLVIZA.Core;
using SOLVIZA.Core.Settings;
using SOLVIZA.Module;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Pressure;
using XmasCE.OS;

namespace SOLVIZA.UI.Setup.Services
{
    public partial class RunningInfoForm : Windows.Forms.ucForm
    {
        public RunningInfoForm()
        {
            InitializeComponent();
            this.SuspendLayout();
            titleBar.Style = TitleBarStyle.SingleArrow;
            titleBar.Title = StringsManager.GetString("Maintenance_RunningInfo");

            liAtm.HeadText = StringsManager.GetString("RunningInfo_ATM");
            liMainbroad.HeadText = StringsManager.GetString("MainBoard");
            liBattery.HeadText = StringsManager.GetString("PowerMgr_BatteryInfo");

            // Without support, the ATM row is hidden and the other two move up one row: main board
            // from 195 to 120 and battery from 270 to 195.
            if (!SOLVIZAHost.IsSupportPTypeChange)
            {
                liAtm.Visible = false;
                this.liMainbroad.Top = this.liAtm.Top;
                this.liBattery.Top = liMainbroad.Bottom;
            }
            else
            {
                BMP.Entity.OnTaredVarChanged += Entity_OnTaredVarChanged;
            }
            this.ResumeLayout(false);
        }

        void Entity_OnTaredVarChanged(Module.Base.IChannel sender, TVar value)
        {
            // The reading and unit are written through UIThread, so the list item is changed on
            // the form's UI thread.
            this.UIThread(() =>
              {
                  this.liAtm.TailText = BMP.Entity.PVText;
                  this.liAtm.TailAdditionalText = BMP.Entity.UnitName;
              });
        }

        void liMainbroad_Tapped(object sender, EventArgs e)
        {
            using (MainbroadForm bp = new MainbroadForm())
            {
                bp.ShowDialog();
            }
        }

        void liBattery_Tapped(object sender, EventArgs e)
        {
            using (BatteryInfoForm bp = new BatteryInfoForm(true))
            {
                bp.ShowDialog();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Detaching is harmless even when the handler was never attached, as when the ATM row
            // is hidden.
            BMP.Entity.OnTaredVarChanged -= Entity_OnTaredVarChanged;
            base.OnClosed(e);
        }
    }
}
