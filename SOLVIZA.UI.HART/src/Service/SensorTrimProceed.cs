/*
 * Runs one sensor trim on the online HART device from a full-screen form. Setting SensorTrimType
 * picks the device parameter to write and the sensor number, so the constructor assigns
 * targetDevice before setting it. InitialForm must then succeed before the form is shown: it reads
 * trim data on a waiting box through ReadingSensorInfo, builds the device channel and an optional
 * reference channel, and lays them out with SetChannelStyle. Enter or the send button writes the
 * typed value through ProceedTrim, which sends on a pool thread and reports through
 * SensorTrimFinished via writeSensorTrimException. Zero-type trims skip the value and send at once
 * from btnZero_Tapped.
 */
#region Using directives

using SOLVIZA.Core;
using SOLVIZA.FieldBus.HART;
using SOLVIZA.FieldBus.HART.Common;
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.FieldBus.HARTDD;
using SOLVIZA.FieldBus.HARTDD.Parser.Common;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.ElectricM.Hart;
using SOLVIZA.Resources;
using SOLVIZA.UI.Base.Channels;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.UI.HART.Components;
using SOLVIZA.Windows.Forms;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using XmasCE.Application.Core;
using XmasCE.Conversion;
using XmasCE.Formulae.Temperature;
using XmasCE.OS;

#endregion

namespace SOLVIZA.UI.HART.Service
{
    /// <summary>
    /// Form hosting the trim screen; selection, row/column navigation and key routing come from the
    /// ucForm base and are specialised in the overrides at the end.
    /// </summary>
    public class SensorTrimProceed : ucForm
    {
        #region Fields

        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private SOLVIZA.UI.Components.Components.ucFetchNumericSmallBox ucInputBox;
        private SOLVIZA.Windows.Forms.ucButton btnSend;
        private ucSensorTrimRefChannelControl refChannelControl;
        private ucSensorTrimDUTChannelControl dutChannel;
        private BaseChannel refChannel;

        private IContainer components = null;
        /// <summary>
        /// Unit the trim value must be expressed in. Temperature transmitters use the target trim
        /// sensor's system unit and other devices the PV unit. The fetch handler compares the
        /// reference channel's unit against it.
        /// </summary>
        private XmasCE.Application.Core.Unit conformUnit = null;
        private EMHartChannel hartChannel = null;
        private HartDDDevice targetDevice = null;
        /// <summary>
        /// Written by ReadingSensorInfo while the waiting box runs it, then read and cleared by
        /// InitialForm once the box closes.
        /// </summary>
        private Exception readingSensorInfoException = null;
        /// <summary>
        /// Written on the pool thread that sends the trim and read on the UI thread by
        /// SensorTrimFinished. It is reset at the start of each write, so it only describes the
        /// latest send.
        /// </summary>
        private Exception writeSensorTrimException = null;
        /// <summary>
        /// DD parameter chosen by the SensorTrimType setter. It stays null while no device is
        /// online or no parameter of that name exists, and InitialForm then refuses to open the
        /// form.
        /// </summary>
        private Param trimTarget = null;
        /// <summary>
        /// Reference point for the trim, passed to the reference channel control. It stays NaN
        /// unless ReadingSensorInfo fills it for a high or low trim.
        /// </summary>
        private float controlPoint = float.NaN;
        /// <summary>
        /// Set to true when the trimmed sensor's unit is not a temperature unit; nothing sets it
        /// back to false. The fetch handler only converts reference temperatures when it is true.
        /// </summary>
        private bool isSensorUsingElectricalUnit = false;
        private TemperatureSensor transferSensor = null;
        /// <summary>
        /// Trim strings handed to the device channel control; the range and flow paths in
        /// ReadingSensorInfo store the high entry first, then the low.
        /// </summary>
        private string[] trimInfo = null;
        /// <summary>
        /// Sensor 1 or 2, chosen with the trim parameter in the SensorTrimType setter and read by
        /// ReadingSensorInfo to pick which sensor's data to load.
        /// </summary>
        private int sensorNo = 1;
        private TrimType trimType = TrimType.Low_Trim;

        /// <summary>
        /// Static, so every instance shows, updates and closes the same splash popup through this
        /// one id.
        /// </summary>
        private static Guid _WritingPopupID = Guid.NewGuid();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Builds the form for one trim type on the given channel; InitialForm must be called
        /// afterwards to load sensor data and build the channel controls.
        /// </summary>
        public SensorTrimProceed(TrimType type, EMHartChannel channel)
        {
            InitializeComponent();

            // The name test matches every zero variant, e.g. Zero_Trim, Flow_Zero_Trim and
            // Zero_Trim_DP, and gives the send button the zero image; SendButton_Tapped uses the
            // same test.
            if (type.ToString().Contains("Zero_Trim"))
                btnSend.Image = ImagesManager.General.ZeroNew;

            this.hartChannel = channel;

            // The online device must be captured before SensorTrimType is set below, because the
            // setter resolves trimTarget only when targetDevice is not null.
            if (HartService.Entity.HART.OnlineHartDDDevice != null)
            {
                this.targetDevice = HartService.Entity.HART.OnlineHartDDDevice;
            }

            SensorTrimType = type;

            ucInputBox.OnBtnFetchTapped += new EventHandler(ucInputBox_OnBtnFetchTapped);
            // The private event gets this form's own finish handler, so raising it from the
            // worker's finally block always has a subscriber.
            SensorTrimWritten = new SensorTrimFinishedEventHandler(SensorTrimFinished);
        }

