namespace SOLVIZA.UI.Base.ManualStep
{
    partial class ucManualStep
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
            if (disposing && (this.stepMenuForm != null))
            {
                this.stepMenuForm.Dispose();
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
            this.btnPreStep = new SOLVIZA.Windows.Forms.ucButton();
            this.btnNextStep = new SOLVIZA.Windows.Forms.ucButton();
            this.lblRange = new SOLVIZA.Windows.Forms.ucLabel();
            this.SuspendLayout();
            // 
            // btnPreStep
            // 
            this.btnPreStep.CancelSelectedColor = false;
            this.btnPreStep.IsDefaultColorKey = true;
            this.btnPreStep.Location = new System.Drawing.Point(10, 5);
            this.btnPreStep.Name = "btnPreStep";
            this.btnPreStep.Size = new System.Drawing.Size(100, 52);
            this.btnPreStep.TabIndex = 0;
            this.btnPreStep.Text = "25%";
            this.btnPreStep.TextHeight = 50;
            this.btnPreStep.TextMarin = 0;
            this.btnPreStep.TransParent = false;
            this.btnPreStep.Tapped += new System.EventHandler(this.btnPreStep_Click);
            this.btnPreStep.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleRight;
            // 
            // btnNextStep
            // 
            this.btnNextStep.CancelSelectedColor = false;
            this.btnNextStep.IsDefaultColorKey = true;
            this.btnNextStep.Location = new System.Drawing.Point(370, 5);
            this.btnNextStep.Name = "btnNextStep";
            this.btnNextStep.Size = new System.Drawing.Size(100, 52);
            this.btnNextStep.TabIndex = 0;
            this.btnNextStep.Text = "25%";
            this.btnNextStep.TextHeight = 50;
            this.btnNextStep.TextMarin = 0;
            this.btnNextStep.TransParent = false;
            this.btnNextStep.Tapped += new System.EventHandler(this.btnNextStep_Click);
            this.btnNextStep.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleRight;
            
            // 
            // lblRange
            // 
            this.lblRange.AutoAdjustmentFont = true;
            this.lblRange.IsDefaultColorKey = false;
            this.lblRange.Location = new System.Drawing.Point(115, 5);
            this.lblRange.Name = "lblRange";
            this.lblRange.Size = new System.Drawing.Size(250, 50);
            this.lblRange.TabIndex = 2;
            this.lblRange.Text = "ucLabel1";
            this.lblRange.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
            this.lblRange.Tapped += new System.EventHandler(this.lblRange_Tapped);
            

            // 
            // ucManualStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;            
            this.Controls.Add(this.lblRange);
            this.Controls.Add(this.btnNextStep);
            this.Controls.Add(this.btnPreStep);
            this.Name = "ucManualStep";
            this.Size = new System.Drawing.Size(480, 60);
            this.ResumeLayout(false);

        }
#endregion

        private SOLVIZA.Windows.Forms.ucButton btnPreStep;
        private SOLVIZA.Windows.Forms.ucButton btnNextStep;
        private SOLVIZA.Windows.Forms.ucLabel lblRange;
    }
}
