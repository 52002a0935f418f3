namespace SOLVIZA.UI.Base.Channels
{
    partial class ucMeasure
    {
        private void InitializeComponent()
        {
            this.lblItem = new SOLVIZA.Windows.Forms.ucLabel();
            this.lblValue = new SOLVIZA.Windows.Forms.ucNumericLabel();
            this.btnMenu = new SOLVIZA.Windows.Forms.ucButton();
            this.lblUnit = new SOLVIZA.Windows.Forms.ucLabel();
            this.hartPollingAddress = new SOLVIZA.Windows.Forms.ucLabel();
            this.Iconbar = new SOLVIZA.UI.Components.Components.Iconbar();
            this.btnReset = new SOLVIZA.Windows.Forms.ucButton();
            this.StatisticBar = new SOLVIZA.UI.Components.Components.ucStatistic();
            this.btnIPIR = new SOLVIZA.Windows.Forms.ucButton();
            this.ucAnimationBox = new SOLVIZA.Windows.Forms.ucAnimation();
            this.lblFieldBusDeviceType = new SOLVIZA.Windows.Forms.ucLabel();
            this.lblItemImg = new SOLVIZA.Windows.Forms.ucLabel();
            this.ucManualSearch = new SOLVIZA.Windows.Forms.ucLabel();
            this.btnZero = new SOLVIZA.Windows.Forms.ucButton();
            this.SuspendLayout();
            // 
            // lblItem
            // 
            this.lblItem.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lblItem.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.lblItem.IsDefaultColorKey = false;
            this.lblItem.Location = new System.Drawing.Point(73, 15);
            this.lblItem.Name = "lblItem";
            this.lblItem.Size = new System.Drawing.Size(158, 50);
            this.lblItem.TabIndex = 0;
            this.lblItem.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.TextCenter;
            this.lblItem.Tapped += new System.EventHandler(this.lblItem_Tapped);
            this.lblItem.FormatTextAsRange = true;
            this.lblItem.OpenTextRectBackgroundBlock = true;
            // 
            // lblValue
            // 
            this.lblValue.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.lblValue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.lblValue.IsDefaultColorKey = false;
            this.lblValue.Location = new System.Drawing.Point(0, 117);
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new System.Drawing.Size(420, 120);
            this.lblValue.TabIndex = 1;
            this.lblValue.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageCenter;
            // 
            // btnMenu
            // 
            this.btnMenu.CancelSelectedColor = false;
            this.btnMenu.Location = new System.Drawing.Point(420, 15);
            this.btnMenu.Name = "btnMenu";
            this.btnMenu.Size = new System.Drawing.Size(48, 48);
            this.btnMenu.TabIndex = 2;
            this.btnMenu.TextHeight = 50;
            this.btnMenu.TransParent = true;
            this.btnMenu.Tapped += new System.EventHandler(btnMenu_Tapped);
            // 
            // lblUnit
            // 
            this.lblUnit.AutoAdjustmentFont = true;
            this.lblUnit.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.lblUnit.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.lblUnit.IsDefaultColorKey = false;
            this.lblUnit.Location = new System.Drawing.Point(195, 66);
            this.lblUnit.Name = "lblUnit";
            this.lblUnit.Size = new System.Drawing.Size(225, 50);
            this.lblUnit.TabIndex = 3;
            this.lblUnit.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageCenter;
            this.lblUnit.Tapped += new System.EventHandler(this.lblUnit_Tapped);
            // 
            // hartPollingAddress
            // 
            this.hartPollingAddress.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.hartPollingAddress.IsDefaultColorKey = false;
            this.hartPollingAddress.Location = new System.Drawing.Point(90, 150);
            this.hartPollingAddress.Name = "hartPollingAddress";
            this.hartPollingAddress.Size = new System.Drawing.Size(60, 40);
            this.hartPollingAddress.TabIndex = 6;
            this.hartPollingAddress.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageCenter;
            this.hartPollingAddress.Visible = false;
            // 
            // Iconbar
            // 
            this.Iconbar.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.Iconbar.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.Iconbar.Location = new System.Drawing.Point(285, 20);
            this.Iconbar.Name = "Iconbar";
            this.Iconbar.Size = new System.Drawing.Size(118, 50);
            this.Iconbar.TabIndex = 7;
            // 
            // btnReset
            // 
            this.btnReset.CancelSelectedColor = false;
            this.btnReset.Location = new System.Drawing.Point(230, 15);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(50, 50);
            this.btnReset.TabIndex = 2;
            this.btnReset.TextHeight = 50;
            this.btnReset.TransParent = true;
            this.btnReset.Tapped += new System.EventHandler(this.btnReset_Tapped);
            // 
            // StatisticBar
            // 
            this.StatisticBar.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Regular);
            this.StatisticBar.ForeColor = System.Drawing.SystemColors.ControlLight;
            this.StatisticBar.Location = new System.Drawing.Point(0, 270);
            this.StatisticBar.Name = "StatisticBar";
            this.StatisticBar.Size = new System.Drawing.Size(480, 55);
            this.StatisticBar.TabIndex = 8;
            // 
            // btnIPIR
            // 
            this.btnIPIR.CancelSelectedColor = false;
            this.btnIPIR.Location = new System.Drawing.Point(300, 20);
            this.btnIPIR.Name = "btnIPIR";
            this.btnIPIR.Size = new System.Drawing.Size(80, 40);
            this.btnIPIR.TabIndex = 9;
            this.btnIPIR.TextHeight = 50;
            this.btnIPIR.TransParent = true;
            this.btnIPIR.IsDefaultColorKey = false;
            this.btnIPIR.Visible = false;
            this.btnIPIR.Tapped += new System.EventHandler(this.btnIPIR_Tapped);
            // 
            // ucAnimationBox
            // 
            this.ucAnimationBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.ucAnimationBox.Location = new System.Drawing.Point(50, 150);
            this.ucAnimationBox.Name = "ucAnimationBox";
            this.ucAnimationBox.Size = new System.Drawing.Size(39, 39);
            this.ucAnimationBox.TabIndex = 10;
            // 
            // lblFieldBusDeviceType
            // 
            this.lblFieldBusDeviceType.AutoAdjustmentFont = true;
            this.lblFieldBusDeviceType.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.lblFieldBusDeviceType.IsDefaultColorKey = false;
            this.lblFieldBusDeviceType.Location = new System.Drawing.Point(260, 273);
            this.lblFieldBusDeviceType.Name = "lblFieldBusDeviceType";
            this.lblFieldBusDeviceType.Size = new System.Drawing.Size(200, 55);
            this.lblFieldBusDeviceType.TabIndex = 11;
            this.lblFieldBusDeviceType.Text = "ucLabel1";
            this.lblFieldBusDeviceType.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageCenter;
            this.lblFieldBusDeviceType.Visible = false;
            // 
            // lblItemImg
            // 
            this.lblItemImg.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lblItemImg.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.lblItemImg.IsDefaultColorKey = false;
            this.lblItemImg.Location = new System.Drawing.Point(15, 15);
            this.lblItemImg.Name = "lblItemImg";
            this.lblItemImg.Size = new System.Drawing.Size(50, 50);
            this.lblItemImg.TabIndex = 0;
            this.lblItemImg.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.TextCenter;
            this.lblItemImg.Tapped += new System.EventHandler(this.lblItemImg_Tapped);
            // 
            // ucManualSearch
            // 
            this.ucManualSearch.IsDefaultColorKey = false;
            this.ucManualSearch.LocalizableTextKeyword = "HART_ManuSearch_Info";
            this.ucManualSearch.Location = new System.Drawing.Point(160, 73);
            this.ucManualSearch.Name = "ucManualSearch";
            this.ucManualSearch.Size = new System.Drawing.Size(305, 185);
            this.ucManualSearch.TabIndex = 12;
            this.ucManualSearch.Text = "HART_ManuSearch_Info";
            this.ucManualSearch.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageCenter;
            this.ucManualSearch.Visible = false;
            this.ucManualSearch.Tapped += new System.EventHandler(OnSearchClick);
            // 
            // btnZero
            // 
            this.btnZero.CancelSelectedColor = false;
            this.btnZero.Location = new System.Drawing.Point(420, 215);
            this.btnZero.Name = "btnZero";
            this.btnZero.Size = new System.Drawing.Size(48, 48);
            this.btnZero.TabIndex = 13;
            this.btnZero.TextHeight = 50;
            this.btnZero.TransParent = true;
            //
            // ucMeasure
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lblFieldBusDeviceType);
            this.Controls.Add(this.ucAnimationBox);
            this.Controls.Add(this.btnIPIR);
            this.Controls.Add(this.StatisticBar);
            this.Controls.Add(this.Iconbar);
            this.Controls.Add(this.hartPollingAddress);
            this.Controls.Add(this.btnMenu);
            this.Controls.Add(this.btnReset);
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.lblItemImg);
            this.Controls.Add(this.lblItem);
            this.Controls.Add(this.lblUnit);
            this.Controls.Add(this.ucManualSearch);
            this.Controls.Add(this.btnZero);
            this.Name = "ucMeasure";
            this.Size = new System.Drawing.Size(480, 340);
            this.ResumeLayout(false);
        }
        #region Control Define
        private SOLVIZA.Windows.Forms.ucLabel lblItem;
        private SOLVIZA.Windows.Forms.ucNumericLabel lblValue;
        private SOLVIZA.Windows.Forms.ucButton btnMenu;
        private SOLVIZA.Windows.Forms.ucButton btnReset;
        private SOLVIZA.UI.Components.Components.ucStatistic StatisticBar;
        private SOLVIZA.Windows.Forms.ucLabel lblUnit;
        private SOLVIZA.Windows.Forms.ucLabel hartPollingAddress;
        private SOLVIZA.UI.Components.Components.Iconbar Iconbar;
        private SOLVIZA.Windows.Forms.ucButton btnIPIR;
        private SOLVIZA.Windows.Forms.ucAnimation ucAnimationBox;
        private SOLVIZA.Windows.Forms.ucLabel lblFieldBusDeviceType;
        private SOLVIZA.Windows.Forms.ucLabel lblItemImg;
        private SOLVIZA.Windows.Forms.ucLabel ucManualSearch;
        public SOLVIZA.Windows.Forms.ucButton btnZero;
        #endregion
    }
}
