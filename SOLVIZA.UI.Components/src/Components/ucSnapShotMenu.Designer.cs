namespace SOLVIZA.UI.Components.Components
{
    partial class ucSnapShotMenu
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.BtnExit = new SOLVIZA.Windows.Forms.ucButton();
            this.BtnDelete = new SOLVIZA.Windows.Forms.ucButton();
            this.BtnSelectAll = new SOLVIZA.Windows.Forms.ucButton();
            this.LblNotify = new SOLVIZA.Windows.Forms.ucLabel();
            this.SuspendLayout();
            // 
            // BtnExit
            // 
            this.BtnExit.Location = new System.Drawing.Point(5, 5);
            this.BtnExit.Name = "BtnExit";
            this.BtnExit.Size = new System.Drawing.Size(60, 60);
            this.BtnExit.TabIndex = 0;
            this.BtnExit.TextHeight = 50;
            this.BtnExit.TransParent = false;
            // 
            // BtnDelete
            // 
            this.BtnDelete.Location = new System.Drawing.Point(415, 5);
            this.BtnDelete.Name = "BtnDelete";
            this.BtnDelete.Size = new System.Drawing.Size(60, 60);
            this.BtnDelete.TabIndex = 0;
            this.BtnDelete.TextHeight = 50;
            this.BtnDelete.TransParent = false;
            // 
            // BtnSelectAll
            // 
            this.BtnSelectAll.Location = new System.Drawing.Point(350, 5);
            this.BtnSelectAll.Name = "BtnSelectAll";
            this.BtnSelectAll.Size = new System.Drawing.Size(60, 60);
            this.BtnSelectAll.TabIndex = 0;
            this.BtnSelectAll.TextHeight = 50;
            this.BtnSelectAll.TransParent = false;
            // 
            // LblNotify
            // 
            this.LblNotify.Location = new System.Drawing.Point(70, 5);
            this.LblNotify.Name = "LblNotify";
            this.LblNotify.Size = new System.Drawing.Size(275, 60);
            this.LblNotify.TabIndex = 1;
            this.LblNotify.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
            // 
            // ucSnapShotMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.LblNotify);
            this.Controls.Add(this.BtnSelectAll);
            this.Controls.Add(this.BtnDelete);
            this.Controls.Add(this.BtnExit);
            this.Name = "ucSnapShotMenu";
            this.Size = new System.Drawing.Size(480, 70);
            this.ResumeLayout(false);
        }

        public SOLVIZA.Windows.Forms.ucButton BtnExit;
        public SOLVIZA.Windows.Forms.ucButton BtnDelete;
        public SOLVIZA.Windows.Forms.ucButton BtnSelectAll;
        public SOLVIZA.Windows.Forms.ucLabel LblNotify;
    }
}
