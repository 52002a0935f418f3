/*
 * Shows one step of a running SDC method at a time; the step arrives as native pointers, which are
 * wrapped in an SDCMethodDialogData. The caller creates the form with a method-call pointer and a
 * wait event, and the event is set once in Load. The caller then drives the form through the two
 * public delegates: ShowMethodUI for each new step, CloseMethodDialog at the end. Each full step
 * removes the previous step's controls, recomputes button and help state, then builds an
 * information label and, for input steps, an SDCMethodListItem below it. Next and Abort report
 * back through the data object and disable both buttons until the next step arrives.
 */
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using SDCModule;
using SDCModule.SDCDrawClass;
using SDCModule.SDCSupportModule;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using XmasCE.IO.Log;
using XmasCE.OS;
using SOLVIZA.Resources;

namespace SOLVIZA.SDCControls.Forms {
    public partial class SDCMethodDialog : SOLVIZA.SDCControls.BaseComponent.ucHFCSDCBaseForm {
        #region Variables Declaration

        /// <summary>
        /// SDC method dialog's current data from interpreter.
        /// </summary>
        protected SDCMethodDialogData CurrentMethodData;

        /// <summary>
        /// Make sure the construction is done.
        /// </summary>
        protected AutoResetEvent constructEvent;

        /// <summary>
        /// Set up and display the method's dialog.
        /// </summary>
        public ShowMethodsDataSyncEventHandler ShowMethodsDataSyncEvent;

        /// <summary>
        /// Close the SDC method dialog.
        /// </summary>
        public CloseMethodDialogSyncEventHandler CloseMethodDialogEvent;

        /// <summary>
        /// Current help message.
        /// </summary>
        protected string currentHelp;

        /// <summary>
        /// Container placed at 0,120 and sized 480x620; it holds the information label and the list
        /// item for the current step.
        /// </summary>
        protected ucPanel ucPanel1;

        /// <summary>
        /// Method list item
        /// </summary>
        protected SDCMethodListItem methodItem;

        /// <summary>
        /// Display the dynamic text message.
        /// </summary>
        protected ucLabel informationBox;

        /// <summary>
        /// The edit box is readonly or not.
        /// </summary>
        protected bool isReadOnly = false;

        /// <summary>
        /// The edit box is password or not.
        /// </summary>
        protected bool isPassword = false;

        /// <summary>
        /// The control current display.
        /// </summary>
        protected UI_DATA_TYPE previousControlType = UI_DATA_TYPE.BLANK_TYPE;

        /// <summary>
        /// Abort button click flag
        /// </summary>
        private bool _abortButtonClickFlag = false;

        /// <summary>
        /// Close the dialog form in HomeButton_Tapped event flag.
        /// </summary>
        private bool _homeButtonTappedFlag = false;

        /// <summary>
        /// GUID for exit splashing popup 
        /// </summary>
        private Guid _exitSplashingPopupID;
        /// <summary>
        /// Created by the public constructor; Dispose closes and clears it.
        /// </summary>
        private AutoResetEvent _closedEvent;

        public AutoResetEvent ClosedEvent {
            get { return _closedEvent; }
            set { _closedEvent = value; }
        }

        #endregion

        #region Event Handler
        /// <summary>
        /// Sets the flag that OnClosed reads to unwind to the main form, then takes the normal
        /// abort path.
        /// </summary>
        private void HomeButton_Tapped(object sender, EventArgs e) {
            _homeButtonTappedFlag = true;
            AbortButton_Click(sender, e);
        }

        protected override void OnClosed(EventArgs e) {
            base.OnClosed(e);

            // The flag is cleared first, so it triggers only one unwind.
            if (_homeButtonTappedFlag) {
                _homeButtonTappedFlag = false;
                CloseAllToMainForms();
            }
        }