        #endregion Constructors

        #region Dispose

        /// <summary>
        /// The device and reference channel controls are detached and disposed here whatever the
        /// disposing flag says, since SetChannelStyle may have left either of them out of Controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (dutChannel != null)
            {
                dutChannel.Parent = null;
                dutChannel.Dispose();
                dutChannel = null;
            }

            if (refChannelControl != null)
            {
                refChannelControl.Parent = null;
                refChannelControl.Dispose();
                refChannelControl = null;
            }

            base.Dispose(disposing);
        }

        #endregion Dispose

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.ucInputBox = new SOLVIZA.UI.Components.Components.ucFetchNumericSmallBox();
            this.btnSend = new SOLVIZA.Windows.Forms.ucButton();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.White;
            this.titleBar.TabIndex = 30;
            this.titleBar.Title = "Profibus_Label_Sensor_Trim";
            // 
            // ucInputBox
            // 
            this.ucInputBox.ForeColor = System.Drawing.Color.White;
            this.ucInputBox.Location = new System.Drawing.Point(0, 651);
            this.ucInputBox.Name = "ucInputBox";
            this.ucInputBox.Size = new System.Drawing.Size(480, 90);
            this.ucInputBox.TabIndex = 27;
            this.ucInputBox.Value = System.Double.NaN;
            this.ucInputBox.SetFetchNumericSmallBoxHeight(70);
            // 
            // btnSend
            // 
            this.btnSend.Location = new System.Drawing.Point(5, 725);
            this.btnSend.Size = new System.Drawing.Size(470, 70);
            this.btnSend.Alignment = (((SOLVIZA.Windows.Forms.Alignment)((SOLVIZA.Windows.Forms.Alignment.VCenter | SOLVIZA.Windows.Forms.Alignment.HCenter))));
            this.btnSend.ForeColor = System.Drawing.Color.White;
            this.btnSend.Name = "Send";
            this.btnSend.Image = SOLVIZA.Resources.ImagesManager.General.SendNew;
            this.btnSend.Tapped += new System.EventHandler(this.SendButton_Tapped);
            // 
            // SensorTrimProceed
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucInputBox);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.btnSend);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SensorTrimProceed";
            this.Text = "SensorTrimProceed";
            this.ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code

        #region Public Properties

        /// <summary>
        /// Text of the title bar; InitialForm copies it into the input box, so set it before
        /// calling InitialForm for both to match.
        /// </summary>
        public String Title
        {
            get { return this.titleBar.Title; }
            set { this.titleBar.Title = value; }
        }

        /// <summary>
        /// Raised once per ProceedTrim write, from the worker's finally block, with the cloned
        /// parameter that was sent.
        /// </summary>
        private event SensorTrimFinishedEventHandler SensorTrimWritten;

        /// <summary>
        /// Get/Set Ref channel
        /// </summary>
        public BaseChannel RefChannel
        {
            get { return refChannel; }
            set { refChannel = value; }
        }

        /// <summary>
        /// Setting the type maps it to a DD parameter name and sensor number, then looks the
        /// parameter up on the online device. For example, Low_Sensor02Trim on a temperature
        /// transmitter selects SensorLowerTrimPoint02 with sensor 2, and High_Trim on any other
        /// device selects HighTrimPoint with sensor 1.
        /// </summary>
        public TrimType SensorTrimType
        {
            get { return trimType; }
            set
            {
                trimType = value;
                string targetCommand = string.Empty;

                // With no online device the setter only stores the type, leaving trimTarget and
                // sensorNo as they were.
                if (targetDevice != null)
                {
                    if (targetDevice.IsTemperatureHart)
                    {
                        switch (trimType)
                        {
                            // Temperature transmitters only know the two-sensor upper, lower and
                            // single-point types; a type missing from this list leaves sensorNo
                            // unchanged.
                            case TrimType.High_Trim: targetCommand = "SensorUpperTrimPoint01"; sensorNo = 1; break;
                            case TrimType.Low_Trim: targetCommand = "SensorLowerTrimPoint01"; sensorNo = 1; break;
                            case TrimType.High_Sensor02Trim: targetCommand = "SensorUpperTrimPoint02"; sensorNo = 2; break;
                            case TrimType.Low_Sensor02Trim: targetCommand = "SensorLowerTrimPoint02"; sensorNo = 2; break;
                            case TrimType.SinglePoint_Sensor01: targetCommand = "SensorTrimSinglePoint01"; sensorNo = 1; break;
                            case TrimType.SinglePoint_Sensor02: targetCommand = "SensorTrimSinglePoint02"; sensorNo = 2; break;
                        }

                        trimTarget = targetDevice.FindParam(targetCommand);
                    }
                    else
                    {
                        // Other devices map high, low, single and the zero variants, including the
                        // DP, P-Hi and P-Lo forms, always to sensor 1.
                        switch (trimType)
                        {
                            case TrimType.High_Trim: targetCommand = "HighTrimPoint"; sensorNo = 1; break;
                            case TrimType.Low_Trim: targetCommand = "LowTrimPoint"; sensorNo = 1; break;
                            case TrimType.Single_Trim: targetCommand = "SingleTrimPoint"; sensorNo = 1; break;
                            case TrimType.Zero_Trim: targetCommand = "PressureZero"; sensorNo = 1; break;
                            case TrimType.Flow_Zero_Trim: targetCommand = "AutoZero"; sensorNo = 1; break;
                            case TrimType.Zero_Trim_DP: targetCommand = "DP"; sensorNo = 1; break;
                            case TrimType.Zero_Trim_High: targetCommand = "P-Hi"; sensorNo = 1; break;
                            case TrimType.Zero_Trim_Low: targetCommand = "P-Lo"; sensorNo = 1; break;
                            case TrimType.High_Trim_DP: targetCommand = "HighTrimPointDP"; sensorNo = 1; break;
                            case TrimType.High_Trim_High: targetCommand = "HighTrimPointPHi"; sensorNo = 1; break;
                            case TrimType.High_Trim_Low: targetCommand = "HighTrimPointPLo"; sensorNo = 1; break;
                            case TrimType.Low_Trim_DP: targetCommand = "LowTrimPointDP"; sensorNo = 1; break;
                            case TrimType.Low_Trim_High: targetCommand = "LowTrimPointPHi"; sensorNo = 1; break;
                            case TrimType.Low_Trim_Low: targetCommand = "LowTrimPointPLo"; sensorNo = 1; break;
                        }

                        trimTarget = targetDevice.FindParam(targetCommand);
                    }

                }
            }
        }

        /// <summary>
        /// Parses the text shown in the input box with TextConverter rather than reading the box's
        /// numeric Value; ProceedTrim and FormEnterTapped use this getter.
        /// </summary>
        public double Value
        {
            get
            {
                double retValue = double.NaN;
                TextConverter.TryParse(this.ucInputBox.ValueText, out retValue);
                return retValue;
            }
            set { this.ucInputBox.Value = value; }
        }

        /// <summary>
        /// Same parse as Value but to single precision, used when the trim parameter is a
        /// single-precision one; the setter widens the float back to double for the box.
        /// </summary>
        public float ValueF
        {
            get
            {
                float retValue = float.NaN;
                TextConverter.TryParse(this.ucInputBox.ValueText, out retValue);
                return retValue;
            }
            set { this.ucInputBox.Value = Convert.ToDouble(value); }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Reads the trim information behind a waiting box, then builds the device channel and,
        /// with a reference, the reference channel. A pressure transmitter takes the external
        /// pressure module online as its reference (the user picks one where several are) unless
        /// RefChannel is already set. False, after a beep, where the device or its trim parameter
        /// is missing or the information can't be read; the dialog is then not shown. A reference
        /// channel that fails to initialise shows why and leaves the trim to the value typed in.
        /// </summary>
        public bool InitialForm()
        {
            // All three must be present; a missing trimTarget means the SensorTrimType setter
            // found no parameter for this trim type on the device.
            if (targetDevice == null || hartChannel == null || trimTarget == null)
            {
                Sound.Error();
                return false;
            }

            // ReadingSensorInfo runs as the waiting box's background callback and its DialogResult
            // comes back here; OK means trimInfo and, where it applies, controlPoint are filled.
            DialogResult dResult = IWaitingMessageBox.Show(StringsManager.GetString("HART_Reading_SensorsInfo"), StringsManager.GetString("HART_Initial_Sensor_Trim_Proceed_Title"), new IWaitingMessageBox.BackgroundCallback(this.ReadingSensorInfo));
            // Pending window messages are pumped before any further popup or control is created.
            Application.DoEvents();
            if (dResult != DialogResult.OK)
            {
                Sound.Error();
                if (readingSensorInfoException != null)
                    GlobalPopupManager.ShowMessagePopup(readingSensorInfoException.Message, StringsManager.GetString("HART"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Cleared so a later call does not show a message left over from this failure.
                readingSensorInfoException = null;
                return false;
            }

            HartTemperatureTransmitterDevice temperatureDevice = targetDevice as HartTemperatureTransmitterDevice;
            // Read after ReadingSensorInfo has set TargetTrimSensorUnitID for the chosen sensor,
            // so the unit belongs to the sensor being trimmed.
            conformUnit = temperatureDevice != null ? temperatureDevice.TargetTrimSensorSystemUnit : HartService.Entity.PVUnit;
            if (temperatureDevice == null && RefChannel == null)
                RefChannel = HartUIHelper.SelectPressureModules();

            dutChannel = new ucSensorTrimDUTChannelControl(trimType, hartChannel, conformUnit);
            // The device channel control gets the trim strings read above; if it rejects them the
            // form is not shown.
            if (!dutChannel.InitializeControl(trimInfo))
            {
                Sound.Error();
                return false;
            }

            if (RefChannel != null)
            {
                bool needSwitch;
                ChannelConfigDetails details;
                refChannelControl = new ucSensorTrimRefChannelControl();
                // The first argument is true only for the plain Zero_Trim type. needSwitch is not
                // used here, and details only feed the failure message.
                if (!refChannelControl.InitializeControl(trimType == TrimType.Zero_Trim, conformUnit, controlPoint, RefChannel, transferSensor, out needSwitch, out details))
                {
                    Sound.Error();
                    GlobalPopupManager.ShowMessagePopup(Helper.GetChannelConfigDetailsText(details), StringsManager.GetString("HART"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Clearing the reference makes SetChannelStyle pick the layout without a
                    // reference channel.
                    RefChannel = null;
                }
            }

            // Layout runs last, once dutChannel exists and RefChannel holds its final value.
            SetChannelStyle();
            ucInputBox.Title = titleBar.Title;
            return true;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Fills the input box from the reference channel. A reference already in conformUnit is
        /// copied as is; otherwise it is converted where the reference type allows, and every other
        /// case ends in the parameter-missing popup.
        /// </summary>
        private void ucInputBox_OnBtnFetchTapped(object sender, EventArgs e)
        {
            if (this.refChannelControl != null && this.refChannelControl.RefChannel != null)
            {
                double doubleValue = double.NaN;

                // The units are compared as objects with ==, before any conversion is tried.
                if (this.refChannelControl.RefChannel.Unit == conformUnit)
                {
                    // Copies the reference's displayed PV text; text that does not parse beeps and
                    // leaves the box unchanged, and the return below skips the popup either way.
                    if (TextConverter.TryParse(this.refChannelControl.RefChannel.PVText, out doubleValue))
                    {
                        this.ucInputBox.Value = doubleValue;
                    }
                    else
                    {
                        Sound.Error();
                    }

                    return;
                }

                // Only two conversion paths exist: an RTD transfer sensor fed by a TemperatureM
                // reference, and a TemperatureS reference whose trimmed variable is already in
                // conformUnit.
                switch (this.refChannelControl.RefChannelType)
                {
                    case RefType.TemperatureM:
                        if (this.transferSensor != null && isSensorUsingElectricalUnit)
                        {
                            // This runs only when the sensor is trimmed in its electrical unit and
                            // the reference reads a temperature. E.g. a reference at 212 °F
                            // becomes 100 °C, which the RTD converts to the matching electrical
                            // value for the box.
                            if (this.refChannelControl.RefChannel.Unit is TemperatureUnit && conformUnit.Id == this.transferSensor.ElectricalUnitId)
                            {
                                if (this.transferSensor is XmasCE.Formulae.Temperature.RTDS.RTD)
                                {
                                    double temp = TemperatureUnit.ConvertToCelsius(this.refChannelControl.RefChannel.PV.Value, this.refChannelControl.RefChannel.PV.Unit as TemperatureUnit);
                                    this.ucInputBox.Value = this.transferSensor.ConvertToElectrical(temp);
                                    return;
                                }
                            }
                        }

                        break;
                    case RefType.TemperatureS:
                        if (this.transferSensor != null && isSensorUsingElectricalUnit)
                        {
                            // Here the reference's sensor-trimmed variable is used directly when
                            // its unit id equals conformUnit's id.
                            if (this.refChannelControl.RefChannel.Unit is TemperatureUnit && conformUnit.Id == this.refChannelControl.RefChannel.SensorTrimmedVar.Unit.Id)
                            {
                                this.ucInputBox.Value = this.refChannelControl.RefChannel.SensorTrimmedVar.Value;
                                return;
                            }
                        }

                        break;
                }
            }

            // Reached with no reference channel, with a reference whose unit cannot be converted,
            // or with a non-RTD transfer sensor.
            GlobalPopupManager.ShowMessagePopup(
                StringsManager.GetString("HART_Param_Null"),
                StringsManager.GetString("HART"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        /// <summary>
        /// Zero trims send without a value. Other trims need a number in the box, and an empty or
        /// NaN box is ignored without the beep that FormEnterTapped gives.
        /// </summary>
        private void SendButton_Tapped(object sender, EventArgs e)
        {
            if (this.SensorTrimType.ToString().Contains("Zero_Trim"))
            {
                this.btnZero_Tapped(sender, e);
            }
            else if (!double.IsNaN(this.ucInputBox.Value))
            {
                this.ProceedTrim(this.ucInputBox.Value);
            }
        }

        /// <summary>
        /// Places the device channel and, where there is one, the reference channel for the current
        /// device kind, trim type and reference. Both controls are removed first, so a second call
        /// does not add them twice.
        /// </summary>
        private void SetChannelStyle()
        {
            this.SuspendLayout();

            this.Controls.Remove(dutChannel);
            this.Controls.Remove(refChannelControl);

            // Layout for non-temperature devices. Plain Zero_Trim hides the input box because no
            // value is sent. Flow_Zero_Trim hides it too and also leaves the reference control
            // out.
            if (!this.targetDevice.IsTemperatureHart)
            {
                if (this.RefChannel != null)
                {
                    if (this.SensorTrimType == TrimType.Zero_Trim)
                    {
                        // The chained assignment gives both controls the same height, so the
                        // reference sits directly under the device channel at dutChannel.Bottom.
                        dutChannel.Height = refChannelControl.Height = 340;
                        dutChannel.Style = DUTChannelStyle.ZeroScreen;
                        this.ucInputBox.Visible = false;
                    }
                    else
                    {
                        if (this.SensorTrimType == TrimType.Flow_Zero_Trim)
                            this.ucInputBox.Visible = false;
                        else
                            this.ucInputBox.Visible = true;

                        // The input box Mode is 0 with a reference here, 1 in both layouts without
                        // a reference, and 2 for a temperature transmitter with a reference.
                        this.ucInputBox.Mode = 0;
                        this.ucInputBox.Location = new System.Drawing.Point(0, 641);
                        dutChannel.Height = refChannelControl.Height = 280;
                        dutChannel.Style = DUTChannelStyle.ZeroScreen;
                    }

                    dutChannel.Location = new System.Drawing.Point(0, 120);
                    refChannelControl.Location = new System.Drawing.Point(0, dutChannel.Bottom);
                    this.Controls.Add(dutChannel);

                    if (this.SensorTrimType != TrimType.Flow_Zero_Trim)
                        this.Controls.Add(refChannelControl);
                }
                else
                {
                    // Without a reference the device channel takes the room alone and shows its
                    // own bottom border.
                    if (this.SensorTrimType == TrimType.Zero_Trim)
                    {
                        this.ucInputBox.Visible = false;
                        dutChannel.Height = 600;
                        dutChannel.BottomLineImage = null;
                        dutChannel.Style = DUTChannelStyle.withoutRefChannel;
                    }
                    else
                    {
                        if (this.SensorTrimType == TrimType.Flow_Zero_Trim)
                            this.ucInputBox.Visible = false;
                        else
                            this.ucInputBox.Visible = true;

                        this.ucInputBox.Mode = 1;
                        this.ucInputBox.Location = new System.Drawing.Point(0, 621);
                        dutChannel.Height = 480;
                        dutChannel.Style = DUTChannelStyle.withoutRefChannel;
                        dutChannel.BottomLineImage = null;
                        dutChannel.BottomBorder = true;
                    }

                    dutChannel.Location = new System.Drawing.Point(0, 120);
                    this.Controls.Add(dutChannel);
                }
            }
            else
            {
                // Temperature transmitters always show the input box, because each of their trim
                // types sends a value.
                if (this.RefChannel == null)
                {
                    this.ucInputBox.Visible = true;
                    this.ucInputBox.Mode = 1;
                    this.ucInputBox.Location = new System.Drawing.Point(0, 631);
                    dutChannel.Height = 480;
                    dutChannel.Style = DUTChannelStyle.withoutRefChannel;
                    dutChannel.BottomLineImage = null;
                    dutChannel.BottomBorder = true;
                    dutChannel.Location = new System.Drawing.Point(0, 120);
                    this.Controls.Add(dutChannel);
                }
                else
                {
                    this.ucInputBox.Visible = true;
                    this.ucInputBox.Mode = 2;
                    this.ucInputBox.Location = new System.Drawing.Point(0, 645);
                    dutChannel.Height = 270;
                    dutChannel.Style = DUTChannelStyle.ZeroScreen;
                    dutChannel.Location = new System.Drawing.Point(0, 120);
                    refChannelControl.Location = new System.Drawing.Point(0, dutChannel.Bottom);
                    this.Controls.Add(dutChannel);
                    this.Controls.Add(refChannelControl);
                }
            }

            this.ResumeLayout();
        }

        /// <summary>
        /// Loads trim data for the form and returns OK or Cancel to the waiting box. A Cancel with
        /// no stored exception means the device gave no trim data or range, and InitialForm then
        /// only beeps.
        /// </summary>
        protected DialogResult ReadingSensorInfo(IWaitingMessageBox msgBox)
        {
            DialogResult result = DialogResult.Cancel;
            HartTemperatureTransmitterDevice device = this.targetDevice as HartTemperatureTransmitterDevice;
            this.readingSensorInfoException = null;
            float lowValue = float.NaN;
            float highValue = float.NaN;

            if (device != null)
            {
                try
                {
                    string sensorInfoCommandName = string.Empty;

                    // The sensor number picks the sensor-type parameter, and the matching sensor
                    // unit becomes the device's target trim unit, which conformUnit later reads.
                    if (this.sensorNo == 1)
                    {
                        sensorInfoCommandName = "SensorType01";
                        device.TargetTrimSensorUnitID = (ushort)device.SensorUnit01;
                    }
                    else if (this.sensorNo == 2)
                    {
                        sensorInfoCommandName = "SensorType02";
                        device.TargetTrimSensorUnitID = (ushort)device.SensorUnit02;
                    }

                    this.transferSensor = device.GetTransferSensor(sensorInfoCommandName);

                    // A non-temperature trim unit means the sensor is trimmed in electrical terms,
                    // which enables the RTD conversion in the fetch handler.
                    if (!(device.TargetTrimSensorSystemUnit is TemperatureUnit))
                        isSensorUsingElectricalUnit = true;

                    // Single-point types leave controlPoint NaN; only the high and low types take
                    // a point from the trim data.
                    if (device.GetTrimInfo(this.sensorNo, out this.trimInfo, out lowValue, out highValue))
                    {
                        switch (SensorTrimType)
                        {
                            case TrimType.High_Trim:
                            case TrimType.High_Sensor02Trim:
                                this.controlPoint = highValue;
                                break;
                            case TrimType.Low_Trim:
                            case TrimType.Low_Sensor02Trim:
                                this.controlPoint = lowValue;
                                break;
                        }

                        result = DialogResult.OK;
                    }
                }
                catch (HartException hartEx)
                {
                    result = DialogResult.Cancel;
                    this.readingSensorInfoException = hartEx;
                }
                catch (Exception ex)
                {
                    result = DialogResult.Cancel;
                    this.readingSensorInfoException = ex;
                }
            }
            else
            {
                //Check Universal hart
                if (targetDevice.DeviceCategory == HDeviceCategory.FlowCategory)
                {
                    this.trimInfo = new string[] { TextConverter.Format(0f, hartChannel.Decimals), TextConverter.Format(0f, hartChannel.Decimals) };
                    result = DialogResult.OK;
                }
                else
                {
                    //Check Electric PV
                    float minValue, maxValue;
                    XmasCE.Application.Core.Unit unit;
                    // For other devices the trim strings come from the HART range, rounded to the
                    // channel's decimals, e.g. a maximum of 100.04567 with two decimals gives
                    // 100.05. Only High_Trim and Low_Trim take a control point from it.
                    if (HartService.Entity.GetHartRange(out minValue, out maxValue, out unit))
                    {
                        highValue = (float)Math.Round(maxValue, hartChannel.Decimals);
                        lowValue = (float)Math.Round(minValue, hartChannel.Decimals);
                        this.trimInfo = new string[] { TextConverter.Format(highValue, hartChannel.Decimals), TextConverter.Format(lowValue, hartChannel.Decimals) };

                        switch (SensorTrimType)
                        {
                            case TrimType.High_Trim:
                                this.controlPoint = highValue;
                                break;
                            case TrimType.Low_Trim:
                                this.controlPoint = lowValue;
                                break;
                        }

                        result = DialogResult.OK;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Marshals to the UI thread, converts the typed text to the trim parameter's type, sets it
        /// on a clone of trimTarget, and sends the clone's write command on a pool thread. The
        /// inputBoxValue argument is not read; the value comes from the Value or ValueF getters.
        /// </summary>
        private void ProceedTrim(double inputBoxValue)
        {
            UIHelper.UIThread(this, delegate ()
            {
                Param param = this.trimTarget;

                if (param != null && param.WriteCommand != null)
                {
                    object value;

                    // Type choice: a DoubleParam or an 8-byte PropertyParam takes a double, a
                    // SingleParam or any other PropertyParam takes a float, and a NullParam sends
                    // with no value.
                    if (param is DoubleParam || (param is PropertyParam && param.Size == 8))
                    {
                        value = this.Value;
                    }
                    else if (param is SingleParam || param is PropertyParam)
                    {
                        value = this.ValueF;
                    }
                    else if (param is NullParam)
                    {
                        value = null;
                    }
                    else
                    {
                        Sound.Error();
                        GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);
                        return;
                    }

                    // The value is set on the object Clone returns, and that object's WriteCommand
                    // is what gets sent and passed to the finish handler.
                    var targetParam = param.Clone();
                    // A PropertyParam takes the value directly, and other parameters take its
                    // big-endian bytes from offset 0. A result of -1 skips the send without any
                    // popup.
                    if (targetParam is PropertyParam ?
                        targetParam.SetValue(value) != -1 :
                        targetParam.SetValue(targetParam.ToBigEndianBytes(value), 0) != -1)
                    {
                        GlobalPopupManager.ShowSplashingPopup(_WritingPopupID, StringsManager.GetString("HART_Apply_Setting"), StringsManager.GetString("HART"));

                        HartTemperatureTransmitterDevice device = this.targetDevice as HartTemperatureTransmitterDevice;

                        // Temperature transmitters report progress through NotifyProcedure, which
                        // rewrites the splash text with a percentage.
                        if (device != null)
                            device.OnNotifyProcedure = new NotifyProcedureEventHandler(this.NotifyProcedure);

                        // Sending runs on a pool thread, so the UI thread stays free to process
                        // the progress callbacks and the splash.
                        ThreadPool.QueueUserWorkItem(delegate (object data)
                        {
                            try
                            {
                                this.writeSensorTrimException = null;
                                HartError error;

                                if (device != null)
                                {
                                    error = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(targetParam.WriteCommand, targetParam.WriteCommand.GetRequestData());

                                    if (!error.IsNoError)
                                    {
                                        throw new HartException(error);
                                    }
                                }
                                else
                                {
                                    // Other devices get the DD's ResetPVBias command first when it
                                    // exists; its result is not checked before the trim command is
                                    // sent.
                                    HARTCommand resetCommand = this.targetDevice.FindCommand("ResetPVBias");
                                    if (resetCommand != null)
                                        this.targetDevice.SendCommand((byte)resetCommand.Number, null);

                                    error = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(targetParam.WriteCommand, targetParam.WriteCommand.GetRequestData());

                                    if (!error.IsNoError)
                                    {
                                        throw new HartException(error);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any failure, including the HartException thrown for a device
                                // error, is stored for the finish handler to show on the UI
                                // thread.
                                this.writeSensorTrimException = ex;
                            }
                            finally
                            {
                                //Send Complete
                                SensorTrimWritten(targetParam);
                            }

                        });
                    }
                }
                else
                {
                    GlobalPopupManager.ShowMessagePopup(
                        StringsManager.GetString("HART_Param_Null"),
                        StringsManager.GetString("HART"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                }
            });
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        /// <summary>
        /// Runs after every ProceedTrim send. It closes the splash and, if the send failed,
        /// explains why; a successful send shows no message.
        /// </summary>
        private void SensorTrimFinished(Param param)
        {
            UIHelper.UIThread(this, delegate ()
            {
                GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);

                if (this.writeSensorTrimException != null)
                {
                    // A HartException may arrive directly or wrapped as the inner exception, and
                    // both get the same handling. With no error message, the text comes from the
                    // write command's response code, falling back to the code's description; the
                    // icon is Information for error-class codes and Exclamation otherwise.
                    if (this.writeSensorTrimException is HartException)
                    {
                        HartError error = (this.writeSensorTrimException as HartException).Error;
                        string des = string.Empty;

                        if (string.IsNullOrEmpty(error.Message))
                        {
                            ResponseCode code = HartService.Entity.HART.OnlineHartDDDevice.GetResponseCode(error, param.WriteCommand);
                            des = HartUtils.GetErrorMessage(HartService.Entity.HART.OnlineHartDDDevice, error, param.WriteCommand);
                            des = string.IsNullOrEmpty(des) ? code.Description : des;

                            GlobalPopupManager.ShowMessagePopup(
                                    des,
                                    StringsManager.GetString("HART"),
                                    MessageBoxButtons.OK,
                                    code.CodeType == ResponseCodeClass.Error ? MessageBoxIcon.Information : MessageBoxIcon.Exclamation);
                        }
                        else
                        {
                            des = HartUtils.GetErrorMessage(error);

                            GlobalPopupManager.ShowMessagePopup(
                                    des,
                                    StringsManager.GetString("HART"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                        }
                    }
                    else if (this.writeSensorTrimException.InnerException != null &&
                        this.writeSensorTrimException.InnerException is HartException)
                    {
                        HartError error = (this.writeSensorTrimException.InnerException as HartException).Error;
                        string des = string.Empty;

                        if (string.IsNullOrEmpty(error.Message))
                        {
                            ResponseCode code = HartService.Entity.HART.OnlineHartDDDevice.GetResponseCode(error, param.WriteCommand);
                            des = HartUtils.GetErrorMessage(HartService.Entity.HART.OnlineHartDDDevice, error, param.WriteCommand);
                            des = string.IsNullOrEmpty(des) ? code.Description : des;

                            GlobalPopupManager.ShowMessagePopup(
                                    des,
                                    StringsManager.GetString("HART"),
                                    MessageBoxButtons.OK,
                                    code.CodeType == ResponseCodeClass.Error ? MessageBoxIcon.Information : MessageBoxIcon.Exclamation);
                        }
                        else
                        {
                            des = HartUtils.GetErrorMessage(error);

                            GlobalPopupManager.ShowMessagePopup(
                                    des,
                                    StringsManager.GetString("HART"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                        }
                    }
                    else
                    {
                        // Any other failure shows its own message with the exception type name as
                        // caption.
                        GlobalPopupManager.ShowMessagePopup(
                                    this.writeSensorTrimException.Message,
                                    this.writeSensorTrimException.GetType().ToString(),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                    }
                }
            });
        }

        /// <summary>
        /// Called by the device during the trim. Showing the splash again under the same id updates
        /// the open popup with the percentage between two resource strings.
        /// </summary>
        private void NotifyProcedure(int percent)
        {
            UIHelper.UIThread(this, delegate ()
            {
                GlobalPopupManager.ShowSplashingPopup(_WritingPopupID, StringsManager.GetString("HART_Apply_Setting") + percent.ToString() + StringsManager.GetString("HART_Procedure_Complete_Percent"), StringsManager.GetString("HART"));
            });
        }

        /// <summary>
        /// Sends the zero trim's write command with its default request data, synchronously on the
        /// UI thread. Unlike ProceedTrim it sends no ResetPVBias first and sets no value. Only a
        /// device error produces a message, with the icon picked as in SensorTrimFinished.
        /// </summary>
        private void btnZero_Tapped(object sender, EventArgs e)
        {
            if (this.trimTarget == null)
            {
                GlobalPopupManager.ShowMessagePopup(
                    StringsManager.GetString("HART_Param_Null"),
                    StringsManager.GetString("HART"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
            else
            {
                GlobalPopupManager.ShowSplashingPopup(_WritingPopupID, StringsManager.GetString("HART_Apply_Setting"), StringsManager.GetString("HART"));
                HartError error = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(this.trimTarget.WriteCommand, this.trimTarget.WriteCommand.GetRequestData());
                GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);

                if (!error.IsNoError)
                {
                    ResponseCode code = HartService.Entity.HART.OnlineHartDDDevice.GetResponseCode(error, trimTarget.WriteCommand);
                    string des = HartUtils.GetErrorMessage(HartService.Entity.HART.OnlineHartDDDevice, error, trimTarget.WriteCommand);

                    GlobalPopupManager.ShowMessagePopup(
                            string.IsNullOrEmpty(des) ? code.Description : des,
                            StringsManager.GetString("HART"),
                            MessageBoxButtons.OK,
                            code.CodeType == ResponseCodeClass.Error ? MessageBoxIcon.Information : MessageBoxIcon.Exclamation);
                }
            }
        }

        #endregion Private Methods

        #region ucUserControl Virtual

        /// <summary>
        /// The selected child gets the key first; whatever it leaves unhandled is routed here. The
        /// method returns true on every path, so no key reaches the base handling.
        /// </summary>
        protected override bool ProcessKeyUp(XKeyEventArgs e)
        {
            bool retValue = false;

            if (this.Selection != null)
            {
                retValue = this.Selection.ProcessKeyUp(e);
            }

            if (!retValue)
            {
                switch (e.KeyCode)
                {
                    // Escape first drops the current selection; with nothing selected it calls
                    // FormEscapeTapped, which does nothing on this form.
                    case Keys.Escape:
                        if (this.Selection != null)
                            Selection = null;
                        else
                            this.FormEscapeTapped();
                        break;
                    case Keys.Enter:
                        // Enter on a selected control other than the input box acts as a touch on
                        // it; with the input box selected or nothing selected it triggers the trim
                        // through FormEnterTapped.
                        if (this.Selection != null && Selection != ucInputBox)
                            SOLVIZA.Windows.Utils.OnTouch(this.Selection.ControlHandle);
                        else
                            this.FormEnterTapped();
                        break;
                    case Keys.Up:
                    case Keys.Down:
                        Selection = GetNextSelectionInColumn(Selection == null ? -1 : SelectionRow, SelectionColumn, e.KeyCode == Keys.Down, 0);
                        break;
                    case Keys.Left:
                    case Keys.Right:
                        Selection = GetNextSelectionInRow(SelectionRow, Selection == null ? -1 : SelectionColumn, e.KeyCode == Keys.Right, 0);
                        break;
                    case Keys.D0:
                    case Keys.D1:
                    case Keys.D2:
                    case Keys.D3:
                    case Keys.D4:
                    case Keys.D5:
                    case Keys.D6:
                    case Keys.D7:
                    case Keys.D8:
                    case Keys.D9:
                    case Keys.Add:
                    case Keys.Decimal:
                        // Digit, plus and decimal keys select the input box and forward the same
                        // key to it, so the first character typed is not lost. These keys are
                        // ignored while the box is hidden.
                        if (this.ucInputBox.Visible)
                        {
                            this.Selection = this.ucInputBox;
							this.Selection.ProcessKeyUp(e);
                        }
                        break;
                }
            }
            
            return true;
        }

        protected override void SetKeyboardFunctions()
        {
            // F1 ~ F4
            if (this.refChannelControl != null)
            {
                this.refChannelControl.SetSelectedFeatures(0, 0);
            }
            // F5 ~ F10
            this.ucInputBox.SetSelectedFeatures(0, this.ColumnMax + 1);
            base.SetKeyboardFunctions();
        }

        protected override void FormEscapeTapped()
        {
        }

        /// <summary>
        /// Enter sends only when the input box is visible, so the layouts that hide it ignore
        /// Enter. Text that does not parse to a number beeps instead of sending.
        /// </summary>
        protected override void FormEnterTapped()
        {
            if (this.ucInputBox.Visible)
            {
                double value = this.Value;

                if (double.IsNaN(value))
                {
                    Sound.Error();
                }
                else
                {
                    this.ProceedTrim(value);
                }
            }
        }

        #endregion ucUserControl Virtual

        #region Delegates

        private delegate void MethodInvoker();

        /// <summary>
        /// Carries the parameter that was sent, so the finish handler can look up response codes
        /// against that parameter's write command.
        /// </summary>
        private delegate void SensorTrimFinishedEventHandler(Param param);

        #endregion Delegates
    }
}
