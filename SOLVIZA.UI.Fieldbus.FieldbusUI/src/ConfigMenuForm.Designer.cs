namespace SOLVIZA.UI.Fieldbus.FieldbusUI
{
    using System;
    using System.Windows.Forms;
    using System.Windows.Forms.Layout;
    using System.Drawing;
    using SOLVIZA.Module.Fieldbus;
    using SOLVIZA.Resources;
    using SOLVIZA.Core;
    using SOLVIZA.Windows.Forms;
    using SOLVIZA.UI.Components;
    using SOLVIZA.UI.Components.PopupForms;
    using SOLVIZA.UI.WireHelper;

    public partial class ConfigMenuForm : ucMenu
    {
        // 菜单项
        private ucMenuItem MenuFieldbusConfig;

        private ucMenuItem MenuFieldbusAddrConfig;

        private ucMenuItem MenuWireHelper;

        private ucMenuItem MenuSchedule;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清除所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            
            this.MenuWireHelper = new ucMenuItem();

            this.MenuFieldbusConfig = new ucMenuItem();

            this.MenuFieldbusAddrConfig = new ucMenuItem();

            this.MenuSchedule = new ucMenuItem();
            
            this.SuspendLayout();
            //
            // MenuFieldbusConfig
            //
            this.MenuFieldbusConfig.ActiveImage = null;
            this.MenuFieldbusConfig.AutoAdjustmentFont = true;
            this.MenuFieldbusConfig.Border = true;
            this.MenuFieldbusConfig.BorderColor = Color.FromArgb(40, 40, 40);
            this.MenuFieldbusConfig.BottomLeftRound = false;
            this.MenuFieldbusConfig.BottomRightRound = false;
            this.MenuFieldbusConfig.ClickedHandler = null;
            this.MenuFieldbusConfig.IsDefaultColorKey = true;
            this.MenuFieldbusConfig.Layout = TextImageLayout.TextLeftImageRight;
            this.MenuFieldbusConfig.LocalizableTextKeyword = "Fieldbus_HostStackConfiguration";
            this.MenuFieldbusConfig.Location = new System.Drawing.Point(0, 0);
            this.MenuFieldbusConfig.Name = "MenuFieldbusConfig";
            this.MenuFieldbusConfig.Size = new Size(200, 75);
            this.MenuFieldbusConfig.TabIndex = 0;
            this.MenuFieldbusConfig.Text = "FieldbusConfig";
            this.MenuFieldbusConfig.TopLeftRound = false;
            this.MenuFieldbusConfig.TopRightRound = false;
            this.MenuFieldbusConfig.Visible = true;
            //
            // MenuFieldbusAddrConfig
            //
            this.MenuFieldbusAddrConfig.ActiveImage = null;
            this.MenuFieldbusAddrConfig.AutoAdjustmentFont = true;
            this.MenuFieldbusAddrConfig.Border = true;
            this.MenuFieldbusAddrConfig.BorderColor = Color.FromArgb(40, 40, 40);
            this.MenuFieldbusAddrConfig.BottomLeftRound = false;
            this.MenuFieldbusAddrConfig.BottomRightRound = false;
            this.MenuFieldbusAddrConfig.ClickedHandler = null;
            this.MenuFieldbusAddrConfig.IsDefaultColorKey = true;
            this.MenuFieldbusAddrConfig.Layout = TextImageLayout.TextLeftImageRight;
            this.MenuFieldbusAddrConfig.LocalizableTextKeyword = "Fieldbus_Device_Settings";
            this.MenuFieldbusAddrConfig.Location = new System.Drawing.Point(0, 75);
            this.MenuFieldbusAddrConfig.Name = "MenuFieldbusAddrConfig";
            this.MenuFieldbusAddrConfig.Size = new Size(200, 75);
            this.MenuFieldbusAddrConfig.TabIndex = 1;
            this.MenuFieldbusAddrConfig.Text = "FieldbusAddrConfig";
            this.MenuFieldbusAddrConfig.TopLeftRound = false;
            this.MenuFieldbusAddrConfig.TopRightRound = false;
            this.MenuFieldbusAddrConfig.Visible = true;
            //
            // MenuWireHelper
            //
            this.MenuWireHelper.ActiveImage = null;
            this.MenuWireHelper.AutoAdjustmentFont = true;
            this.MenuWireHelper.Border = true;
            this.MenuWireHelper.BorderColor = Color.FromArgb(40, 40, 40);
            this.MenuWireHelper.BottomLeftRound = false;
            this.MenuWireHelper.BottomRightRound = false;
            this.MenuWireHelper.ClickedHandler = new EventHandler(OnWireHelperTapped);
            this.MenuWireHelper.IsDefaultColorKey = true;
            this.MenuWireHelper.Layout = TextImageLayout.TextLeftImageRight;
            this.MenuWireHelper.LocalizableTextKeyword = "Fieldbus_WiringHelp";
            this.MenuWireHelper.Location = new Point(0, 150);
            this.MenuWireHelper.Name = "WireHelp";
            this.MenuWireHelper.Size = new Size(200, 75);
            this.MenuWireHelper.TabIndex = 4;
            this.MenuWireHelper.Text = "WireHelp";
            this.MenuWireHelper.TopLeftRound = false;
            this.MenuWireHelper.TopRightRound = false;
            this.MenuWireHelper.Visible = true;
            //
            // MenuSchedule
            //
            this.MenuSchedule.ActiveImage = null;
            this.MenuSchedule.AutoAdjustmentFont = true;
            this.MenuSchedule.Border = true;
            this.MenuSchedule.BorderColor = Color.FromArgb(40, 40, 40);
            this.MenuSchedule.BottomLeftRound = false;
            this.MenuSchedule.BottomRightRound = false;
            this.MenuSchedule.ClickedHandler = new EventHandler(OnScheduleConfigTapped);
            this.MenuSchedule.IsDefaultColorKey = true;
            this.MenuSchedule.Layout = TextImageLayout.TextLeftImageRight;
            this.MenuSchedule.LocalizableTextKeyword = "ScheduleConfig";
            this.MenuSchedule.Location = new Point(0, 225);
            this.MenuSchedule.Name = "ScheduleConfig";
            this.MenuSchedule.Size = new Size(200, 75);
            this.MenuSchedule.TabIndex = 5;
            this.MenuSchedule.Text = "ScheduleConfig";
            this.MenuSchedule.TopLeftRound = false;
            this.MenuSchedule.TopRightRound = false;
            this.MenuSchedule.Visible = false;

            this.MenuSchedule.Image = ImagesManager.Menu.Setup;
            this.MenuSchedule.ActiveImage = ImagesManager.Menu.Setup;

            //
            // PannelMenu
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = false;
            this.ClientSize = new System.Drawing.Size(200, 800);
            this.Controls.Add(this.MenuFieldbusConfig);
            this.Controls.Add(this.MenuFieldbusAddrConfig);
            this.Controls.Add(this.MenuWireHelper);
            this.Controls.Add(this.MenuSchedule);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ConfigMenuForm";
            this.Text = "ConfigMenuForm";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
