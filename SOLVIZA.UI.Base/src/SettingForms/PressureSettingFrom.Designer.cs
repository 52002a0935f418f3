namespace SOLVIZA.UI.Base.SettingForms
{
    partial class PressureSettingFrom
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.StableToleranceItem = new SOLVIZA.Windows.Forms.ucListItem();
            this.StabilityTimeItem = new SOLVIZA.Windows.Forms.ucListItem();
            this.StabilityEnableSwitch = new SOLVIZA.Windows.Forms.ucLabelSwitch();
            this.ResolutionItem = new SOLVIZA.Windows.Forms.ucListComboItem();
            this.PressureTypeItem = new SOLVIZA.Windows.Forms.ucListComboItem();
            this.TareItem = new SOLVIZA.Windows.Forms.ucListItem();
            this.TareEnableSwitch = new SOLVIZA.Windows.Forms.ucLabelSwitch();
            this.ucTitleBar1 = new SOLVIZA.UI.Components.ucTitleBar();
            this.lbtnRate = new SOLVIZA.Windows.Forms.ucListItem();
            this.lbTareUnit = new SOLVIZA.Windows.Forms.ucListItem();
            this.lbMulRange = new SOLVIZA.Windows.Forms.ucListComboItem();
            this.SuspendLayout();
            // 
            // lbMulRange
            // 
            this.lbMulRange.Alignment = SOLVIZA.Windows.Forms.Alignment.Center;
            this.lbMulRange.HeadText = "AutoRange";
            this.lbMulRange.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lbMulRange.HeadTextWidth = 240;
            this.lbMulRange.TailTextColor = System.Drawing.Color.White;
            this.lbMulRange.LocalizableHeadTextKeyword = "AutoRange";
            this.lbMulRange.Location = new System.Drawing.Point(0, 150);
            this.lbMulRange.Name = "PressureTypeItem";
            this.lbMulRange.Size = new System.Drawing.Size(480, 75);
            this.lbMulRange.TabIndex = 2;
            this.lbMulRange.TailImageVisible = true;
            this.lbMulRange.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.PressureTypeItem_OnOptionsSelectedChanged);
            this.lbMulRange.Visible = false;
            // 
            // StableToleranceItem
            // 
            this.StableToleranceItem.HeadText = "Stable_Tolerance";
            this.StableToleranceItem.LocalizableHeadTextKeyword = "Stable_Tolerance";
            this.StableToleranceItem.LocalizableTextKeyword = "Stable_Tolerance";
            this.StableToleranceItem.Location = new System.Drawing.Point(0, 300);
            this.StableToleranceItem.Name = "StableToleranceItem";
            this.StableToleranceItem.Size = new System.Drawing.Size(480, 75);
            this.StableToleranceItem.TabIndex = 4;
            this.StableToleranceItem.Text = "Stable_Tolerance";
            this.StableToleranceItem.Tapped += new System.EventHandler(this.StableToleranceItem_Tapped);
            // 
            // StabilityTimeItem
            // 
            this.StabilityTimeItem.HeadText = "Stable_TimeSeconds";
            this.StabilityTimeItem.LocalizableHeadTextKeyword = "Stable_TimeSeconds";
            this.StabilityTimeItem.LocalizableTextKeyword = "Stable_TimeSeconds";
            this.StabilityTimeItem.Location = new System.Drawing.Point(0, 375);
            this.StabilityTimeItem.Name = "StabilityTimeItem";
            this.StabilityTimeItem.Size = new System.Drawing.Size(480, 75);
            this.StabilityTimeItem.TabIndex = 5;
            this.StabilityTimeItem.Text = "Stable_TimeSeconds";
            this.StabilityTimeItem.Tapped += new System.EventHandler(this.StabilityTimeItem_Tapped);
            // 
            // StabilityEnableSwitch
            // 
            this.StabilityEnableSwitch.BottomBorder = false;
            this.StabilityEnableSwitch.HeadText = "Stable_Enable";
            this.StabilityEnableSwitch.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.StabilityEnableSwitch.IsShowColon = false;
            this.StabilityEnableSwitch.LocalizableHeadTextKeyword = "Stable_Enable";
            this.StabilityEnableSwitch.Location = new System.Drawing.Point(0, 225);
            this.StabilityEnableSwitch.Name = "StabilityEnableSwitch";
            this.StabilityEnableSwitch.OptionsPaddingLeft = 240;
            this.StabilityEnableSwitch.Size = new System.Drawing.Size(480, 75);
            this.StabilityEnableSwitch.SwitchOn = false;
            this.StabilityEnableSwitch.TabIndex = 3;
            this.StabilityEnableSwitch.TopBorder = false;
            this.StabilityEnableSwitch.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.StabilityEnableSwitch_OnOptionsSelectedChanged);
            // 
            // ResolutionItem
            // 
            this.ResolutionItem.Alignment = SOLVIZA.Windows.Forms.Alignment.Center;
            this.ResolutionItem.HeadText = "Resolution";
            this.ResolutionItem.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.ResolutionItem.HeadTextWidth = 240;
            this.ResolutionItem.TailTextColor = System.Drawing.Color.White;
            this.ResolutionItem.LocalizableHeadTextKeyword = "Resolution";
            this.ResolutionItem.LocalizeableOptionsTextKeywords = null;
            this.ResolutionItem.Location = new System.Drawing.Point(0, 0);
            this.ResolutionItem.Name = "ResolutionItem";
            this.ResolutionItem.OptionsTexts = new string[] {
        "4",
        "5",
        "6"};
            this.ResolutionItem.Size = new System.Drawing.Size(480, 75);
            this.ResolutionItem.TabIndex = 1;
            this.ResolutionItem.TailImageVisible = true;
            this.ResolutionItem.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.ResolutionItem_OnOptionsSelectedChanged);
            // 
            // PressureTypeItem
            // 
            this.PressureTypeItem.Alignment = SOLVIZA.Windows.Forms.Alignment.Center;
            this.PressureTypeItem.HeadText = "Model_PressureType";
            this.PressureTypeItem.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.PressureTypeItem.HeadTextWidth = 240;
            this.PressureTypeItem.TailTextColor = System.Drawing.Color.White;
            this.PressureTypeItem.LocalizableHeadTextKeyword = "Model_PressureType";
            this.PressureTypeItem.LocalizeableOptionsTextKeywords = new string[] {
        "Msg_PressureType_Gauge",
        "Msg_PressureType_Absolute"};
            this.PressureTypeItem.Location = new System.Drawing.Point(0, 75);
            this.PressureTypeItem.Name = "PressureTypeItem";
            this.PressureTypeItem.OptionsTexts = new string[] {
        "Msg_PressureType_Gauge",
        "Msg_PressureType_Absolute"};
            this.PressureTypeItem.Size = new System.Drawing.Size(480, 75);
            this.PressureTypeItem.TabIndex = 2;
            this.PressureTypeItem.TailImageVisible = true;
            this.PressureTypeItem.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.PressureTypeItem_OnOptionsSelectedChanged);
            // 
            // TareItem
            // 
            this.TareItem.HeadText = "Tare";
            this.TareItem.LocalizableHeadTextKeyword = "Tare";
            this.TareItem.LocalizableTextKeyword = "Tare";
            this.TareItem.Location = new System.Drawing.Point(0, 525);
            this.TareItem.Name = "TareItem";
            this.TareItem.Size = new System.Drawing.Size(480, 75);
            this.TareItem.TabIndex = 9;
            this.TareItem.Text = "Tare";
            this.TareItem.Tapped += new System.EventHandler(this.TareItem_Tapped);
            // 
            // TareEnableSwitch
            // 
            this.TareEnableSwitch.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.TareEnableSwitch.BottomBorder = false;
            this.TareEnableSwitch.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.TareEnableSwitch.IsShowColon = false;
            this.TareEnableSwitch.LocalizableHeadTextKeyword = "";
            this.TareEnableSwitch.Location = new System.Drawing.Point(0, 450);
            this.TareEnableSwitch.Name = "TareEnableSwitch";
            this.TareEnableSwitch.OptionsPaddingLeft = 240;
            this.TareEnableSwitch.Size = new System.Drawing.Size(480, 75);
            this.TareEnableSwitch.SwitchOn = false;
            this.TareEnableSwitch.TabIndex = 8;
            this.TareEnableSwitch.Text = "ucLabelSwitch1";
            this.TareEnableSwitch.TopBorder = false;
            this.TareEnableSwitch.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.TareEnableSwitch_OnOptionsSelectedChanged);
            // 
            // ucTitleBar1
            // 
            this.ucTitleBar1.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar1.Name = "ucTitleBar1";
            this.ucTitleBar1.Style = SOLVIZA.UI.Components.TitleBarStyle.ReturnTitle;
            this.ucTitleBar1.TabIndex = 0;
            // 
            // lbtnRate
            // 
            this.lbtnRate.LocalizableHeadTextKeyword = "";
            this.lbtnRate.Location = new System.Drawing.Point(0, 150);
            this.lbtnRate.Name = "lbtnRate";
            this.lbtnRate.Size = new System.Drawing.Size(480, 75);
            this.lbtnRate.TabIndex = 10;
            this.lbtnRate.Tapped += new System.EventHandler(this.lbtnRate_Tapped);
            // 
            // lbTareUnit
            // 
            this.lbTareUnit.HeadText = "Tare_Pressure_Unit";
            this.lbTareUnit.LocalizableHeadTextKeyword = "Tare_Pressure_Unit";
            this.lbTareUnit.Location = new System.Drawing.Point(0, 0);
            this.lbTareUnit.Name = "lbTareUnit";
            this.lbTareUnit.Size = new System.Drawing.Size(480, 75);
            this.lbTareUnit.TabIndex = 11;
            this.lbTareUnit.Tapped += new System.EventHandler(this.lbTareUnit_Tapped);
            // 
            // PressureSettingFrom
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucTitleBar1);
            this.Controls.Add(this.ResolutionItem);
            this.Controls.Add(this.PressureTypeItem);
            this.Controls.Add(this.lbtnRate);
            this.Controls.Add(this.TareEnableSwitch);
            this.Controls.Add(this.TareItem);
            this.Controls.Add(this.StableToleranceItem);
            this.Controls.Add(this.StabilityTimeItem);
            this.Controls.Add(this.StabilityEnableSwitch);
            this.Controls.Add(this.lbTareUnit);
            this.Controls.Add(this.lbMulRange);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "PressureSettingFrom";
            this.Text = "PressureSetting";
            this.ResumeLayout(false);

        }

        #endregion

        SOLVIZA.UI.Components.ucTitleBar ucTitleBar1;
        SOLVIZA.Windows.Forms.ucListItem StableToleranceItem;
        SOLVIZA.Windows.Forms.ucListItem StabilityTimeItem;
        SOLVIZA.Windows.Forms.ucLabelSwitch StabilityEnableSwitch;
        protected SOLVIZA.Windows.Forms.ucListComboItem ResolutionItem;
        SOLVIZA.Windows.Forms.ucListComboItem PressureTypeItem;
        SOLVIZA.Windows.Forms.ucListItem TareItem;
        SOLVIZA.Windows.Forms.ucLabelSwitch TareEnableSwitch;
        SOLVIZA.Windows.Forms.ucListItem lbtnRate;
        SOLVIZA.Windows.Forms.ucFlipTabControl fliptabControl = null;
        SOLVIZA.Windows.Forms.ucFlipTabPage page = null;
        SOLVIZA.Windows.Forms.ucListItem lbTareUnit;
        int Max = 0;
        SOLVIZA.Windows.Forms.ucListComboItem lbMulRange;
    }
}
