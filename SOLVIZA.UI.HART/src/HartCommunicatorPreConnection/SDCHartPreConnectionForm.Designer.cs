namespace SOLVIZA.UI.HART.HartCommunicatorPreConnection
{
    partial class SDCHartPreConnectionForm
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
            this.animationBox = new SOLVIZA.Windows.Forms.ucAnimation();
            this.lblAddress = new SOLVIZA.Windows.Forms.ucLabel();
            this.ucPageIndicator = new SOLVIZA.Windows.Forms.ucPageIndicator();
            this.btnIPIR = new SOLVIZA.Windows.Forms.ucWiringRadioButton();
            this.btnValve = new SOLVIZA.Windows.Forms.ucWiringRadioButton();
            this.btnEPERTwo = new SOLVIZA.Windows.Forms.ucWiringRadioButton();
            this.btnExtPIntR = new SOLVIZA.Windows.Forms.ucWiringRadioButton();
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this._flipTabControl = new SOLVIZA.Windows.Forms.ucFlipTabControl();
            this.pageOne = new SOLVIZA.Windows.Forms.ucFlipTabPage();
            this.pageTwo = new SOLVIZA.Windows.Forms.ucFlipTabPage();
            this.SuspendLayout();
            // 
            // animationBox
            // 
            this.animationBox.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.animationBox.Location = new System.Drawing.Point(210, 700);
            this.animationBox.Name = "animationBox";
            this.animationBox.Size = new System.Drawing.Size(39, 39);
            this.animationBox.TabIndex = 1;
            this.animationBox.Visible = false;
            // 
            // lblAddress
            // 
            this.lblAddress.Location = new System.Drawing.Point(250, 700);
            this.lblAddress.Name = "lblAddress";
            this.lblAddress.Size = new System.Drawing.Size(60, 35);
            this.lblAddress.TabIndex = 3;
            this.lblAddress.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
            this.lblAddress.Visible = false;
            // 
            // ucPageIndicator
            // 
            this.ucPageIndicator.Font = new System.Drawing.Font("SimSun", 9F);
            this.ucPageIndicator.Location = new System.Drawing.Point(140, 750);
            this.ucPageIndicator.Name = "ucPageIndicator";
            this.ucPageIndicator.SelectedPageIndex = 0;
            this.ucPageIndicator.Size = new System.Drawing.Size(200, 50);
            this.ucPageIndicator.TabIndex = 7;
            this.ucPageIndicator.TotalPageNo = 1;
            this.ucPageIndicator.Transparent = true;
            this.ucPageIndicator.Visible = false;
            // 
            // _flipTabControl
            // 
            this._flipTabControl.AutoScroll = true;
            this._flipTabControl.FooterHeight = 0;
            this._flipTabControl.Location = new System.Drawing.Point(0, 120);
            this._flipTabControl.Name = "_flipTabControl";
            this._flipTabControl.Size = new System.Drawing.Size(480, 680);
            this._flipTabControl.TransitionAreaWidth = 150;

            this._flipTabControl.FooterHeight = 20;
            this.pageOne.Parent = this._flipTabControl;
            this.pageOne.Location = new System.Drawing.Point(0, 0);
            this.pageTwo.Parent = this._flipTabControl;
            this.pageTwo.Location = new System.Drawing.Point(0, 0);
            // 
            // btnIPIR
            // 
            this.btnIPIR.IsImageTransparent = true;
            this.btnIPIR.LocalizableTextKeyword = "HART_IPIR";
            this.btnIPIR.Location = new System.Drawing.Point(15, 0);
            this.btnIPIR.Name = "btnIPIR";
            this.btnIPIR.Size = new System.Drawing.Size(450, 215);
            this.btnIPIR.TabIndex = 11;
            this.btnIPIR.Tag = 12;
            this.btnIPIR.Text = "HART_IPIR";
            this.btnIPIR.WiringImagePositionY = 40;
            this.btnIPIR.TextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.btnIPIR.ImageAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.btnIPIR.Tapped += new System.EventHandler(this.RadioButton_Tapped);
            this.btnIPIR.Parent = this.pageOne;
            // 
            // btnValve
            // 
            this.btnValve.IsImageTransparent = true;
            this.btnValve.LocalizableTextKeyword = "HART_Valve_Mode";
            this.btnValve.Location = new System.Drawing.Point(15, 440);
            this.btnValve.Name = "btnValve";
            this.btnValve.Size = new System.Drawing.Size(450, 215);
            this.btnValve.TabIndex = 12;
            this.btnValve.Tag = 15;
            this.btnValve.Text = "HART_Valve_Mode";
            this.btnValve.TextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.btnValve.ImageAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.btnValve.WiringImagePositionY = 40;
            this.btnValve.Parent = this.pageOne;
            this.btnValve.Tapped += new System.EventHandler(this.RadioButton_Tapped);
            // 
            // btnEPERTwo
            // 
            this.btnEPERTwo.IsImageTransparent = true;
            this.btnEPERTwo.LocalizableTextKeyword = "HART_EPER_Two";
            this.btnEPERTwo.Location = new System.Drawing.Point(15, 221);
            this.btnEPERTwo.Name = "btnEPERTwo";
            this.btnEPERTwo.Size = new System.Drawing.Size(450, 215);
            this.btnEPERTwo.TabIndex = 12;
            this.btnEPERTwo.Tag = 16;
            this.btnEPERTwo.Text = "HART_EPER_Two";
            this.btnEPERTwo.TextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.btnEPERTwo.ImageAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.btnEPERTwo.WiringImagePositionY = 40;
            this.btnEPERTwo.Parent = this.pageOne;
            this.btnEPERTwo.Tapped += new System.EventHandler(this.RadioButton_Tapped);
            // 
            // btnExtPIntR
            // 
            this.btnExtPIntR.IsImageTransparent = true;
            this.btnExtPIntR.LocalizableTextKeyword = "HART_EPIR";
            this.btnExtPIntR.Location = new System.Drawing.Point(15, 0);
            this.btnExtPIntR.Name = "btnExtPIntR";
            this.btnExtPIntR.Size = new System.Drawing.Size(450, 370);
            this.btnExtPIntR.TabIndex = 14;
            this.btnExtPIntR.Tag = 17;
            this.btnExtPIntR.Text = "HART_EPIR";
            this.btnExtPIntR.TextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.btnExtPIntR.ImageAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.btnExtPIntR.WiringImagePositionY = 40;
            this.btnExtPIntR.Parent = this.pageTwo;
            this.btnExtPIntR.Tapped += new System.EventHandler(this.RadioButton_Tapped);
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Home_Left_Right;
            this.titleBar.LeftButton.Tapped += new System.EventHandler(this.TopButton_Tapped);
            this.titleBar.RightButton.Tapped += new System.EventHandler(this.RightButton_Tapped);
            this.titleBar.TabIndex = 13;
            this.titleBar.RightButton.Visible = false;
            this.titleBar.IsShowHome = false;
            // 
            // SDCHartPreConnectionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucPageIndicator);
            this.Controls.Add(this._flipTabControl);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.animationBox);
            this.Controls.Add(this.lblAddress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "HartPreConnectionForm";
            this.Text = "HartPreConnectionForm";
            this.ResumeLayout(false);

        }

        #endregion

        private SOLVIZA.Windows.Forms.ucLabel lblAddress;
        private SOLVIZA.Windows.Forms.ucAnimation animationBox;
        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private SOLVIZA.Windows.Forms.ucPageIndicator ucPageIndicator;
        private SOLVIZA.Windows.Forms.ucFlipTabControl _flipTabControl;
        private SOLVIZA.Windows.Forms.ucFlipTabPage pageOne;
        private SOLVIZA.Windows.Forms.ucFlipTabPage pageTwo;
        #region Button
        private SOLVIZA.Windows.Forms.ucWiringRadioButton btnIPIR;
        private SOLVIZA.Windows.Forms.ucWiringRadioButton btnValve;
        private SOLVIZA.Windows.Forms.ucWiringRadioButton btnEPERTwo;
        private SOLVIZA.Windows.Forms.ucWiringRadioButton btnExtPIntR;
        #endregion
    }
}
