using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Components;

namespace SOLVIZA.UI.Setup
{
    partial class CalibrationItemSelectForm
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

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.liBox = new SOLVIZA.Windows.Forms.ucListBox();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Normal;
            this.titleBar.TabIndex = 0;
            // 
            // liBox
            // 
            this.liBox.FirstBorder = false;
            this.liBox.Font = new System.Drawing.Font("SimSun", 9F);
            this.liBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.liBox.ItemHeight = 65;
            this.liBox.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.List;
            this.liBox.Location = new System.Drawing.Point(0, 120);
            this.liBox.Name = "liBox";
            this.liBox.ScrollerPos = 0;
            this.liBox.Size = new System.Drawing.Size(480, 680);
            this.liBox.TabIndex = 1;
            this.liBox.TotalItemCount = 0;
            // 
            // CalibrationItemSelectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.liBox);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CalibrationItemSelectForm";
            this.Text = "CalibrationItemSelectForm";
            this.ResumeLayout(false);

        }

        #endregion

        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private XmasCE.Application.Core.CalibrationRole _role;
        private XmasCE.Application.Core.CalibrationRole Role
        {
            get { return _role; }
            set { _role = value; }
        }

        public string Title
        {
            set
            {
                titleBar.Title = value;
            }
        }

        private SOLVIZA.Windows.Forms.ucListBox liBox;
    }
}