        /// <summary>
        /// Closes forms one at a time from the top. Every non-main window is disabled, and the last
        /// form in ucThreadForm._SDCFormList is cancelled. A Disposed handler on that form calls
        /// this method again, which rereads the list as it then stands. With [main, A, B], B is
        /// cancelled first. When only index 0 remains (topIndex 0), nothing is cancelled. Errors
        /// are logged and not rethrown.
        /// </summary>
        public void CloseAllToMainForms() {
            try {
                //Disable all window except main window
                DiableAllToMainForms();

                ucForm topForm = null;
                int topIndex = ucThreadForm._SDCFormList.Count - 1;
                if (topIndex > 0) {
                    topForm = ucThreadForm._SDCFormList[topIndex];
                    if (topIndex > 0) {
                        //Register form's disposed event
                        topForm.Disposed += (a, b) => {
                            CloseAllToMainForms();
                        };
                    }
                    // Setting DialogResult is the close request for the top form; the handler is
                    // attached before it, so the form's disposal is not missed.
                    topForm.DialogResult = DialogResult.Cancel;
                }
            }
            catch (Exception ex) {
                LogHelper.WriteError(GetType(), ex.ToString());
            }
        }
        
        /// <summary>
        /// Disables input to every listed form that is not an SDCMainForm, so nothing below the top
        /// can be used while the stack unwinds.
        /// </summary>
        public void DiableAllToMainForms() {
            foreach (var sdcForm in ucThreadForm._SDCFormList) {
                if (sdcForm is SDCMainForm)
                    continue;
                Native.EnableWindow(sdcForm.Handle, false);
            }
        }

        #endregion

        #region Constructor and Destructor
        /// <summary>
        /// waitEvent is set from Load. The two delegates are the entry points the caller invokes
        /// for each step and for closing.
        /// </summary>
        public SDCMethodDialog(IntPtr hCmethodCallPtr, AutoResetEvent waitEvent)
            : this() {
            this.CurrentMethodData = new SDCMethodDialogData(hCmethodCallPtr);
            this.constructEvent = waitEvent;
            this.ShowMethodsDataSyncEvent = new ShowMethodsDataSyncEventHandler(this.ShowMethodUI);
            this.CloseMethodDialogEvent = new CloseMethodDialogSyncEventHandler(this.CloseMethodDialog);
            this.ClosedEvent = new AutoResetEvent(false);
        }

        /// <summary>
        /// Builds only the controls. Load reads CurrentMethodData and constructEvent, and only the
        /// public constructor sets them.
        /// </summary>
        protected SDCMethodDialog() {
            InitializeComponent();
        }

        /// <summary>
        /// The finalizer path releases the native method data and ClosedEvent but not child
        /// controls.
        /// </summary>
        ~SDCMethodDialog() {
            Dispose(false);
        }
        #endregion

        #region Initialize Component

        /// <summary>
        /// Initial the component.
        /// </summary>
        private void InitializeComponent() {
            this.ucPanel1 = new ucPanel();
            this.informationBox = new ucLabel();
            this.SuspendLayout();
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Style7;
            this.titleBar.RightButton.Tapped += NextButton_Click;
            this.titleBar.RightButton.Visible = true;
            this.titleBar.RightButton.Enabled = true;
            this.titleBar.RightButton.Image = ImagesManager.General.AutoStep_NextStep;
            this.titleBar.LeftButton.Tapped += AbortButton_Click;
            this.titleBar.LeftButton.Visible = true;
            this.titleBar.LeftButton.Enabled = true;
            this.titleBar.LeftButton.Image = ImagesManager.General.Cancel;
            this.sdcToolBar.ButtonHelp.Tapped += this.HelpButton_Click;
            this.informationBox.Enabled = true;
            this.informationBox.Location = new Point(0, 0);
            this.informationBox.AutoAdjustmentFont = false;
            this.informationBox.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.informationBox.Wrapped = false;
            this.informationBox.Font = new Font("Lucida Sans Unicode", 16, FontStyle.Bold);
            // 
            // ucPanel1
            // 
            this.ucPanel1.SuspendLayout();
            this.ucPanel1.Size = new System.Drawing.Size(480, 620);
            this.ucPanel1.Location = new System.Drawing.Point(0, 120);

            this.ucPanel1.Controls.Add(this.informationBox);

            this.ucPanel1.ResumeLayout();
            // 
            // SDCMethodDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SDCMethodDialog";
            this.Load += SDCMethodDialog_Load;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// SDC Method Dialog's load event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SDCMethodDialog_Load(object sender, EventArgs e) {
            // set the title for the dialog form.
            this.Title = this.CurrentMethodData.GetMethodDialogName();
            // Tells the waiting creator that the form is loaded and titled; the field is then
            // cleared, so this form sets the event only once.
            this.constructEvent.Set();
            this.constructEvent = null;
        }

