namespace SOLVIZA.UI.Fieldbus.FieldbusUI
{
    partial class WireHelpForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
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
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.lblWireHelp = new SOLVIZA.Windows.Forms.ucLabel();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Default;
            this.titleBar.Title = SOLVIZA.Resources.StringsManager.GetString("Fieldbus_WiringHelp");
            // 
            // lblWireHelp
            // 
            this.lblWireHelp.Location = new System.Drawing.Point(10, 125);
            this.lblWireHelp.Name = "lblWireHelp";
            this.lblWireHelp.Size = new System.Drawing.Size(460, 400);
            this.lblWireHelp.TabIndex = 1;
            this.lblWireHelp.Image = SOLVIZA.Resources.ImagesManager.Wiring.FieldbusWireHelp;
            // 
            // WireHelpForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = false;
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.lblWireHelp);
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Name = "WireHelpForm";
            this.Text = "WireHelpForm";
            this.ResumeLayout(false);
        }

        #endregion

        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private SOLVIZA.Windows.Forms.ucLabel lblWireHelp;
    }
}
