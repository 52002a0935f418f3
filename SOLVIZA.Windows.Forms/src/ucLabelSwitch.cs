/*
 * Draws a settings row made of a head text on the left and an on/off switch image on the right.
 * The switch toggles when its area is tapped or when Enter is released, and
 * OnOptionsSelectedChanged is raised after the new state is set and repainted. Each paint builds
 * the whole row in an off-screen bitmap and copies it to the screen in one step: background,
 * optional colon, head text, the switch image chosen by Enabled and SwitchOn, border lines, and a
 * rounded outline when Selected. The ShouldSerialize methods follow the Windows Forms designer
 * convention of deciding which property values get written out.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using XmasCE.OS;

using SOLVIZA.Core;
using System.Diagnostics;

namespace SOLVIZA.Windows.Forms
{
    public class ucLabelSwitch : ucBaseControl
    {
        #region Event way!
        /// <summary>
        /// Raised only from OnTap, after SwitchOn has flipped, with null as the event data.
        /// </summary>
        public event OnOptionsSelectedChangedHandler OnOptionsSelectedChanged;
        #endregion

        #region Params!
        /// <summary>
        /// Colon image drawn centred on the right edge of the head area when IsShowColon is set.
        /// Each instance reads it from the image manager, and any instance may replace its own
        /// copy.
        /// </summary>
        public System.Drawing.Image _Colon = SOLVIZA.Resources.ImagesManager.Control.Colon;

        private static Color SelectedBorderColor = SOLVIZA.Resources.ThemesManager.Theme.LabelBoxSelectedBorderClr;

        /// <summary>
        /// The four switch images and the selection colour are static: they are read once and
        /// shared by every ucLabelSwitch.
        /// </summary>
        private static Image _Off = SOLVIZA.Resources.ImagesManager.Control.Off;
        private static Image _Off_ReadOnly = SOLVIZA.Resources.ImagesManager.Control.Off_Readonly;
        private static Image _On = SOLVIZA.Resources.ImagesManager.Control.On;
        private static Image _On_ReadOnly = SOLVIZA.Resources.ImagesManager.Control.On_Readonly;

        private bool _SwitchOn = false;
        #endregion

        public bool SwitchOn
        {
            get { return _SwitchOn; }
            set
            {
                // Repaints only when the state really changes, so assigning the current value does
                // nothing.
                if (_SwitchOn != value)
                {
                    _SwitchOn = value;
                    Refresh();
                }
            }
        }
        /// <summary>
        /// Written by the designer only when the switch is on, since off is the field's default.
        /// </summary>
        private bool ShouldSerializeSwitchOn()
        {
            return _SwitchOn;
        }

        #region Switch area
        public Rectangle SwitchRect
        {
            get
            {//暫時把開關鎖定，不允許客戶端任意修改。
                // Fixed 65-pixel hit area that starts where the switch image is drawn. With the
                // defaults it spans x 185 (170 + 15) to 250, over the full height.
                return new Rectangle(HeadTextWidth + OptionsPaddingLeft, 0, 65, Height);
            }
        }
        private bool ShouldSerializeSwitchRect()
        {
            return false;
        }
        #endregion

        private Color borderColor = SOLVIZA.Resources.ThemesManager.Theme.LineClr;
        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; }
        }
        private bool ShouldSerializeBorderColor()
        {
            return false;
        }

        private bool _TopBorder = false;
        public bool TopBorder
        {
            get { return _TopBorder; }
            set { _TopBorder = value; }
        }
        private bool ShouldSerializeTopBorder()
        {
            return TopBorder;
        }
        private bool _BottomBorder = false;
        public bool BottomBorder
        {
            get { return _BottomBorder; }
            set { _BottomBorder = value; }
        }
        private bool ShouldSerializeBottomBorder()
        {
            return _BottomBorder;
        }
        private bool _LeftBorder = true;
        public bool LeftBorder
        {
            get { return _LeftBorder; }
            set { _LeftBorder = value; }
        }
        /// <summary>
        /// The left border defaults to true, so it is written out only when turned off.
        /// </summary>
        private bool ShouldSerializeLeftBorder()
        {
            return !_LeftBorder;
        }
        private bool _RightBorder = false;
        public bool RightBorder
        {
            get { return _RightBorder; }
            set { _RightBorder = value; }
        }
        private bool ShouldSerializeRightBorder()
        {
            return _RightBorder;
        }

        private Font textFont = new Font("Lucida Sans Unicode", 16, FontStyle.Bold);
        /// <summary>
        /// Compares the inherited Font with the Lucida Sans Unicode 16 bold that the constructor
        /// assigns.
        /// </summary>
        private bool ShouldSerializeFont()
        {
            return !Font.Name.Equals("Lucida Sans Unicode") || Font.Size != 16 || Font.Style != FontStyle.Bold;
        }

        #region TextFont
        public Font TextFont
        {
            get { return textFont; }
            set
            {
                //如果是在設計模式下例外。修改這個屬性的值，在這段程式碼後方
                //的所有程式將不會被執行 。Visual Studio 設計器將會擬真客戶端
                //自己作渲染。  
                if (!IsDesignMode)
                {
                    // In design mode the assignment is dropped and textFont keeps its value.
                    // Otherwise the old font is disposed after the swap, unless it is one of the
                    // theme's shared static fonts. So a non-static font handed to this setter is
                    // later disposed by the control, when it is replaced or when the control is
                    // disposed.
                    if (textFont != value)
                    {
                        Font defaultFont = textFont;//先保存
                        textFont = value;

                        //________________
                        //找到是否為靜態資源
                        //（靜態資源不予釋放）
                        //----------------
                        if (defaultFont != null && !SOLVIZA.Resources.ThemesManager.Theme.StaticFontList.Contains(defaultFont))
                        {
                            defaultFont.Dispose();
                            defaultFont = null;
                        }
                    }
                }
            }
        }
        private bool ShouldSerializeTextFont()
        {
            return !textFont.Name.Equals("Lucida Sans Unicode") || textFont.Size != 16 || textFont.Style != FontStyle.Bold;
        }
        #endregion

        private string headText = null;
        public string HeadText
        {
            get
            {
                //判斷本地端資源
                if (!string.IsNullOrEmpty(LocalizableHeadTextKeyword))
                {
                    // A non-empty localization keyword takes precedence. If the strings manager
                    // returns null or empty for it, the stored headText is used instead.
                    string key = SOLVIZA.Resources.StringsManager.GetString(LocalizableHeadTextKeyword);
                    if (!string.IsNullOrEmpty(key))
                        return key;
                }
                return headText;
            }
            set { headText = value; }
        }
        private bool ShouldSerializeHeadText()
        {
            return !string.IsNullOrEmpty(HeadText);
        }

        private string localHeadTextKeyword = string.Empty;
        public string LocalizableHeadTextKeyword
        {
            get { return localHeadTextKeyword; }
            set
            {
                // Repaints on every assignment, even of the same value, since the head text that
                // is shown may change with the keyword.
                localHeadTextKeyword = value;
                Refresh();
            }
        }
        private bool ShouldSerializeLocalizableTextKeyword()
        {
            return !string.IsNullOrEmpty(LocalizableHeadTextKeyword);
        }

        private Alignment headTextAlignment = Alignment.MiddleRight;
        public Alignment HeadTextAlignment
        {
            get { return headTextAlignment; }
            set { headTextAlignment = value; }
        }
        private bool ShouldSerializeHeadTextAlignment()
        {
            return HeadTextAlignment != Alignment.MiddleRight;
        }

        /// <summary>
        /// Space left between the head text box and the colon: the text box ends HeadTextWidth
        /// minus this value from its start.
        /// </summary>
        private int headTextPaddingRight = 5;
        public int HeadTextPaddingRight
        {
            get { return headTextPaddingRight; }
            set { headTextPaddingRight = value; }
        }
        private bool ShouldSerializeHeadTextPaddingRight()
        {
            return false;
        }

        /// <summary>
        /// Width of the head area. The colon is centred on its right edge, and the switch starts
        /// OptionsPaddingLeft pixels beyond it.
        /// </summary>
        private int headTextWidth = 170;
        public int HeadTextWidth
        {
            get { return headTextWidth; }
            set { headTextWidth = value; }
        }
        private bool ShouldSerializeHeadTextWidth()
        {
            return headTextWidth != 170;
        }

        private bool autoAdjustmentFont = true;
        public bool AutoAdjustmentFont
        {
            get { return autoAdjustmentFont; }
            set { autoAdjustmentFont = value; }
        }
        private bool ShouldSerializeAutoAdjustmentFont()
        {
            return !autoAdjustmentFont;
        }

        private Color tailTextColor = SOLVIZA.Resources.ThemesManager.Theme.ListComboItemTailTextClor;
        public Color TailTextColor
        {
            get { return tailTextColor; }
            set { tailTextColor = value; }
        }
        private bool ShouldSerializeTailTextColor()
        {
            return false;
        }

        private Alignment alignment = Alignment.MiddleLeft;
        public Alignment Alignment
        {
            get { return alignment; }
            set { alignment = value; }
        }
        private bool ShouldSerializeAlignment()
        {
            return Alignment != Alignment.MiddleLeft;
        }

        private bool isShowColon = false;
        public bool IsShowColon
        {
            get { return isShowColon; }
            set { isShowColon = value; }
        }

        private bool isEllipsis = false;
        public bool IsEllipsis
        {
            get { return isEllipsis; }
            set { isEllipsis = value; }
        }
        private bool ShouldSerializeIsEllipsis()
        {
            return isEllipsis;
        }

        //操作區離選項之間有些距離，這個距離可以設定距離左方多寬
        private int _OptionsPaddingLeft = 15;
        public int OptionsPaddingLeft
        {
            get { return _OptionsPaddingLeft; }
            set { _OptionsPaddingLeft = value; }
        }
        private bool ShouldSerializeOptionsPaddingLeft()
        {
            return _OptionsPaddingLeft != 15;
        }

        #region Initializes!
        /// <summary>
        /// Sets the size, the theme colours and the default font between SuspendLayout and
        /// ResumeLayout(false), so no layout pass is forced when construction ends.
        /// </summary>
        public ucLabelSwitch()
        {
            SuspendLayout();

            Size = new Size(370, 55);
            BackColor = SOLVIZA.Resources.ThemesManager.Theme.WorkspaceBackClr;
            BorderColor = SOLVIZA.Resources.ThemesManager.Theme.LineClr;
            ForeColor = SOLVIZA.Resources.ThemesManager.Theme.ListComboItemForeClr;
            Font = new Font("Lucida Sans Unicode", 16, FontStyle.Bold);

            ResumeLayout(false);
        }
        #endregion

        #region Disposes!
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Clears the texts and disposes textFont under the same static-font rule as the
                // TextFont setter. Any exception is swallowed, and base.Dispose still runs in
                // finally.
                if (disposing)
                {
                    headText = string.Empty;
                    LocalizableHeadTextKeyword = string.Empty;

                    //________________
                    //找到是否為靜態資源
                    //（靜態資源不予釋放）
                    //----------------
                    if (!IsDesignMode && textFont != null && !SOLVIZA.Resources.ThemesManager.Theme.StaticFontList.Contains(textFont))
                    {
                        textFont.Dispose();
                        textFont = null;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion

        #region Override Native Method!
        /// <summary>
        /// OnPaint fills the whole area itself, so nothing is drawn here.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            //必須覆載:如果自行覆載此函數作渲染，則作留
            //背景，但是這邊要作空開無實做，否則會造成跳動。
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Everything is drawn into a bitmap the size of the control. bounds1 is the head text
            // box, starting at x 8 and HeadTextWidth - HeadTextPaddingRight wide (165 with the
            // defaults). bounds2 is the switch area, from HeadTextWidth + OptionsPaddingLeft to
            // the right edge.
            Bitmap attachImage = new Bitmap(Width, Height);
            Graphics atatchGraphics = Graphics.FromImage(attachImage);
            Rectangle bounds1 = new Rectangle(8, 0, HeadTextWidth - HeadTextPaddingRight,
                        Height);
            Rectangle bounds2 = new Rectangle(HeadTextWidth + OptionsPaddingLeft, 0,
                        Width - HeadTextWidth - OptionsPaddingLeft, Height);

            atatchGraphics.Clear(BackColor);

            //________________________
            //繪圖冒號，如果不想要冒號，
            //把IsShowColon屬性設為false即可
            //------------------------
            if (_Colon != null && isShowColon && HeadTextWidth > _Colon.Width / 2)
            {
                GraphicsHelper.DrawImageWithDefaultColorKey(atatchGraphics, _Colon,
                       new Rectangle(HeadTextWidth - _Colon.Width / 2, (Height - _Colon.Height) / 2,
                        _Colon.Width, _Colon.Height));
            }
	        
            //________________________
            //繪圖，頭標題的部分
            //------------------------
            string text = HeadText;
            if (!string.IsNullOrEmpty(text))
            {
                // The head text is drawn with the inherited Font and ForeColor, not with TextFont.
                HorizontalAlignment hAlign = GraphicsHelper.HorizonAlign(HeadTextAlignment);
                VerticalAlignment vAlign = GraphicsHelper.VerticalAlign(HeadTextAlignment);
                uint format = (uint)(XmasCE.OS.TextFormatFlags.Default | XmasCE.OS.TextFormatFlags.NoPrefix | XmasCE.OS.TextFormatFlags.EndEllipsis | XmasCE.OS.TextFormatFlags.WordEllipsis);

                // Left and top are the defaults, so those branches leave the format as it is,
                // since an AND with all ones changes nothing. Centre, right, middle and bottom
                // each add their flag. Example: the default MiddleRight adds Right and
                // VerticalCenter.
                if (hAlign == HorizontalAlignment.Center) format |= (uint)XmasCE.OS.TextFormatFlags.HorizontalCenter;
                else if (hAlign == HorizontalAlignment.Right) format |= (uint)XmasCE.OS.TextFormatFlags.Right;
                else format &= 0xffffffff; //靠左邊為預設值，所以不需要再作渲染

                if (vAlign == VerticalAlignment.Middle) format |= (uint)XmasCE.OS.TextFormatFlags.VerticalCenter;
                else if (vAlign == VerticalAlignment.Top) format &= 0xffffffff;
                else format |= (uint)XmasCE.OS.TextFormatFlags.Bottom;

                XmasCE.OS.Native.DrawText(atatchGraphics, text, Font, ForeColor, bounds1, (XmasCE.OS.TextFormatFlags)format);
            }

            #region Draw switch
            Image image = null;
            // Four images cover the states: On or Off while enabled, and their read-only versions
            // while disabled.
            if (Enabled)
            {
                if (SwitchOn) image = _On;
                else image = _Off;
            }
            else
            {
                if (SwitchOn) image = _On_ReadOnly;
                else image = _Off_ReadOnly;
            }
            if (image != null)
            {
                GraphicsHelper.DrawImageWithDefaultColorKey(atatchGraphics, image, bounds2, Alignment.MiddleLeft);
            }
            #endregion


            #region Draw border
            Pen pen;
            // In design mode only the edges whose flags are set are drawn. At run time the bottom
            // line is always drawn, whatever BottomBorder holds. The bottom and right lines sit at
            // Height-1 and Width-1 so that they fall inside the bitmap.
            if (IsDesignMode)
            {//設計模式
                pen = new Pen(BorderColor, 1);
                if (TopBorder)
                {
                    atatchGraphics.DrawLine(pen, 0, 0, Width, 0);
                }
                if (BottomBorder)
                {
                    atatchGraphics.DrawLine(pen, 0, Height - 1, Width, Height - 1);
                }
                if (LeftBorder)
                {
                    atatchGraphics.DrawLine(pen, 0, 0, 0, Height);
                }
                if (RightBorder)
                {
                    atatchGraphics.DrawLine(pen, Width - 1, 0, Width - 1, Height);
                }
                pen.Dispose();
            }
            else
            {
                pen = new Pen(BorderColor, 1);
                atatchGraphics.DrawLine(pen, 0, Height - 1, Width, Height - 1);
                if (TopBorder) atatchGraphics.DrawLine(pen, 0, 0, Width, 0);
                if (LeftBorder) atatchGraphics.DrawLine(pen, 0, 0, 0, Height);
                if (RightBorder) atatchGraphics.DrawLine(pen, Width - 1, 0, Width - 1, Height);
                pen.Dispose();
            }
            #endregion
        
            // Selection outline: a 2-pixel rounded rectangle with 24-pixel corners, inset by one
            // pixel on each side.
            if (Selected)
            {
                GraphicsHelper.DrawHollowRoundRectangle(atatchGraphics,DashStyle.Solid,2,
                    SelectedBorderColor, new Rectangle(ClientRectangle.X + 1, ClientRectangle.Y + 1, ClientRectangle.Width - 2, ClientRectangle.Height - 2), 
                    24, 24);
            }
	
            #region Output rendering
            // The bitmap and its Graphics are created anew for every paint and disposed right
            // after the copy.
            e.Graphics.DrawImage(attachImage, 0, 0);
            atatchGraphics.Dispose();
            attachImage.Dispose();
            #endregion
        }

        protected override void OnTap(GestureEventArgs e)
        {
            //如果控制項目是被啟用著的，那麼需要被處理，
            //否則都略過去。
	        if (Enabled && !Locked) 
	        {
                // Disabled or locked controls ignore taps. When enabled and unlocked, any tap
                // plays the sound, but only a tap inside SwitchRect toggles the state and raises
                // the event.
                Utils.TouchingSound();
                if (SwitchRect.Contains(e.X, e.Y))
                {
                    // The SwitchOn setter repaints before any handler runs, so handlers see the
                    // new state already drawn.
                    SwitchOn = !SwitchOn;

                    if (OnOptionsSelectedChanged != null)
                    {
                        OnOptionsSelectedChanged(this, null);
                    }
                }
            }
        } 
        protected override void OnMouseDown(MouseEventArgs e)
        {
	        // Mouse down and mouse up reach the base class only while the control is enabled and
	        // unlocked.
	        if (Enabled && !Locked) base.OnMouseDown(e);
        }
        
        protected override void OnMouseUp(MouseEventArgs e)
        {
	        if (Enabled && !Locked) base.OnMouseUp(e);
        }

        protected override void OnHold(GestureEventArgs e)
        {
            // Unlike a tap, a hold is handled while the control is disabled too; only Locked
            // blocks it.
            if (!Locked)
            {
                Utils.TouchingSound();
                base.OnHold(e);
            }
        }

        public override bool ProcessKeyUp(XKeyEventArgs e)
        {
            bool result = false;
            switch (e.KeyCode)
            {
                case Keys.Enter:
                    {
                        // Enter simulates a tap at SwitchRect's top-left corner, which Contains
                        // counts as inside, so the switch toggles as if it were touched; with the
                        // defaults that point is (185, 0). The key is reported as handled even
                        // when the control is disabled or locked and nothing changes. Every other
                        // key returns false.
                        OnTap(new GestureEventArgs(SwitchRect.X, SwitchRect.Y));
                        result = true;
                        break;
                    }
            }
            return result; 
        }
        #endregion
    }
}
