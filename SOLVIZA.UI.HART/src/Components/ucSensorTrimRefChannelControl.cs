/*
 * Shows a reference channel's live reading (value, range text and unit) on a sensor trim screen
 * and keeps it current from the channel's events. A caller runs InitializeControl first: it
 * assigns the trim unit and then the channel through the ConformTrimUnit and RefChannel setters,
 * aligns a pressure channel's pressure type and unit with the trim, picks a layout Style and
 * subscribes through RegisterEvents. Event handlers route their work through UIHelper.UIThread and
 * pass RegisterEvents(false) as the second delegate. Disposal also detaches every subscription.
 * Only pressure channels are accepted; any other channel makes InitializeControl fail with
 * ParameterInvalid.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using XmasCE.OS;
using XmasCE.Application.Core;
using XmasCE.Formulae;
using XmasCE.Formulae.Temperature;
using SOLVIZA.Core;
using SOLVIZA.Resources;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.Pressure;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Base;
using SOLVIZA.UI.Components.Components;
using System.Diagnostics;

namespace SOLVIZA.UI.HART.Components
{
    public partial class ucSensorTrimRefChannelControl : ucUserControl
    {
        private bool _isPressureSource = true;
        /// <summary>
        /// Set by InitializeControl; it chooses between the ZeroScreen and WithInputPanel layouts.
        /// </summary>
        private bool _IsZeroTrim = false;
        private double _InitialTargetValue = double.NaN;
        /// <summary>
        /// Placeholder written into both the range and unit labels when the pressure module's
        /// status is not Normal.
        /// </summary>
        private string errorString = "------";
        /// <summary>
        /// Every Relayout branch applies this 70pt font to lblValue, so it replaces the 51pt font
        /// from the constructor as soon as Style is assigned.
        /// </summary>
        private Font _valueFont = new Font("Arial", 70, FontStyle.Regular);

        /// <summary>
        /// Module instances captured when the control is constructed. RegisterEvents compares
        /// TargetRefModule against them by reference to decide which module status event to hook.
        /// </summary>
        private PressureModule _epmA = ExternalModules.Entity.ExtPA;
        private PressureModule _epmB = ExternalModules.Entity.ExtPB;
        private DifferentialPressureModule _epmDiff = ExternalModules.Entity.ExtDiff;

        /// <summary>
        /// Popup opened from lblRange_Tapped for pressure channels; the constructor creates it with
        /// this control as its owner.
        /// </summary>
        private ucPMeasureItemsMenu pMeasureMenu = null;

        /// <summary>
        /// Layout modes; each value maps to one Relayout branch, which sets the control height and
        /// the vertical position of the value label.
        /// </summary>
        public enum RefChannelStyle
        {
            ZeroScreen,
            WithInputPanel,
            WithSmallInputPanel
        }

        RefChannelStyle _Style = RefChannelStyle.ZeroScreen;
        /// <summary>
        /// The setter calls Relayout on every assignment, even if the value is unchanged. Because
        /// it is private, only InitializeControl changes it.
        /// </summary>
        public RefChannelStyle Style
        {
            get { return _Style; }
            private set { _Style = value; Relayout(); }
        }

        private static int BOTTOM_MARGIN = 10;

        public ucSensorTrimRefChannelControl()
        {
            InitializeComponent();

            Border = false;
            BottomBorder = false;

            lblUnit.Font = ThemesManager.Theme.PVVerySmallFont;
            lblUnit.FormatTextAsPUnit = true;
            lblUnit.Font = new Font("Arial", 22, FontStyle.Regular);

            lblRange.FormatTextAsRange = true;
            lblRange.Font = new Font("Arial", 16, FontStyle.Regular);
            lblRange.ForeColor = ThemesManager.Theme.InfoTextClr;

            lblValue.Font = new Font("Arial", 51, FontStyle.Regular);

            btnMenu.Image = ImagesManager.Menu.More;
            btnMenu.ActiveImage = ImagesManager.Menu.More_Active;

            btnMenu.Tapped += new EventHandler(btnMenu_Tapped);
            // Chained assignment: the SV and TV labels of the additional bar get the same 120x55
            // size.
            additionalValueBar.lblTVValue.Size = additionalValueBar.lblSVValue.Size = new Size(120, 55);

            // Created eagerly, so the null check in lblRange_Tapped passes for the control's whole
            // lifetime.
            this.pMeasureMenu = new ucPMeasureItemsMenu(this);
        }

        private void btnMenu_Tapped(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Wired only when InitializeControl accepts a pressure channel. It pops the pressure
        /// measurement menu 240 px to the left of the range label, opening toward the top left;
        /// other channel types do nothing.
        /// </summary>
        private void lblRange_Tapped(object sender, EventArgs e)
        {
            RefType type = this.RefChannelType;
            switch (type)
            {
                case RefType.PressureM:
                    if (pMeasureMenu != null)
                    {
                        pMeasureMenu.RelativeLocation = new Point(-240, 0);
                        pMeasureMenu.Show(this.lblRange, MenuPopupDirection.TopLeft);
                    }
                    break;
                case RefType.ExtRef:
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Passes PressureType.Undefined as the trim pressure type. It turns any exception into a
        /// failed result: the stack trace is written to the console, needSwitch becomes false,
        /// details becomes InnerErrorRef and the method returns false.
        /// </summary>
        public bool InitializeControl(bool isZeroTrim, Unit trimUnit, double initialTargetValue, BaseChannel refChannel, TemperatureSensor transferSensor, out bool needSwitch, out ChannelConfigDetails details)
        {
            try
            {
                return InitializeControl(isZeroTrim, trimUnit, PressureType.Undefined, initialTargetValue, refChannel, transferSensor,
                    out needSwitch, out details);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
                needSwitch = false;
                details = ChannelConfigDetails.InnerErrorRef;
                return false;
            }
        }

        /// <summary>
        /// Returns true only for a pressure channel with a unit available. The unit is assigned
        /// before the channel so that the RefChannel setter can already see the trim unit and try
        /// to switch the module to it.
        /// </summary>
        public bool InitializeControl(bool isZeroTrim, Unit trimUnit, PressureType trimPType, double initialTargetValue, BaseChannel refChannel, TemperatureSensor transferSensor, out bool needSwitch, out ChannelConfigDetails details)
        {
            bool ret = false;
            this._IsZeroTrim = isZeroTrim;
            // The setter ignores null. A null trimUnit therefore keeps any unit set earlier, and
            // the check below fails only if no unit was ever assigned.
            this.ConformTrimUnit = trimUnit;
            // The setter unsubscribes from the previous channel, classifies the new one into
            // _RefChannelType and fills the labels from it.
            this.RefChannel = refChannel;
            details = ChannelConfigDetails.InnerErrorRef;
            this._InitialTargetValue = initialTargetValue;
            needSwitch = false;

            this.lblValue.Tapped -= lblValue_Tapped;

            if (this._RefChannel == null || this.ConformTrimUnit == null)
            {
                details = ChannelConfigDetails.ParameterInvalid;
                return ret;
            }

            // Null and non-pressure channels were classified as ExtRef by the RefChannel setter,
            // so they fall to the default branch and are rejected.
            switch (_RefChannelType)
            {
                case RefType.PressureM:
                    // When trimPType converts to -1, the module's current pressure type is kept;
                    // any other value is taken as the wanted type.
                    ConformPressureType = ((int)trimPType) == -1 ? this.TargetRefModule.PType : trimPType;
                    // A change is attempted only when moving between gauge and non-gauge. For
                    // example, an absolute module with a gauge trim is switched to gauge if the
                    // module supports the change. Two different non-gauge types leave the module
                    // unchanged.
                    if (this.TargetRefModule.PType != PressureType.GaugePressure && this.ConformPressureType == PressureType.GaugePressure ||
                        this.TargetRefModule.PType == PressureType.GaugePressure && this.ConformPressureType != PressureType.GaugePressure)
                    {
                        if (this.TargetRefModule.IsSupportPressureTypeChange)
                        {
                            this.TargetRefModule.PType = this.ConformPressureType;
                        }
                    }
                    // This repeats the unit alignment from the RefChannel setter, now after the
                    // pressure type may have changed. Non-pressure units cast to null and leave
                    // the module unit alone. The unit is switched only when Helper.IsAValidUnit
                    // accepts it for the module's inner range and digit limit.
                    PressureUnit punit = this.ConformTrimUnit as PressureUnit;
                    if (punit != null)
                    {
                        if (TargetRefModule.PUnit != punit)
                        {
                            if (Helper.IsAValidUnit(punit, TargetRefModule.InnerRange.PUnit, TargetRefModule.InnerRange.LRV, TargetRefModule.InnerRange.URV, TargetRefModule.PRange.DigitsLimit))
                            {
                                this.TargetRefModule.PUnit = punit;
                            }
                        }
                    }
                    // Removing before adding keeps exactly one handler attached, however many
                    // times the control is initialized.
                    this.lblRange.Tapped -= lblRange_Tapped;
                    this.lblRange.Tapped += new EventHandler(lblRange_Tapped);

                    this.btnMenu.Visible = false;

                    // Zero trim gets ZeroScreen (height 260); any other trim gets WithInputPanel
                    // (height 240).
                    this.Style = this._IsZeroTrim ? RefChannelStyle.ZeroScreen : RefChannelStyle.WithInputPanel;

                    additionalValueBar.Visible = false;
                    break;
                default:
                    details = ChannelConfigDetails.ParameterInvalid;
                    return ret;
            }

            ret = true;
            // RegisterEvents detaches before it attaches, so this does not duplicate the
            // subscription made by the RefChannel setter. It also refreshes the module status
            // labels right away.
            RegisterEvents(true);

            return ret;
        }

        /// <summary>
        /// Only channels that implement IOutputable react. The numeric box is bounded by the
        /// channel range LRV..URV and prefilled with the current PV. On OK the value is passed to
        /// ChannelManager.StartOutput with 1 as the first argument. A false result or any exception
        /// plays the error sound.
        /// </summary>
        private void lblValue_Tapped(object sender, EventArgs e)
        {
            // If the RefChannel is an IOutputable module, start writing.
            if (_RefChannel is IOutputable)
            {
                TVar pv = _RefChannel.PV;
                TRange range = _RefChannel.Range;
                try
                {
                    using (NewNumericBox numKey = new NewNumericBox(range.LRV, range.URV, range.Decimals, range.UnitName))
                    {
                        numKey.Value = pv.Value;
                        numKey.TextSelected = true;
                        numKey.Title = StringsManager.GetString("Setpoint");
                        if (numKey.ShowDialog() == DialogResult.OK)
                        {
                            if (!ChannelManager.Entity.StartOutput(1, numKey.Value))
                                SOLVIZA.Core.Sound.Error();
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.StackTrace);
                    SOLVIZA.Core.Sound.Error();
                }
            }
        }

        /// <summary>
        /// The three branches differ only in height, in the value label's vertical offset and in
        /// btnMenu visibility. The unit label's left edge is always 480 - 220 - 40 = 220. Layout is
        /// suspended so the size and position changes are applied together.
        /// </summary>
        private void Relayout()
        {
            this.SuspendLayout();

            switch (Style)
            {
                case RefChannelStyle.ZeroScreen:

                    this.Height = 260;
                    this.Width = 480;

                    this.lblRange.Visible = true;

                    this.lblValue.Alignment = Alignment.BottomRight;
                    this.lblValue.Size = new Size(420, 100);
                    // Puts the value label 45 px above mid-height: 260 / 2 - 45 = 85.
                    this.lblValue.Location = new Point(0, this.Height / 2 - 45);
                    this.lblValue.Font = _valueFont;

                    this.lblUnit.Size = new Size(220, 50);
                    this.lblUnit.Left = this.Width - this.lblUnit.Width - 40;
                    this.lblUnit.Alignment = Alignment.BottomRight;
                    // Centres the unit label vertically between the range label and the value
                    // label. With the range label at top 2 and the value label at 85, the result
                    // is 85 - (83 / 2) = 85 - 41 = 44 (integer division).
                    this.lblUnit.Top = this.lblValue.Top - (this.lblValue.Top - this.lblRange.Top) / 2;

                    this.BottomLineImage = null;
                    this.BottomBorder = true;

                    break;
                case RefChannelStyle.WithSmallInputPanel:

                    this.Height = 250;
                    this.Width = 480;

                    this.lblRange.Visible = true;

                    // Only this layout shows the menu button.
                    this.btnMenu.Visible = true;

                    this.lblValue.Alignment = Alignment.BottomRight;
                    this.lblValue.Size = new Size(420, 100);
                    // With height 250, the value label top is 250 / 2 - 25 = 100.
                    this.lblValue.Location = new Point(0, this.Height / 2 - 25);
                    this.lblValue.Font = _valueFont;

                    this.lblUnit.Size = new Size(220, 50);
                    this.lblUnit.Left = this.Width - this.lblUnit.Width - 40;
                    this.lblUnit.Alignment = Alignment.BottomRight;
                    this.lblUnit.Top = this.lblValue.Top - (this.lblValue.Top - this.lblRange.Top) / 2;

                    this.BottomLineImage = null;
                    this.BottomBorder = true;

                    break;
                case RefChannelStyle.WithInputPanel:
                // WithInputPanel and any unexpected Style value share this layout; the value label
                // top is 240 / 2 - 25 = 95.
                default:
                    this.Height = 240;
                    this.Width = 480;

                    this.lblRange.Visible = true;

                    this.lblValue.Alignment = Alignment.BottomRight;
                    this.lblValue.Size = new Size(420, 100);
                    this.lblValue.Location = new Point(0, this.Height / 2 - 25);
                    this.lblValue.Font = _valueFont;

                    this.lblUnit.Size = new Size(220, 50);
                    this.lblUnit.Left = this.Width - this.lblUnit.Width - 40;
                    this.lblUnit.Alignment = Alignment.BottomRight;
                    this.lblUnit.Top = this.lblValue.Top - (this.lblValue.Top - this.lblRange.Top) / 2;

                    this.BottomLineImage = null;
                    this.BottomBorder = true;
                    break;
            }

            this.ResumeLayout();
        }

        Unit conformTrimUnit = null;
        PressureType _ConformPressureType = PressureType.Undefined;
        /// <summary>
        /// A null assignment is ignored. A non-null unit also writes its name into the unit label
        /// at once.
        /// </summary>
        public Unit ConformTrimUnit
        {
            get { return conformTrimUnit; }
            set
            {
                if (value != null)
                {
                    conformTrimUnit = value;
                    this.lblUnit.Text = conformTrimUnit.Name;
                }
            }
        }

        /// <summary>
        /// Stores the value only when it differs from the current one; it has no other side
        /// effects.
        /// </summary>
        public PressureType ConformPressureType
        {
            get { return _ConformPressureType; }
            set
            {
                if (value != this._ConformPressureType)
                {
                    _ConformPressureType = value;
                }
            }
        }
        /// <summary>
        /// Derived only inside the RefChannel setter. It is ExtRef for null and for non-pressure
        /// channels, and PressureM for PressureChannel.
        /// </summary>
        RefType _RefChannelType = RefType.ExtRef;
        public RefType RefChannelType
        {
            get
            {
                return _RefChannelType;
            }
        }

        BaseChannel _RefChannel = null;
        public BaseChannel RefChannel
        {
            get { return _RefChannel; }
            set
            {
                // Assigning the same channel returns early, so subscriptions and labels are left
                // untouched.
                if (value == this._RefChannel) return;
                // Must run before the field is replaced, because RegisterEvents works on the
                // current _RefChannel; running it later would leave the old channel's handlers
                // attached.
                RegisterEvents(false);
                if (value == null)
                {
                    this._RefChannel = value;
                    this._RefChannelType = RefType.ExtRef;
                }
                else
                {
                    if (value is PressureChannel)
                    {
                        this._RefChannel = value;
                        this._RefChannelType = RefType.PressureM;

                        // Tries to move the module to the trim unit. If ConformTrimUnit is still
                        // null or not a pressure unit, the module keeps its unit.
                        PressureUnit punit = this.ConformTrimUnit as PressureUnit;

                        if (punit != null)
                        {
                            if (TargetRefModule.PUnit != punit)
                            {
                                if (Helper.IsAValidUnit(punit, TargetRefModule.InnerRange.PUnit, TargetRefModule.InnerRange.LRV, TargetRefModule.InnerRange.URV, TargetRefModule.PRange.DigitsLimit))
                                {
                                    TargetRefModule.PUnit = punit;
                                }
                            }
                        }
                    }
                    else
                    {
                        this._RefChannel = value;
                        this._RefChannelType = RefType.ExtRef;
                    }

                    // Fills the range icon and, through the config handler, the labels, value and
                    // colour right away instead of waiting for the channel's next event.
                    this.lblRange.Image = _RefChannel.ActiveImage;
                    this._RefChannel_OnChannelConfigChanged(this._RefChannel, this._RefChannel.CurrentConfig);
                }
                RegisterEvents(true);
            }
        }

        /// <summary>
        /// Null unless the channel is a pressure channel. Handlers use this null to choose between
        /// pressure-specific and generic behaviour.
        /// </summary>
        public PressureChannel TargetRefModule
        {
            get
            {
                if (_RefChannelType == RefType.PressureM)
                    return this._RefChannel as PressureChannel;
                else
                    return null;
            }
        }

        /// <summary>
        /// Always detaches first, then reattaches only when isRegister is true, so repeated calls
        /// never stack handlers. With no channel, nothing is attached, including the Disposed
        /// handler.
        /// </summary>
        void RegisterEvents(bool isRegister)
        {
            this.Disposed -= new EventHandler(ucSensorTrimRefChannelControl_Disposed);
            if (_RefChannel != null)
            {
                _RefChannel.OnProcessValueChanged -= new OnProcessValueChangedEventHandler(_RefChannel_OnProcessValueChanged);
                _RefChannel.OnStabledStatusChanged -= new OnStabledStatusChangedEventHandler(_RefChannel_OnStabledStatusChanged);
                _RefChannel.OnOverrangeChanged -= new OnOverrangeChangedEventHandler(_RefChannel_OnOverrangeChanged);
                _RefChannel.OnChannelConfigChanged -= new OnConfigChangedEventHandler(_RefChannel_OnChannelConfigChanged);
                _RefChannel.OnChannelUnitChanged -= new OnUnitChangedEventHandler(_RefChannel_OnChannelUnitChanged);

                // Module status events are hooked only for the three captured modules, matched by
                // reference. Any other pressure channel gets channel events only.
                switch (_RefChannelType)
                {
                    case RefType.PressureM:
                        if (this.TargetRefModule == this._epmA ||
                            this.TargetRefModule == this._epmB)
                        {
                            (this.TargetRefModule as PressureModule).OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(_pm_OnModuleStatusChanged);
                        }
                        else if (this.TargetRefModule == this._epmDiff)
                        {
                            this._epmDiff.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(_pm_OnModuleStatusChanged);
                        }
                        break;
                    default:
                        break;
                }
                if (isRegister)
                {
                    this.Disposed += new EventHandler(ucSensorTrimRefChannelControl_Disposed);
                    _RefChannel.OnProcessValueChanged += new OnProcessValueChangedEventHandler(_RefChannel_OnProcessValueChanged);
                    _RefChannel.OnStabledStatusChanged += new OnStabledStatusChangedEventHandler(_RefChannel_OnStabledStatusChanged);
                    _RefChannel.OnOverrangeChanged += new OnOverrangeChangedEventHandler(_RefChannel_OnOverrangeChanged);
                    _RefChannel.OnChannelConfigChanged += new OnConfigChangedEventHandler(_RefChannel_OnChannelConfigChanged);
                    _RefChannel.OnChannelUnitChanged += new OnUnitChangedEventHandler(_RefChannel_OnChannelUnitChanged);

                    switch (_RefChannelType)
                    {
                        case RefType.PressureM:
                            if (this.TargetRefModule == this._epmA ||
                                this.TargetRefModule == this._epmB)
                            {
                                PressureModule pm = this.TargetRefModule as PressureModule;
                                pm.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(_pm_OnModuleStatusChanged);
                                // Called once right after subscribing, so the labels reflect the
                                // module's current status without waiting for a change.
                                _pm_OnModuleStatusChanged(pm, pm.ModuleStatus);
                            }
                            else if (this.TargetRefModule == this._epmDiff)
                            {
                                this._epmDiff.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(_pm_OnModuleStatusChanged);
                                _pm_OnModuleStatusChanged(this._epmDiff, this._epmDiff.ModuleStatus);
                            }

                            break;
                        default:

                            break;
                    }

                }
            }
        }

        /// <summary>
        /// Copies the channel's unit name into the unit label on the UI thread.
        /// </summary>
        void _RefChannel_OnChannelUnitChanged(IChannel sender, Unit unit)
        {
            UIHelper.UIThread(this, delegate
            {
                this.lblUnit.Text = this._RefChannel.UnitName;
            }, delegate
            {
                this.RegisterEvents(false);
            });
        }

        /// <summary>
        /// Ignores events from any channel other than the current one. It refreshes the labels,
        /// then replays the value, overrange and stable handlers. The stable handler runs last, so
        /// its colour choice is the one that stays; non-pressure channels pass false.
        /// </summary>
        void _RefChannel_OnChannelConfigChanged(IChannel sender, ChannelConfig config)
        {

            if (sender == this._RefChannel)
            {
                this.lblRange.Text = this._RefChannel.ItemText;
                this.lblUnit.Text = this._RefChannel.UnitName;

                this.additionalValueBar.Visible = false;

                _RefChannel_OnProcessValueChanged(sender);
                _RefChannel_OnOverrangeChanged(sender, this._RefChannel.IsOverRange);
                if (this._RefChannel is PressureChannel)
                    _RefChannel_OnStabledStatusChanged(sender, (this._RefChannel as PressureChannel).Stabled);
                else
                    _RefChannel_OnStabledStatusChanged(sender, false);
            }
        }

        /// <summary>
        /// The SV and TV labels are updated only while they are actually visible, which avoids work
        /// for hidden labels.
        /// </summary>
        void _RefChannel_OnProcessValueChanged(IChannel sender)
        {
            UIHelper.UIThread(this, delegate
            {
                if (sender == this._RefChannel)
                {
                    this.lblValue.Text = this._RefChannel.PVText;

                    if (this.additionalValueBar.lblSVValue.VisibleReal)
                    {
                        this.additionalValueBar.lblSVValue.Text = this._RefChannel.SVItemText;
                        this.additionalValueBar.lblSVValue.SecondText = this._RefChannel.SVText;
                    }
                    if (this.additionalValueBar.lblTVValue.VisibleReal)
                    {
                        this.additionalValueBar.lblTVValue.Text = this._RefChannel.TVItemText;
                        this.additionalValueBar.lblTVValue.SecondText = this._RefChannel.TVText;
                    }
                }
            }, delegate
            {
                this.RegisterEvents(false);
            });
        }

        /// <summary>
        /// Colour priority: overrange uses the alarm colour; otherwise a pressure channel uses the
        /// stabled or highlight colour; any other channel uses the highlight colour.
        /// </summary>
        void _RefChannel_OnOverrangeChanged(IChannel sender, bool isOverrange)
        {
            UIHelper.UIThread(this, delegate
            {
                lblValue.ForeColor =
                    isOverrange ? ThemesManager.Theme.AlarmTextClr :
                    ((this.TargetRefModule != null) ?
                        (this.TargetRefModule.Stabled ? ThemesManager.Theme.StabledTextClr : ThemesManager.Theme.HighlightTextClr) :
                        ThemesManager.Theme.HighlightTextClr);
            }, delegate
            {
                this.RegisterEvents(false);
            });
        }

        /// <summary>
        /// For a pressure channel, the overrange state is read from the module rather than taken
        /// from an event argument. A non-pressure channel never gets the stabled colour, whatever
        /// stabled says.
        /// </summary>
        void _RefChannel_OnStabledStatusChanged(IChannel sender, bool stabled)
        {
            UIHelper.UIThread(this, delegate
            {
                if (this.TargetRefModule != null)
                {
                    if (this.TargetRefModule.IsOverRange)
                        this.lblValue.ForeColor = ThemesManager.Theme.AlarmTextClr;
                    else
                        this.lblValue.ForeColor = stabled ? ThemesManager.Theme.StabledTextClr : ThemesManager.Theme.HighlightTextClr;
                }
                else
                {
                    if (this._RefChannel.IsOverRange)
                        this.lblValue.ForeColor = ThemesManager.Theme.AlarmTextClr;
                    else
                        this.lblValue.ForeColor = ThemesManager.Theme.HighlightTextClr;
                }
            }, delegate
            {
                this.RegisterEvents(false);
            });
        }

        /// <summary>
        /// For Normal status on a pressure channel, it shows the module's RangeText (not ItemText,
        /// which the config handler uses) and recolours the value. For any other status, or without
        /// a pressure module, both labels show the placeholder.
        /// </summary>
        void _pm_OnModuleStatusChanged(IModule sender, SOLVIZA.Module.Base.ModuleStatus status)
        {
            UIHelper.UIThread(this, delegate
            {
                if (status == SOLVIZA.Module.Base.ModuleStatus.Normal && TargetRefModule != null)
                {
                    this.lblRange.Text = this.TargetRefModule.RangeText;
                    this.lblUnit.Text = this.TargetRefModule.UnitName;

                    this.lblValue.ForeColor =
                        this.TargetRefModule.IsOverRange ? ThemesManager.Theme.AlarmTextClr :
                        (this.TargetRefModule.Stabled ? ThemesManager.Theme.StabledTextClr : ThemesManager.Theme.HighlightTextClr);
                }
                else
                {
                    this.lblRange.Text = this.errorString;
                    this.lblUnit.Text = this.errorString;
                }
            }, delegate
            {
                this.RegisterEvents(false);
            });
        }

        /// <summary>
        /// Detaches every subscription so channels and modules stop calling into a disposed
        /// control.
        /// </summary>
        void ucSensorTrimRefChannelControl_Disposed(object sender, EventArgs e)
        {
            RegisterEvents(false);
        }
    }
}
