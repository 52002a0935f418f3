/*
 * Shows the progress of an automatic stepping run on a channel's output manager and gives the user
 * four buttons to control it. The control paints the current process position, the repeat count
 * and a direction arrow. Its break, previous, next and pause/run buttons are placed on the owning
 * form rather than on this control. The constructor subscribes to the shared ElectricityS instance
 * and to the channel's output manager. Testing-point events update cached text fields and trigger
 * a repaint, and output-type events swap the pause button image or hide everything. When the
 * active channel changes, the subscriptions are torn down and rebuilt for the new channel.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.Module.CurrentOutput;
using SOLVIZA.Core;
using SOLVIZA.Resources;
using XmasCE.OS;
using SOLVIZA.Module.Output;
using SOLVIZA.Module.Testing;
using SOLVIZA.Module.Base;
using SOLVIZA.Module;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Windows.Forms;
using XmasCE.Conversion;

namespace SOLVIZA.UI.Base
{
    public class ucAutoStepInfo : ucBaseControl
    {
        /// <summary>
        /// Gap in pixels between the direction arrow and the right edge, also subtracted from the
        /// text width.
        /// </summary>
        private const int Right_Padding = 5;

        private static readonly Image _startDelayImage = ImagesManager.AutoControlPanel.StartDelay;
        private static readonly Image _AutoStepImage = ImagesManager.AutoControlPanel.AutoStep;
        private static readonly Image _UpArrow = ImagesManager.AutoControlPanel.UpArrow;
        private static readonly Image _DownArrow = ImagesManager.AutoControlPanel.DownArrow;
        private static readonly Color _LineColor = Color.FromArgb(84, 139, 212);
        
        private static readonly Color _Button_BackBolor = ThemesManager.Theme.MainFormControlButtonBackClr;

        BaseChannel currentChannel;
        ucUserControl sourceForm;
        /// <summary>
        /// Null at design time; RegisterEvent checks Utility.IsDesignTime before touching it.
        /// </summary>
        private ElectricityS electricity = Utility.IsDesignTime ? null : ElectricityS.Entity;

        ucButton btnBreak = new ucButton();
        ucButton btnPre = new ucButton();
        ucButton btnNext = new ucButton();
        ucButton btnPause = new ucButton();

        /// <summary>
        /// Copied from TestingPoint.IsLastInProcess; when the type then becomes AutoSteping, the
        /// arrow is cleared.
        /// </summary>
        private bool islastInProcess = false;
        private TestingPoint _currentTestPoint = null;
        /// <summary>
        /// Assigned from the channel's OutputManagerEntity in RegisterEvent; while null, every
        /// button tap except break's hiding does nothing.
        /// </summary>
        private OutputManager _outputManager = null;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Refreshes only when the value actually changes, so setting the same value costs no
        /// repaint.
        /// </summary>
        public bool ShowStepImage
        {
            get
            {
                return _ShowStepImage;
            }
            set
            {
                if (_ShowStepImage != value)
                {
                    _ShowStepImage = value;
                    Refresh();
                }
            }
        }

        string _RepeatText = string.Empty;
        string _PointText = string.Empty;
        /// <summary>
        /// -1 draws no arrow, 0 draws the up arrow and 1 draws the down arrow (see the switch in
        /// OnPaint).
        /// </summary>
        int _ProcessStatus = -1;
        bool isTemperatureChannel = false;

        /// <summary>
        /// Write-only; the buttons are parented to the source form, so they do not follow this
        /// control's Visible and must be set alongside it.
        /// </summary>
        public bool isVisible
        {
            set
            {
                btnPause.Visible = btnNext.Visible = btnPre.Visible = btnBreak.Visible = this.Visible=value;
            }
        }

        private bool _ShowStepImage = true;

        /// <summary>
        /// RegisterEvent must run before RegisterAutoStepEvent because it is what assigns
        /// _outputManager; reversed, the auto-step hook would see null and attach nothing.
        /// </summary>
        public ucAutoStepInfo(BaseChannel currentChannel, ucUserControl SourceForm)
        {
            InitializeComponent();
            this.BackColor = SOLVIZA.Resources.ThemesManager.Theme.BackColor;
            this.Size = new Size(100, 50);
            this.Font = new Font("Arial", 14);
            this.currentChannel = currentChannel;
            sourceForm = SourceForm;
            RegisterEvent(true);
            RegisterAutoStepEvent(true);
            Init(SourceForm);
        }

        void Init(ucUserControl SourceForm)
        {
            // Pre, next and pause share one 100x55 size and sit side by side 110 px apart; break
            // is a 48x48 icon placed near the top.
            Size btnStartSize =btnPause.Size= btnPre.Size = btnNext.Size = new Size(100, 55);
            btnBreak.Size = new Size(48, 48);
            btnPre.Location = new Point(150, 273);
            btnNext.Location = new Point(260, 273);
            btnPause.Location = new Point(370, 273);
            btnBreak.Location = new Point(420, 15);

     
            btnBreak.Image= ImagesManager.General.Back_48;
            btnBreak.ActiveImage = ImagesManager.General.Back_Active_48;
            btnPre.Image = SOLVIZA.Resources.ImagesManager.BottomWhiteButton.PrevStep;
            btnNext.Image = SOLVIZA.Resources.ImagesManager.BottomWhiteButton.NextStep;
            btnPause.Image = SOLVIZA.Resources.ImagesManager.BottomWhiteButton.Pause;

            btnBreak.Tag = 0;
            btnPre.Tag = 1;
            btnNext.Tag = 2;
            btnPause.Tag = 3;
            // Coordinates above are therefore in the source form's client space, not this
            // control's.
            btnBreak.Parent = SourceForm;
            btnPre.Parent = SourceForm;
            btnNext.Parent = SourceForm;
            btnPause.Parent = SourceForm;

            btnBreak.Tapped += new EventHandler(btnBreak_Tapped);
            btnPre.Tapped += new EventHandler(btnPre_Tapped);
            btnNext.Tapped += new EventHandler(btnNext_Tapped);
            btnPause.Tapped += new EventHandler(btnPause_Tapped);
            btnBreak.Visible = btnPre.Visible = btnNext.Visible = btnPause.Visible= true;


            btnNext.BackColor = btnPre.BackColor = btnPause.BackColor = SOLVIZA.Resources.ThemesManager.Theme.ButtonBackColor;
            btnNext.ActivedBackColor = btnPre.ActivedBackColor = btnPause.ActivedBackColor 
                = SOLVIZA.Resources.ThemesManager.Theme.ButtonActivedBackClr;
            btnNext.Round = btnPre.Round = btnPause.Round = true;
        }

        /// <summary>
        /// The button toggles: in AutoStepingNoOut a tap pauses, in AutoSteping a tap continues,
        /// and any other type is ignored. A refused request plays the error sound.
        /// </summary>
        void btnPause_Tapped(object sender, EventArgs e)
        {
            ucToolButton btn = sender as ucToolButton;
            if (_outputManager != null)
            {
                if (_outputManager.Type == OutputType.AutoStepingNoOut)
                {
                    if(!_outputManager.PauseAutoStep())
                        Sound.Error();
                }
                else if (_outputManager.Type == OutputType.AutoSteping)
                {
                    if (!_outputManager.ContinueAutoStep())
                        Sound.Error();
                }
            }
        }

        /// <summary>
        /// A false return from the output manager means the move was refused and is reported only
        /// by the error sound.
        /// </summary>
        void btnNext_Tapped(object sender, EventArgs e)
        {
            if (_outputManager != null)
            {
                if (!_outputManager.AutoStepMoveToNext())
                    Sound.Error();
            }
        }

        void btnPre_Tapped(object sender, EventArgs e)
        {
            if (_outputManager != null)
            {
                if (!_outputManager.AutoStepMoveToPrevious())
                    Sound.Error();
            }
        }

        /// <summary>
        /// Stops auto stepping, then stops the channel's output, and sounds an error if either the
        /// stop fails or the channel still reports it has not exited auto step. The control is
        /// hidden even when there is no output manager. Only this.Visible is set here; the buttons
        /// are hidden by the default branch of _outputManager_OnOutputTypeChanged.
        /// </summary>
        void btnBreak_Tapped(object sender, EventArgs e)
        {
            if (_outputManager != null)
            {
                if(!_outputManager.StopAutoStep())
                    Sound.Error();
                (currentChannel as IOutputable).StopOutput();
                if (!(currentChannel as IOutputable).IsExitAutoStep)
                    Sound.Error();

            }
            this.Visible = false;
        }
        /// <summary>
        /// Always removes the handlers first, so repeated calls with true never subscribe twice.
        /// With false, _outputManager keeps its old value, which lets RegisterAutoStepEvent(false)
        /// still reach the old manager. The current channel is expected to implement IOutputable.
        /// </summary>
        void RegisterEvent(bool isRegister)
        {
            if (!Utility.IsDesignTime)
            {
                electricity.OnChannelChanged -= new OnChannelChangedEventHandler(electricity_OnChannelChanged);
                electricity.OnChannelOutputTypeChanged -= new OnChannelOutputTypeChangedEventHandler(electricity_OnChannelOutputTypeChanged);
                if (currentChannel is CurrentOutputModule)
                {
                    (currentChannel as CurrentOutputModule).OnChannelOutputTypeChanged -= new OnCurrentOutputOutputTypeChangedEventHandler(ucAutoStepInfo_OnChannelOutputTypeChanged);
                }
                if (isRegister)
                {
                    electricity.OnChannelChanged += new OnChannelChangedEventHandler(electricity_OnChannelChanged);
                    electricity.OnChannelOutputTypeChanged += new OnChannelOutputTypeChangedEventHandler(electricity_OnChannelOutputTypeChanged);
                    _outputManager = (currentChannel as IOutputable).OutputManagerEntity;
                    if (currentChannel is CurrentOutputModule)
                    {
                        (currentChannel as CurrentOutputModule).OnChannelOutputTypeChanged += new OnCurrentOutputOutputTypeChangedEventHandler(ucAutoStepInfo_OnChannelOutputTypeChanged);
                    }
                    if (isTemperatureChannel)
                    {
                    }
                    else
                    {
                    }
                }
            }
        }

        /// <summary>
        /// The CurrentOutputModule event carries only the new type, so the previous type is read
        /// from the output manager.
        /// </summary>
        void ucAutoStepInfo_OnChannelOutputTypeChanged(OutputType outputType)
        {
            _outputManager_OnOutputTypeChanged(null, outputType, _outputManager.PreType);
        }

        /// <summary>
        /// Ignores the event's outputType and reads both the current and the previous type from
        /// this control's output manager.
        /// </summary>
        void electricity_OnChannelOutputTypeChanged(ElectricityS electricity, OutputType outputType)
        {
            _outputManager_OnOutputTypeChanged(electricity.CurrentChannel, _outputManager.Type, _outputManager.PreType);
        }

        /// <summary>
        /// Order matters: auto-step handlers are removed while _outputManager still points at the
        /// old channel's manager. RegisterEvent(true) then replaces it, and only after that are
        /// they attached to the new one.
        /// </summary>
        void electricity_OnChannelChanged(ElectricityS electricity)
        {
            RegisterAutoStepEvent(false);
            RegisterEvent(false);
            currentChannel = electricity.CurrentChannel;
            RegisterEvent(true);
            RegisterAutoStepEvent(true);
        }

        void electricity_OnSourceChannelOutputTypeChanged(ElectricityS electricity, OutputType type, OutputType preType)
        {
            _outputManager_OnOutputTypeChanged(electricity.CurrentChannel, type, preType);
        }
        /// <summary>
        /// Removing before adding keeps a single subscription however often this runs. The
        /// immediate call with RunningTestingPoint fills the display without waiting for the next
        /// change. If AutoTestMethod is null nothing is attached; a later switch to an
        /// auto-stepping type calls this again.
        /// </summary>
        void RegisterAutoStepEvent(bool isRegister)
        {
            if (_outputManager != null)
            {
                if (isRegister)
                {
                    if (_outputManager.AutoTestMethod != null)
                    {
                        _outputManager.AutoTestMethod.OnTestingPointChanged -= new SimpleAutoTestMethod.OnTestingPointChangedEventHandler(AutoTestMethod_OnTestingPointChanged);
                        _outputManager.AutoTestMethod.OnTestingPointChanged += new SimpleAutoTestMethod.OnTestingPointChangedEventHandler(AutoTestMethod_OnTestingPointChanged);
                        AutoTestMethod_OnTestingPointChanged(_outputManager.AutoTestMethod, _outputManager.AutoTestMethod.RunningTestingPoint);
                    }
               
                }
                else
                {
                    if (_outputManager.AutoTestMethod != null)
                    {
                        _outputManager.AutoTestMethod.OnTestingPointChanged -= new SimpleAutoTestMethod.OnTestingPointChangedEventHandler(AutoTestMethod_OnTestingPointChanged);
                    }
                }
            }
        }

        /// <summary>
        /// The switch runs through UIHelper.UIThread so the buttons and repaint are touched from
        /// the UI thread; the second delegate drops the channel subscriptions instead.
        /// </summary>
        void _outputManager_OnOutputTypeChanged(IOutputable channel, OutputType currentType, OutputType preType)
        {
            UIHelper.UIThread(this, () =>
            {
                switch (currentType)
                {
                    // In this state a tap pauses, so the button shows the Pause image.
                    case OutputType.AutoStepingNoOut:
                        RegisterAutoStepEvent(true);
                        btnPause.Image = ImagesManager.BottomWhiteButton.Pause;
                        break;
                    case OutputType.AutoSteping:
                        {
                            
                            RegisterAutoStepEvent(true);
                            // In this state a tap continues, so the button shows the Run image.
                            btnPause.Image = ImagesManager.BottomWhiteButton.Run;
                            if (islastInProcess)
                            {
                                _ProcessStatus = -1;
                                this.Refresh();
                            }
                            break;
                        }
                    default:
                        {
                            // Any other output type ends the auto-step display; the IsDisposed
                            // check avoids setting Visible on a disposed control.
                            if(!this.IsDisposed)
                                isVisible = false;
                            RegisterAutoStepEvent(false);
                        }
                        break;
                }
            }, () =>
            {
                RegisterEvent(false);
            });

        }
        void AutoTestMethod_OnTestingPointChanged(SimpleAutoTestMethod testMethod, TestingPoint testingPoint)
        {
            UIHelper.UIThread(this, () =>
            {
                if (testingPoint != null && _outputManager!=null)
                {
                    _currentTestPoint = testingPoint;
                    // Shows the one-based repeat over the total. For example, RepeatIndex 0 of 5
                    // gives "1/5", RepeatIndex 120 gives "99+/5", and Repeats equal to
                    // int.MaxValue gives "1/∞".
                    _RepeatText = string.Format("{0}/{1}", testingPoint.RepeatIndex + 1 > 99 ? "99+" : (testingPoint.RepeatIndex + 1).ToString(),testingPoint.Repeats>=int.MaxValue?"∞":testingPoint.Repeats.ToString());
                    // One-based process position, e.g. ProcessIndex 2 with ProcessCount 10 gives
                    // "3/10".
                    _PointText = string.Format("{0}/{1}", (testingPoint.ProcessIndex + 1).ToString(), testingPoint.ProcessCount.ToString());
                    // An up process selects the up arrow (0); any other selects the down arrow
                    // (1).
                    this._ProcessStatus = testingPoint.IsUpProcess ? 0 : 1;
                    this.islastInProcess = testingPoint.IsLastInProcess;
                    this.Refresh();
                }
            }, () =>
            {
                this.RegisterAutoStepEvent(false);
            });
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Everything is drawn into an off-screen bitmap and copied once at the end; with
            // OnPaintBackground empty, the control is never erased to a blank state between
            // frames.
            Bitmap bitmap = new Bitmap(Width, Height);
            Graphics g = Graphics.FromImage(bitmap);
            g.Clear(ThemesManager.Theme.FormBackColor);
            int startPoint = 0;
            // When the step image is drawn, startPoint moves the line and text right by its width.
            if (ShowStepImage && _AutoStepImage != null)
            {
                GraphicsHelper.DrawImageWithDefaultColorKey(g, _AutoStepImage, new Rectangle(0, (Height - _AutoStepImage.Height) / 2, _AutoStepImage.Width, _AutoStepImage.Height));
                startPoint = _AutoStepImage.Width;
            }
            // ProcessIndex -1 with RepeatIndex 0 is treated as the start delay. The delay image is
            // drawn at x=40 using the step image's dimensions, and no text or arrow is painted.
            if (_currentTestPoint != null && _currentTestPoint.ProcessIndex == -1 && _currentTestPoint.RepeatIndex == 0)
            {
                GraphicsHelper.DrawImageWithDefaultColorKey(g, _startDelayImage, new Rectangle(40, (Height - _AutoStepImage.Height) / 2, _AutoStepImage.Width, _AutoStepImage.Height));
                startPoint = _AutoStepImage.Width;
            }
            else
            {
                Pen pen_Line = new Pen(_LineColor, 1f);
                // The mid-height line splits the control into the point text above and the repeat
                // text below.
                GraphicsHelper.DrawHLine(g, pen_Line, startPoint + 2, Width - 3, Height / 2);
                pen_Line.Dispose();
                if (!string.IsNullOrEmpty(_PointText))
                {
                    // Text width leaves room for the arrow and padding, e.g. Width 100, arrow 20,
                    // startPoint 30 gives 100-20-30-5 = 45.
                    GraphicsHelper.DrawString(g, _PointText, this.Font, ThemesManager.Theme.LabelBoxValueTextForeClr,
                        new Rectangle(startPoint, 0, this.Width- _UpArrow.Width - startPoint - Right_Padding, this.Height / 2),
                        Alignment.VCenter_Left, true, true);
                }

                if (!string.IsNullOrEmpty(_RepeatText))
                {
                    // The repeat count uses a fixed green rather than a theme colour.
                    GraphicsHelper.DrawString(g, _RepeatText, this.Font, Color.FromArgb(0, 182, 63),
                        new Rectangle(startPoint, this.Height / 2, this.Width - _UpArrow.Width - startPoint - Right_Padding, this.Height / 2),
                        Alignment.VCenter_Left, true);
                }


                switch (_ProcessStatus)
                {
                    case 0:
                        if (_UpArrow != null)
                        {
                            // The arrow is right-aligned and vertically centred within the upper
                            // half only.
                            GraphicsHelper.DrawImageWithDefaultColorKey(g, _UpArrow, new Rectangle(Width - _UpArrow.Width - Right_Padding,
                               (this.Height / 2 - _UpArrow.Height) / 2, _UpArrow.Width, _UpArrow.Height));
                        }
                        break;
                    case 1:
                        if (_DownArrow != null)
                        {
                            GraphicsHelper.DrawImageWithDefaultColorKey(g, _DownArrow, new Rectangle(Width - _DownArrow.Width - Right_Padding,
                             (this.Height / 2 - _DownArrow.Height) / 2, _DownArrow.Width, _DownArrow.Height));
                        }
                        break;
                }
            }
            // The finished frame is copied to the screen in one call; the bitmap and Graphics are
            // created per paint and released right after.
            e.Graphics.DrawImage(bitmap, 0, 0);
            bitmap.Dispose();
            g.Dispose();
        }


        /// <summary>
        /// Left empty because OnPaint covers the whole client area.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {

        }

        /// <summary>
        /// Event handlers are removed before the buttons are disposed, so no handler can run
        /// against a disposed control. The buttons belong to the source form's control tree, so
        /// they are disposed here explicitly.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            if (disposing)
            {
                // Auto-step handlers go first, while _outputManager still refers to the manager
                // they were attached to.
                RegisterAutoStepEvent(false);
                RegisterEvent(false);
                btnBreak.Dispose();
                btnPre.Dispose();
                btnNext.Dispose();
                btnPause.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only creates the empty components container that Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
