namespace SOLVIZA.UI.Base.SettingForms
{
    public partial class ESPulseSettingForm
    {
        private System.ComponentModel.IContainer components = null;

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
            this.AmplitudeItem = new SOLVIZA.Windows.Forms.ucListItem();
            this.FrequencyItem = new SOLVIZA.Windows.Forms.ucListItem();
            this.ucTitleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.liWave = new SOLVIZA.Windows.Forms.ucListComboItem();
            this.IsRisingEdgeOptionsItem = new SOLVIZA.Windows.Forms.ucListComboItem();
            this.SuspendLayout();
            // 
            // AmplitudeItem
            // 
            this.AmplitudeItem.LocalizableHeadTextKeyword = "Amplitude";
            this.AmplitudeItem.Location = new System.Drawing.Point(0, 120);
            this.AmplitudeItem.Name = "AmplitudeItem";
            this.AmplitudeItem.Size = new System.Drawing.Size(480, 75);
            this.AmplitudeItem.TabIndex = 1;
            this.AmplitudeItem.Text = "ucListItem1";
            // 
            // liWave
            // 
            liWave.Location = new System.Drawing.Point(0, 270);
            liWave.Size = new System.Drawing.Size(480, 75);
            this.liWave.LocalizableHeadTextKeyword = "WaveShape";
            this.liWave.LocalizeableOptionsTextKeywords = new string[] { "SquareWave", "Sine" };
            this.liWave.Visible = false;
            this.liWave.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.VCenter;
            this.liWave.Alignment = SOLVIZA.Windows.Forms.Alignment.Center;
            this.liWave.TailTextColor = System.Drawing.Color.White;
            this.liWave.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.liWave_OnOptionsSelectedChanged);
            // 
            // FrequencyItem
            // 
            this.FrequencyItem.LocalizableHeadTextKeyword = "Applications_PowerQuality_Frequency";
            this.FrequencyItem.Location = new System.Drawing.Point(0, 195);
            this.FrequencyItem.Name = "FrequencyItem";
            this.FrequencyItem.Size = new System.Drawing.Size(480, 75);
            this.FrequencyItem.TabIndex = 2;
            this.FrequencyItem.Text = "ucListItem2";
            // 
            // ucTitleBar
            // 
            this.ucTitleBar.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar.Name = "ucTitleBar";
            this.ucTitleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Title;
            this.ucTitleBar.TabIndex = 0;
            // 
            // IsRisingEdgeOptionsItem
            // 
            this.IsRisingEdgeOptionsItem.HeadText = "CountAlong";
            this.IsRisingEdgeOptionsItem.LocalizableHeadTextKeyword = "TriggerEdgeOut";
            this.IsRisingEdgeOptionsItem.LocalizeableOptionsTextKeywords = new string[] { 
        "RisingEdge", 
        "FallingEdge"};
            this.IsRisingEdgeOptionsItem.Location = new System.Drawing.Point(0, 120);
            this.IsRisingEdgeOptionsItem.Name = "IsRisingEdgeOptionsItem";
            this.IsRisingEdgeOptionsItem.OptionsTexts = new string[] { 
        "RisingEdge", 
        "FallingEdge"};
            this.IsRisingEdgeOptionsItem.Size = new System.Drawing.Size(480, 75);
            this.IsRisingEdgeOptionsItem.TabIndex = 1;
            this.IsRisingEdgeOptionsItem.HeadTextWidth = 240;
            this.IsRisingEdgeOptionsItem.Alignment = SOLVIZA.Windows.Forms.Alignment.Center;
            this.IsRisingEdgeOptionsItem.TailTextColor = System.Drawing.Color.White;
            this.IsRisingEdgeOptionsItem.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.VCenter;
            this.IsRisingEdgeOptionsItem.Text = "ucListOptionsItem1";
            this.IsRisingEdgeOptionsItem.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.IsRisingEdgeOptionsItem_OnOptionsSelectedChanged);
            // 
            // ESPulseSettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.FrequencyItem);
            this.Controls.Add(this.AmplitudeItem);
            this.Controls.Add(this.ucTitleBar);
            this.Controls.Add(this.IsRisingEdgeOptionsItem);
            this.Controls.Add(this.liWave);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ESPulseSettingForm";
            this.Text = "ESPluse";
            this.ResumeLayout(false);

        }

        #endregion

        private SOLVIZA.UI.Components.ucTitleBar ucTitleBar;
        private SOLVIZA.Windows.Forms.ucListItem AmplitudeItem;
        private SOLVIZA.Windows.Forms.ucListItem FrequencyItem;
        private SOLVIZA.Windows.Forms.ucListComboItem liWave;
        private SOLVIZA.Windows.Forms.ucListComboItem IsRisingEdgeOptionsItem;
    }
}
