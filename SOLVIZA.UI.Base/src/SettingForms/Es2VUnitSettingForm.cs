/*
 * A dialog lets the user choose whether an ESVUnitConfig uses V or mV. The constructor only reads
 * the passed config to preselect the list entry and does not store it, so Config stays unset until
 * the title bar's right button is tapped; that handler builds a fresh config from the selection
 * and sets DialogResult to OK, after which callers read Config.
 */
namespace SOLVIZA.UI.Base.SettingForms
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;

    using SOLVIZA.Module.ChannelConfigs;
    using SOLVIZA.Resources;
    using SOLVIZA.Windows.Forms;
    using SOLVIZA.UI.Components;
    using SOLVIZA.Module.Functions;
    using XmasCE.Application.Core;
    using System.ComponentModel;

    public partial class Es2VUnitSettingForm : ucForm
    { 

        private ESVUnitConfig _config;
        public ESVUnitConfig Config { get => _config; set => _config = value; }

        public Es2VUnitSettingForm(ESVUnitConfig config)
        {
            InitializeComponent();
            titleBar.Title = StringsManager.GetString("Setup");
            titleBar.RightButton.Tapped += new EventHandler(RightButton_Tapped);
            // Option 0 is V and 1 is mV, matching OptionsTexts; any unit other than V opens on mV.
            liUnit.SelectedIndex = config.Unit == ElectricUnit.V ? 0 : 1;
        }

        private void RightButton_Tapped(object sender, EventArgs e)
        { 
            // Config is assigned only here, so it changes only when OK is tapped; a dismissed
            // dialog leaves it as it was.
            Config = new ESVUnitConfig(liUnit.SelectedIndex == 0 ? ElectricUnit.V : ElectricUnit.mV);
            // The OK result tells the caller that Config now holds the chosen unit.
            this.DialogResult = DialogResult.OK;
        }

        #region   Dispose 
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent here never assigns components, so the null check guards this
            // dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion   Dispose 
        #region Component Designer generated code

        /// <summary>
        /// The title bar is 70 high at y 50, so it ends at 50 + 70 = 120, exactly where the unit
        /// list starts.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.titleBar.Size = new Size(480, 70);
            this.titleBar.Location = new Point(0, 50);
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.OkEsc;
            
            this.liUnit = new SOLVIZA.Windows.Forms.ucListComboItem();
            this.liUnit.HeadText = "Settings_HeadCorrection_Unit";
            this.liUnit.LocalizableHeadTextKeyword = "Settings_HeadCorrection_Unit";
            this.liUnit.LocalizeableOptionsTextKeywords = new string[] { "V", "mV" };

            this.liUnit.Location = new Point(0, 120);
            this.liUnit.OptionsTexts = new string[] { "V", "mV" };
            this.liUnit.Size = new Size(480, 75);
            this.liUnit.TabIndex = 1;

            this.liUnit.HeadTextWidth = 240;
            this.liUnit.Alignment = Alignment.Center_VCenter;
            this.liUnit.TailTextColor = Color.White;
            this.liUnit.HeadTextAlignment = Alignment.MiddleLeft_VCenter_Indent;


            //--------------------------------------------------
            //Make ucForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "EsSmallSpanVSettingForm";
            this.Text = "EsSmallSpanVSettingForm";
            //--------------------------------------------------
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.liUnit); 
            this.ResumeLayout(false);
          
        }


        #endregion

    }
}
