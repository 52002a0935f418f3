/*
 * Shows a full-screen list of channels as tappable radio buttons and reports which one was tapped.
 * Each constructor builds one ucRadioButton per channel inside panelChannels, stores the channel
 * object in the button's Tag and routes every button's Tapped event to btnItem_Click. That handler
 * copies the Tag into _SelectedChannel and sets DialogResult to OK. A caller therefore shows the
 * form modally and reads SelectedChannel afterwards, which stays null if no button was tapped.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using XmasCE.Application.Core;

using SOLVIZA.Resources;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Common;

using SOLVIZA.Module.Pressure;

using SOLVIZA.UI.Base;
using SOLVIZA.UI.Components;

using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.HART.Components
{
    public class ChannelSelectionForm :  ucForm
    {
        private ucTitleBar titleBar;

        private ucPanel panelChannels;
        

        /// <summary>
        /// Inset in pixels, used as the buttons' left and top offset and, doubled, as the space
        /// taken off their width.
        /// </summary>
        private int _Margin = 5;
        /// <summary>
        /// Set only by btnItem_Click, so it remains null until a button is tapped.
        /// </summary>
        private IChannel _SelectedChannel = null;


        public IChannel SelectedChannel
        {
            get
            {
                return _SelectedChannel;
            }
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent must run first because the buttons are parented to panelChannels and
        /// sized from this.Width, both of which it sets up. A null array gives a form with an empty
        /// panel.
        /// </summary>
        public ChannelSelectionForm(BaseChannel[] channels)
        {
            InitializeComponent();

            this.SuspendLayout();

            int radioY = _Margin;

            int itemIndex = 0;
            if (channels != null)
            {
                foreach (BaseChannel channel in channels)
                {
                    ucRadioButton radioBox = new ucRadioButton();
                    radioBox.SetSelectedFeatures(itemIndex, 0);

                    // Rows are 80 pixels apart because _Margin and radioY are both 5, so the top
                    // is 5 + 80 * index. The first three 75-pixel buttons start at 5, 85 and 165,
                    // leaving a 5-pixel gap between them. itemIndex is incremented after use.
                    radioBox.Location = new Point(_Margin, _Margin + (radioY + 75) * itemIndex++);
                    radioBox.Size = new Size(this.Width - _Margin * 2, 75);
                    radioBox.Tapped += new EventHandler(btnItem_Click);

                    radioBox.Image = channel.ActiveImage;
                    radioBox.ActiveImage = channel.Image;
                    // Uses channel.RangeText as the label, whereas the pressure-module constructor
                    // formats its range through TPressureRange.
                    radioBox.Text = channel.RangeText;
                    radioBox.Tag = channel;

                    radioBox.TextImageRelationStyle = TextImageRelationStyle.ImageAtLeft;

                    radioBox.Parent = this.panelChannels;
                }
            }
            this.ResumeLayout();
        }

        /// <summary>
        /// Builds the list for pressure modules; this constructor does not read the unit or
        /// pressure type arguments.
        /// </summary>
        public ChannelSelectionForm(PressureUnit unit, PressureType pType, params PressureModule[] channels)
        {
            InitializeComponent();

            this.SuspendLayout();

            int radioY = _Margin;

            int itemIndex = 0;
            foreach (PressureModule channel in channels)
            {
                ucRadioButton radioBox = new ucRadioButton();
                radioBox.SetSelectedFeatures(itemIndex, 0);

                // Uses a 60-pixel step with 55-pixel buttons, so tops fall at 5, 65 and 125.
                radioBox.Location = new Point(_Margin, radioY + 60 * itemIndex++);
                radioBox.Size = new Size(this.Width - _Margin * 2, 55);
                radioBox.Tapped += new EventHandler(btnItem_Click);

                radioBox.Image = channel.ActiveImage;
                radioBox.ActiveImage = channel.Image;

                // Wraps the module's InnerRange so that its ToString supplies the button label.
                TPressureRange rg = new TPressureRange(channel.InnerRange);

                radioBox.Text = rg.ToString();
                radioBox.Tag = channel;

                radioBox.TextImageRelationStyle = TextImageRelationStyle.ImageAtLeft;

                radioBox.Parent = this.panelChannels;
            }

            this.ResumeLayout();

        }

        /// <summary>
        /// Ignores senders that are not a ucRadioButton. The as-cast leaves _SelectedChannel null
        /// if the Tag does not implement IChannel, yet DialogResult is still set to OK.
        /// </summary>
        private void btnItem_Click(object sender, EventArgs e)
        {
            ucRadioButton t = sender as ucRadioButton;
            if (t !=null)
            {
                _SelectedChannel = t.Tag as IChannel;
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.panelChannels = new SOLVIZA.Windows.Forms.ucPanel();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Localizable;
            this.titleBar.Title = StringsManager.GetString("HART_Sensor_Trim_PressureModule_Selection");
            this.titleBar.TabIndex = 0;

            // 
            // panelChannels
            // 
            this.panelChannels.AutoScroll = true;
            this.panelChannels.Location = new System.Drawing.Point(0, 120);
            this.panelChannels.Name = "panelChannels";
            this.panelChannels.Size = new System.Drawing.Size(480, 680);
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
    }
}
