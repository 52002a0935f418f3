using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.Components.Components
{
    partial class ucJog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnTrimUp = new SOLVIZA.Windows.Forms.ucButton();
            this.btnTrimDown = new SOLVIZA.Windows.Forms.ucButton();
            this.SuspendLayout();
            // 
            // btnTrimUp
            // 
            this.btnTrimUp.Location = new System.Drawing.Point(5, 10);
            this.btnTrimUp.Name = "btnTrimUp";
            this.btnTrimUp.Size = new System.Drawing.Size(55, 55);
            this.btnTrimUp.TabIndex = 0;
            this.btnTrimUp.TextHeight = 50;
            this.btnTrimUp.TransParent = true;
            this.btnTrimUp.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnTrimUp_MouseDown);
            this.btnTrimUp.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnTrim_MouseUp);
            // 
            // btnTrimDown
            // 
            this.btnTrimDown.Location = new System.Drawing.Point(5, 95);
            this.btnTrimDown.Name = "btnTrimDown";
            this.btnTrimDown.Size = new System.Drawing.Size(55, 55);
            this.btnTrimDown.TabIndex = 0;
            this.btnTrimDown.TextHeight = 50;
            this.btnTrimDown.TransParent = true;
            this.btnTrimDown.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnTrimDown_MouseDown);
            this.btnTrimDown.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnTrim_MouseUp);
            // 
            // ucJog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.btnTrimDown);
            this.Controls.Add(this.btnTrimUp);
            this.Name = "ucJog";
            this.Size = new System.Drawing.Size(65, 160);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
