/*
 * A settings form for an external serial connection. It edits the baud rate, parity, data bits and
 * stop bits, has an enable switch, and offers a choice between connector A and B. The constructor
 * builds the controls, attaches the change handlers and then calls Initialize. Initialize loads
 * the current values from ExternalModules and SerialClientConfig into the backing fields and
 * selects the matching options. Each option handler rewrites its backing field. Tapping the title
 * bar's right button saves the fields and closes the form with OK.
 */
using System;
using System.Text;
using System.Windows.Forms;
using SOLVIZA.Windows;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Resources;
using SOLVIZA.Module.Pressure;
using System.IO.Ports;
using SOLVIZA.Core.Settings;
using SOLVIZA.Module;

namespace SOLVIZA.UI.Setup.Communication
{
    public class ExternComSettingForm : ucForm
    {
        private ucListComboItem liBaudrate;
        private ucListComboItem liStopbit;
        private ucListComboItem liParity;
        private ucListComboItem liDataBit;
        private ucLabelSwitch liEnable;
        private ucListComboItem liAOrB;

        /// <summary>
        /// Working copies of the port settings; Initialize overwrites them on load and the change
        /// handlers keep them in step with the selections until the save.
        /// </summary>
        private int baudrate = 9600;//baudrateDefault
        private Parity parity = Parity.None;
        private int dataBit = 8;
        private StopBits stopBit = StopBits.None;

        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        /// <summary>
        /// ExternComSettingForm contructor
        /// </summary>
        public ExternComSettingForm()
        {
            InitializeComponent();
            this.SuspendLayout();
            this.liBaudrate.OnOptionsSelectedChanged += new OnOptionsSelectedChangedHandler(this.liBaudrate_OnOptionsSelectedChanged); ;
            this.liStopbit.OnOptionsSelectedChanged += new OnOptionsSelectedChangedHandler(this.liStopbit_OnOptionsSelectedChanged); ;
            this.liDataBit.OnOptionsSelectedChanged += new OnOptionsSelectedChangedHandler(this.liDataBit_OnOptionsSelectedChanged); ;
            this.liParity.OnOptionsSelectedChanged += new OnOptionsSelectedChangedHandler(this.liParity_OnOptionsSelectedChanged); ;
            this.liEnable.OnOptionsSelectedChanged += new OnOptionsSelectedChangedHandler(this.liEnable_OnOptionsSelectedChanged); ;
            //rightButton tapped setting
            this.titleBar.RightButton.Tapped += new EventHandler(this.RightButton_Tapped);
            // Keeps the right button from supplying a dialog result itself, so RightButton_Tapped
            // can save first and then set OK.
            this.titleBar.RightButton.DialogResult = DialogResult.None;
            this.titleBar.Title = SOLVIZA.Resources.StringsManager.GetString("AviationToSerialPort");
            Initialize();
            this.ResumeLayout();
        }
        /// <summary>
        /// 保存串口设置并关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RightButton_Tapped(object sender, EventArgs e)
        {
            // The port properties are written only while the switch is on; with it off, the
            // previous values are left as they are.
            if (this.liEnable.SwitchOn)
            { 
                ExternalModules.SetNotPressureComProp(baudrate, parity, dataBit, stopBit);
            }
            // Passes the selected connector text, "A" or "B", together with the inverse of the
            // enable switch.
            ExternalModules.SetPressureEnable(liAOrB.OptionsTexts[liAOrB.SelectedIndex], !this.liEnable.SwitchOn);
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// 读取当前串口设置并初始化控件
        /// </summary>
        private void Initialize()
        {
            baudrate = ExternalModules.GetScpiComBaudrate();
            parity = ExternalModules.GetScpiComParity();
            stopBit = ExternalModules.GetScpiComStopbit();
            dataBit = ExternalModules.GetScpiComDatabit();
            this.liEnable.SwitchOn = SerialClientConfig.Enable;
            // The five settings rows are visible only while the switch is on;
            // liEnable_OnOptionsSelectedChanged applies the same rule when the switch changes.
            this.liBaudrate.Visible = this.liDataBit.Visible = this.liStopbit.Visible = this.liParity.Visible = this.liAOrB.Visible = this.liEnable.SwitchOn;
            // The data bit options are "7" and "8", so 7 maps to index 0 and 8 to index 1; any
            // other value gives an index outside the option list.
            this.liDataBit.SelectedIndex = dataBit - 7;
            // The Parity enum values None = 0, Odd = 1 and Even = 2 line up with the option order;
            // Mark and Space have no option.
            this.liParity.SelectedIndex = (int)parity;
            this.liStopbit.SelectedIndex = GetlistopbitSelectIndex(stopBit);
            this.liBaudrate.SelectedIndex = GetliBardrateSelectIndex(baudrate);
            // IsA selects index 0 ("A"); otherwise index 1 ("B").
            this.liAOrB.SelectedIndex = SerialClientConfig.IsA ? 0 : 1;
        }
        /// <summary>
        /// 获取停止位对应的选项索引
        /// </summary>
        /// <param name="stops"></param>
        /// <returns></returns>
        private int GetlistopbitSelectIndex(StopBits stops)
        {
            // There are only two stop bit options, "one" and "two". None, One, OnePointFive and
            // any unknown value all select index 0, and only Two selects index 1.
            switch (stops)
            {
                case StopBits.None: return 0;
                case StopBits.One: return 0;
                case StopBits.OnePointFive: return 0;
                case StopBits.Two: return 1;
                default: return 0;
            }
        }
        /// <summary>
        /// 获取波特率对应的选项索引
        /// </summary>
        /// <param name="baudrate"></param>
        /// <returns></returns>
        private int GetliBardrateSelectIndex(int baudrate)
        {
            // Returns the position of the rate in liBaudrate's option texts; for example, 38400
            // gives 4. Any rate that is not listed falls back to index 0, which is 4800.
            switch (baudrate)
            {
                case 4800: return 0;
                case 9600: return 1;
                case 14400: return 2;
                case 19200: return 3;
                case 38400: return 4;
                case 115200: return 5;
            }
            return 0;
        }
        private void liEnable_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            this.liBaudrate.Visible = this.liParity.Visible = this.liDataBit.Visible = this.liStopbit.Visible = this.liAOrB.Visible = this.liEnable.SwitchOn;
        }

