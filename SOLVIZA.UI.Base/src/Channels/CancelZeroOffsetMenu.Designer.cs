namespace SOLVIZA.UI.Base.Channels
{
    partial class CancelZeroOffsetMenu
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
            this.menuItemCancleZeroOffset = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.menuItemZero = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.SuspendLayout();
            // 
            // menuItemCancleZeroOffset
            // 
            this.menuItemCancleZeroOffset.ActiveBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(20)))), ((int)(((byte)(102)))), ((int)(((byte)(239)))));
            this.menuItemCancleZeroOffset.ActiveImage = null;
            this.menuItemCancleZeroOffset.AutoAdjustmentFont = true;
            this.menuItemCancleZeroOffset.Border = true;
            this.menuItemCancleZeroOffset.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.menuItemCancleZeroOffset.BottomLeftRound = false;
            this.menuItemCancleZeroOffset.BottomRightRound = false;
            this.menuItemCancleZeroOffset.ClickedHandler = null;
            this.menuItemCancleZeroOffset.IsDefaultColorKey = true;
            this.menuItemCancleZeroOffset.Layout = SOLVIZA.Windows.Forms.TextImageLayout.ImageTextOverlap;
            this.menuItemCancleZeroOffset.LocalizableTextKeyword = "CancleZeroOffset";
            this.menuItemCancleZeroOffset.Location = new System.Drawing.Point(0, 0);
            this.menuItemCancleZeroOffset.Name = "menuItemCancleZeroOffset";
            this.menuItemCancleZeroOffset.Size = new System.Drawing.Size(200, 75);
            this.menuItemCancleZeroOffset.TabIndex = 5;
            this.menuItemCancleZeroOffset.Text = "CancleZeroOffset";
            this.menuItemCancleZeroOffset.TopLeftRound = false;
            this.menuItemCancleZeroOffset.TopRightRound = false;
            // 
            // menuItemZero
            // 
            this.menuItemZero.ActiveBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(20)))), ((int)(((byte)(102)))), ((int)(((byte)(239)))));
            this.menuItemZero.ActiveImage = null;
            this.menuItemZero.AutoAdjustmentFont = true;
            this.menuItemZero.Border = true;
            this.menuItemZero.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.menuItemZero.BottomLeftRound = false;
            this.menuItemZero.BottomRightRound = false;
            this.menuItemZero.ClickedHandler = null;
            this.menuItemZero.IsDefaultColorKey = true;
            this.menuItemZero.Layout = SOLVIZA.Windows.Forms.TextImageLayout.ImageTextOverlap;
            this.menuItemZero.LocalizableTextKeyword = "Zero";
            this.menuItemZero.Location = new System.Drawing.Point(0, 75);
            this.menuItemZero.Name = "menuItemZero";
            this.menuItemZero.Size = new System.Drawing.Size(200, 75);
            this.menuItemZero.TabIndex = 6;
            this.menuItemZero.Text = "Zero";
            this.menuItemZero.TopLeftRound = false;
            this.menuItemZero.TopRightRound = false;
            // 
            // CancelZeroOffsetMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = false;
            this.ClientSize = new System.Drawing.Size(200, 150);
            this.Controls.Add(this.menuItemCancleZeroOffset);
            this.Controls.Add(this.menuItemZero);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CancelZeroOffsetMenu";
            this.Text = "CancelZeroOffsetMenu";
            this.ResumeLayout(false);

        }

        #endregion

        public SOLVIZA.Windows.Forms.ucMenuItem menuItemCancleZeroOffset;
        public SOLVIZA.Windows.Forms.ucMenuItem menuItemZero;
    }
}