        #endregion

        #region User Operation Event
        /// <summary>
        /// Close the dialog form when receive close event from manager.
        /// </summary>
        /// <param name="currentMethodCall">The pointer pointer to current method call.</param>
        protected void CloseMethodDialog(IntPtr currentMethodCall) {
            // The native data is released before Close, and the null check lets a repeated close
            // skip it.
            if (this.CurrentMethodData != null) {
                this.CurrentMethodData.Dispose();
                this.CurrentMethodData = null;
            }
            this.Close();

            // Removes the aborting splash that AbortButton_Click shows under the same ID.
            GlobalPopupManager.CloseSplashingPopup(_exitSplashingPopupID);
        }

        /// <summary>
        /// Update the user interface.
        /// </summary>
        /// <param name="curretMethodCall"></param>
        /// <param name="showData"></param>
        /// <param name="userInputData"></param>
        protected void ShowMethodUI(IntPtr curretMethodCall, IntPtr showData, IntPtr userInputData) {
            // Both pointers must be non-zero; otherwise only the layout is suspended and resumed.
            // If the data is accepted and the step is only a dynamic refresh, just the label text
            // changes and the controls stay. In every other case the flags are reread and the
            // whole step is rebuilt.
            this.SuspendLayout();
            if (showData != IntPtr.Zero && userInputData != IntPtr.Zero) {


                // A false result (exchange data rejected) falls through to a full rebuild instead
                // of the refresh.
                if (this.CurrentMethodData.SetExchangeData(showData, userInputData)) {
                    // Just refresh the message box.
                    if (this.CurrentMethodData.IsDynamicDisplay()) {
                        switch (this.CurrentMethodData.GetMethodDialogShowType()) {
                            case UI_DATA_TYPE.ACK_TYPE_OR_DISMISS_TYPE:
                            case UI_DATA_TYPE.OPERATE_TYPE:
                            case UI_DATA_TYPE.YES_NO_TYPE:
                            case UI_DATA_TYPE.YES_NO_OR_DISMISS_TYPE:
                            case UI_DATA_TYPE.ACK_TYPE_OR_REJECT_TYPE:
                                {
                                    this.informationBox.Text = CurrentMethodData.GetMethodDialogTextMessage();
                                    // On a refresh the label simply takes the panel size; the text
                                    // is not wrapped or measured as it is in SetUpInformationBox.
                                    this.informationBox.Size = this.ucPanel1.Size;
                                }
                                break;
                            case UI_DATA_TYPE.BLANK_TYPE:
                            default:
                                break;
                        }
                        // The early return has to resume layout itself, because the final
                        // ResumeLayout is skipped.
                        this.ResumeLayout();
                        return;
                    }
                }

                // The condition below means that the dialog are not just display the dynamic data or the exchange data was wrong.
                // So we must set up the controls
                // Check if the display data is readonly
                if (this.CurrentMethodData.IsReadOnly()) {
                    // Both flags are stored before the rebuild because SetUpEditListItem reads
                    // them.
                    this.isReadOnly = true;
                }
                else {
                    this.isReadOnly = false;
                }

                // Check if the display data is password
                if (this.CurrentMethodData.IsPassword()) {
                    this.isPassword = true;
                }
                else {
                    this.isPassword = false;
                }

                // remove the previous control.
                this.RemovePreviousControl();
                // Update the Buttons.
                this.UpdateButtonsStatus();
                // Update the dynamic controls.
                this.UpdateDynamicControls();
                // Compact scroll bar
                ucPanel1.InitializeScrollBar();
            }
            this.ResumeLayout();
        }

