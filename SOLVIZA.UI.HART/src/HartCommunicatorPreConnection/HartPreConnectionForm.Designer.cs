namespace SOLVIZA.UI.HART.HartCommunicatorPreConnection
{
    partial class HartPreConnectionForm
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
            this.btnConnect = new SOLVIZA.Windows.Forms.ucButton();
            this.btnCancel = new SOLVIZA.Windows.Forms.ucButton();
            this.gbHartConnect = new SOLVIZA.Windows.Forms.ucGroupBox();
            this.tbAddrLow = new SOLVIZA.Windows.Forms.ucTextBox();
            this.ucLabel3 = new SOLVIZA.Windows.Forms.ucLabel();
            this.tbAddrHight = new SOLVIZA.Windows.Forms.ucTextBox();
            this.ucLabel1 = new SOLVIZA.Windows.Forms.ucLabel();
            this.ucLabel2 = new SOLVIZA.Windows.Forms.ucLabel();
            this.gbHartConnect.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnConnect
            // 
            this.btnConnect.BackColor = System.Drawing.Color.Transparent;
            this.btnConnect.Location = new System.Drawing.Point(11, 260);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.PressedImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnConnect.Size = new System.Drawing.Size(211, 50);
            this.btnConnect.TabIndex = 4;
            this.btnConnect.Text = "Connect";
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.Color.Transparent;
            this.btnCancel.Location = new System.Drawing.Point(232, 260);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.PressedImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnCancel.Size = new System.Drawing.Size(211, 50);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // gbHartConnect
            // 
            this.gbHartConnect.Controls.Add(this.tbAddrLow);
            this.gbHartConnect.Controls.Add(this.ucLabel3);
            this.gbHartConnect.Controls.Add(this.tbAddrHight);
            this.gbHartConnect.Controls.Add(this.ucLabel1);
            this.gbHartConnect.Controls.Add(this.ucLabel2);
            this.gbHartConnect.InitialImage = null;
            this.gbHartConnect.Location = new System.Drawing.Point(11, 12);
            this.gbHartConnect.Name = "gbHartConnect";
            this.gbHartConnect.Size = new System.Drawing.Size(432, 230);
            this.gbHartConnect.TabIndex = 6;
            this.gbHartConnect.TabStop = false;
            // 
            // tbAddrLow
            // 
            this.tbAddrLow.HotTrack = true;
            this.tbAddrLow.Location = new System.Drawing.Point(289, 121);
            this.tbAddrLow.Name = "tbAddrLow";
            this.tbAddrLow.OverrideCornerRadius = 10;
            this.tbAddrLow.Size = new System.Drawing.Size(130, 25);
            this.tbAddrLow.TabIndex = 7;
            this.tbAddrLow.Text = "3735932132";
            this.tbAddrLow.Focus += new System.EventHandler(this.tbAddrLow_Focus);
            // 
            // ucLabel3
            // 
            this.ucLabel3.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.ucLabel3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ucLabel3.Location = new System.Drawing.Point(10, 120);
            this.ucLabel3.Name = "ucLabel3";
            this.ucLabel3.Size = new System.Drawing.Size(270, 25);
            this.ucLabel3.TabIndex = 5;
            this.ucLabel3.Text = "Manufacturer ID/Device ID";
            this.ucLabel3.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.TextBeforeImageCenter;
            // 
            // tbAddrHight
            // 
            this.tbAddrHight.HotTrack = true;
            this.tbAddrHight.Location = new System.Drawing.Point(155, 121);
            this.tbAddrHight.Name = "tbAddrHight";
            this.tbAddrHight.OverrideCornerRadius = 10;
            this.tbAddrHight.Size = new System.Drawing.Size(130, 25);
            this.tbAddrHight.TabIndex = 6;
            this.tbAddrHight.Text = "0";
            this.tbAddrHight.Focus += new System.EventHandler(this.tbAddrHight_Focus);
            // 
            // ucLabel1
            // 
            this.ucLabel1.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.ucLabel1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ucLabel1.Location = new System.Drawing.Point(10, 50);
            this.ucLabel1.Name = "ucLabel1";
            this.ucLabel1.Size = new System.Drawing.Size(125, 30);
            this.ucLabel1.TabIndex = 1;
            this.ucLabel1.Text = "Long Address";
            this.ucLabel1.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.TextBeforeImageCenter;
            // 
            // ucLabel2
            // 
            this.ucLabel2.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.ucLabel2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ucLabel2.Location = new System.Drawing.Point(10, 90);
            this.ucLabel2.Name = "ucLabel2";
            this.ucLabel2.Size = new System.Drawing.Size(400, 25);
            this.ucLabel2.TabIndex = 4;
            this.ucLabel2.Text = "(In activated Polling Address = 0)";
            this.ucLabel2.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.TextBeforeImageCenter;
            // 
            // HartPreConnectionForm
            // 
            this.AcceptButton = this.btnConnect;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(454, 331);
            this.Controls.Add(this.gbHartConnect);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnConnect);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MinimizeBox = false;
            this.Name = "HartPreConnectionForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Hart Connection";
            this.gbHartConnect.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private SOLVIZA.Windows.Forms.ucButton btnConnect;
        private SOLVIZA.Windows.Forms.ucButton btnCancel;
        private SOLVIZA.Windows.Forms.ucGroupBox gbHartConnect;
        private SOLVIZA.Windows.Forms.ucLabel ucLabel2;
        private SOLVIZA.Windows.Forms.ucLabel ucLabel1;
        private SOLVIZA.Windows.Forms.ucTextBox tbAddrLow;
        private SOLVIZA.Windows.Forms.ucLabel ucLabel3;
        private SOLVIZA.Windows.Forms.ucTextBox tbAddrHight;

    }
}
