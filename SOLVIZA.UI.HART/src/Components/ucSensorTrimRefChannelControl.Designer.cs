using System;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Components.Components;

namespace SOLVIZA.UI.HART.Components
{
    partial class ucSensorTrimRefChannelControl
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

        private void InitializeComponent()
        {
            this.lblValue = new SOLVIZA.Windows.Forms.ucNumericLabel();
            this.lblRange = new SOLVIZA.Windows.Forms.ucLabel();
            this.lblUnit = new SOLVIZA.Windows.Forms.ucLabel();
            this.btnMenu = new SOLVIZA.Windows.Forms.ucButton();
            this.additionalValueBar = new SOLVIZA.UI.Components.Components.ucStatistic();
            this.SuspendLayout();
            // 
            // lblValue
            // 
            this.lblValue.Alignment = Alignment.BottomRight;
            this.lblValue.IsDefaultColorKey = false;
            this.lblValue.Location = new System.Drawing.Point(0, 75);
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new System.Drawing.Size(420, 130);
            this.lblValue.TabIndex = 16;
            this.lblValue.Text = "------";
            this.lblValue.TextImageRelationStyle = TextImageRelationStyle.Overlay;
            this.lblValue.TouchEnabled = false;
            // 
            // lblRange
            // 
            this.lblRange.Alignment = Alignment.MiddleLeft;
            this.lblRange.IsDefaultColorKey = false;
            this.lblRange.Location = new System.Drawing.Point(2, 2);
            this.lblRange.Name = "lblRange";
            this.lblRange.Size = new System.Drawing.Size(300, 50);
            this.lblRange.TabIndex = 34;
            this.lblRange.Text = "------";
            this.lblRange.TextImageRelationStyle = TextImageRelationStyle.ImageBeforeText;
            this.lblRange.TouchEnabled = false;
            // 
            // lblUnit
            // 
            this.lblUnit.Alignment = Alignment.MiddleLeft;
            this.lblUnit.IsDefaultColorKey = false;
            this.lblUnit.Location = new System.Drawing.Point(308, 2);
            this.lblUnit.Name = "lblUnit";
            this.lblUnit.Size = new System.Drawing.Size(172, 50);
            this.lblUnit.TabIndex = 35;
            this.lblUnit.TextImageRelationStyle = TextImageRelationStyle.Overlay;
            this.lblUnit.TouchEnabled = false;
            // 
            // btnMenu
            // 
            this.btnMenu.CancelSelectedColor = false;
            this.btnMenu.Location = new System.Drawing.Point(420, 2);
            this.btnMenu.Name = "btnMenu";
            this.btnMenu.Size = new System.Drawing.Size(50, 50);
            this.btnMenu.TabIndex = 2;
            this.btnMenu.TextHeight = 50;
            this.btnMenu.TransParent = true;
            this.btnMenu.Visible = false;
            this.btnMenu.Tapped += new System.EventHandler(this.btnMenu_Tapped);
            // 
            // additionalValueBar
            // 
            this.additionalValueBar.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.additionalValueBar.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.additionalValueBar.Location = new System.Drawing.Point(0, 190);
            this.additionalValueBar.Name = "additionalValueBar";
            this.additionalValueBar.Size = new System.Drawing.Size(480, 50);
            this.additionalValueBar.TabIndex = 37;
            this.additionalValueBar.Visible = false;
            // 
            // ucSensorTrimRefChannelControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.additionalValueBar);
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.lblRange);
            this.Controls.Add(this.lblUnit);
            this.Controls.Add(this.btnMenu);
            this.Name = "ucSensorTrimRefChannelControl";
            this.Size = new System.Drawing.Size(480, 280);
            this.ResumeLayout(false);
        }

        protected SOLVIZA.Windows.Forms.ucNumericLabel lblValue;
        private SOLVIZA.Windows.Forms.ucLabel lblRange;
        private SOLVIZA.Windows.Forms.ucLabel lblUnit;
        private SOLVIZA.Windows.Forms.ucButton btnMenu;
        private SOLVIZA.UI.Components.Components.ucStatistic additionalValueBar;
    }
}
