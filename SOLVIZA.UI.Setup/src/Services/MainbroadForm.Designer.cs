namespace SOLVIZA.UI.Setup.Services
{
    partial class MainbroadForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.liAD1 = new SOLVIZA.Windows.Forms.ucListItem();
            this.liAD2 = new SOLVIZA.Windows.Forms.ucListItem();
            this.liAD3 = new SOLVIZA.Windows.Forms.ucListItem();
            this.liAD4 = new SOLVIZA.Windows.Forms.ucListItem();
            this.timer = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Exit;
            this.titleBar.TabIndex = 0;
            // 
            // liAD1
            // 
            this.liAD1.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.None;
            this.liAD1.LocalizableHeadTextKeyword = "";
            this.liAD1.Location = new System.Drawing.Point(0, 120);
            this.liAD1.Name = "liAD1";
            this.liAD1.Size = new System.Drawing.Size(480, 75);
            this.liAD1.TabIndex = 1;
            this.liAD1.Text = "ucListItem1";
            // 
            // liAD2
            // 
            this.liAD2.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.None;
            this.liAD2.LocalizableHeadTextKeyword = "";
            this.liAD2.Location = new System.Drawing.Point(0, 195);
            this.liAD2.Name = "liAD2";
            this.liAD2.Size = new System.Drawing.Size(480, 75);
            this.liAD2.TabIndex = 2;
            this.liAD2.Text = "ucListItem1";
            // 
            // liAD3
            // 
            this.liAD3.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.None;
            this.liAD3.LocalizableHeadTextKeyword = "";
            this.liAD3.Location = new System.Drawing.Point(0, 270);
            this.liAD3.Name = "liAD3";
            this.liAD3.Size = new System.Drawing.Size(480, 75);
            this.liAD3.TabIndex = 3;
            this.liAD3.Text = "ucListItem1";
            // 
            // liAD4
            // 
            this.liAD4.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.None;
            this.liAD4.LocalizableHeadTextKeyword = "";
            this.liAD4.Location = new System.Drawing.Point(0, 345);
            this.liAD4.Name = "liAD4";
            this.liAD4.Size = new System.Drawing.Size(480, 75);
            this.liAD4.TabIndex = 4;
            this.liAD4.Text = "ucListItem1";
            // 
            // RunningInfoForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.liAD4);
            this.Controls.Add(this.liAD3);
            this.Controls.Add(this.liAD2);
            this.Controls.Add(this.liAD1);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "RunningInfoForm";
            this.Text = "RunningInfoForm";
            this.ResumeLayout(false);

        }

        #endregion

        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private SOLVIZA.Windows.Forms.ucListItem liAD1;
        private SOLVIZA.Windows.Forms.ucListItem liAD2;
        private SOLVIZA.Windows.Forms.ucListItem liAD3;
        private SOLVIZA.Windows.Forms.ucListItem liAD4;
        private System.Windows.Forms.Timer timer;

    }
}
