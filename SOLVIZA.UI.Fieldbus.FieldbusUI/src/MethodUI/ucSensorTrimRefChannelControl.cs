/*
 * Shows one reference channel, normally a pressure channel, as a large live reading, with its
 * range, its unit and an optional statistics bar, for a sensor-trim screen. A caller runs
 * InitializeControl, which sets the trim unit and the reference channel. For pressure channels it
 * may also change the module's pressure type and unit to match the trim, and it picks a zero or
 * span style. Setting RefChannel detaches the handlers from the old channel and attaches them to
 * the new one. Channel and module events then update the labels and the value colour through
 * UIHelper.UIThread until the control is disposed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using XmasCE.OS;
using XmasCE.Application.Core;
using SOLVIZA.Core;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.BaseChannels;
using XmasCE.Formulae;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Base;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.Resources;

using SOLVIZA.Module.Pressure;
using XmasCE.Formulae.Temperature;

namespace SOLVIZA.UI.Fieldbus.FieldbusUI.MethodUI
{
    /// <summary>
    /// A fixed 480x230 panel with no sizing logic of its own: Relayout sets that size back each
    /// time Style changes.
    /// </summary>
    public class ucSensorTrimRefChannelControl : ucUserControl
    {
        /// <summary>
        /// Large centred reading showing the channel's PVText, coloured by the over-range and
        /// stable state.
        /// </summary>
        protected SOLVIZA.Windows.Forms.ucNumericLabel lblValue;

        private SOLVIZA.Windows.Forms.ucLabel lblRange;
        private SOLVIZA.Windows.Forms.ucLabel lblUnit;
        private SOLVIZA.Windows.Forms.ucButton btnMenu;
        private SOLVIZA.UI.Components.Components.ucStatistic additionalValueBar;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Standard designer disposal: releases the components container, if any, before the base
        /// class disposes the child controls.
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
        /// Places the labels on a 480x230 surface: range at the top left, menu button at the top
        /// right, unit below, reading in the middle and the hidden statistics bar near the bottom.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblValue = new SOLVIZA.Windows.Forms.ucNumericLabel();
            this.lblRange = new SOLVIZA.Windows.Forms.ucLabel();
            this.lblUnit = new SOLVIZA.Windows.Forms.ucLabel();
            this.btnMenu = new SOLVIZA.Windows.Forms.ucButton();
            this.additionalValueBar = new SOLVIZA.UI.Components.Components.ucStatistic();
            this.SuspendLayout();
            // 
            // lblValue
            // 
            this.lblValue.Location = new System.Drawing.Point(0, 85);
            this.lblValue.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.lblValue.Name = "lblValue";
            this.lblValue.Font = new Font("Arial", 51F, FontStyle.Regular);
            this.lblValue.Size = new System.Drawing.Size(480, 100);
            this.lblValue.TouchEnabled = false;
            this.lblValue.TabIndex = 16;
            this.lblValue.Text = "------";
            // 
            // lblRange
            // 
            this.lblRange.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lblRange.IsDefaultColorKey = false;
            this.lblRange.Location = new System.Drawing.Point(0, 2);
            this.lblRange.Name = "lblRange";
            this.lblRange.Size = new System.Drawing.Size(300, 50);
            this.lblRange.TabIndex = 34;
            this.lblRange.Text = "------";
            this.lblRange.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageBeforeText;
            this.lblRange.TouchEnabled = false;
            // 
            // btnMenu
            // 
            this.btnMenu.CancelSelectedColor = false;
            this.btnMenu.Location = new System.Drawing.Point(420, 2);
            this.btnMenu.Name = "btnMenu";
            this.btnMenu.Size = new System.Drawing.Size(50, 50);
            this.btnMenu.TabIndex = 2;
            this.btnMenu.TextHeight = 50;
            this.btnMenu.Tapped += new System.EventHandler(this.btnMenu_Tapped);
            this.btnMenu.TransParent = true;
            this.btnMenu.Visible = false;
            // 
            // lblUnit
            // 
            this.lblUnit.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.lblUnit.Location = new System.Drawing.Point(300, 50);
            this.lblUnit.Size = new System.Drawing.Size(180, 50);
            this.lblUnit.TabIndex = 5;
            this.lblUnit.Name = "lblUnit";
            this.lblUnit.Font = new Font("Arial", 22F, FontStyle.Regular);
            this.lblUnit.TouchEnabled = false;
            // 
            // additionalValueBar
            // 
            this.additionalValueBar.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.additionalValueBar.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.additionalValueBar.Location = new System.Drawing.Point(0, 173);
            this.additionalValueBar.Name = "additionalValueBar";
            this.additionalValueBar.Size = new System.Drawing.Size(480, 50);
            this.additionalValueBar.TabIndex = 37;
            this.additionalValueBar.Visible = false;
            // 
            // ucSensorTrimRefChannelControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.additionalValueBar);
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.lblRange);
            this.Controls.Add(this.lblUnit);
            this.Controls.Add(this.btnMenu);
            this.Name = "ucSensorTrimRefChannelControl";
            this.Size = new System.Drawing.Size(480, 230);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Set by InitializeControl and used there to choose ZeroScreen when true, SpanScreen when
        /// false.
        /// </summary>
        private bool _IsZeroTrim = false;
        /// <summary>
        /// Keeps the initialTargetValue passed to the last InitializeControl call; NaN until that
        /// call.
        /// </summary>
        private double _InitialTargetValue = double.NaN;

        /// <summary>
        /// The external module instances are read once, when the control is built. RegisterEvents
        /// compares the pressure reference with them by reference to find which module's status
        /// event to use.
        /// </summary>
        private PressureModule _epmA = SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPA;
        private PressureModule _epmB = SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPB;
        private DifferentialPressureModule _epmDiff = SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtDiff;

        private RefChannelStyle _Style = RefChannelStyle.ZeroScreen;
        public RefChannelStyle Style
        {
            get { return _Style; }
            // Private, so only InitializeControl changes the style, and each change runs Relayout.
            private set
            {
                _Style = value;
                Relayout();
            }
        }

        #region debug function
        /// <summary>
        /// Placeholder shown in the range and unit labels when the pressure module is not in the
        /// Stabilizated status; it matches the designer's initial texts.
        /// </summary>
        private string errorString = @"------";
        #endregion

        public XmasCE.Application.Core.Unit ConformTrimUnit
        {
            get { return conformTrimUnit; }
            set
            {
                // A null unit is ignored, so the unit from an earlier call stays in place and the
                // unit label keeps its text.
                if (value != null)
                {
                    conformTrimUnit = value;
                    if (conformTrimUnit != null)
                        lblUnit.Text = conformTrimUnit.Name;
                }
            }
        }
        private XmasCE.Application.Core.Unit conformTrimUnit = null;

        /// <summary>
        /// -1 is not a real pressure type. It marks "not given", and InitializeControl then takes
        /// the type from the pressure module instead.
        /// </summary>
        private XmasCE.Application.Core.PressureType _ConformPressureType = (XmasCE.Application.Core.PressureType)(-1);
        public XmasCE.Application.Core.PressureType ConformPressureType
        {
            get
            {
                return _ConformPressureType;
            }
            set
            {
                // Only changes the field; setting the type here does not touch the module.
                // InitializeControl does that step itself.
                if (value != _ConformPressureType)
                {
                    _ConformPressureType = value;
                }
            }
        }

        #region 对外参照源
        /// <summary>
        /// Read-only from outside: only the RefChannel setter sets it, to PressureM for a
        /// PressureChannel and to ExtRef for anything else or null.
        /// </summary>
        public RefType RefChannelType
        {
            get { return _RefChannelType; }
        }
        private RefType _RefChannelType = RefType.ExtRef;

        public BaseChannel RefChannel
        {
            get { return _RefChannel; }
            set
            {
                // Assigning the same channel again does nothing, so handlers are not detached and
                // attached again for no reason.
                if (value != _RefChannel)
                {
                    // Detaches the handlers while _RefChannel still holds the old channel; after
                    // the assignment the old channel could no longer be reached.
                    RegisterEvents(false);
                    if (value == null)
                    {
                        _RefChannel = value;
                        _RefChannelType = RefType.ExtRef;
                    }
                    else
                    {
                        if (value is PressureChannel)
                        {
                            _RefChannel = value;
                            _RefChannelType = RefType.PressureM;
                        }
                        else
                        {
                            _RefChannel = value;
                            _RefChannelType = RefType.ExtRef;
                        }
                        lblRange.Image = _RefChannel.ActiveImage;
                        // Runs the config handler at once, so range, unit, value and colour show
                        // the new channel before any event arrives.
                        _RefChannel_OnChannelConfigChanged(_RefChannel, _RefChannel.CurrentConfig);
                    }
                    // With a null channel this attaches nothing, because RegisterEvents only acts
                    // when _RefChannel is not null.
                    RegisterEvents(true);
                }
            }
        }
        /// <summary>
        /// !!Probably be null
        /// </summary>
        public PressureChannel TargetRefModule
        {
            // A cast view of _RefChannel, and null for any reference type other than PressureM.
            // Callers must check for null or know the type first.
            get { return _RefChannelType == RefType.PressureM ? (PressureChannel)_RefChannel : null; }
        }

        private BaseChannel _RefChannel = null;

        #endregion
        public ucSensorTrimRefChannelControl()
        {
            InitializeComponent();

            // The unit font is set again a few lines below, so the Arial 22 font is the one that
            // stays.
            lblUnit.Font = ThemesManager.Theme.PVVerySmallFont;
            lblUnit.FormatTextAsPUnit = true;
            this.lblUnit.Font = new Font("Arial", 22F, FontStyle.Regular);

            lblRange.FormatTextAsRange = true;
            lblRange.ForeColor = ThemesManager.Theme.InfoTextClr;

            lblValue.Font = new Font("Arial", 51F, FontStyle.Regular);
            btnMenu.Image = ImagesManager.Menu.More;
            btnMenu.ActiveImage = ImagesManager.Menu.More_Active;
            btnMenu.Tapped += new EventHandler(btnMenu_Tapped);

            // Both statistics sub-labels get the same 120x55 size, for the secondary and tertiary
            // variable texts.
            this.additionalValueBar.lblTVValue.Size = this.additionalValueBar.lblSVValue.Size = new System.Drawing.Size(120, 55);
        }

        private void btnMenu_Tapped(object sender, EventArgs e)
        {
        }

        private void lblRange_Tapped(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Wrapper that passes -1 as the pressure type, so the type is taken from the module. Any
        /// exception is written to the console and turned into false, with no switch and
        /// E_COMMAND_NOT_FIND.
        /// </summary>
        public bool InitializeControl(bool isZeroTrim, XmasCE.Application.Core.Unit trimUnit, double initialTargetValue, BaseChannel refChannel, TemperatureSensor transferSensor, out bool needSwitch, out ChannelConfigDetails details)
        {
            try
            {
                return this.InitializeControl(isZeroTrim, trimUnit, (XmasCE.Application.Core.PressureType)(-1), initialTargetValue, refChannel, transferSensor, out needSwitch, out details);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
                needSwitch = false;
                details = ChannelConfigDetails.E_COMMAND_NOT_FIND;
                return false;
            }
        }
        /// <summary>
        /// Returns true only when a pressure channel and a trim unit are present. needSwitch is
        /// always false here, and details keeps E_COMMAND_NOT_FIND on success.
        /// </summary>
        public bool InitializeControl(bool isZeroTrim, XmasCE.Application.Core.Unit trimUnit, XmasCE.Application.Core.PressureType trimPType, double initialTargetValue, BaseChannel refChannel, TemperatureSensor transferSensor, out bool needSwitch, out ChannelConfigDetails details)
        {
            bool ret = false;
            _IsZeroTrim = isZeroTrim;
            ConformTrimUnit = trimUnit;
            {
                // The setter runs before the checks below, so even when this method later returns
                // false, a non-null channel of either type already has this control's handlers
                // attached.
                RefChannel = refChannel;
            }

            details = ChannelConfigDetails.E_COMMAND_NOT_FIND;
            _InitialTargetValue = initialTargetValue;
            needSwitch = false;

            this.lblValue.Tapped -= new System.EventHandler(this.lblValue_Tapped);

            // ConformTrimUnit can only be null here if no non-null unit was ever given, because
            // its setter ignores null.
            if (_RefChannel == null || ConformTrimUnit == null)
            {
                details = ChannelConfigDetails.PARAMS_ARE_OUTSIDE_LIMITS;
                return ret;
            }
            switch (_RefChannelType)
            {
                case RefType.PressureM:

                    {
                        // Example: trimPType -1 with a module in Sealed_G gives Sealed_G, and
                        // nothing below changes the type.
                        ConformPressureType = trimPType == (XmasCE.Application.Core.PressureType)(-1) ? TargetRefModule.PType : trimPType;
                        //Deal with conform trim unit
                        if ((TargetRefModule.PType != XmasCE.Application.Core.PressureType.Sealed_G && ConformPressureType == XmasCE.Application.Core.PressureType.Sealed_G) ||
                            (TargetRefModule.PType == XmasCE.Application.Core.PressureType.Sealed_G && ConformPressureType != XmasCE.Application.Core.PressureType.Sealed_G))
                        {
                            // The module's type changes only when exactly one of the two types is
                            // Sealed_G and the module reports that it supports a type change.
                            // Other type mismatches are left alone.
                            if (TargetRefModule.IsSupportPressureTypeChange)
                            {
                                TargetRefModule.PType = ConformPressureType;
                            }
                        }

                        // Only pressure units are pushed to the module, and only if
                        // Helper.IsAValidUnit accepts the unit for the module's inner range
                        // LRV/URV and its digit limit. Otherwise the module keeps its own unit.
                        XmasCE.Application.Core.PressureUnit ipu = ConformTrimUnit as XmasCE.Application.Core.PressureUnit;
                        if (ipu != null && TargetRefModule.PUnit != ipu)
                        {
                            if (Helper.IsAValidUnit(ipu, TargetRefModule.InnerRange.PUnit, TargetRefModule.InnerRange.LRV, TargetRefModule.InnerRange.URV, TargetRefModule.PRange.DigitsLimit))
                            {
                                TargetRefModule.PUnit = ipu;
                            }
                        }
                        //Deal with conform trim unit

                        lblRange.Tapped -= new System.EventHandler(lblRange_Tapped);
                        btnMenu.Visible = false;
                        // Going through the property runs Relayout.
                        this.Style = _IsZeroTrim ? RefChannelStyle.ZeroScreen : RefChannelStyle.SpanScreen;
                        additionalValueBar.Visible = false;
                    }
                    break;
                // External references are refused: the method returns false with
                // PARAMS_ARE_OUTSIDE_LIMITS.
                case RefType.ExtRef:
                default:
                    details = ChannelConfigDetails.PARAMS_ARE_OUTSIDE_LIMITS;
                    return ret;
            }
            ret = true;
            // Safe to repeat after the RefChannel setter: RegisterEvents removes each handler
            // before it adds it, so a handler is never attached twice.
            RegisterEvents(true);
            return ret;
        }

        /// <summary>
        /// Only acts when the channel implements IOutputable. It opens a numeric box limited to the
        /// channel range's LRV/URV and decimals and filled with the current PV. On OK it asks
        /// ChannelManager to start output with the entered value, and plays the error sound if that
        /// fails.
        /// </summary>
        private void lblValue_Tapped(object sender, EventArgs e)
        {
            IOutputable targetModule = _RefChannel as IOutputable;
            if (targetModule != null)
            {
                TVar pv = _RefChannel.PV;
                TRange range = _RefChannel.Range;
                NewNumericBox nBox = null;
                try
                {
                    nBox = new NewNumericBox(range.LRV, range.URV, range.Decimals, range.UnitName);
                    nBox.Value = pv.Value;
                    nBox.TextSelected = true;
                    nBox.Title = StringsManager.GetString("Setpoint");
                    if (nBox.ShowDialog() == DialogResult.OK)
                    {
                        if (!ChannelManager.Entity.StartOutput(1, nBox.Value, null))
                            Sound.Error();
                    }
                }
                catch (Exception ex) { System.Diagnostics.Debug.WriteLine(ex.StackTrace); }
                finally
                {
                    if (nBox != null)
                        nBox.Dispose();
                }
            }
        }

        /// <summary>
        /// Does not read Style. It sets the fixed size back, shows the range label and uses a plain
        /// bottom border with no image.
        /// </summary>
        private void Relayout()
        {
            SuspendLayout();

            this.Height = 230;
            this.Width = 480;


            lblRange.Visible = true;


            BottomLineImage = null;
            BottomBorder = true;
            ResumeLayout();
        }

        /// <summary>
        /// Always detaches first, including Disposed and the module-status event, and only then
        /// attaches when isRegister is true. This keeps the subscriptions to one set, whatever the
        /// number of calls.
        /// </summary>
        private void RegisterEvents(bool isRegister)
        {
            this.Disposed -= new System.EventHandler(ucSensorTrimRefChannelControl_Disposed);
            if (_RefChannel != null)
            {
                _RefChannel.OnProcessValueChanged -= new OnProcessValueChangedEventHandler(_RefChannel_OnProcessValueChanged);
                _RefChannel.OnStabledStatusChanged -= new OnStabledStatusChangedEventHandler(_RefChannel_OnStabledStatusChanged);
                _RefChannel.OnOverrangeChanged -= new OnOverrangeChangedEventHandler(_RefChannel_OnOverrangeChanged);
                _RefChannel.OnChannelConfigChanged -= new OnConfigChangedEventHandler(_RefChannel_OnChannelConfigChanged);
                _RefChannel.OnChannelUnitChanged -= new OnUnitChangedEventHandler(_RefChannel_OnChannelUnitChanged);

                switch (_RefChannelType)
                {
                    case RefType.PressureM:
                        {
                            // Only the three external pressure modules are watched for status; any
                            // other pressure channel gets channel events only.
                            if (TargetRefModule == _epmA || TargetRefModule == _epmB)
                            {
                                ((PressureModule)TargetRefModule).OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(_pm_OnModuleStatusChanged);
                            }
                            else if (TargetRefModule == _epmDiff)
                            {
                                _epmDiff.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(_pm_OnModuleStatusChanged);
                            }
                        }

                        break;
                    case RefType.ExtRef:
                    default:
                        break;
                }
                if (isRegister)
                {
                    this.Disposed += new System.EventHandler(ucSensorTrimRefChannelControl_Disposed);
                    _RefChannel.OnProcessValueChanged += new OnProcessValueChangedEventHandler(_RefChannel_OnProcessValueChanged);
                    _RefChannel.OnStabledStatusChanged += new OnStabledStatusChangedEventHandler(_RefChannel_OnStabledStatusChanged);
                    _RefChannel.OnOverrangeChanged += new OnOverrangeChangedEventHandler(_RefChannel_OnOverrangeChanged);
                    _RefChannel.OnChannelConfigChanged += new OnConfigChangedEventHandler(_RefChannel_OnChannelConfigChanged);
                    _RefChannel.OnChannelUnitChanged += new OnUnitChangedEventHandler(_RefChannel_OnChannelUnitChanged);

                    switch (_RefChannelType)
                    {
                        case RefType.PressureM:
                            {
                                if (TargetRefModule == _epmA || TargetRefModule == _epmB)
                                {
                                    PressureModule targetModule = (PressureModule)TargetRefModule;
                                    targetModule.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(_pm_OnModuleStatusChanged);
                                    // Calls the handler once right away with the current status,
                                    // so the labels are correct without waiting for the next
                                    // status change.
                                    _pm_OnModuleStatusChanged(targetModule, targetModule.ModuleStatus);
                                }
                                else if (TargetRefModule == _epmDiff)
                                {
                                    _epmDiff.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(_pm_OnModuleStatusChanged);
                                    _pm_OnModuleStatusChanged(_epmDiff, _epmDiff.ModuleStatus);
                                }
                            }
                            break;
                        case RefType.ExtRef:
                        default:
                            break;
                    }
                }
            }
        }


        private void _RefChannel_OnChannelUnitChanged(IChannel sender, XmasCE.Application.Core.Unit unit)
        {
            // The second delegate given to UIHelper.UIThread detaches the handlers; each handler
            // below passes the same one.
            UIHelper.UIThread(this, () =>
            {
                this.lblUnit.Text = _RefChannel.UnitName;
            }, () =>
            {
                RegisterEvents(false);
            });
        }

        /// <summary>
        /// Runs on the caller's thread and refreshes the labels, then sends value, over-range and
        /// stable updates through the other handlers. A non-pressure channel is always treated as
        /// not stable.
        /// </summary>
        private void _RefChannel_OnChannelConfigChanged(IChannel sender, SOLVIZA.Module.ChannelConfigs.ChannelConfig config)
        {

            if (sender == _RefChannel)
            {
                this.lblRange.Text = _RefChannel.ItemText;
                this.lblUnit.Text = _RefChannel.UnitName;
                this.additionalValueBar.Visible = false;
                _RefChannel_OnProcessValueChanged(sender);
                _RefChannel_OnOverrangeChanged(sender, _RefChannel.IsOverRange);
                if (_RefChannel is PressureChannel)
                    _RefChannel_OnStabledStatusChanged(sender, (_RefChannel as PressureChannel).Stabled);
                else
                    _RefChannel_OnStabledStatusChanged(sender, false);
            }
        }

        private void _RefChannel_OnProcessValueChanged(IChannel sender)
        {

            UIHelper.UIThread(this, () =>
            {
                if (sender == _RefChannel)
                {
                    lblValue.Text = _RefChannel.PVText;
                    // The secondary and tertiary texts are filled only while their labels are
                    // really visible.
                    if (this.additionalValueBar.lblSVValue.VisibleReal)
                    {
                        this.additionalValueBar.lblSVValue.Text = _RefChannel.SVItemText;
                        this.additionalValueBar.lblSVValue.SecondText = _RefChannel.SVText;
                    }
                    if (this.additionalValueBar.lblTVValue.VisibleReal)
                    {
                        this.additionalValueBar.lblTVValue.Text = _RefChannel.TVItemText;
                        this.additionalValueBar.lblTVValue.SecondText = _RefChannel.TVText;
                    }
                }
            }, () =>
            {
                RegisterEvents(false);
            });
        }

        private void _RefChannel_OnOverrangeChanged(IChannel sender, bool isOverrange)
        {
            UIHelper.UIThread(this, () =>
            {
                // Order of priority: over-range gives the alarm colour. Otherwise a stable
                // pressure reference gives the stable colour, and anything else the highlight
                // colour.
                lblValue.ForeColor = isOverrange ? ThemesManager.Theme.AlarmTextClr : (TargetRefModule != null && TargetRefModule.Stabled) ? ThemesManager.Theme.StabledTextClr : ThemesManager.Theme.HighlightTextClr;
            }, () =>
            {
                RegisterEvents(false);
            });
        }

        /// <summary>
        /// Uses the channel's current IsOverRange rather than the event's flag, and ignores stabled
        /// when the reference is not a pressure channel.
        /// </summary>
        private void _RefChannel_OnStabledStatusChanged(IChannel sender, bool stabled)
        {

            UIHelper.UIThread(this, () =>
            {
                if (TargetRefModule != null)
                {
                    if (_RefChannel.IsOverRange)
                        lblValue.ForeColor = ThemesManager.Theme.AlarmTextClr;
                    else
                        lblValue.ForeColor = stabled ? ThemesManager.Theme.StabledTextClr : ThemesManager.Theme.HighlightTextClr;
                }
                else
                {
                    if (_RefChannel.IsOverRange)
                        lblValue.ForeColor = ThemesManager.Theme.AlarmTextClr;
                    else
                        lblValue.ForeColor = ThemesManager.Theme.HighlightTextClr;
                }
            }, () =>
            {
                RegisterEvents(false);
            });
        }


        /// <summary>
        /// Only the Stabilizated status with a pressure reference restores the range text, unit and
        /// value colour. Here the range label gets RangeText instead of ItemText. Any other status
        /// puts the placeholder dashes in the range and unit labels.
        /// </summary>
        private void _pm_OnModuleStatusChanged(IModule sender, ModuleStatus status)
        {
            UIHelper.UIThread(this, () =>
            {
                if (status == ModuleStatus.Stabilizated && TargetRefModule != null)
                {
                    lblRange.Text = ((SOLVIZA.Module.BaseChannels.BaseChannel)(TargetRefModule)).RangeText;
                    lblUnit.Text = ((SOLVIZA.Module.BaseChannels.BaseChannel)(TargetRefModule)).UnitName;
                    lblValue.ForeColor = ((SOLVIZA.Module.BaseChannels.BaseChannel)(TargetRefModule)).IsOverRange ? ThemesManager.Theme.AlarmTextClr : TargetRefModule.Stabled ? ThemesManager.Theme.StabledTextClr : ThemesManager.Theme.HighlightTextClr;
                }
                else
                {
                    lblRange.Text = errorString;
                    lblUnit.Text = errorString;
                }
            }, () =>
            {
                RegisterEvents(false);
            });
        }

        /// <summary>
        /// Detaches every handler from the channel and module when the control is disposed.
        /// </summary>
        private void ucSensorTrimRefChannelControl_Disposed(object sender, EventArgs e)
        {
            RegisterEvents(false);
        }



    }
}
