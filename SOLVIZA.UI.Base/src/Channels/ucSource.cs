/*
 * Drives the output (source) panel: a large setpoint value, its unit and range text, up to five
 * secondary value labels, and the menus that start trim, manual step, auto step, slope, zeroing
 * and wiring help. The CurrentChannel setter is the hub. It detaches the old channel's events,
 * refreshes the labels, closes any open extra function and then subscribes to the new channel,
 * replaying its current state into the UI. Global "source changed" events from ElectricityS, the
 * pressure modules, the current output modules and the null source all route through
 * OnChannelChanged into that setter. Channel callbacks are marshalled with UIHelper.UIThread,
 * whose second delegate detaches the handlers. IsExtraFunctionOpen, forbitEdit, autostepOpen and
 * isPulseRuning are shared state that decide how taps on the value and on the Menu button behave;
 * SafeDispose detaches from the shared singletons.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;


using SOLVIZA.Windows.Forms;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.UI.Components.PopupForms;
using XmasCE.IO.Log;
using SOLVIZA.Module.Output;
using XmasCE.OS;
using System.Linq;
using SOLVIZA.Module.Functions;
using SOLVIZA.Module;
using SOLVIZA.Module.Common;
using SOLVIZA.Resources;
using XmasCE.Application.Core;
using SOLVIZA.Core;
using SOLVIZA.Module.Pressure;
using XmasCE.Conversion;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.UI.Components;
using SOLVIZA.Module.ElectricS.Channels;
using SOLVIZA.Module.CurrentOutput;

namespace SOLVIZA.UI.Base.Channels
{
    /// <summary>
    /// Source
    /// </summary>
    public partial class ucSource : ucUserControl
    {
        /// <summary>
        /// ChannelChangedHandler
        /// </summary>
        public delegate void ChannelChangedHandler();

        /// <summary>
        /// Signature of manualStepItemTappedEvent. The string is the Tag of the tapped manual-step
        /// menu item converted to text: "0", "1", "valve" or "2" as set in IntitialManualStepMenu.
        /// </summary>
        private delegate void ManualStepDelegate(string tag);

        /// <summary>
        /// ChannelChangedEvent
        /// </summary>
        public event ChannelChangedHandler ChannelChangedEvent;

        #region 属性


        /// <summary>
        /// Backing field for IsExtraFunctionOpen. Code outside the property assigns the property
        /// rather than this field, so the teardown in the setter runs whenever a mode is closed.
        /// </summary>
        private bool isExtraFunctionOpen;

        /// <summary>
        /// True while trim, manual step, auto step or slope is active. Setting it to true only
        /// stores the flag; each opener shows its own controls. Setting it to false is the single
        /// teardown path: it hides the manual-step menu, its button and the step bar, leaves
        /// manual-number mode, hides the jog, re-enables both trim buttons and puts the "More" icon
        /// back on the Menu button.
        /// </summary>
        private bool IsExtraFunctionOpen
        {
            get { return isExtraFunctionOpen; }
            set
            {
                // Only a real change does anything. The CurrentChannel setter assigns false on
                // every channel switch, so the teardown runs there only when a mode was actually
                // open.
                if (isExtraFunctionOpen != value)
                {
                    isExtraFunctionOpen = value;
                    // Only the closing direction needs work here; opening is handled by
                    // OnTrimClick, OnManualStepClick, OnAutoSetpClick and OnSlopeClick.
                    if (!isExtraFunctionOpen)
                    {
                        if (manualStepMenu != null)
                        {
                            manualStepMenu.Hide();
                        }
                        this.btnManualStepMenu.Visible = false;
                        this.ucManualStep.Visible = false;
                        this.lblValue.IsManualNumber = false;
                        // The jog is visible only while trim is open, so forbitEdit is cleared
                        // here only when closing trim. This check must come before the jog is
                        // hidden below. The slope lock on forbitEdit is cleared by the PV branch
                        // of the output-type handler instead.
                        if (ucJog.Visible)
                        {
                            this.forbitEdit = false;
                        }
                        this.ucJog.Visible = false;
                        // lblValue_OnValueChanged and OnTrimClick may have disabled these at a
                        // range edge. They are re-enabled so the next trim session starts from a
                        // known state before its own edge check runs.
                        ucJog.btnTrimDown.Enabled = true;
                        ucJog.btnTrimUp.Enabled = true;
                        btnMenu.Image = ImagesManager.Menu.More;
                        btnMenu.ActiveImage = ImagesManager.Menu.More_Active;
                    }
                }
            }
        }

        /// <summary>
        /// IsPersistentManualStep
        /// </summary>
        public bool isPersistentManualStep
        {
            get
            {
                // True for the mA, V and mV electric source types. For these the manual step bar
                // is kept open. OnChannelChanged and the PV output-type handler open it
                // automatically, btnMenu_Tapped reopens it after another mode closes, and the Menu
                // button keeps its "More" icon and still opens the menu while the bar is shown.
                return CurrentChannel.FunctionType == FunctionType.ElectricS_MA ||
                       CurrentChannel.FunctionType == FunctionType.ElectricS_V ||
                       CurrentChannel.FunctionType == FunctionType.ElectricS_MV;
            }
        }

        /// <summary>
        /// Set only by the ucSource(bool) constructor. When true, the config-changed handler leaves
        /// lblUnit and lblItem untouched, so text supplied through ChannelRangeText is not replaced
        /// on every config change.
        /// </summary>
        private bool forTransmitter;

        /// <summary>
        /// When true, lblValue_Tapped ignores taps, so no setpoint can be typed. OnTrimClick and
        /// OnSlopeClick set it. OnAutoSetpClick, the PV output type and closing trim clear it.
        /// </summary>
        private bool forbitEdit;

        /// <summary>
        /// Read through CurrentChannel. Assign it only through the setter, because the setter keeps
        /// event subscriptions paired with the channel stored here.
        /// </summary>
        private BaseChannel _currentChannel;
        /// <summary>
        /// CurrentChannel
        /// </summary>
        public BaseChannel CurrentChannel
        {
            get
            {
                return this._currentChannel;
            }
            // Order matters. Module events are detached while CurrentChannel still points at the
            // old channel, because the handlers were added to that instance. Only then is the new
            // value stored. The value must not be null, since its FunctionType and ActiveImage are
            // read straight away.
            set
            {
                this.RegisterModuleEvents(false);
                this._currentChannel = value;
                this.lblItemImg.Image = CurrentChannel.ActiveImage;
                this.lblItem.Text = CurrentChannel.ItemText;
                this.lblUnit.Text = CurrentChannel.UnitName;
                this.lblValue.ForeColor = ThemesManager.Theme.ForeColor;
                // Closes any mode left open for the previous channel; for example an open trim jog
                // is hidden and the value returns to plain display.
                this.IsExtraFunctionOpen = false;
                // The zero button is hidden for every channel and re-shown only for pressure
                // modules A and B when ZeroEnable is set. The differential module gets its zero
                // button from InitializeMenu when the config replay runs.
                this.btnZero.Visible = false;
                if (value.FunctionType == FunctionType.PressureModuleA ||
                    value.FunctionType == FunctionType.PressureModuleB)
                {
                    this.btnZero.Visible = this.CurrentChannel.ZeroEnable;
                }
                // Both helpers first remove their handlers and colour blocks, so passing false for
                // a non-frequency channel leaves SV, TV, FV and FifV without tap handlers from
                // these two methods.
                RegisterSVTappedEvent(CurrentChannel.FunctionType == FunctionType.ElectricS_F);
                RegisterHzVTappedEvent(CurrentChannel.FunctionType == FunctionType.ElectricS_F);
                // Subscribing also replays overrange, tare state, the current config and the
                // current PV into the labels. This makes the UI consistent with the new channel
                // before ChannelChangedEvent is raised.
                this.RegisterModuleEvents(true);
                if (ChannelChangedEvent != null)
                    ChannelChangedEvent();
            }
        }
        /// <summary>
        /// ChannelRangeText
        /// </summary>
        public string ChannelRangeText
        {
            // Write-only override for the item text. The unit-changed handler, and the config
            // handler when forTransmitter is false, write ItemText back over it later.
            set
            {
                this.lblItem.Text = value;
            }
        }

        /// <summary>
        /// CurrentMChannelType
        /// </summary>
        public FunctionType currentMChannelType
        {
            set
            {
                // Forwards to the item popup menu. _itemMenu is created with the control, so this
                // is valid as soon as construction finishes.
                this._itemMenu.CurrentMChannelType = value;
            }
        }

        /// <summary>
        /// OverlimitTag
        /// </summary>
        public bool OverlimitTag
        {
            // Switches the value colour between alarm and normal. Later overrange or stabled
            // events recolour lblValue again and override this setting.
            set
            {
                if (value)
                    this.lblValue.ForeColor = ThemesManager.Theme.AlarmTextClr;
                else
                    this.lblValue.ForeColor = ThemesManager.Theme.ForeColor;
            }
        }
        /// <summary>
        /// Singleton references taken when the control is created. RegisterEvents passes them to
        /// the matching change handler to replay the current channel of each module family.
        /// </summary>
        ElectricityS _electricityS = ElectricityS.Entity;

        PressureModule _epmA = ExternalModules.Entity.ExtPA;

        PressureModule _epmB = ExternalModules.Entity.ExtPB;

        DifferentialPressureModule _epmDiff = ExternalModules.Entity.ExtDiff;
        #endregion
        /// <summary>
        /// RefreshChannelMenu
        /// </summary>
        public void RefreshChannelMenu()
        {
            // Lets the owner ask the item menu to re-read external module status, for example
            // after modules were attached or removed.
            _itemMenu.ExtStatusChange();
        }
        /// <summary>
        /// HideChannelMenu
        /// </summary>
        public void HideChannelMenu()
        {
            // Hides the item menu on the UI thread. The fallback delegate is empty, so nothing
            // else happens when the first delegate is not run.
            UIHelper.UIThread(this,
                delegate
                {
                    _itemMenu.Hide();
                },
                delegate()
                {
                });
        }
        #region 构造函数
        /// <summary>
        /// ucSource
        /// </summary>
        public ucSource()
        {
            // Designer controls must exist before anything below touches them. Layout stays
            // suspended until all fonts, images and handlers are set.
            InitializeComponent();

            SuspendLayout();
            this.lblItem.Font = new Font("Arial", 14, FontStyle.Bold);
            this.lblValue.Font = new Font("Arial", 68, FontStyle.Bold);
            // OnValueChanged fires while lblValue is in manual-number mode (trim). Each change is
            // sent straight to the output through lblValue_OnValueChanged.
            this.lblValue.OnValueChanged += lblValue_OnValueChanged;
            this.lblUnit.Font = new Font("Arial", 22, FontStyle.Bold);
            this.btnMenu.Image = ImagesManager.Menu.More;
            // The default constructor gives the zero button its images and wires its tap to
            // OnZeroClick; the transmitter constructor does neither.
            this.btnZero.Image = ImagesManager.General.Zero;
            this.btnZero.ActiveImage = ImagesManager.General.Zero_Active;
            this.btnZero.Tapped += new EventHandler(OnZeroClick);
            this.btnMenu.ActiveImage = ImagesManager.Menu.More_Active;
            this.ucJog.Visible = false;
            // Jog taps go to lblValue's own handler, which steps the manual number. That raises
            // OnValueChanged and therefore the output, so trim works without ucSource handling the
            // jog directly.
            ucJog.OnButtonTapped += new OnButtonTappedEventHandler(this.lblValue.OnButtonTappedEventHandler);
            // Index 1 of CurrentChannels is treated as the source channel throughout this class;
            // index 0 is only inspected for the HART valve case. The setter already subscribes
            // module events here, before the global events below.
            this.CurrentChannel = ChannelManager.Entity.CurrentChannels[1];
            // The source menu needs a back-reference to this panel; its item handlers are bound
            // right after by RegisterbtnMenuEvent.
            menu.Source = this;
            // Subscribes to every global source-change event and immediately replays the handler
            // for the current channel's family, which in turn runs OnChannelChanged.
            this.RegisterEvents(true);
            this.RegisterbtnMenuEvent(true);
            // HART communicator mode has no source menu. OnChannelChanged applies the same mode
            // rule again for channels that are not mA, V or mV.
            if (ChannelManager.Entity.Mode == ManagerMode.HARTCommunicator)
            {
                this.btnMenu.Visible = false;
            }
            else
            {
                this.btnMenu.Visible = true;
            }
            // Runs the full channel setup once more for the initial channel. This includes opening
            // the persistent manual step bar for mA, V and mV channels.
            this.OnChannelChanged(this.CurrentChannel);
            ResumeLayout(false);

        }
        /// <summary>
        /// ucSource
        /// </summary>
        /// <param name="forTransmitter"></param>
        public ucSource(bool forTransmitter)
        {
            // Compared with the default constructor: a 70-point value font, no zero-button image
            // or handler, no HART-mode check and no final OnChannelChanged call.
            InitializeComponent();

            SuspendLayout();
            this.lblItem.Font = new Font("Arial", 14, FontStyle.Bold);
            this.lblValue.Font = new Font("Arial", 70, FontStyle.Bold);
            this.lblValue.OnValueChanged += lblValue_OnValueChanged;
            this.lblUnit.Font = new Font("Arial", 22, FontStyle.Bold);
            this.btnMenu.Image = ImagesManager.Menu.More;
            this.btnMenu.ActiveImage = ImagesManager.Menu.More_Active;
            this.ucJog.Visible = false;
            ucJog.OnButtonTapped += new OnButtonTappedEventHandler(this.lblValue.OnButtonTappedEventHandler);
            this.CurrentChannel = ChannelManager.Entity.CurrentChannels[1];
            menu.Source = this;
            this.RegisterEvents(true);
            this.RegisterbtnMenuEvent(true);
            // forTransmitter is assigned after RegisterEvents. The config replay triggered during
            // registration therefore still writes lblUnit and lblItem from the channel before the
            // transmitter layout is applied.
            this.forTransmitter = forTransmitter;
            if (forTransmitter)
            {
                // Switches the panel to read-only display for the analog transmitter view.
                layoutForAnologTransmitter();
            }
            ResumeLayout(false);

        }        
        #endregion region
        /// <summary>
        /// SafeDispose
        /// </summary>
        public void SafeDispose()
        {
            // Detaches this control from the shared singletons and the current channel so a
            // disposed panel no longer receives callbacks. Call it before disposing. The menus
            // themselves are disposed in Dispose.
            this.manualStepItemTappedEvent -= ucManualStep.MenuEventDispatcher;
            RegisterEvents(false);
            RegisterModuleEvents(false);
            RegisterSVTappedEvent(false);
            RegisterTVTappedEvent(false);
        }

        /// <summary>
        /// Turns the panel into a display-only view. It hides the Menu and zero buttons, removes
        /// the tap handlers from the value, unit, item text and item image, hides three secondary
        /// labels and makes SV non-tappable. JudgeVisable later sets these labels' visibility from
        /// the channel flags again.
        /// </summary>
        private void layoutForAnologTransmitter()
        {
            this.btnMenu.Visible = false;
            this.btnZero.Visible = false;

            this.lblUnit.Tapped -= new EventHandler(lblUnit_Tapped);
            this.lblValue.Tapped -= new EventHandler(lblValue_Tapped);
            this.lblItem.Tapped -= new EventHandler(lblItem_Tapped);
            this.lblItemImg.Tapped -= new EventHandler(lblItemImg_Tapped);
            this.lblTVValue.Visible = false;
            this.lblFVValue.Visible = false;
            this.lblFifVValue.Visible = false;
            this.lblSVValue.Tapped -= new EventHandler(OnFrequencyAmplitudeTapped);
            this.lblSVValue.OpenColorBlock = false;
        }

        /// <summary>
        /// Sends each trimmed value to output channel 1 and beeps if the output manager rejects it.
        /// The edge check still runs either way. Down is disabled at or below the LRV rounded with
        /// Helper.Ceiling, and Up at or above the URV rounded with Helper.Floor. For a 4 to 20
        /// range, 4 disables Down, 20 disables Up, and 12 leaves both enabled.
        /// </summary>
        private void lblValue_OnValueChanged(object sender, double value)
        {
            if (!ChannelManager.Entity.StartOutput(1, value))
            {
                Sound.Error();
            }
            if (this.lblValue.Value <=
                            Helper.Ceiling(this.CurrentChannel.Range.LRV, this.CurrentChannel.Range.Decimals))
            {
                this.ucJog.btnTrimDown.Enabled = false;
            }
            else
            {
                this.ucJog.btnTrimDown.Enabled = true;
            }
            if (this.lblValue.Value >=
                Helper.Floor(this.CurrentChannel.Range.URV, this.CurrentChannel.Range.Decimals))
            {
                this.ucJog.btnTrimUp.Enabled = false;
            }
            else
            {
                this.ucJog.btnTrimUp.Enabled = true;
            }
        }


        /// <summary>
        /// Remove-then-add keeps each handler subscribed at most once no matter how often this
        /// runs; passing false only detaches. Removing with a fresh delegate works because
        /// delegates compare equal by target and method.
        /// </summary>
        private void RegisterbtnMenuEvent(bool initial)
        {
            this.menu.MenuSettingItem.ClickedHandler -= new EventHandler(OnSettingBTNClick);
            this.menu.MenuAutoStep.ClickedHandler -= new EventHandler(OnAutoSetpClick);
            this.menu.MenuSlope.ClickedHandler -= new EventHandler(OnSlopeClick);
            this.menu.MenuStop.ClickedHandler -= new EventHandler(OnStopClick);
            this.menu.MenuManualStep.ClickedHandler -= new EventHandler(OnManualStepClick);
            this.menu.MenuTrim.ClickedHandler -= new EventHandler(OnTrimClick);
            this.menu.MenuZero.ClickedHandler -= new EventHandler(OnZeroClick);
            this.menu.MenuModuleInformation.ClickedHandler -= new EventHandler(OnInfoClick);
            this.menu.MenuWireHelp.ClickedHandler -= new EventHandler(onWirehelptapped);
            // Binds every source menu entry: manual step, slope, settings, auto step, stop, trim,
            // zero, module information and wire help.
            if (initial)
            {
                //Command binding
                this.menu.MenuManualStep.ClickedHandler += new EventHandler(OnManualStepClick);    //手动步进
                this.menu.MenuSlope.ClickedHandler += new EventHandler(OnSlopeClick);    //斜坡
                this.menu.MenuSettingItem.ClickedHandler += new EventHandler(OnSettingBTNClick);      //设置    
                this.menu.MenuAutoStep.ClickedHandler += new EventHandler(OnAutoSetpClick);      //自动步进
                this.menu.MenuStop.ClickedHandler += new EventHandler(OnStopClick);      //停止
                this.menu.MenuTrim.ClickedHandler += new EventHandler(OnTrimClick);    //微调
                this.menu.MenuZero.ClickedHandler += new EventHandler(OnZeroClick);      //零点
                this.menu.MenuModuleInformation.ClickedHandler += new EventHandler(OnInfoClick);
                this.menu.MenuWireHelp.ClickedHandler += new EventHandler(onWirehelptapped);
            }
        }
        /// <summary>
        /// RegisterEvents
        /// </summary>
        /// <param name="initial"></param>
        public void RegisterEvents(bool initial)
        {
            // Same remove-then-add pattern for the global source-change events and the output-type
            // events of the electric source and both current output modules.
            this._electricityS.OnChannelChanged -= new OnChannelChangedEventHandler(_electricityS_OnChannelChanged);
            ChannelManager.Entity.OnEPMASChanged -= new OnEPMASChangedEventHandler(ChannelManager_OnEPMASChanged);
            ChannelManager.Entity.OnEPMBSChanged -= new OnEPMBSChangedEventHandler(ChannelManager_OnEPMBSChanged);
            ChannelManager.Entity.OnEPMDIFFSChanged -= new OnEPMDIFFChangedEventHandler(ChannelManager_OnEPMDiffSChanged);
            ChannelManager.Entity.OnEXTASChanged -= new OnEXTASChangedEventHandler(ChannelManager_OnEXTASChanged);
            ChannelManager.Entity.OnEXTBSChanged -= new OnEXTBSChangedEventHandler(ChannelManager_OnEXTBSChanged);
            ChannelManager.Entity.OnNullSChanged -= new OnNullSourceChangedEvnetHandler(Entity_OnNullSChanged);
            ElectricityS.Entity.OnChannelOutputTypeChanged -= Entity_OnChannelOutputTypeChanged;
            ExternalModules.Entity.ExtCOA.OnChannelOutputTypeChanged -= Entity_OnChannelOutputTypeChanged;
            ExternalModules.Entity.ExtCOB.OnChannelOutputTypeChanged -= Entity_OnChannelOutputTypeChanged;
            if (initial)
            {
                ChannelManager.Entity.OnNullSChanged += new OnNullSourceChangedEvnetHandler(Entity_OnNullSChanged);
                ElectricityS.Entity.OnChannelOutputTypeChanged += Entity_OnChannelOutputTypeChanged;
                ExternalModules.Entity.ExtCOA.OnChannelOutputTypeChanged += Entity_OnChannelOutputTypeChanged;
                ExternalModules.Entity.ExtCOB.OnChannelOutputTypeChanged += Entity_OnChannelOutputTypeChanged;
                this._electricityS.OnChannelChanged += new OnChannelChangedEventHandler(_electricityS_OnChannelChanged);
                ChannelManager.Entity.OnEPMASChanged += new OnEPMASChangedEventHandler(ChannelManager_OnEPMASChanged);
                ChannelManager.Entity.OnEPMBSChanged += new OnEPMBSChangedEventHandler(ChannelManager_OnEPMBSChanged);
                ChannelManager.Entity.OnEPMDIFFSChanged += new OnEPMDIFFChangedEventHandler(ChannelManager_OnEPMDiffSChanged);
                ChannelManager.Entity.OnEXTASChanged += new OnEXTASChangedEventHandler(ChannelManager_OnEXTASChanged);
                ChannelManager.Entity.OnEXTBSChanged += new OnEXTBSChangedEventHandler(ChannelManager_OnEXTBSChanged);
                // Replays the change handler that matches the current channel's family so the
                // panel is set up without waiting for an event. The first test covers every
                // FunctionType whose numeric value lies between ElectricS_MA and ElectricS_P
                // inclusive. None, the null source and other types get no replay here.
                if (this.CurrentChannel.FunctionType >= FunctionType.ElectricS_MA &&
                    this.CurrentChannel.FunctionType <= FunctionType.ElectricS_P)
                    this._electricityS_OnChannelChanged(this._electricityS);

                else if (this.CurrentChannel.FunctionType == FunctionType.PressureModuleA)
                    this.ChannelManager_OnEPMASChanged(this._epmA);
                else if (this.CurrentChannel.FunctionType == FunctionType.PressureModuleB)
                    this.ChannelManager_OnEPMBSChanged(this._epmB);
                else if (this.CurrentChannel.FunctionType == FunctionType.PressureModuleDiff)
                {
                    this.ChannelManager_OnEPMDiffSChanged(this._epmDiff);
                }
                else if (this.CurrentChannel.FunctionType == FunctionType.CurrentOutputA)
                    this.ChannelManager_OnEXTASChanged(ExternalModules.Entity.ExtCOA);
                else if (this.CurrentChannel.FunctionType == FunctionType.CurrentOutputB)
                    this.ChannelManager_OnEXTBSChanged(ExternalModules.Entity.ExtCOB);
            }

        }

        /// <summary>
        /// Overload with a single parameter. It forwards with a null ElectricityS; the compiler
        /// binds each event subscription to the overload whose parameters match that event's
        /// delegate type.
        /// </summary>
        private void Entity_OnChannelOutputTypeChanged(OutputType outputType)
        {
            Entity_OnChannelOutputTypeChanged(null, outputType);
        }
        /// <summary>
        /// Reacts to the output manager switching mode. Only PV, AutoTest and Slope change the
        /// panel; Manual, Pulse and Fixed leave it as it is.
        /// </summary>
        private void Entity_OnChannelOutputTypeChanged(ElectricityS electricity, OutputType outputType)
        {
            UIHelper.UIThread(this,
              delegate ()
              {
                  switch (outputType)
                  {
                      // PV means plain output again. Edit and auto-step flags are cleared, any
                      // mode is closed, the menu comes back, the persistent manual step bar
                      // reopens, secondary labels are re-evaluated and the step and slope info
                      // panels are hidden.
                      case OutputType.PV:
                          forbitEdit = false;
                          autostepOpen = false;
                          this.IsExtraFunctionOpen = false;
                          this.btnMenu.Visible = true;
                          if (isPersistentManualStep && !this.ucManualStep.Visible)
                          {
                              // Passing btnMenu as sender makes OnManualStepClick start from the
                              // value text on screen rather than from "0".
                              this.OnManualStepClick(this.btnMenu, null);
                          }
                          this.JudgeVisable();
                          if (_stepInfo != null)
                              this._stepInfo.isVisible = false;
                          if (_slopeInfo != null)
                              _slopeInfo.isVisible = false;
                          break;
                      case OutputType.Manual:
                          break;
                      case OutputType.Pulse:
                          break;
                      case OutputType.AutoTest:
                          // The auto-step info panel is created once per control, parented here
                          // and placed over the bottom row. It keeps the channel that was current
                          // when it was first created.
                          if (_stepInfo == null)
                          {
                              _stepInfo = new ucAutoStepInfo(CurrentChannel, this);
                              _stepInfo.Location = new Point(13, 268);
                              _stepInfo.Size = new Size(100, 60);
                              _stepInfo.Parent = this;
                          }
                          // All five secondary labels and the Menu button are hidden while the
                          // auto-step panel shows progress in their place.
                          this.lblSVValue.Visible = false;
                          this.lblTVValue.Visible = false;
                          this.lblFVValue.Visible = false;
                          this.lblFifVValue.Visible = false;
                          this.lblSixVValue.Visible = false;
                          this.btnMenu.Visible = false;
                          this._stepInfo.isVisible = true;
                          break;
                      case OutputType.Fixed:
                          break;
                      case OutputType.Slope:
                          // Lazily created like the auto-step panel and placed at the same spot,
                          // so only one of the two is shown at a time.
                          if (_slopeInfo == null)
                          {
                              _slopeInfo = new ucSlopeInfo(CurrentChannel, this);
                              _slopeInfo.Size = new Size(100, 60);
                              _slopeInfo.Location = new Point(13, 268);
                              _slopeInfo.Parent = this;
                          }
                          this.lblSVValue.Visible = false;
                          this.lblTVValue.Visible = false;
                          this.lblFVValue.Visible = false;
                          this.lblFifVValue.Visible = false;
                          this.lblSixVValue.Visible = false;
                          this.btnMenu.Visible = false;
                          this._slopeInfo.isVisible = true;
                          break;
                  }
              },
              delegate ()
              {
              });
        }


        /// <summary>
        /// Colours the value for the current channel only; events from other channels are ignored.
        /// Overrange wins over stability: alarm colour if out of range, otherwise the stabled
        /// colour when stable, else the normal colour.
        /// </summary>
        private void CurrentChannel_OnStabledStatusChanged(IChannel sender, bool stabled)
        {
            UIHelper.UIThread(this,
              delegate()
              {

                  if (sender == this.CurrentChannel)
                  {
                      this.lblValue.ForeColor = this.CurrentChannel.IsOverRange ? ThemesManager.Theme.AlarmTextClr : (stabled ? ThemesManager.Theme.StabledTextClr : ThemesManager.Theme.ForeColor);
                  }
              },
              delegate()
              {
                  this.RegisterModuleEvents(false);
              });
        }

        /// <summary>
        /// Detaches and, if requested, attaches the current channel's events. Nothing happens for a
        /// null channel or FunctionType.None, so the null source never gets module subscriptions or
        /// replays. Detaching happens unconditionally first, which makes repeated calls keep a
        /// single subscription.
        /// </summary>
        private void RegisterModuleEvents(bool initial)
        {
            if (this.CurrentChannel != null &&
               this.CurrentChannel.FunctionType != FunctionType.None)
            {
                this.CurrentChannel.OnStabledStatusChanged -= new OnStabledStatusChangedEventHandler(CurrentChannel_OnStabledStatusChanged);
                this._currentChannel.OnChannelConfigChanged -= new OnConfigChangedEventHandler(_currentChannel_OnChannelConfigChanged);
                this._currentChannel.OnProcessValueChanged -= new OnProcessValueChangedEventHandler(_currentChannel_OnProcessValueChanged);
                this._currentChannel.OnChannelUnitChanged -= new OnUnitChangedEventHandler(_currentChannel_OnChannelUnitChanged);
                this._currentChannel.OnChannelFeatureStateChanged -= new OnChannelFeatureStateChangedEventHandler(_currentChannel_OnChannelFeatureStateChanged);
                this._currentChannel.OnOverrangeChanged -= new OnOverrangeChangedEventHandler(_currentChannel_OnOverrangeChanged);
                // Module-level status and auto-range events live on the external module
                // singletons. They are detached from whichever module matches the current type.
                if (this.CurrentChannel.FunctionType == FunctionType.PressureModuleA)
                {
                    ExternalModules.Entity.ExtPA.OnModuleStatusChanged -=new OnModuleStatusChangedEventHandler(ExtP_OnModuleStatusChanged);
                    ExternalModules.Entity.ExtPA.OnAutoPressureRangeChanged -= new OnAutoPressureRangeChangedEventHandler(EPM_OnAutoPressureRangeChanged);

                }
                if (this.CurrentChannel.FunctionType == FunctionType.PressureModuleB)
                {
                    ExternalModules.Entity.ExtPB.OnModuleStatusChanged -=new OnModuleStatusChangedEventHandler(ExtP_OnModuleStatusChanged);
                    ExternalModules.Entity.ExtPB.OnAutoPressureRangeChanged -= new OnAutoPressureRangeChangedEventHandler(EPM_OnAutoPressureRangeChanged);
                }
                if (this.CurrentChannel.FunctionType == FunctionType.CurrentOutputA)
                {
                    ExternalModules.Entity.ExtCOA.OnModuleStatusChanged -=new OnModuleStatusChangedEventHandler(ExtP_OnModuleStatusChanged);
                }
                if (this.CurrentChannel.FunctionType == FunctionType.CurrentOutputB)
                {
                    ExternalModules.Entity.ExtCOB.OnModuleStatusChanged -=new OnModuleStatusChangedEventHandler(ExtP_OnModuleStatusChanged);
                }
                if (this.CurrentChannel.FunctionType == FunctionType.PressureModuleDiff)
                {
                    ExternalModules.Entity.ExtDiff.OnModuleStatusChanged -=new OnModuleStatusChangedEventHandler(ExtP_OnModuleStatusChanged);
                }
                // Attaching: unit, stabled, process value and config events are added for every
                // channel type; overrange and feature-state events are added only for EPM
                // channels.
                if (initial)
                {
                    this._currentChannel.OnChannelUnitChanged += new OnUnitChangedEventHandler(_currentChannel_OnChannelUnitChanged);
                    this.CurrentChannel.OnStabledStatusChanged += new OnStabledStatusChangedEventHandler(CurrentChannel_OnStabledStatusChanged);
                    this._currentChannel.OnProcessValueChanged += new OnProcessValueChangedEventHandler(_currentChannel_OnProcessValueChanged);
                    this._currentChannel.OnChannelConfigChanged += new OnConfigChangedEventHandler(_currentChannel_OnChannelConfigChanged);
                    // The overrange colour is replayed before subscribing so the value starts with
                    // the right colour even for channel types that never raise this event.
                    this._currentChannel_OnOverrangeChanged(this.CurrentChannel, this.CurrentChannel.IsOverRange);
                    if (this.CurrentChannel.ChannelType == ChannelType.EPM)
                    {
                        this._currentChannel.OnOverrangeChanged += new OnOverrangeChangedEventHandler(_currentChannel_OnOverrangeChanged);
                        this._currentChannel.OnChannelFeatureStateChanged += new OnChannelFeatureStateChangedEventHandler(_currentChannel_OnChannelFeatureStateChanged);
                        if (this.CurrentChannel.FunctionType == FunctionType.PressureModuleA)
                        {
                            ExternalModules.Entity.ExtPA.OnModuleStatusChanged +=new OnModuleStatusChangedEventHandler(ExtP_OnModuleStatusChanged);
                            ExternalModules.Entity.ExtPA.OnAutoPressureRangeChanged += new OnAutoPressureRangeChangedEventHandler(EPM_OnAutoPressureRangeChanged);
                            // Replays the current auto range so the item label shows the active
                            // range at once. The handler only updates the label when the channel
                            // is also a PressureModule.
                            EPM_OnAutoPressureRangeChanged(CurrentChannel as PressureChannel, (CurrentChannel as PressureChannel).AutoRangeManager);
                        }
                        if (this.CurrentChannel.FunctionType == FunctionType.PressureModuleB)
                        {
                            ExternalModules.Entity.ExtPB.OnModuleStatusChanged +=new OnModuleStatusChangedEventHandler(ExtP_OnModuleStatusChanged);
                            ExternalModules.Entity.ExtPB.OnAutoPressureRangeChanged += new OnAutoPressureRangeChangedEventHandler(EPM_OnAutoPressureRangeChanged);
                            EPM_OnAutoPressureRangeChanged(CurrentChannel as PressureChannel, (CurrentChannel as PressureChannel).AutoRangeManager);
                        }
                        if (this.CurrentChannel.FunctionType == FunctionType.PressureModuleDiff)
                        {
                            ExternalModules.Entity.ExtDiff.OnModuleStatusChanged +=new OnModuleStatusChangedEventHandler(ExtP_OnModuleStatusChanged);
                        }
                    }
                    if (this.CurrentChannel.FunctionType == FunctionType.CurrentOutputA)
                    {
                        ExternalModules.Entity.ExtCOA.OnModuleStatusChanged +=new OnModuleStatusChangedEventHandler(ExtP_OnModuleStatusChanged);
                    }
                    if (this.CurrentChannel.FunctionType == FunctionType.CurrentOutputB)
                    {
                        ExternalModules.Entity.ExtCOB.OnModuleStatusChanged +=new OnModuleStatusChangedEventHandler(ExtP_OnModuleStatusChanged);
                    }
                    // A channel without a tare configuration is reported to the icon bar as
                    // "taring not running", so the icon cannot persist from a previous channel.
                    if (_currentChannel.ChannelSettings.TareConfig != null)
                    {
                        _currentChannel_OnChannelFeatureStateChanged(null, FeatureType.Taring, _currentChannel.ChannelSettings.TareConfig.Enable);
                    }
                    else
                    {
                        _currentChannel_OnChannelFeatureStateChanged(null, FeatureType.Taring, false);
                    }
                    // Config is replayed before the process value. The config handler itself
                    // refreshes the PV, so the PV labels are written twice during registration.
                    _currentChannel_OnChannelConfigChanged(_currentChannel, _currentChannel.CurrentConfig);
                    _currentChannel_OnProcessValueChanged(_currentChannel);
                }
            }
        }


        /// <summary>
        /// Only NoCurrentOutput changes the panel: the value shows dashes and the source menu is
        /// hidden. Every other status is ignored here.
        /// </summary>
        private void ExtP_OnModuleStatusChanged(IModule sender, ModuleStatus status)
        {
            UIHelper.UIThread(this,
            delegate ()
            {
                if (status == ModuleStatus.NoCurrentOutput)
                {
                    this.lblValue.Text = "-----";
                    menu.Visible = false;
                }
            },
            delegate ()
            {
                RegisterModuleEvents(false);
            });
        }
        /// <summary>
        /// Refreshes the item text with the pressure module's range description, passing true to
        /// that helper, whenever the auto range switches.
        /// </summary>
        private void EPM_OnAutoPressureRangeChanged(PressureChannel sender,
                PressureMultiRangeManager manager)
        {
            UIHelper.UIThread(this,
           delegate ()
           {
               if (sender is PressureModule)
               {
                   this.lblItem.Text = (sender as PressureModule).GetPressureModuleDisplayRangeTextSupportMultiRange(true);
               }
           },
           delegate ()
           {
               RegisterModuleEvents(false);
           });
        }

        /// <summary>
        /// Non-EPM channels take each secondary label's visibility from the channel's flags. EPM
        /// channels have all five hidden here; the PV handler may then show SV and TV for them.
        /// </summary>
        private void JudgeVisable()
        {
            UIHelper.UIThread(this,
            delegate ()
            {
                if (CurrentChannel.ChannelType != ChannelType.EPM)
                {
                    this.lblSVValue.Visible = this.CurrentChannel.SVVisible;
                    this.lblTVValue.Visible = this.CurrentChannel.TVVisible;
                    this.lblFVValue.Visible = this.CurrentChannel.FVVisible;
                    this.lblFifVValue.Visible = this.CurrentChannel.FifthVVisible;
                    this.lblSixVValue.Visible = this.CurrentChannel.SixthVVisible;
                }
                else
                {
                    this.lblSVValue.Visible = this.lblTVValue.Visible = this.lblFVValue.Visible = this.lblFifVValue.Visible = this.lblSixVValue.Visible = false;
                }
            },
            delegate ()
            {
                this.RegisterModuleEvents(false);
            });
        }
        /// <summary>
        /// Only taring is forwarded to the icon bar. Every feature change re-evaluates the
        /// secondary labels, because a feature may change which values the channel exposes.
        /// </summary>
        private void _currentChannel_OnChannelFeatureStateChanged(IChannel sender, FeatureType item, bool isRunning)
        {
            if (item == FeatureType.Taring)
            {
                this.Iconbar.OnChannelFeatureStateChanged(item, isRunning);
            }
            JudgeVisable();
        }

        /// <summary>
        /// _currentChannel_OnChannelConfigChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="config"></param>
        private void _currentChannel_OnChannelConfigChanged(IChannel sender, ChannelConfig config)
        {
            // Rebuilds the panel after the current channel's configuration changes. Layout is
            // suspended, label visibility and menu items are recomputed, and the value labels and
            // colours are refreshed before layout resumes.
            UIHelper.UIThread(this,
            delegate()
            {
                if (sender == this.CurrentChannel)
                {
                    this.SuspendLayout();
                    JudgeVisable();
                    this.InitializeMenu();
                    // On ES2 frequency output the TV, FV and FifV labels act as wave selectors for
                    // square, sine and triangle. The colour block marks the active wave.
                    if (this.CurrentChannel.FunctionType == FunctionType.ElectricS_F && ElectricityS.Entity.isES2)
                    {
                        ESFrequencyConfig state = config as ESFrequencyConfig;
                        lblTVValue.OpenColorBlock = state.Wave == ESWaveShape.ES_SQUARE;
                        lblFVValue.OpenColorBlock = state.Wave == ESWaveShape.ES_SINE;
                        lblFifVValue.OpenColorBlock = state.Wave == ESWaveShape.ES_TRANG;
                    }
                    else
                    {
                        if (this.CurrentChannel.FunctionType == FunctionType.ElectricS_MA)
                        {
                            // The manual step bar for mA is rebuilt around the channel's new range
                            // so its step targets follow range changes.
                            TRange Trange = new TRange(this.CurrentChannel.Range);
                            ucManualStep.UpdateRange(Trange);

                        }
                        // Re-enables slope in the source menu for every channel that is not an ES2
                        // frequency channel.
                        menu.ChangeSlopeEnable(true);
                    }
                    if (!this.forTransmitter)
                    {
                        this.lblUnit.Text = this.CurrentChannel.UnitName;
                        this.lblItem.Text = this.CurrentChannel.ItemText;
                    }
                    // The PV is refreshed right away with the new configuration instead of waiting
                    // for the next process-value event.
                    this._currentChannel_OnProcessValueChanged(sender);
                    // Pressure channels also replay stability so the value colour matches the new
                    // config at once.
                    if (this.CurrentChannel is PressureChannel)
                        this.CurrentChannel_OnStabledStatusChanged(sender, (this.CurrentChannel as PressureChannel).Stabled);
                    this.ResumeLayout();
                }
            },
            delegate()
            {
                this.RegisterModuleEvents(false);
            });
        }

        /// <summary>
        /// _currentChannel_OnProcessValueChanged
        /// </summary>
        /// <param name="sender"></param>
        private void _currentChannel_OnProcessValueChanged(IChannel sender)
        {
            // Writes the current channel's PV text and the texts of the visible secondary labels.
            // Events for other channels are ignored. For pulse output it also switches the panel
            // between idle and running.
            UIHelper.UIThread(this,
            delegate()
            {
                if (sender == this.CurrentChannel)
                {
                    this.lblValue.Text = this.CurrentChannel.PVText;
                        // Trim is enabled in the menu on every PV update.
                        this.menu.ChangeTrimEnable(true);
                    if (this.lblSVValue.VisibleReal)
                    {
                        this.lblSVValue.ItemText = this.CurrentChannel.SVItemText;
                        this.lblSVValue.SecondText = this.CurrentChannel.SVText;
                    }
                    else
                    {
                        // For EPM channels JudgeVisable hides SV and TV. Here they are shown again
                        // from the sender's own flags and filled, because EPM decides this per
                        // value.
                        if (sender.ChannelType == ChannelType.EPM)
                        {
                            this.lblSVValue.Visible = sender.SVVisible;
                            this.lblSVValue.ItemText = this.CurrentChannel.SVItemText;
                            this.lblSVValue.SecondText = this.CurrentChannel.SVText;
                        }
                    }
                    if (this.lblTVValue.VisibleReal)
                    {
                        this.lblTVValue.ItemText = this.CurrentChannel.TVItemText;
                        this.lblTVValue.SecondText = this.CurrentChannel.TVText;
                    }
                    else
                    {
                        if (sender.ChannelType == ChannelType.EPM)
                        {
                            this.lblTVValue.Visible = sender.TVVisible;
                            this.lblTVValue.ItemText = this.CurrentChannel.TVItemText;
                            this.lblTVValue.SecondText = this.CurrentChannel.TVText;
                        }
                    }
                    if (this.lblFVValue.VisibleReal)
                    {
                        this.lblFVValue.ItemText = this.CurrentChannel.FVItemText;
                        this.lblFVValue.SecondText = this.CurrentChannel.FVText;
                    }
                    if (this.lblFifVValue.VisibleReal)
                    {
                        this.lblFifVValue.ItemText = this.CurrentChannel.FifthVItemText;
                        this.lblFifVValue.SecondText = this.CurrentChannel.FifthVText;
                    }
                    if (this.lblSixVValue.VisibleReal)
                    {
                        this.lblSixVValue.ItemText = this.CurrentChannel.SixthVItemText;
                        this.lblSixVValue.SecondText = this.CurrentChannel.SixthVText;
                    }
                    // A PV at or below 0 means no pulse train is running: the Menu button goes
                    // back to "More" and pause is hidden. A positive PV shows pause or continue,
                    // depending on Paused, and turns the Menu button into Back, which
                    // btnMenu_Tapped uses to stop the output.
                    if (this.CurrentChannel.FunctionType == FunctionType.ElectricS_P)
                    {
                        if (this.CurrentChannel.PV.Value <= 0)
                        {
                            this.isPulseRuning = false;
                            this.btnMenu.Image = ImagesManager.Menu.More;
                            this.btnMenu.ActiveImage = ImagesManager.Menu.More_Active;
                            this.btnPauseOrContinue.Visible = false;
                        }
                        else
                        {
                            this.btnPauseOrContinue.Visible = true;
                            this.btnPauseOrContinue.Image = (this.CurrentChannel as Module.ElectricS.Channels.ESPulseChannel).Paused ? ImagesManager.BottomWhiteButton.Run : ImagesManager.BottomWhiteButton.Pause;
                            this.btnMenu.Image = ImagesManager.General.Back_48;
                            this.btnMenu.ActiveImage = ImagesManager.General.Back_Active_48;
                            this.isPulseRuning = true;
                        }
                    }
                }
            },
            delegate()
            {
                this.RegisterModuleEvents(false);
            });
        }
        /// <summary>
        /// 过量程当前测量通道环境的颜色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="isOverrange"></param>
        private void _currentChannel_OnOverrangeChanged(IChannel sender, bool isOverrange)
        {
            // Colours the value as alarm or normal. Unlike the stabled handler, it does not check
            // which channel sent the event.
            UIHelper.UIThread(this,
            delegate()
            {
                this.lblValue.ForeColor = isOverrange ? ThemesManager.Theme.AlarmTextClr : ThemesManager.Theme.ForeColor;
            },
            delegate()
            {
                this.RegisterModuleEvents(false);
            });
        }
        /// <summary>
        /// OnChannelChanged
        /// </summary>
        /// <param name="channel"></param>
        private void OnChannelChanged(BaseChannel channel)
        {
            // Central channel switch used by every global change handler. It resets the Menu icon,
            // runs the CurrentChannel setter, restores the TV label size, syncs the calibrator,
            // hides pause and then applies per-type visibility.
            UIHelper.UIThread(this,
            delegate()
            {
                this.btnMenu.Image = ImagesManager.Menu.More;
                this.btnMenu.ActiveImage = ImagesManager.Menu.More_Active;
                this.CurrentChannel = channel;
                this.lblTVValue.Size = new Size(120, 55);
                //由于SV值不会变动，每个channel要更新单位
                ChannelManager.Entity.CalibratorSynchronizationSourceChannel(CurrentChannel);
                this.btnPauseOrContinue.Visible = false;
                // A None channel has nothing to drive: all buttons, the jog and the SV and TV
                // labels are hidden, and only its PV text is shown.
                if (channel.FunctionType == Module.Base.FunctionType.None)
                {
                    this.btnBack.Visible = false;
                    this.btnMenu.Visible = false;
                    this.btnNext.Visible = false;
                    this.btnPrePoint.Visible = false;
                    this.lblSVValue.Visible = false;
                    this.lblTVValue.Visible = false;
                    this.ucJog.Visible = false;
                    this.btnZero.Visible = false;
                    this.lblValue.Text = CurrentChannel.PVText;

                }
                else
                {
                    // mA, V and mV open the manual step bar at once with a start value of "0"
                    // (sender and args are null), except in analog transmitter mode. Menu
                    // visibility is not changed for these types.
                    if (channel.FunctionType == FunctionType.ElectricS_MA ||
                        channel.FunctionType == FunctionType.ElectricS_V ||
                        channel.FunctionType == FunctionType.ElectricS_MV)
                    {
                        if (ChannelManager.Entity.Mode != ManagerMode.AnologTransmitter)
                            this.OnManualStepClick(null, null);
                    }
                    else
                        if (ChannelManager.Entity.Mode == ManagerMode.HARTCommunicator)
                    {
                        this.btnMenu.Visible = false;
                    }
                    else
                    {
                        this.btnMenu.Visible = true;
                    }
                }
                // This runs after the setter's PV replay and overwrites any pulse running state
                // that replay derived. The next process-value event sets it again from the PV.
                if (this.CurrentChannel.FunctionType == FunctionType.ElectricS_P)
                {
                    this.isPulseRuning = false;
                    this.btnMenu.Image = ImagesManager.Menu.More;
                    this.btnMenu.ActiveImage = ImagesManager.Menu.More_Active;
                }
            },
            delegate()
            {
            });
        }

        /// <summary>
        /// Each global change handler only forwards its channel to OnChannelChanged. Its fallback
        /// detaches both the global and the module events.
        /// </summary>
        private void Entity_OnNullSChanged(NullChannel nullSourceChannel)
        {
            UIHelper.UIThread(this,
            delegate ()
            {
                this.OnChannelChanged(nullSourceChannel);

            },
            delegate ()
            {
                this.RegisterEvents(false);
                this.RegisterModuleEvents(false);
            });
        }
        private void _electricityS_OnChannelChanged(ElectricityS electricity)
        {
            UIHelper.UIThread(this,
            delegate()
            {
                this.OnChannelChanged(ElectricityS.Entity.CurrentChannel);

            },
            delegate()
            {
                this.RegisterEvents(false);
                this.RegisterModuleEvents(false);
            });
        }

        private void ChannelManager_OnEPMASChanged(PressureModule pm)
        {
            UIHelper.UIThread(this,
                    delegate()
                    {
                        OnChannelChanged(pm);
                    },
            delegate()
            {
                this.RegisterEvents(false);
                this.RegisterModuleEvents(false);
            });
        }

        private void ChannelManager_OnEPMBSChanged(PressureModule pm)
        {
            UIHelper.UIThread(this,
                    delegate()
                    {
                        OnChannelChanged(pm);
                    },
            delegate()
            {
                this.RegisterEvents(false);
                this.RegisterModuleEvents(false);
            });
        }

        private void ChannelManager_OnEPMDiffSChanged(DifferentialPressureModule pm)
        {
            UIHelper.UIThread(this, delegate()
            {
                OnChannelChanged(pm);
            },
            delegate()
            {
                this.RegisterEvents(false);
                this.RegisterModuleEvents(false);
            });
        }

        private void ChannelManager_OnEXTASChanged(BaseChannel channel)
        {
            UIHelper.UIThread(this,
                    delegate()
                    {
                        OnChannelChanged(channel);
                    },
            delegate()
            {
                this.RegisterEvents(false);
                this.RegisterModuleEvents(false);
            });
        }
        private void ChannelManager_OnEXTBSChanged(BaseChannel channel)
        {
            UIHelper.UIThread(this,
            delegate()
            {
                OnChannelChanged(channel);
            },
            delegate()
            {
                this.RegisterEvents(false);
                this.RegisterModuleEvents(false);
            });
        }
        /// <summary>
        /// When channel 0 is a HART valve current with internal loop power, an information popup
        /// replaces the item menu. Otherwise the item menu opens to the right of the image.
        /// </summary>
        private void lblItemImg_Tapped(object sender, EventArgs e)
        {
            if (ChannelManager.Entity.CurrentChannels[0].FunctionType == FunctionType.HARTValveCurrent && Module.ElectricM.Channels.EMChannelProfile.HARTLoopPowerType == HartConnectWiringType.Internal_type)
            {
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("HART_VALVE_Output_mA"), StringsManager.GetString("ValveOpeningGauge"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
                this._itemMenu.Show(lblItemImg, SOLVIZA.UI.Components.MenuPopupDirection.Right);
        }
        /// <summary>
        /// Opens a numeric pad to type a setpoint. It does nothing while forbitEdit is set or when
        /// channel 1 is not IOutputable. A confirmed value goes to the manual step bar if shown, to
        /// the auto-step vague value if auto step is open, or straight to output channel 1.
        /// </summary>
        private void lblValue_Tapped(object sender, EventArgs e)
        {
            if (!this.forbitEdit)
            {
                IOutputable outputModule;
                if ((outputModule = ChannelManager.Entity.CurrentChannels[1] as IOutputable) != null)
                {
                    TVar pv = this.CurrentChannel.PV;
                    TRange range = this.CurrentChannel.Range;
                    if (ChannelManager.Entity.CurrentChannels[0].FunctionType == FunctionType.HARTValveCurrent && Module.ElectricM.Channels.EMChannelProfile.HARTLoopPowerType == HartConnectWiringType.Internal_type)
                    {
                        range = this.CurrentChannel.Range;
                    }
                    //因为工程量单位特殊修改
                    if (this.CurrentChannel.TxferFunc != null)
                    {
                        // A transfer function replaces the limits and unit with its output side,
                        // so the pad checks against the engineering range.
                        range = ((this.CurrentChannel.TxferFunc as TStandardXferFunction).OutputInfo);
                    }
                    NewNumericBox numberPad = null;

                    try
                    {

                        switch (this.CurrentChannel.FunctionType)
                        {
                            // Frequency accepts exactly 0 or a value inside the range. For a range
                            // of 1 to 1000, values 0, 1 and 500 pass and 1001 is rejected. The
                            // unit text shows "0" as an extra allowed value.
                            case FunctionType.ElectricS_F:
                                string unitText = string.Format("(0 ,{0} ~ {1}){2}",
                                            TextConverter.Format(range.LRV, range.Decimals, false),
                                            TextConverter.Format(range.URV, range.Decimals, false),
                                            range.UnitName);
                                Int32 decimals = this.CurrentChannel.PV.Decimals;
                                numberPad = new NewNumericBox(unitText, decimals,
             delegate (double textValue)
             {
                 return TextConverter.Compare(textValue, 0) == 0 || TextConverter.IsValueInRange(textValue, range.LRV, range.URV, range.Decimals);
             });

                                break;
                            // Pulse uses the plain bounded pad in rate style.
                            case FunctionType.ElectricS_P:
                                numberPad = new NewNumericBox(range.LRV, range.URV, range.Decimals, range.UnitName);
                                numberPad.Style = TextStyle.Rate;
                                break;
                            default:
                                numberPad = new Components.NewNumericBox(range.LRV, range.URV, range.Decimals, range.UnitName);
                                break;
                        }
                        // The pad opens on the channel's current PV with the text selected, so
                        // typing replaces it.
                        numberPad.Value = pv.Value;
                        numberPad.TextSelected = true;
                        numberPad.Title = StringsManager.GetString("Setpoint");
                        if (numberPad.ShowDialog() == DialogResult.OK)
                        {
                            if (ucManualStep.Visible)
                            {
                                ucManualStep.SetValue(numberPad.Value);
                            }
                            else if (autostepOpen)
                            {
                                (CurrentChannel as IOutputable).OutputManagerEntity.AutoTestMethod.SetVagueValue(numberPad.Value);
                            }
                            else
                            {
                                if (!ChannelManager.Entity.StartOutput(1, numberPad.Value))
                                    Sound.Error();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while building the pad or applying the value is logged with
                        // its stack trace instead of being raised.
                        LogHelper.WriteInfo(this.GetType(), "SetVagueValue: " + ex.Message + ex.StackTrace);
                    }
                    finally
                    {
                        // The pad is disposed whether or not it was shown or confirmed.
                        if (numberPad != null)
                            numberPad.Dispose();
                    }
                }


            }
        }
        /// <summary>
        /// Opens unit selection unless a mode is open or the channel has no unit options. Pressure
        /// A and B are skipped while offline and use a box that allows custom units within the
        /// pressure range, with ExternalModules.currentUnits passed as units that may not be
        /// modified. A rejected unit beeps.
        /// </summary>
        private void lblUnit_Tapped(object sender, EventArgs e)
        {
            if (!IsExtraFunctionOpen && this.CurrentChannel.UnitOptions != null)
            {
                if (this.CurrentChannel.FunctionType == FunctionType.PressureModuleA || this.CurrentChannel.FunctionType == FunctionType.PressureModuleB)
                {
                    if (!this.CurrentChannel.IsOnline)
                    {
                        return;
                    }
                    using (SelectionsBoxForm editPop = new SelectionsBoxForm(this._currentChannel.UnitOptions, this._currentChannel.Unit, CustomUnitEditForm.CUSTOM_COUNT, true, (this.CurrentChannel as PressureChannel).PRange))
                    {
                        editPop.Title = StringsManager.GetString("UnitSelect");
                        editPop.ProhibitionModifyUnits = ExternalModules.Entity.currentUnits;
                        if (editPop.ShowDialog() == DialogResult.OK)
                        {
                            if (!this._currentChannel.SetUnit(editPop.unit))
                                Sound.Error();
                        }
                    }
                }
                else
                {
                    using (SelectionsBoxForm editPop = new SelectionsBoxForm(this._currentChannel.UnitOptions, this._currentChannel.Unit))
                    {
                        editPop.Title = StringsManager.GetString("UnitSelect");
                        if (editPop.ShowDialog() == DialogResult.OK)
                        {
                            if (!this._currentChannel.SetUnit(editPop.unit))
                                Sound.Error();
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Updates the unit and item text. For a V channel it reopens the manual step bar, starting
        /// from the value text on screen.
        /// </summary>
        private void _currentChannel_OnChannelUnitChanged(IChannel sender, Unit unit)
        {
            this.lblUnit.Text = this.CurrentChannel.UnitName;
            this.lblItem.Text = this.CurrentChannel.ItemText;
            if (this.CurrentChannel.FunctionType == FunctionType.ElectricS_V)
            {
                this.OnManualStepClick(this.btnMenu, null);
            }
        }
        /// <summary>
        /// Progress panels for auto step and slope, created on first use by the output-type
        /// handler.
        /// </summary>
        ucAutoStepInfo _stepInfo;
        ucSlopeInfo _slopeInfo;
        #region ExtraFunctuions Menu
        /// <summary>初始化菜单</summary>
        private int InitializeMenu()
        {
            // Hides every item, then shows items according to the channel and returns how many are
            // displayed. Each child of the menu must be a ucBaseControl.
            foreach (var item in menu.Controls)
            {
                (item as ucBaseControl).Visible = false;
            }
            // The settings entry appears only for these types; the mA and mV electric sources, for
            // example, have no settings entry.
            if (this.CurrentChannel.FunctionType == FunctionType.ElectricS_F ||
                    this.CurrentChannel.FunctionType == FunctionType.ElectricS_H ||
                    this.CurrentChannel.FunctionType == FunctionType.HARTFixedCurrent ||
                    this.CurrentChannel.FunctionType == FunctionType.HARTProcessVariable ||
                    this.CurrentChannel.FunctionType == FunctionType.PressureModuleB ||
                    this.CurrentChannel.FunctionType == FunctionType.PressureModuleA ||
                    this.CurrentChannel.FunctionType == FunctionType.PressureModuleDiff ||
                    this.CurrentChannel.FunctionType == FunctionType.ElectricS_P ||
                    this.CurrentChannel.FunctionType == FunctionType.ElectricS_V ||
                    this.CurrentChannel.FunctionType == FunctionType.ElectricS_R)
            {
                menu.MenuSettingItem.Visible = true;
            }
            if (this.CurrentChannel.StepSupport)
            {
                menu.MenuAutoStep.Visible = true;
            }
            if (this.CurrentChannel.SlopeSupport)
            {
                menu.MenuSlope.Visible = true;
            }
            // Trim and manual step are offered except for pulse and pressure channels.
            if (this.CurrentChannel.FunctionType != FunctionType.ElectricS_P
                && this.CurrentChannel.FunctionType != FunctionType.PressureModuleB
                && this.CurrentChannel.FunctionType != FunctionType.PressureModuleA
                && this.CurrentChannel.FunctionType != FunctionType.PressureModuleDiff)
            {
                menu.MenuTrim.Visible = true;
                menu.MenuManualStep.Visible = true;
            }
            // For mA, mV and V the manual step bar is already persistent, so its menu entry is
            // removed again.
            if (this.CurrentChannel.FunctionType == FunctionType.ElectricS_MA ||
                this.CurrentChannel.FunctionType == FunctionType.ElectricS_MV ||
                this.CurrentChannel.FunctionType == FunctionType.ElectricS_V)
            {
                menu.MenuManualStep.Visible = false;
            }
            // The cast is only evaluated for ElectricS_MA, because the || stops at the first true
            // test. An mA channel in sink mode therefore gets no wiring help, while every other
            // type does.
            if (this.CurrentChannel.FunctionType != FunctionType.ElectricS_MA || (CurrentChannel as ESCurrentChannel).Mode != CurrentMode.ES_CurrentSink)
            {
                menu.MenuWireHelp.Visible = true;
            }
            // Pressure channels show the zero button per ZeroEnable and module information instead
            // of wiring help. The differential module also gets differential help.
            if (this.CurrentChannel.FunctionType == FunctionType.PressureModuleA
               || this.CurrentChannel.FunctionType == FunctionType.PressureModuleB
               || this.CurrentChannel.FunctionType == FunctionType.PressureModuleDiff)
            {
                this.btnZero.Visible = this.CurrentChannel.ZeroEnable;
                menu.MenuModuleInformation.Visible = true;
                menu.MenuWireHelp.Visible = false;
            }
            if (this.CurrentChannel.FunctionType == FunctionType.PressureModuleDiff)
            {
                menu.MenuDifferentialHelp.Visible = true;
            }
            if (this.CurrentChannel.FunctionType == FunctionType.CurrentOutputA || this.CurrentChannel.FunctionType == FunctionType.CurrentOutputB)
            {
                menu.MenuWireHelp.Visible = true;
            }
            return menu.DisplayedMenuItemCount;
        }
        /// <summary>EXT菜单的"+"锛按下隐藏抽屉并显示微调控件.</summary>
        private void btnMenu_Tapped(object sender, EventArgs e)
        {
            // Offline channels ignore the tap. A running pulse is stopped with output 0. In normal
            // state the menu opens if it has items. Otherwise the button acts as Back: it closes
            // the open mode and, for mA, V and mV, reopens the manual step bar.
            if (!CurrentChannel.IsOnline)
            {
            }
            else if (CurrentChannel.FunctionType == FunctionType.ElectricS_P && isPulseRuning)
            {
                if (!(this.CurrentChannel as ESPulseChannel).StartOutput(0))
                {
                    Sound.Error();
                }
                else
                {
                    isPulseRuning = false;
                    this.btnMenu.Image = ImagesManager.Menu.More;
                    this.btnMenu.ActiveImage = ImagesManager.Menu.More_Active;
                    this.btnPauseOrContinue.Visible = false;
                }
            }
            /*Normal*/
            else if ((!IsExtraFunctionOpen || isPersistentManualStep) && !lblValue.IsManualNumber)
            {
                if (InitializeMenu() > 0)
                {
                    // Current output modules never show differential help, even if an earlier
                    // pressure channel left it visible.
                    if (CurrentChannel is CurrentOutputModule)
                    {
                        menu.MenuDifferentialHelp.Visible = false;
                    }
                    menu.Show(btnMenu, SOLVIZA.UI.Components.MenuPopupDirection.Left);

                }
            }
            else
            {
                IsExtraFunctionOpen = false;
                if (isPersistentManualStep)
                {
                    OnManualStepClick(btnMenu, null);
                }
            }

        }


        /// <summary>
        /// HART PV or fixed-current channels refuse the item menu while a mode is open. The HART
        /// valve case shows the information popup, and analog transmitter mode ignores the tap.
        /// Otherwise the item menu opens anchored at the item image.
        /// </summary>
        private void lblItem_Tapped(object sender, EventArgs e)
        {

            if (IsExtraFunctionOpen && (this.CurrentChannel.FunctionType == FunctionType.HARTProcessVariable || CurrentChannel.FunctionType == FunctionType.HARTFixedCurrent))
            {
                Sound.Error();
            }
            else if (ChannelManager.Entity.CurrentChannels[0].FunctionType == FunctionType.HARTValveCurrent && Module.ElectricM.Channels.EMChannelProfile.HARTLoopPowerType == HartConnectWiringType.Internal_type)
            {
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("HART_VALVE_Output_mA"), StringsManager.GetString("ValveOpeningGauge"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                if (ChannelManager.Entity.Mode == ManagerMode.AnologTransmitter)
                {
                    return;
                }

                this._itemMenu.Show(lblItemImg, SOLVIZA.UI.Components.MenuPopupDirection.Right);

            }
        }

        #region Menu事件
        /// <summary>
        /// 关闭menu
        /// </summary>
        /// <param name="obj"></param>
        private bool CallBackHander(string obj)
        {
            // Popup callback that always reports true.
            return true;
        }
        /// <summary>
        /// Core sending:Fast command15/ Universal37
        /// </summary>
        private void OnSettingBTNClick(object sender, EventArgs e)//设置
        {
            // Opens the channel's settings form; a false return beeps.
            if (!ChannelSettingFormsMannager.ShowSettingForm(this.CurrentChannel))
                Sound.Error();

        }

        private void OnStopClick(object sender, EventArgs e)
        {
            // Stopping pulse output means starting it with 0; the other channel types ignore Stop.
            if (this.CurrentChannel != null && this.CurrentChannel.FunctionType == FunctionType.ElectricS_P)
            {
                if (!(this.CurrentChannel as ESPulseChannel).StartOutput(0))
                {
                    Sound.Error();
                }
            }
        }

        /// <summary>
        /// Zeroes the channel; the default constructor also wires the zero button here. The
        /// differential module needs both pressure modules A and B online and a confirmed prompt
        /// before zeroing. Unlike btnZero_Tapped, it does not check the channel's own IsOnline
        /// first.
        /// </summary>
        private void OnZeroClick(object sender, EventArgs e)
        {
            //差压通道需要判断高低压两侧通道均上线才能执行
            if (this.CurrentChannel == ExternalModules.Entity.ExtDiff)
            {
                if (!ExternalModules.Entity.ExtPA.IsOnline || !ExternalModules.Entity.ExtPB.IsOnline)
                {
                    //Error
                    Sound.Error();
                    return;
                }
                else
                {
                    if (//执行对零
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("ZeroMarkedInfo"), StringsManager.GetString("DifferentailPressureModule"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                    {
                        ;
                    }
                    else
                    {
                        return;
                    }
                }
            }
            if (!this.CurrentChannel.Zero())
                Sound.Error();
        }
        /// <summary>
        /// The differential module gets its own information form. Any other channel here is treated
        /// as a PressureModule whose serial number and software version are shown.
        /// </summary>
        private void OnInfoClick(object sender, EventArgs e)
        {
            {

                if (_currentChannel.ModuleType == ModuleType.PRESSURE_DIFFERENTAL)
                {
                    ModuleInformation.ModuleInformationForm form = new ModuleInformation.ModuleInformationForm(_currentChannel as DifferentialPressureModule);
                    using (form)
                    {
                        form.ShowDialog();
                    }
                }
                else
                {
                    ModuleInformation.ModuleInformationForm form = new ModuleInformation.ModuleInformationForm(_currentChannel as PressureModule,
                        (_currentChannel as PressureModule).SN, (_currentChannel as PressureModule).SWVersion.ToString());
                    using (form)
                    {
                        if (form.ShowDialog() == DialogResult.OK)
                        {

                        }
                    }

                }
            }
        }
        /// <summary>
        /// Same zero sequence as OnZeroClick, but it beeps and stops first when the channel itself
        /// is offline.
        /// </summary>
        private void btnZero_Tapped(object sender, EventArgs e)
        {
            //执行零点校准
            if (this.CurrentChannel.IsOnline)
            {
                if (this.CurrentChannel == ExternalModules.Entity.ExtDiff)
                {
                    if (!ExternalModules.Entity.ExtPA.IsOnline || !ExternalModules.Entity.ExtPB.IsOnline)
                    {
                        //Error
                        Sound.Error();
                        return;
                    }
                    else
                    {
                        if (//执行对零
                            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("ZeroMarkedInfo"), StringsManager.GetString("DifferentailPressureModule"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                        {
                            ;
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                if (!this.CurrentChannel.Zero())
                    Sound.Error();
            }
            else
            {
                Sound.Error();
            }
        }

        /// <summary>
        /// Starts trim unless the value shows an overload marker. lblValue becomes an editable
        /// number bounded by the channel range, the jog appears, and the Menu button turns into
        /// Back. The edge checks match lblValue_OnValueChanged. The manual step UI is hidden and
        /// typed entry is locked.
        /// </summary>
        private void OnTrimClick(object sender, EventArgs e)
        {

            if (this.lblValue.Text.Equals("-OL") || this.lblValue.Text.Equals("+OL"))
                return;
            this.lblValue.CurrentRange = this.CurrentChannel.Range;
            this.lblValue.IsManualNumber = true;
            this.ucJog.Visible = true;
            btnMenu.Image = ImagesManager.General.Back_48;
            btnMenu.ActiveImage = ImagesManager.General.Back_Active_48;
            LogHelper.WriteInfo(GetType(), "lblValue.Value: " + lblValue.Value);
            if (this.lblValue.Value <=
                SOLVIZA.Core.Helper.Ceiling(this.CurrentChannel.Range.LRV, this.CurrentChannel.Range.Decimals))
            {
                this.ucJog.btnTrimDown.Enabled = false;
            }
            else
            {
                this.ucJog.btnTrimDown.Enabled = true;
            }
            if (this.lblValue.Value >=
                SOLVIZA.Core.Helper.Floor(this.CurrentChannel.Range.URV, this.CurrentChannel.Range.Decimals))
            {
                this.ucJog.btnTrimUp.Enabled = false;
            }
            else
            {
                this.ucJog.btnTrimUp.Enabled = true;
            }
            if (manualStepMenu != null)
            {
                manualStepMenu.Hide();
            }
            this.btnManualStepMenu.Visible = false;
            this.ucManualStep.Visible = false;
            this.IsExtraFunctionOpen = true;
            this.forbitEdit = true;
        }

        /// <summary>
        /// Shows the manual step bar and its menu. The dispatcher is removed before being added, so
        /// it is subscribed at most once. The menu is built on first use.
        /// </summary>
        private void OnManualStepClick(object sender, EventArgs e)
        {
            try
            {
                this.manualStepItemTappedEvent -= ucManualStep.MenuEventDispatcher;
                this.manualStepItemTappedEvent += ucManualStep.MenuEventDispatcher;
                if (manualStepMenu == null)
                {
                    IntitialManualStepMenu();
                }
                // mA adds the valve item. Items are 75 high, so mA stacks four items (0, 75, 150,
                // 225) into 300. Other types stack three into 225, and the custom item moves up
                // into the 150 slot of the hidden valve item.
                if (this.CurrentChannel.FunctionType == FunctionType.ElectricS_MA)
                {
                    this.btnValve.Visible = true;
                    this.manualStepMenu.Size = new Size(200, 300);
                    this.customItem.Location = new Point(0, 225);
                }
                else
                {
                    this.btnValve.Visible = false;
                    this.customItem.Location = new Point(0, 150);
                    this.manualStepMenu.Size = new Size(200, 225);
                }
                TRange Trange = new TRange(this.CurrentChannel.Range);

                this.btnManualStepMenu.Visible = true;
                this.ucManualStep.Visible = true;
                // For persistent types the Menu button keeps "More", because btnMenu_Tapped still
                // opens the menu while the bar is shown.
                if (!isPersistentManualStep)
                {
                    btnMenu.Image = ImagesManager.General.Back_48;
                    btnMenu.ActiveImage = ImagesManager.General.Back_Active_48;
                }
                this.IsExtraFunctionOpen = true;
                IOutputable outputModule = ChannelManager.Entity.CurrentChannels[1] as IOutputable;
                // Null sender and args mark the automatic opening from OnChannelChanged, which
                // starts at "0". Taps start from the value text on screen.
                if (sender == null && e == null)//initial
                {
                    ucManualStep.OpenManualStep(CurrentChannel, "0", this.CurrentChannel.FunctionType == FunctionType.ElectricS_F, this.CurrentChannel.FunctionType == FunctionType.ElectricS_MA);
                }
                else
                {
                    ucManualStep.OpenManualStep(CurrentChannel, this.lblValue.Text, this.CurrentChannel.FunctionType == FunctionType.ElectricS_F, this.CurrentChannel.FunctionType == FunctionType.ElectricS_MA);
                }
            }
            catch (Exception ex)
            {
                // Errors while opening are logged, and the panel stays in whatever state it
                // reached.
                LogHelper.WriteInfo(this.GetType(), ex.StackTrace);
            }

        }

        /// <summary>
        /// Raised by Item_Tapped with the item's tag; OnManualStepClick subscribes
        /// ucManualStep.MenuEventDispatcher to it.
        /// </summary>
        private event ManualStepDelegate manualStepItemTappedEvent;

        /// <summary>
        /// Created on first use by IntitialManualStepMenu; many callers check it for null before
        /// hiding it.
        /// </summary>
        ucMenu manualStepMenu;
        /// <summary>
        /// IntitialManualStepMenu
        /// </summary>
        public void IntitialManualStepMenu()
        {
            // Builds the popup with 25%, 100%, valve and custom items. Their tags 0, 1, "valve"
            // and 2 are what ucManualStep receives as text through Item_Tapped.
            manualStepMenu = new ucMenu();
            manualStepMenu.Size = new Size(60, 60);
            manualStepMenu.Location = new Point(415, 210);
            ucMenuItem subItem = new ucMenuItem();
            subItem.Size = new Size(200, 75);
            subItem.Location = new Point(0, 0);
            subItem.Parent = manualStepMenu;
            subItem.LocalizableTextKeyword = "Go_To_Percent_25";
            subItem.TopLeftRound = true;
            subItem.Round = true;
            subItem.TopRightRound = true;
            subItem.Border = true;
            subItem.DownBorder = true;
            subItem.ClickedHandler = new EventHandler(Item_Tapped);
            subItem.Tag = 0;

            ucMenuItem subItem1 = new ucMenuItem();
            subItem1.Size = new Size(200, 75);
            subItem1.Location = new Point(0, 75);
            subItem1.Parent = manualStepMenu;
            subItem1.LocalizableTextKeyword = "Go_To_Percent_100";
            subItem1.DownBorder = true;
            subItem1.Border = true;
            subItem1.ClickedHandler = new EventHandler(Item_Tapped);
            subItem1.Tag = 1;

            btnValve = new ucMenuItem();
            btnValve.Border = true;
            btnValve.DownBorder = true;
            btnValve.LocalizableTextKeyword = "Manual_Step_Valve";
            btnValve.ClickedHandler = new EventHandler(Item_Tapped);
            btnValve.Location = new Point(0, 150);
            btnValve.Size = new Size(200, 75);
            btnValve.Visible = false;
            btnValve.Parent = manualStepMenu;
            btnValve.Tag = "valve";

            customItem = new ucMenuItem();
            customItem.Size = new Size(200, 75);
            customItem.Location = new Point(0, 150);
            customItem.Parent = manualStepMenu;
            customItem.LocalizableTextKeyword = "StepMode_Custom";
            customItem.DownBorder = true;
            customItem.BottomLeftRound = true;
            customItem.Round = true;
            customItem.BottomRightRound = true;
            customItem.ClickedHandler = new EventHandler(Item_Tapped);
            customItem.Tag = 2; //标示为custom
        }
        ucMenuItem customItem;
        ucMenuItem btnValve;
        private void btnManualStepMenu_Tapped(object sender, EventArgs e)
        {
            // btnManualStepMenu only becomes visible in OnManualStepClick, after the menu exists,
            // so manualStepMenu is set by the time this runs.
            manualStepMenu.Show(this.btnManualStepMenu, SOLVIZA.UI.Components.MenuPopupDirection.LeftUp);
        }
        /// <summary>
        /// UnintialManualStepMenu
        /// </summary>
        public void UnintialManualStepMenu()
        {
            // Clears every subscriber. The next OnManualStepClick subscribes the dispatcher again.
            manualStepItemTappedEvent = null;
        }
        private void Item_Tapped(object sender, EventArgs e)
        {
            // Every item routes here; the tag is turned into text so integer and string tags reach
            // the dispatcher in one form.
            string tag = (sender as ucMenuItem).Tag.ToString();
            if (manualStepItemTappedEvent != null)
            {
                manualStepItemTappedEvent(tag);
            }
        }
        #endregion
        #region SV TV FV Event
        /// <summary>
        /// Only frequency channels make SV tappable for amplitude entry; the colour block marks it
        /// as tappable.
        /// </summary>
        private void RegisterSVTappedEvent(bool initial)
        {
            this.lblSVValue.Tapped -= new EventHandler(OnFrequencyAmplitudeTapped);
            this.lblSVValue.OpenColorBlock = false;
            if (initial)
            {
                if (this.CurrentChannel.FunctionType == FunctionType.ElectricS_F)
                {
                    this.lblSVValue.Tapped += new EventHandler(OnFrequencyAmplitudeTapped);
                    this.lblSVValue.OpenColorBlock = true;
                }
            }
        }
        /// <summary>
        /// On ES2 a TV tap cycles the wave; on other hardware it edits the duty cycle.
        /// </summary>
        private void RegisterTVTappedEvent(bool initial)
        {
            this.lblTVValue.Tapped -= new EventHandler(OnFrequencyWaveTapped);
            this.lblTVValue.Tapped -= new EventHandler(OnFrequencyDutyCycleTapped);
            if (initial)
            {
                if (this.CurrentChannel.FunctionType == FunctionType.ElectricS_F)
                {
                    if (ElectricityS.Entity.isES2)
                    {
                        this.lblTVValue.Tapped += new EventHandler(OnFrequencyWaveTapped);
                    }
                    else
                        this.lblTVValue.Tapped += new EventHandler(OnFrequencyDutyCycleTapped);
                }
            }

        }
        /// <summary>
        /// On ES2 the duty cycle moves from TV to FV; other hardware gets no FV handler.
        /// </summary>
        private void RegisterFVTappedEvent(bool initial)
        {
            this.lblFVValue.Tapped -= new EventHandler(OnFrequencyDutyCycleTapped);
            if (initial)
            {
                if (this.CurrentChannel.FunctionType == FunctionType.ElectricS_F)
                {
                    if (ElectricityS.Entity.isES2)
                    {
                        this.lblFVValue.Tapped += new EventHandler(OnFrequencyDutyCycleTapped);
                    }

                }
            }
        }
        /// <summary>
        /// On ES2, TV, FV and FifV select square, sine and triangle directly. The label for the
        /// configured wave is highlighted. A config that is not an ESFrequencyConfig leaves all
        /// three unhighlighted.
        /// </summary>
        private void RegisterHzVTappedEvent(bool initial)
        {
            this.lblTVValue.Tapped -= new EventHandler(OnSquareTapped);
            this.lblFVValue.Tapped -= new EventHandler(OnSineTapped);
            this.lblFifVValue.Tapped -= new EventHandler(OnTriangleTapped);
            this.lblTVValue.OpenColorBlock = false;
            this.lblFVValue.OpenColorBlock = false;
            this.lblFifVValue.OpenColorBlock = false;
            if (initial)
            {
                if (this.CurrentChannel.FunctionType == FunctionType.ElectricS_F)
                {
                    if (ElectricityS.Entity.isES2)
                    {
                        this.lblTVValue.Tapped += new EventHandler(OnSquareTapped);
                        this.lblFVValue.Tapped += new EventHandler(OnSineTapped);
                        this.lblFifVValue.Tapped += new EventHandler(OnTriangleTapped);
                        ESFrequencyConfig state;
                        if ((state = this.CurrentChannel.CurrentConfig as ESFrequencyConfig) != null)
                        {
                            this.lblTVValue.OpenColorBlock = state.Wave == Module.ChannelConfigs.ESWaveShape.ES_SQUARE;
                            this.lblFVValue.OpenColorBlock = state.Wave == Module.ChannelConfigs.ESWaveShape.ES_SINE;
                            this.lblFifVValue.OpenColorBlock = state.Wave == Module.ChannelConfigs.ESWaveShape.ES_TRANG;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// btnPauseOrContinue_Tapped
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPauseOrContinue_Tapped(object sender, EventArgs e)
        {
            // Toggles pause for a running pulse output; other types ignore the tap.
            if (this.CurrentChannel.FunctionType == FunctionType.ElectricS_P)
            {
                if (!(this.CurrentChannel as ESPulseChannel).PauseOrContinuePulseOutput())
                {
                    Sound.Error();
                }
            }
        }
        /// <summary>
        /// 设置波形：方波
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSquareTapped(object sender, EventArgs e)
        {
            // Switching to square also resets the amplitude to peak-to-peak. The config is written
            // even when square was already set. The highlight moves only if SetConfig succeeds.
            if (this.CurrentChannel.FunctionType == FunctionType.ElectricS_F)
            {
                ESFrequencyConfig config = this.CurrentChannel.CurrentConfig as ESFrequencyConfig;
                if (config.Wave != ESWaveShape.ES_SQUARE)
                {
                    config.Wave = ESWaveShape.ES_SQUARE;
                    config.AmpType = ESWaveShapeAmplitudeType.p2p;
                }
                if (!this.CurrentChannel.SetConfig(config))
                {
                    Sound.Error();
                }
                else
                {
                    lblFVValue.OpenColorBlock = false;
                    lblFifVValue.OpenColorBlock = false;
                    lblTVValue.OpenColorBlock = true;
                }
            }
        }
        /// <summary>
        /// 设置波形：正弦波
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSineTapped(object sender, EventArgs e)
        {
            // Selects sine and keeps the current amplitude type. The highlight follows only a
            // successful write.
            if (this.CurrentChannel.FunctionType == FunctionType.ElectricS_F)
            {
                ESFrequencyConfig config = this.CurrentChannel.CurrentConfig as ESFrequencyConfig;
                if (config.Wave != ESWaveShape.ES_SINE)
                {
                    config.Wave = ESWaveShape.ES_SINE;
                }
                if (!this.CurrentChannel.SetConfig(config))
                {
                    Sound.Error();
                }
                else
                {
                    lblFVValue.OpenColorBlock = true;
                    lblFifVValue.OpenColorBlock = false;
                    lblTVValue.OpenColorBlock = false;
                }
            }
        }
        /// <summary>
        /// 设置波形：三角波
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTriangleTapped(object sender, EventArgs e)
        {
            // Selects triangle. The highlight follows only a successful write.
            if (this.CurrentChannel.FunctionType == FunctionType.ElectricS_F)
            {
                ESFrequencyConfig config = this.CurrentChannel.CurrentConfig as ESFrequencyConfig;
                if (config.Wave != ESWaveShape.ES_TRANG)
                {
                    config.Wave = ESWaveShape.ES_TRANG;
                }
                if (!this.CurrentChannel.SetConfig(config))
                {
                    Sound.Error();
                }
                else
                {
                    lblFVValue.OpenColorBlock = false;
                    lblFifVValue.OpenColorBlock = true;
                    lblTVValue.OpenColorBlock = false;
                }
            }
        }

        /// <summary>
        /// 频率信号通道：设置占空比
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFrequencyDutyCycleTapped(object sender, EventArgs e)
        {
            // Edits the duty cycle in percent, with limits and decimals supplied by
            // ESFrequencyChannel.GetDutyCycleInfo. The entry is rounded to those decimals; with 1
            // decimal, 33.33 becomes 33.3. A rejected write beeps.
            if (this.CurrentChannel.FunctionType == FunctionType.ElectricS_F)
            {
                ESFrequencyConfig config = this.CurrentChannel.CurrentConfig as ESFrequencyConfig;
                Int32 decimals;
                Double lowLimit, highLimit;
                ESFrequencyChannel.GetDutyCycleInfo(out decimals, out lowLimit, out highLimit);

                using (NewNumericBox numberPad = new NewNumericBox(lowLimit, highLimit, decimals, "%"))
                {
                    numberPad.Value = config.DutyCycle;
                    numberPad.Title = StringsManager.GetString("DutyCycle");
                    if (numberPad.ShowDialog() == DialogResult.OK)
                    {
                        config.DutyCycle = Math.Round(numberPad.Value, decimals);
                        if (!this.CurrentChannel.SetConfig(config))
                        {
                            Sound.Error();
                        }
                    }
                }
            }
        }
        /// <summary>波形选择</summary>
        private void OnFrequencyWaveTapped(object sender, EventArgs e)
        {
            // Cycles square, then sine, then triangle, then square again; any other wave value
            // jumps to square.
            if (this.CurrentChannel.FunctionType == FunctionType.ElectricS_F)
            {
                ESFrequencyConfig config = this.CurrentChannel.CurrentConfig as ESFrequencyConfig;
                if (config.Wave == ESWaveShape.ES_SQUARE)
                {
                    config.Wave = ESWaveShape.ES_SINE;
                }
                else if (config.Wave == ESWaveShape.ES_SINE)
                {
                    config.Wave = ESWaveShape.ES_TRANG;
                }
                else
                {
                    config.Wave = ESWaveShape.ES_SQUARE;
                }
                if (!this.CurrentChannel.SetConfig(config))
                {
                    Sound.Error();
                }
            }
        }

        /// <summary>幅值</summary>
        private void OnFrequencyAmplitudeTapped(object sender, EventArgs e)
        {
            // Edits the amplitude, which is stored as peak-to-peak volts. The limit is 30 V on ES2
            // for non-square waves, otherwise 15 V. Both limits are converted when the channel
            // shows RMS. Zero is never accepted.
            if (this.CurrentChannel.FunctionType == FunctionType.ElectricS_F)
            {

                ESFrequencyConfig config = this.CurrentChannel.CurrentConfig as ESFrequencyConfig;
                Double highLimit = ElectricityS.Entity.isES2 && config.Wave != ESWaveShape.ES_SQUARE ? 30 : 15;
                Double lowLimit = 0;
                if (config.AmpType == ESWaveShapeAmplitudeType.rms)
                {
                    highLimit = ESFrequencyConfig.ConvertVppToRMS(highLimit, config.Wave);
                    lowLimit = ESFrequencyConfig.ConvertVppToRMS(lowLimit, config.Wave);
                }
                string unitText = string.Format("({0},{1})V,≠0",
                    TextFormat.Format(lowLimit, 3),
                    TextFormat.Format(highLimit, 3));
                Int32 decimals = 3;
                using (NewNumericBox numberPad = new NewNumericBox(unitText, decimals, delegate (double textValue)
                 {
                     return TextConverter.Compare(textValue, 0) != 0 && TextConverter.IsValueInRange(textValue, lowLimit, highLimit, 3);
                 }))
                {
                    numberPad.Title = StringsManager.GetString("Amplitude");
                    // The pad shows the amplitude in the channel's display type. The entry is
                    // converted back to peak-to-peak and rounded to 3 decimals; for example, 10
                    // entered in peak-to-peak mode is stored as 10.000.
                    numberPad.Value = Math.Round(config.AmpType == ESWaveShapeAmplitudeType.p2p ? config.AmplitudeV : ESFrequencyConfig.ConvertVppToRMS(config.AmplitudeV, config.Wave), 3);
                    if (numberPad.ShowDialog() == DialogResult.OK)
                    {
                        config.AmplitudeV = Math.Round(config.AmpType == ESWaveShapeAmplitudeType.p2p ? numberPad.Value : ESFrequencyConfig.ConvertRMSToVpp(numberPad.Value, config.Wave), 3);
                        if (!this.CurrentChannel.SetConfig(config))
                        {
                            Sound.Error();
                        }
                    }
                }
            }

        }
        #endregion
        /// <summary>
        /// autostepOpen routes typed setpoints to the auto-step vague value; the PV output type
        /// clears it. isPulseRuning decides whether the Menu button stops pulse output.
        /// </summary>
        bool autostepOpen;
        bool isPulseRuning;
        /// <summary>
        /// Both popup menus belong to this control and are disposed in Dispose.
        /// </summary>
        ucSourceItemsMenu _itemMenu = new ucSourceItemsMenu();
        ucSourceMenu menu = new ucSourceMenu();

        /// <summary>
        /// IsMenuVisible
        /// </summary>
        public bool IsMenuVisible
        {
            // Shows or hides the Menu button and re-evaluates the secondary labels.
            set
            {
                this.btnMenu.Visible = value;
                JudgeVisable();
            }
        }
        /// <summary>
        /// OnAutoSetpClick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAutoSetpClick(object sender, EventArgs e)
        {
            // Only Electricity and EXT channels carry a step config; for other types the method
            // does nothing. Cancelling the form leaves everything unchanged.
            StepConfig config = null;
            TRange currRange = null;
            switch (CurrentChannel.ChannelType)
            {
                case ChannelType.None:
                    break;
                case ChannelType.CurrentOut:
                    break;
                case ChannelType.Electricity:
                    config = (CurrentChannel as ElectricSChannel).ChannelSettings.StepConfig;
                    currRange = (CurrentChannel as ElectricSChannel).Range;
                    break;
                case ChannelType.EXT:
                    config = (CurrentChannel as CurrentOutputModule).ChannelSettings.StepConfig;
                    currRange = (CurrentChannel as CurrentOutputModule).Range;
                    break;
                case ChannelType.EPM:
                    break;
                default:
                    break;
            }

            if (config != null)
            {
                using (SOLVIZA.UI.Base.SettingForms.AutoStepSettingForm form = new SOLVIZA.UI.Base.SettingForms.AutoStepSettingForm(config, currRange, CurrentChannel.FunctionType == FunctionType.ElectricS_F))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        config = form.Config;
                    }
                    else
                    {
                        return;
                    }
                }
                // The edited config is stored back on the same channel type it came from before
                // settings are saved.
                switch (CurrentChannel.ChannelType)
                {
                    case ChannelType.None:
                        break;
                    case ChannelType.Electricity:
                        (CurrentChannel as ElectricSChannel).ChannelSettings.StepConfig = config;
                        break;
                    case ChannelType.EPM:
                        break;
                    case ChannelType.EXT:
                        (CurrentChannel as CurrentOutputModule).ChannelSettings.StepConfig = config;
                        break;
                    case ChannelType.CurrentOut:
                        break;
                    default:
                        break;
                }
                CurrentChannel.SaveChannelSettings();
                var manager = (CurrentChannel as IOutputable).OutputManagerEntity;
                // The step points are passed as a new list built with Select and ToList. If the
                // manager rejects the setup it beeps and the panel is unchanged.
                if (!manager.SetAutoStepManager(config, config.StepPointList.Select(delegate (double i) { return i; }).ToList(), CurrentChannel))
                {
                    Sound.Error();
                }
                else
                {
                    // On success manual step is hidden and a mode is open. Typing stays allowed
                    // and autostepOpen routes it to the auto-step method.
                    if (manualStepMenu != null)
                    {
                        this.manualStepMenu.Hide();
                    }
                    this.btnManualStepMenu.Visible = false;
                    this.ucManualStep.Visible = false;
                    this.IsExtraFunctionOpen = true;
                    this.forbitEdit = false;
                    autostepOpen = true;
                }
            }
        }

        /// <summary>
        /// OnSlopeClick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSlopeClick(object sender, EventArgs e)
        {
            // Same flow as auto step for slope: only Electricity and EXT channels have a slope
            // config, and cancelling leaves everything unchanged.
            SlopeConfig config = null;
            TRange currRange = null;
            switch (this.CurrentChannel.ChannelType)
            {
                case ChannelType.None:
                    break;
                case ChannelType.Electricity:
                    config = (CurrentChannel as ElectricSChannel).ChannelSettings.SlopeConfig;
                    currRange = (CurrentChannel as ElectricSChannel).Range;
                    break;
                case ChannelType.EPM:
                    break;
                case ChannelType.ANALOG:
                    break;
                case ChannelType.Level:
                    break;
                case ChannelType.RTD:
                    break;
                case ChannelType.RUN:
                    break;
                case ChannelType.EXT:
                    config = (CurrentChannel as CurrentOutputModule).ChannelSettings.SlopeConfig;
                    currRange = (CurrentChannel as CurrentOutputModule).Range;
                    break;
                default:
                    break;
            }
            if (config == null)
            {
                return;
            }
            // The form is given the channel's Range directly rather than currRange.
            using (SOLVIZA.UI.Base.SettingForms.SlopeSettingForm form = new SOLVIZA.UI.Base.SettingForms.SlopeSettingForm(config, this.CurrentChannel.Range, CurrentChannel.FunctionType == FunctionType.ElectricS_F))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    config = form.Config;
                }
                else
                    return;
            }
            // The config is stored by runtime type before settings are saved.
            if (this.CurrentChannel is ElectricSChannel)
            {
                (CurrentChannel as ElectricSChannel).ChannelSettings.SlopeConfig = config;
            }
            else if (CurrentChannel is CurrentOutputModule)
            {
                (CurrentChannel as CurrentOutputModule).ChannelSettings.SlopeConfig = config;
            }

            this.CurrentChannel.SaveChannelSettings();
            // The output manager must support slopes. A rejected setup beeps; success hides manual
            // step, opens a mode and locks typed entry while the ramp runs.
            OutputManagerWithSlope outManager = ((this.CurrentChannel as IOutputable).OutputManagerEntity) as OutputManagerWithSlope;
            if (!outManager.SetSlopeParams(config))
            {
                Sound.Error();
            }
            else
            {
                //关闭菜单,开始步进
                if (manualStepMenu != null)
                {
                    this.manualStepMenu.Hide();
                }
                this.btnManualStepMenu.Visible = false;
                this.ucManualStep.Visible = false;
                this.IsExtraFunctionOpen = true;
                this.forbitEdit = true;
            }
        }
        /// <summary>
        /// Shows the wiring diagram for the channel: one key for mA, a shared key for the other
        /// electric source types, and one for both current output modules. Other types show
        /// nothing.
        /// </summary>
        private void onWirehelptapped(object sender, EventArgs e)
        {
            switch (this.CurrentChannel.FunctionType)
            {
                case FunctionType.ElectricS_MA:
                    SOLVIZA.UI.WireHelper.Helper.show("ESMA", 0);
                    break;
                case FunctionType.ElectricS_V:
                case FunctionType.ElectricS_F:
                case FunctionType.ElectricS_P:
                case FunctionType.ElectricS_R:
                case FunctionType.ElectricS_H:
                case FunctionType.ElectricS_MV:
                    SOLVIZA.UI.WireHelper.Helper.show("ESV", 0);
                    break;
                case FunctionType.CurrentOutputA:
                case FunctionType.CurrentOutputB:
                    SOLVIZA.UI.WireHelper.Helper.show("CURRENTOUTPUT", 0);
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
