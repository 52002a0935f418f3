/*
 * Lets an operator step an output value up and down through a list of points between the two ends
 * of a range, with a label that shows the range or the current value and opens an editor when
 * tapped. An OpenManualStep overload sets up a session: it fixes the working range, the starting
 * value and the step percent, then ReCalculatePoints fills the point list that the previous and
 * next buttons walk. When OutputManager is set, step and point-pick changes are sent through
 * ChannelManager.Entity.StartOutput, and a failed call sounds an error and restores the old value.
 * With a channel attached, the range and step percent are stored in its ManualStepConfig and
 * saved. A valve mode swaps the computed points for a fixed list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;

using XmasCE.Conversion;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Functions;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Core;
using SOLVIZA.Resources;
namespace SOLVIZA.UI.Base.ManualStep
{
    public partial class ucManualStep : ucUserControl
    {
        /// <summary>
        /// 阀调试的阀手操点集合
        /// </summary>
        List<double> _valveManualsPoints = new List<double>
            {
                3.8,4.0,4.2,8.0,12.0,16.0,19.8,20.0,20.2
            };

        /// <summary>
        /// Popup menu that InitMenu fills with 75-pixel-high items; the designer's Dispose releases
        /// it along with the control.
        /// </summary>
        public SOLVIZA.UI.Components.ucMenu stepMenuForm = new SOLVIZA.UI.Components.ucMenu();
        /// <summary>
        /// Valve item: it is created hidden at the same y offset (150) as the custom item, so only
        /// the custom item shows in that slot until the valve item is made visible.
        /// </summary>
        private SOLVIZA.Windows.Forms.ucMenuItem btnValve;
        private SOLVIZA.Windows.Forms.ucMenuItem btnCustom;

        /// <summary>
        /// True while the fixed valve points are in use. It makes the CurrentValue setter show the
        /// value in the label, and it makes the step handlers and SetValue write neighbouring
        /// points into the button captions instead of percentages.
        /// </summary>
        bool isValve = false;
        public ucManualStep()
        {            
            _isCurrentmA = false;
            this.InitializeComponent();
            this.btnNextStep.Image = SOLVIZA.Resources.ImagesManager.General.ManaulStepRightButton;
            this.btnNextStep.ActiveImage = SOLVIZA.Resources.ImagesManager.General.ManaulStepRightButton;
            this.btnNextStep.TransParent = true;
            
            this.btnPreStep.Image = SOLVIZA.Resources.ImagesManager.General.ManaulStepLeftButton;
            this.btnPreStep.ActiveImage = SOLVIZA.Resources.ImagesManager.General.ManaulStepLeftButton;
            this.btnPreStep.TransParent = true;
            this.lblRange.Transparent = true;

            Border = false;
            BottomBorder = false;
            // Set through the property so that both button captions read 25%; channel is still
            // null at this point, so nothing is persisted.
            StepPercent = 0.25;
            // A height of 225 fits three stacked 75-pixel menu items, matching InitMenu, where the
            // valve and custom items share the third slot.
            this.stepMenuForm.Size = new System.Drawing.Size(200, 225);
        }

        /// <summary>
        /// Backing field. BtnValveClick, UpdateRange and the channel overload of OpenManualStep
        /// write it directly, which skips the caption update and the persistence done by the
        /// setter.
        /// </summary>
        double _StepPercent;
        /// <summary>
        /// Setting the step rewrites both button captions as a percentage (0.25 becomes "25%").
        /// When a channel is attached, it also stores the value in that channel's ManualStepConfig
        /// and saves the settings. Any exception on the save path is swallowed.
        /// </summary>
        private double StepPercent
        {
            get
            {
                return _StepPercent;
            }
            set
            {
                _StepPercent = value;
                btnNextStep.Text = (_StepPercent * 100).ToString() + "%";
                btnPreStep.Text = (_StepPercent * 100).ToString() + "%";

                try
                {
                    if (channel != null)
                    {
                        ManualStepConfig config = null;
                        // Only ESGeneralResChannel and CurrentOutput channels have a
                        // ManualStepConfig read here; every other type leaves config null.
                        switch (channel.ChannelType)
                        {
                            case ChannelType.UNKNOWN:
                                break;
                            case ChannelType.AIChannel:
                                break;
                            case ChannelType.ESGeneralResChannel:
                                config = (channel as SOLVIZA.Module.ElectricS.Channels.ElectricSChannel).ChannelSettings.ManualStepConfig;

                                break;
                            case ChannelType.ESPotentiometerChannel:
                                break;
                            case ChannelType.ESRTDChannel:
                                break;
                            case ChannelType.ESThermocoupleChannel:
                                break;
                            case ChannelType.ESThermoResChannel:
                                break;
                            case ChannelType.ESValveChannel:
                                break;
                            case ChannelType.CurrentOutput:
                                config = (channel as SOLVIZA.Module.CurrentOutput.CurrentOutputModule).ChannelSettings.ManualStepConfig;
                                break;
                        }
                        // Without a saved config, a new one is built from the channel's own range
                        // plus this step percent. For channel types with no config slot, that
                        // config is built but not stored, and SaveChannelSettings still runs.
                        if (config == null) 
                            { config = new ManualStepConfig(channel.Range, value); }
                        else
                            { config.StepPercent = value; }

                        // Writes the config back, so that a newly created config is attached to
                        // the channel before saving.
                        switch (channel.ChannelType)
                        {
                            case ChannelType.UNKNOWN:
                                break;
                            case ChannelType.AIChannel:
                                break;
                            case ChannelType.ESGeneralResChannel:
                                (channel as SOLVIZA.Module.ElectricS.Channels.ElectricSChannel).ChannelSettings.ManualStepConfig = config;

                                break;
                            case ChannelType.ESPotentiometerChannel:
                                break;
                            case ChannelType.ESRTDChannel:
                                break;
                            case ChannelType.ESThermocoupleChannel:
                                break;
                            case ChannelType.ESThermoResChannel:
                                break;
                            case ChannelType.ESValveChannel:
                                break;
                            case ChannelType.CurrentOutput:
                                (channel as SOLVIZA.Module.CurrentOutput.CurrentOutputModule).ChannelSettings.ManualStepConfig = config;
                                break;
                        }
                        
                        channel.SaveChannelSettings();
                    }
                }
                catch { }
            }
        }



        /// <summary>
        /// Last value output, rounded by the CurrentValue setter; SetValue writes this field
        /// directly, bypassing the rounding and the valve label.
        /// </summary>
        double currentValue;
        /// <summary>
        /// Selects per-value dynamic decimals from ESFrequencyChannel and the text-formatted
        /// variant of the range dialog.
        /// </summary>
        bool _isFrequencyChannel;
        bool _isCurrentmA;
        /// <summary>
        /// Acts as a switch: while it is null, no output is requested. Apart from the first output
        /// in the channel overload of OpenManualStep, outputs go through
        /// ChannelManager.Entity.StartOutput with channel argument 1, not through this object.
        /// </summary>
        public IOutputable OutputManager = null;
        /// <summary>
        /// Points the step buttons walk, ordered from LRV towards URV: they ascend for a rising
        /// range and descend for a falling one. In valve mode they are replaced by the fixed valve
        /// list.
        /// </summary>
        List<double> _ManualPointsList = new List<double>();
        /// <summary>
        /// Set only by the channel overload of OpenManualStep; while it is non-null, the
        /// StepPercent and Range setters persist their values to it.
        /// </summary>
        BaseChannel channel = null;
        private double CurrentValue
        {
            get
            {
                return currentValue;
            }
            // Rounds to the decimals suited to the value (the range's decimals, or dynamic ones
            // for frequency channels). In valve mode it also shows the value in the label, so 4
            // becomes "... 04.00 ...".
            set
            {
                currentValue = Math.Round(value, GetCurrentValueDecimals(value));

                if (isValve) lblRange.Text = string.Format("... {0} ...", this.currentValue.ToString("00.00"));
            }
        }
        /// <summary>
        /// Working range. OpenManualStep and UpdateRange sometimes assign this field directly,
        /// which skips the persistence in the Range setter.
        /// </summary>
        TRange range;

        /// <summary>
        /// Stores a TNoLimitRange copy of the value. When a channel is attached, it also copies the
        /// copy's ends and unit ID into the channel's ManualStepConfig and saves; failures are
        /// logged at debug level with the stack trace.
        /// </summary>
        private TRange Range
        {
            get
            {
                return range;
            }
            set
            {
                range = new TNoLimitRange(value);
                try
                {
                    if (channel != null)
                    {
                        ManualStepConfig config = null;
                        switch (channel.ChannelType)
                        {
                            case ChannelType.UNKNOWN:
                                break;
                            case ChannelType.AIChannel:
                                break;
                            case ChannelType.ESGeneralResChannel:
                                config = (channel as SOLVIZA.Module.ElectricS.Channels.ElectricSChannel).ChannelSettings.ManualStepConfig;
                                break;
                            case ChannelType.ESPotentiometerChannel:
                                break;
                            case ChannelType.ESRTDChannel:
                                break;
                            case ChannelType.ESThermocoupleChannel:
                                break;
                            case ChannelType.ESThermoResChannel:
                                break;
                            case ChannelType.ESValveChannel:
                                break;
                            case ChannelType.CurrentOutput:
                                config = (channel as SOLVIZA.Module.CurrentOutput.CurrentOutputModule).ChannelSettings.ManualStepConfig;
                                break;
                        }
                        // With no saved config, the new one is seeded from channel.Range, not from
                        // the range just assigned; an existing config takes the new ends and unit.
                        if (config == null) 
                            { config = new ManualStepConfig(channel.Range); }
                        else
                            { config.RangeLower = range.LRV; config.RangeUpper = range.URV; config.UnitID = range.Unit.Id; }

                        switch (channel.ChannelType)
                        {
                            case ChannelType.UNKNOWN:
                                break;
                            case ChannelType.AIChannel:
                                break;
                            case ChannelType.ESGeneralResChannel:
                                (channel as SOLVIZA.Module.ElectricS.Channels.ElectricSChannel).ChannelSettings.ManualStepConfig = config;
                                break;
                            case ChannelType.ESPotentiometerChannel:
                                break;
                            case ChannelType.ESRTDChannel:
                                break;
                            case ChannelType.ESThermocoupleChannel:
                                break;
                            case ChannelType.ESThermoResChannel:
                                break;
                            case ChannelType.ESValveChannel:
                                break;
                            case ChannelType.CurrentOutput:
                                (channel as SOLVIZA.Module.CurrentOutput.CurrentOutputModule).ChannelSettings.ManualStepConfig = config;
                                break;
                        }
                        channel.SaveChannelSettings();
                    }
                }
                catch(Exception e) { XmasCE.IO.Log.LogHelper.WriteDebug(typeof(ucManualStep), e.StackTrace); }                
            }

        }
        /// <summary>
        /// Outer limits captured when a session opens; the range dialogs use their minimum and
        /// maximum as allowed bounds, so a user-set range stays within them.
        /// </summary>
        double URV;
        double LRV;
        /// <summary>
        /// Decimals used to format the range ends in lblRange; UpdateDecimals keeps them current.
        /// </summary>
        int _LRVDisplayDecimals;
        int _URVDisplayDecimals;

        /// <summary>
        /// Fills stepMenuForm with stacked 75-pixel items: 25% at the top, 100% below it, then the
        /// hidden valve item and the custom item, both at y 150. Rounded corners go on the first
        /// and last items only.
        /// </summary>
        private void InitMenu()
        {
            SOLVIZA.Windows.Forms.ucMenuItem menuItem = new SOLVIZA.Windows.Forms.ucMenuItem();
            menuItem.Text = "25%";
            menuItem.ClickedHandler += new System.EventHandler(this.Btn25Click);
            menuItem.TopLeftRound = true;
            menuItem.Round = true;
            menuItem.TopRightRound = true;
            //让item能穿过HMI按钮的border
            menuItem.Border = true;
            menuItem.DownBorder = true;
            menuItem.Location = new System.Drawing.Point(0, 0);
            menuItem.Size = new System.Drawing.Size(200, 75);
            menuItem.Parent = stepMenuForm;

            menuItem = new SOLVIZA.Windows.Forms.ucMenuItem();
            menuItem.Text = "100%";
            //让item能穿过HMI按钮的border
            menuItem.Border = true;
            menuItem.DownBorder = true;
            menuItem.ClickedHandler += new System.EventHandler(this.Btn100Click);
            menuItem.Location = new System.Drawing.Point(0, 75);
            menuItem.Size = new System.Drawing.Size(200, 75);
            menuItem.Parent = stepMenuForm;

            this.btnValve = new SOLVIZA.Windows.Forms.ucMenuItem();

            this.btnValve.Text = "Valve";
            //让item能穿过HMI按钮的border
            this.btnValve.Border = true;
            this.btnValve.DownBorder = true;
            this.btnValve.ClickedHandler += new System.EventHandler(this.BtnValveClick);
            this.btnValve.Location = new System.Drawing.Point(0, 150);
            this.btnValve.Size = new System.Drawing.Size(200, 75);
            this.btnValve.Visible = false;
            this.btnValve.Parent = stepMenuForm;

            this.btnCustom = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.btnCustom.BottomLeftRound = true;
            this.btnCustom.Round = true;
            this.btnCustom.BottomRightRound = true;
            // The caption comes from a localized string key rather than fixed text, the same key
            // the custom dialog uses for its title.
            this.btnCustom.LocalizableTextKeyword = "StepMode_Custom";
            this.btnCustom.ClickedHandler += new System.EventHandler(this.BtnCustomClick);
            this.btnCustom.Location = new System.Drawing.Point(0, 150);
            this.btnCustom.Size = new System.Drawing.Size(200, 75);
            this.btnCustom.Parent = stepMenuForm;
        }
        /// <summary>
        /// Maps menu tags to the handlers the menu items use: "0" is 25%, "1" is 100%, "2" is
        /// custom and "valve" is valve mode; any other tag does nothing.
        /// </summary>
        public void MenuEventDispatcher(string tag)
        {
            switch (tag)
            {
                case "0":
                    Btn25Click(this,null);
                    break;
                case "1":
                    Btn100Click(this,null);
                    break;
                case "2":
                    BtnCustomClick(this, null);
                    break;
                case "valve":
                    BtnValveClick(this, null);
                    break;

            }
        }
        /// <summary>
        /// Sets the step through the property, so the captions update and the value is saved. It
        /// then rebuilds the points, leaves valve mode and shows the range again. The current value
        /// is kept, so the next step moves to the first point beyond it.
        /// </summary>
        private void Btn25Click(object sender, EventArgs e)
        {
            this.StepPercent = 0.25;
            ReCalculatePoints(StepPercent);
            isValve = false;

            lblRange.Text = string.Format("{0}~{1}",
                                                TextConverter.Format(range.LRV, _LRVDisplayDecimals, false),
                                                TextConverter.Format(range.URV, _URVDisplayDecimals, false));
        }

        /// <summary>
        /// Same sequence with a step of 1, which leaves only the two range ends as points, for
        /// example 4 and 20.
        /// </summary>
        private void Btn100Click(object sender, EventArgs e)
        {
            this.StepPercent = 1;
            ReCalculatePoints(StepPercent);
            isValve = false;

            lblRange.Text = string.Format("{0}~{1}",
                                                TextConverter.Format( range.LRV, _LRVDisplayDecimals ,false),
                                                TextConverter.Format( range.URV, _URVDisplayDecimals ,false));
        }

        /// <summary>
        /// Loads the fixed valve points and writes _StepPercent directly as 1. This lets the step
        /// handlers' non-zero check pass without changing captions or saving the stored percentage.
        /// The captions become the neighbours of the start point: previous 3.80, next 4.20.
        /// </summary>
        private void BtnValveClick(object sender, EventArgs e)
        {
            _ManualPointsList.Clear();
            _ManualPointsList.AddRange(_valveManualsPoints);
            this._StepPercent = 1;
            btnNextStep.Text = _ManualPointsList[2].ToString("0.00");
            btnPreStep.Text = _ManualPointsList[0].ToString("0.00");
            
            // isValve is set before CurrentValue so that the setter writes the value into the
            // label; the start value is the second point, 4.0. A failed output here sounds an
            // error but keeps the new value.
            isValve = true;
            CurrentValue = _ManualPointsList[1];
            if (OutputManager != null)
                if (!ChannelManager.Entity.StartOutput(1, CurrentValue, null)) { Core.Sound.Error(); }
        }
        /// <summary>
        /// Asks for a percentage seeded from the current step times 100 and, on OK, applies it as a
        /// fraction. Entering 20 gives 0.2, which yields six points: LRV and then every 20% up to
        /// URV.
        /// </summary>
        private void BtnCustomClick(object sender, EventArgs e)
        {
            using (Components.NewNumericBox numBox = new Components.NewNumericBox(1, 100, 0, null))
            {

                numBox.Style = SOLVIZA.Windows.Forms.TextStyle.LocalText;

                numBox.Title = StringsManager.GetString("StepMode_Custom");
                numBox.Value = this.StepPercent * 100;

                if (numBox.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.StepPercent = numBox.Value / 100;
                    ReCalculatePoints(StepPercent);
                    isValve = false;

                    lblRange.Text = string.Format("{0}~{1}",
                                                        TextConverter.Format(range.LRV, _LRVDisplayDecimals, false),
                                                        TextConverter.Format(range.URV, _URVDisplayDecimals, false));
                }
            }
        }

        /// <summary>
        /// Moves to the first point past CurrentValue in the range's direction: with points 4, 8,
        /// 12, 16, 20 and value 12, the result is 16. When no point lies past it, the value wraps
        /// to LRV (or to the first valve point), and i is reset to 0 so the captions treat that
        /// point as current.
        /// </summary>
        private void btnNextStep_Click(object sender, EventArgs e)
        {
            
            // The tap is ignored while the step is zero, the case in which ReCalculatePoints
            // builds no points.
            if (this.StepPercent != 0)
            {
                // The old value is kept so it can be restored if the output fails.
                double currentValue = this.CurrentValue;
                double newValue = range.LRV;
                if (this.isValve)
                {
                    newValue = _ManualPointsList[0];
                }
                int i = 0;
                for (; i < _ManualPointsList.Count; i++)
                {
                    // For a falling range (LRV above URV) the list descends, so the next point is
                    // the first one below the current value.
                    if (range.LRV < range.URV && _ManualPointsList[i] > this.CurrentValue)
                    {
                        newValue = _ManualPointsList[i];
                        break;
                    }
                    else if (range.LRV > range.URV && _ManualPointsList[i] < this.CurrentValue)
                    {
                        newValue = _ManualPointsList[i];
                        break;
                    }
                }

                if (!(i < _ManualPointsList.Count))
                {
                    i = 0;
                }

                this.CurrentValue = newValue;
                // On output failure, an error sound plays and the old value is restored before any
                // caption changes.
                if (OutputManager != null)
                    if (!ChannelManager.Entity.StartOutput(1, CurrentValue, null))
                    {
                        Core.Sound.Error();
                        this.CurrentValue = currentValue; return;
                    }

                // In valve mode, the previous caption shows the value just left and the next
                // caption shows the point after the new one, wrapping to the first point at the
                // end of the list.
                if (isValve)
                {
                    btnPreStep.Text = currentValue.ToString("0.00");
                    btnNextStep.Text = _ManualPointsList[i + 1 >= _ManualPointsList.Count ? 0 : i + 1].ToString("0.00");
                }
            }
        }

        /// <summary>
        /// Mirror of the next handler: it scans from the end for the last point before CurrentValue
        /// in the range's direction, so it goes from 12 to 8 with points 4 to 20. When none is
        /// found, it wraps to URV (or to the last valve point) and resets i to the last index.
        /// </summary>
        private void btnPreStep_Click(object sender, EventArgs e)
        {
            
            if (this.StepPercent != 0)
            {
                double currentValue = this.CurrentValue;
                double newValue = range.URV;
                if (isValve)
                {
                    newValue = _ManualPointsList[_ManualPointsList.Count - 1];
                }
                int i = _ManualPointsList.Count - 1;
                for (; !(i < 0); i--)
                {
                    if (range.LRV < range.URV && _ManualPointsList[i] < this.CurrentValue)
                    {
                        newValue = _ManualPointsList[i];
                        break;
                    }
                    else if (range.LRV > range.URV && _ManualPointsList[i] > this.CurrentValue)
                    {
                        newValue = _ManualPointsList[i];
                        break;
                    }
                }

                if (i < 0)
                {
                    i = _ManualPointsList.Count - 1;
                }
                this.CurrentValue = newValue;
                if (OutputManager != null)
                    if (!ChannelManager.Entity.StartOutput(1, this.CurrentValue, null))
                    {
                        Core.Sound.Error();
                        this.CurrentValue = currentValue; return;
                    }

                // The previous caption shows the point before the new one, wrapping to the last
                // point, and the next caption shows the value just left.
                if (isValve)
                {
                    btnPreStep.Text = _ManualPointsList[i - 1 < 0 ? _ManualPointsList.Count - 1 : i - 1].ToString("0.00");
                    btnNextStep.Text = currentValue.ToString("0.00");
                }
            }
        }

        #region 如果没有介质实现IOutputable接口
        /// <summary>
        /// Outputs a value given from outside without snapping it to a point; its position in the
        /// point list is worked out only to refresh the valve captions. The value is stored only
        /// after StartOutput succeeds, so with no OutputManager nothing is output or stored. Below
        /// the range start (above it for a falling range), index stays 0.
        /// </summary>
        public void SetValue(double value)
        {
            double currentValue = this.currentValue;
            int index = 0;

            if (range.LRV < range.URV)
            {
                if (value < range.LRV)
                {
                    currentValue = range.LRV;
                }
                else
                {
                    // Index of the last point at or below value, found as the first point above it
                    // minus one. With points 0, 25, 50, 75, 100 and value 60 that is 2. FindIndex
                    // returns -1 when no point is above, giving -2, which is mapped to the last index.
                    index = _ManualPointsList.FindIndex(i => i > value) - 1;
                    if (index == -2)
                    {
                        index = _ManualPointsList.Count - 1;
                    }
                }
            }
            else
            {
                if (value > range.LRV)
                {
                    currentValue = range.LRV;
                }
                else
                {
                    // Falling-range counterpart: the first point below value, minus one, with the
                    // same mapping of -2 to the last index.
                    index = _ManualPointsList.FindIndex(i => i < value) - 1;
                    if (index == -2)
                    {
                        index = _ManualPointsList.Count - 1;
                    }
                }
            }
            if (OutputManager != null)
            {
                if (!ChannelManager.Entity.StartOutput(1, value, null))
                {
                    Core.Sound.Error(); return;
                }
                // Written to the field directly, so no rounding and no label update happen here.
                this.currentValue = value;
            }

            // Index 0 shows the last point as previous. Otherwise the point at index itself is
            // shown as previous, and the one after it, wrapping to the first, as next.
            if (isValve)
            {
                btnPreStep.Text = _ManualPointsList[index == 0 ? _ManualPointsList.Count - 1 : index].ToString("0.00");
                btnNextStep.Text = _ManualPointsList[index + 1 < _ManualPointsList.Count ? index + 1 : 0].ToString("0.00");
            }
        }
        #endregion

        #region 触摸Range Lable需切换当前设置方式
        /// <summary>
        /// Tapping the label edits whatever the current mode controls. For frequency channels and
        /// in the normal case it opens a range dialog bounded by the opening limits LRV and URV; in
        /// valve mode it opens a list for picking a valve point directly.
        /// </summary>
        private void lblRange_Tapped(object sender, EventArgs e)
        {
            if (_isFrequencyChannel)
            {
                // The frequency variant passes preformatted end texts and separate decimals for
                // each end, since those decimals vary with the value.
                using (Components.Components.NewNumericRangeBox rangeBox = new
                    Components.Components.NewNumericRangeBox(StringsManager.GetString("Model_Range"), range.LRV, range.URV,
                    TextConverter.Format(range.LRV, _LRVDisplayDecimals,false),
                    TextConverter.Format(range.URV, _URVDisplayDecimals,false),
                    Math.Min(LRV, URV), Math.Max(LRV, URV),
                    _LRVDisplayDecimals, _URVDisplayDecimals, false, range.Unit, false, null))
                {

                    if (rangeBox.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // Assigned through the Range setter so that the new ends are saved to an
                        // attached channel. The points are then rebuilt at the current step and
                        // the decimals refreshed before the label is redrawn.
                        this.Range = new TNoLimitRange("", Range.Digits, Range.Decimals, rangeBox.Lower, rangeBox.Upper, range.Unit, null);
                        ReCalculatePoints(StepPercent);

                        UpdateDecimals();
                        lblRange.Text = string.Format("{0}~{1}",
                                                            TextConverter.Format(range.LRV, _LRVDisplayDecimals, false),
                                                            TextConverter.Format(range.URV, _URVDisplayDecimals, false));
                    }
                }
            }
            else if (isValve)
            {
                // The items are the valve points as plain text in list order, so the selected
                // index maps straight back into _ManualPointsList.
                string[] items = new string[_ManualPointsList.Count];
                for (int i = 0; i < _ManualPointsList.Count; i++)
                {
                    items[i] = "" + _ManualPointsList[i];
                }
                using (Components.Components.RadioListForm listForm = new
                    Components.Components.RadioListForm(StringsManager.GetString("StepMode_Point"), items, false, false))
                {
                    if (listForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // Neighbours of the chosen point, wrapping at both ends: picking the first
                        // point gives the last as previous, and picking the last gives the first
                        // as next.
                        double preStep = 0;
                        if (listForm.SelectedIndex - 1 < 0)
                        {
                            preStep = _ManualPointsList[_ManualPointsList.Count - 1];
                        }
                        else
                        {
                            preStep = _ManualPointsList[listForm.SelectedIndex - 1];
                        }
                        double nextStep = 0;
                        if (listForm.SelectedIndex + 1 >= _ManualPointsList.Count)
                        {
                            nextStep = _ManualPointsList[0];
                        }
                        else
                        {
                            nextStep = _ManualPointsList[listForm.SelectedIndex + 1];
                        }
                        // The old value is restored if the output fails, leaving the captions
                        // unchanged.
                        double oldValue = this.CurrentValue;
                        this.CurrentValue = _ManualPointsList[listForm.SelectedIndex];
                        if (OutputManager != null)
                            if (!ChannelManager.Entity.StartOutput(1, CurrentValue, null))
                            {
                                Core.Sound.Error();
                                this.CurrentValue = oldValue; return;
                            }
                        if (isValve)
                        {
                            btnPreStep.Text = preStep.ToString("0.00");
                            btnNextStep.Text = nextStep.ToString("0.00");
                        }
                    }
                }
            }
            else
            {
                // Non-frequency variant: a single decimals value from the range covers both ends.
                using (Components.Components.NewNumericRangeBox rangeBox = new
                    Components.Components.NewNumericRangeBox(StringsManager.GetString("Model_Range"), range.LRV, range.URV,
                    range.Decimals,
                    Math.Min(LRV, URV), Math.Max(LRV, URV), false, range.Unit, false, null))
                {

                    if (rangeBox.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // Same apply sequence as the frequency branch, keeping the current digits,
                        // decimals and unit.
                        this.Range = new TNoLimitRange("", Range.Digits, range.Decimals, rangeBox.Lower, rangeBox.Upper, range.Unit, null);
                        ReCalculatePoints(StepPercent);
                        UpdateDecimals();
                        lblRange.Text = string.Format("{0}~{1}",
                                                            TextConverter.Format(range.LRV, _LRVDisplayDecimals, false),
                                                            TextConverter.Format(range.URV, _URVDisplayDecimals, false));
                    }
                }
            }



        }
        #endregion

        #region 通用

        #region 手动加时直接修改 通用方法

        /// <summary>
        /// 开始手动加
        /// </summary>
        /// <param name="output">输出通道</param>
        /// <param name="range">输出范围</param>
        /// <param name="value">当前输出值</param>
        /// <param name="isFrequencyChannel">是否是频率输出通道</param>
        /// <param name="isCurrentmA">当前单位是否是mA</param>
        public void OpenManualStep(IOutputable output, TRange range, string value, bool isFrequencyChannel, bool isCurrentmA)
        {
            // Overload for a bare IOutputable with no channel. Inside this method, the name range
            // is the parameter, while Range is the field copy made by the setter. The rounding
            // below therefore alters the copy, while the label and the opening limits use the
            // parameter's ends.
            try
            {
                _isCurrentmA = isCurrentmA;
                _isFrequencyChannel = isFrequencyChannel;
                // Goes through the setter, which copies the range and persists it when channel is
                // set.
                this.Range = range;
                // The ends of the copy are passed through Helper.Ceiling and Helper.Floor at
                // Range.Decimals. For a rising range, the lower end uses Ceiling and the upper end
                // Floor; the roles are swapped for a falling one.
                if (Range.LRV < Range.URV)
                {
                    TRange.SetLrvUrv(Range, Helper.Ceiling(Range.LRV, Range.Decimals), Helper.Floor(Range.URV, Range.Decimals));
                }
                else
                {
                    TRange.SetLrvUrv(Range, Helper.Floor(Range.LRV, Range.Decimals), Helper.Ceiling(Range.URV, Range.Decimals));
                }
                double dValue;
                // Text that cannot be parsed starts the session from the parameter's LRV.
                if (!TextConverter.TryParse(value, out dValue)) { dValue = range.LRV; }
                CurrentValue = dValue;
                OutputManager = output;
                // A failed first output only sounds an error; the session still opens.
                if (OutputManager != null)
                    if (!ChannelManager.Entity.StartOutput(1, CurrentValue, null)) { Core.Sound.Error(); }
                // The step resets to 25% through the setter, and the points are then rebuilt from
                // the rounded copy.
                this.StepPercent = 0.25;
                ReCalculatePoints(StepPercent);

                // The opening limits come from the parameter and later bound the range dialogs.
                URV = range.URV;
                LRV = range.LRV;
                UpdateDecimals();
                lblRange.Text = string.Format("{0}~{1}",
                                                    TextConverter.Format(range.LRV, _LRVDisplayDecimals, false),
                                                    TextConverter.Format(range.URV, _URVDisplayDecimals, false));
            }
            catch (Exception ex) { XmasCE.IO.Log.LogHelper.WriteInfo(typeof(ucManualStep), ex.StackTrace); }
        }
        /// <summary>
        /// 开始手动加
        /// <para>电流输出（电流值为mA形式在单位变化时也要同时变化）的不能调用这个</para>
        /// </summary>
        /// <param name="output">输出通道</param>
        /// <param name="range">输出范围</param>
        /// <param name="value">当前输出值</param>
        /// <param name="isFrequencyChannel">是否是频率输出通道</param>
        public void OpenManualStep(IOutputable output, TRange range, string value, bool isFrequencyChannel)
        {
            // Same sequence as the overload above, but without the try block and without touching
            // _isCurrentmA, so exceptions reach the caller.
            _isFrequencyChannel = isFrequencyChannel;
            this.Range = range;
            if (Range.LRV < Range.URV)
            {
                TRange.SetLrvUrv(Range, Helper.Ceiling(Range.LRV, Range.Decimals), Helper.Floor(Range.URV, Range.Decimals));
            }
            else
            {
                TRange.SetLrvUrv(Range, Helper.Floor(Range.LRV, Range.Decimals), Helper.Ceiling(Range.URV, Range.Decimals));
            }
            double dValue;
            if (!TextConverter.TryParse(value, out dValue)) { dValue = range.LRV; }
            CurrentValue = dValue;
            OutputManager = output;
            if (OutputManager != null)
                if (!ChannelManager.Entity.StartOutput(1, CurrentValue, null)) { Core.Sound.Error(); }

            this.StepPercent = 0.25;
            ReCalculatePoints(StepPercent);

            URV = range.URV;
            LRV = range.LRV;
            UpdateDecimals();
            lblRange.Text = string.Format("{0}~{1}",
                                                TextConverter.Format(range.LRV, _LRVDisplayDecimals, false),
                                                TextConverter.Format(range.URV, _URVDisplayDecimals, false));
        }
        /// <summary>
        /// 开始手动加
        /// </summary>
        /// <param name="channel">输出通道</param>
        /// <param name="value">当前输出值</param>
        /// <param name="isFrequencyChannel">是否是频率输出通道</param>
        /// <param name="isCurrentmA">当前单位是否是mA</param>
        public void OpenManualStep(BaseChannel channel, string value, bool isFrequencyChannel, bool isCurrentmA)
        {
            // Opens from a channel: it restores the saved range and step from the channel's
            // ManualStepConfig and clamps that range to the channel's own range. Output starts
            // through the channel itself when the channel implements IOutputable.
            try
            {
                this.channel = channel;
                _isCurrentmA = isCurrentmA;
                ManualStepConfig config = null;
                // Only the two channel types with a config slot yield a saved config; any other
                // type falls back to a new config built from channel.Range.
                switch (this.channel.ChannelType)
                {
                    case ChannelType.UNKNOWN:
                        break;
                    case ChannelType.AIChannel:
                        break;
                    case ChannelType.ESGeneralResChannel:
                        config = (this.channel as SOLVIZA.Module.ElectricS.Channels.ElectricSChannel).ChannelSettings.ManualStepConfig;
                        break;
                    case ChannelType.ESPotentiometerChannel:
                        break;
                    case ChannelType.CurrentOutput:
                        config = (this.channel as SOLVIZA.Module.CurrentOutput.CurrentOutputModule).ChannelSettings.ManualStepConfig;
                        break;
                }
                _isFrequencyChannel = isFrequencyChannel;
                if (config == null)
                {
                    config = new ManualStepConfig(this.channel.Range);
                }
                // Copy of the channel's full range; it supplies digits, unit and accuracy for the
                // working range, as well as the outer limits LRV and URV.
                TRange noLimitRan = new TNoLimitRange(channel.Range);

                double lrv = config.RangeLower, urv = config.RangeUpper;
                // Saved ends are converted from the unit they were stored in to the channel's
                // current unit, so a range saved under another unit still lines up.
                if (config.UnitID != channel.Range.Unit.Id)
                {
                    lrv = XmasCE.Application.Core.Unit.Convert(lrv, XmasCE.Application.Core.Units.GetUnitById(config.UnitID), channel.Range.Unit);
                    urv = XmasCE.Application.Core.Unit.Convert(urv, XmasCE.Application.Core.Units.GetUnitById(config.UnitID), channel.Range.Unit);
                }


                // Assigned to the field directly, so nothing is saved at this point.
                range = new TNoLimitRange(noLimitRan.Digits, lrv, urv,noLimitRan.Unit, noLimitRan.Accuracy);
                //  if LRV>noLimitRan.URV or Range.URV<noLimitRan.LRV
                if((new TRange(Range).LRV > new TRange(noLimitRan).URV) || new TRange(Range).URV< new TRange(noLimitRan).LRV)
                {
                    // A saved range lying entirely outside the channel's range is replaced by the
                    // channel range, through the setter so that the replacement is saved.
                    Range = noLimitRan;
                }
                // Clamps to the overlap with the channel range: a saved 2 to 30 on a 4 to 20
                // channel becomes 4 to 20. A falling range uses the mirrored min and max.
                if (Range.LRV < Range.URV)
                {
                    TRange.SetLrvUrv(Range, 
                        Helper.Ceiling(Math.Max(Range.LRV,noLimitRan.LRV), Range.Decimals), 
                        Helper.Floor(Math.Min(Range.URV,noLimitRan.URV), Range.Decimals));
                }
                else
                {
                    TRange.SetLrvUrv(Range, 
                        Helper.Floor(Math.Min(Range.LRV, noLimitRan.URV), Range.Decimals),
                        Helper.Ceiling(Math.Max(Range.URV, noLimitRan.LRV), Range.Decimals));
                }
                // Text that cannot be parsed falls back to the channel's LRV.
                double dValue;
                if (!TextConverter.TryParse(value, out dValue)) { dValue = noLimitRan.LRV; }
                //默认输出不能小于Lrv
                if (dValue < noLimitRan.LRV) { dValue = noLimitRan.LRV; }
                CurrentValue = dValue;
                // The as-cast leaves OutputManager null for channels that are not IOutputable,
                // which also turns off output in the step handlers.
                OutputManager = this.channel as IOutputable;
                if (OutputManager != null)
                    if (!OutputManager.StartOutput(CurrentValue)) { Core.Sound.Error(); }

                // Restored into the field so it is not saved straight back, which is why the
                // captions are written by hand further down.
                this._StepPercent = config.StepPercent;
                ReCalculatePoints(StepPercent);
                URV = noLimitRan.URV;
                LRV = noLimitRan.LRV;
                UpdateDecimals();
                lblRange.Text = string.Format("{0}~{1}",
                                                    TextConverter.Format(range.LRV, _LRVDisplayDecimals, false),
                                                    TextConverter.Format(range.URV, _URVDisplayDecimals, false));
                btnNextStep.Text = (_StepPercent * 100).ToString() + "%";
                btnPreStep.Text = (_StepPercent * 100).ToString() + "%";


            }
            catch (Exception ex) { XmasCE.IO.Log.LogHelper.WriteInfo(typeof(ucManualStep), ex.StackTrace); }

        }
        /// <summary>
        /// 更新输出范围
        /// </summary>
        /// <param name="range">输出范围</param>
        public void UpdateRange(TRange range)
        {
            // Takes the given object as the working range without copying or saving it, so that
            // same object is what TRange.SetLrvUrv receives below. The step resets to 25% through
            // the field, leaving the captions and the saved step as they were.
            this.range = range;
            if (Range.LRV < Range.URV)
            {
                TRange.SetLrvUrv(Range, Helper.Ceiling(Range.LRV, Range.Decimals), Helper.Floor(Range.URV, Range.Decimals));
            }
            else
            {
                TRange.SetLrvUrv(Range, Helper.Floor(Range.LRV, Range.Decimals), Helper.Ceiling(Range.URV, Range.Decimals));
            }

            this._StepPercent = 0.25;
            ReCalculatePoints(StepPercent);

            URV = range.URV;
            LRV = range.LRV;
            UpdateDecimals();
            lblRange.Text = string.Format("{0}~{1}",
                                                TextConverter.Format(range.LRV, _LRVDisplayDecimals, false),
                                                TextConverter.Format(range.URV, _URVDisplayDecimals, false));
        }
        #endregion

        /// <summary>
        /// 重新计算计算点集合
        /// </summary>
        /// <param name="stepPercent">选择的比例</param>
        private void ReCalculatePoints(double stepPercent)
        {
            // Builds points from LRV in steps of the span times the step percent, with i running
            // from 0 to 1/StepPercent. With 4 to 20 at 0.25 that gives 4, 8, 12, 16, 20. With 0 to
            // 10 at 0.3 it gives 0, 3, 6, 9, and because 1 % 0.3 is not zero, URV is appended to
            // give 10. A zero step or an empty span leaves the old list untouched.
            if (stepPercent != 0 && Range.URV != Range.LRV)
            {
                _ManualPointsList.Clear();
                double totalValue = Range.URV - Range.LRV;
                for (int i = 0; i <= 1 / StepPercent; i += 1)
                {
                    // Each point is rounded with the decimals suited to its own value, so
                    // frequency points may carry different decimals from one another.
                    _ManualPointsList.Add(Math.Round(totalValue * StepPercent * i + Range.LRV, GetCurrentValueDecimals(totalValue * StepPercent * i + Range.LRV)));
                }
                if ((1 % stepPercent) != 0)
                {
                    _ManualPointsList.Add(Range.URV);
                }
            }
        }

        /// <summary>
        /// 更新量程范围小数位
        /// </summary>
        private void UpdateDecimals()
        {
            // Frequency channels get decimals for each end separately from
            // ESFrequencyChannel.GetDynamicDecimals, and the call's out value is not used. Other
            // channels use the range's own decimals for both ends.
            if (_isFrequencyChannel)
            {
                int temp;
                _LRVDisplayDecimals = SOLVIZA.Module.ElectricS.Channels.ESFrequencyChannel.GetDynamicDecimals(range.LRV, range.Unit, out temp);
                _URVDisplayDecimals = SOLVIZA.Module.ElectricS.Channels.ESFrequencyChannel.GetDynamicDecimals(range.URV, range.Unit, out temp);
            }
            else
            {
                _LRVDisplayDecimals = _URVDisplayDecimals = range.Decimals;
            }
        }

        /// <summary>
        /// Decimals for a single value: the range's decimals, or for frequency channels the dynamic
        /// decimals of that value.
        /// </summary>
        private int GetCurrentValueDecimals(double value)
        {
            int decimals = range.Decimals;
            if (_isFrequencyChannel)
            {
                int temp = 0;
                decimals = SOLVIZA.Module.ElectricS.Channels.ESFrequencyChannel.GetDynamicDecimals(value, range.Unit, out temp);
            }
            return decimals;
        }

        #endregion

    }
}
