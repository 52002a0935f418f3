/*
 * Shows the serial number and firmware version of an external module, plus the pressure type and
 * range for pressure modules, using one panel or a two-port layout with headers. Each constructor
 * fills and shows panelA for its kind of module; the differential one defers to Relayout after
 * Load. DynamicShowModuleInfo subscribes to status events from ports A and B. Each Active event
 * updates _currentType and calls Relayout, which switches to both panels when a different port
 * comes up. ClickLeftButtonHideForm routes the title bar's left button to LeftButton_Tapped, which
 * detaches, resets the layout and state, then closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Base;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Module.Pressure;
using XmasCE.Application.Core;
using static SOLVIZA.Module.Pressure.ExternalModules;
using SOLVIZA.Module.Base;
using XmasCE.Conversion;
using XmasCE.OS;
using SOLVIZA.Module;
using System.Collections.Generic;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Common;
using SOLVIZA.BGM111;

namespace SOLVIZA.UI.Base.ModuleInformation
{
    public class ModuleInformationForm : ucThreadForm
    {
        private ucTitleBar ucTitleBar1;
        /// <summary>
        /// Rows without a suffix sit in panelA and describe the single module or port A. Rows
        /// ending in 1 sit in panelB and describe port B. Each row shows its value through
        /// TailText.
        /// </summary>
        private ucListItem uclbRange;
        private ucListItem uclbPressureType;
        private ucListItem uclbSerialNumber;
        private ucListItem uclbFirmwareVersion;
        private ucListItem lbExtName;
        private ucListItem uclbRange1;
        private ucListItem uclbPressureType1;
        private ucListItem uclbSerialNumber1;
        private ucListItem uclbFirmwareVersion1;
        /// <summary>
        /// -1 means no module shown yet. Because it matches no real FunctionType, the first Active
        /// event always counts as new.
        /// </summary>
        private FunctionType _currentType = (FunctionType)(-1);
        /// <summary>
        /// Headers 34 px high, hidden by the designer. Only the two-port branch of Relayout shows
        /// them, and LeftButton_Tapped hides them again.
        /// </summary>
        private ucLabel lbExtAInfo;
        private ucLabel lbExtBInfo;
        /// <summary>
        /// Both panels are 480 by 280 and hold four 70 px rows at y 0, 70, 140 and 210. panelB
        /// starts at y 460 until Relayout moves it.
        /// </summary>
        private ucPanel panelA;
        private ucPanel panelB;
        public ModuleInformationForm()
        {
            // Panels and headers start hidden, so each constructor decides what becomes visible.
            InitializeComponent();
        }

        /// <summary>A pressure module: its ranges, type, serial number and firmware.</summary>
        public ModuleInformationForm(PressureModule module, string sn, string swVersion) : this()
        {
            // ShowModuleInfo runs first and fills the serial and firmware rows from the module.
            // The next two lines then overwrite them with the caller's strings, so the arguments
            // win.
            ShowModuleInfo(module);
            InitialSubRanges(module);
            this.uclbSerialNumber.TailText = sn;
            this.uclbFirmwareVersion.TailText = swVersion;
        }

        /// <summary>The differential pair: the modules on ports A and B.</summary>
        public ModuleInformationForm(DifferentialPressureModule module) : this()
        {
            this.ucTitleBar1.Title = StringsManager.GetString("Information_ModuleInfo");
            // The rows stay empty here; Relayout later reads both ports from Entity and fills
            // them.
            this.panelA.Visible = true;
            // Relayout draws once the form has its window.
            this.Load += delegate { Relayout(true); };
        }

        /// <summary>Any other module (current clamp, current output, fieldbus): serial number and firmware.</summary>
        public ModuleInformationForm(IModule module) : this()
        {
            this.ucTitleBar1.Title = StringsManager.GetString("Information_ModuleInfo");
            this.panelA.Visible = true;
            this.uclbRange.Visible = this.uclbPressureType.Visible = false;
            this.uclbSerialNumber.TailText = module.SN;
            this.uclbFirmwareVersion.TailText = module.SWVersion.ToString();
        }

        private void HomeButton_Tapped(object sender, EventArgs e)
        {
            // Disabling the form first stops further taps on it while ToMainHome runs.
            this.Enabled = false;
            this.ToMainHome();
        }
        /// <summary>
        /// Shows a single module in panelA and records its FunctionType. Later status events
        /// compare against it to tell whether the other port came up.
        /// </summary>
        public void ShowModuleInfo(PressureModule module)
        {
            this.panelA.Visible = true;            
            this.ucTitleBar1.Title = StringsManager.GetString("Information_ModuleInfo");
            this.uclbSerialNumber.TailText = module.SN;
            this.uclbFirmwareVersion.TailText = module.SWVersion.ToString();
            // Any PType other than Absolute is labelled Gauge.
            this.uclbPressureType.TailText = module.InnerRange.PType == PressureType.Absolute ? StringsManager.GetString("PressureType_Absolute") : StringsManager.GetString("PressureType_Gauge");
            this.uclbRange.TailText = module.InnerRange.RangeText;           
            this._currentType = module.FunctionType;
        }

        /// <summary>
        /// Moves the title bar to the top and panelA to y 70, directly under it.
        /// </summary>
        public void NoStatusBarLayout()
        {
            this.StatusBarVisible = false;            
            this.SDCStatusBarVisible = false;

            // Headers are not moved here. Relayout places lbExtAInfo at y 70 itself when it
            // switches to two panels.
            this.panelA.Location = new Point(0,70);
            this.ucTitleBar1.Location = new Point(0, 0);
        }

        public void ClickLeftButtonHideForm()
        {
            // Removing before adding keeps exactly one subscription, however often this is called.
            this.ucTitleBar1.LeftButton.Tapped -= new EventHandler(LeftButton_Tapped);
            this.ucTitleBar1.LeftButton.Tapped += new EventHandler(LeftButton_Tapped);
            // The tap itself sets no dialog result, so closing is left to LeftButton_Tapped, which
            // detaches the port handlers first.
            this.ucTitleBar1.LeftButton.DialogResult = DialogResult.None;
        }

        /// <summary>
        /// InitializeComponent never assigns this, so Dispose finds it null and skips it.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Always subscribes, whatever the argument.
        /// </summary>
        public void DynamicShowModuleInfo(bool register)
        {
            // The subscription lasts until LeftButton_Tapped detaches both ports, or until the
            // fallback callback passed to UIHelper.UIThread runs.
            RegisterPressureModuleEvent(true);
        }

        /// <summary>
        /// Detaches from both ports before closing, so status events no longer reach this form. It
        /// also restores the single-panel layout and resets _currentType, so the next showing
        /// starts fresh.
        /// </summary>
        public void LeftButton_Tapped(object sender, EventArgs e)
        {
            RegisterPressureModuleEvent(false);
            
            // 70 is the NoStatusBarLayout position for panelA, not the designer's 120.
            this.panelA.Location = new Point(0, 70);
            this.lbExtAInfo.Visible = this.lbExtBInfo.Visible = this.panelB.Visible = false;
            this._currentType = (FunctionType)(-1);

            this.Close();
        }

        /// <summary>
        /// Both ports share one handler and the sender identifies the port. The handlers are always
        /// detached first, so true never double-subscribes and false only detaches.
        /// </summary>
        private void RegisterPressureModuleEvent(bool initilal)
        {
            // Removing a handler that was never added does nothing, so the first call is fine with
            // nothing attached.
            Entity.ExtPA.OnModuleStatusChanged -= ExtP_OnModuleStatusChanged;
            Entity.ExtPB.OnModuleStatusChanged -= ExtP_OnModuleStatusChanged;
            if (initilal)
            {
                Entity.ExtPA.OnModuleStatusChanged += ExtP_OnModuleStatusChanged;
                Entity.ExtPB.OnModuleStatusChanged += ExtP_OnModuleStatusChanged;
            }
        }

        private void ExtP_OnModuleStatusChanged(IModule sender, ModuleStatus status)
        {
            // Only an Active status updates the screen. The second callback detaches both
            // handlers.
            UIHelper.UIThread(this, () =>
            {
                if (status == ModuleStatus.Active)
                {
                    // The sender must be a PressureModule, because the cast result is used without
                    // a check. isNew is true when the active port differs from the one on screen.
                    bool isNew = (this._currentType != ((sender as PressureModule)).FunctionType);
                    this._currentType = (sender as PressureModule).FunctionType;
                    // Example: port A is on screen and port B turns Active. The types differ, so
                    // isNew is true, _currentType becomes B's type and both panels appear. If A is
                    // reported again, isNew is true once more, and panelB being visible would send
                    // it to the same branch anyway.
                    Relayout(isNew);
                }
            }, () => { RegisterPressureModuleEvent(false); });
        }

        /// <summary>
        /// Called from the differential constructor's Load handler and from Active status events.
        /// It reads port data from Entity.ExtPA and Entity.ExtPB at the time of the call, not from
        /// the event sender.
        /// </summary>
        private void Relayout(bool isNew)
        {
            UIHelper.UIThread(this, () =>
            {
                PressureModule module = null;
                // Once panelB is visible, every refresh redraws both ports. Otherwise only the
                // port matching _currentType is redrawn, in panelA.
                if (isNew || this.panelB.Visible)
                {
                    // Port A always goes to panelA and port B to panelB, whichever port raised the
                    // event.
                    module = Entity.ExtPA;
                    this.lbExtAInfo.Text = StringsManager.GetString("DataLogger_ExtA") + StringsManager.GetString("Information_ModuleInfo");
                    this.uclbSerialNumber.TailText = module.SN;
                    this.uclbFirmwareVersion.TailText = module.SWVersion.ToString();
                    this.uclbPressureType.TailText = module.InnerRange.PType == PressureType.Absolute ? StringsManager.GetString("PressureType_Absolute") : StringsManager.GetString("PressureType_Gauge");
                    this.uclbRange.TailText = module.InnerRange.RangeText;

                    module = Entity.ExtPB;
                    // Only LeftButton_Tapped hides panelB again and resets the layout.
                    this.panelB.Visible = true;
                    this.lbExtBInfo.Text = StringsManager.GetString("DataLogger_ExtB") + StringsManager.GetString("Information_ModuleInfo");
                    this.uclbSerialNumber1.TailText = module.SN;
                    this.uclbFirmwareVersion1.TailText = module.SWVersion.ToString();
                    this.uclbPressureType1.TailText = module.InnerRange.PType == PressureType.Absolute ? StringsManager.GetString("PressureType_Absolute") : StringsManager.GetString("PressureType_Gauge");
                    this.uclbRange1.TailText = module.InnerRange.RangeText;

                    // The header sits at y 70 with height 34, so panelA starts at 104. PanelA is
                    // 280 high and ends at 384, header B goes at 404 and ends at 438, and panelB
                    // starts there.
                    this.lbExtAInfo.Location = new Point(0, 70);
                    this.lbExtAInfo.Visible = this.lbExtBInfo.Visible = true;
                    this.panelA.Top = this.lbExtAInfo.Bottom;
                    this.lbExtBInfo.Top = this.panelA.Bottom + 20;
                    this.panelB.Top = this.lbExtBInfo.Bottom;

                    this.lbExtAInfo.BackColor = this.lbExtBInfo.BackColor = SOLVIZA.Resources.ThemesManager.Theme.ListDarkBackClr;                    
                }
                else
                {
                    // Any type other than port A's is shown as port B.
                    module = (this._currentType == FunctionType.ExternalPressureModuleA ? Entity.ExtPA : Entity.ExtPB);

                    // Only panelA's rows change. Its position and the hidden headers are left as
                    // they were.
                    this.uclbSerialNumber.TailText = module.SN;
                    this.uclbFirmwareVersion.TailText = module.SWVersion.ToString();
                    this.uclbPressureType.TailText = module.InnerRange.PType == PressureType.Absolute ? StringsManager.GetString("PressureType_Absolute") : StringsManager.GetString("PressureType_Gauge");
                    this.uclbRange.TailText = module.InnerRange.RangeText;
                }
            }, () => { RegisterPressureModuleEvent(false); });
        }
        /// <summary>
        /// For a multi-range module, adds one disabled row per raw auto range, 70 px apart from y
        /// 400. For example, j = 2 gives y 540 with label suffix 3. When AutoRangeManager is null,
        /// every row gets the error image. A single-range module adds nothing.
        /// </summary>
        private void InitialSubRanges(PressureModule module)
        {
            // True when a multi-range module has no AutoRangeManager. Every row added below then
            // carries the error image.
            bool itemAvaStatus = false;
            List<ucListItem> Items = null;
            if (module.IsMultiRangeModule)
            {
                if (module.AutoRangeManager == null)
                    itemAvaStatus = true;
                Items = new List<ucListItem>();
                // The range count is read once into i. An empty RawAutoRanges array adds no rows.
                for (int i = module.RawAutoRanges.Length, j = 0; j < i; j++)
                {
                    TPressureRange range = module.RawAutoRanges[j];
                    ucListItem listItem = new ucListItem();
                    listItem.Size = new System.Drawing.Size(480, 70);
                    listItem.Location = new System.Drawing.Point(0, 400 + j * 70);
                    listItem.Name = "lbSubRange" + j;
                    listItem.HeadText = StringsManager.GetString("Model_Range") + (j + 1).ToString();
                    // The range text and the accuracy are joined with one space.
                    listItem.TailText = range.RangeText + " " + range.Accuracy;
                    listItem.Visible = true;
                    // Rows are disabled, so they only display values.
                    listItem.Enabled = false;
                    // Setting Parent adds the row to the form's Controls, so it scrolls with the
                    // AutoScroll form and is disposed with it.
                    listItem.Parent = this;
                    if (itemAvaStatus)
                    {
                        listItem.HeadImage = ImagesManager.Message.Error;
                    }
                    Items.Add(listItem);
                }
            }
        }
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
            }
            // The base Dispose also disposes child controls, including the sub-range rows added in
            // code.
            base.Dispose( disposing );
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ucTitleBar1 = new SOLVIZA.UI.Components.ucTitleBar();
            this.uclbRange = new SOLVIZA.Windows.Forms.ucListItem();
            this.uclbPressureType = new SOLVIZA.Windows.Forms.ucListItem();
            this.uclbSerialNumber = new SOLVIZA.Windows.Forms.ucListItem();
            this.uclbFirmwareVersion = new SOLVIZA.Windows.Forms.ucListItem();
            this.uclbRange1 = new SOLVIZA.Windows.Forms.ucListItem();
            this.lbExtName = new SOLVIZA.Windows.Forms.ucListItem();
            this.uclbPressureType1 = new SOLVIZA.Windows.Forms.ucListItem();
            this.uclbSerialNumber1 = new SOLVIZA.Windows.Forms.ucListItem();
            this.uclbFirmwareVersion1 = new SOLVIZA.Windows.Forms.ucListItem();
            this.lbExtAInfo = new SOLVIZA.Windows.Forms.ucLabel();
            this.lbExtBInfo = new SOLVIZA.Windows.Forms.ucLabel();
            this.panelA = new SOLVIZA.Windows.Forms.ucPanel();
            this.panelB = new SOLVIZA.Windows.Forms.ucPanel();
            this.SuspendLayout();
            // 
            // ucTitleBar1
            // 
            this.ucTitleBar1.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar1.Name = "ucTitleBar1";
            this.ucTitleBar1.Style = SOLVIZA.UI.Components.TitleBarStyle.SubForm;
            this.ucTitleBar1.TabIndex = 0;
            // 
            // uclbRange
            // 
            this.uclbRange.Enabled = false;
            this.uclbRange.LocalizableHeadTextKeyword = "Model_Range";
            this.uclbRange.Location = new System.Drawing.Point(0, 70);
            this.uclbRange.Name = "uclbRange";
            this.uclbRange.Size = new System.Drawing.Size(480, 70);
            this.uclbRange.TabIndex = 2;
            this.uclbRange.Text = "Model_Range";
            this.uclbRange.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.Middle;
            // 
            // lbExtName
            // 
            this.lbExtName.Enabled = false;
            this.lbExtName.LocalizableHeadTextKeyword = "SimulateTransmitter_MeasureItem";
            this.lbExtName.Location = new System.Drawing.Point(0, 0);
            this.lbExtName.Name = "lbExtName";
            this.lbExtName.Size = new System.Drawing.Size(480, 70);
            this.lbExtName.TabIndex = 2;
            this.lbExtName.Text = "lbExtName";
            this.lbExtName.Visible = false;
            this.lbExtName.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.Middle;
            // 
            // uclbPressureType
            // 
            this.uclbPressureType.Enabled = false;
            this.uclbPressureType.LocalizableHeadTextKeyword = "Model_PressureType";
            this.uclbPressureType.Location = new System.Drawing.Point(0, 140);
            this.uclbPressureType.Name = "uclbPressureType";
            this.uclbPressureType.Size = new System.Drawing.Size(480, 70);
            this.uclbPressureType.TabIndex = 3;
            this.uclbPressureType.Text = "Model_PressureType";
            this.uclbPressureType.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.Middle;
            // 
            // uclbSerialNumber
            // 
            this.uclbSerialNumber.Enabled = false;
            this.uclbSerialNumber.Location = new System.Drawing.Point(0, 0);
            this.uclbSerialNumber.Name = "uclbSerialNumber";
            this.uclbSerialNumber.Size = new System.Drawing.Size(480, 70);
            this.uclbSerialNumber.TabIndex = 1;
            this.uclbSerialNumber.LocalizableHeadTextKeyword = "SN";
            this.uclbSerialNumber.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.Middle;
            // 
            // uclbFirmwareVersion
            // 
            this.uclbFirmwareVersion.Enabled = false;
            this.uclbFirmwareVersion.LocalizableHeadTextKeyword = "Information_Firmware_Version";
            this.uclbFirmwareVersion.Location = new System.Drawing.Point(0, 210);
            this.uclbFirmwareVersion.Name = "uclbFirmwareVersion";
            this.uclbFirmwareVersion.Size = new System.Drawing.Size(480, 70);
            this.uclbFirmwareVersion.TabIndex = 5;
            this.uclbFirmwareVersion.Text = "Information_Software_Version";
            this.uclbFirmwareVersion.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.Middle;
            // 
            // uclbRange1
            // 
            this.uclbRange1.Enabled = false;
            this.uclbRange1.LocalizableHeadTextKeyword = "Model_Range";
            this.uclbRange1.Location = new System.Drawing.Point(0, 70);
            this.uclbRange1.Name = "uclbRange";
            this.uclbRange1.Size = new System.Drawing.Size(480, 70);
            this.uclbRange1.TabIndex = 2;
            this.uclbRange1.Text = "Model_Range";
            this.uclbRange1.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.Middle;
            // 
            // uclbPressureType1
            // 
            this.uclbPressureType1.Enabled = false;
            this.uclbPressureType1.LocalizableHeadTextKeyword = "Model_PressureType";
            this.uclbPressureType1.Location = new System.Drawing.Point(0, 140);
            this.uclbPressureType1.Name = "uclbPressureType";
            this.uclbPressureType1.Size = new System.Drawing.Size(480, 70);
            this.uclbPressureType1.TabIndex = 3;
            this.uclbPressureType1.Text = "Model_PressureType";
            this.uclbPressureType1.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.Middle;
            // 
            // uclbSerialNumber1
            // 
            this.uclbSerialNumber1.Enabled = false;
            this.uclbSerialNumber1.Location = new System.Drawing.Point(0, 0);
            this.uclbSerialNumber1.Name = "uclbSerialNumber";
            this.uclbSerialNumber1.Size = new System.Drawing.Size(480, 70);
            this.uclbSerialNumber1.TabIndex = 1;
            this.uclbSerialNumber1.LocalizableHeadTextKeyword = "SN";
            this.uclbSerialNumber1.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.Middle;
            // 
            // uclbFirmwareVersion1
            // 
            this.uclbFirmwareVersion1.Enabled = false;
            this.uclbFirmwareVersion1.LocalizableHeadTextKeyword = "Information_Firmware_Version";
            this.uclbFirmwareVersion1.Location = new System.Drawing.Point(0, 210);
            this.uclbFirmwareVersion1.Name = "uclbFirmwareVersion";
            this.uclbFirmwareVersion1.Size = new System.Drawing.Size(480, 70);
            this.uclbFirmwareVersion1.TabIndex = 5;
            this.uclbFirmwareVersion1.Text = "Information_Software_Version";
            this.uclbFirmwareVersion1.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.Middle;
            // 
            // lbExtAInfo
            // 
            this.lbExtAInfo.Location = new System.Drawing.Point(0, 120);
            this.lbExtAInfo.Size = new System.Drawing.Size(480, 34);
            this.lbExtAInfo.Transparent = false;
            this.lbExtAInfo.Enabled = false;
            this.lbExtAInfo.Visible = false;
            // 
            // lbExtBInfo
            // 
            this.lbExtBInfo.Location = new System.Drawing.Point(0, 0);
            this.lbExtBInfo.Size = new System.Drawing.Size(480, 34);
            this.lbExtBInfo.Transparent = false;
            this.lbExtBInfo.Enabled = false;
            this.lbExtBInfo.Visible = false;
            // 
            // panelA
            // 
            this.panelA.Size = new System.Drawing.Size(480, 280);
            this.panelA.Location = new System.Drawing.Point(0, 120);
            this.panelA.Controls.Add(this.uclbFirmwareVersion);
            this.panelA.Controls.Add(this.uclbPressureType);
            this.panelA.Controls.Add(this.uclbRange);
            this.panelA.Controls.Add(this.uclbSerialNumber);
            this.panelA.Controls.Add(this.lbExtName);
            this.panelA.Visible = false;
            // 
            // panelB
            // 
            this.panelB.Size = new System.Drawing.Size(480, 280);
            this.panelB.Location = new System.Drawing.Point(0, 460);
            this.panelB.Controls.Add(this.uclbFirmwareVersion1);
            this.panelB.Controls.Add(this.uclbPressureType1);
            this.panelB.Controls.Add(this.uclbRange1);
            this.panelB.Controls.Add(this.uclbSerialNumber1);
            this.panelB.Visible = false;
            // 
            // ModuleInformationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.panelA);
            this.Controls.Add(this.panelB);
            this.Controls.Add(this.lbExtAInfo);
            this.Controls.Add(this.lbExtBInfo);
            this.Controls.Add(this.ucTitleBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ModuleInformationForm";
            this.Text = "ModuleInformationForm";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
