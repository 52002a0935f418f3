/*
 * Shows four ADC voltages, AD1 to AD4, read through PlatformHelper.GetADCVoltage and refreshed
 * once a second by a timer until the form closes.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.Core.Settings;
using XmasCE.OS;
using SOLVIZA.Core.Platform;

namespace SOLVIZA.UI.Setup.Services
{
    public partial class MainbroadForm : ucForm
    {
        public MainbroadForm()
        {
            InitializeComponent();
            titleBar.Title = StringsManager.GetString("Maintenance_RunningInfo");
            titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Cancel_DefaultText;
            liAD1.HeadText = "AD1";
            liAD2.HeadText = "AD2";
            liAD3.HeadText = "AD3";
            liAD4.HeadText = "AD4";
            // Fills the values once right away so they appear before the first tick, which comes
            // 1000 ms later.
            timer_Tick(null,new EventArgs());
            timer.Interval = 1000;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Enabled = true;
        }
        void timer_Tick(object sender, EventArgs e)
        {
            float ad1, ad2, ad3, ad4;
            PlatformHelper.GetADCVoltage(out ad1, out ad2, out ad3, out ad4);
            // Each reading is printed with float.ToString and a V suffix, so 3.3 shows as 3.3V.
            liAD1.TailText = ad1.ToString() + "V";
            liAD2.TailText = ad2.ToString() + "V";
            liAD3.TailText = ad3.ToString() + "V";
            liAD4.TailText = ad4.ToString() + "V";
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            timer.Enabled = false;
            // A new delegate for the same method and instance compares equal, so this removes the
            // handler added in the constructor.
            timer.Tick -= new EventHandler(timer_Tick);
            base.OnClosing(e);
        }
    }
}
