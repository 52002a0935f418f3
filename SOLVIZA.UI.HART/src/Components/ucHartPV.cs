/*
 * Shows one HART process value in a large numeric label, with its unit above it and a header label
 * that shows the process name. Setting HartProcessName, which needs Hart set first, queues reads
 * on the shared HART async worker. GetProcessValueText then runs for each queued read: it sends
 * the parameter's read command, formats the result and posts the text to the target label on the
 * UI thread. Consecutive communication failures are counted so that the device can be reported
 * offline. When CanTap is set, tapping the value opens a numeric pad and raises
 * OnNumericBoxPadEnterEvent.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Imaging;

using SOLVIZA.Core;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Components;

using XmasCE.Conversion;
using XmasCE.OS.Async;

using XmasCE.OS;
using SOLVIZA.Resources;
using SOLVIZA.FieldBus;
using SOLVIZA.FieldBus.HART;
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.FieldBus.HARTDD;
using SOLVIZA.FieldBus.HARTDD.Parser.Common;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.ElectricM.Hart;




namespace SOLVIZA.UI.HART.Components
{
    public partial class ucHartPV : ucUserControl
    {
        /// <summary>
        /// Raised only after the numeric pad is confirmed with a non-NaN value, passing the stored
        /// float.
        /// </summary>
        public delegate void OnNumericBoxPadEnterEventHandler(double value);
        public event OnNumericBoxPadEnterEventHandler OnNumericBoxPadEnterEvent = null;

        #region ValueAlignmentPosition

        /// <summary>
        /// Distance from the right edge used by RelayOut to place the unit label. Setting it reruns
        /// the layout at once.
        /// </summary>
        int _ValueAlignmentPosition = 155;
        public int ValueAlignmentPosition { get { return _ValueAlignmentPosition; } set { _ValueAlignmentPosition = value; RelayOut(); } }

        #endregion

        #region Width

        /// <summary>
        /// Hides the base Width so that a width set through this type also reruns RelayOut.
        /// </summary>
        public new int Width { get { return base.Width; } set { base.Width = value; RelayOut(); } }

        #endregion

        #region Value

        float _value = 0;
        /// <summary>
        /// Writes the raw ToString of the value into the label; the Decimal formatting is not
        /// applied here.
        /// </summary>
        public float Value { get { return _value; } set { _value = value; lblValue.Text = value.ToString(); } }
        #endregion

        #region Hart
        SOLVIZA.FieldBus.HART.Hart _hart = null;
        public SOLVIZA.FieldBus.HART.Hart Hart { get { return _hart; } set { _hart = value; } }
        #endregion


        #region Decimal
        /// <summary>
        /// A negative value shows the parameter's text as read. Zero or more formats the value
        /// label, and only that label, to this many decimals.
        /// </summary>
        int _Decimal = -1;
        public int Decimal { get { return _Decimal; } set { _Decimal = value; } }
        #endregion

        #region DataBits
        int _DataBits = 6;
        public int DataBits { get { return _DataBits; } set { _DataBits = value; } }
        #endregion

        #region HartProcess

        string hartProcessName = null;
        bool ShouldSerializeHartProcess()
        {
            return hartProcessName != null;
        }

        public string HartProcessName
        {
            get { return hartProcessName; }
            set
            {
                // The assignment is ignored while Hart is null, so HartChannel, Hart or the
                // channel constructor must be set before this.
                if (value != null && _hart != null)
                {
                    hartProcessName = value;
                    btnRange.Image = ImagesManager.Channel.Hart_Active;
                    btnRange.Text = string.Format("{0}", StringsManager.GetString("HART_" + hartProcessName));
                    btnRange.Visible = true;
                    // Empties the worker's queue before the reads for this process are added.
                    HartService.Entity.AsyncWorker.ClearList();
                    Param param = Param.Find(_hart.OnlineHartDDDevice.ParamList, hartProcessName);
                    // The target label is passed as user data, which GetProcessValueText reads
                    // back to know which label to update.
                    XAsyncCall GetProcessValueAsyncCall = new XAsyncCall(param, GetProcessValueText, -1, lblValue);
                    HartService.Entity.AsyncWorker.Add(GetProcessValueAsyncCall);
                    // With no constant unit, the unit is read from the parameter named after the
                    // process plus "Unit", so "PV" reads "PVUnit".
                    if (string.IsNullOrEmpty(param.ConstantUnit))
                    {
                        Param unitParam = Param.Find(_hart.OnlineHartDDDevice.ParamList, hartProcessName + "Unit");
                        XAsyncCall GetProcessValueUnitAsyncCall = new XAsyncCall(unitParam, GetProcessValueText, 1, lblUnit);
                        HartService.Entity.AsyncWorker.Add(GetProcessValueUnitAsyncCall);
                    }
                    else lblUnit.Text = param.ConstantUnit.Trim();

                }
            }
        }

        #endregion

        #region HartNoResponse
        /// <summary>
        /// Counts consecutive failed communication tests, and is reset by any successful read or
        /// passing test.
        /// </summary>
        int _HartNoResponse = 0;
        #endregion

        #region CanTap
        bool canTap = false;
        public bool CanTap { get { return canTap; } set { canTap = value; RegisterlblValueTapEvent(); } }
        #endregion

        #region HartChannel
        EMHartChannel hartChannel = null;
        internal EMHartChannel HartChannel
        {
            get
            {
                return hartChannel;
            }
            set
            {
                // Also picks up the service-wide Hart instance, so HartProcessName can be set
                // afterwards.
                hartChannel = value;
                _hart = HartService.Entity.HART;
            }
        }
        #endregion

        #region constructors

        /// <summary>
        /// Unlike the channel constructor, this one also sets the border colour from the theme.
        /// </summary>
        public ucHartPV()
        {
            InitializeComponent();
            RegisterlblValueTapEvent();

            SuspendLayout();

            Border = false;
            BottomBorder = true;
            BorderColor = ThemesManager.Theme.LineClr;

            lblValue.Font = new System.Drawing.Font("Arial", 70.0F, FontStyle.Regular);
            lblUnit.Font = new System.Drawing.Font("Arial", 22.0F, FontStyle.Italic);
            RelayOut();
            ResumeLayout(false);
        }

        public ucHartPV(EMHartChannel channel)
        {
            InitializeComponent();
            RegisterlblValueTapEvent();

            SuspendLayout();
            Border = false;
            BottomBorder = true;

            lblValue.Font = new System.Drawing.Font("Arial", 70.0F, FontStyle.Regular);
            lblUnit.Font = new System.Drawing.Font("Arial", 22.0F, FontStyle.Italic);
            hartChannel = channel;
            _hart = HartService.Entity.HART;

            RelayOut();
            ResumeLayout(false);

        }

        #endregion

        #region events

        /// <summary>
        /// Gets the Process value(Text).
        /// </summary>
        public void GetProcessValueText(XAsyncCall call, out XAsyncCallResult callResult)
        {
            // Starts from "----" and NotExecuted, so any read that does not succeed leaves the
            // label showing dashes.
            ucLabel label = call.UserData as ucLabel;
            string valueText = "----";
            callResult = XAsyncCallResult.NotExecuted;
            try
            {
                Param _param = (Param)call.Param;

                // A parameter with no read command is skipped, and its label gets "----".
                if (_param.ReadCommand != null)
                {
                    HartError error = _hart.OnlineHartDDDevice.SendCommand(_param.ReadCommand, null);
                    if (error.IsNoError && _param.IsGood)
                    {
                        _HartNoResponse = 0;
                        valueText = _param.ToString().Trim();
                        callResult = XAsyncCallResult.NormalExecuted;

                        // Double.Parse runs on the parameter's own text, so it must be numeric
                        // once Decimal is zero or more.
                        if (!(_Decimal < 0) && label == lblValue)
                        {
                            valueText = SOLVIZA.Core.TextFormat.Format(Double.Parse(valueText), Decimal);
                        }
                    }
                    else if (error.ErrorCode == HartErrorCode.CommunicationError)
                    {
                        // A failed test increments the counter, and the offline notice fires only
                        // when it reaches exactly 2, once per failure streak. A passing test
                        // counts as executed even though the label still shows "----".
                        if (!HartService.Entity.HartCommunicationTest())
                        {
                            _HartNoResponse++;
                            if (_HartNoResponse == 2)
                                HartService.Entity.TriggerOnNotifyDeviceOfflineEventHandler(HartService.Entity.HART.OnlineHartDDDevice.DeviceType);
                        }
                        else
                        {
                            _HartNoResponse = 0;
                            callResult = XAsyncCallResult.NormalExecuted;
                        }
                    }


                }


            }
            catch (HartException ex)
            {
                // Only HartException is caught here; other exceptions propagate after the finally
                // block has updated the label.
                callResult = XAsyncCallResult.NotExecuted;
            }
            finally
            {
                // Runs on every path, so the label always receives either the read text or "----".
                UIHelper.UIThread(this, () =>
                {
                    label.Text = valueText;
                }, () => { });
            }


        }




        private void lblValue_Tapped(object sender, EventArgs e)
        {

            using (NewNumericBox nb = new NewNumericBox())
            {
                double value = 0;
                TextConverter.TryParse(lblValue.Text, out value);
                nb.Value = value;
                nb.Title = StringsManager.GetString("HART_Loop_Test");
                if (nb.ShowDialog() == DialogResult.OK)
                {
                    // Double.Equals treats NaN as equal to NaN, so this catches a NaN entry: it
                    // plays the error sound and nothing is stored.
                    if (nb.Value.Equals(Double.NaN))
                    {
                        Sound.Error();
                        return;
                    }
                    _value = ((float)nb.Value);
                    // Always shows four decimals, whatever Decimal is set to.
                    lblValue.Text = TextConverter.Format(nb.Value, 4);
                    if (OnNumericBoxPadEnterEvent != null)
                        OnNumericBoxPadEnterEvent(_value);

                }

            }
        }
        #endregion

        #region private methods

        private void RegisterlblValueTapEvent()
        {
            // Unsubscribing first keeps repeated calls from attaching the handler twice. The
            // border marks the value as tappable.
            lblValue.Tapped -= lblValue_Tapped;
            lblValue.Border = false;

            if (CanTap)
            {
                lblValue.Tapped += lblValue_Tapped;
                lblValue.Border = true;
            }
        }

        /// <summary>
        /// Resets Widget Location and Size.
        /// </summary>
        public void RelayOut()
        {
            SuspendLayout();

            // With the designer sizes (control 480x210, value label 400x120, unit label 150x50),
            // the value label is placed at left 480-400-60=20 and top (210-120)/2+20=65. The unit
            // label is placed at left 480-155-100=225 and top 65-50-10=5.
            lblValue.Left = Width - lblValue.Width - 60;
            lblValue.Top = (Height - lblValue.Height) / 2 + 20;
            lblUnit.Left = Width - _ValueAlignmentPosition - 100;
            lblUnit.Top = lblValue.Top - lblUnit.Height - 10;


            ResumeLayout();
        }

        #endregion

    }
}
