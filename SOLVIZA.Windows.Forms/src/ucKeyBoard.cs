/*
 * Shows a candidate bar for an IME reached through IMECore. One static IME context is created on a
 * background thread by the static constructor and shared by every instance. Keys arrive through
 * TempChar and are fed to that context, and the candidate strings it returns are laid out into
 * rows of Candidate rectangles. The rows are drawn into an off-screen Frame bitmap, which OnPaint
 * copies below a 30-pixel input strip holding the composed text and the expand and close buttons.
 * Touch presses pick candidates or buttons and drag the expanded list, and ProcessKeyUp moves a
 * selection over them. Chosen text and passed-through keys leave through OnCandidateClick, after
 * which the context is reset and the control hidden.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Security;
using System.Threading;
using SOLVIZA.Windows.Forms;
using XmasCE.OS;
using SOLVIZA.Resources;
using System.Runtime.InteropServices;
using System.Runtime;
using System.Runtime.CompilerServices;
using SOLVIZA.Windows.Forms.Keyboard;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using Graphics = System.Drawing.Graphics;
using Image = System.Drawing.Image;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;
using SizeF = System.Drawing.SizeF;
using Bitmap = System.Drawing.Bitmap;
using Brush = System.Drawing.Brush;
using SolidBrush = System.Drawing.SolidBrush;
using Pen = System.Drawing.Pen;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// Collapsed height is 70, the 30-pixel input strip plus one 40-pixel row; expanded, the
    /// control grows to the bottom of an 800-pixel-high screen.
    /// </summary>
    public class ucCondidate : ucBaseControl
    {
        #region static variables
        /// <summary>
        /// IME handle shared by all instances. It is IntPtr.Zero until the thread started by the
        /// static constructor assigns it, and it stays Zero when StringsManager.IsSimplifiedChinese
        /// is false.
        /// </summary>
        static IntPtr _imeContext;
        #endregion

        #region private variables
        private Image candidate_close = ImagesManager.Control.Candidate_Close;
        private Image candidate_collapse = ImagesManager.Control.Candidate_Collapse;
        private Image candidate_expand = ImagesManager.Control.Candidate_Expand;

        /// <summary>
        /// borderClr draws the line under the input strip, inputClr draws text, and selectClr fills
        /// a pressed button or candidate.
        /// </summary>
        private Color borderClr = ThemesManager.Theme.KeyPadBackColor;
        private Color inputClr = ThemesManager.Theme.HighlightTextClr;
        private Color selectClr = ThemesManager.Theme.ActiveButtonColor;
        private Font candidateFont = new Font("Lucida Sans Unicode", 18f);
        private Font inputFont = new Font("Bitstream Vera Sans Mono", 18f);
        private Candidate activeCandidate = null;   // 鼠标按下的侯选项
        private List<string> candidateStrs = new List<string>();// 侯选词的文字列表
        private List<Candidate> candidates = new List<Candidate>();     // 侯选词列表（根据侯选词的文字属性获得，每项存有文字、坐标、行数等信息）
        /// <summary>
        /// Count as reported by the IME; it may exceed the 100 strings actually read into
        /// candidateStrs.
        /// </summary>
        private int _candidateCount;                       // 侯选词例表中的量
        /// <summary>
        /// These press flags are set in OnMouseDown and checked and cleared in OnMouseUp, so a
        /// button acts only when it is both pressed and released.
        /// </summary>
        private bool _isCloseBtnDown = false;
        private bool _isExpand = false;
        private bool _isExpandBtnDown = false;
        /// <summary>
        /// Backing delegate for OnCandidateClick; it receives committed text or a passed-through
        /// key as a string.
        /// </summary>
        private OnCandidateClickEventHandler _onCandidateClick = null;
        private char _tempChar;                             //临时存储按下的键
        /// <summary>
        /// Point in control coordinates where the Frame bitmap's top-left corner is drawn. Y stays
        /// between Height - Frame.Height and INPUT_HEIGHT, and hit tests subtract it to get frame
        /// coordinates.
        /// </summary>
        private Point frameLocation = new Point(0, INPUT_HEIGHT);                // 矩阵偏移量
        /// <summary>
        /// 当前鼠标按下的位置
        /// </summary>
        private Point startPoint = new Point(0, INPUT_HEIGHT);
        /// <summary>
        /// 是否按下了矩阵
        /// </summary>
        private bool isMouseDown = false;
        /// <summary>
        /// 后备缓存
        /// </summary>
        private Bitmap frame = null;
        #endregion

        #region constants
        /// <summary>
        /// The Size setter forces this width, and GetCandidates wraps rows at 30 pixels less than
        /// it.
        /// </summary>
        const int CANDIDATE_WIDTH = 480;
        const int INPUT_HEIGHT = 30;        //带有输入框的控件的高度
        const int CANDIDATE_HEIGHT = 40;
        const int SCREEN_HEIGHT = 800;      //适用于800*480分辨率
        /// <summary>
        /// Layout unit: every candidate rectangle is a whole multiple of 90 pixels wide.
        /// </summary>
        const int each_candidate_width = 90;
        /// <summary>
        /// The collapsed view shows at most this many row-0 entries, more candidates than this
        /// enables the expand button, and Up/Down step the index by this amount.
        /// </summary>
        const int candidate_count_each_line = 5;        //每行候选项的数量为5
        /// <summary>
        /// At most this many strings are read from the IME, so candidate indices run 0 to 99 and
        /// never reach expandIndex or closeIndex.
        /// </summary>
        const int candidate_count = 100;        //所有候选项可能的最多数值量为100个
        const int btnWidth = 40;      //按钮的宽度为40
        const int margin = 6;             //内边界
        /// <summary>
        /// Composition stops growing once InputText holds this many characters.
        /// </summary>
        const int input_limit = 25;     //输入限制
        #endregion

        #region public member
        #region public event
        /// <summary>
        /// Add and remove are Synchronized, so each locks on the instance while it changes the
        /// delegate.
        /// </summary>
        public event OnCandidateClickEventHandler OnCandidateClick
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _onCandidateClick += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _onCandidateClick -= value;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Width is pinned to CANDIDATE_WIDTH and only the assigned height is kept, e.g. 600x200
        /// becomes 480x200.
        /// </summary>
        new public Size Size 
        {
            get { return base.Size; }
            set { base.Size = new Size(CANDIDATE_WIDTH, value.Height); }
        }

        /// <summary>
        /// Follows the ShouldSerializeXxx pattern the WinForms designer uses to decide whether to
        /// persist Width; it always answers true.
        /// </summary>
        private bool ShouldSerializeWidth()
        {
            return true;
        }

        /// <summary>
        /// 获取整体输入的字符串
        /// </summary>
        public string InputText
        {
            // Queries the IME on every read and converts the returned UTF-16 pointer, so each use
            // of InputText is a separate native call.
            get
            {
                IntPtr ptStr = IMECore.ImeGetComposeString(_imeContext);
                return Marshal.PtrToStringUni(ptStr);
            }
        }

        public Bitmap Frame
        {
            get { return frame; }
            // Replacing the bitmap disposes the old one first, and errors from that Dispose are
            // ignored; assigning null just releases the current bitmap, as Dispose does.
            protected set
            {
                if (frame != null)
                {
                    try
                    {
                        frame.Dispose();
                        frame = null;
                    }
                    catch { }
                }
                frame = value;
            }
        }

        /// <summary>
        /// 按下键盘中说的字母键/等
        /// </summary>
        public char TempChar
        {
            // Sends one key to the IME. Backspace, Enter and Space have their own rules, a to z
            // and 0x7 extend the composition, and any other key is forwarded as text. Every path
            // ends with a repaint.
            set
            {
                _tempChar = value;
                // Backspace
                if (_tempChar == (char)KeyFunctionTypes.Backspace)
                {
                    // With composed input, the IME deletes a character and the list is re-read; if
                    // its input length falls to 0, the reset also hides the control. With nothing
                    // composed, the control hides and the Backspace character itself goes to the
                    // listener.
                    if (!string.IsNullOrEmpty(InputText) && InputText.Length > 0)
                    {
                        // 得到按照候选词后的剩余输入“BackSpace”
                        IMECore.ImeProcessKeyEx(_imeContext, 0, 0, _tempChar);
                        RefreshCandidate();
                        if (IMECore.ImeGetInputStringLength(_imeContext) == 0)
                            ImeResetContext();
                    }
                    else
                    {
                        Visible = false;
                        if (_onCandidateClick != null)
                            _onCandidateClick(_tempChar.ToString());
                    }
                }
                else if (_tempChar == (char)KeyFunctionTypes.Enter)
                {
                    if (_onCandidateClick != null)
                    {
                        // Enter commits the raw composed input with every apostrophe removed, e.g.
                        // "ab'cd" becomes "abcd". The context is reset even when nothing was
                        // composed or no listener is attached.
                        if (!string.IsNullOrEmpty(InputText) && InputText.Length > 0)
                        {
                            _onCandidateClick(InputText.Replace("'", string.Empty));
                        }
                    }
                    ImeResetContext();
                }
                else if (_tempChar == (char)KeyFunctionTypes.Space)         // 如果按下的(字母)键位为空格（按下空格输入了词）
                {
                    // Space commits the first candidate only when there is composed input and at
                    // least one candidate; otherwise a plain space is forwarded and the context is
                    // left untouched.
                    if (!string.IsNullOrEmpty(InputText) && candidates.Count > 0)
                    {
                        if (_onCandidateClick != null)
                            _onCandidateClick(candidates[0].CandidateText);
                        ImeResetContext();
                    }
                    else
                    {
                        if (_onCandidateClick != null)
                            _onCandidateClick(" ");
                    }
                }
                else if ((_tempChar >= 'a' && _tempChar <= 'z') || _tempChar == 0x7)   // key press发生，并且是英文可识别的键（或则输入限制符为“‘”时（7））
                {
                    // Keys are dropped once InputText holds 25 characters; 0x7 reaches the IME as
                    // an apostrophe.
                    if (string.IsNullOrEmpty(InputText) || InputText.Length < input_limit)
                    {
                        if (_tempChar == 0x7)
                            _tempChar = '\'';

                        IMECore.ImeProcessKeyEx(_imeContext, 0, 0, _tempChar);
                        RefreshCandidate();
                    }
                }
                else
                {
                    string str = "";
                    switch (_tempChar)
                    {
                        case (char)0x16:
                            str=".com";
                            break;
                        case (char)0x15:
                            str="www.";
                            break;
                        default:
                            str=_tempChar.ToString();
                            break;
                    }

                    // While composing, the first candidate is committed with str appended,
                    // so a shortcut key is expanded here too.
                    if (!string.IsNullOrEmpty(InputText) && candidates.Count > 0)
                        str=candidates[0].CandidateText+str ;

                    // The context is reset and the control hidden even if no listener is attached.
                    if (_onCandidateClick != null)
                        _onCandidateClick(str);
                    ImeResetContext();
                }
                Refresh();
            }
        }
        #endregion


        #endregion

        #region private member
        #region Constructor
        public ucCondidate()
        {
            BackColor = ThemesManager.Theme.BackColor;
        }
        #endregion

        #region Functions
        //静态构造函数，初始化启动的Thread
        static ucCondidate()
        {
            // Type initialisation returns without waiting for the IME resources to load. Nothing
            // here waits for the thread, so _imeContext can still be IntPtr.Zero when an instance
            // first calls IMECore.
            _imeContext = IntPtr.Zero;
            Thread td = new Thread(CreateContext) { IsBackground = true };
            td.Start();
        }

        //创建内容
        /// <summary>
        /// 如果是简体中文环境则加载输入法的数据文件
        /// </summary>
        private static void CreateContext()
        {
            // In a simplified-Chinese environment the word library directory is set, resources are
            // loaded and a context is created, in that order.
            if (StringsManager.IsSimplifiedChinese)
            {
                IMECore.ImeSetWordLibraryRootDirectory(@"FlashDisk\SOLVIZA\system\IME");
                IMECore.ImeLoadResources();
                _imeContext = IMECore.ImeCreateContext();
            }
            else
                _imeContext = System.IntPtr.Zero;
        }

        /// <summary>
        /// 清空输入缓存(空格，回车和点击候选词都会进行输入处理，所以调用此函数只需要在出现问题时解决重新开始输入的问题)
        /// </summary>
        public void  Clear()
        {
            ImeResetContext();
        }

        /// <summary>
        /// 处理输入的缓存，保存输入法对应的数据文件
        /// </summary>
        public int SaveInputCache()
        {
            // Returns the IMECore status code unchanged.
            return IMECore.ImeSaveResources(_imeContext);
        }

        private void ImeResetContext()
        {
            // A reset also collapses and hides the control: 70 is INPUT_HEIGHT plus one
            // CANDIDATE_HEIGHT row, and clearing _isExpand makes the next showing start collapsed.
            IMECore.ImeResetContext(_imeContext);
            this.Height = 70;
            _isExpand = false;
            this.Visible = false;
        }
        
        /// <summary>
        /// 更新侯选词
        /// </summary>
        private void RefreshCandidate()
        {
            // 刷新侯选词
            candidateStrs.Clear();
            // The buffer holds 33 chars while 32 is passed as the limit, and each result is cut at
            // its first '\0'.
            char[] str = new char[32 + 1];
            _candidateCount = IMECore.ImeGetCandidateCount(_imeContext);
            // Stops at candidate_count (100) strings even if the IME reports more.
            for (int i = 0; i < candidate_count && i < _candidateCount; ++i)
            {
                IMECore.ImeGetCandidateString(_imeContext, i, str, 32);
                string s = new string(str);
                candidateStrs.Add(s.Substring(0, s.IndexOf('\0')));
            }
            // Every refresh makes the control visible and rebuilds the positioned list, which also
            // replaces Frame.
            Visible = true;
            candidates.Clear();
            candidates.AddRange(GetCandidates(candidateStrs));
        }

        /// <summary>
        /// 根据词条宽度的不同，使候选项使用不同的宽度（由长度）
        /// 得到候选词数据
        /// </summary>
        private List<Candidate> GetCandidates(List<string> cands)
        {
            // Lays the candidates out left to right in rows and returns them with frame-relative
            // rectangles, measuring the text with a temporary Graphics of this control.
            Graphics g = this.CreateGraphics();
            List<Candidate> ret = new List<Candidate>();
            int lw = 0;     // 某行宽度
            int candidateRecWidth = 0;
            int i = 0; int j = 0;
            for (int c = 0; c < cands.Count; c++)
            {
                int textWidth = (int)g.MeasureString(cands[c], candidateFont).Width;
                // Rounds up to whole 90-pixel cells: 100 px gives 1 + 1 = 2 cells, so 180 px;
                // exactly 90 px gives one cell.
                candidateRecWidth = (textWidth / each_candidate_width + (textWidth % each_candidate_width > 0 ? 1 : 0)) * each_candidate_width;

                lw += candidateRecWidth;
                // Wraps when the running width passes 450. Five 90-pixel words sum to 450 and stay
                // on row 0; a sixth makes 540, so it moves to row j + 1 at x = 0, and the running
                // width restarts at its own width.
                if (lw > CANDIDATE_WIDTH-30)
                {                                                 // 行满换行（暂定为450，宽480，保留一定余量）
                    j++;
                    lw = candidateRecWidth;
                    i = 0;
                }
                // The rectangle's y is the row times 40 in frame coordinates, independent of
                // scrolling.
                Candidate cand = new Candidate(c, j, cands[c], new Rectangle(i, CANDIDATE_HEIGHT * j, candidateRecWidth, CANDIDATE_HEIGHT));
                i = i + candidateRecWidth;
                ret.Add(cand);
                
            }
            g.Dispose();
            // Frame height fits every row, e.g. three rows give 480x120 and an empty list gives
            // one 480x40 row. The setter disposes the old bitmap, and the scroll offset returns to
            // the top.
            Frame = new Bitmap(CANDIDATE_WIDTH, CANDIDATE_HEIGHT * (j + 1));
            frameLocation = new Point(0, INPUT_HEIGHT);
          
            return ret;
        }

        #region  event response
        /// <summary>
        /// 鼠标按钮按下响应
        /// </summary>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            // Only flags and pressed feedback are handled here; actions wait for OnMouseUp. The
            // feedback is drawn straight to the screen in selectClr, and the Refresh in OnMouseUp
            // repaints it normally.
            Graphics g = this.CreateGraphics();

            SolidBrush sb = new SolidBrush(selectClr);
            // The close zone is the rightmost 40 px of the input strip. It is tested first, so the
            // shared edge at Width - 40 counts as close.
            if (e.X >= this.Width - btnWidth && e.X <= this.Width && e.Y >= 0 && e.Y <= INPUT_HEIGHT)   // 关闭项按下（包含此输入框）
            {
                _isCloseBtnDown = true;
                g.FillRectangle(sb, new Rectangle(this.Width - btnWidth, 0, btnWidth, INPUT_HEIGHT));
                GraphicsHelper.DrawImageWithDefaultColorKey(g, candidate_close, new Rectangle(this.Width - btnWidth, 0, btnWidth, INPUT_HEIGHT), Alignment.MiddleCenter);
            }
            else if (e.X >= this.Width - 2 * btnWidth && e.X <= this.Width - btnWidth && e.Y >= 0 && e.Y <= INPUT_HEIGHT && candidates.Count > candidate_count_each_line)   // 展开项按下（包含偏右侧一格）
            {
                // The expand zone is the next 40 px to the left and reacts only with more than
                // five candidates, matching when OnPaint draws that button.
                _isExpandBtnDown = true;
                g.FillRectangle(sb, new Rectangle(this.Width - 2 * btnWidth, 0, btnWidth, INPUT_HEIGHT));
                GraphicsHelper.DrawImageWithDefaultColorKey(g, _isExpand ? candidate_expand : candidate_collapse, new Rectangle(this.Width - 2 * btnWidth, 0, btnWidth, INPUT_HEIGHT), Alignment.MiddleCenter);
            }
            else if (e.Y > INPUT_HEIGHT)
            {
                // A press in the list area records the drag start point even when it hits no
                // candidate.
                isMouseDown = true;
                startPoint = new Point(e.X, e.Y);
                // Subtracting frameLocation.Y converts to frame coordinates. Edges are inclusive,
                // so a point on a shared border picks the earlier candidate.
                for (int i = 0; i < candidates.Count; i++)         // 候选词框按下（包含领项的隔间）
                {
                    if (e.X >= candidates[i].CandidateRec.Left && e.X <= candidates[i].CandidateRec.Left + candidates[i].CandidateRec.Width &&
                        e.Y - frameLocation.Y >= candidates[i].CandidateRec.Top && e.Y - frameLocation.Y <= candidates[i].CandidateRec.Top + candidates[i].CandidateRec.Height)
                    {
                        activeCandidate = candidates[i];
                        // Passing -frameLocation.Y makes DrawClick add the scroll offset back, so
                        // the text lands where the candidate sits on screen.
                        activeCandidate.DrawClick(g, candidateFont, sb, -frameLocation.Y);
                        break;
                    }
                }
            }
            sb.Dispose();
            g.Dispose();
        }

        /// <summary>
        /// 鼠标移动
        /// </summary>
        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            // 处理上下平移候选框
            if (isMouseDown && _isExpand && Frame.Height > this.Height - INPUT_HEIGHT && Math.Abs(e.Y - startPoint.Y) > 10)
            {
                // Scrolling needs all of these: the list is expanded, a press was made in the
                // list, Frame is taller than the area below the strip, and more than 10 px of
                // vertical travel since startPoint. frameLocation.Y is clamped to [Height -
                // Frame.Height, INPUT_HEIGHT], e.g. Height 300 and Frame 400 allow -100 to 30.
                int offY = e.Y - startPoint.Y;
                if (offY > 0)                               // 鼠标向下滑动，窗体上滚
                {
                    // A real drag cancels the pressed candidate, so the release does not select
                    // it.
                    activeCandidate = null;
                    if (frameLocation.Y + offY <= INPUT_HEIGHT)         // 如果平移到上侧边界为止，边界上还未留部分
                    {
                        frameLocation.Y += offY;
                        startPoint = new Point(e.X, e.Y);
                    }
                    else
                    {
                        // Reaching the top limit pins the offset and ends the drag; scrolling
                        // again needs a new press.
                        frameLocation.Y = INPUT_HEIGHT;                  // 固定上侧边界
                        startPoint = new Point(0, INPUT_HEIGHT);         // 轻快回弹
                        isMouseDown = false;
                    }

                }
                else                                        // 鼠标向上滑动，窗体下滚
                {
                    activeCandidate = null;
                    if (frameLocation.Y + offY >= this.Height - Frame.Height)   // 如果平移到下侧边界为止，边界上还未留部分
                    {
                        frameLocation.Y = frameLocation.Y + offY;
                        startPoint = new Point(e.X, e.Y);
                    }
                    else
                    {
                        // Reaching the bottom limit pins the offset so the last row's bottom meets
                        // the control's bottom, and the drag ends.
                        frameLocation.Y = this.Height - Frame.Height;   // 固定下侧边界
                        startPoint = new Point(0, this.Height - Frame.Height);      // 轻快回弹
                        isMouseDown = false;
                    }

                }
                Refresh();
            }
        }

        /// <summary>
        /// 鼠标按钮弹起响应
        /// </summary>
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            // Each action fires only when the release lands on the same element the press set a
            // flag for.
            if (_isCloseBtnDown && e.X >= this.Width - btnWidth && e.X <= this.Width && e.Y >= 0 && e.Y <= INPUT_HEIGHT)
            {
                Utils.TouchingSound();
                // Clearing Selected before the reset also returns the keyboard index to 0 through
                // the Selected setter.
                Selected = false;
                this.ImeResetContext();
            }
            else if (_isExpandBtnDown && e.X >= this.Width - 2 * btnWidth && e.X <= this.Width - btnWidth && e.Y >= 0 && e.Y <= INPUT_HEIGHT)
            {
                Utils.TouchingSound();
                _isExpand = !_isExpand;
                if (_isExpand)
                {
                    // The expanded height reaches the bottom of the 800-pixel screen, e.g. at
                    // Location.Y 500 the control becomes 300 high; collapsing returns to 70.
                    // Expanding also gives the control keyboard selection on the first candidate.
                    this.Height = SCREEN_HEIGHT - this.Location.Y;
                }
                else
                    this.Height = 70;

                frameLocation.Y = INPUT_HEIGHT;
                if (_isExpand)
                    Selected = true;

                if (Selected)
                    SelectedIndex = 0;
            }
            else if (e.Y > INPUT_HEIGHT && activeCandidate != null)
            {
                Utils.TouchingSound();
                if (e.X >= activeCandidate.CandidateRec.Left && e.X <= activeCandidate.CandidateRec.Left + activeCandidate.CandidateRec.Width &&
                    e.Y - frameLocation.Y >= activeCandidate.CandidateRec.Top && e.Y - frameLocation.Y <= activeCandidate.CandidateRec.Top + activeCandidate.CandidateRec.Height)
                {

                    // True means a result string is ready, and it is committed. On false the list
                    // is re-read from the IME and the control stays open.
                    if (IMECore.ImeSelectCandidate(_imeContext, activeCandidate.CandidateIndex,candidate_count))
                    {
                        string str = Marshal.PtrToStringUni(IMECore.ImeGetResultString(_imeContext));
                        if (_onCandidateClick != null)
                            _onCandidateClick(str);
                        this.ImeResetContext();
                    }
                    else
                    {
                        RefreshCandidate();
                    }
                }
                else
                {
                    // The release fell outside the pressed candidate, so its text is redrawn in
                    // inputClr to undo the press feedback.
                    Graphics g = this.CreateGraphics();
                    SolidBrush sb = new SolidBrush(inputClr);
                    activeCandidate.DrawClick(g, candidateFont, sb, -frameLocation.Y);

                    sb.Dispose();
                    g.Dispose();
                }
            }

            // Press state is cleared on every release, whichever branch ran.
            isMouseDown = false;
            _isCloseBtnDown = false;
            _isExpandBtnDown = false;
            activeCandidate = null;
            Refresh();
        }
        #endregion

        /// <summary>
        /// 绘制矩阵中的内容
        /// </summary>
        private void OnDrawFrame()
        {
            // Redraws the whole candidate bitmap on every paint; without a Frame nothing is drawn.
            if (Frame != null)
            {
                Graphics g_frame = Graphics.FromImage(Frame);
                SolidBrush sb = new SolidBrush(inputClr);
                g_frame.Clear(this.BackColor);

                if (candidates.Count > 0)
                {
                    int i;
                    // With more than five candidates and the list collapsed, only row 0 is drawn,
                    // at most five entries, stopping at the first entry from a later row.
                    // Otherwise every candidate is drawn. An entry is ringed when Selected holds
                    // and its index equals SelectedIndex.
                    if (candidates.Count > candidate_count_each_line)
                    {
                        if (_isExpand)
                        {
                            for (i = 0; i < candidates.Count; i++)
                                candidates[i].DrawFrame(g_frame, candidateFont, sb, Selected && SelectedIndex == i);
                        }
                        else
                        {
                            for (i = 0; i < candidate_count_each_line && candidates[i].CandidateRowIndex == 0; i++)
                                candidates[i].DrawFrame(g_frame, candidateFont, sb, Selected && SelectedIndex == i);
                        }
                    }
                    else
                    {
                        for (i = 0; i < candidates.Count; i++)
                            candidates[i].DrawFrame(g_frame, candidateFont, sb, Selected && SelectedIndex == i);
                    }
                }
                sb.Dispose();
                g_frame.Dispose();
            }
        }
        #endregion

        #region Events
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Composes the whole view into a temporary bitmap and copies it to the screen in one
            // DrawImage.
            Bitmap cache = new Bitmap(this.Width, this.Height);
            Graphics g_cache = Graphics.FromImage(cache);
            //清空区域
            g_cache.Clear(this.BackColor);

            if (Visible && !IsDesignMode)             // 准备完成之后开始显示
            {
                SolidBrush sb = new SolidBrush(inputClr);
                Pen p = new Pen(borderClr);

                OnDrawFrame();
                // Frame is drawn first at the scroll offset, so the strip fill that follows covers
                // any rows scrolled above INPUT_HEIGHT.
                if (Frame != null)
                    g_cache.DrawImage(Frame, frameLocation.X, frameLocation.Y, new Rectangle(0, 0, Frame.Width, Frame.Height), System.Drawing.GraphicsUnit.Pixel);
                SolidBrush bb = new SolidBrush(BackColor);
                g_cache.FillRectangle(bb, new Rectangle(0, 0, this.Width, INPUT_HEIGHT));
                bb.Dispose();
                g_cache.DrawLine(p, 0, INPUT_HEIGHT, this.Width, INPUT_HEIGHT);
                if (!string.IsNullOrEmpty(InputText))
                    g_cache.DrawString(InputText, inputFont, sb, new Rectangle(margin, margin, this.Width - margin - btnWidth, this.Height));

                Rectangle expandRect = new Rectangle(this.Width - 2 * btnWidth, 0, btnWidth, INPUT_HEIGHT);           // 展开按钮矩形
                Rectangle closeRect = new Rectangle(this.Width - btnWidth, 0, btnWidth, INPUT_HEIGHT);              // 关闭按钮矩形

                // The expand button appears only with more than five candidates, the same rule
                // OnMouseDown uses.
                if (candidates.Count > candidate_count_each_line)
                    GraphicsHelper.DrawImageWithDefaultColorKey(g_cache, _isExpand ? candidate_expand : candidate_collapse, expandRect, Alignment.MiddleCenter);
                GraphicsHelper.DrawImageWithDefaultColorKey(g_cache, candidate_close, closeRect, Alignment.MiddleCenter);

                // Keyboard focus on a button gets a rounded ring inset by 1 px; rings on
                // candidates come from OnDrawFrame.
                if (Selected)
                {
                    if (SelectedIndex == expandIndex)
                    {
                        GraphicsHelper.DrawHollowRoundRectangle(g_cache, System.Drawing.Drawing2D.DashStyle.Solid, 2, ThemesManager.Theme.LabelBoxSelectedBorderClr, new Rectangle(expandRect.X + 1, expandRect.Y + 1, expandRect.Width - 2, expandRect.Height - 2), 24, 24);
                    }
                    else if (SelectedIndex == closeIndex)
                    {
                        GraphicsHelper.DrawHollowRoundRectangle(g_cache, System.Drawing.Drawing2D.DashStyle.Solid, 2, ThemesManager.Theme.LabelBoxSelectedBorderClr, new Rectangle(closeRect.X + 1, closeRect.Y + 1, closeRect.Width - 2, closeRect.Height - 2), 24, 24);
                    }
                }
                sb.Dispose();
                p.Dispose();
            }
            g.DrawImage(cache, 0, 0);

            g_cache.Dispose();
            cache.Dispose();
        }

        /// <summary>
        /// Left empty: OnPaint clears its own buffer, so no separate background pass runs.
        /// </summary>
        protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
        {

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Fonts held in the theme's StaticFontList are shared and are not disposed here.
            // Only on Dispose: from the finalizer the fonts may already be finalized.
            if (disposing && !IsDesignMode && candidateFont != null && !ThemesManager.Theme.StaticFontList.Contains(candidateFont))
            {
                candidateFont.Dispose();
                candidateFont = null;
            }
            if (disposing && !IsDesignMode && inputFont != null && !ThemesManager.Theme.StaticFontList.Contains(inputFont))
            {
                inputFont.Dispose();
                inputFont = null;
            }
            // Setting Frame to null disposes the bitmap through the setter.
            if (disposing)
                Frame = null;
            base.Dispose(disposing);
        }
        #endregion

        #region keymap
        private int _selectedIndex = 0;
        /// <summary>
        /// Button indices lie above the 0 to 99 candidate range, so SelectedIndex can name either
        /// without clash; stepping 1001 - 1 lands on the expand button.
        /// </summary>
        private int expandIndex = 1000;
        private int closeIndex = 1001;
        
        /// <summary>
        /// 选中项的index：候选词的index，
        /// 或展开按钮的index（expandIndex），
        /// 或关闭按钮的index（closeIndex）
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            private set
            {
                _selectedIndex = value;
            }
        }
        public override bool Selected
        {
            get
            {
                return base.Selected;
            }
            set
            {
                // A change resets the cursor to the first candidate and, when expanded, scrolls to
                // the top; assigning the current value does nothing.
                if (base.Selected != value)
                {
                    // 初始化光标指向的位置为第一个
                    SelectedIndex = 0;
                    if (_isExpand)
                        frameLocation.Y = INPUT_HEIGHT;
                    base.Selected = value;
                }
            }
        }
        /// <summary>
        /// Moves the keyboard selection over candidates, the expand button (1000) and the close
        /// button (1001), and acts on Enter. Up and Down act only when expanded, and the return
        /// value is e.Handled.
        /// </summary>
        public override bool ProcessKeyUp(XKeyEventArgs e)
        {
            string s;
            switch (e.KeyCode)
            {
                case System.Windows.Forms.Keys.Left:
                    if (!_isExpand)
                    {
                        // Collapsed Left walks row 0 only. From 0, -1 becomes closeIndex. From
                        // close, 1000 is kept if the expand button exists. Any other result, such
                        // as leaving the expand button (999), resets to 0 without marking the key
                        // handled.
                        SelectedIndex -= 1;
                        if (SelectedIndex >= 0 && SelectedIndex < candidate_count_each_line && SelectedIndex < candidates.Count && candidates[SelectedIndex].CandidateRowIndex == 0)
                        {
                            e.Handled = true;
                            Refresh();
                        }
                        else if (SelectedIndex == -1)   // 到达最左侧
                        {
                            e.Handled = true;
                            SelectedIndex = closeIndex;
                            Refresh();
                        }
                        else if (SelectedIndex == expandIndex && candidates.Count > candidate_count_each_line)
                        {
                            e.Handled = true;
                            Refresh();
                        }
                        else
                            SelectedIndex = 0;
                    }
                    else
                    {
                        // Expanded Left walks the whole list and scrolls the chosen item into
                        // view. The other outcomes mirror the collapsed case, except that the
                        // fallback also scrolls to the top and marks the key handled.
                        SelectedIndex -= 1;
                        if (SelectedIndex >= 0 && SelectedIndex < candidates.Count)
                        {
                            e.Handled = true;
                            // Keeps the selected rectangle visible. If its top is above the strip,
                            // the offset grows until the top sits at INPUT_HEIGHT; if its bottom
                            // is below Height, the offset shrinks. E.g. Height 300, offset 30,
                            // bottom 320: 320 > 270, so the offset becomes -20 and the bottom
                            // lands at 300.
                            if (candidates[SelectedIndex].CandidateRec.Top + frameLocation.Y < INPUT_HEIGHT)
                                frameLocation.Y += INPUT_HEIGHT - (candidates[SelectedIndex].CandidateRec.Top + frameLocation.Y);
                            else if (candidates[SelectedIndex].CandidateRec.Bottom > this.Height - frameLocation.Y)
                                frameLocation.Y -= (candidates[SelectedIndex].CandidateRec.Bottom - (this.Height - frameLocation.Y));
                            Refresh();
                        }
                        else if (SelectedIndex == -1)
                        {
                            e.Handled = true;
                            SelectedIndex = closeIndex;
                            Refresh();
                        }
                        else if (SelectedIndex == expandIndex && candidates.Count > candidate_count_each_line)
                        {
                            e.Handled = true;
                            Refresh();
                        }
                        else
                        {
                            e.Handled = true;
                            frameLocation.Y = INPUT_HEIGHT;
                            SelectedIndex = 0;
                            Refresh();
                        }
                    }
                    break;
                case System.Windows.Forms.Keys.Right:
                    if (!_isExpand)
                    {
                        // Past the last row-0 entry (index 5, the list end, or an entry from row
                        // 1), focus goes to expand when there are more than five candidates, else
                        // to close. From expand, 1001 is close; from close, 1002 falls back to 0
                        // unhandled.
                        SelectedIndex += 1;
                        if (SelectedIndex >= 0 && SelectedIndex < candidate_count_each_line && SelectedIndex < candidates.Count && candidates[SelectedIndex].CandidateRowIndex == 0)
                        {
                            e.Handled = true;
                            Refresh();
                        }
                        else if (SelectedIndex == candidate_count_each_line || SelectedIndex == candidates.Count || (SelectedIndex < candidates.Count && candidates[SelectedIndex].CandidateRowIndex > 0))
                        {
                            e.Handled = true;
                            if (candidates.Count > candidate_count_each_line)
                                SelectedIndex = expandIndex;
                            else
                                SelectedIndex = closeIndex;
                            Refresh();
                        }
                        else if (SelectedIndex == closeIndex)
                        {
                            e.Handled = true;
                            Refresh();
                        }
                        else
                            SelectedIndex = 0;
                    }
                    else
                    {
                        // Expanded Right covers the whole list. Stepping off the end goes to
                        // expand or close, and the fallback scrolls to the top and marks the key
                        // handled.
                        SelectedIndex += 1;
                        if (SelectedIndex >= 0 && SelectedIndex < candidates.Count)
                        {
                            e.Handled = true;
                            if (candidates[SelectedIndex].CandidateRec.Top + frameLocation.Y < INPUT_HEIGHT)
                                frameLocation.Y += INPUT_HEIGHT - (candidates[SelectedIndex].CandidateRec.Top + frameLocation.Y);
                            else if (candidates[SelectedIndex].CandidateRec.Bottom > this.Height - frameLocation.Y)
                                frameLocation.Y -= (candidates[SelectedIndex].CandidateRec.Bottom - (this.Height - frameLocation.Y));
                            Refresh();
                        }
                        else if (SelectedIndex == candidates.Count)
                        {
                            e.Handled = true;
                            if (candidates.Count > candidate_count_each_line)
                                SelectedIndex = expandIndex;
                            else
                                SelectedIndex = closeIndex;
                            Refresh();
                        }
                        else if (SelectedIndex == closeIndex)
                        {
                            e.Handled = true;
                            Refresh();
                        }
                        else
                        {
                            e.Handled = true;
                            frameLocation.Y = INPUT_HEIGHT;
                            SelectedIndex = 0;
                            Refresh();
                        }
                    }
                    break;
                case System.Windows.Forms.Keys.Up:
                    if (_isExpand)
                    {
                        if (SelectedIndex == closeIndex || SelectedIndex == expandIndex)
                        {
                            e.Handled = true;
                            frameLocation.Y = INPUT_HEIGHT;
                            SelectedIndex = 0;
                            Refresh();
                        }
                        else
                        {
                            // Moves five list positions back. Rows of wide words hold fewer than
                            // five entries, so this need not be the entry directly above. Going
                            // before the first entry, or starting from a button, returns focus and
                            // scroll to the first candidate.
                            SelectedIndex -= candidate_count_each_line;
                            if (SelectedIndex >= 0 && SelectedIndex < candidates.Count)
                            {
                                e.Handled = true;
                                if (candidates[SelectedIndex].CandidateRec.Top + frameLocation.Y < INPUT_HEIGHT)
                                    frameLocation.Y += INPUT_HEIGHT - (candidates[SelectedIndex].CandidateRec.Top + frameLocation.Y);
                                else if (candidates[SelectedIndex].CandidateRec.Bottom > this.Height - frameLocation.Y)
                                    frameLocation.Y -= (candidates[SelectedIndex].CandidateRec.Bottom - (this.Height - frameLocation.Y));
                                Refresh();
                            }
                            else
                            {
                                e.Handled = true;
                                frameLocation.Y = INPUT_HEIGHT;
                                SelectedIndex = 0;
                                Refresh();
                            }
                        }
                    }
                    break;
                case System.Windows.Forms.Keys.Down:
                    if (_isExpand)
                    {
                        if (SelectedIndex == closeIndex || SelectedIndex == expandIndex)
                        {
                            e.Handled = true;
                            frameLocation.Y = INPUT_HEIGHT;
                            SelectedIndex = 0;
                            Refresh();
                        }
                        else
                        {
                            // Moves five list positions forward under the same rules; past the
                            // end, focus and scroll return to the first candidate.
                            SelectedIndex += candidate_count_each_line;
                            if (SelectedIndex >= 0 && SelectedIndex < candidates.Count)
                            {
                                e.Handled = true;
                                if (candidates[SelectedIndex].CandidateRec.Top + frameLocation.Y < INPUT_HEIGHT)
                                    frameLocation.Y += INPUT_HEIGHT - (candidates[SelectedIndex].CandidateRec.Top + frameLocation.Y);
                                else if (candidates[SelectedIndex].CandidateRec.Bottom > this.Height - frameLocation.Y)
                                    frameLocation.Y -= (candidates[SelectedIndex].CandidateRec.Bottom - (this.Height - frameLocation.Y));
                                Refresh();
                            }
                            else
                            {
                                e.Handled = true;
                                frameLocation.Y = INPUT_HEIGHT;
                                SelectedIndex = 0;
                                Refresh();
                            }
                        }
                    }
                    break;
                case System.Windows.Forms.Keys.Enter:
                    // Acts only while Selected. On a candidate it commits through the IME as a tap
                    // does and then drops selection. On expand it toggles size like the mouse path
                    // and keeps selection at 0. On close it resets and drops selection.
                    if (Selected)
                    {
                        if (SelectedIndex >= 0 && SelectedIndex < candidates.Count)
                        {
                            e.Handled = true;
                            if (IMECore.ImeSelectCandidate(_imeContext, SelectedIndex,candidate_count))
                            {
                                s = Marshal.PtrToStringUni(IMECore.ImeGetResultString(_imeContext));
                                if (_onCandidateClick != null)
                                    _onCandidateClick(s);
                                this.ImeResetContext();
                            }
                            else
                                RefreshCandidate();
                            Refresh();
                            Selected = false;
                        }
                        else if (SelectedIndex == expandIndex)
                        {
                            e.Handled = true;
                            _isExpand = !_isExpand;
                            if (_isExpand)
                                this.Height = SCREEN_HEIGHT - this.Location.Y;
                            else
                                this.Height = 70;
                            frameLocation.Y = INPUT_HEIGHT;
                            SelectedIndex = 0;
                            Refresh();
                        }
                        else if (SelectedIndex == closeIndex)
                        {
                            e.Handled = true;
                            this.ImeResetContext();
                            Refresh();
                            Selected = false;
                        }
                    }
                    break;
            }
            return e.Handled;
        }
        #endregion
        #endregion
        
    }
    /// <summary>
    /// 侯选词的数据类
    /// </summary>
    public class Candidate
    {
        private int _candidateIndex;
        private int _candidateRowIndex;
        private Rectangle _candidateRec;
        private string _candidateText;

        #region Properties
        /// <summary>
        /// Position in the IME list as read by RefreshCandidate; ImeSelectCandidate receives it
        /// unchanged.
        /// </summary>
        public int CandidateIndex
        {
            get { return _candidateIndex; }
            set
            {
                _candidateIndex = value;
            }
        }
        /// <summary>
        /// Zero-based layout row from GetCandidates; row 0 is the only row drawn when collapsed.
        /// </summary>
        public int CandidateRowIndex
        {
            get { return _candidateRowIndex; }
            set
            {
                _candidateRowIndex = value;
            }
        }
        /// <summary>
        /// Cell in frame coordinates, a multiple of 90 wide and 40 high.
        /// </summary>
        public Rectangle CandidateRec
        {
            get { return _candidateRec; }
            set
            {
                _candidateRec = value;
            }
        }
        public string CandidateText
        {
            get { return _candidateText; }
            set
            {
                _candidateText = value;

            }
        }
        #endregion

        #region Constructor
        public Candidate(int index, int rowIndex, string text, Rectangle rec)
        {
            this.CandidateIndex = index;
            this.CandidateRowIndex = rowIndex;
            this.CandidateRec = rec;
            this.CandidateText = text;
        }
        #endregion

        #region Functions
        /// <summary>
        /// 绘制矩形区域内的内容
        /// </summary>
        public void DrawFrame(Graphics g, Font font, Brush brush, bool selected)
        {

            // Centers the text in its cell by measured size truncated to int, in Frame
            // coordinates; a selected cell also gets a rounded ring inset by 1 px.
            SizeF textSize = g.MeasureString(CandidateText, font);
            int textY = CandidateRec.Y + (CandidateRec.Height - (int)textSize.Height)/2;
            int textX = CandidateRec.X + (CandidateRec.Width - (int)textSize.Width) / 2;
            g.DrawString(CandidateText, font, brush, new Rectangle(textX, textY, CandidateRec.Width, CandidateRec.Height));
            if (selected)
            {
                // 用圆角矩形将每个选项包起来
                GraphicsHelper.DrawHollowRoundRectangle(g, System.Drawing.Drawing2D.DashStyle.Solid, 2, ThemesManager.Theme.LabelBoxSelectedBorderClr, new Rectangle(CandidateRec.X + 1, CandidateRec.Y + 1, CandidateRec.Width - 2, CandidateRec.Height - 2), 24, 24);
           
            }
        }
        /// <summary>
        /// 按下时绘制矩形区域内的内容
        /// </summary>
        public void DrawClick(Graphics g, Font font, Brush brush, int offset)
        {

            SizeF textSize = g.MeasureString(CandidateText, font);
            // Same centering as DrawFrame but moved by -offset, so callers pass -frameLocation.Y
            // to draw on the control instead of on Frame; no ring is drawn.
            int textY = CandidateRec.Y + (CandidateRec.Height - (int)textSize.Height) / 2 - offset;
            int textX = CandidateRec.X + (CandidateRec.Width - (int)textSize.Width) / 2;
            g.DrawString(CandidateText, font, brush, new Rectangle(textX, textY, CandidateRec.Width, CandidateRec.Height));

        }
        #endregion
    }
}
