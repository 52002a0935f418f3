namespace SOLVIZA.UI.Base.SettingForms
{
    using SOLVIZA.Module.Functions;
    using SOLVIZA.Resources;
    using SOLVIZA.UI.Components;
    using SOLVIZA.Windows.Forms;
    using XmasCE.Application.Core;

    partial class FilterSettingForm
    {
        #region '     Component Designer generated code      '

        private SOLVIZA.UI.Components.ucTitleBar ucTitleBar;
        private SOLVIZA.Windows.Forms.ucLabelSwitch EnableSwitch;
        private SOLVIZA.Windows.Forms.ucListComboItem FilterModeOptionsItem;
        private SOLVIZA.Windows.Forms.ucListItem FilterFactorItem;
        private SOLVIZA.Windows.Forms.ucListItem WindowNumberItem;
        private SOLVIZA.Windows.Forms.ucListItem ExtremumNumbertem;

        /// <summary> 
        /// 設計工具所需的變數。
        /// </summary> 
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置 Managed 資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region '          Windows Form 設計工具產生的程式碼            '
        //----------- Solution 18.start-------
        private void InitializeComponent()
        {
            this.ucTitleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.EnableSwitch = new SOLVIZA.Windows.Forms.ucLabelSwitch();
            this.FilterModeOptionsItem = new SOLVIZA.Windows.Forms.ucListComboItem();
            this.FilterFactorItem = new SOLVIZA.Windows.Forms.ucListItem();
            this.WindowNumberItem = new SOLVIZA.Windows.Forms.ucListItem();
            this.ExtremumNumbertem = new SOLVIZA.Windows.Forms.ucListItem();
            this.SuspendLayout();
            // 
            // titleBar
            //
            this.ucTitleBar.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar.Name = "ucTitleBar";
            this.ucTitleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.SaveEsc;
            this.ucTitleBar.TabIndex = 0;

            // 
            // _enableSwitch
            // 
            this.EnableSwitch.Alignment = SOLVIZA.Windows.Forms.Alignment.Center_VCenter;
            this.EnableSwitch.BottomBorder = false;
            this.EnableSwitch.HeadText = "Settings_HeadCorrection_Enable";
            this.EnableSwitch.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft_VCenter_Indent;
            this.EnableSwitch.IsShowColon = false;
            this.EnableSwitch.LocalizableHeadTextKeyword = "Settings_HeadCorrection_Enable";
            this.EnableSwitch.Location = new System.Drawing.Point(0, 120);
            this.EnableSwitch.Name = "EnableSwitch";
            this.EnableSwitch.OptionsPaddingLeft = 240;
            this.EnableSwitch.Size = new System.Drawing.Size(480, 75);
            this.EnableSwitch.SwitchOn = false;
            this.EnableSwitch.TabIndex = 1;
            this.EnableSwitch.Text = "ucLabelSwitch1";
            this.EnableSwitch.TopBorder = false;
            this.EnableSwitch.OnOptionsSelectedChanged += new OnOptionsSelectedChangedHandler(this.EnableSwitch_OnOptionsSelectedChanged);
            // 
            // FilterModeOptionsItem
            // 
            this.FilterModeOptionsItem.Alignment = SOLVIZA.Windows.Forms.Alignment.Center_VCenter;
            this.FilterModeOptionsItem.TailTextColor = System.Drawing.Color.White;
            this.FilterModeOptionsItem.HeadText = "Filter_Type";
            this.FilterModeOptionsItem.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft_VCenter_Indent;
            this.FilterModeOptionsItem.HeadTextWidth = 240;
            this.FilterModeOptionsItem.LocalizableHeadTextKeyword = "Filter_Type";
            this.FilterModeOptionsItem.LocalizeableOptionsTextKeywords = null;
            this.FilterModeOptionsItem.Location = new System.Drawing.Point(0, 195);
            this.FilterModeOptionsItem.Name = "FilterModeOptionsItem";
            this.FilterModeOptionsItem.OptionsTexts = null;
            this.FilterModeOptionsItem.Size = new System.Drawing.Size(480, 75);
            this.FilterModeOptionsItem.TabIndex = 2;
            this.FilterModeOptionsItem.TailImageVisible = true;
            this.FilterModeOptionsItem.Text = "ucListOptionsItem1";
            this.FilterModeOptionsItem.OnOptionsSelectedChanged += new OnOptionsSelectedChangedHandler(this.FilterModeOptionsItem_OnOptionsSelectedChanged);
            // 
            // _filterFactorItem
            // 
            this.FilterFactorItem.HeadText = "Filter_FirstOrder_Factor";
            this.FilterFactorItem.LocalizableHeadTextKeyword = "Filter_FirstOrder_Factor";
            this.FilterFactorItem.Location = new System.Drawing.Point(0, 270);
            this.FilterFactorItem.Name = "FilterFactorItem";
            this.FilterFactorItem.Size = new System.Drawing.Size(480, 75);
            this.FilterFactorItem.TabIndex = 3;
            this.FilterFactorItem.Text = "Filter_FirstOrder_Factor";
            this.FilterFactorItem.Tapped += new System.EventHandler(this.FilterFactorItem_Tapped);
            // 
            // _windowNumberItem
            // 
            this.WindowNumberItem.HeadText = "Filter_Window_Number";
            this.WindowNumberItem.LocalizableHeadTextKeyword = "Filter_Window_Number";
            this.WindowNumberItem.Location = new System.Drawing.Point(0, 270);
            this.WindowNumberItem.Name = "WindowNumberItem";
            this.WindowNumberItem.Size = new System.Drawing.Size(480, 75);
            this.WindowNumberItem.TabIndex = 4;
            this.WindowNumberItem.Text = "Filter_Window_Number";
            this.WindowNumberItem.Tapped += new System.EventHandler(this.WindowNumberItem_Tapped);
            // 
            // _extremumNumbertItem
            // 
            this.ExtremumNumbertem.HeadText = "Filter_ExtremumNumber";
            this.ExtremumNumbertem.LocalizableHeadTextKeyword = "Filter_ExtremumNumber";
            this.ExtremumNumbertem.Location = new System.Drawing.Point(0, 345);
            this.ExtremumNumbertem.Name = "ExtremumNumbertem";
            this.ExtremumNumbertem.Size = new System.Drawing.Size(480, 75);
            this.ExtremumNumbertem.TabIndex = 5;
            this.ExtremumNumbertem.Text = "Filter_ExtremumNumber";
            this.ExtremumNumbertem.Tapped += new System.EventHandler(this.ExtremumNumbertem_Tapped);

            //-----------------------------------------------------
            //Make SoftkeyWindowsForms
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);// 1.0.0.6 modify
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;// 1.0.0.38 

            this.ClientSize = new System.Drawing.Size(480, 800);

            this.Controls.Add(this.ExtremumNumbertem);
            this.Controls.Add(this.WindowNumberItem);
            this.Controls.Add(this.FilterFactorItem);
            this.Controls.Add(this.FilterModeOptionsItem);
            this.Controls.Add(this.EnableSwitch);
            this.Controls.Add(this.ucTitleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FilterSettingForm";
            this.Text = "FilterSetting";
            this.ResumeLayout(false);
        }
        #endregion
        #endregion
    }
}
