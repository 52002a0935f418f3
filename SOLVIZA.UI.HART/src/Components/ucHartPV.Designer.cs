using SOLVIZA.Windows.Forms;
namespace SOLVIZA.UI.HART.Components
{
    partial class ucHartPV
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblValue = new SOLVIZA.Windows.Forms.ucNumericLabel();
            this.lblUnit = new SOLVIZA.Windows.Forms.ucLabel();
            this.btnRange = new SOLVIZA.Windows.Forms.ucLabel();
            this.SuspendLayout();
            // 
            // lblValue
            // 
            this.lblValue.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleRight;
            this.lblValue.Location = new System.Drawing.Point(130, 98);
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new System.Drawing.Size(400, 120);
            this.lblValue.TabIndex = 5;
            this.lblValue.Text = "0.0000";
            this.lblValue.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.TextOnly;
            this.lblValue.Tapped += new System.EventHandler(this.lblValue_Tapped);
            // 
            // lblUnit
            // 
            this.lblUnit.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleRight;
            this.lblUnit.Location = new System.Drawing.Point(320, 52);
            this.lblUnit.Name = "lblUnit";
            this.lblUnit.Size = new System.Drawing.Size(150, 50);
            this.lblUnit.TabIndex = 4;
            this.lblUnit.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.TextOnly;
            this.lblUnit.Visible = true;
            // 
            // btnRange
            // 
            this.btnRange.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.btnRange.AutoAdjustmentFont = true;
            this.btnRange.Location = new System.Drawing.Point(4, 2);
            this.btnRange.Name = "btnRange";
            this.btnRange.Size = new System.Drawing.Size(300, 52);
            this.btnRange.TabIndex = 3;
            this.btnRange.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageBeforeText;
            this.btnRange.Wrapped = false;
            this.btnRange.Visible = true;
            // 
            // ucHartPV
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.lblUnit);
            this.Controls.Add(this.btnRange);
            this.Name = "ucHartPV";
            this.Size = new System.Drawing.Size(480, 210);
            this.ResumeLayout(false);

        }
        #endregion

        public ucNumericLabel lblValue;
        public ucLabel lblUnit;
        public ucLabel btnRange;

    }
}
