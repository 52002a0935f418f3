namespace SOLVIZA.UI.Setup.Personalization
{
    partial class SoundSettingForm
    {
        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private SOLVIZA.Windows.Forms.ucButton btnDown;
        private SOLVIZA.Windows.Forms.ucButton btnUp;
        private SOLVIZA.Windows.Forms.ucProgressBar progressBar;
        private SOLVIZA.Windows.Forms.ucListItem liVolume;
        private SOLVIZA.Windows.Forms.ucListItem liSound;
        private SOLVIZA.Windows.Forms.ucLabelSwitch lbTouchSound;
        private SOLVIZA.Windows.Forms.ucLabelSwitch lbPromptSound;
        private SOLVIZA.Windows.Forms.ucLabelSwitch lbOverRangeSound;
        private SOLVIZA.Windows.Forms.ucLabelSwitch lbSnapshotSound;
        private SOLVIZA.Windows.Forms.ucLabelSwitch lbStableSound;

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.btnDown = new SOLVIZA.Windows.Forms.ucButton();
            this.btnUp = new SOLVIZA.Windows.Forms.ucButton();
            this.progressBar = new SOLVIZA.Windows.Forms.ucProgressBar();
            this.liVolume = new SOLVIZA.Windows.Forms.ucListItem();
            this.liSound = new SOLVIZA.Windows.Forms.ucListItem();
            this.lbTouchSound = new SOLVIZA.Windows.Forms.ucLabelSwitch();
            this.lbPromptSound = new SOLVIZA.Windows.Forms.ucLabelSwitch();
            this.lbOverRangeSound = new SOLVIZA.Windows.Forms.ucLabelSwitch();
            this.lbSnapshotSound = new SOLVIZA.Windows.Forms.ucLabelSwitch();
            this.lbStableSound = new SOLVIZA.Windows.Forms.ucLabelSwitch();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.titleBar.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.BackButton;
            this.titleBar.TabIndex = 0;
            // 
            // btnDown
            // 
            this.btnDown.BackColor = System.Drawing.Color.FromArgb(25, 25, 25);
            this.btnDown.BorderColor = System.Drawing.Color.FromArgb(17, 23, 59);
            this.btnDown.CancelSelectedColor = false;
            this.btnDown.ForeColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.btnDown.Location = new System.Drawing.Point(0, 160);
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(80, 80);
            this.btnDown.TabIndex = 6;
            this.btnDown.TextHeight = 50;
            this.btnDown.TransParent = true;
            this.btnDown.Tapped += new System.EventHandler(this.btnDown_Tapped);
            // 
            // btnUp
            // 
            this.btnUp.BackColor = System.Drawing.Color.FromArgb(25, 25, 25);
            this.btnUp.BorderColor = System.Drawing.Color.FromArgb(17, 23, 59);
            this.btnUp.CancelSelectedColor = false;
            this.btnUp.ForeColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.btnUp.Location = new System.Drawing.Point(400, 160);
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size(80, 80);
            this.btnUp.TabIndex = 7;
            this.btnUp.TextHeight = 50;
            this.btnUp.TransParent = true;
            this.btnUp.Tapped += new System.EventHandler(this.btnUp_Tapped);
            // 
            // progressBar
            // 
            this.progressBar.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.progressBar.DisplayFormat = SOLVIZA.Windows.Forms.DisplayFormat.Percentage;
            this.progressBar.Location = new System.Drawing.Point(80, 185);
            this.progressBar.Name = "progressBar";
            this.progressBar.ProgressBar = SOLVIZA.Resources.ImagesManager.Setup.ProgressBar;
            this.progressBar.ProgressBarSolid = SOLVIZA.Resources.ImagesManager.Setup.ProgressBarSolid;
            this.progressBar.Size = new System.Drawing.Size(320, 30);
            this.progressBar.TabIndex = 8;
            this.progressBar.TransParent = false;
            // 
            // liVolume
            // 
            this.liVolume.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.liVolume.ForeColor = System.Drawing.Color.FromArgb(160, 160, 160);
            this.liVolume.HeadText = "Volume";
            this.liVolume.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.Normal;
            this.liVolume.LocalizableHeadTextKeyword = "Volume";
            this.liVolume.Location = new System.Drawing.Point(0, 125);
            this.liVolume.Name = "liVolume";
            this.liVolume.Size = new System.Drawing.Size(480, 30);
            this.liVolume.TabIndex = 9;
            // 
            // liSound
            // 
            this.liSound.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.liSound.ForeColor = System.Drawing.Color.FromArgb(160, 160, 160);
            this.liSound.HeadText = "Sound";
            this.liSound.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.Normal;
            this.liSound.LocalizableHeadTextKeyword = "Sound";
            this.liSound.Location = new System.Drawing.Point(0, 250);
            this.liSound.Name = "liSound";
            this.liSound.Size = new System.Drawing.Size(480, 30);
            this.liSound.TabIndex = 9;
            // 
            // lbTouchSound
            // 
            this.lbTouchSound.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.lbTouchSound.BottomBorder = false;
            this.lbTouchSound.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.lbTouchSound.HeadText = "Sound_Touch";
            this.lbTouchSound.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lbTouchSound.HeadTextWidth = 400;
            this.lbTouchSound.IsShowColon = false;
            this.lbTouchSound.LocalizableHeadTextKeyword = "Sound_Touch";
            this.lbTouchSound.Location = new System.Drawing.Point(0, 280);
            this.lbTouchSound.Name = "lbTouchSound";
            this.lbTouchSound.Size = new System.Drawing.Size(480, 75);
            this.lbTouchSound.SwitchOn = false;
            this.lbTouchSound.TabIndex = 10;
            this.lbTouchSound.TopBorder = false;
            this.lbTouchSound.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.lbTouchSound_OnOptionsSelectedChanged);
            // 
            // lbPromptSound
            // 
            this.lbPromptSound.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.lbPromptSound.BottomBorder = false;
            this.lbPromptSound.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.lbPromptSound.HeadText = "Sound_Prompt";
            this.lbPromptSound.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lbPromptSound.HeadTextWidth = 400;
            this.lbPromptSound.IsShowColon = false;
            this.lbPromptSound.LocalizableHeadTextKeyword = "Sound_Prompt";
            this.lbPromptSound.Location = new System.Drawing.Point(0, 355);
            this.lbPromptSound.Name = "lbPromptSound";
            this.lbPromptSound.Size = new System.Drawing.Size(480, 75);
            this.lbPromptSound.SwitchOn = false;
            this.lbPromptSound.TabIndex = 10;
            this.lbPromptSound.TopBorder = false;
            this.lbPromptSound.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.lbPromptSound_OnOptionsSelectedChanged);
            // 
            // lbOverRangeSound
            // 
            this.lbOverRangeSound.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.lbOverRangeSound.BottomBorder = false;
            this.lbOverRangeSound.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.lbOverRangeSound.HeadText = "Sound_Overrange";
            this.lbOverRangeSound.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lbOverRangeSound.HeadTextWidth = 400;
            this.lbOverRangeSound.IsShowColon = false;
            this.lbOverRangeSound.LocalizableHeadTextKeyword = "Sound_Overrange";
            this.lbOverRangeSound.Location = new System.Drawing.Point(0, 430);
            this.lbOverRangeSound.Name = "lbOverRangeSound";
            this.lbOverRangeSound.Size = new System.Drawing.Size(480, 75);
            this.lbOverRangeSound.SwitchOn = false;
            this.lbOverRangeSound.TabIndex = 10;
            this.lbOverRangeSound.TopBorder = false;
            this.lbOverRangeSound.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.lbOverRangeSound_OnOptionsSelectedChanged);
            // 
            // lbSnapshotSound
            // 
            this.lbSnapshotSound.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.lbSnapshotSound.BottomBorder = false;
            this.lbSnapshotSound.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.lbSnapshotSound.HeadText = "Sound_Snapshot";
            this.lbSnapshotSound.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lbSnapshotSound.HeadTextWidth = 400;
            this.lbSnapshotSound.IsShowColon = false;
            this.lbSnapshotSound.LocalizableHeadTextKeyword = "Sound_Snapshot";
            this.lbSnapshotSound.Location = new System.Drawing.Point(0, 505);
            this.lbSnapshotSound.Name = "lbSnapshotSound";
            this.lbSnapshotSound.Size = new System.Drawing.Size(480, 75);
            this.lbSnapshotSound.SwitchOn = false;
            this.lbSnapshotSound.TabIndex = 10;
            this.lbSnapshotSound.TopBorder = false;
            this.lbSnapshotSound.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.lbSnapshotSound_OnOptionsSelectedChanged);
            // 
            // lbStableSound
            // 
            this.lbStableSound.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.lbStableSound.BottomBorder = false;
            this.lbStableSound.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.lbStableSound.HeadText = "Sound_Stable";
            this.lbStableSound.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lbStableSound.HeadTextWidth = 400;
            this.lbStableSound.IsShowColon = false;
            this.lbStableSound.LocalizableHeadTextKeyword = "Sound_Stable";
            this.lbStableSound.Location = new System.Drawing.Point(0, 580);
            this.lbStableSound.Name = "lbStableSound";
            this.lbStableSound.Size = new System.Drawing.Size(480, 75);
            this.lbStableSound.SwitchOn = false;
            this.lbStableSound.TabIndex = 10;
            this.lbStableSound.TopBorder = false;
            this.lbStableSound.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.lbStableSound_OnOptionsSelectedChanged);
            // 
            // SoundSettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.liSound);
            this.Controls.Add(this.liVolume);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.btnDown);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.btnUp);
            this.Controls.Add(this.lbStableSound);
            this.Controls.Add(this.lbSnapshotSound);
            this.Controls.Add(this.lbOverRangeSound);
            this.Controls.Add(this.lbPromptSound);
            this.Controls.Add(this.lbTouchSound);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SoundSettingForm";
            this.Text = "SoundSettingForm";
            this.ResumeLayout(false);
        }
    }
}
