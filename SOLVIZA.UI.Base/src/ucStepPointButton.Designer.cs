namespace SOLVIZA.UI.Base
{
    partial class ucStepPointButton
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnValue = new SOLVIZA.Windows.Forms.ucButton();
            this.btnDelete = new SOLVIZA.Windows.Forms.ucButton();
            this.SuspendLayout();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            // 
            // btnValue
            // 
            this.btnValue.Location = new System.Drawing.Point(0, 0);
            this.btnValue.Size = new System.Drawing.Size(172, 65);
            this.btnValue.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new System.Drawing.Point(172, 0);
            this.btnDelete.Size = new System.Drawing.Size(50, 65);
            this.btnDelete.IsDefaultColorKey = false;
            // 
            // ucStepPointButton
            // 
            this.Size = new System.Drawing.Size(222, 65);
            this.Controls.Add(this.btnValue);
            this.Controls.Add(this.btnDelete);
            this.ResumeLayout();
        }

        #endregion

        private SOLVIZA.Windows.Forms.ucButton btnValue;
        private SOLVIZA.Windows.Forms.ucButton btnDelete;
    }
}
