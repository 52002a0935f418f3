namespace SOLVIZA.SDC.UI {
    partial class InfoSelectListForm<T> {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Style2;
            // 
            // InfoSelectListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Name = "InfoSelectListForm";
            this.Text = "InfoSelectListForm";
            this.Controls.Add(this.titleBar);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
