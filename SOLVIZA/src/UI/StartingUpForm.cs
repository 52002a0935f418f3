/*
 * A single shared start-up screen that switches between a waiting animation and a standby view
 * showing the clock, a charging battery graphic and the remaining-charge text. Callers get it
 * through the lazily built Entity and then set Style. Entering StandBy resets
 * StartintUpClosedEvent and starts three Windows Forms timers; any other style stops them and, if
 * the form is visible, sets the event. Two of those timers poll battery and power GPIO states and
 * move Style to Waiting on their first match, which ends standby. The static SystemClock event
 * keeps the date and time labels current, and label and visibility changes are passed to
 * UIHelper.UIThread.
 */
using System;
using SOLVIZA.Windows.Forms;
using XmasCE.OS;
using System.Threading;
using XmasCE.Application.Core;
using System.Windows.Forms;
using SOLVIZA.Core.Power;
using SOLVIZA.Core.Platform;
using Timer = System.Windows.Forms.Timer;

namespace SOLVIZA.UI
{
    using SOLVIZA.UI.Components;


    /// <summary>
    /// None is the style of every new form. The Style setter treats None and Waiting alike, but
    /// OnLoad sets the closed event only for Waiting.
    /// </summary>
    public enum StartupStyle
    {
        None,

        Waiting,

        StandBy,
    }

    public class StartingUpForm : ucWndProcForm
    {
        /// <summary>
        /// Guards only the creation step in the Entity getter.
        /// </summary>
        private static object syncObject = new object();
        /// <summary>
        /// Volatile plus the re-check inside the lock lets concurrent first callers create only one
        /// instance.
        /// </summary>
        private static volatile StartingUpForm _Entity = null;
        public static StartingUpForm Entity
        {
            get
            {
                // This unlocked check lets every read after creation skip the lock.
                if (_Entity == null)
                {
                    lock (syncObject)
                    {
                        if (_Entity == null)
                            _Entity = new StartingUpForm();
                    }
                }
                return _Entity;
            }
            // Only null is acted on: it disposes the current form, and the next get builds a new
            // one. Non-null values are ignored.
            internal set
            {
                if (value == null && _Entity != null)
                {
                    // This runs the Dispose override below, which also disposes the three timers
                    // if StandBy ever created them.
                    _Entity.Dispose();
                    _Entity = null;
                }
            }
        }

        /// <summary>
        /// Reset on entering StandBy; set on leaving it while visible, or at load when the style is
        /// already Waiting.
        /// </summary>
        public static ManualResetEvent StartintUpClosedEvent = new ManualResetEvent(false);

        /// <summary>
        /// These stay null until the form first enters StandBy, so code that can run before then
        /// checks them for null.
        /// </summary>
        private ucChargingBattery _ChargingBattery = null;
        private ucLabel _lblRemainingTimeToFull = null;
        private Timer _PowerButtonPressTimer = null;
        private Timer _OnOffDetectTimer = null;
        private Timer _ChargingTimeUpdateTimer = null;

