/*
 * Lists channels as a column of tappable radio buttons in a scrolling panel under a title bar, one
 * button per channel, with the channel kept in the button's Tag. Tapping a button stores that
 * channel and sets DialogResult to OK, so the caller reads SelectedChannel once the dialog
 * returns.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using SOLVIZA.Module.Base;
using XmasCE.Application.Core;
using SOLVIZA.Module.Pressure;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Module.BaseChannels;
using XmasCE.Conversion;
using SOLVIZA.Module.Common;
using XmasCE.Formulae;

namespace SOLVIZA.UI.Fieldbus.FieldbusUI.MethodUI
{
    public class ChannelSelectionForm : ucForm
    {
        /// <summary>
        /// Horizontal inset on both sides of each button, so each button is the form width minus 10
        /// pixels wide.
        /// </summary>
        private int _Margin = 5;
        /// <summary>
        /// Stays null until a button is tapped, so a dialog closed any other way reports no
        /// channel.
        /// </summary>
        IChannel _SelectedChannel = null;
        #region Constructor
        /// <summary>
        /// A null array leaves the panel empty; otherwise each channel's RangeText becomes its
        /// button label.
        /// </summary>
        public ChannelSelectionForm(BaseChannel[] channels)
        {
            InitializeComponent();

            this.SuspendLayout();
            int itemMargin = 5;
            int i = 0;
            if (channels != null)
            {
                foreach (BaseChannel channel in channels)
                {
                    ucRadioButton btnItem = new ucRadioButton();
                    btnItem.SetSelectedFeatures(i, 0);
                    // Rows are 75 pixels tall with a 5 pixel gap, so i = 0, 1, 2 give y = 5, 85,
                    // 165; the post-increment advances i for the next button.
                    btnItem.Location = new Point(_Margin, 5 + (itemMargin + 75) * i++);
                    btnItem.Size = new Size(this.Width - _Margin * 2, 75);
                    btnItem.Tapped += btnItem_Click;

                    btnItem.Image = channel.ActiveImage;
                    btnItem.ActiveImage = channel.Image;
                    btnItem.Text = channel.RangeText;
                    btnItem.Tag = channel;

                    btnItem.TextImageRelationStyle = TextImageRelationStyle.ImageAfterText;
                    // Setting Parent adds the button to panelChannels, whose AutoScroll lets the
                    // list run past the panel's 680 pixel height.
                    btnItem.Parent = panelChannels;
                }
           
            }
            this.ResumeLayout();
        }


        /// <summary>
        /// Labels each pressure module with its inner range as formatted by TPressureRange, in
        /// tighter 55 pixel rows.
        /// </summary>
        public ChannelSelectionForm(PressureUnit unit, PressureType pType, params PressureModule[] channels)
        {
            InitializeComponent();

            this.SuspendLayout();
            int itemMargin = 5;
            int i = 0;
            foreach (PressureModule channel in channels)
            {
                ucRadioButton btnItem = new ucRadioButton();
                btnItem.SetSelectedFeatures(i, 0);
                // Rows step by 60 pixels, so i = 0, 1, 2 give y = 5, 65, 125, leaving 5 pixels
                // between the 55 pixel buttons.
                btnItem.Location = new Point(_Margin, itemMargin + 60 * i++);
                btnItem.Size = new Size(this.Width - _Margin * 2, 55);
                btnItem.Tapped += btnItem_Click;

                btnItem.Image = channel.ActiveImage;
                btnItem.ActiveImage = channel.Image;

                TPressureRange pr = new TPressureRange(channel.InnerRange);

                btnItem.Text = pr.ToString();

                btnItem.Tag = channel;

                btnItem.TextImageRelationStyle = TextImageRelationStyle.ImageAfterText;
                btnItem.Parent = panelChannels;
            }
            this.ResumeLayout();
        }
        #endregion

        public IChannel SelectedChannel
        {
            get
            {
                return _SelectedChannel;
            }
        }

        private void btnItem_Click(object sender, EventArgs e)
        {
            ucRadioButton btn = sender as ucRadioButton;
            if (btn != null)
            {
                // A Tag that is not an IChannel still closes the dialog with OK but leaves
                // SelectedChannel null.
                this._SelectedChannel = btn.Tag as IChannel;
                this.DialogResult = DialogResult.OK;
            }
        }

        #region "Dispose "

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion "Dispose "

        #region "InitializeComponent"
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.panelChannels = new SOLVIZA.Windows.Forms.ucPanel();
            this.SuspendLayout();
            //
            // panelChannels
            //
            this.panelChannels.AutoScroll = true;
            this.panelChannels.Location = new System.Drawing.Point(0, 120);
            this.panelChannels.Name = "panelChannels";
            this.panelChannels.Size = new System.Drawing.Size(480, 680);
            //
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.OnlyTitle;
            this.titleBar.Title = SOLVIZA.Resources.StringsManager.GetString("HART_Sensor_Trim_PressureModule_Selection");
            this.titleBar.TabIndex = 0;

            // 
            // ChannelSelectionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;

            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.panelChannels);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ChannelSelectionForm";
            this.Text = "ChannelSelectionForm";
           
            this.ResumeLayout(false);

        }
        #endregion

        #region "Variable Instantiation"
        private System.ComponentModel.IContainer components = null;
        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private ucPanel panelChannels;

        #endregion "Variable Instantiation"
    }
}
