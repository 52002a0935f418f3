/*
 * Shows one switch as a 480 by 68 strip of four bordered labels side by side: a number, an on/off
 * image, a value text and a time text. Each public property writes straight into its label and
 * repaints. Value and DateTime keep no field, so their labels' texts hold them, while IsOn and
 * Number also store a field for the getter.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;

namespace SOLVIZA.UI.Components.Components
{
    public class ucSwitchInfo : ucUserControl
    {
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
            this.Numberlbl = new SOLVIZA.Windows.Forms.ucLabel();
            this.Imagelbl = new SOLVIZA.Windows.Forms.ucLabel();
            this.Valuelbl = new SOLVIZA.Windows.Forms.ucLabel();
            this.Timelbl = new SOLVIZA.Windows.Forms.ucLabel();
            this.SuspendLayout();
            // 
            // Numberlbl
            // 
            this.Numberlbl.AutoAdjustmentFont = true;
            this.Numberlbl.BackColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this.Numberlbl.Border = true;
            this.Numberlbl.BorderColor = System.Drawing.Color.FromArgb(17, 23, 59);
            this.Numberlbl.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.Numberlbl.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.Numberlbl.Location = new System.Drawing.Point(0, 0);
            this.Numberlbl.Name = "Numberlbl";
            this.Numberlbl.Size = new System.Drawing.Size(70, 68);
            this.Numberlbl.TabIndex = 0;
            this.Numberlbl.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Vertical;
            // 
            // Imagelbl
            // 
            this.Imagelbl.AutoAdjustmentFont = true;
            this.Imagelbl.BackColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this.Imagelbl.Border = true;
            this.Imagelbl.BorderColor = System.Drawing.Color.FromArgb(17, 23, 59);
            this.Imagelbl.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.Imagelbl.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.Imagelbl.Location = new System.Drawing.Point(70, 0);
            this.Imagelbl.Name = "Imagelbl";
            this.Imagelbl.Size = new System.Drawing.Size(70, 68);
            this.Imagelbl.TabIndex = 1;
            this.Imagelbl.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Vertical;
            // 
            // Valuelbl
            // 
            this.Valuelbl.AutoAdjustmentFont = true;
            this.Valuelbl.BackColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this.Valuelbl.Border = true;
            this.Valuelbl.BorderColor = System.Drawing.Color.FromArgb(17, 23, 59);
            this.Valuelbl.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.Valuelbl.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.Valuelbl.Location = new System.Drawing.Point(140, 0);
            this.Valuelbl.Name = "Valuelbl";
            this.Valuelbl.Size = new System.Drawing.Size(200, 68);
            this.Valuelbl.TabIndex = 2;
            this.Valuelbl.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Vertical;
            // 
            // Timelbl
            // 
            this.Timelbl.AutoAdjustmentFont = true;
            this.Timelbl.BackColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this.Timelbl.Border = true;
            this.Timelbl.BorderColor = System.Drawing.Color.FromArgb(17, 23, 59);
            this.Timelbl.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.Timelbl.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.Timelbl.Location = new System.Drawing.Point(340, 0);
            this.Timelbl.Name = "Timelbl";
            this.Timelbl.Size = new System.Drawing.Size(140, 68);
            this.Timelbl.TabIndex = 3;
            this.Timelbl.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Vertical;
            // 
            // ucSwitchInfo 
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.Timelbl);
            this.Controls.Add(this.Valuelbl);
            this.Controls.Add(this.Imagelbl);
            this.Controls.Add(this.Numberlbl);
            this.Name = "ucSwitchInfo";
            this.Size = new System.Drawing.Size(480, 68);
            this.ResumeLayout(false);
        }

        #endregion

        private SOLVIZA.Windows.Forms.ucLabel Numberlbl;
        private SOLVIZA.Windows.Forms.ucLabel Imagelbl;
        private SOLVIZA.Windows.Forms.ucLabel Valuelbl;
        private SOLVIZA.Windows.Forms.ucLabel Timelbl;
        
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Both images are read once per instance when it is created; IsOn only switches which one
        /// the image label shows.
        /// </summary>
        private Image switchOn = ImagesManager.MainScreen.SwitchOpenAction;
        private Image switchOff = ImagesManager.MainScreen.SwitchClosedAction;
        private bool isOn;              // 按键是否打开
        private int number;             // 按键编号
        private System.Drawing.Font font;


        public bool IsOn
        {
            get { return isOn; }
            // Until this is first set, the image label shows no image, since InitializeComponent
            // assigns none.
            set
            {
                isOn = value;
                Imagelbl.Image = isOn ? switchOn : switchOff;
                this.Refresh();
            }
        }

        public int Number
        {
            get { return number; }
            set
            {
                number = value;
                Numberlbl.Text = value.ToString();
                this.Refresh();
            }
        }

        public string Value
        {
            get { return Valuelbl.Text; }
            set
            {
                Valuelbl.Text = value;
                this.Refresh();
            }
        }

        public string DateTime
        {
            get { return Timelbl.Text; }
            set
            {
                Timelbl.Text = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// The setter pushes the font into all four labels but leaves the base control's own font
        /// untouched, and the getter returns only the value stored here.
        /// </summary>
        public override  Font Font
        {
            get
            {
                return font;
            }
            set
            {
                font = value;
                Numberlbl.Font = value;
                Imagelbl.Font = value;
                Valuelbl.Font = value;
                Timelbl.Font = value;
            }
        }

        public ucSwitchInfo()
        {
            // This call is required by the Windows.Forms Form Designer.
            InitializeComponent();
        }
    }
}
