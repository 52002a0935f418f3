/*
 * Shows the progress of a slope output: a cycle counter such as "3/10", an up or down arrow for
 * the current slope stage, and two buttons that pause or resume and stop the slope through the
 * channel's OutputManagerWithSlope. The buttons are parented to the host form rather than to this
 * control, so the isVisible setter hides all three together. Status and output-type events update
 * the fields that OnPaint reads, after marshalling to the UI thread. RegisterEvent is the single
 * place that attaches and detaches handlers, and it is re-run whenever the active channel is
 * replaced.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.Resources;
using SOLVIZA.Module.Base;
using System.Drawing.Imaging;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using SOLVIZA.Module.Output;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.BaseChannels;

namespace SOLVIZA.UI.Base
{
    public class ucSlopeInfo : ucBaseControl
    {
        /// <summary>
        /// 图片与文本的间距
        /// </summary>
        const int Right_Padding = 5;

        #region Image
        /// <summary>
        /// Loaded once and shared by all instances; OnPaint checks the slope and arrow images for
        /// null before drawing them.
        /// </summary>
        static readonly Image _SlopeImage = ImagesManager.AutoControlPanel.Slope;
        static readonly Image _UpArrow = ImagesManager.AutoControlPanel.UpArrow;
        static readonly Image _DownArrow = ImagesManager.AutoControlPanel.DownArrow;
        #endregion

        private bool isTemperature;
        /// <summary>
        /// Null at design time; RegisterEvent checks the same design-time flag before touching it.
        /// </summary>
        private ElectricityS electricity = XmasCE.OS.Utility.IsDesignTime ? null : ElectricityS.Entity;
        /// <summary>
        /// Reset to 0 on every status report and set to 1 only when a stage 2 or 3 report shows
        /// cycleCount at or past a non-zero CycleTime, so it marks the final cycle; pausing then
        /// clears the arrow.
        /// </summary>
        private int count = 0;
        private string _RepeatText = string.Empty;
        /// <summary>
        /// Arrow to paint: -1 none, 0 up arrow (stages 0 and 1), 1 down arrow (stages 2 and 3).
        /// </summary>
        private int _ProcessStatus = -1;
        private ucButton btnBreak = new ucButton();
        private ucButton btnPause = new ucButton();


        /// <summary>
        /// Write-only; the two buttons live on the host form, so they must be shown or hidden
        /// explicitly along with this control.
        /// </summary>
        public bool isVisible
        {
            set
            {
                this.btnPause.Visible = this.btnBreak.Visible = this.Visible = (value);
            }
        }

        private BaseChannel _currentChannel;
        private OutputManagerWithSlope slopeOutputManager;
        private ucUserControl sourceForm;
        /// <summary>
        /// The source channel whose slope status handler is attached, so it is detached from that
        /// channel after ElectricityS has moved to another one.
        /// </summary>
        private SOLVIZA.Module.ElectricS.Channels.ElectricSChannel slopeChannel;
        #region ----------------- 构造及析构 -----------------

        /// <summary>
        /// The output manager is null when the channel's manager is not an OutputManagerWithSlope;
        /// the buttons then do nothing and status reports show "---/---".
        /// </summary>
        public ucSlopeInfo(BaseChannel currentChannel, ucUserControl sourceForm)
        {
            InitializeComponent();
            this.BackColor = ThemesManager.Theme.BackColor;
            _currentChannel = currentChannel;
            slopeOutputManager = (currentChannel as IOutputable).OutputManagerEntity as OutputManagerWithSlope;
            this.sourceForm = sourceForm;
            RegisterEvent(true);
            Init(sourceForm);
        }

        /// <summary>
        /// Button locations are in the host form's coordinates because it becomes their parent.
        /// Tapped handlers are removed before being added, so a repeated call leaves one
        /// subscription each.
        /// </summary>
        private void Init(ucUserControl sourseForm)
        {
            this.btnPause.Size = new Size(100, 55);
            this.btnBreak.Size = new Size(48,48);
            this.btnBreak.Location = new Point(420,15);
            this.btnPause.Location = new Point(370,273);
            this.btnBreak.Image = ImagesManager.General.Back_48;
            this.btnBreak.ActiveImage = ImagesManager.General.Back_Active_48;
            this.btnPause.Image = ImagesManager.BottomWhiteButton.Pause;
            this.btnPause.BackColor = ThemesManager.Theme.ButtonBackColor;
            this.btnPause.ActivedBackColor = ThemesManager.Theme.ActiveButtonColor;
            this.btnPause.Round = true;
            this.btnBreak.Parent = sourseForm;
            this.btnPause.Parent = sourseForm;
            this.btnBreak.Tapped -= new EventHandler(btnBreak_Tapped);
            this.btnPause.Tapped -= new EventHandler(btnPause_Tapped);
            this.btnBreak.Tapped += new EventHandler(btnBreak_Tapped);
            this.btnPause.Tapped += new EventHandler(btnPause_Tapped);
            this.btnBreak.Visible = this.btnPause.Visible = true;
        }

        #endregion

        /// <summary>
        /// Acts as a toggle on the manager's current output type: SlopeRun pauses, SlopePause
        /// continues, any other type is ignored. The button image is swapped later by
        /// Entity_OnChannelOutputTypeChanged, not here; a refused request plays the error sound.
        /// </summary>
        private void btnPause_Tapped(object sender, EventArgs e)
        {
            if (this.slopeOutputManager == null) { return; }
            if (this.slopeOutputManager.Type == OutputType.SlopeRun)
            {
                if (!slopeOutputManager.PauseSlope())
                {
                    Core.Sound.Error();
                }
            }
            else if (this.slopeOutputManager.Type == OutputType.SlopePause)
            {
                if (!slopeOutputManager.ContinueSlope())
                {
                    Core.Sound.Error();
                }
            }
        }

        /// <summary>
        /// Nothing happens without a slope output manager; a false return from StopSlope plays the
        /// error sound.
        /// </summary>
        private void btnBreak_Tapped(object sender, EventArgs e)
        {
            if (slopeOutputManager != null && !slopeOutputManager.StopSlope())
            {
                Core.Sound.Error();
            }
        }


        /// <summary>
        /// Always detaches every handler first, so calling it with true leaves one subscription per
        /// event however often it runs, and calling it with false leaves none. The
        /// CurrentOutputModule handlers are removed from whatever _currentChannel holds at that
        /// moment, which is why the channel-switch handlers call this before replacing that field.
        /// With true, a CurrentOutputModule channel supplies its own output-type event; any other
        /// channel relies on the one raised by ElectricityS.
        /// </summary>
        void RegisterEvent(bool isRegister)
        {
            if (!XmasCE.OS.Utility.IsDesignTime)
            {
                electricity.CurrentChannel.OnSlopeStatusChanged -= new OnSlopeStatusChangedEventHandler(CurrentChannel_OnSlopeStatusChanged);
                if (slopeChannel != null)
                    slopeChannel.OnSlopeStatusChanged -= new OnSlopeStatusChangedEventHandler(CurrentChannel_OnSlopeStatusChanged);
                ElectricityS.Entity.OnChannelOutputTypeChanged -= new OnChannelOutputTypeChangedEventHandler(Entity_OnChannelOutputTypeChanged);
                if (_currentChannel is SOLVIZA.Module.CurrentOutput.CurrentOutputModule)
                {
                    (_currentChannel as SOLVIZA.Module.CurrentOutput.CurrentOutputModule).OnChannelOutputTypeChanged -= new SOLVIZA.Module.CurrentOutput.OnCurrentOutputOutputTypeChangedEventHandler(ucSlopeInfo_OnChannelOutputTypeChanged);
                    (_currentChannel as SOLVIZA.Module.CurrentOutput.CurrentOutputModule).OnSlopeStatusChanged -= new OnSlopeStatusChangedEventHandler(CurrentChannel_OnSlopeStatusChanged);
                }
                ChannelManager.Entity.OnEXTASChanged -= new OnEXTASChangedEventHandler(Entity_OnEXTASChanged);
                ChannelManager.Entity.OnEXTBSChanged -= new OnEXTBSChangedEventHandler(Entity_OnEXTBSChanged);
                ElectricityS.Entity.OnChannelChanged -= new OnChannelChangedEventHandler(Entity_OnChannelChanged);
                ElectricityS.Entity.OnChannelChanged -= new OnChannelChangedEventHandler(Entity_OnChannelChanged);
                if (isRegister)
                {
                    electricity.CurrentChannel.OnSlopeStatusChanged -= new OnSlopeStatusChangedEventHandler(CurrentChannel_OnSlopeStatusChanged);
                    electricity.CurrentChannel.OnSlopeStatusChanged += new OnSlopeStatusChangedEventHandler(CurrentChannel_OnSlopeStatusChanged);
                    slopeChannel = electricity.CurrentChannel;
                    ElectricityS.Entity.OnChannelChanged += new OnChannelChangedEventHandler(Entity_OnChannelChanged);
                    ChannelManager.Entity.OnEXTASChanged += new OnEXTASChangedEventHandler(Entity_OnEXTASChanged);
                    ChannelManager.Entity.OnEXTBSChanged += new OnEXTBSChangedEventHandler(Entity_OnEXTBSChanged);
                    if (_currentChannel is SOLVIZA.Module.CurrentOutput.CurrentOutputModule)
                    {
                        (_currentChannel as SOLVIZA.Module.CurrentOutput.CurrentOutputModule).OnChannelOutputTypeChanged += new SOLVIZA.Module.CurrentOutput.OnCurrentOutputOutputTypeChangedEventHandler(ucSlopeInfo_OnChannelOutputTypeChanged);
                        (_currentChannel as SOLVIZA.Module.CurrentOutput.CurrentOutputModule).OnSlopeStatusChanged += new OnSlopeStatusChangedEventHandler(CurrentChannel_OnSlopeStatusChanged);
                    }
                    else
                    { ElectricityS.Entity.OnChannelOutputTypeChanged += new OnChannelOutputTypeChangedEventHandler(Entity_OnChannelOutputTypeChanged); }
                }
            }
        }

        /// <summary>
        /// Detach from the old channel, switch to the new one, reattach. The channel is read as a
        /// CurrentOutputModule to obtain its slope output manager.
        /// </summary>
        void Entity_OnEXTBSChanged(BaseChannel channel)
        {
            RegisterEvent(false);
            this._currentChannel = channel;
            this.slopeOutputManager = ((channel as SOLVIZA.Module.CurrentOutput.CurrentOutputModule).OutputManagerEntity as OutputManagerWithSlope);
            RegisterEvent(true);
        }

        /// <summary>
        /// Same sequence as Entity_OnEXTBSChanged, for the OnEXTASChanged event.
        /// </summary>
        void Entity_OnEXTASChanged(BaseChannel channel)
        {
            RegisterEvent(false);
            this._currentChannel = channel;
            this.slopeOutputManager = ((channel as SOLVIZA.Module.CurrentOutput.CurrentOutputModule).OutputManagerEntity as OutputManagerWithSlope);
            RegisterEvent(true);
        }



        /// <summary>
        /// Adapts the CurrentOutputModule's one-argument event to the shared handler, which ignores
        /// its ElectricityS argument, so null is passed.
        /// </summary>
        void ucSlopeInfo_OnChannelOutputTypeChanged(OutputType outputType)
        {
            Entity_OnChannelOutputTypeChanged(null, outputType);
        }


        /// <summary>
        /// Follows ElectricityS to its new current channel; RegisterEvent(true) then also hooks
        /// that channel's slope status event.
        /// </summary>
        void Entity_OnChannelChanged(ElectricityS electricity)
        {
            RegisterEvent(false);
            this._currentChannel = electricity.CurrentChannel;
            this.slopeOutputManager = electricity.CurrentChannel.OutputManagerEntity as OutputManagerWithSlope;
            RegisterEvent(true);
        }
        /// <summary>
        /// 设备输出模式有变化 显示或隐藏
        /// </summary>
        void Entity_OnChannelOutputTypeChanged(ElectricityS electricity, OutputType outputType)
        {
            // The second delegate given to UIThread detaches all handlers through
            // RegisterEvent(false).
            XmasCE.OS.UIHelper.UIThread(this, () =>
            {
                switch (outputType)
                {
                    // In pause the button shows the Run image so it offers resuming; if the last
                    // report marked the final cycle, the arrow is cleared as well.
                    case OutputType.SlopePause:    //暂停斜坡
                        this.btnPause.Image = ImagesManager.BottomWhiteButton.Run;
                        if (count > 0)
                        {
                            _ProcessStatus = -1;
                            this.Refresh();
                        }
                        break;
                    case OutputType.SlopeRun:    //继续斜坡
                        this.btnPause.Image = ImagesManager.BottomWhiteButton.Pause;
                        break;
                    // Any non-slope output type hides the control and both buttons, unless the
                    // control is already disposed.
                    default:
                        if (!this.IsDisposed) { this.isVisible = false; }
                        break;
                }
            }, () =>
            {
                RegisterEvent(false);
            });
        }

        /// <summary>
        /// Turns a device slope report into the counter text and arrow state, then repaints; the
        /// second delegate detaches all handlers.
        /// </summary>
        void CurrentChannel_OnSlopeStatusChanged(FunctionType funcType, SourceType outputType, byte slopeStage, byte slopeState, uint cycleCount)
        {
            XmasCE.OS.UIHelper.UIThread(this, () =>
            {
                if (slopeOutputManager != null)
                {
                    SlopeConfig config = _currentChannel.ChannelSettings.SlopeConfig;
                    if (config != null)
                    {
                        count = 0;
                        // Stages outside 0 to 3 leave the arrow state unchanged but still update
                        // the counter text.
                        switch (slopeStage)
                        {
                            case 0: _ProcessStatus = 0; break;
                            case 1: _ProcessStatus = 0; break;
                            case 2:
                            case 3:
                                this._ProcessStatus = 1;
                                // A CycleTime of 0 never marks a final cycle, since the comparison
                                // is skipped.
                                if (config.CycleTime != 0 && cycleCount >= config.CycleTime)
                                    count++;
                                break;
                        }
                        // Example: cycleCount 3 with CycleTime 10 gives "3/10"; CycleTime 0, or
                        // int.MaxValue and above, gives "3/∞".
                        _RepeatText = string.Format("{0}/{1}", cycleCount.ToString(), config.CycleTime < int.MaxValue && config.CycleTime != 0 ? config.CycleTime.ToString() : "∞");
                        this.Refresh();
                    }
                }
                else
                {
                    // Without a slope output manager the counter shows placeholders and no arrow
                    // is drawn.
                    _RepeatText = "---/---";
                    _ProcessStatus = -1;
                    this.Refresh();
                }
            }, () =>
            {
                RegisterEvent(false);
            });
        }

        #region paint

        /// <summary>
        /// Repaints only when the value actually changes.
        /// </summary>
        public bool ShowSlopImage { get { return _ShowSlopImage; } set { if (_ShowSlopImage != value) { _ShowSlopImage = value; this.Refresh(); } } }
        
        private bool _ShowSlopImage = true;


        /// <summary>
        /// Renders into an off-screen bitmap and copies it in one DrawImage call; together with the
        /// empty OnPaintBackground this avoids flicker. The slope image sits at the left edge,
        /// vertically centred, and the counter text fills the space up to an arrow slot
        /// Right_Padding pixels in from the right edge.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Bitmap tempImage = new Bitmap(Width, Height);    // 双缓冲
            Graphics g = Graphics.FromImage(tempImage);

            g.Clear(ThemesManager.Theme.FormBackColor);
            int txtX = 0;
            if (ShowSlopImage)
            {
                if (_SlopeImage != null)
                {
                    // 绘制 斜坡 图片
                    GraphicsHelper.DrawImageWithDefaultColorKey(g, _SlopeImage,
                        new Rectangle(0, (Height - _SlopeImage.Height) / 2, _SlopeImage.Width, _SlopeImage.Height));
                    txtX = _SlopeImage.Width;
                }
            }
            // Example: Width 200, slope image 40 wide, up arrow 30 wide: the text box starts at x
            // 40 with width 200 - 30 - 40 - 5 = 125, and the arrow starts at x 165. The slot width
            // always comes from the up arrow, even when the down arrow or no arrow is drawn.
            if (!string.IsNullOrEmpty(_RepeatText))
            {
                //绘制 斜坡重复次数
                GraphicsHelper.DrawString(
                    g, _RepeatText,
                    this.Font, Color.FromArgb(0, 182, 63),
                    new Rectangle(txtX, 0, Width - _UpArrow.Width - txtX - Right_Padding, Height),
                    Alignment.MiddleCenter, true);
            }
            switch (_ProcessStatus)
            {
                case 0:
                    if (_UpArrow != null)
                    {
                        GraphicsHelper.DrawImageWithDefaultColorKey(g, _UpArrow,
                            new Rectangle(Width - _UpArrow.Width - Right_Padding, (Height - _UpArrow.Height) / 2, _UpArrow.Width, _UpArrow.Height));
                    }
                    break;
                case 1:
                    if (_DownArrow != null)
                    {
                        GraphicsHelper.DrawImageWithDefaultColorKey(g, _DownArrow,
                            new Rectangle(Width - _DownArrow.Width - Right_Padding, (Height - _DownArrow.Height) / 2, _DownArrow.Width, _DownArrow.Height));
                    }
                    break;
            }

            e.Graphics.DrawImage(tempImage, 0, 0);
            tempImage.Dispose();
            g.Dispose();
        }


        /// <summary>
        /// Left empty because OnPaint covers the whole client area, so erasing it first would only
        /// cause flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        #endregion

        #region ----------------- 释放函数 -----------------

        /// <summary>
        /// Handlers are detached whatever the disposing flag is, so channel and ElectricityS events
        /// no longer call into a disposed control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            RegisterEvent(false);
            base.Dispose(disposing);
        }

        #endregion

        #region Windows 窗体设计器生成的代码
        static readonly Color _Button_BackBolor = ThemesManager.Theme.MainFormControlButtonBackClr;

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion


    }
}
