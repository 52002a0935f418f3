/*
 * Lets the user rewrite the upper or lower range value (URV or LRV) of the online HART device from
 * a full-screen form. The constructor picks the first online pressure module as the reference and
 * looks up the matching range parameter on the online DD device. InitialForm must be called next:
 * it reads the current range in a waiting box, builds the DUT channel control, adds a reference
 * channel control for pressure units, and lays them out. Send or Enter writes the typed value
 * through a cloned parameter on a thread-pool thread. SensorTrimFinished then either reports the
 * error or re-reads the range and refreshes the DUT display.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using SOLVIZA.Core;
using System.Collections.Generic;
using System.Text;
using SOLVIZA.Resources;
using XmasCE.Application.Core;
using XmasCE.Conversion;
using XmasCE.OS;
using SOLVIZA.FieldBus.HART;
using SOLVIZA.FieldBus.HARTDD;
using SOLVIZA.FieldBus.HARTDD.Parser.Common;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.ElectricM.Hart;
using SOLVIZA.Module.Pressure;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.UI.HART.Components;
using SOLVIZA.Windows;
using SOLVIZA.Windows.Forms;
using XmasCE.Formulae.Temperature;

namespace SOLVIZA.UI.HART.Service
{
    /// <summary>
    /// Derives from ucForm; the overrides near the end plug into its Selection, key handling and
    /// Enter/Escape hooks.
    /// </summary>
    public class ReRangeService : ucForm
    {
        #region Constant Definition

        /// <summary>
        /// Lower Range Value LRV
        /// </summary>
        private const string LRV_ParamName = "LRV";

        /// <summary>
        /// Upper Range Value URV
        /// </summary>
        private const string URV_ParamName = "URV";

        #endregion
        #region Controls

        /// <summary>
        /// Created in InitializeComponent; the DUT and reference channel controls are not among
        /// them and are added later by SetChannelStyle.
        /// </summary>
        private ucTitleBar titleBar;
        private ucNumericLabel lbValue;
        private ucButton btnSend;
        private ucFetchNumericSmallBox ucInputBox;

        #endregion
        #region Variable Definition

        /// <summary>
        /// Disposed in Dispose only when disposing is true.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// 模块引用
        /// </summary>
        private PressureModule _epmA = SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPA;
        /// <summary>
        /// Candidate reference modules; the constructor checks A, then B, then the differential
        /// module, and keeps the first online one as RefModule.
        /// </summary>
        private PressureModule _epmB = SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtPB;
        private DifferentialPressureModule _epmDiff = SOLVIZA.Module.Pressure.ExternalModules.Entity.ExtDiff;

        /// <summary>
        /// 校正点单位
        /// </summary>
        private Unit conformUnit = null;

        /// <summary>
        /// 设备通讯方式
        /// </summary>
        private EMHartChannel hartChannel = null;

        /// <summary>
        /// 目标设备
        /// </summary>
        private HartDDDevice targetDevice = null;

        /// <summary>
        /// 保存读写传感器信息的异常
        /// </summary>
        private Exception readingSensorInfoException = null;
        /// <summary>
        /// Set on the thread-pool thread in ProceedReRange and read on the UI thread in
        /// SensorTrimFinished; it is reset to null at the start of each write.
        /// </summary>
        private Exception writeSensorTrimException = null;

        /// <summary>
        /// 目标参数
        /// </summary>
        private Param _Target = null;

        /// <summary>
        /// 校正点
        /// </summary>
        private float controlPoint = float.NaN;

        /// <summary>
        /// 写参数回调事件
        /// </summary>
        private event SensorTrimFinishedEventHandler SensorTrimWritten = null;

        /// <summary>
        /// 传感器信息
        /// </summary>
        private string[] trimInfo = null;
        /// <summary>
        /// 传感器信息的通道编号
        /// </summary>
        private int sensorNo = 1;

        /// <summary>
        /// URV/LRV flag
        /// </summary>
        private bool _rangeURV = false;

        /// <summary>
        /// URV value
        /// </summary>
        private float _URV = float.NaN;

        #endregion
        #region Constractor And Destractor

        /// <summary>
        /// rangeURV true edits the URV and false edits the LRV; only fields and handlers are set up
        /// here, and the device is first contacted in InitialForm.
        /// </summary>
        public ReRangeService(bool rangeURV, EMHartChannel channel)
        {
            InitializeComponent();

            // set title bar 
            this.ucInputBox.Title = this.titleBar.Title = rangeURV ? StringsManager.GetString("HART_URV_ReRange") : StringsManager.GetString("HART_LRV_ReRange");

            this.hartChannel = channel;

            // 获取模块
            if (this._epmA.IsOnline)
            {
                this.RefModule = this._epmA;
            }
            else if (this._epmB.IsOnline)
            {
                this.RefModule = this._epmB;
            }
            else if (this._epmDiff.IsOnline)
            {
                this.RefModule = this._epmDiff;
            }

            if (HartService.Entity.HART.OnlineHartDDDevice != null)
            {
                this.targetDevice = HartService.Entity.HART.OnlineHartDDDevice;
            }

            // targetDevice must already be assigned here, because the setter resolves _Target only
            // when targetDevice is non-null; with no online device, _Target stays null and
            // InitialForm fails.
            this.RangeURV = rangeURV;

            // SensorTrimWritten is raised from the worker thread after every write attempt,
            // whether it succeeded or not.
            this.ucInputBox.OnBtnFetchTapped += new EventHandler(ucInputBox_OnBtnFetchTapped);

            this.SensorTrimWritten += new SensorTrimFinishedEventHandler(SensorTrimFinished);
        }

        /// <summary>
        /// The channel controls are created in InitialForm outside InitializeComponent, so they are
        /// detached from their parent and disposed here separately, whatever the value of
        /// disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (this.dutChannel != null)
            {
                this.dutChannel.Parent = null;
                this.dutChannel.Dispose();
                this.dutChannel = null;
            }
            if (this.refChannel != null)
            {
                this.refChannel.Parent = null;
                this.refChannel.Dispose();
                this.refChannel = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a 480x800 borderless form with the title bar near the top, the input box at y
        /// 641 and the send button at y 725; SetChannelStyle later moves the input box and adds the
        /// channel controls.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new ucTitleBar();
            this.ucInputBox = new ucFetchNumericSmallBox();
            this.lbValue = new ucNumericLabel();
            this.btnSend = new ucButton();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new Point(0, 50);
            this.titleBar.Style = TitleBarStyle.Normal;
            // 
            // ucInputBox
            // 
            this.ucInputBox.BottomBorder = true;
            this.ucInputBox.Location = new Point(0, 641);
            this.ucInputBox.Name = "ucInputBox";
            this.ucInputBox.Size = new Size(480, 90);
            this.ucInputBox.TabIndex = 27;
            this.ucInputBox.Value = double.NaN;
            this.ucInputBox.SetFetchNumericSmallBoxHeight(70);
            // 
            // btnSend
            // 
            this.btnSend.Location = new Point(5, 725);
            this.btnSend.Size = new Size(470, 70);
            this.btnSend.Alignment = Alignment.MiddleCenter;
            this.btnSend.ForeColor = Color.White;
            this.btnSend.Name = "Send";
            this.btnSend.Image = ImagesManager.General.SendNew;
            this.btnSend.Tapped += new EventHandler(this.SendButton_Tapped);
            // 
            // ReRangeService
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new Size(480, 800);
            this.Controls.Add(this.ucInputBox);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.btnSend);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "ReRangeService";
            this.Text = "ReRangeService";
            this.ResumeLayout(false);
        }

        #endregion
        #region Control Event

        /// <summary>
        /// Value parses the input box text, so NaN covers both empty and unparsable input, which is
        /// rejected with an error sound.
        /// </summary>
        private void SendButton_Tapped(object sender, EventArgs e)
        {
            if (double.IsNaN(Value))
            {
                Sound.Error();
                return;
            }
            // ProceedReRange reads the value to write from the input box again through Value or
            // ValueF.
            ProceedReRange(ucInputBox.Value);
        }

        /// <summary>
        /// Copies the number shown in the DUT channel's value label into the input box, so the
        /// current reading can be sent as the new range value; it only checks that RefModule is set
        /// and otherwise shows a no-module message.
        /// </summary>
        private void ucInputBox_OnBtnFetchTapped(object sender, System.EventArgs e)
        {
            if (RefModule != null)
            {
                double d = double.NaN;
                if (TextConverter.TryParse(dutChannel.lblValue.Text, out d))
                {
                    ucInputBox.Value = d;
                }
                else
                {
                    Sound.Error();
                }
            }
            else
            {
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("LeakTest_NoModuleError"), StringsManager.GetString("Hart"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion
        #region Misc Methods

        /// <summary>
        /// Returns true only when the range was read, _Target exists and the DUT channel
        /// initialised; a failing reference channel only shows its config details and does not
        /// change the result. Every false path plays an error sound, and temperature devices are
        /// refused outright.
        /// </summary>
        public bool InitialForm()
        {
            bool ret = false;
            bool success = false;
            bool refInitialSuccess = false;
            if (targetDevice != null && !targetDevice.IsTemperatureHart && hartChannel != null)
            {
                // Show blocks while ReadingSensorInfo runs as the background callback; any result
                // other than OK means the range read failed or the box was closed.
                System.Windows.Forms.DialogResult dResult = IWaitingMessageBox.Show(StringsManager.GetString("HART_Reading_SensorsInfo"), StringsManager.GetString("HART_Initial_Sensor_Trim_Proceed_Title"), new IWaitingMessageBox.BackgroundCallback(this.ReadingSensorInfo));
                Application.DoEvents();

                if (dResult != System.Windows.Forms.DialogResult.OK)
                {
                    if (this.readingSensorInfoException != null)
                    {
                        Sound.Error();

                        if (readingSensorInfoException is HartException)
                        {
                            HartError hartError = ((HartException)readingSensorInfoException).Error;

                            // Looks up a localised text under "HART_Error_" plus the error
                            // message; when the lookup returns nothing or echoes the key back, the
                            // raw HART message is used instead. The caption is looked up the same
                            // way from the numeric error code.
                            string message = "HART_Error_" + hartError.Message;
                            string localMsg = StringsManager.GetString(message);
                            localMsg = (string.IsNullOrEmpty(localMsg) || message == localMsg) ? hartError.Message : localMsg;

                            GlobalPopupManager.ShowMessagePopup(localMsg, StringsManager.GetString("HART_Error_" + Convert.ToInt32(hartError.ErrorCode).ToString()), MessageBoxButtons.OK, hartError.IsWarning ? MessageBoxIcon.Warning : MessageBoxIcon.Information);
                        }
                        else
                        {
                            GlobalPopupManager.ShowMessagePopup(readingSensorInfoException.Message, readingSensorInfoException.GetType().ToString(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }

                        // Cleared so a later call does not show a stale error.
                        this.readingSensorInfoException = null;
                    }
                    return ret;
                }

                if (this._Target == null)
                {
                    Sound.Error();
                    return ret;
                }

                // The PV unit reported by HartService decides whether a reference channel is
                // built: only a PressureUnit gets one.
                conformUnit = HartService.Entity.PVUnit;

                this.dutChannel = new ucSensorTrimDUTChannelControl(TrimType.Single_Trim, this.hartChannel, this.conformUnit);

                // trimInfo holds the LRV and URV strings that ReadingSensorInfo filled in, in that
                // order.
                if (this.dutChannel.InitializeControl(this.trimInfo))
                {
                    ret = true;

                    if (this.conformUnit is PressureUnit && this.RefModule != null)
                    {
                        this.refChannel = new ucSensorTrimRefChannelControl();

                        ChannelConfigDetails configDetails;
                        refInitialSuccess = this.refChannel.InitializeControl(false, this.conformUnit, this.controlPoint, this.RefModule, null, out success, out configDetails);

                        if (!refInitialSuccess)
                        {
                            Sound.Error();

                            GlobalPopupManager.ShowMessagePopup(Helper.GetChannelConfigDetailsText(configDetails), StringsManager.GetString("HART"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }

                if (!ret)
                {
                    Sound.Error();
                    return ret;
                }

                // Layout can run only now, since SetChannelStyle sizes and positions the
                // dutChannel and refChannel created above.
                SetChannelStyle();

                ucInputBox.Title = titleBar.Title;

                return true;
            }

            Sound.Error();
            return ret;
        }

        /// <summary>
        /// With a reference channel, DUT and reference each take 280 px, starting at y 120, and the
        /// reference starts at the DUT bottom, y 400; the input box uses mode 0. Without one, the
        /// DUT channel alone takes 480 px, from y 120 to 600, and the input box sits at y 621.
        /// Temperature devices leave the layout untouched.
        /// </summary>
        private void SetChannelStyle()
        {
            SuspendLayout();

            if (!targetDevice.IsTemperatureHart)
            {
                if (this.RefModule != null && this.refChannel != null)
                {
                    this.Controls.Remove(this.dutChannel);
                    this.Controls.Remove(this.refChannel);

                    this.ucInputBox.Visible = true;
                    this.ucInputBox.Mode = 0; // Fetch beside the input, as SensorTrimProceed lays it out with a reference
                    this.ucInputBox.Location = new Point(0, 641);

                    this.dutChannel.Height = this.refChannel.Height = 280;

                    this.dutChannel.Style = DUTChannelStyle.ZeroScreen;
                    this.dutChannel.Location = new Point(0 , 120);

                    this.refChannel.Location = new Point(0, this.dutChannel.Bottom);

                    this.Controls.Add(this.dutChannel);
                    this.Controls.Add(this.refChannel);
                }
                else 
                {
                    this.Controls.Remove(this.dutChannel);

                    this.ucInputBox.Visible = true;
                    this.ucInputBox.Mode = 1; // the input alone
                    this.ucInputBox.Location = new Point(0, 621);

                    this.dutChannel.Height = 480;

                    this.dutChannel.Style = DUTChannelStyle.withoutRefChannel;
                    this.dutChannel.BottomLineImage = null;
                    this.dutChannel.BottomBorder = true;
                    this.dutChannel.Location = new Point(0 , 120);

                    this.Controls.Add(this.dutChannel);
                }
            }                

            ResumeLayout();
        }

        /// <summary>
        /// Runs as the waiting box's background callback, so errors are stored in
        /// readingSensorInfoException for InitialForm to show instead of being thrown. A false
        /// return from GetHartRange becomes a plain exception carrying the reading message.
        /// </summary>
        protected DialogResult ReadingSensorInfo(IWaitingMessageBox msgBox)
        {
            DialogResult result = DialogResult.Cancel;
            readingSensorInfoException = null;
            double dutValue = double.NaN;
            double controlPointFromHart = double.NaN;

            Unit pvUnit;
            float URV, LRV;
            try
            {
                if (!HartService.Entity.GetHartRange(out URV, out LRV, out pvUnit))
                {
                    readingSensorInfoException = new Exception(StringsManager.GetString("HART_Reading_SensorsInfo"));
                    return result;
                }
            }
            catch (Exception ex)
            {
                readingSensorInfoException = ex;
                return result;
            }

            // Both ends are rounded to the channel's decimals before formatting; for example,
            // Math.Round(0.12345, 2) gives 0.12. trimInfo is then ordered LRV first and URV
            // second.
            controlPointFromHart = Math.Round(LRV, this.hartChannel.Decimals);
            dutValue = Math.Round(URV, this.hartChannel.Decimals);

            trimInfo = new string[]
            {
                TextConverter.Format(controlPointFromHart, this.hartChannel.Decimals, false),
                TextConverter.Format(dutValue, this.hartChannel.Decimals, false)
            };

            result = DialogResult.OK;
            return result;
        }

        /// <summary>
        /// Everything runs on the UI thread except the HART write itself, which goes to a
        /// thread-pool thread so the UI stays live while the splash popup is shown.
        /// </summary>
        private void ProceedReRange(double inputBoxValue)
        {
            UIHelper.UIThread(this, delegate
            {
                // Initial the parameter need to update.
                Param param = this._Target;

                if (param != null && param.WriteCommand != null)
                {
                    object writeValue;
                    // The parameter type picks the value type: a DoubleParam or an 8-byte
                    // PropertyParam is written as a double, and a SingleParam or any other
                    // PropertyParam as a float; other parameter types are refused.
                    if (param is DoubleParam || (param is PropertyParam && param.Size == 8))
                    {
                        writeValue = Value;
                    }
                    else if (param is SingleParam || param is PropertyParam)
                    {
                        writeValue = ValueF;
                    }
                    else
                    {
                        Sound.Error();
                        GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);
                        return;
                    }

                    // The clone carries the new value, so _Target itself keeps its old contents;
                    // the clone's WriteCommand builds the request data.
                    Param cloneParam = param.Clone();

                    // A PropertyParam takes the value object directly, while other params take
                    // big-endian bytes at offset 0; a result of -1 means the value was rejected
                    // and nothing is sent.
                    if ((cloneParam is PropertyParam) ? (cloneParam.SetValue(writeValue) != -1) : (cloneParam.SetValue(cloneParam.ToBigEndianBytes(writeValue), 0) != -1))
                    {
                        GlobalPopupManager.ShowSplashingPopup(_WritingPopupID, StringsManager.GetString("HART_Apply_Setting"), StringsManager.GetString("HART"));

                        ThreadPool.QueueUserWorkItem(delegate
                        {
                            try
                            {
                                writeSensorTrimException = null;
                                // A HartError that is not IsNoError is rethrown as a
                                // HartException, so it lands in writeSensorTrimException with the
                                // other failures.
                                HartError hartError = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(cloneParam.WriteCommand, cloneParam.WriteCommand.GetRequestData());
                                if (!hartError.IsNoError)
                                {
                                    throw new HartException(hartError);
                                }
                            }
                            catch (Exception ex)
                            {
                                writeSensorTrimException = ex;
                            }
                            finally
                            {
                                // The finally block closes the splash and fires SensorTrimWritten
                                // on every outcome; SensorTrimFinished then uses
                                // writeSensorTrimException to choose between an error report and a
                                // refresh.
                                GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);
                                this.SensorTrimWritten(cloneParam);
                            }
                        });
                    }
                }
                else
                {
                    // Reached when _Target or its WriteCommand is null, for example when the
                    // device has no parameter with the looked-up name.
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("HART_Param_Null"), StringsManager.GetString("HART"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            });
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        /// <summary>
        /// Raised from the worker thread, so it switches to the UI thread first. A HartException,
        /// thrown directly or wrapped as InnerException, is reported through HartUtils. With an
        /// empty message, the device's response code for the write command is looked up, and a
        /// warning-class code gets the Information icon while others get Warning. Any other
        /// exception shows its message with its type name as the caption.
        /// </summary>
        private void SensorTrimFinished(Param param)
        {
            UIHelper.UIThread(this, delegate
            {
                if (writeSensorTrimException != null)
                {
                    if (writeSensorTrimException is HartException)
                    {
                        HartError hartError = (writeSensorTrimException as HartException).Error;
                        string localMsg = string.Empty;
                        if (string.IsNullOrEmpty(hartError.Message))
                        {
                            ResponseCode responseCode = HartService.Entity.HART.OnlineHartDDDevice.GetResponseCode(hartError, param.WriteCommand);
                            localMsg = HartUtils.GetErrorMessage(HartService.Entity.HART.OnlineHartDDDevice, hartError, param.WriteCommand);
                            GlobalPopupManager.ShowMessagePopup(localMsg, StringsManager.GetString("HART"), MessageBoxButtons.OK, (responseCode.CodeType == ResponseCodeClass.WarningCode) ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
                        }
                        else
                        {
                            localMsg = HartUtils.GetErrorMessage(hartError);
                            GlobalPopupManager.ShowMessagePopup(localMsg, StringsManager.GetString("HART"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                    else if (writeSensorTrimException.InnerException != null && writeSensorTrimException.InnerException is HartException)
                    {
                        HartError hartError = (writeSensorTrimException.InnerException as HartException).Error;
                        string localMsg = string.Empty;
                        if (string.IsNullOrEmpty(hartError.Message))
                        {
                            ResponseCode responseCode = HartService.Entity.HART.OnlineHartDDDevice.GetResponseCode(hartError, param.WriteCommand);
                            localMsg = HartUtils.GetErrorMessage(HartService.Entity.HART.OnlineHartDDDevice, hartError, param.WriteCommand);
                            GlobalPopupManager.ShowMessagePopup(localMsg, StringsManager.GetString("HART"), MessageBoxButtons.OK, (responseCode.CodeType == ResponseCodeClass.WarningCode) ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
                        }
                        else
                        {
                            localMsg = HartUtils.GetErrorMessage(hartError);
                            GlobalPopupManager.ShowMessagePopup(localMsg, StringsManager.GetString("HART"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                    else
                    {
                        GlobalPopupManager.ShowMessagePopup(writeSensorTrimException.Message, writeSensorTrimException.GetType().ToString(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                else
                {
                    // get URV and LRV again
                    Unit pvUnit;
                    float URV, LRV;
                    // If the re-read fails, the previous trimInfo is kept and the DUT channel is
                    // rebuilt with it; unlike ReadingSensorInfo, the values here are formatted
                    // without Math.Round.
                    if (HartService.Entity.GetHartRange(out URV, out LRV, out pvUnit))
                    {
                        trimInfo = new string[]
                        {
                            TextConverter.Format(LRV, this.hartChannel.Decimals, false),
                            TextConverter.Format(URV,this.hartChannel.Decimals, false)
                        };
                    }

                    dutChannel.InitializeControl(trimInfo);
                }
            }); 
        }

        #endregion

        /// <summary>
        /// The selected control gets the key first, and only keys it leaves unhandled reach the
        /// switch; the method returns true in all cases.
        /// </summary>
        protected override bool ProcessKeyUp(XKeyEventArgs e)
        {
            bool ret = false;

            if (this.Selection != null)
            {
                ret = this.Selection.ProcessKeyUp(e);
            }

            if (!ret)
            {
                switch (e.KeyCode)
                {
                    // Escape first clears a selection; only a press with nothing selected escapes
                    // the form.
                    case Keys.Escape:
                        if (this.Selection != null)
                            this.Selection = null;
                        else
                            FormEscapeTapped();
                        break;
                    case Keys.Enter:
                        // Enter on the input box, or with nothing selected, goes to
                        // FormEnterTapped, which sends the value; on any other selected control it
                        // acts as a touch.
                        if (this.Selection != null && this.Selection != this.ucInputBox)
                            Utils.OnTouch(this.Selection.ControlHandle);
                        else
                            FormEnterTapped();
                        break;
                    case Keys.Up:
                    case Keys.Down:
                        {
                            // With no selection, -1 is passed as the start row, so the search
                            // begins before the first row.
                            this.Selection = this.GetNextSelectionInColumn(this.Selection == null ? -1 : this.SelectionRow, this.SelectionColumn, e.KeyCode == Keys.Down, 0);
                        }
                        break;

                    case Keys.Left:
                    case Keys.Right:
                        {
                            this.Selection = this.GetNextSelectionInRow(this.SelectionRow, this.Selection == null ? -1 : this.SelectionColumn, e.KeyCode == Keys.Right, 0);
                        }
                        break;
                    // Digit, plus and decimal keys move the selection to the input box and are
                    // forwarded to it, so typing starts without selecting the box first.
                    case Keys.NumPad0:
                    case Keys.NumPad1:
                    case Keys.NumPad2:
                    case Keys.NumPad3:
                    case Keys.NumPad4:
                    case Keys.NumPad5:
                    case Keys.NumPad6:
                    case Keys.NumPad7:
                    case Keys.NumPad8:
                    case Keys.NumPad9:
                    case Keys.Add:
                    case Keys.Decimal:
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

        /// <summary>
        /// Registers keyboard positions before the base class builds its navigation: the reference
        /// channel at 0, 0 and the input box at 0, ColumnMax + 1.
        /// </summary>
        protected override void SetKeyboardFunctions()
        {
            if (this.refChannel != null)
            {
                this.refChannel.SetSelectedFeatures(0, 0);
            }
            this.ucInputBox.SetSelectedFeatures(0, this.ColumnMax + 1);

            base.SetKeyboardFunctions();
        }

        /// <summary>
        /// Sends the typed value only while the input box is visible; NaN, meaning empty or
        /// unparsable text, plays an error sound instead.
        /// </summary>
        protected override void FormEnterTapped()
        {
            if (this.ucInputBox.Visible)
            {
                double d = Value;
                if (double.IsNaN(d))
                {
                    Sound.Error();
                }
                else
                    this.ProceedReRange(d);
            }
        }

        #region Public Properties

        /// <summary>
        /// Created in InitialForm, placed by SetChannelStyle and disposed in Dispose; refChannel
        /// stays null when the unit is not a pressure unit or there is no reference module.
        /// </summary>
        private ucSensorTrimRefChannelControl refChannel = null;
        private ucSensorTrimDUTChannelControl dutChannel = null;

        /// <summary>
        /// 参考通道
        /// </summary>
        private PressureChannel bc = null;
        /// <summary>
        /// Set by the constructor to the first online pressure module or left null; null disables
        /// Fetch and the reference channel.
        /// </summary>
        public PressureChannel RefModule { get { return this.bc; } set { this.bc = value; } }

        /// <summary>
        /// Static, so every instance shows and closes the splash popup under the same id.
        /// </summary>
        private static Guid _WritingPopupID = Guid.NewGuid();

        /// <summary>
        /// Setting it also resolves _Target by parameter name, URV or LRV, and leaves _Target
        /// unchanged when targetDevice is null.
        /// </summary>
        public bool RangeURV
        {
            get
            {
                return this._rangeURV;
            }
            set
            {
                this._rangeURV = value;
                if (this.targetDevice != null)
                {
                    this._Target = value ? targetDevice.FindParam(URV_ParamName) : targetDevice.FindParam(LRV_ParamName);
                }
            }
        }

        /// <summary>
        /// Parses the input box text instead of reading its Value, and returns NaN for empty or
        /// unparsable text; SendButton_Tapped and FormEnterTapped treat NaN as no input.
        /// </summary>
        public double Value
        {
            get
            {
                double ret = double.NaN;
                if (!TextConverter.TryParse(this.ucInputBox.ValueText, out ret))
                {
                    ret = double.NaN;
                }
                return ret;
            }
            set
            {
                ucInputBox.Value = value;
            }
        }

        /// <summary>
        /// Float form used for SingleParam and non-8-byte PropertyParam writes; the setter widens
        /// the value to double for the input box.
        /// </summary>
        public float ValueF
        {
            get
            {
                float ret = float.NaN;
                TextConverter.TryParse(this.ucInputBox.ValueText, out ret);
                return ret;
            }
            set
            {
                ucInputBox.Value = Convert.ToDouble(value);
            }
        }

        #endregion

        #region Delegate Definition
        private delegate void MethodInvoker();

        /// <summary>
        /// Signature of SensorTrimWritten; the argument is the cloned parameter whose write command
        /// was sent.
        /// </summary>
        private delegate void SensorTrimFinishedEventHandler(Param param);
        #endregion

    }
}