        /// <summary>
        /// Because the field starts as None, assigning None to a new form does nothing. Assigning
        /// Waiting takes the non-StandBy branch, whose null checks cover the controls that have not
        /// been built yet.
        /// </summary>
        private StartupStyle _Style = StartupStyle.None;
        public StartupStyle Style
        {
            get { return _Style; }
            set
            {
                // Assigning the current style does nothing, so the event is not reset twice and no
                // UI work is queued.
                if (_Style != value)
                {
                    _Style = value;
                    if (_Style == StartupStyle.StandBy)
                    {
                        StartintUpClosedEvent.Reset();

                        // Controls and timers are built once and reused, so repeated StandBy
                        // entries do not stack Tick handlers.
                        UIHelper.UIThread(this, () =>
                            {
                                if (_ChargingBattery == null)
                                {
                                    _ChargingBattery = new ucChargingBattery();
                                    // The 110-wide battery at x 185 is centred on x 240, half of
                                    // the 480-pixel client width.
                                    _ChargingBattery.Size = new System.Drawing.Size(110, 190);
                                    _ChargingBattery.Location = new System.Drawing.Point(185, 305);
                                    _ChargingBattery.Parent = this;

                                    _lblRemainingTimeToFull = new ucLabel();
                                    // At x 60, the 360-wide label spans 60 to 420, so it is
                                    // centred on x 240 like the battery.
                                    _lblRemainingTimeToFull.Size = new System.Drawing.Size(360, 100);
                                    // The battery spans y 305 to 495, so the label starts at 525.
                                    _lblRemainingTimeToFull.Location = new System.Drawing.Point(60, _ChargingBattery.Bottom + 30);
                                    _lblRemainingTimeToFull.Font = new System.Drawing.Font("Lucida Sans Unicode", 16, System.Drawing.FontStyle.Bold);
                                    _lblRemainingTimeToFull.Visible = true;
                                    _lblRemainingTimeToFull.Parent = this;
                                }

                                if (_PowerButtonPressTimer == null)
                                {
                                    _PowerButtonPressTimer = new Timer();
                                    _PowerButtonPressTimer.Tick += new EventHandler(_PowerButtonPressTimer_Tick);
                                    // A 200 ms interval gives about five checks a second.
                                    _PowerButtonPressTimer.Interval = 200;
                                }

                                if (_OnOffDetectTimer == null)
                                {
                                    _OnOffDetectTimer = new Timer();
                                    _OnOffDetectTimer.Tick += new EventHandler(_OnOffDetectTimer_Tick);
                                    _OnOffDetectTimer.Interval = 200;
                                }

                                if (_ChargingTimeUpdateTimer == null)
                                {
                                    _ChargingTimeUpdateTimer = new Timer();
                                    _ChargingTimeUpdateTimer.Tick += new EventHandler(_ChargingTimeUpdateTimer_Tick);
                                    // The charge text is first written about 2 s after StandBy
                                    // starts, so until then this code gives the label no text.
                                    _ChargingTimeUpdateTimer.Interval = 2000;
                                }

                                // Two 200 ms polls watch the power GPIOs; the 2000 ms one
                                // refreshes the charge-time text.
                                _PowerButtonPressTimer.Enabled = true;
                                _OnOffDetectTimer.Enabled = true;
                                _ChargingTimeUpdateTimer.Enabled = true;

                                _ChargingBattery.Visible = true;
                                _lblRemainingTimeToFull.Visible = true;
                                lblDate.Visible = lblTime.Visible = true;
                                // Hiding the animation here is the reverse of the non-StandBy
                                // branch, so exactly one of the two views is visible.
                                this.iAnimation.Visible = false;
                            });
                    }
                    else
                    {
                        // Any style other than StandBy stops all timers and shows the animation in
                        // place of the clock and battery.
                        UIHelper.UIThread(this, () =>
                            {
                                this.iAnimation.Visible = true;

                                lblDate.Visible = lblTime.Visible = false;

                                if (_PowerButtonPressTimer != null) _PowerButtonPressTimer.Enabled = false;
                                if (_OnOffDetectTimer != null) _OnOffDetectTimer.Enabled = false;
                                if (_ChargingTimeUpdateTimer != null) _ChargingTimeUpdateTimer.Enabled = false;


                                if (_ChargingBattery != null && _ChargingBattery.Visible) _ChargingBattery.Visible = false;
                                if (_lblRemainingTimeToFull != null && _lblRemainingTimeToFull.Visible) _lblRemainingTimeToFull.Visible = false;
                            });

                        // The event is set on the calling thread, outside the UI delegate. If the
                        // form is not yet visible, only OnLoad can set it, and only when the style
                        // is Waiting.
                        if (this.Visible) StartintUpClosedEvent.Set();
                    }
                }
            }
        }

        /// <summary>
        /// The constructor leaves Style at None and builds no standby controls or timers; those
        /// wait for the first StandBy assignment.
        /// </summary>
        public StartingUpForm()
            : base()
        {
            InitializeComponent();
            this.StatusBarVisible = false;
            // Removing before adding keeps this instance from being subscribed twice; the direct
            // call fills the labels before the first clock event.
            SystemClock.OnDateTimeChanged -= SystemClock_OnDateTimeChanged;
            SystemClock.OnDateTimeChanged += SystemClock_OnDateTimeChanged;
            // This passes DateTimeEx.Now so the labels hold the current time before any clock
            // event arrives.
            SystemClock_OnDateTimeChanged(this, DateTimeEx.Now);
        }

        protected override void OnLoad(EventArgs e)
        {
            // NOACTIVATE lets the form appear without taking activation from another window.
            int exstyle = Native.GetWindowLong(this.Handle, GWL.EXSTYLE);
            // OR-ing the flag keeps the extended style bits the window already has.
            int nseWs = exstyle | (int)WS_EX.NOACTIVATE;
            Native.SetWindowLong(this.Handle, GWL.EXSTYLE, nseWs);

            // This covers a Style set to Waiting before the form was shown, when the setter
            // skipped Set because Visible was false.
            if (Style == StartupStyle.Waiting) StartintUpClosedEvent.Set();
            base.OnLoad(e);
        }

        #region On/Off and Charging Status Helper