        private void liParity_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            // The index follows the option order None, Odd, Even. An unexpected index falls back
            // to None.
            switch (liParity.SelectedIndex)
            {
                case 0:
                    parity = Parity.None;
                    break;
                case 1:
                    parity = Parity.Odd;
                    break;
                case 2:
                    parity = Parity.Even;
                    break;
                default:
                    parity = Parity.None;
                    break;
            }
        }

        private void liDataBit_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            // Parses the selected option text; for example, index 1 gives "8", so dataBit becomes
            // 8.
            dataBit = int.Parse(liDataBit.OptionsTexts[liDataBit.SelectedIndex]);
        }

        private void liStopbit_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            // Index 0 gives One and index 1 gives Two, so after a change the saved value is never
            // None or OnePointFive.
            switch (liStopbit.SelectedIndex)
            {

                case 0:
                    stopBit = StopBits.One;
                    break;
                case 1:
                    stopBit = StopBits.Two;
                    break;
                default:
                    stopBit = StopBits.One;
                    break;
            }
        }

        private void liBaudrate_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            // Parses the selected option text; for example, index 3 gives "19200".
            baudrate = int.Parse(liBaudrate.OptionsTexts[liBaudrate.SelectedIndex]);
        }

        private void liAOrB_OnOptionsSelectedChanged(object sender, EventArgs e)
        {

        }

        #region Dispose

        /// <summary>
        /// dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit dispose; the base class always
            // runs its own cleanup afterwards.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Code Generated By FormDesigner
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.liBaudrate = new ucListComboItem();
            this.liStopbit = new ucListComboItem();
            this.liParity = new ucListComboItem();
            this.liDataBit = new ucListComboItem();
            this.liEnable = new ucLabelSwitch();
            this.liAOrB = new ucListComboItem();
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.SuspendLayout();
            // 
            // liAOrB
            // 
            this.liAOrB.Alignment = SOLVIZA.Windows.Forms.Alignment.VCenter_Middle;
            this.liAOrB.LocalizableHeadTextKeyword = "AviationConnector";
            this.liAOrB.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.VCenter_Left;
            this.liAOrB.LocalizableHeadTextKeyword = "AviationConnector";
            this.liAOrB.Location = new System.Drawing.Point(0, 190);
            this.liAOrB.Name = "liAOrB";
            this.liAOrB.OptionsTexts = new string[] {
        "A",
        "B"};
            this.liAOrB.Size = new System.Drawing.Size(480, 70);
            this.liAOrB.TabIndex = 1;
            this.liAOrB.TailImageVisible = true;
            this.liAOrB.TouchEnabled = false;
            this.liAOrB.OnOptionsSelectedChanged += new OnOptionsSelectedChangedHandler(this.liAOrB_OnOptionsSelectedChanged);
            // 
            // liBaudrate
            // 
            this.liBaudrate.Alignment = SOLVIZA.Windows.Forms.Alignment.VCenter_Middle;
            this.liBaudrate.LocalizableHeadTextKeyword = "Baudrate";
            this.liBaudrate.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.VCenter_Left;
            this.liBaudrate.LocalizeableOptionsTextKeywords = null;
            this.liBaudrate.Location = new System.Drawing.Point(0, 260);
            this.liBaudrate.Name = "liBaudrate";
            this.liBaudrate.OptionsTexts = new string[] {
        "4800",
        "9600",
        "14400",
        "19200",
        "38400",
        "115200"};
            this.liBaudrate.Size = new System.Drawing.Size(480, 70);
            this.liBaudrate.TabIndex = 1;
            this.liBaudrate.TailImageVisible = true;
            this.liBaudrate.TouchEnabled = false;
            // 
            // liStopbit
            // 
            this.liStopbit.Alignment = SOLVIZA.Windows.Forms.Alignment.VCenter_Middle;
            this.liStopbit.LocalizableHeadTextKeyword = "Stopbit";
            this.liStopbit.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.VCenter_Left;
            this.liStopbit.LocalizeableOptionsTextKeywords = null;
            this.liStopbit.Location = new System.Drawing.Point(0, 330);
            this.liStopbit.Name = "liStopbit";
            this.liStopbit.OptionsTexts = new string[] {
        "one",
        "two"};
            this.liStopbit.Size = new System.Drawing.Size(480, 70);
            this.liStopbit.TabIndex = 3;
            this.liStopbit.TailImageVisible = true;
            this.liStopbit.TouchEnabled = false;
            // 
            // liParity
            // 
            this.liParity.Alignment = SOLVIZA.Windows.Forms.Alignment.VCenter_Middle;
            this.liParity.LocalizableHeadTextKeyword = "Paritybit";
            this.liParity.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.VCenter_Left;
            this.liParity.LocalizeableOptionsTextKeywords = null;
            this.liParity.Location = new System.Drawing.Point(0, 470);
            this.liParity.Name = "liParity";
            this.liParity.OptionsTexts = new string[] {
        "None",
        "Odd",
        "Even"};
            this.liParity.Size = new System.Drawing.Size(480, 70);
            this.liParity.TabIndex = 4;
            this.liParity.TailImageVisible = true;
            this.liParity.TouchEnabled = false;
            // 
            // liDataBit
            // 
            this.liDataBit.Alignment = SOLVIZA.Windows.Forms.Alignment.VCenter_Middle;
            this.liDataBit.LocalizableHeadTextKeyword = "Databit";
            this.liDataBit.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.VCenter_Left;
            this.liDataBit.LocalizeableOptionsTextKeywords = null;
            this.liDataBit.Location = new System.Drawing.Point(0, 400);
            this.liDataBit.Name = "liDataBit";
            this.liDataBit.OptionsTexts = new string[] {
        "7",
        "8"};
            this.liDataBit.Size = new System.Drawing.Size(480, 70);
            this.liDataBit.TabIndex = 2;
            this.liDataBit.TailImageVisible = true;
            this.liDataBit.TouchEnabled = false;
            // 
            // lbEnable
            // 
            this.liEnable.LocalizableHeadTextKeyword = "Enable";
            this.liEnable.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.VCenter_Left;
            this.liEnable.HeadTextWidth = 400;
            this.liEnable.IsShowColon = false;
            this.liEnable.LocalizableHeadTextKeyword = "Enable";
            this.liEnable.Location = new System.Drawing.Point(0, 120);
            this.liEnable.Name = "lbEnable";
            this.liEnable.Size = new System.Drawing.Size(480, 75);
            this.liEnable.SwitchOn = false;
            this.liEnable.TabIndex = 6;
            this.liEnable.TopBorder = false;
            this.liEnable.Enabled = true;
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.OKCancel;
            this.titleBar.TabIndex = 0;
            // 
            // ExternComSettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.liBaudrate);
            this.Controls.Add(this.liDataBit);
            this.Controls.Add(this.liStopbit);
            this.Controls.Add(this.liParity);
            this.Controls.Add(this.liEnable);
            this.Controls.Add(this.liAOrB);
            this.Name = "ExternComSettingForm";
            this.Text = "ExternComSettingForm";
            this.ResumeLayout(false);

        }
        #endregion

    }
}
