namespace SOLVIZA.UI.Components.Components
{
    partial class ucStatistic
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.lblFVValue = new SOLVIZA.Windows.Forms.ucCoupletLabel();
            this.lblFifVValue = new SOLVIZA.Windows.Forms.ucCoupletLabel();
            this.lblSixVValue = new SOLVIZA.Windows.Forms.ucCoupletLabel();
            this.lblSVValue = new SOLVIZA.Windows.Forms.ucCoupletLabel();
            this.lblTVValue = new SOLVIZA.Windows.Forms.ucCoupletLabel();
            this.SuspendLayout();
            // 
            // lblFVValue
            // 
            this.lblFVValue.ActiveImage = null;
            this.lblFVValue.AutoAdjustmentFont = true;
            this.lblFVValue.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Regular);
            this.lblFVValue.Image = null;
            this.lblFVValue.IsForwardingClickToParent = true;
            this.lblFVValue.Location = new System.Drawing.Point(0, 0);
            this.lblFVValue.Name = "lblFVValue";
            this.lblFVValue.SecondText = null;
            this.lblFVValue.Size = new System.Drawing.Size(120, 55);
            this.lblFVValue.TabIndex = 0;
            this.lblFVValue.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageBeforeText;
            this.lblFVValue.Transparent = false;
            // 
            // lblFifVValue
            // 
            this.lblFifVValue.ActiveImage = null;
            this.lblFifVValue.AutoAdjustmentFont = true;
            this.lblFifVValue.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Regular);
            this.lblFifVValue.Image = null;
            this.lblFifVValue.IsForwardingClickToParent = true;
            this.lblFifVValue.Location = new System.Drawing.Point(120, 0);
            this.lblFifVValue.Name = "lblFifVValue";
            this.lblFifVValue.SecondText = null;
            this.lblFifVValue.Size = new System.Drawing.Size(120, 55);
            this.lblFifVValue.TabIndex = 0;
            this.lblFifVValue.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageBeforeText;
            this.lblFifVValue.Transparent = false;
            // 
            // lblSixVValue
            // 
            this.lblSixVValue.ActiveImage = null;
            this.lblSixVValue.AutoAdjustmentFont = true;
            this.lblSixVValue.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Regular);
            this.lblSixVValue.Image = null;
            this.lblSixVValue.IsForwardingClickToParent = true;
            this.lblSixVValue.Location = new System.Drawing.Point(240, 0);
            this.lblSixVValue.Name = "lblSixVValue";
            this.lblSixVValue.SecondText = null;
            this.lblSixVValue.Size = new System.Drawing.Size(120, 55);
            this.lblSixVValue.TabIndex = 0;
            this.lblSixVValue.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageBeforeText;
            this.lblSixVValue.Transparent = false;
            // 
            // lblSVValue
            // 
            this.lblSVValue.ActiveImage = null;
            this.lblSVValue.AutoAdjustmentFont = true;
            this.lblSVValue.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Regular);
            this.lblSVValue.Image = null;
            this.lblSVValue.IsForwardingClickToParent = true;
            this.lblSVValue.Location = new System.Drawing.Point(0, 0);
            this.lblSVValue.Name = "lblSVValue";
            this.lblSVValue.SecondText = null;
            this.lblSVValue.Size = new System.Drawing.Size(120, 55);
            this.lblSVValue.TabIndex = 0;
            this.lblSVValue.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageBeforeText;
            this.lblSVValue.Transparent = false;
            // 
            // lblTVValue
            // 
            this.lblTVValue.ActiveImage = null;
            this.lblTVValue.AutoAdjustmentFont = true;
            this.lblTVValue.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Regular);
            this.lblTVValue.Image = null;
            this.lblTVValue.IsForwardingClickToParent = true;
            this.lblTVValue.Location = new System.Drawing.Point(120, 0);
            this.lblTVValue.Name = "lblTVValue";
            this.lblTVValue.SecondText = null;
            this.lblTVValue.Size = new System.Drawing.Size(120, 55);
            this.lblTVValue.TabIndex = 0;
            this.lblTVValue.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageBeforeText;
            this.lblTVValue.Transparent = false;
            // 
            // ucStatistic
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lblTVValue);
            this.Controls.Add(this.lblSVValue);
            this.Controls.Add(this.lblSixVValue);
            this.Controls.Add(this.lblFifVValue);
            this.Controls.Add(this.lblFVValue);
            this.Name = "ucStatistic";
            this.Size = new System.Drawing.Size(480, 55);
            this.ResumeLayout(false);
        }

        public SOLVIZA.Windows.Forms.ucCoupletLabel lblFVValue;
        public SOLVIZA.Windows.Forms.ucCoupletLabel lblFifVValue;
        public SOLVIZA.Windows.Forms.ucCoupletLabel lblSixVValue;
        public SOLVIZA.Windows.Forms.ucCoupletLabel lblSVValue;
        public SOLVIZA.Windows.Forms.ucCoupletLabel lblTVValue;
    }
}
