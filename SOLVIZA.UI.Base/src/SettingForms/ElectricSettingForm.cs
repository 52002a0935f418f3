/*
 * Loads an ElectricMChannel's decimal count and filter threshold into the form. The user changes
 * them through a five-option resolution list and a numeric input dialog, and the results are kept
 * in the Decimals and FilterSignal properties. The constructor reads the channel once. After that,
 * the two tap handlers and the list's change event update only the properties and the displayed
 * text. Tapping the title bar's right button sets the dialog result to OK.
 */
using System;
using SOLVIZA.Core;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.Base.SettingForms
{
    /// <summary>
    /// Edits the resolution (decimal places) and filter threshold of an ElectricMChannel. The
    /// edited values are only held in Decimals and FilterSignal; nothing here writes them to the
    /// channel.
    /// </summary>
    public class ElectricSettingForm : ucForm
    {
        #region 构造函数

        /// <summary>
        /// Kept for the filter dialog, which reads the upper range value, the stored decimals and
        /// the range name from it when tapped.
        /// </summary>
        BaseChannel channel = null;

        public ElectricSettingForm(BaseChannel channel)
        {
            InitializeComponent();
            this.channel = channel;
            ucTitleBar.Title = StringsManager.GetString("Setup");
            // The right button can be wired only after InitializeComponent has created the title
            // bar; the list's change handler is wired inside InitializeComponent itself.
            ucTitleBar.RightButton.Tapped += new EventHandler(RightButton_Tapped);
            // The channel must be an ElectricMChannel. The option index equals the number of
            // decimals, e.g. 2 selects "0.01", so only 0 to 4 match an option.
            this.Decimals = (this.channel as ElectricMChannel).Decimals;
            ResolutionItem.SelectedIndex = this.Decimals;

            this.FilterSignal = (this.channel as ElectricMChannel).FilterSignal;
            // The threshold uses default double formatting and is not rounded to Decimals; for
            // example, 2.5 with unit name mA shows as "2.5 mA".
            lbfilterSignal.TailText = string.Format("{0} {1}", this.FilterSignal, this.channel.InnerRange.UnitName);
        }

        #endregion 构造函数

        #region 属性

        /// <summary>
        /// Plain stored value with no range check; the constructor and the resolution list set it.
        /// </summary>
        public int Decimals
        {
            get { return _decimals; }
            set { _decimals = value; }
        }

        /// <summary>
        /// Plain stored value; it changes only when the numeric dialog closes with OK.
        /// </summary>
        public double FilterSignal
        {
            get { return _filterSignal; }
            set { _filterSignal = value; }
        }
        #endregion 属性

        #region 方法

        #region InitializeComponent：设计器支持

        private void InitializeComponent()
        {
            this.ResolutionItem = new SOLVIZA.Windows.Forms.ucListComboItem();
            this.ucTitleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.lbfilterSignal = new SOLVIZA.Windows.Forms.ucListItem();
            this.SuspendLayout();
            // 
            // ucTitleBar
            // 
            this.ucTitleBar.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar.Name = "ucTitleBar";
            this.ucTitleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.RightText;
            this.ucTitleBar.TabIndex = 0;
            // 
            // ResolutionItem
            // 
            this.ResolutionItem.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleRight;
            this.ResolutionItem.HeadText = "Resolution";
            this.ResolutionItem.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.ResolutionItem.HeadTextWidth = 240;
            this.ResolutionItem.TailTextColor = System.Drawing.Color.White;
            this.ResolutionItem.LocalizableHeadTextKeyword = "Resolution";
            this.ResolutionItem.LocalizeableOptionsTextKeywords = null;
            this.ResolutionItem.Location = new System.Drawing.Point(0, 120);
            this.ResolutionItem.Name = "ResolutionItem";
            this.ResolutionItem.OptionsTexts = new string[] {
                "0",
                "0.1",
                "0.01",
                "0.001",
                "0.0001"};
            this.ResolutionItem.Size = new System.Drawing.Size(480, 75);
            this.ResolutionItem.TabIndex = 1;
            this.ResolutionItem.TailImageVisible = true;
            this.ResolutionItem.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.ResolutionItem_OnOptionsSelectedChanged);
            // 
            // lbfilterSignal
            // 
            this.lbfilterSignal.LocalizableHeadTextKeyword = "Setting_FilterSignal";
            this.lbfilterSignal.HeadText = "Setting_FilterSignal";
            this.lbfilterSignal.Location = new System.Drawing.Point(0, 195);
            this.lbfilterSignal.Name = "lbfilterSignal";
            this.lbfilterSignal.Size = new System.Drawing.Size(480, 75);
            this.lbfilterSignal.TabIndex = 10;
            this.lbfilterSignal.Tapped += new System.EventHandler(this.lbfilterSignal_Tapped);
            // 
            // ElectricSettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucTitleBar);
            this.Controls.Add(this.ResolutionItem);
            this.Controls.Add(this.lbfilterSignal);
            this.Name = "ElectricSettingForm";
            this.Text = "ElectricSettingForm";
            this.ResumeLayout(false);

        }

        #endregion InitializeComponent：设计器支持

        #region （事件响应）RightButton_Tapped：点击右边图标，退出

        private void RightButton_Tapped(object sender, EventArgs e)
        {
            // For a form shown with ShowDialog, setting DialogResult closes it; the edited values
            // stay readable in the properties afterwards.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }
        #endregion （事件响应）RightButton_Tapped：点击右边图标，退出

        #region （事件响应）lbfilterSignal_Tapped：设置干扰信号

        private void lbfilterSignal_Tapped(object sender, EventArgs e)
        {
            // Input is limited to 0 … URV and uses the channel's stored decimals, not the value
            // picked on this form.
            using (NewNumericBox numberBox = new NewNumericBox(0, channel.URV, channel.Decimals, channel.InnerRange.Name))
            {
                numberBox.Title = StringsManager.GetString("Setting_FilterSignal");
                numberBox.Style = TextStyle.IntAndDecimal;
                numberBox.Value = this.FilterSignal;

                // Cancelling leaves FilterSignal and the displayed text unchanged; the using block
                // disposes the dialog either way.
                if (numberBox.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    FilterSignal = numberBox.Value;
                    lbfilterSignal.TailText = string.Format("{0} {1}", FilterSignal, channel.InnerRange.UnitName);
                }
            }
        }

        #endregion （事件响应）lbfilterSignal_Tapped：设置干扰信号

        #region ResolutionItem_OnOptionsSelectedChanged:选择精度

        private void ResolutionItem_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            // The index is the decimal count, e.g. index 3 means "0.001".
            Decimals = ResolutionItem.SelectedIndex;
        }
        #endregion ResolutionItem_OnOptionsSelectedChanged:选择精度

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // base.Dispose also disposes the child controls added in InitializeComponent.
            base.Dispose(disposing);
        }
        #endregion 方法

        #region 字段

        private System.ComponentModel.IContainer components = null;
        private ucTitleBar ucTitleBar;
        protected ucListComboItem ResolutionItem;
        private ucListItem lbfilterSignal;
        private int _decimals;
        private double _filterSignal;
        #endregion 字段
    }
}
