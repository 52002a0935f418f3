/*
 * Builds a 480 by 800 product information screen from host settings, Bluetooth, the electricity
 * modules, registry system versions, device description versions and up to two external module
 * slots, A and B. InitializeComponent creates the rows on the form, and SetControls moves them
 * into flip pages inside filpControl. RegisterEvent then hooks eight external module objects,
 * SetInfo fills the fixed texts, and refreshSecondPage lays out the external module page. The
 * layout and refresh steps read their slot state from ExternalModules.Entity. refreshSecondPage
 * runs again whenever any hooked module goes online or offline, and its layout work is handed to
 * UIHelper.UIThread.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.BGM111;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Resources;
using SOLVIZA.Resources.Themes;
using SOLVIZA.UI.Base;
using SOLVIZA.UI.Components;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Pressure;
using XmasCE.IO.Log;
using Microsoft.Win32;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.Core.Settings;
using SOLVIZA.Core;
using XmasCE.OS;

namespace SOLVIZA.UI.Setup
{
    /// <summary>
    /// Product information screen. Its pages sit in a flip control below the title bar: basic and
    /// module versions, then system and device description versions, then external modules only
    /// while at least one is online.
    /// </summary>
    public class SystemInfoForm : ucForm 
    {
        /// <summary>
        /// Stays directly on the form at top 50 with a height of 70. All other content sits below
        /// it in filpControl.
        /// </summary>
        private ucTitleBar titleBar;
        private ucListItem liModel;
        private ucListItem liBle;
        private ucListItem liAppVersion;
        private ucListItem liSN;
        private ucListItem liElectrictS;
        private ucListItem liElectricM;
        /// <summary>
        /// The slot A and slot B rows start with the same positions relative to their page: header
        /// 0, version 35, SN 105, range 175 and model type 245. Slot B's rows are moved below A's
        /// at runtime.
        /// </summary>
        private ucListItem liExtAVersion;
        private ucListItem liExtBVersion;
        private ucLabel lbMainBoardInfo;
        private ucLabel lbModuleBoardInfo;
        private ucLabel lbExtAInfo;
        private ucLabel lbExtBInfo;
        private ucLabel lbSystemInfo;
        private ucLabel lbDDInfo;
        private ucListItem ExtASN;
        private ucListItem ExtBSN;
        private ucListItem ExtAModelType;
        private ucListItem ExtBModelType;
        private ucListItem ExtARangeInfo;
        private ucListItem ExtBRangeInfo;
        private ucListItem SystemSoftInfo;
        private ucListItem SystemHardInfo;

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Read once from the current theme when the form is constructed. SetControls uses it as
        /// the background of every section header.
        /// </summary>
        private Color Info_Color = ThemesManager.Theme.ListDarkBackClr;
        /// <summary>
        /// Created by the field initializer, so it exists before InitializeComponent runs.
        /// SetControls gives it its position and size and puts it on the form.
        /// </summary>
        private ucFlipTabControl filpControl = new ucFlipTabControl();
        /// <summary>
        /// firstPage and secondPage are placed in filpControl for good. threePage moves between the
        /// form and filpControl, depending on whether an external module is online.
        /// </summary>
        private ucFlipTabPage firstPage = null, secondPage = null, threePage = null;

        /// <summary>
        /// SetControls must run before SetInfo, because SetInfo adds device description rows to
        /// secondPage. refreshSecondPage runs last, so the external module page shows the current
        /// state when the form opens.
        /// </summary>
        public SystemInfoForm()
        {
            InitializeComponent();

            // Layout is deferred while many rows change parent and position. ResumeLayout(false)
            // at the end does not force an immediate layout pass.
            this.SuspendLayout();

            this.titleBar.Title = StringsManager.GetString("Setup_ProductInfo");
            this.titleBar.Style = TitleBarStyle.WithoutOK;

            // Only the head texts are set here. The values shown as tail texts come from SetInfo.
            this.liModel.HeadText = StringsManager.GetString("Information_Model");
            this.liSN.HeadText = StringsManager.GetString("SN");
            this.liAppVersion.HeadText = StringsManager.GetString("Information_Host");
            this.liBle.HeadText = StringsManager.GetString("Bluetooth");
            this.liElectricM.HeadText = StringsManager.GetString("Information_ElectricityMeasure");
            this.liElectrictS.HeadText = StringsManager.GetString("Information_ElectricitySource");
            this.lbDDInfo.Text = StringsManager.GetString("Information_DD_Version");
            this.lbSystemInfo.Text = StringsManager.GetString("Information_SystemVersion");
            this.SystemHardInfo.HeadText = StringsManager.GetString("Information_System_Hardware_Version");
            this.SystemSoftInfo.HeadText = StringsManager.GetString("Information_System_Software_Version");

            SetControls();
            RegisterEvent(true);
            SetInfo();
            refreshSecondPage();

            this.ResumeLayout(false);
        }

        private void SetControls()
        {
            // Top 120 is the title bar's bottom (50 + 70), and a height of 680 fills the rest of
            // the 800 pixel client area.
            filpControl.Location = new System.Drawing.Point(0, 120);
            filpControl.Size = new System.Drawing.Size(480, 680);
            filpControl.AutoScroll = false;
            // Setting the parent adds the flip control to the form, below the title bar.
            filpControl.Parent = this;

            firstPage = new ucFlipTabPage();
            firstPage.Location = new System.Drawing.Point(0, 0);
            firstPage.Size = new System.Drawing.Size(480, 680);
            // A page of the same size as filpControl, at its origin, so each page fills the whole
            // area under the title bar.
            firstPage.Parent = filpControl;

            // Adding a row to a page's Controls takes it off the form, and its Top is then read
            // relative to the page. First page order: header 0, model 35, SN 105, app version 175,
            // module header 245, Bluetooth 280, electricity M 350, electricity S 420.
            firstPage.Controls.Add(this.lbMainBoardInfo);
            firstPage.Controls.Add(this.lbModuleBoardInfo);
            firstPage.Controls.Add(this.liElectrictS); 
            firstPage.Controls.Add(this.liElectricM);

            if (SOLVIZAHost.BTEnable)
            {
                firstPage.Controls.Add(this.liBle);
            }
            else
            {
                this.liBle.Visible = false;
                // Without Bluetooth the row is hidden and the two rows below it move up by its
                // height. For example, 350 becomes 280 and 420 becomes 350, so no gap is left.
                this.liElectricM.Top -= this.liBle.Height;
                this.liElectrictS.Top -= this.liBle.Height;
            }
            // If adding these rows throws, only the stack trace is logged. The third page is still
            // built, but secondPage may be missing or incomplete.
            try
            {
                firstPage.Controls.Add(this.liAppVersion);
                firstPage.Controls.Add(this.liSN);
                firstPage.Controls.Add(this.liModel);

                secondPage = new ucFlipTabPage();
                secondPage.Location = new System.Drawing.Point(0, 0);
                secondPage.Size = new System.Drawing.Size(480, 680);
                secondPage.Parent = filpControl;
                secondPage.Visible = true;

                // Second page order: system header 0, hardware version 35, software version 105,
                // device description header 175, and device description rows from 210 added by
                // SetInfo.
                secondPage.Controls.Add(this.lbSystemInfo);
                secondPage.Controls.Add(this.lbDDInfo);

                secondPage.Controls.Add(this.SystemSoftInfo);
                secondPage.Controls.Add(this.SystemHardInfo);
            }
            catch (Exception ex)
            {
                LogHelper.WriteDebug(typeof(SystemInfoForm), ex.StackTrace);
            }

            // The third page starts on the form itself and hidden. It becomes a flip page only
            // when it is moved into filpControl while a module is online.
            threePage = new ucFlipTabPage();
            threePage.Location = new System.Drawing.Point(0, 0);
            threePage.Size = new System.Drawing.Size(480, 680);
            threePage.Parent = this;
            threePage.Visible = false;

            // These ten rows leave the form for threePage here, so their positions are relative to
            // threePage from now on.
            threePage.Controls.Add(this.lbExtAInfo);
            threePage.Controls.Add(this.liExtAVersion);
            threePage.Controls.Add(this.ExtASN);
            threePage.Controls.Add(this.ExtAModelType);
            threePage.Controls.Add(this.ExtARangeInfo);
            threePage.Controls.Add(this.lbExtBInfo);
            threePage.Controls.Add(this.liExtBVersion);
            threePage.Controls.Add(this.ExtBSN);
            threePage.Controls.Add(this.ExtBModelType);
            threePage.Controls.Add(this.ExtBRangeInfo);
            // Same visibility rules as refreshSecondPage, applied once while the form is being
            // built.
            if (ExternalModules.Entity.ExtA_Online || ExternalModules.Entity.ExtB_Online)
            {
                // Starts at 1 and becomes 2 only when slot A is online. It is used only to test
                // whether A is online.
                int index = 1;
                threePage.Parent = filpControl;
                threePage.Visible = true;
                // Everything is hidden first, and only the rows for the online slot and its type
                // are shown again.
                this.liExtBVersion.Visible = false;
                this.lbExtBInfo.Visible = false;
                this.ExtBSN.Visible = false;
                this.ExtBModelType.Visible = false;
                this.lbExtAInfo.Visible = false;
                this.liExtAVersion.Visible = false;
                this.ExtASN.Visible = false;
                this.ExtAModelType.Visible = false;
                this.ExtARangeInfo.Visible = false;
                this.ExtBRangeInfo.Visible = false;
                if (ExternalModules.Entity.ExtA_Online)
                {
                    index += 1;
                    lbExtAInfo.Visible = true;
                    liExtAVersion.Visible = true;
                    ExtASN.Visible = true;
                    // Only the Pressure type gets a model type row, which matches the only case in
                    // ReadPressureMuduleInfo that fills ExtAModelType.
                    if (ExternalModules.Entity.ExtA_Online_Type == FunctionType.Pressure)
                    {
                        ExtAModelType.Visible = true;
                    }
                    // A bus module has no range text, so its range row stays hidden.
                    if (ExternalModules.Entity.ExtA_Online_Type != FunctionType.BusExtEx)
                        ExtARangeInfo.Visible = true;
                }

                if (ExternalModules.Entity.ExtPB.IsOnline)
                {
                    // If slot A is offline, index stays 1 and B is not shifted. Otherwise B's rows
                    // move down by A's range row bottom (175 + 70 = 245). Because this adds to B's
                    // current positions, it is only valid once, at form creation.
                    int extBOffset = index == 1 ? 0 : this.ExtARangeInfo.Bottom;
                    lbExtBInfo.Top += extBOffset;
                    liExtBVersion.Top += extBOffset;
                    ExtBSN.Top += extBOffset;
                    ExtBModelType.Top += extBOffset;
                    this.ExtBRangeInfo.Top += extBOffset;
                    this.liExtBVersion.Visible = true;
                    this.lbExtBInfo.Visible = true;
                    this.ExtBSN.Visible = true;
                    if (ExternalModules.Entity.ExtA_Online_Type == FunctionType.ExtPressure)
                        this.ExtBModelType.Visible = true;
                    if (ExternalModules.Entity.ExtB_Online_Type != FunctionType.BusExtEx)
                        ExtBRangeInfo.Visible = true;
                }
            }

            // Every section header shares the theme's dark list background, so the headers stand
            // out from the rows.
            lbExtAInfo.BackColor = lbExtBInfo.BackColor = lbModuleBoardInfo.BackColor = lbMainBoardInfo.BackColor = lbSystemInfo.BackColor = lbDDInfo.BackColor = Info_Color;
        }

        #region 注册事件

        /// <summary>
        /// Handlers are always removed first, so calling this with true more than once never
        /// attaches them twice. Removing a handler that is not attached does nothing. With false,
        /// handlers are only detached.
        /// </summary>
        private void RegisterEvent(bool initialize)
        {

            // The same handler serves all eight module objects: pressure, bus, ExtCC and ExtCO,
            // each for slot A and slot B.
            ExternalModules.Entity.ExtPA.OnModuleStatusChanged -= ExtP_OnModuleStatusChanged;
            ExternalModules.Entity.ExtPB.OnModuleStatusChanged -= ExtP_OnModuleStatusChanged;

            ExternalModules.Entity.ExtBusA.OnModuleStatusChanged -= ExtP_OnModuleStatusChanged;
            ExternalModules.Entity.ExtBusB.OnModuleStatusChanged -= ExtP_OnModuleStatusChanged;

            ExternalModules.Entity.ExtCCA.OnModuleStatusChanged -= ExtP_OnModuleStatusChanged;
            ExternalModules.Entity.ExtCCB.OnModuleStatusChanged -= ExtP_OnModuleStatusChanged;

            ExternalModules.Entity.ExtCOA.OnModuleStatusChanged -= ExtP_OnModuleStatusChanged;
            ExternalModules.Entity.ExtCOB.OnModuleStatusChanged -= ExtP_OnModuleStatusChanged;

            if (initialize)
            {
                // The same eight objects in the same order as the removals above, so every
                // subscription made here has a matching removal.
                ExternalModules.Entity.ExtPA.OnModuleStatusChanged += ExtP_OnModuleStatusChanged;
                ExternalModules.Entity.ExtPB.OnModuleStatusChanged += ExtP_OnModuleStatusChanged;

                ExternalModules.Entity.ExtBusA.OnModuleStatusChanged += ExtP_OnModuleStatusChanged;
                ExternalModules.Entity.ExtBusB.OnModuleStatusChanged += ExtP_OnModuleStatusChanged;

                ExternalModules.Entity.ExtCCA.OnModuleStatusChanged += ExtP_OnModuleStatusChanged;
                ExternalModules.Entity.ExtCCB.OnModuleStatusChanged += ExtP_OnModuleStatusChanged;

                ExternalModules.Entity.ExtCOA.OnModuleStatusChanged += ExtP_OnModuleStatusChanged;
                ExternalModules.Entity.ExtCOB.OnModuleStatusChanged += ExtP_OnModuleStatusChanged;
            }
        }

        /// <summary>
        /// The sender is ignored. A change in any of the eight modules rebuilds both slots from
        /// ExternalModules.Entity.
        /// </summary>
        private void ExtP_OnModuleStatusChanged(SOLVIZA.Module.Base.IModule sender, SOLVIZA.Module.Base.ModuleStatus status)
        {
            // Only connect and disconnect change which rows exist, so other status changes do not
            // rebuild the page.
            if (status == ModuleStatus.Online || status == ModuleStatus.Offline)
            {
                refreshSecondPage();
            }

        }

        #endregion

        #region 基本信息编辑基本信息
        /// <summary>
        /// Any exception stops the remaining texts from being set and is only logged.
        /// </summary>
        private void SetInfo()
        {
            try
            {

                // Header texts for the two sections of the first page.
                lbMainBoardInfo.Text = StringsManager.GetString("Information_BasicInfo");
                lbModuleBoardInfo.Text = StringsManager.GetString("ModulesInfo");

                this.liModel.TailText = SOLVIZAHost.Model;
                this.liSN.TailText = SOLVIZAHost.SerialNumber;
                // The host values are taken as they are. Only the app version needs ToString.
                this.liAppVersion.TailText = SOLVIZAHost.AppVersion.ToString();
                // The firmware version is read even when Bluetooth is disabled and its row is
                // hidden.
                this.liBle.TailText = BLEService.Instance.FirmwareVersion;

                // Each electricity row shows the hardware version as its tail text and the
                // software version as its additional tail text.
                this.liElectricM.TailText = ElectricityM.Entity.HWVersion.Text;
                this.liElectricM.TailAdditionalText = ElectricityM.Entity.SWVersion.Text;

                this.liElectrictS.TailText = ElectricityS.Entity.HWVersion.Text;
                this.liElectrictS.TailAdditionalText = ElectricityS.Entity.SWVersion.Text;

                string hwVersion, swVersion;

                // The out arguments are in the order software, then hardware. The return value is
                // ignored, so a failed read leaves the rows empty.
                GetSystemVersion(out swVersion, out hwVersion);
                this.SystemHardInfo.TailText = hwVersion;
                this.SystemSoftInfo.TailText = swVersion;

                // May return null. The check below treats null the same as an empty list.
                var devDic = DDVersion.GetDDVersionList();

                // The device description section appears only when HART is enabled and at least
                // one entry exists. Otherwise its header is hidden and no rows are added.
                if (SOLVIZAHost.HARTEnable && devDic != null && devDic.Values.Count > 0)
                {
                    lbDDInfo.Visible = true;
                    // One row per entry, each 480 by 70 and placed directly on secondPage.
                    for (int i = 0; i < devDic.Values.Count; i++)
                    {
                        ucListItem ddInfo = new ucListItem();
                        // Rows start just under the section header (175 + 34 = 209) and are 70
                        // high. For example, the third entry goes at 210 + 2 * 70 = 350.
                        ddInfo.Location = new System.Drawing.Point(0, 210 + i * 70);
                        ddInfo.Size = new System.Drawing.Size(480, 70);

                        // Rows follow the dictionary's value order.
                        ddInfo.HeadText = devDic.Values.ToArray()[i].Version;
                        ddInfo.TailText = devDic.Values.ToArray()[i].VersionDate;

                        // Disabled, information-only rows, set up like the fixed rows created in
                        // InitializeComponent.
                        ddInfo.Enabled = false;
                        ddInfo.ItemStyle = ListItemStyle.OnlyInfo;

                        secondPage.Controls.Add(ddInfo);
                    }
                }
                else
                {
                    // The header is hidden and no rows are created, so the rest of the second page
                    // is left empty.
                    lbDDInfo.Visible = false;

                }
            }
            catch(Exception ex)
            {
                LogHelper.WriteDebug(typeof(SystemInfoForm), ex.StackTrace);
            }
        }

        #endregion

        #region 读取 压力信息
        /// <summary>
        /// Fills the texts for each online slot based on its function type. Types with an empty
        /// case, or with no case at all, leave the rows' previous texts.
        /// </summary>
        private void ReadPressureMuduleInfo()
        {
            // The header text is the slot name followed directly by the module info text, with no
            // separator added here.
            if (ExternalModules.Entity.ExtA_Online)
            {
                lbExtAInfo.Text = StringsManager.GetString("DataLogger_ExtA")
                    + StringsManager.GetString("Information_ModuleInfo");
                // The online type picks which module object supplies the texts: Pressure and
                // PressureExA read ExtPA, OTI0005A reads ExtCCA, OTO0005A reads ExtCOA, and
                // BusExtEx reads ExtBusA.
                switch (ExternalModules.Entity.ExtA_Online_Type)
                {
                    case FunctionType.Pressure:
                        // Any pressure type other than absolute is shown as gauge.
                        ExtAModelType.TailText = ExternalModules.Entity.ExtPA.InnerRange.PType == XmasCE.Application.Core.PressureType.Abs ?
                            StringsManager.GetString("PressureType_Absolute") :
                            StringsManager.GetString("PressureType_Gauge");
                        liExtAVersion.TailText = ExternalModules.Entity.ExtPA.SWVersion.Text;
                        ExtASN.TailText = ExternalModules.Entity.ExtPA.SN;
                        ExtARangeInfo.TailText = ExternalModules.Entity.ExtPA.InnerRange.RangeText;
                        break;
                    case FunctionType.OTI0005A:
                        liExtAVersion.TailText = ExternalModules.Entity.ExtCCA.SWVersion.Text;
                        ExtASN.TailText = ExternalModules.Entity.ExtCCA.SN;
                        ExtARangeInfo.TailText = ExternalModules.Entity.ExtCCA.InnerRange.RangeText;
                        break;
                    case FunctionType.OTO0005A:
                        liExtAVersion.TailText = ExternalModules.Entity.ExtCOA.SWVersion.Text;
                        ExtASN.TailText = ExternalModules.Entity.ExtCOA.SN;
                        ExtARangeInfo.TailText = ExternalModules.Entity.ExtCOA.InnerRange.RangeText;
                        break;
                    // Same as Pressure except that no model type text is written.
                    case FunctionType.PressureExA:
                        liExtAVersion.TailText = ExternalModules.Entity.ExtPA.SWVersion.Text;
                        ExtASN.TailText = ExternalModules.Entity.ExtPA.SN;
                        ExtARangeInfo.TailText = ExternalModules.Entity.ExtPA.InnerRange.RangeText;
                        break;
                    // Bus modules have no range, which is why their range row stays hidden.
                    case FunctionType.BusExtEx:
                        liExtAVersion.TailText = ExternalModules.Entity.ExtBusA.SWVersion.Text;
                        ExtASN.TailText = ExternalModules.Entity.ExtBusA.SN;
                        break;
                    // Type B values seen in slot A write nothing, so the version, SN and range
                    // rows keep whatever they showed before.
                    case FunctionType.OTO0005B:
                        break;
                    case FunctionType.PressureExB:
                        break;
                }
            }
            if (ExternalModules.Entity.ExtB_Online)
            {
                lbExtBInfo.Text = StringsManager.GetString("DataLogger_ExtB")
                    + StringsManager.GetString("Information_ModuleInfo");

                // Slot B mapping: ExtPressure and PressureExB read ExtPB, OTI0005B reads ExtCCB,
                // OTO0005B reads ExtCOB, and BusExtEx reads ExtBusB.
                switch (ExternalModules.Entity.ExtB_Online_Type)
                {
                    // Only this case fills ExtBModelType, which refreshSecondPage shows only for
                    // ExtPressure.
                    case FunctionType.ExtPressure:
                        ExtBModelType.TailText = ExternalModules.Entity.ExtPB.InnerRange.PType == XmasCE.Application.Core.PressureType.Abs ?
                            StringsManager.GetString("PressureType_Absolute") :
                            StringsManager.GetString("PressureType_Gauge");
                        liExtBVersion.TailText = ExternalModules.Entity.ExtPB.SWVersion.Text;
                        ExtBSN.TailText = ExternalModules.Entity.ExtPB.SN;
                        ExtBRangeInfo.TailText = ExternalModules.Entity.ExtPB.InnerRange.RangeText;
                        break;
                    case FunctionType.OTI0005B:
                        liExtBVersion.TailText = ExternalModules.Entity.ExtCCB.SWVersion.Text;
                        ExtBSN.TailText = ExternalModules.Entity.ExtCCB.SN;
                        ExtBRangeInfo.TailText = ExternalModules.Entity.ExtCCB.InnerRange.RangeText;
                        break;
                    case FunctionType.OTO0005B:
                        liExtBVersion.TailText = ExternalModules.Entity.ExtCOB.SWVersion.Text;
                        ExtBSN.TailText = ExternalModules.Entity.ExtCOB.SN;
                        ExtBRangeInfo.TailText = ExternalModules.Entity.ExtCOB.InnerRange.RangeText;
                        break;
                    case FunctionType.PressureExB:
                        liExtBVersion.TailText = ExternalModules.Entity.ExtPB.SWVersion.Text;
                        ExtBSN.TailText = ExternalModules.Entity.ExtPB.SN;
                        ExtBRangeInfo.TailText = ExternalModules.Entity.ExtPB.InnerRange.RangeText;
                        break;
                    case FunctionType.BusExtEx:
                        liExtBVersion.TailText = ExternalModules.Entity.ExtBusB.SWVersion.Text;
                        ExtBSN.TailText = ExternalModules.Entity.ExtBusB.SN;
                        break;
                    // A type A value seen in slot B writes nothing and leaves the earlier texts.
                    case FunctionType.OTI0005A:
                        break;
                }
            }
        }
        #endregion

        #region 刷新第二个界面
        /// <summary>
        /// Rebuilds the external module page and can be called from module event threads. The body
        /// is passed to UIHelper.UIThread to run against this form. The second callback detaches
        /// the module handlers.
        /// </summary>
        private void refreshSecondPage()
        {


            // The first callback rebuilds the page. The second is passed to UIHelper.UIThread
            // together with it.
            UIHelper.UIThread(this, () =>
            {
                // Suspends layout on the form while rows are hidden, moved and shown, and resumes
                // once all of them are placed.
                this.SuspendLayout();
                // All rows are hidden first so that a module that went offline leaves nothing
                // behind.
                this.lbExtAInfo.Visible = false;
                this.liExtAVersion.Visible = false;
                this.ExtASN.Visible = false;
                this.ExtAModelType.Visible = false;
                this.liExtBVersion.Visible = false;
                this.lbExtBInfo.Visible = false;
                this.ExtBSN.Visible = false;
                this.ExtBModelType.Visible = false;
                this.ExtARangeInfo.Visible = false;
                this.ExtBRangeInfo.Visible = false;

                if (ExternalModules.Entity.ExtA_Online || ExternalModules.Entity.ExtB_Online)
                {

                    // Moves the page into the flip control. This is repeated on each refresh, even
                    // when the page is already there.
                    threePage.Parent = filpControl;
                    threePage.Visible = true;
                    // As in SetControls, a value other than 1 means slot A is online.
                    int index = 1;
                    if (ExternalModules.Entity.ExtA_Online)
                    {
                        index += 1;
                        lbExtAInfo.Visible = true;
                        liExtAVersion.Visible = true;
                        ExtASN.Visible = true;
                        // The visibility rules match the texts that ReadPressureMuduleInfo writes
                        // for slot A.
                        if (ExternalModules.Entity.ExtA_Online_Type == FunctionType.Pressure)
                            ExtAModelType.Visible = true;
                        if (ExternalModules.Entity.ExtA_Online_Type != FunctionType.BusExtEx)
                            ExtARangeInfo.Visible = true;
                    }

                    if (ExternalModules.Entity.ExtB_Online)
                    {
                        // B's block starts at the bottom of A's last visible row. Examples:
                        // pressure gives the model type row (245 + 70 = 315), a bus module gives
                        // the SN row (105 + 70 = 175), any other type gives the range row (175 +
                        // 70 = 245), and 0 when A is offline.
                        int extBTop = index != 1 ? ((ExternalModules.Entity.ExtA_Online_Type == FunctionType.Pressure) ?
                            this.ExtAModelType.Bottom :
                            ((ExternalModules.Entity.ExtA_Online_Type != FunctionType.BusExtEx) ? this.ExtARangeInfo.Bottom : this.ExtASN.Bottom)) : 0;

                        // Positions are set absolutely, so repeated refreshes never drift. B's
                        // order is header, version, SN, range, then model type. With extBTop = 245,
                        // these are 245, 279, 349, 419 and 489.
                        this.lbExtBInfo.Top = extBTop;
                        // Each row's Top is taken from the row above, so B's block always follows
                        // extBTop without gaps, whatever was shown before.
                        this.liExtBVersion.Top = this.lbExtBInfo.Bottom;
                        this.ExtBSN.Top = this.liExtBVersion.Bottom;
                        this.ExtBRangeInfo.Top = this.ExtBSN.Bottom;
                        this.ExtBModelType.Top = this.ExtBRangeInfo.Bottom;
                        // Version, header and SN are always shown for slot B. The model type and
                        // range rows depend on the type.
                        this.liExtBVersion.Visible = true;
                        this.lbExtBInfo.Visible = true;
                        this.ExtBSN.Visible = true;
                        // The model type row is shown only for ExtPressure, the one slot B case
                        // that writes its text.
                        if (ExternalModules.Entity.ExtB_Online_Type == FunctionType.ExtPressure)
                            this.ExtBModelType.Visible = true;
                        if (ExternalModules.Entity.ExtB_Online_Type != FunctionType.BusExtEx)
                            ExtBRangeInfo.Visible = true;
                    }
                    // Texts are filled only when a slot is online. With nothing online, the page
                    // is hidden and its old texts stay.
                    ReadPressureMuduleInfo();
                }
                else
                {
                    // threePage is created in SetControls, which the constructor runs before the
                    // first refresh.
                    if (this.threePage != null)
                    {
                        this.threePage.Visible = false;
                        // Moving the page back to the form takes it out of filpControl, and the
                        // flip control is repainted without it.
                        this.threePage.Parent = this;
                        // Repaints the flip control now, so it no longer shows the removed page.
                        filpControl.Refresh();
                    }
                }
                // Without an argument, any pending layout is performed now.
                this.ResumeLayout();

            }, () =>
            {
                // Detaches all eight module handlers, leaving the module objects without this
                // form's handler.
                RegisterEvent(false);
            });
        }
        #endregion

        /// <summary>
        /// Reads the kernel and board versions from the registry. Both outputs start empty. If the
        /// key is missing, Registry.GetValue returns null and ToString throws. The method then
        /// returns false, and any value already read is kept. If only the value is missing, the ""
        /// default is used.
        /// </summary>
        private bool GetSystemVersion(out string softVer, out string hardVer)
        {

            // Both outputs must be assigned before the try block because they are out parameters.
            // An empty string is what SetInfo shows if reading fails.
            softVer = String.Empty;
            hardVer = String.Empty;
            try
            {
                // The kernel version is read first and goes to softVer, and the board version goes
                // to hardVer. If the key is missing, the first read throws, so both stay empty.
                softVer = Registry.GetValue("HKEY_LOCAL_MACHINE\\Ident", "KernelVersion", "").ToString();
                hardVer = Registry.GetValue("HKEY_LOCAL_MACHINE\\Ident", "BoardVersion", "").ToString();

            }
            catch
            {
                // Every exception is swallowed here, and the caller only sees false.
                return false;
            }

            // Reaching this point means both values were read, each possibly as the "" default.
            return true;
        }

        /// <summary>
        /// Disposes the components container when there is one and disposing is true, then lets the
        /// base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every fixed row and header and gives it a 480 wide size, a Top and an
        /// information-only style. The form is set to 480 by 800, borderless, DPI scaling at 96.
        /// Most rows are added to the form here, and SetControls later moves them into the flip
        /// pages. lbSystemInfo, lbDDInfo, SystemHardInfo and SystemSoftInfo are created here but
        /// are placed only by SetControls.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new ucTitleBar();
            this.liElectrictS = new ucListItem();
            this.liElectricM = new ucListItem();
            this.liBle = new ucListItem();
            this.liAppVersion = new ucListItem();
            this.liSN = new ucListItem();
            this.liModel = new ucListItem();
            this.lbMainBoardInfo = new ucLabel();
            this.lbModuleBoardInfo = new ucLabel();
            this.liExtAVersion = new ucListItem();
            this.liExtBVersion = new ucListItem();
            this.lbExtAInfo = new ucLabel();
            this.lbExtBInfo = new ucLabel();
            this.lbDDInfo = new ucLabel();
            this.lbSystemInfo = new ucLabel();
            this.ExtAModelType = new ucListItem();
            this.ExtBModelType = new ucListItem();
            this.ExtASN = new ucListItem();
            this.ExtBSN = new ucListItem();
            this.ExtARangeInfo = new ucListItem();
            this.ExtBRangeInfo = new ucListItem();
            this.SystemHardInfo = new ucListItem();
            this.SystemSoftInfo = new ucListItem();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.titleBar.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.TabIndex = 0;
            // 
            // ExtASN
            // 
            this.ExtASN.Location = new System.Drawing.Point(0, 105);
            this.ExtASN.Size = new System.Drawing.Size(480, 70);
            this.ExtASN.Enabled = false;
            this.ExtASN.LocalizableHeadTextKeyword = "SN";
            this.ExtASN.ItemStyle = ListItemStyle.OnlyInfo;
            // 
            // ExtBSN
            // 
            this.ExtBSN.Location = new System.Drawing.Point(0, 105);
            this.ExtBSN.Size = new System.Drawing.Size(480, 70);
            this.ExtBSN.Enabled = false;
            this.ExtBSN.LocalizableHeadTextKeyword = "SN";
            this.ExtBSN.ItemStyle = ListItemStyle.OnlyInfo;
            // 
            // ExtAModelType
            // 
            this.ExtAModelType.Location = new System.Drawing.Point(0, 245);
            this.ExtAModelType.Size = new System.Drawing.Size(480, 70);
            this.ExtAModelType.LocalizableHeadTextKeyword = "Model_PressureType";
            this.ExtAModelType.Enabled = false;
            this.ExtAModelType.ItemStyle = ListItemStyle.OnlyInfo;
            // 
            // ExtBModelType
            // 
            this.ExtBModelType.Location = new System.Drawing.Point(0, 245);
            this.ExtBModelType.Size = new System.Drawing.Size(480, 70);
            this.ExtBModelType.LocalizableHeadTextKeyword = "Model_PressureType";
            this.ExtBModelType.Enabled = false;
            this.ExtBModelType.ItemStyle = ListItemStyle.OnlyInfo;
            // 
            // liExtAVersion
            // 
            this.liExtAVersion.Location = new System.Drawing.Point(0, 35);
            this.liExtAVersion.Size = new System.Drawing.Size(480, 70);
            this.liExtAVersion.Enabled = false;
            this.liExtAVersion.LocalizableHeadTextKeyword = "Information_Firmware_Version";
            this.liExtAVersion.ItemStyle = ListItemStyle.OnlyInfo;
            // 
            // lbExtAInfo
            // 
            this.lbExtAInfo.Location = new System.Drawing.Point(0, 0);
            this.lbExtAInfo.Size = new System.Drawing.Size(480, 34);
            this.lbExtAInfo.Transparent = false;
            this.lbExtAInfo.Enabled = false;
            // 
            // lbExtBInfo
            // 
            this.lbExtBInfo.Location = new System.Drawing.Point(0, 0);
            this.lbExtBInfo.Size = new System.Drawing.Size(480, 34);
            this.lbExtBInfo.Transparent = false;
            this.lbExtBInfo.Enabled = false;
            // 
            // liExtBVersion
            // 
            this.liExtBVersion.Location = new System.Drawing.Point(0, 35);
            this.liExtBVersion.Size = new System.Drawing.Size(480, 70);
            this.liExtBVersion.Enabled = false;
            this.liExtBVersion.LocalizableHeadTextKeyword = "Information_Firmware_Version";
            this.liExtBVersion.ItemStyle = ListItemStyle.OnlyInfo;
            // 
            // ExtARangeInfo
            // 
            this.ExtARangeInfo.Location = new System.Drawing.Point(0, 175);
            this.ExtARangeInfo.Size = new System.Drawing.Size(480, 70);
            this.ExtARangeInfo.Enabled = false;
            this.ExtARangeInfo.LocalizableHeadTextKeyword = "Model_Range";
            this.ExtARangeInfo.ItemStyle = ListItemStyle.OnlyInfo;
            // 
            // ExtBRangeInfo
            // 
            this.ExtBRangeInfo.Location = new System.Drawing.Point(0, 175);
            this.ExtBRangeInfo.Size = new System.Drawing.Size(480, 70);
            this.ExtBRangeInfo.Enabled = false;
            this.ExtBRangeInfo.LocalizableHeadTextKeyword = "Model_Range";
            this.ExtBRangeInfo.ItemStyle = ListItemStyle.OnlyInfo;
            // 
            // lbMainBoardInfo
            // 
            this.lbMainBoardInfo.Location = new System.Drawing.Point(0, 0);
            this.lbMainBoardInfo.Size = new System.Drawing.Size(480, 34);
            this.lbMainBoardInfo.Enabled = false;
            this.lbMainBoardInfo.Transparent = false;
            // 
            // lbModuleBoardInfo
            // 
            this.lbModuleBoardInfo.Location = new System.Drawing.Point(0, 245);
            this.lbModuleBoardInfo.Size = new System.Drawing.Size(480, 34);
            this.lbModuleBoardInfo.Enabled = false;
            this.lbModuleBoardInfo.Transparent = false;
            // 
            // lbSystemInfo
            // 
            this.lbSystemInfo.Location = new System.Drawing.Point(0, 0);
            this.lbSystemInfo.Size = new System.Drawing.Size(480, 34);
            this.lbSystemInfo.Enabled = false;
            this.lbSystemInfo.Transparent = false;
            // 
            // lbDDInfo
            // 
            this.lbDDInfo.Location = new System.Drawing.Point(0, 175);
            this.lbDDInfo.Size = new System.Drawing.Size(480, 34);
            this.lbDDInfo.Enabled = false;
            this.lbDDInfo.Transparent = false;
            // 
            // liElectrictS
            // 
            this.liElectrictS.Location = new System.Drawing.Point(0, 420);
            this.liElectrictS.Name = "liElectrictS";
            this.liElectrictS.Size = new System.Drawing.Size(480, 70);
            this.liElectrictS.TabIndex = 7;
            this.liElectrictS.Text = "ucListItem1";
            this.liElectrictS.Enabled = false;
            this.liElectrictS.ItemStyle = ListItemStyle.OnlyInfo;
            // 
            // liElectricM
            // 
            this.liElectricM.Location = new System.Drawing.Point(0, 350);
            this.liElectricM.Name = "liElectricM";
            this.liElectricM.Size = new System.Drawing.Size(480, 70);
            this.liElectricM.TabIndex = 6;
            this.liElectricM.Enabled = false;
            this.liElectricM.ItemStyle = ListItemStyle.OnlyInfo;
            // 
            // liBle
            // 
            this.liBle.Location = new System.Drawing.Point(0, 280);
            this.liBle.Name = "liOS";
            this.liBle.Size = new System.Drawing.Size(480, 70);
            this.liBle.TabIndex = 5;
            this.liBle.Text = "ucListItem1";
            this.liBle.Enabled = false;
            this.liBle.ItemStyle = ListItemStyle.OnlyInfo;
            // 
            // SystemHardInfo
            // 
            this.SystemHardInfo.Location = new System.Drawing.Point(0, 35);
            this.SystemHardInfo.Name = "SystemHardInfo";
            this.SystemHardInfo.Size = new System.Drawing.Size(480, 70);
            this.SystemHardInfo.LocalizableHeadTextKeyword = "Information_System_Hardware_Version";
            this.SystemHardInfo.Enabled = false;
            this.SystemHardInfo.ItemStyle = ListItemStyle.OnlyInfo;
            // 
            // SystemSoftInfo
            // 
            this.SystemSoftInfo.Location = new System.Drawing.Point(0, 105);
            this.SystemSoftInfo.Name = "SystemSoftInfo";
            this.SystemSoftInfo.Size = new System.Drawing.Size(480, 70);
            this.SystemSoftInfo.LocalizableHeadTextKeyword = "Information_System_Software_Version";
            this.SystemSoftInfo.Enabled = false;
            this.SystemSoftInfo.ItemStyle = ListItemStyle.OnlyInfo;
            // 
            // liAppVersion
            // 
            this.liAppVersion.Location = new System.Drawing.Point(0, 175);
            this.liAppVersion.Name = "liAppVersion";
            this.liAppVersion.Size = new System.Drawing.Size(480, 70);
            this.liAppVersion.TabIndex = 4;
            this.liAppVersion.Text = "ucListItem1";
            this.liAppVersion.Enabled = false;
            this.liAppVersion.ItemStyle = ListItemStyle.OnlyInfo;
            // 
            // liSN
            // 
            this.liSN.Location = new System.Drawing.Point(0, 105);
            this.liSN.Name = "liSN";
            this.liSN.Size = new System.Drawing.Size(480, 70);
            this.liSN.TabIndex = 3;
            this.liSN.Enabled = false;
            this.liSN.ItemStyle = ListItemStyle.OnlyInfo;
            // 
            // liModel
            // 
            this.liModel.Location = new System.Drawing.Point(0, 35);
            this.liModel.Name = "liModel";
            this.liModel.Size = new System.Drawing.Size(480, 70);
            this.liModel.TabIndex = 2;
            this.liModel.Text = "ucListItem1";
            this.liModel.Enabled = false;
            this.liModel.ItemStyle = ListItemStyle.OnlyInfo;
            // 
            // SystemInfoForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.liModel);
            this.Controls.Add(this.liSN);
            this.Controls.Add(this.liAppVersion);
            this.Controls.Add(this.liExtAVersion);
            this.Controls.Add(this.liExtBVersion);
            this.Controls.Add(this.lbExtBInfo);
            this.Controls.Add(this.lbExtAInfo);
            this.Controls.Add(this.ExtAModelType);
            this.Controls.Add(this.ExtBModelType);
            this.Controls.Add(this.ExtASN);
            this.Controls.Add(this.ExtBSN);
            this.Controls.Add(this.liElectricM);
            this.Controls.Add(this.liElectrictS);
            this.Controls.Add(this.liBle);
            this.Controls.Add(this.lbModuleBoardInfo);
            this.Controls.Add(this.lbMainBoardInfo);
            this.Controls.Add(this.ExtARangeInfo);
            this.Controls.Add(this.ExtBRangeInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SystemInfoForm";
            this.Text = "SystemInfoForm";
            this.ResumeLayout(false);
        }
    }
}