        /// <summary>
        /// Update the buttons.
        /// </summary>
        protected void UpdateButtonsStatus() {
            // This call comes first because IsAbortButtonEnable and IsNextButtonEnable are read
            // right after it. ShowMethodUI runs this method before UpdateDynamicControls, since
            // SetUpInformationBox checks the right button's state and SetUpEditListItem uses the
            // currentHelp set here.
            this.CurrentMethodData.InitialButtonStatus();
            if (this.CurrentMethodData.IsAbortButtonEnable) {
                this.titleBar.LeftButton.Enabled = true;
            }
            else {
                this.titleBar.LeftButton.Enabled = false;
            }

            if (this.CurrentMethodData.IsNextButtonEnable) {
                this.titleBar.RightButton.Enabled = true;
            }
            else {
                this.titleBar.RightButton.Enabled = false;
            }

            this.currentHelp = string.Empty;
            this.currentHelp = this.CurrentMethodData.GetMethodDialogHelp();
            // Empty help hides the help button rather than only disabling it.
            if (this.currentHelp != string.Empty) {
                this.sdcToolBar.ButtonHelp.Enabled = true;
                this.sdcToolBar.ButtonHelp.Visible = true;
            }
            else {
                this.sdcToolBar.ButtonHelp.Enabled = false;
                this.sdcToolBar.ButtonHelp.Visible = false;
            }
        }

