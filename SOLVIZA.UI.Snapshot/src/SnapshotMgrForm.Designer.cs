namespace SOLVIZA.UI.Snapshot
{
    partial class SnapshotMgrForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.btnDelete = new SOLVIZA.Windows.Forms.ucButton();
            this.btnSelecteAll = new SOLVIZA.Windows.Forms.ucButton();
            this.btnDeleteAll = new SOLVIZA.Windows.Forms.ucButton();
            this.pageIndicator = new SOLVIZA.Windows.Forms.ucAutoPageIndicator();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.OnlyLeftButton;
            this.titleBar.TabIndex = 1;
            // 
            // btnDelete
            // 
            this.btnDelete.CancelSelectedColor = false;
            this.btnDelete.Location = new System.Drawing.Point(0, 740);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(480, 60);
            this.btnDelete.TabIndex = 3;
            this.btnDelete.TextHeight = 50;
            this.btnDelete.TransParent = false;
            this.btnDelete.Tapped += new System.EventHandler(this.btnDelete_Tapped);
            // 
            // btnSelecteAll
            // 
            this.btnSelecteAll.CancelSelectedColor = false;
            this.btnSelecteAll.Location = new System.Drawing.Point(0, 740);
            this.btnSelecteAll.Name = "btnSelecteAll";
            this.btnSelecteAll.Size = new System.Drawing.Size(160, 60);
            this.btnSelecteAll.TabIndex = 3;
            this.btnSelecteAll.TextHeight = 50;
            this.btnSelecteAll.TransParent = false;
            this.btnSelecteAll.Visible = false;
            this.btnSelecteAll.Tapped += new System.EventHandler(this.btnSelecteAll_Tapped);
            // 
            // btnDeleteAll
            // 
            this.btnDeleteAll.CancelSelectedColor = false;
            this.btnDeleteAll.IsDefaultColorKey = true;
            this.btnDeleteAll.Location = new System.Drawing.Point(320, 740);
            this.btnDeleteAll.Name = "btnDeleteAll";
            this.btnDeleteAll.Size = new System.Drawing.Size(160, 60);
            this.btnDeleteAll.TabIndex = 4;
            this.btnDeleteAll.TextHeight = 50;
            this.btnDeleteAll.Visible = false;
            this.btnDeleteAll.TextMarin = 0;
            this.btnDeleteAll.TransParent = false;
            this.btnDeleteAll.Tapped += new System.EventHandler(this.btnDeleteAll_Tapped);
            // 
            // pageIndicator
            // 
            this.pageIndicator.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.pageIndicator.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.pageIndicator.Location = new System.Drawing.Point(85, 705);
            this.pageIndicator.Name = "pageIndicator";
            this.pageIndicator.SelectedPageIndex = 0;
            this.pageIndicator.Size = new System.Drawing.Size(310, 35);
            this.pageIndicator.TabIndex = 2;
            this.pageIndicator.TotalPageNo = 1;
            // 
            // SnapshotMgrForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.pageIndicator);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnSelecteAll);
            this.Controls.Add(this.btnDeleteAll);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ResultsForm";
            this.Text = "ResultsForm";
            this.ResumeLayout(false);
        }

        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private SOLVIZA.Windows.Forms.ucButton btnDelete;
        private SOLVIZA.Windows.Forms.ucButton btnSelecteAll;
        private SOLVIZA.Windows.Forms.ucButton btnDeleteAll;
        private SOLVIZA.Windows.Forms.ucAutoPageIndicator pageIndicator;
    }
}
