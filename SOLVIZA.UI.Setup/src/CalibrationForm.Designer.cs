namespace SOLVIZA.UI.Setup
{
    partial class CalibrationForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.ucTitleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.liEm = new SOLVIZA.Windows.Forms.ucListItem();
            this.liES = new SOLVIZA.Windows.Forms.ucListItem();
            this.liATM = new SOLVIZA.Windows.Forms.ucListItem();
            this.liExtA = new SOLVIZA.Windows.Forms.ucListItem();
            this.liExtB = new SOLVIZA.Windows.Forms.ucListItem();
            this.liCalibrationInfo = new SOLVIZA.Windows.Forms.ucListItem();
            this.SuspendLayout();
            // 
            // ucTitleBar
            // 
            this.ucTitleBar.Location = new System.Drawing.Point( 0, 50 );
            this.ucTitleBar.Name = "ucTitleBar";
            this.ucTitleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Normal;
            this.ucTitleBar.TabIndex = 0;
            // 
            // liEm
            // 
            this.liEm.LocalizableHeadTextKeyword = "";
            this.liEm.Location = new System.Drawing.Point( 0, 120 );
            this.liEm.Name = "liEm";
            this.liEm.Size = new System.Drawing.Size( 480, 70 );
            this.liEm.TabIndex = 1;
            this.liEm.Text = "ucListItem1";
            this.liEm.Tapped += new System.EventHandler( this.liEm_Tapped );
            // 
            // liES
            // 
            this.liES.LocalizableHeadTextKeyword = "";
            this.liES.Location = new System.Drawing.Point( 0, 190 );
            this.liES.Name = "liES";
            this.liES.Size = new System.Drawing.Size( 480, 70 );
            this.liES.TabIndex = 2;
            this.liES.Text = "ucListItem1";
            this.liES.Tapped += new System.EventHandler( this.liES_Tapped );
            // 
            // liATM
            // 
            this.liATM.LocalizableHeadTextKeyword = "";
            this.liATM.Location = new System.Drawing.Point( 0, 260 );
            this.liATM.Name = "liATM";
            this.liATM.Size = new System.Drawing.Size( 480, 70 );
            this.liATM.TabIndex = 4;
            this.liATM.Text = "ucListItem1";
            this.liATM.Tapped += new System.EventHandler( this.liATM_Tapped );
            // 
            // liExtA
            // 
            this.liExtA.LocalizableHeadTextKeyword = "";
            this.liExtA.Location = new System.Drawing.Point( 0, 330 );
            this.liExtA.Name = "liExtA";
            this.liExtA.Size = new System.Drawing.Size( 480, 70 );
            this.liExtA.TabIndex = 5;
            this.liExtA.Text = "ucListItem1";
            this.liExtA.Tapped += new System.EventHandler( this.liExtA_Tapped );
            // 
            // liExtB
            // 
            this.liExtB.LocalizableHeadTextKeyword = "";
            this.liExtB.Location = new System.Drawing.Point( 0, 400 );
            this.liExtB.Name = "liExtB";
            this.liExtB.Size = new System.Drawing.Size( 480, 70 );
            this.liExtB.TabIndex = 7;
            this.liExtB.Text = "ucListItem1";
            this.liExtB.Tapped += new System.EventHandler( this.liExtB_Tapped );
            // 
            // liCalibrationInfo
            // 
            this.liCalibrationInfo.LocalizableHeadTextKeyword = "";
            this.liCalibrationInfo.Location = new System.Drawing.Point( 0, 610 );
            this.liCalibrationInfo.Name = "liCalibrationInfo";
            this.liCalibrationInfo.Size = new System.Drawing.Size( 480, 70 );
            this.liCalibrationInfo.TabIndex = 8;
            this.liCalibrationInfo.Text = "ucListItem1";
            this.liCalibrationInfo.Tapped += new System.EventHandler( this.liCalibrationInfo_Tapped );
            this.liCalibrationInfo.Visible = true;
            // 
            // CalibrationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 96F, 96F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size( 480, 800 );
            this.Controls.Add( this.liExtB );
            this.Controls.Add( this.liExtA );
            this.Controls.Add( this.liATM );
            this.Controls.Add( this.liES );
            this.Controls.Add( this.liEm );
            this.Controls.Add( this.liCalibrationInfo );
            this.Controls.Add( this.ucTitleBar );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CalibrationForm";
            this.Text = "CalibrationModuleSelectForm";
            this.ResumeLayout( false );

        }

        #endregion

        private SOLVIZA.UI.Components.ucTitleBar ucTitleBar;
        private SOLVIZA.Windows.Forms.ucListItem liEm;
        private SOLVIZA.Windows.Forms.ucListItem liES;
        private SOLVIZA.Windows.Forms.ucListItem liATM;
        private SOLVIZA.Windows.Forms.ucListItem liExtA;
        private SOLVIZA.Windows.Forms.ucListItem liExtB;
        private SOLVIZA.Windows.Forms.ucListItem liCalibrationInfo;
    }
}