        /// <summary>
        /// Show the dynamic ui and data.
        /// </summary>
        protected void UpdateDynamicControls() {
            // previousControlType records what was built, so the next step's RemovePreviousControl
            // knows what to take down. BLANK_TYPE builds nothing, and YES_NO_TYPE builds only the
            // label.
            switch (this.CurrentMethodData.GetMethodDialogShowType()) {
                case UI_DATA_TYPE.BLANK_TYPE:
                    break;
                case UI_DATA_TYPE.YES_NO_TYPE:
                    {
                        this.previousControlType = UI_DATA_TYPE.YES_NO_TYPE;

                        //Set up information box first for display dialog information text
                        SetUpInformationBox();                        
                    }
                    break;
                case UI_DATA_TYPE.ACK_TYPE_OR_DISMISS_TYPE:
                case UI_DATA_TYPE.YES_NO_OR_DISMISS_TYPE:
                case UI_DATA_TYPE.ACK_TYPE_OR_REJECT_TYPE:
                    {
                        // All three kinds are recorded and built as ACK_TYPE_OR_DISMISS_TYPE, so
                        // the list item receives that type rather than the step's own.
                        this.previousControlType = UI_DATA_TYPE.ACK_TYPE_OR_DISMISS_TYPE;

                        //Set up information box first for display dialog information text
                        SetUpInformationBox();

                        this.SetUpEditListItem(UI_DATA_TYPE.ACK_TYPE_OR_DISMISS_TYPE);
                    }
                    break;
                case UI_DATA_TYPE.OPERATE_TYPE:
                    {
                        this.previousControlType = UI_DATA_TYPE.OPERATE_TYPE;

                        //Set up information box first for display dialog information text
                        SetUpInformationBox();

                        this.SetUpEditListItem(UI_DATA_TYPE.OPERATE_TYPE);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds the input row below the label, so SetUpInformationBox must already have sized the
        /// label. From UpdateDynamicControls the type is ACK_TYPE_OR_DISMISS_TYPE or OPERATE_TYPE.
        /// </summary>
        protected void SetUpEditListItem(UI_DATA_TYPE type) {
            this.methodItem = new SDCMethodListItem(Title, this.currentHelp, type, CurrentMethodData);
            // A read-only step of the listed kinds gets a plain, disabled row; every other case
            // gets an enabled edit row.
            if (this.isReadOnly && (type == UI_DATA_TYPE.OPERATE_TYPE || type == UI_DATA_TYPE.YES_NO_OR_DISMISS_TYPE || type == UI_DATA_TYPE.ACK_TYPE_OR_REJECT_TYPE)) {
                this.methodItem.ItemStyle = ListItemStyle.Default;
                this.methodItem.Enabled = false;
            }
            else {
                this.methodItem.ItemStyle = ListItemStyle.Edit;
                this.methodItem.Enabled = true;
            }
            if (this.isPassword) {
                this.methodItem.IsPassword = isPassword;
                // In password mode HeadText is masked with one '*' per character, so "1234"
                // becomes "****".
                this.methodItem.HeadText = new string('*', this.methodItem.HeadText.Length);
            }

            // Leaves a 5 px gap under the label: a label at y=0 that is 55 px high puts the row at
            // y=60.
            this.methodItem.Location = new Point(0, this.informationBox.Location.Y + this.informationBox.Size.Height + 5);
            this.ucPanel1.Controls.Add(this.methodItem);
        }

        /// <summary>
        /// Trims the message, converts escape characters, wraps it, sizes the label to fit, then
        /// adds the label to the panel.
        /// </summary>
        protected void SetUpInformationBox() {
            string tempString = CurrentMethodData.GetMethodDialogTextMessage();

            // Trim the string.
            // This line will delete the \r or \t character at the end of the message string.
            tempString = tempString.Trim();

            //Convert escape characters
            tempString = SDCStringFormatHelper.ConvertEscapeCharacter(tempString);

            // Update the level information content and size
            SetUpInformationBoxRect(ref tempString);

            this.informationBox.Text = tempString;
            this.ucPanel1.Controls.Add(this.informationBox);

            // After an abort, the first step that arrives with Next enabled is not offered for
            // input. Its text goes to an error popup, the aborting splash is closed, and the step
            // is acknowledged with OnNextButton. Clearing the flag limits this to one step.
            if (_abortButtonClickFlag && titleBar.RightButton.Enabled) {
                GlobalPopupManager.CloseSplashingPopup(_exitSplashingPopupID);
                string title = SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_HART_Setup");
                GlobalPopupManager.ShowMessagePopup(tempString, title, MessageBoxButtons.OK, MessageBoxIcon.Error, 8000);
                titleBar.RightButton.Enabled = false;
                titleBar.LeftButton.Enabled = false;
                CurrentMethodData.OnNextButton();
                _abortButtonClickFlag = false;
            }
        }

        /// <summary>
        /// Sets the label to panel width by 55 px first, so ClientRectangle gives the width the
        /// wrap must fit. The text is then wrapped to that width, and the label is resized to the
        /// measured wrapped text. The caller's text is replaced by the wrapped version.
        /// </summary>
        protected void SetUpInformationBoxRect(ref string text) {
            using (System.Drawing.Graphics graphics = this.CreateGraphics()) {
                this.informationBox.Size = new Size(this.ucPanel1.Width, 55);
                text = this.GetMultiText(graphics, text, this.informationBox.Font, this.informationBox.ClientRectangle.Width);
            }
            this.informationBox.Size = Native.MeasureString(this.informationBox.Handle, text, this.informationBox.ClientRectangle, this.informationBox.Font);
        }

        /// <summary>
        /// Breaks txtValue into lines no wider than width, joined with '\n'; text that already fits
        /// comes back unchanged. Each pass finds the first prefix that is too wide and cuts before
        /// its last character. At least one character is taken each time, so the loop ends.
        /// </summary>
        protected string GetMultiText(Graphics gImage, string txtValue, Font font, float width) {
            string temp = txtValue;
            float rectWidth = width;
            string tempString = txtValue;
            List<string> multiText = new List<string>();
            while (gImage.MeasureString(tempString, font).Width > rectWidth) {
                int index = 0;
                for (int i = 0; i < tempString.Length; i++) {
                    if (gImage.MeasureString(tempString.Substring(0, i + 1), font).Width > rectWidth) {
                        // index is the last character that still fits; if even the first character
                        // is too wide, index is 0 and one character is cut anyway.
                        index = Math.Max(i - 1, 0);
                        break;
                    }
                }

                //简单处理单词换行问题
                #region
                if (SDCModule.SDCModule.SDCInstance.SDCLanguage.Contains("en")) {
                    // For English, a cut inside a word moves back to the last blank in the cut
                    // part. Example: with "hello world", where "hello wo" fits and "hello wor"
                    // does not, index is 7 ('o'). Since 'o' and 'r' are both non-blank, index
                    // moves to 5, the line becomes "hello " and "world" is left. With no blank in
                    // the cut part, the cut stays inside the word.
                    if (!string.IsNullOrEmpty(tempString.Substring(index, 1).Trim()) && tempString.Length > (index + 1) && !string.IsNullOrEmpty(tempString.Substring(index + 1, 1).Trim())) {
                        //如果index与index的下一个字符都不为空，那么截取的字符串最后一个必须为空，上移
                        string cutStr = tempString.Substring(0, index + 1);
                        for (int i = cutStr.Length - 1; i >= 0 ; i--) {
                            if (string.IsNullOrEmpty(cutStr.Substring(i, 1).Trim())) {
                                index = i;
                                break;
                            }
                        }
                    }
                }
                #endregion


                // The cut line keeps its trailing blank, and the rest is measured again on the
                // next pass.
                multiText.Add(tempString.Substring(0, index + 1));
                tempString = tempString.Remove(0, index + 1);
            }

            // Each cut line ends with '\n'; the leftover, which fits, is appended last without
            // one.
            if (multiText.Count > 0) {
                temp = string.Empty;
                foreach (string text in multiText) {
                    temp = temp + text + '\n';
                }
                temp = temp + tempString;
            }
            else {
                temp = tempString;
            }
            return temp;
        }

        /// <summary>
        /// Clean the previous dynamic data.
        /// </summary>
        protected void RemovePreviousControl() {
            // Takes down what the previous step built, keyed by what UpdateDynamicControls
            // recorded. The label object is reused: its text is cleared and it is removed from the
            // panel.
            switch (this.previousControlType) {
                case UI_DATA_TYPE.BLANK_TYPE:
                    break;

                case UI_DATA_TYPE.YES_NO_TYPE:
                    {
                        this.informationBox.Text = string.Empty;
                        this.ucPanel1.Controls.Remove(this.informationBox);
                    }
                    break;

                case UI_DATA_TYPE.YES_NO_OR_DISMISS_TYPE:
                case UI_DATA_TYPE.ACK_TYPE_OR_DISMISS_TYPE:
                case UI_DATA_TYPE.ACK_TYPE_OR_REJECT_TYPE:
                    {
                        this.ucPanel1.Controls.Remove(this.methodItem);
                        this.ucPanel1.Controls.Remove(this.informationBox);
                        // Dispose runs through Invoke on the item's thread, and the field is
                        // cleared so Dispose(bool) skips it later.
                        methodItem.Invoke(new MethodInvoker(() => { this.methodItem.Dispose(); }));
                        this.methodItem = null;
                        this.informationBox.Text = string.Empty;
                    }
                    break;

                case UI_DATA_TYPE.OPERATE_TYPE:
                    {
                        this.ucPanel1.Controls.Remove(this.methodItem);
                        this.ucPanel1.Controls.Remove(this.informationBox);
                        methodItem.Invoke(new MethodInvoker(() => { this.methodItem.Dispose(); }));
                        this.methodItem = null;
                        this.informationBox.Text = string.Empty;
                    }
                    break;

                default:
                    break;
            }
            // Nothing of the last step is left: a step that builds no controls leaves nothing to remove.
            this.previousControlType = UI_DATA_TYPE.BLANK_TYPE;
        }

        /// <summary>
        /// When the abort button was clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AbortButton_Click(object sender, EventArgs e) {
            // Both buttons are disabled together, so no further Next or Abort is sent before
            // UpdateButtonsStatus re-enables them for the next step.
            this.titleBar.RightButton.Enabled = false;
            this.titleBar.LeftButton.Enabled = false;
            CurrentMethodData.OnAbortButton();
            // SetUpInformationBox reads this flag on the next step; HomeButton_Tapped also comes
            // through here.
            _abortButtonClickFlag = true;
            string SDC_Method_Aborting = SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_Method_Aborting");
            // Shown under _exitSplashingPopupID, the same ID that CloseMethodDialog and
            // SetUpInformationBox use to close it.
            GlobalPopupManager.ShowSplashingPopup(_exitSplashingPopupID, SDC_Method_Aborting, SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_HART_Setup"));
        }

        /// <summary>
        /// Show the method help.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HelpButton_Click(object sender, EventArgs e) {
            // Shows the help captured by the last UpdateButtonsStatus; the help form is disposed
            // when it closes.
            using (SDCHelpForm helpForm = new SDCHelpForm(this.currentHelp, this.Title)) {
                helpForm.ShowDialog();
            }
        }


        /// <summary>
        /// When the next button was clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NextButton_Click(object sender, EventArgs e) {
            // Input steps are validated first. On failure a message is shown and the method
            // returns with the buttons still enabled, so the user can correct the input. The three
            // dismiss/reject kinds check the edit text, and OPERATE_TYPE checks the selected
            // entry. Other kinds advance without any check.
            switch (this.CurrentMethodData.GetMethodDialogShowType()) {
                case UI_DATA_TYPE.ACK_TYPE_OR_DISMISS_TYPE:
                case UI_DATA_TYPE.YES_NO_OR_DISMISS_TYPE:
                case UI_DATA_TYPE.ACK_TYPE_OR_REJECT_TYPE:
                    {
                        string errorMessage = string.Empty;
                        string enterString = methodItem.EditText;
                        // The validator fills errorMessage, and it is shown as is.
                        if (!CurrentMethodData.ValidateAndUpdateEditBoxValue(enterString, ref errorMessage)) {
                            using (SDCMessageForm sdcMessageForm = new SDCMessageForm()) {
                                sdcMessageForm.Title = SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_Method_Invalid_Input_Title");
                                sdcMessageForm.MessageBox.Text = errorMessage;
                                sdcMessageForm.ShowDialog();
                            }
                            return;
                        }
                    }
                    break;

                case UI_DATA_TYPE.OPERATE_TYPE:
                    {
                        if (!CurrentMethodData.ValidateAndUpdateComboBoxValue(methodItem.CurrentSelection)) {
                            using (SDCMessageForm sdcMessageForm = new SDCMessageForm()) {
                                sdcMessageForm.Title = SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_Method_Invalid_Input_Title");
                                sdcMessageForm.MessageBox.Text = SOLVIZA.SDCControls.Resources.SDCControlResourceManager.GetString("SDC_Method_ComboBox_Invalid_Input_Message");
                                sdcMessageForm.ShowDialog();
                            }
                            return;
                        }
                    }
                    break;

                default:
                    break;
            }

            // The buttons stay disabled until the next step's UpdateButtonsStatus.
            this.titleBar.RightButton.Enabled = false;
            this.titleBar.LeftButton.Enabled = false;
            this.CurrentMethodData.OnNextButton();
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Child controls are removed and disposed only on the explicit path. The native method
        /// data and ClosedEvent are released on both paths, including from the finalizer.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (this.methodItem != null) {
                    this.ucPanel1.Controls.Remove(this.methodItem);
                    this.methodItem.Dispose();
                    this.methodItem = null;
                }

                if (this.informationBox != null) {
                    this.ucPanel1.Controls.Remove(this.informationBox);
                    this.informationBox.Dispose();
                    this.informationBox = null;
                }
            }

            if (this.CurrentMethodData != null) {
                this.CurrentMethodData.Dispose();
                this.CurrentMethodData = null;
            }

            // constructEvent is dropped, not closed: it comes from the caller rather than being
            // created here.
            this.constructEvent = null;

            if (ClosedEvent != null) {
                ClosedEvent.Close();
                ClosedEvent = null;
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
