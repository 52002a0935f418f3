/*
 * Edits a private copy of a pressure channel configuration: resolution digits, pressure type,
 * reading rate or auto range, stability check and tare. The constructor copies the passed config
 * into Config and fills every row's text. Assigning Pressurechannel afterwards rebuilds the
 * resolution choices and the auto-range list, and it reads Config and the pressure type row, so it
 * must come after construction. LayoutForm moves the rows onto flip tab pages. Each handler writes
 * its result straight into Config, and GetMultiRangeIndex turns the auto-range row back into the
 * channel's index.
 */
using System;
using System.Windows.Forms;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Module.Functions;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Resources;
using SOLVIZA.Core;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.UI.Components;
using SOLVIZA.Core.Settings;

namespace SOLVIZA.UI.Base.SettingForms
{
    public partial class PressureSettingFrom : ucForm
    {
        //自动量程
        bool isMultiRange = false;
        /// <summary>
        /// Set only by the two-argument constructor, after the one-argument constructor has run.
        /// LayoutForm reads it to hide the pressure type row and move the rows below it up by
        /// another 75 pixels.
        /// </summary>
        bool isDiff = false;
        /// <summary>
        /// A new object built in the constructor from the caller's config. The event handlers edit
        /// this object and leave the caller's config untouched.
        /// </summary>
        public SOLVIZA.Module.ChannelConfigs.PressureConfig Config;
        protected SOLVIZA.Module.BaseChannels.PressureChannel _pressurechannel = null;
        /// <summary>
        /// Assign only after construction: the setter reads Config.Digits, Config.UnitID and
        /// PressureTypeItem.SelectedIndex, and the constructor sets all of these.
        /// </summary>
        public SOLVIZA.Module.BaseChannels.PressureChannel Pressurechannel
        {
            get { return _pressurechannel; }
            set
            {
                _pressurechannel = value;
                if (_pressurechannel != null)
                {
                    // A seventh digit is offered for an accuracy value of 0.01 or lower, a quartz
                    // sensor, or either differential function type. Otherwise the list stops at 6,
                    // and the next line maps Digits 4 to 7 onto rows 0 to 3.
                    if (_pressurechannel.InnerRange.AccuracyValue <= 0.01 || _pressurechannel.IsQuartzSensor
                        || _pressurechannel.FunctionType == Module.Base.FunctionType.DifferentialPressure
                        || _pressurechannel.FunctionType == Module.Base.FunctionType.DifferentialPressure_1)
                    {
                        //分辨力4～7
                        ResolutionItem.OptionsTexts = new string[] { "4", "5", "6", "7" };
                    }
                    else
                    {
                        //分辨力4～6
                        ResolutionItem.OptionsTexts = new string[] { "4", "5", "6" };
                    }
                    //显示当前值
                    ResolutionItem.SelectedIndex = Config.Digits - 4;

                    //自动量程
                    isMultiRange = _pressurechannel.IsMultiRangeModule;
                    // Kept in a field because LayoutForm and GetMultiRangeIndex both read it
                    // later.
                    if (isMultiRange)
                    {
                        // Row 0 of the pressure type selects gauge ranges and any other row
                        // selects absolute ranges, given in the unit from Config.UnitID.
                        lbMulRange.OptionsTexts = _pressurechannel.AutoRangeManager.GetRangeSettings((PressureTypeItem.SelectedIndex == 0 ? XmasCE.Application.Core.PressureType.PressureTypeGuage : XmasCE.Application.Core.PressureType.PressureTypeAbs), (XmasCE.Application.Core.PressureUnit)XmasCE.Application.Core.Units.GetUnitById(Config.UnitID));
                        // Row 0 stands for the manager's special index 0x80, and each real index n
                        // sits one row lower. For example, SelectIndex 2 shows row 3.
                        lbMulRange.SelectedIndex = (_pressurechannel.AutoRangeManager.SelectIndex == 0x80) ? 0 : ((_pressurechannel.AutoRangeManager.SelectIndex) + 1);
                    }
                }
            }
        }
        /// <summary>
        /// Reverses the mapping made in the Pressurechannel setter: row 0 gives 0x80 and row k
        /// gives k − 1, so row 3 gives 2. Returns -1 when the channel has no multi-range module.
        /// </summary>
        public int GetMultiRangeIndex()
        {
            if (isMultiRange)
            {
                return lbMulRange.SelectedIndex == 0 ? 0x80 : (lbMulRange.SelectedIndex - 1);
            }
            return -1;
        }
        public PressureSettingFrom(SOLVIZA.Module.ChannelConfigs.PressureConfig config)
        {
            InitializeComponent();
            this.SuspendLayout();
            // Sums 9·10^i for i from 0 to 6, which is 9 + 90 + … + 9000000 = 9999999. The result
            // bounds the tare entry to ±Max in TareItem_Tapped.
            for (int i = 0; i < 7; i++)
            {
                Max += Convert.ToInt32(9 * Math.Pow(10, i));
            }
            //copy config
            Config = new SOLVIZA.Module.ChannelConfigs.PressureConfig();
            // Scalar fields are copied one by one. The filter, stable and tare settings go through
            // their own constructors, and for data statistics only the Enable flag is set on
            // Config's existing object.
            Config.Digits = config.Digits;
            Config.PType = config.PType;
            Config.UnitID = config.UnitID;
            Config.IsSupportReadRateChange = config.IsSupportReadRateChange;
            Config.PMReadingRate = config.PMReadingRate;
            Config.FilterConfig = new SOLVIZA.Module.Functions.FilterConfig(config.FilterConfig);
            Config.StableConfig = new SOLVIZA.Module.Functions.StableConfig(config.StableConfig);
            Config.DataStatisticsConfig.Enable = config.DataStatisticsConfig.Enable;
            Config.TareConfig = new TareConfig(config.TareConfig);


            //测量速率
            lbtnRate.HeadText = StringsManager.GetString("Reading_Rate");
            // The reading rate text is taken from the caller's config. Config holds the same
            // number at this point.
            lbtnRate.TailText = string.Format("{0}{1}", config.PMReadingRate.ToString(), StringsManager.GetString("TimesPerSec"));

            //压力类型
            if (config.PType == XmasCE.Application.Core.PressureType.PressureTypeGuage)
            {
                // If PType is neither gauge nor absolute, the row keeps its default selection.
                PressureTypeItem.SelectedIndex = 0;
            }
            else if (config.PType == XmasCE.Application.Core.PressureType.PressureTypeAbs)
            {
                PressureTypeItem.SelectedIndex = 1;
            }
            //皮重
            lbTareUnit.Enabled = TareItem.Enabled = TareEnableSwitch.SwitchOn = Config.TareConfig.Enable;

            // Title and the tare switch header come from StringsManager at run time. The tare
            // switch header is two strings joined together.
            ucTitleBar1.Title = StringsManager.GetString("Measure_Pressure");
            TareEnableSwitch.HeadText = StringsManager.GetString("Tare") + StringsManager.GetString("Settings_HeadCorrection_Enable");
            //稳定性
            StableToleranceItem.Enabled = StabilityTimeItem.Enabled = StabilityEnableSwitch.SwitchOn = Config.StableConfig.Enable;
            StabilityTimeItem.TailText = string.Format("{0}s", Config.StableConfig.StableTimeSeconds.ToString());
            // The tolerance is shown with three decimals and the %F.S suffix, for example
            // ±0.010%F.S.
            StableToleranceItem.TailText = string.Format("±{0}%F.S", TextFormat.Format(Config.StableConfig.StableTolerance, 3));
            // Decimals shown = Digits minus the integer digits counted by Integerbits. For
            // example, Digits 5 and a value with two integer digits gives three decimals.
            TareItem.TailText = TextFormat.Format(Config.TareConfig.TareValue,
                Config.Digits - XmasCE.Conversion.TextConverter.Integerbits(config.TareConfig.TareValue));
            // The as cast yields null when the unit is not a PressureUnit, and unit.Name is read
            // on the next line.
            XmasCE.Application.Core.PressureUnit unit = XmasCE.Application.Core.Units.GetUnitById(Config.TareConfig.UnitID) as XmasCE.Application.Core.PressureUnit;
            lbTareUnit.TailText = string.Format("{0}", unit.Name);

            // Maps Digits 4–7 onto rows 0–3. Any other value leaves the resolution row as the
            // designer set it.
            switch (config.Digits)
            {
                case 4:
                    ResolutionItem.SelectedIndex = 0;
                    break;
                case 5:
                    ResolutionItem.SelectedIndex = 1;
                    break;
                case 6:
                    ResolutionItem.SelectedIndex = 2;
                    break;
                case 7:
                    ResolutionItem.SelectedIndex = 3;
                    break;
                default:
                    break;
            }
            // Runs after the switches have set the Enabled states, so the row styles match them.
            RefreshConstrlStyle();
            this.ResumeLayout();
        }
        /// <summary>
        /// The one-argument constructor runs in full before isDiff is stored. Nothing in that
        /// constructor depends on isDiff.
        /// </summary>
        public PressureSettingFrom(SOLVIZA.Module.ChannelConfigs.PressureConfig config, bool isDiff)
            : this(config)
        {
            this.isDiff = isDiff;
        }
        /// <summary>
        /// 模块设置界面用
        /// </summary>
        public void LayoutForm()
        {
            // All reparenting and moving is done inside the lambda passed to UIHelper.UIThread
            // with this form.
            XmasCE.OS.UIHelper.UIThread(this, (() =>
            {
                this.SuspendLayout();
                // A 480×680 flip tab control is placed under the 120-pixel header band, with a
                // first page that holds the rows.
                fliptabControl = new ucFlipTabControl();
                fliptabControl.Size = new System.Drawing.Size(480, 680);
                fliptabControl.Location = new System.Drawing.Point(0, 120);
                fliptabControl.Parent = this;

                page = new ucFlipTabPage();
                page.Location = new System.Drawing.Point(0, 120);
                page.Size = new System.Drawing.Size(480, 680);
                page.Parent = fliptabControl;

                // With no rate row and no auto-range row, the rate slot at y 150 is empty. The
                // rows below it are therefore moved up 75 pixels, or 150 when isDiff also hides
                // the pressure type row.
                if (Config.IsSupportReadRateChange == false && !isMultiRange)
                {
                    lbtnRate.Visible = false;
                    ResolutionItem.Parent = this.page;
                    // Example with isDiff true: StabilityEnableSwitch moves from 225 to 75 and
                    // TareItem from 525 to 375. lbTareUnit is placed at 450, just under TareItem.
                    int offset = 0;
                    if (isDiff)
                    {
                        offset = 75;
                        PressureTypeItem.Visible = false;
                    }
                    // When the host does not allow changing the pressure type, the row stays
                    // visible but is disabled and loses its tail image.
                    if (!SOLVIZAHost.IsSupportPTypeChange)
                    {
                        PressureTypeItem.Enabled = false;
                        PressureTypeItem.TailImageVisible = false;
                    }
                    PressureTypeItem.Parent = this.page;
                    StabilityEnableSwitch.Parent = this.page;
                    StabilityTimeItem.Parent = this.page;
                    StableToleranceItem.Parent = this.page;
                    TareEnableSwitch.Parent = this.page;
                    TareItem.Parent = this.page;
                    lbTareUnit.Parent = this.page;

                    // The Top changes are relative to each row's current position, so a second
                    // call to LayoutForm would move the rows again.
                    lbTareUnit.Location = new System.Drawing.Point(0, 525 - offset);
                    StabilityEnableSwitch.Top -= 75 + offset;
                    StableToleranceItem.Top -= 75 + offset;
                    StabilityTimeItem.Top -= 75 + offset;
                    TareEnableSwitch.Top -= 75 + offset;
                    TareItem.Top -= 75 + offset;
                }
                else
                {
                    // Offset stays 0 here, so the Top subtractions below leave every row at its
                    // designer position.
                    int offset = 0;
                    if (!SOLVIZAHost.IsSupportPTypeChange)
                    {
                        PressureTypeItem.Enabled = false;
                        PressureTypeItem.TailImageVisible = false;
                    }
                    // lbMulRange and lbtnRate share the slot at y 150, and only one of them is
                    // shown.
                    lbMulRange.Visible = isMultiRange;
                    lbtnRate.Visible = !isMultiRange;
                    lbMulRange.Parent = page;
                    lbtnRate.Parent = page;
                    ResolutionItem.Parent = this.page;
                    PressureTypeItem.Parent = this.page;
                    StabilityEnableSwitch.Parent = this.page;
                    StabilityTimeItem.Parent = this.page;
                    StableToleranceItem.Parent = this.page;
                    TareEnableSwitch.Parent = this.page;
                    TareItem.Parent = this.page;
                    lbtnRate.Visible = !isMultiRange;
                        
                    //位置计算
                    lbMulRange.Top -= offset;
                    lbtnRate.Top -= offset;
                    StabilityEnableSwitch.Top -= offset;
                    StabilityTimeItem.Top -= offset;
                    StableToleranceItem.Top -= offset;
                    TareEnableSwitch.Top -= offset;
                    TareItem.Top -= offset;
                    // A second page is created, and lbTareUnit, alone on it, keeps its designer
                    // location at the top.
                    page = new ucFlipTabPage();
                    page.Location = new System.Drawing.Point(0, 120);
                    page.Size = new System.Drawing.Size(480, 680);
                    page.Parent = fliptabControl;
                    lbTareUnit.Parent = this.page;
                }

                this.ResumeLayout();
            }));



        }
        /// <summary>
        /// Config.PType is updated on every change. For a multi-range module, the range list is
        /// rebuilt for the new type, because the available ranges depend on it.
        /// </summary>
        private void PressureTypeItem_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            if (PressureTypeItem.SelectedIndex == 0)
            {
                Config.PType = XmasCE.Application.Core.PressureType.PressureTypeGuage;
            }
            else
                Config.PType = XmasCE.Application.Core.PressureType.PressureTypeAbs;
            if (_pressurechannel!=null && _pressurechannel.IsMultiRangeModule)
            {
                lbMulRange.OptionsTexts = _pressurechannel.AutoRangeManager.GetRangeSettings(Config.PType, (XmasCE.Application.Core.PressureUnit)XmasCE.Application.Core.Units.GetUnitById(Config.UnitID));
                lbMulRange.Refresh();
            }
        }
        /// <summary>
        /// Maps Enabled to ListItem3 or ListItem3_Disable. Call it after any change to these rows'
        /// Enabled state.
        /// </summary>
        private void RefreshConstrlStyle()
        {
            this.TareItem.ItemStyle = this.TareItem.Enabled ? ListItemStyle.ListItem3 : ListItemStyle.ListItem3_Disable;
            this.lbTareUnit.ItemStyle = this.lbTareUnit.Enabled ? ListItemStyle.ListItem3 : ListItemStyle.ListItem3_Disable;
            this.StabilityTimeItem.ItemStyle = this.StabilityTimeItem.Enabled ? ListItemStyle.ListItem3 : ListItemStyle.ListItem3_Disable;
            this.StableToleranceItem.ItemStyle = this.StableToleranceItem.Enabled ? ListItemStyle.ListItem3 : ListItemStyle.ListItem3_Disable;
        }

