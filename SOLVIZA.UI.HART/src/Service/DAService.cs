/*
 * Drives a HART device's analog output current from a touch form. In loop-test mode the user picks
 * a preset of 4, 8, 12, 16 or 20 mA or types into the PV box. In the DA zero and gain modes,
 * OnLoad first writes a fixed 4 or 20 to FixedCurrent, and the user then enters a value on the
 * numeric pad and sends it. Every accepted value goes through the same path: it is range-checked,
 * a splash popup is shown and the one-shot timer is enabled, and t_Tick writes the value to the
 * device and reports any error. Leaving the form writes 0 to FixedCurrent, either asynchronously
 * with retries through LeftButton_Click and ExitDACallBack, or synchronously through ExitDAProc
 * from OnClosing; closing also restores the HART process item that was active before the form
 * opened.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Module.ElectricM.Hart;
using SOLVIZA.FieldBus.HARTDD.Parser.Common;
using XmasCE.OS;
using XmasCE.IO;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.UI.Components;
using XmasCE.Conversion;
using XmasCE.OS.Async;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.FieldBus.HART;
using SOLVIZA.Core;

namespace SOLVIZA.UI.HART.Service
{
    public partial class DAService : ucForm
    {        
        /// <summary>
        /// Static, so all instances share one popup id; every show and close of the splash popup
        /// uses it, so any path can close a popup another path opened.
        /// </summary>
        private static Guid _WritingPopupID = Guid.NewGuid(); 
        /// <summary>
        /// Used as a one-shot 100 ms delay: enabling it schedules one write, and t_Tick disables it
        /// before doing the write.
        /// </summary>
        private Timer t;
        /// <summary>
        /// Reset to zero after each successful write in t_Tick.
        /// </summary>
        private int _HartNoResponse = 0;
        private DAType _DAType = DAType.Loop_Test;
        private ElectricityM _Electricity = ElectricityM.Entity;
        /// <summary>
        /// The service's process item from before this form opened; OnClosing puts it back.
        /// </summary>
        private HartProcessItem _LastProccessItem = default(HartProcessItem);
        /// <summary>
        /// Set by the home key; when true, ExitDACallBack skips the Yes/No prompt after repeated
        /// failures and cancels the form directly.
        /// </summary>
        private bool homeKeyPressed = false;  
        private EMHartChannel hartChannel = null;
        /// <summary>
        /// True once the exit write has been queued, so OnClosing only closes the splash instead of
        /// writing 0 a second time; ExitDACallBack resets it to false if the user declines to leave
        /// after the writes fail.
        /// </summary>
        private bool _exitDAButtonClickFlag = false;
        /// <summary>
        /// Counts ExitDACallBack invocations for the current exit attempt; LeftButton_Click resets
        /// it, and the third failing call triggers the failure prompt.
        /// </summary>
        private int callBackCount = 0;

        public DAService(DAType daType, EMHartChannel channel)
            : base()
        {   
            InitializeComponent();    
            _DAType = daType;
            // The resource key is built from the enum name, for example DA_Zero gives
            // "HART_DA_Zero"; OnLoad uses the same key for the title.
            ucInputPad.Title = StringsManager.GetString(string.Format("HART_{0}", _DAType));
            hartChannel = channel;
            tmPV.HartChannel = hartChannel;
                
            this.SuspendLayout();

            // With no DialogResult on the button, tapping it does not end the dialog by itself;
            // the form only closes once LeftButton_Click's exit write finishes or fails.
            titleBar.LeftButton.DialogResult = DialogResult.None;
            titleBar.LeftButton.Tapped += this.LeftButton_Click;
            tmPV.Hart = HartService.Entity.HART;
            tmPV.HartProcessName = "PVAO";
            tmPV.Decimal = 4;       
            tmPV.DataBits = 6;

            // The current process item is remembered before switching the service to LoopTest, so
            // OnClosing can switch it back.
            _LastProccessItem = HartService.Entity.ProccessItem;
            if (HartService.Entity.ProccessItem != HartProcessItem.LoopTest)
            {
                HartService.Entity.SetProccessItem(HartProcessItem.LoopTest, false);
            }

            tmCurrent.Channel = channel;
            tmCurrent.RegisterEvents();

            #region 定時Timer
            // Created disabled; only btnOutput_Tapped and ucInputPad_OnNumericBoxPadEnterEvent
            // enable it, after their range check passes.
            t = new Timer();
            t.Tick += new EventHandler(t_Tick);
            t.Interval = 100;
            #endregion

            this.ResumeLayout(false);  
            // The Disposed handler detaches the pad events and disposes the timer.
            this.Disposed += DAService_Disposed;

            ucInputPad.OnBtnFetchTapped += ucInputPad_OnBtnFetchTapped;
        }

        private void HomeButton_Tapped(object sender, EventArgs e)
        { 
        }

        /// <summary>
        /// Copies the channel's current PV reading into the pad; text that does not parse gives an
        /// error beep, and with no channel bound nothing happens.
        /// </summary>
        private void ucInputPad_OnBtnFetchTapped(object sender, EventArgs e)
        {            
            if (this.tmCurrent.Channel != null)
            {
                double value;
                if (TextConverter.TryParse(this.tmCurrent.Channel.PV.ValueText, out value))
                {
                    ucInputPad.Value = value;
                }
                else
                {
                    Sound.Error();
                }
            }
        }

        /// <summary>
        /// Only acts in the DA modes, where it passes the pad value through the same range check as
        /// the Enter key.
        /// </summary>
        private void SendButton_Tapped(object sender, EventArgs e)
        {
            if (this._DAType != DAType.Loop_Test)
            {
                ucInputPad_OnNumericBoxPadEnterEvent(ucInputPad.Value);
            }
        }

        /// <summary>
        /// The null check on t makes this cleanup run once even if Disposed fires again.
        /// </summary>
        private void DAService_Disposed(object sender, EventArgs e)
        {
            if (t != null)
            {
                tmPV.OnNumericBoxPadEnterEvent -= ucInputPad_OnNumericBoxPadEnterEvent;
                ucInputPad.OnBtnFetchTapped -= ucInputPad_OnBtnFetchTapped;
                t.Enabled = false;
                t.Dispose();
                t = null;
            }
        }

        

        /// <summary>
        /// DA modes: show Send, hide the preset buttons, stack the PV box under the current box,
        /// and place the pad 10 px below. The PV box is made non-tappable, so values can only be
        /// entered on the pad.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (this._DAType != DAType.Loop_Test)
            {
                this.btnSend.Visible = true;
                this.btnOutput4mA.Visible = false;
                this.btnOutput8mA.Visible = false;
                this.btnOutput12mA.Visible = false;
                this.btnOutput16mA.Visible = false;
                this.btnOutput20mA.Visible = false;

                this.tmCurrent.Height = this.tmPV.Height = 230;
                this.tmPV.CanTap = false;
                this.ucInputPad.Visible = true;
                this.tmCurrent.ValueAlignmentPosition = this.tmPV.ValueAlignmentPosition = 100;
                this.tmCurrent.Width = this.tmPV.Width = 480;

                this.tmPV.Top = this.tmCurrent.Bottom;
                this.ucInputPad.Top = this.tmPV.Bottom + 10;

                
                // On entering a DA mode, the output is first held at a fixed current: 4 for
                // DA_Zero and 20 for any other non-loop-test type. The float is encoded with
                // IBitConverter and sent with the parameter's write command.
                Param param = Param.Find(HartService.Entity.HART.OnlineHartDDDevice.ParamList, "FixedCurrent");
                if (param != null && param.WriteCommand != null)
                {
                    byte[] buff = null;
                    float value = 0;

                    value = _DAType == DAType.DA_Zero ? 4f : 20f;

                    buff = XmasCE.Conversion.IBitConverter.GetBytes(value, false);
                    HartError er = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.WriteCommand, buff);

                    if (!er.IsNoError)
                    {
                        GlobalPopupManager.ShowMessagePopup(er.Message, "HART", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                else
                {
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("HART_Param_Null"), StringsManager.GetString("HART"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                // Loop-test mode: preset buttons shown, the pad hidden, and the PV box tappable,
                // so its own pad event (wired in InitializeComponent) is the typed-entry path.
                this.btnOutput4mA.Visible = true;
                this.btnOutput8mA.Visible = true;
                this.btnOutput12mA.Visible = true;
                this.btnOutput16mA.Visible = true;
                this.btnOutput20mA.Visible = true;

                this.tmCurrent.Height = this.tmPV.Height = 230;
                this.tmPV.CanTap = true;
                this.tmPV.Top = this.tmCurrent.Bottom;
                this.tmCurrent.Width = this.tmPV.Width = 480;
                this.tmCurrent.ValueAlignmentPosition = this.tmPV.ValueAlignmentPosition = 100;
                this.ucInputPad.Top = this.tmPV.Bottom;
                this.ucInputPad.Visible = false; 
            }

            this.Title = StringsManager.GetString(string.Format("HART_{0}", _DAType));
            base.OnLoad(e);
        }

        /// <summary>
        /// Disabling the timer first stops a write that is scheduled but has not run yet.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            t.Enabled = false;
            // When the form closes any other way than through the exit button, 0 is written
            // synchronously here; otherwise the async exit already handled it and only its splash
            // is left to close.
            if (!_exitDAButtonClickFlag)
            {
                ExitDAProc();
            }
            else GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);

            if (HartService.Entity.ProccessItem != _LastProccessItem)
            {
                HartService.Entity.SetProccessItem(_LastProccessItem, false);
            }

            base.OnClosing(e);
        }
        
                
        /// <summary>
        /// In DA modes the value is parsed from the pad's text; in loop-test mode it comes from the
        /// PV box, and the setter narrows it to float for that box.
        /// </summary>
        public double Value
        {
            get
            {
                double value = double.NaN;
                if (this._DAType != DAType.Loop_Test)
                {
                    TextConverter.TryParse(ucInputPad.ValueText, out value);
                }
                else
                {
                    value = tmPV.Value;
                }

                return value;
            }    
            set
            {
                if (this._DAType != DAType.Loop_Test)
                {
                    ucInputPad.Value = value;
                }
                else
                {
                    tmPV.Value = (float)value;
                }
            }
        }

        /// <summary>
        /// Float counterpart of Value, read by t_Tick as the payload for the write.
        /// </summary>
        public float ValueF
        {
            get
            {
                float value = float.NaN;
                if (this._DAType != DAType.Loop_Test)
                {
                    TextConverter.TryParse(ucInputPad.ValueText, out value);
                }
                else
                {
                    value = tmPV.Value;
                }

                return value;
            }
            set
            {
                if (this._DAType != DAType.Loop_Test)
                {
                    ucInputPad.Value = (double)value;
                }
                else
                {
                    tmPV.Value = value;
                }
            }
        }

        /// <summary>
        /// Disabling the timer first keeps each enable to exactly one write.
        /// </summary>
        private void t_Tick(object sender, EventArgs e)
        {
            t.Enabled = false;
            
            float value = ValueF;
            string pName = string.Empty;
            // Parameter chosen by mode: DA_Zero writes LoopCurrentZero, DA_Gain writes
            // LoopCurrentGain, and every other type, including loop test, writes FixedCurrent.
            if (this._DAType == DAType.DA_Zero)
            {
                pName = "LoopCurrentZero";
            }
            else if (this._DAType == DAType.DA_Gain)
            {
                pName = "LoopCurrentGain";
            }
            else
            {
                pName = "FixedCurrent";
            }

            Param param = Param.Find(HartService.Entity.HART.OnlineHartDDDevice.ParamList, pName);
            if (param != null && param.WriteCommand != null)
            {
                byte[] buff = null;
                buff = XmasCE.Conversion.IBitConverter.GetBytes(value, false);
                HartError NoError = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.WriteCommand, buff);
                if (NoError.IsNoError)
                {
                    _HartNoResponse = 0;
                }

                if (!NoError.IsNoError)
                {
                    // The device's own error text is preferred; if it is empty, the response
                    // code's description is shown. An Error-class code gets the Information icon,
                    // and any other class gets Exclamation.
                    ResponseCode rc = HartService.Entity.HART.OnlineHartDDDevice.GetResponseCode(NoError, param.WriteCommand);
                    string msg = HartUtils.GetErrorMessage(HartService.Entity.HART.OnlineHartDDDevice, NoError, param.WriteCommand);

                    GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);
                    GlobalPopupManager.ShowMessagePopup(string.IsNullOrEmpty(msg) ? rc.Description : msg,
                        StringsManager.GetString("HART"), MessageBoxButtons.OK, rc.CodeType == ResponseCodeClass.Error ? MessageBoxIcon.Information : MessageBoxIcon.Exclamation);
                }
            }
            else
            {
                GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("HART_Param_Null"), StringsManager.GetString("HART"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            // Closes the splash on success; on the error paths it was already closed, and closing
            // it again here is harmless to the flow.
            GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);
        }

        /// <summary>
        /// Starts the exit sequence: shows a splash and queues an async call whose callback writes
        /// 0 to FixedCurrent. The exit flag is set only when the call was actually queued. If the
        /// parameter is missing, the form is cancelled at once after an error popup.
        /// </summary>
        private void LeftButton_Click(object sender, EventArgs e)
        {
            GlobalPopupManager.ShowSplashingPopup(_WritingPopupID, StringsManager.GetString("HART_DA_Exit"), StringsManager.GetString("HART"));
            Param param = Param.Find(HartService.Entity.HART.OnlineHartDDDevice.ParamList, "FixedCurrent");
            if (param != null && param.WriteCommand != null)
            {
                callBackCount = 0;
                XAsyncCall call = new XAsyncCall(param, new XAsyncCallBack(ExitDACallBack), 1, 3, null);
                HartService.Entity.AsyncWorker.Add(call);
                _exitDAButtonClickFlag = true;
            }          
            else
            {
                GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("HART_Param_Null"), StringsManager.GetString("HART"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = DialogResult.Cancel;
            }
        }

        #region ExitDA
        /// <summary>
        /// Runs from the HART async worker; UI work is marshalled through UIThread. It writes 0 to
        /// FixedCurrent and, on success, returns OK and sets DialogResult OK. Failures return NG
        /// with no UI on the first and second invocations. The third invocation closes the splash
        /// and asks the user; Yes, or an earlier home-key press, cancels the form, while No clears
        /// the exit flag so OnClosing will try a synchronous write later. Exceptions are swallowed,
        /// which leaves the result NG.
        /// </summary>
        public void ExitDACallBack(XAsyncCall call, out XAsyncCallResult callResult)
        {
            callBackCount++;
            Param param = (Param)call.Param;
            callResult = XAsyncCallResult.NG;

            try
            {
                byte[] buff = null;
                float value = 0;
                buff = XmasCE.Conversion.IBitConverter.GetBytes(value, false);
                HartError NoError = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.WriteCommand, buff);
                if (NoError.IsNoError)
                {
                    callResult = XAsyncCallResult.OK;
                    this.UIThread(delegate()
                    {
                        this.DialogResult = DialogResult.OK;
                    });
                    return;
                }

                if (callBackCount >= 3)
                {
                    this.UIThread(delegate()
                    {
                        GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);
                        if (homeKeyPressed || GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("HART_DA_ExitFailed"), StringsManager.GetString("HART"), MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                        {
                            DialogResult = DialogResult.Cancel;
                        }
                        else
                        {
                            _exitDAButtonClickFlag = false;
                        }
                    });
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Synchronous form of the exit write used by OnClosing. Errors and exceptions are ignored,
        /// so closing always proceeds; the early return on success behaves the same as falling
        /// through.
        /// </summary>
        public void ExitDAProc()
        {
            try
            {
                Param param = Param.Find(HartService.Entity.HART.OnlineHartDDDevice.ParamList, "FixedCurrent");
                if (param != null && param.WriteCommand != null)
                {
                    byte[] buff = null;
                    float value = 0;
                    buff = XmasCE.Conversion.IBitConverter.GetBytes(value, false);
                    HartError NoError = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.WriteCommand, buff);
                    if (NoError.IsNoError)
                    { return; }
                }
            }
            catch
            { }
        }

        #endregion

        /// <summary>
        /// The preset comes from the button's Tag text, for example "12" gives 12.0. It is stored
        /// through Value, which in loop-test mode puts it in the PV box as a float, and then read
        /// back before the check.
        /// </summary>
        private void btnOutput_Tapped(object sender, EventArgs e)
        {
            ucButton btn = sender as ucButton;

            if (btn != null && btn.Tag != null)
            {
                double value = double.Parse((string)btn.Tag);
                Value = value;
                // Accepted range is 3.6 to 21 inclusive, so every preset from 4 to 20 passes.
                if (!double.IsNaN(Value) && Value >= 3.6d && Value <= 21d)
                {

                    GlobalPopupManager.ShowSplashingPopup(_WritingPopupID, StringsManager.GetString("HART_Apply_Setting"), StringsManager.GetString("HART"));
                    t.Enabled = true;
                }
                else
                {
                    Sound.Error();
                }
            }
        }

        /// <summary>
        /// NaN and anything outside 3.6 to 21 are rejected with a beep: 2.5 beeps and 21 is
        /// accepted. An accepted value is not passed on; t_Tick re-reads it through ValueF.
        /// </summary>
        private void ucInputPad_OnNumericBoxPadEnterEvent(double value)
        {
            if (!double.IsNaN(value) && value >= 3.6d && value <= 21d)
            {
                GlobalPopupManager.ShowSplashingPopup(_WritingPopupID, StringsManager.GetString("HART_Apply_Setting"), StringsManager.GetString("HART"));
                t.Enabled = true;
            }
            else
            {
                Sound.Error();
            }
        }

        /// <summary>
        /// Reads the current mode's value through Value and sends it down the same validated path;
        /// NaN only beeps.
        /// </summary>
        protected override void FormEnterTapped()
        {
            double value = Value;
            if (double.IsNaN(value))
            {
                Sound.Error();
            }
            else ucInputPad_OnNumericBoxPadEnterEvent(value);
        }

        /// <summary>
        /// Uses the same exit path as the title bar's left button, but with the flag set, so a
        /// failed exit cancels the form without asking.
        /// </summary>
        protected override void OnHomeFunctionKeyPress(Keys key)
        {
            homeKeyPressed = true;
            LeftButton_Click(null, null);
        }

        /// <summary>
        /// The selected control handles the key first; only keys it leaves unprocessed are handled
        /// here.
        /// </summary>
        protected override bool ProcessKeyUp(XKeyEventArgs e)
        {
            bool Processed = false;

            if (Selection != null)
            {
                Processed = Selection.ProcessKeyUp(e);
            }
            if (!Processed)
            {
                switch (e.KeyCode)
                {
                    // Escape clears the selection first; only with nothing selected does it act as
                    // the form's escape.
                    case Keys.Escape:
                        if (Selection != null)
                            Selection = null;
                        else
                            FormEscapeTapped();
                        break;
                    case Keys.Enter:
                        // Enter on any selected control except the pad simulates a touch on it; on
                        // the pad, or with nothing selected, it submits the value.
                        if (Selection != null && Selection != this.ucInputPad)
                            SOLVIZA.Windows.Utils.OnTouch(Selection.ControlHandle);
                        else
                            FormEnterTapped();
                        break;
                    case Keys.Down:
                    case Keys.Up:
                        {
                            Selection = GetNextSelectionInColumn(Selection == null ? -1 : SelectionRow, SelectionColumn, e.KeyCode == Keys.Down ? true : false, 0);
                        }
                        break;
                    case Keys.Left:
                    case Keys.Right:
                        {
                            Selection = GetNextSelectionInRow(SelectionRow, Selection == null ? -1 : SelectionColumn, e.KeyCode == Keys.Right ? true : false, 0);
                        }
                        break;
                    // Letters A to J, digits, Add and Decimal select the pad and forward the key
                    // to it, so typing starts entry without navigating to the pad first.
                    case Keys.A:
                    case Keys.B:
                    case Keys.C:
                    case Keys.D:
                    case Keys.E:
                    case Keys.F:
                    case Keys.G:
                    case Keys.H:
                    case Keys.I:
                    case Keys.J:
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
                        {
                            Selection = this.ucInputPad;
                            Selection.ProcessKeyUp(e);
                        }
                        break;
                }
            }
            // Always reports the key as handled, so key-ups never reach the base handling.
            return true;
        }

        /// <summary>
        /// The pad takes position (0, 0); the five preset buttons share the index ColumnMax + 1
        /// with positions 0 to 4, so the arrow keys can move between them.
        /// </summary>
        protected override void SetKeyboardFunctions()
        {
            ucInputPad.SetSelectedFeatures(0, 0);

            int row = ColumnMax + 1;
            btnOutput4mA.SetSelectedFeatures(0, row);
            btnOutput8mA.SetSelectedFeatures(1, row);
            btnOutput12mA.SetSelectedFeatures(2, row);
            btnOutput16mA.SetSelectedFeatures(3, row);
            btnOutput20mA.SetSelectedFeatures(4, row);
               
            base.SetKeyboardFunctions();
        }

    }
}
