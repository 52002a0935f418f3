namespace SOLVIZA.UI.Base.Channels
{
    partial class ucSource
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && menu != null && !menu.IsDisposed)
                menu.Dispose();
            if (disposing && _itemMenu != null && !_itemMenu.IsDisposed)
                _itemMenu.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.btnMenu = new SOLVIZA.Windows.Forms.ucButton();
            this.lblValue = new SOLVIZA.UI.Components.Components.ucManualNumber();
            this.lblItem = new SOLVIZA.Windows.Forms.ucLabel();
            this.lblUnit = new SOLVIZA.Windows.Forms.ucLabel();
            this.btnBack = new SOLVIZA.Windows.Forms.ucToolButton();
            this.btnPrePoint = new SOLVIZA.Windows.Forms.ucToolButton();
            this.btnNext = new SOLVIZA.Windows.Forms.ucToolButton();
            this.btnPauseOrContinue = new SOLVIZA.Windows.Forms.ucButton();
            this.lblFVValue = new SOLVIZA.Windows.Forms.ucCoupletLabel();
            this.lblFifVValue = new SOLVIZA.Windows.Forms.ucCoupletLabel();
            this.lblSixVValue = new SOLVIZA.Windows.Forms.ucCoupletLabel();
            this.lblSVValue = new SOLVIZA.Windows.Forms.ucCoupletLabel();
            this.lblTVValue = new SOLVIZA.Windows.Forms.ucCoupletLabel();
            this.ucManualStep = new SOLVIZA.UI.Base.ManualStep.ucManualStep();
            this.lblItemImg = new SOLVIZA.Windows.Forms.ucLabel();
            this.ucJog = new SOLVIZA.UI.Components.Components.ucJog();
            this.Iconbar = new SOLVIZA.UI.Components.Components.Iconbar();
            this.btnZero = new SOLVIZA.Windows.Forms.ucButton();
            this.btnManualStepMenu = new SOLVIZA.Windows.Forms.ucButton();
            this.lbDiagnosis = new SOLVIZA.Windows.Forms.ucLabel();
            this.SuspendLayout();
            // 
            // btnManualStepMenu
            // 
            this.btnManualStepMenu.Location = new System.Drawing.Point(415, 210);
            this.btnManualStepMenu.Size = new System.Drawing.Size(60, 60);
            this.btnManualStepMenu.Tapped += new System.EventHandler(this.btnManualStepMenu_Tapped);
            this.btnManualStepMenu.Visible = false;
            this.btnManualStepMenu.BringToFront();
            this.btnManualStepMenu.Image = SOLVIZA.Resources.ImagesManager.Menu.ManaulMenu;
            this.btnManualStepMenu.ActiveImage = SOLVIZA.Resources.ImagesManager.Menu.ManaulMenuActive;
            this.btnManualStepMenu.TransParent = true;
            // 
            // btnMenu
            // 
            this.btnMenu.Location = new System.Drawing.Point(420, 15);
            this.btnMenu.Name = "btnMenu";
            this.btnMenu.Size = new System.Drawing.Size(48, 48);
            this.btnMenu.TabIndex = 6;
            this.btnMenu.TextHeight = 50;
            this.btnMenu.TransParent = true;
            this.btnMenu.Tapped += new System.EventHandler(this.btnMenu_Tapped);
            // 
            // lblValue
            // 
            this.lblValue.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleRight;
            this.lblValue.Location = new System.Drawing.Point(0, 120);
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new System.Drawing.Size(420, 120);
            this.lblValue.TabIndex = 5;
            this.lblValue.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
            this.lblValue.Tapped += new System.EventHandler(this.lblValue_Tapped);
            // 
            // lblItem
            // 
            this.lblItem.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lblItem.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.lblItem.IsDefaultColorKey = false;
            this.lblItem.Location = new System.Drawing.Point(73, 15);
            this.lblItem.Name = "lblItem";
            this.lblItem.Size = new System.Drawing.Size(158, 50);
            this.lblItem.TabIndex = 0;
            this.lblItem.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageBeforeText;
            this.lblItem.Tapped += new System.EventHandler(this.lblItem_Tapped);
            this.lblItem.FormatTextAsRange = true;
            this.lblItem.OpenTextRectBackgroundBlock = true;
            // 
            // lblUnit
            // 
            this.lblUnit.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleRight;
            this.lblUnit.Location = new System.Drawing.Point(195, 65);
            this.lblUnit.Name = "lblUnit";
            this.lblUnit.Size = new System.Drawing.Size(220, 50);
            this.lblUnit.TabIndex = 7;
            this.lblUnit.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
            this.lblUnit.AutoAdjustmentFont = true;
            this.lblUnit.Tapped += new System.EventHandler(this.lblUnit_Tapped);
            // 
            // btnBack
            // 
            this.btnBack.Image = SOLVIZA.Resources.ImagesManager.General.Back;
            this.btnBack.Location = new System.Drawing.Point(0, 270);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(120, 55);
            this.btnBack.TabIndex = 11;
            this.btnBack.TextHeight = 50;
            this.btnBack.TransParent = false;
            this.btnBack.Visible = false;
            // 
            // btnPrePoint
            // 
            this.btnPrePoint.Image = SOLVIZA.Resources.ImagesManager.BottomWhiteButton.PrevStep;
            this.btnPrePoint.Location = new System.Drawing.Point(120, 270);
            this.btnPrePoint.Name = "btnPrePoint";
            this.btnPrePoint.Size = new System.Drawing.Size(120, 55);
            this.btnPrePoint.TabIndex = 12;
            this.btnPrePoint.TextHeight = 50;
            this.btnPrePoint.TransParent = false;
            this.btnPrePoint.Visible = false;
            // 
            // btnNext
            // 
            this.btnNext.Image = SOLVIZA.Resources.ImagesManager.BottomWhiteButton.NextStep;
            this.btnNext.Location = new System.Drawing.Point(240, 270);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(120, 55);
            this.btnNext.TabIndex = 13;
            this.btnNext.TextHeight = 50;
            this.btnNext.TransParent = false;
            this.btnNext.Visible = false;
            // 
            // btnPauseOrContinue
            // 
            this.btnPauseOrContinue.Image = SOLVIZA.Resources.ImagesManager.BottomWhiteButton.Pause;
            this.btnPauseOrContinue.Location = new System.Drawing.Point(370, 273);
            this.btnPauseOrContinue.Name = "btnPauseOrContinue";
            this.btnPauseOrContinue.Size = new System.Drawing.Size(100, 55);
            this.btnPauseOrContinue.TabIndex = 14;
            this.btnPauseOrContinue.TextHeight = 50;
            this.btnPauseOrContinue.TransParent = false;
            this.btnPauseOrContinue.Visible = true;
            this.btnPauseOrContinue.BackColor = SOLVIZA.Resources.ThemesManager.Theme.ButtonBackColor;
            this.btnPauseOrContinue.ActivedBackColor = SOLVIZA.Resources.ThemesManager.Theme.ActiveButtonColor;
            this.btnPauseOrContinue.Round = true;
            this.btnPauseOrContinue.Tapped += new System.EventHandler(this.btnPauseOrContinue_Tapped);
            // 
            // lblFVValue
            // 
            this.lblFVValue.ActiveImage = null;
            this.lblFVValue.Border = false;
            this.lblFVValue.BorderColor = System.Drawing.Color.White;
            this.lblFVValue.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Regular);
            this.lblFVValue.Image = null;
            this.lblFVValue.Location = new System.Drawing.Point(240, 270);
            this.lblFVValue.Name = "lblFVValue";
            this.lblFVValue.SecondText = null;
            this.lblFVValue.Size = new System.Drawing.Size(120, 55);
            this.lblFVValue.TabIndex = 15;
            this.lblFVValue.Text = "ucCoupletLabel1";
            this.lblFVValue.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
            this.lblFVValue.Transparent = false;
            // 
            // lblFifVValue
            // 
            this.lblFifVValue.ActiveImage = null;
            this.lblFifVValue.Border = false;
            this.lblFifVValue.BorderColor = System.Drawing.Color.White;
            this.lblFifVValue.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Regular);
            this.lblFifVValue.Image = null;
            this.lblFifVValue.Location = new System.Drawing.Point(360, 270);
            this.lblFifVValue.Name = "lblFifVValue";
            this.lblFifVValue.SecondText = null;
            this.lblFifVValue.Size = new System.Drawing.Size(120, 55);
            this.lblFifVValue.TabIndex = 16;
            this.lblFifVValue.Text = "ucCoupletLabel1";
            this.lblFifVValue.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
            this.lblFifVValue.Transparent = false;
            // 
            // lblSixVValue
            // 
            this.lblSixVValue.ActiveImage = null;
            this.lblSixVValue.Border = false;
            this.lblSixVValue.BorderColor = System.Drawing.Color.White;
            this.lblSixVValue.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Regular);
            this.lblSixVValue.Image = null;
            this.lblSixVValue.Location = new System.Drawing.Point(120, 270);
            this.lblSixVValue.Name = "lblSixVValue";
            this.lblSixVValue.SecondText = null;
            this.lblSixVValue.Size = new System.Drawing.Size(120, 55);
            this.lblSixVValue.TabIndex = 17;
            this.lblSixVValue.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
            this.lblSixVValue.Transparent = false;
            // 
            // lblSVValue
            // 
            this.lblSVValue.ActiveImage = null;
            this.lblSVValue.Border = false;
            this.lblSVValue.BorderColor = System.Drawing.Color.White;
            this.lblSVValue.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Regular);
            this.lblSVValue.Image = null;
            this.lblSVValue.Location = new System.Drawing.Point(1, 270);
            this.lblSVValue.Name = "lblSVValue";
            this.lblSVValue.SecondText = null;
            this.lblSVValue.Size = new System.Drawing.Size(119, 55);
            this.lblSVValue.TabIndex = 18;
            this.lblSVValue.Text = "ucCoupletLabel1";
            this.lblSVValue.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
            this.lblSVValue.Transparent = false;
            // 
            // lbDiagnosis
            // 
            this.lbDiagnosis.Size = new System.Drawing.Size(50, 50);
            this.lbDiagnosis.Location = new System.Drawing.Point(280, 20);
            this.lbDiagnosis.Visible = false;
            this.lbDiagnosis.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
            // 
            // Iconbar
            // 
            this.Iconbar.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.Iconbar.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.Iconbar.Location = new System.Drawing.Point(330, 20);
            this.Iconbar.Name = "Iconbar";
            this.Iconbar.Size = new System.Drawing.Size(50, 50);
            this.Iconbar.TabIndex = 7;
            // 
            // lblTVValue
            // 
            this.lblTVValue.ActiveImage = null;
            this.lblTVValue.Border = false;
            this.lblTVValue.BorderColor = System.Drawing.Color.White;
            this.lblTVValue.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Regular);
            this.lblTVValue.Image = null;
            this.lblTVValue.Location = new System.Drawing.Point(120, 270);
            this.lblTVValue.Name = "lblTVValue";
            this.lblTVValue.SecondText = null;
            this.lblTVValue.Size = new System.Drawing.Size(120, 55);
            this.lblTVValue.TabIndex = 19;
            this.lblTVValue.Text = "ucCoupletLabel1";
            this.lblTVValue.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
            this.lblTVValue.Transparent = false;
            // 
            // ucManualStep
            // 
            this.ucManualStep.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.ucManualStep.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.ucManualStep.Location = new System.Drawing.Point(0, 270);
            this.ucManualStep.Name = "ucManualStep";
            this.ucManualStep.Size = new System.Drawing.Size(480, 60);
            this.ucManualStep.TabIndex = 20;
            this.ucManualStep.Visible = false;
            // 
            // lblItemImg
            // 
            this.lblItemImg.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lblItemImg.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.lblItemImg.IsDefaultColorKey = false;
            this.lblItemImg.Location = new System.Drawing.Point(15, 15);
            this.lblItemImg.Name = "lblItemImg";
            this.lblItemImg.Size = new System.Drawing.Size(50, 50);
            this.lblItemImg.TabIndex = 0;
            this.lblItemImg.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageBeforeText;
            this.lblItemImg.Tapped += new System.EventHandler(this.lblItemImg_Tapped);
            // 
            // ucJog
            // 
            this.ucJog.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.ucJog.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.ucJog.Location = new System.Drawing.Point(415, 105);
            this.ucJog.Name = "ucJog";
            this.ucJog.Size = new System.Drawing.Size(65, 150);
            this.ucJog.TabIndex = 9;
            // 
            // btnZero
            // 
            this.btnZero.CancelSelectedColor = false;
            this.btnZero.Location = new System.Drawing.Point(420, 272);
            this.btnZero.Name = "btnZero";
            this.btnZero.Size = new System.Drawing.Size(48, 48);
            this.btnZero.TabIndex = 13;
            this.btnZero.TextHeight = 50;
            this.btnZero.TransParent = true;
            // 
            // ucSource
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.ucManualStep);
            this.Controls.Add(this.ucJog);
            this.Controls.Add(this.lblTVValue);
            this.Controls.Add(this.lblSVValue);
            this.Controls.Add(this.lblSixVValue);
            this.Controls.Add(this.lblFifVValue);
            this.Controls.Add(this.lblFVValue);
            this.Controls.Add(this.Iconbar);
            this.Controls.Add(this.btnPauseOrContinue);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnPrePoint);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.btnMenu);
            this.Controls.Add(this.lblItem);
            this.Controls.Add(this.lblUnit);
            this.Controls.Add(this.lblItemImg);
            this.Controls.Add(this.btnZero);
            this.Controls.Add(this.btnManualStepMenu);
            this.Controls.Add(this.lbDiagnosis);
            this.Name = "ucSource";
            this.Size = new System.Drawing.Size(480, 340);
            this.BottomBorder = false;
            this.Border = false;
            this.ResumeLayout(false);

        }

        #endregion

        private SOLVIZA.Windows.Forms.ucButton btnMenu;
        private SOLVIZA.UI.Components.Components.ucManualNumber lblValue;
        private SOLVIZA.Windows.Forms.ucLabel lblItem;
        private SOLVIZA.Windows.Forms.ucLabel lblUnit;
        private SOLVIZA.Windows.Forms.ucToolButton btnBack;
        private SOLVIZA.Windows.Forms.ucToolButton btnPrePoint;
        private SOLVIZA.Windows.Forms.ucToolButton btnNext;
        private SOLVIZA.Windows.Forms.ucButton btnPauseOrContinue;
        private SOLVIZA.Windows.Forms.ucCoupletLabel lblFVValue;
        private SOLVIZA.Windows.Forms.ucCoupletLabel lblFifVValue;
        private SOLVIZA.Windows.Forms.ucCoupletLabel lblSixVValue;
        private SOLVIZA.Windows.Forms.ucCoupletLabel lblSVValue;
        private SOLVIZA.UI.Components.Components.Iconbar Iconbar;
        private SOLVIZA.Windows.Forms.ucCoupletLabel lblTVValue;
        private SOLVIZA.UI.Base.ManualStep.ucManualStep ucManualStep;
        private SOLVIZA.Windows.Forms.ucLabel lblItemImg;
        private SOLVIZA.UI.Components.Components.ucJog ucJog;
        public SOLVIZA.Windows.Forms.ucButton btnZero;
        private SOLVIZA.Windows.Forms.ucButton btnManualStepMenu;
        private SOLVIZA.Windows.Forms.ucLabel lbDiagnosis;
    }
}