        void _PowerButtonPressTimer_Tick(object sender, EventArgs e)
        {
            // The first tick that sees battery online and power on stops this poll and leaves
            // StandBy; the Style setter then disables the other timers.
            if (PowerManager.IsBatteryOnline && Gpios.IsPowerOn)
            {
                _PowerButtonPressTimer.Enabled = false;
                // Windows Forms timers tick on the thread that runs the form, so this Style change
                // follows the same path as a caller's change from StandBy.
                Style = StartupStyle.Waiting;
            }
        }

        void _OnOffDetectTimer_Tick(object sender, EventArgs e)
        {
            // Same exit as the power-button poll, triggered by the power-off GPIO state.
            if (PowerManager.IsBatteryOnline && Gpios.IsPowerWillOFF)
            {
                _OnOffDetectTimer.Enabled = false;
                Style = StartupStyle.Waiting;
            }
        }

        void _ChargingTimeUpdateTimer_Tick(object sender, EventArgs e)
        {
            if (_lblRemainingTimeToFull != null)
            {
                // The text is fetched from PowerManager on every tick and assigned even when it
                // has not changed.
                _lblRemainingTimeToFull.Text = PowerManager.GetBatteryRemainingOrChargingTimeText();
            }
        }

        #endregion On/Off and Charging Status Helper

        /// <summary>
        /// Besides SystemClock events, this handler also runs once directly from the constructor.
        /// </summary>
        private void SystemClock_OnDateTimeChanged(object sender, DateTimeEx dt)
        {
            // The second delegate detaches the handler from the static SystemClock event so it no
            // longer calls into this form.
            UIHelper.UIThread(this, delegate
            {
                this.lblTime.Text = dt.ToTimeString();
                this.lblDate.Text = dt.ToDateString();
            }, 
            delegate
            {
                SystemClock.OnDateTimeChanged -= SystemClock_OnDateTimeChanged;
            });
        }

        /// <summary>
        /// This only forwards to the base ShowDialog.
        /// </summary>
        public override DialogResult ShowDialog()
        {
            return base.ShowDialog();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The timers are disposed only on an explicit Dispose, like the components container.
            // They exist only if StandBy was ever entered.
            if (disposing && _PowerButtonPressTimer != null) _PowerButtonPressTimer.Dispose();
            if (disposing && _OnOffDetectTimer != null) _OnOffDetectTimer.Dispose();
            if (disposing && _ChargingTimeUpdateTimer != null) _ChargingTimeUpdateTimer.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The 70 by 70 animation at (205, 365) is centred on (240, 400), the middle of the 480 by
        /// 800 client area. The time and date labels sit stacked at the top left.
        /// </summary>
        private void InitializeComponent()
        {
            this.iAnimation = new SOLVIZA.Windows.Forms.ucAnimation();
            this.lblDate = new SOLVIZA.Windows.Forms.ucLabel();
            this.lblTime = new SOLVIZA.Windows.Forms.ucLabel();
            this.SuspendLayout();
            // 
            // iAnimation
            // 
            this.iAnimation.BottomBorder = true;
            this.iAnimation.Location = new System.Drawing.Point(205, 365);
            this.iAnimation.Name = "iAnimation";
            this.iAnimation.Size = new System.Drawing.Size(70, 70);
            this.iAnimation.TabIndex = 6;
            // 
            // lblDate
            // 
            this.lblDate.Location = new System.Drawing.Point(4, 35);
            this.lblDate.Font = new System.Drawing.Font("Arial", 10, System.Drawing.FontStyle.Bold);
            this.lblDate.Name = "lblDate";
            this.lblDate.Size = new System.Drawing.Size(120, 20);
            this.lblDate.TabIndex = 7;
            this.lblDate.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
            // 
            // lblTime
            // 
            this.lblTime.Font = new System.Drawing.Font("Arial", 15, System.Drawing.FontStyle.Bold);
            this.lblTime.Location = new System.Drawing.Point(4, 5);
            this.lblTime.Name = "lblTime";
            this.lblTime.Size = new System.Drawing.Size(120, 30);
            this.lblTime.TabIndex = 8;
            this.lblTime.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
            // 
            // StartingUpForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.lblTime);
            this.Controls.Add(this.lblDate);
            this.Controls.Add(this.iAnimation);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "StartingUpForm";
            this.Text = "StartingUpForm";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// No code here assigns this field, so it stays null and the Dispose check skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// This control is shown in every style except StandBy, where the battery and clock replace
        /// it.
        /// </summary>
        private SOLVIZA.Windows.Forms.ucAnimation iAnimation;
        private SOLVIZA.Windows.Forms.ucLabel lblDate;
        private SOLVIZA.Windows.Forms.ucLabel lblTime;
    }
}