        /// <summary>
        /// Digits is the row index plus 4, so row 2 gives 6 digits.
        /// </summary>
        private void ResolutionItem_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            Config.Digits = ResolutionItem.SelectedIndex + 4;
            // The tare value is rounded by formatting it to the new decimal count and parsing it
            // back. It passes through float before being stored.
            Config.TareConfig.TareValue = (float)Convert.ToDouble(TextFormat.Format(Config.TareConfig.TareValue,
                                                                  Config.Digits - XmasCE.Conversion.TextConverter.Integerbits(Config.TareConfig.TareValue)));
            TareItem.TailText = TextFormat.Format(Config.TareConfig.TareValue,
                    Config.Digits - XmasCE.Conversion.TextConverter.Integerbits(Config.TareConfig.TareValue));
            // Also writes the digits into the static DifferentialPressureModuleConfig.Resolution,
            // outside this form's Config.
            SOLVIZA.Core.Settings.DifferentialPressureModuleConfig.Resolution = Config.Digits;
        }

        /// <summary>
        /// The rate is limited to 1–10 with no decimals, and the dialog's Value is cast to int on
        /// OK.
        /// </summary>
        private void lbtnRate_Tapped(object sender, EventArgs e)
        {
            using (NewNumericBox numBox = new NewNumericBox(1, 10, 0))
            {
                numBox.Title = lbtnRate.Text;
                numBox.Style = TextStyle.NumberDecimal;
                //控件设置值必须大于等于最小值!!
                numBox.Value = Config.PMReadingRate ;
                if (numBox.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Config.PMReadingRate = (int)numBox.Value ;
                    lbtnRate.TailText = string.Format("{0}{1}", Config.PMReadingRate.ToString(), StringsManager.GetString("TimesPerSec"));
                }
            }
        }

        /// <summary>
        /// One switch sets the tare flag in Config and enables or disables the tare value and unit
        /// rows together.
        /// </summary>
        private void TareEnableSwitch_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            lbTareUnit.Enabled = TareItem.Enabled = Config.TareConfig.Enable = TareEnableSwitch.SwitchOn;
            RefreshConstrlStyle();
        }

        /// <summary>
        /// Decimals allowed in the dialog default to 6. When the shown tare text is not "0" and
        /// parses, GetDicimals derives the count from the current Digits instead.
        /// </summary>
        private void TareItem_Tapped(object sender, EventArgs e)
        {
            int decimals = 6;  //非法的小数位数
            if (TareItem.TailText!="0")
            {
                double tmp = 0;
                if (XmasCE.Conversion.TextConverter.TryParse(TareItem.TailText, out tmp))
                {
                    decimals = GetDicimals(tmp); //计算正常的小数位数
                }
            }
            using (NewNumericBox TareForm = new NewNumericBox(-Max, Max, decimals))
            {
                TareForm.Title = StringsManager.GetString("Tare");
                TareForm.Value = Config.TareConfig.TareValue;
                if (TareForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Formats the entered value with its own decimal count, then stores the parsed
                    // string and shows that same string, so the stored and displayed values agree.
                    string tmp = TextFormat.Format(TareForm.Value, GetDicimals(TareForm.Value),false); //输入显示多少位用多少位
                    Config.TareConfig.TareValue = double.Parse(tmp);
                    TareItem.TailText = tmp;
                }
            }
        }
        /// <summary>
        /// For example, Digits 5 and a value with 7 integer digits gives −2, which is clamped to 0.
        /// </summary>
        private int GetDicimals(double value)
        {
            int decimals = Config.Digits - XmasCE.Conversion.TextConverter.Integerbits(value);  //算正常的小数位数
            return decimals < 0 ? 0 : decimals;
        }
        //稳定性
        private void StableToleranceItem_Tapped(object sender, EventArgs e)
        {
            // The tolerance is limited to 0.003–1 with three decimals and is rounded to three
            // places again before storing.
            using (NewNumericBox tolerance = new NewNumericBox(0.003, 1, 3))
            {
                tolerance.Title = StringsManager.GetString("Stable_Tolerance");
                tolerance.Value = Config.StableConfig.StableTolerance;
                if (tolerance.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Config.StableConfig.StableTolerance = Math.Round(tolerance.Value, 3);
                    StableToleranceItem.TailText = string.Format("±{0}%F.S", TextFormat.Format(Config.StableConfig.StableTolerance, 3, false));
                }
            }
        }

        private void StabilityTimeItem_Tapped(object sender, EventArgs e)
        {
            // The stable time is limited to whole seconds from 1 to 60.
            using (NewNumericBox stabilityTime = new NewNumericBox(1, 60, 0))
            {
                stabilityTime.Style = TextStyle.NumberDecimal;
                stabilityTime.Value = Config.StableConfig.StableTimeSeconds;
                stabilityTime.Title = StringsManager.GetString("Stable_TimeSeconds");
                if (stabilityTime.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Config.StableConfig.StableTimeSeconds = (int)stabilityTime.Value;
                    StabilityTimeItem.TailText = string.Format("{0}s", Config.StableConfig.StableTimeSeconds.ToString());
                }
            }
        }

        /// <summary>
        /// Mirrors the tare switch: it sets Config.StableConfig.Enable and enables the time and
        /// tolerance rows together.
        /// </summary>
        private void StabilityEnableSwitch_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            this.StableToleranceItem.Enabled = this.StabilityTimeItem.Enabled = Config.StableConfig.Enable = this.StabilityEnableSwitch.SwitchOn;
            RefreshConstrlStyle();
        }

        /// <summary>
        /// Does nothing until Pressurechannel is assigned, since the unit choices come from the
        /// channel's UnitOptions. The chosen name is looked up to store its Id and show its Name.
        /// </summary>
        private void lbTareUnit_Tapped(object sender, EventArgs e)
        {
            if (_pressurechannel != null)
            {
                using (SelectionsBoxForm selectBoxFrom = new SelectionsBoxForm(_pressurechannel.UnitOptions, null))
                {
                    if (selectBoxFrom.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        Config.TareConfig.UnitID = XmasCE.Application.Core.Units.GetUnitByName(selectBoxFrom.Selected).Id;
                        lbTareUnit.TailText = string.Format("{0}", XmasCE.Application.Core.Units.GetUnitByName(selectBoxFrom.Selected).Name);
                    }
                }
            }
        }

    }


}
