/*
 * A touch-style on/off switch control that paints a rounded box with an optional heading line on
 * top and, below it, an on/off image when enabled or an On/Off text when disabled. Tapping flips
 * SwitchOn and raises OnOptionsSelectedChanged, while mouse down/up and hold set Active, which
 * swaps the box background and the heading color. Painting draws into an offscreen bitmap sized to
 * the control. The heading band height comes from HeadTextHeight and the image band fills the
 * rest. Images, strings and the selection border color are static fields read once from the shared
 * resource managers.
 */
#region Using Derective
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using XmasCE.OS;
using System;
#endregion

namespace SOLVIZA.Windows.Forms
{
    public class ucSwitchButton : ucBaseControl
    {
        /// <summary>
        /// Static initializers run once per type, so every switch shares these values. Because
        /// Color is a struct, this color is copied at that moment.
        /// </summary>
        private static Color SelectedBorderColor = Resources.ThemesManager.Theme.LabelBoxSelectedBorderClr;
        private static Image _Off = Resources.ImagesManager.Control.Off;
        private static Image _Off_ReadOnly = Resources.ImagesManager.Control.Off_Readonly;
        private static Image _On = Resources.ImagesManager.Control.On;
        private static Image _On_ReadOnly = Resources.ImagesManager.Control.On_Readonly;
        /// <summary>
        /// These localized texts are looked up once, when the type is first used, so they follow
        /// the language active at that time.
        /// </summary>
        private static string _On_Text = Resources.StringsManager.GetString("On");
        private static string _Off_Text = Resources.StringsManager.GetString("Off");

        /// <summary>
        /// Raised when the switch is toggled.
        /// </summary>
        public event OnOptionsSelectedChangedHandler OnOptionsSelectedChanged;

        #region Public Property
        private bool _SwitchOn = false;
        [RefreshProperties(RefreshProperties.Repaint), Category("Appearance"), Bindable(true),
        Description("switch on/off."),
        DefaultValue(false)]
        public bool SwitchOn
        {
            get { return _SwitchOn; }
            set
            {
                // Repaints only on a real change. No event is raised here;
                // OnOptionsSelectedChanged is raised from OnTap only.
                if (_SwitchOn != value)
                {
                    _SwitchOn = value;
                    Refresh();
                }
            }
        }
        /// <summary>
        /// The designer writes SwitchOn only when it is true, matching DefaultValue(false).
        /// </summary>
        private bool ShouldSerializeSwitchOn()
        {
            return (_SwitchOn);
        }

        /// <summary>
        /// Each instance takes its starting color from the current theme when it is created.
        /// </summary>
        private Color _BoxBackColor = Resources.ThemesManager.Theme.LabelBoxBackColor;
        [Category("Appearance"), DefaultValue(typeof(Color), "255, 218, 185"), Description("表格背景色")]
        public Color BoxBackColor
        {
            get { return _BoxBackColor; }
            // No Refresh here, so a new color shows at the next paint.
            set { _BoxBackColor = value; }
        }
        /// <summary>
        /// Always false, so the designer never writes this color into generated code and the theme
        /// value is used at runtime.
        /// </summary>
        private bool ShouldSerializeBoxBackColor()
        {
            return false;
        }

        /// <summary>
        /// Font is written by the designer only when it differs from the constructor's font: Lucida
        /// Sans Unicode, 16, bold.
        /// </summary>
        private bool ShouldSerializeFont()
        {
            return ((!this.Font.Name.Equals("Lucida Sans Unicode")) ||
                    (this.Font.Size != 16) ||
                    (this.Font.Style != FontStyle.Bold));
        }
        /// <summary>
        /// Each instance owns its own Font object. It is disposed in Dispose unless the theme's
        /// StaticFontList contains it.
        /// </summary>
        private Font textFont = new Font("Lucida Sans Unicode", 16, FontStyle.Bold);
        /// <summary>
        /// 按钮显示文字字体
        /// </summary>
        [RefreshProperties(RefreshProperties.Repaint), Category("Appearance"), Bindable(true),
        Description("按钮显示文字字体。"),
        DefaultValue(typeof(Font), "Lucida Sans Unicode, 16pt, style=Bold"),
        EditorAttribute("System.Drawing.Design.FontEditor, System.Drawing.Design.FontEditor", typeof(System.Drawing.Design.UITypeEditor))]
        public Font TextFont
        {
            get { return this.textFont; }
            set
            {
                // In design mode the assignment is ignored entirely, so the field keeps its
                // current font.
                if (!ucBaseControl.IsDesignMode)
                {
                    if (this.textFont != value)
                    {
                        Font oldTF = this.textFont;
                        this.textFont = value;

                        // The replaced font is disposed only when it is not in the theme's
                        // StaticFontList, because fonts in that list are held by the theme.
                        if ((oldTF != null) && (!Resources.ThemesManager.Theme.StaticFontList.Contains(oldTF)))
                        {
                            oldTF.Dispose();
                            oldTF = null;
                        }
                    }
                }
            }
        }
        private bool ShouldSerializeTextFont()
        {
            return ((!this.textFont.Name.Equals("Lucida Sans Unicode")) ||
                    (this.textFont.Size != 16) ||
                    (this.textFont.Style != FontStyle.Bold));
        }

        private string headText = null;
        [RefreshProperties(RefreshProperties.Repaint), Category("Appearance"), Bindable(true),
        Description("取得或設定標題數值。")]
        public string HeadText
        {
            get
            {
                // The keyword takes precedence. If it is set and the lookup returns a non-empty
                // string, that string is returned; otherwise the method falls back to headText.
                // Example: keyword "Power" with no resource entry returns headText.
                if (!string.IsNullOrEmpty(this.LocalizableHeadTextKeyword))
                {
                    string text = Resources.StringsManager.GetString(this.LocalizableHeadTextKeyword);
                    if (!string.IsNullOrEmpty(text)) return text;
                }
                return headText;
            }
            set
            {
                // Unlike the keyword setter, this does not call Refresh.
                headText = value;
            }
        }
        private bool ShouldSerializeHeadText()
        {
            // Goes through the getter, so a heading that comes only from a localized resource also
            // counts as non-empty.
            return (!string.IsNullOrEmpty(this.HeadText));
        }

        private string localHeadTextKeyword = string.Empty;
        /// <summary>
        /// 顯示標題字串資源。
        /// </summary>
        [RefreshProperties(RefreshProperties.Repaint), Category("Appearance"), Bindable(true),
        Description("顯示標題字串資源。")]
        public string LocalizableHeadTextKeyword
        {
            get { return localHeadTextKeyword; }
            set
            {
                localHeadTextKeyword = value;
                // Repaints so the heading is looked up again with the new keyword.
                Refresh();
            }
        }
        private bool ShouldSerializeLocalizableTextKeyword()
        {
            return (!string.IsNullOrEmpty(this.LocalizableHeadTextKeyword));
        }

        /// <summary>
        /// Applied on both the left and the right in OnPaint. Example: Width 360 with padding 10
        /// gives a text width of 340 starting at x = 10.
        /// </summary>
        private int _TextPadding = 10;
        [RefreshProperties(RefreshProperties.Repaint), Category("Appearance"), Bindable(true),
        Description("設定按鈕顯示文字左邊或右邊空間。"),
        DefaultValue(10)]
        public int TextPadding
        {
            get { return _TextPadding; }
            set { _TextPadding = value; }
        }
        private bool ShouldSerializeTextPadding()
        {
            return false;
        }

        /// <summary>
        /// Height of the heading band at the top. The image band gets Height minus this value, for
        /// example 60 - 30 = 30.
        /// </summary>
        private int headTextHeight = 30;
        [RefreshProperties(RefreshProperties.Repaint), Category("Appearance"), Bindable(true),
        Description("取得或設定標題文字列高度。"),
        DefaultValue(30)]
        public int HeadTextHeight
        {
            get { return this.headTextHeight; }
            set { this.headTextHeight = value; }
        }
        private bool ShouldSerializeHeadTextHeight()
        {
            return (this.headTextHeight != 30);
        }

        /// <summary>
        /// Passed to GraphicsHelper.DrawString for both the heading and the disabled On/Off text.
        /// </summary>
        private bool autoAdjustmentFont = true;
        [RefreshProperties(RefreshProperties.Repaint), Category("Appearance"), Bindable(true),
        Description("是否依據文字寬度自動縮放字型。")]
        public bool AutoAdjustmentFont
        {
            get { return this.autoAdjustmentFont; }
            set { this.autoAdjustmentFont = value; }
        }
        private bool ShouldSerializeAutoAdjustmentFont()
        {
            return (!this.autoAdjustmentFont);
        }

        /// <summary>
        /// When true, OnPaint uses the theme's activated background and heading colors.
        /// </summary>
        private bool active = false;
        [RefreshProperties(RefreshProperties.Repaint), Category("Appearance"), Bindable(true),
        Description("Ｇet or Set button active)."),
        DefaultValue(false)]
        public bool Active
        {
            get { return this.active; }
            set
            {
                if (this.active != value)
                {
                    this.active = value;
                    Refresh();
                }
            }
        }
        private bool ShouldSerializeActive()
        {
            return (this.active);
        }

        private bool isEllipsis = false;
        [RefreshProperties(RefreshProperties.Repaint), Category("Appearance"), Bindable(true),
        Description("是否對文字採用Ellipsis方式作縮略處理.(縮略長的文字, 加...)"),
        DefaultValue(false)]
        /// <summary>
        /// 字串長度過長，是否以Ellipsis方式處理。
        /// </summary>
        public bool IsEllipsis
        {
            get { return isEllipsis; }
            set { isEllipsis = value; }
        }
        /// <summary>
        /// 是否序列化Ellipsis值。
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeIsEllipsis() { return isEllipsis; }
        /// <summary>
        /// 物件不再使用時, 所做的清除動作。
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Any exception during cleanup is swallowed, and the finally block makes base.Dispose
            // run in every case.
            try
            {
                if (disposing)
                {
                    headText = string.Empty;
                    LocalizableHeadTextKeyword = string.Empty;

                    // Follows the same ownership rule as the TextFont setter: fonts in the theme's
                    // StaticFontList are not disposed here.
                    if ((!ucBaseControl.IsDesignMode) && (textFont != null) && (!Resources.ThemesManager.Theme.StaticFontList.Contains(textFont)))
                    {
                        textFont.Dispose();
                        textFont = null;
                    }
                }
            }
            catch { }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// 類別建構子
        /// </summary>
        public ucSwitchButton()
            : base()
        {
            // Layout is suspended while size and appearance are set. ResumeLayout(false) then
            // resumes without forcing a layout pass.
            SuspendLayout();
            Size = new System.Drawing.Size(360, 60);
            
            BackColor = Resources.ThemesManager.Theme.WorkspaceBackClr;
            ForeColor = Resources.ThemesManager.Theme.LabelBoxHeadTextForeClr;
            // These values are the ones ShouldSerializeFont compares against, so this default is
            // not serialized.
            Font = new Font("Lucida Sans Unicode", 16, FontStyle.Bold);

            ResumeLayout(false);
        }
        #endregion

        #region Overridden Members
        /// <summary>
        /// 略過背景繪圖程序，提升系統效能。
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) { }
        /// <summary>
        /// 處理繪圖事件。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // All drawing goes to an offscreen bitmap that is copied to the screen once. Since
            // OnPaintBackground does nothing, this bitmap covers the whole client area. Both the
            // bitmap and its Graphics are disposed at the end.
            Bitmap bitmap = new Bitmap(Width, Height);
            Graphics g = Graphics.FromImage(bitmap);

            int textWidth = Width - (TextPadding * 2);
            Rectangle headTextRec = new Rectangle(TextPadding, 0, textWidth, HeadTextHeight);
            Rectangle imageRec = new Rectangle(TextPadding, HeadTextHeight, textWidth, Height - HeadTextHeight);

            // Clearing with BackColor fills the corners left outside the rounded box.
            g.Clear(BackColor);
      
            Color backColor = Active ? Resources.ThemesManager.Theme.LabelBoxActivedBackColor : BoxBackColor;
            // The rounded box fills the full control with corner radius 8, using the same color
            // for border and fill.
            Native.RoundRect(g, DashStyle.Solid, 1, backColor, backColor, new Rectangle(0, 0, Width, Height), 8,8);

            string headText = HeadText;
            if (!string.IsNullOrEmpty(headText))
            {
                Color headForeCor;
                // A disabled control always uses the disabled color, whatever Active is. When
                // enabled, Active chooses the activated color and otherwise ForeColor is used.
                if (Enabled)
                {
                    headForeCor = Active ? Resources.ThemesManager.Theme.LabelBoxTextActivedForeClr : ForeColor;
                }
                else
                    headForeCor = Resources.ThemesManager.Theme.LabelBoxTextDisabledForeClr;

                GraphicsHelper.DrawString(g, headText, Font, headForeCor, headTextRec,
                    Alignment.MiddleLeft, AutoAdjustmentFont, IsEllipsis);
            }

            Image backgrounImage = null;
            string drawString = string.Empty;
            // An enabled switch shows an image. A disabled switch shows the localized On or Off
            // text in the disabled color.
            if (Enabled)
            {
                backgrounImage = (SwitchOn)? _On : _Off;
            }
            else
            {
                drawString = (SwitchOn) ? _On_Text : _Off_Text;
                
            }

            // The text branch runs whenever no image was chosen, which covers the disabled case.
            if(backgrounImage !=null)
            {
                GraphicsHelper.DrawImageWithDefaultColorKey(g, backgrounImage, imageRec, Alignment.MiddleRight);
            }
            else
            {
                GraphicsHelper.DrawString(g, drawString, Font, Resources.ThemesManager.Theme.LabelBoxTextDisabledForeClr, imageRec,
                    Alignment.MiddleRight, AutoAdjustmentFont, IsEllipsis);
            }

            if (Selected)
            {
                // The selection border is inset by 1 pixel on every side, drawn 2 wide, with
                // corner radius 24.
                GraphicsHelper.DrawHollowRoundRectangle(g, DashStyle.Solid, 2, SelectedBorderColor, new Rectangle(ClientRectangle.X + 1, ClientRectangle.Y + 1, ClientRectangle.Width - 2, ClientRectangle.Height - 2), 24, 24);
            }

            e.Graphics.DrawImage(bitmap, new Point(0, 0));
            g.Dispose();
            bitmap.Dispose();
        }

        protected override void OnTap(GestureEventArgs e)
        {
            // Taps are ignored while the control is disabled or Locked.
            if (Enabled && !Locked)
            {
                Utils.TouchingSound();

                //按下開關
                this.Active = false;
                // Toggling through the property triggers the repaint.
                this.SwitchOn = !this.SwitchOn;

                if (this.OnOptionsSelectedChanged != null)
                {
                    // Handlers receive this control as sender and null as the event arguments.
                    this.OnOptionsSelectedChanged(this, null);
                }

                this.Active = false;
            }
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (Enabled && !Locked)
            {
                // Active stays true while the pointer is down, showing the pressed look.
                // base.OnMouseDown runs only when the press is accepted.
                this.Active = true;
                base.OnMouseDown(e);
            }
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (Enabled && !Locked)
            {
                // Clears the pressed look. As with mouse down, base runs only when the control is
                // enabled and not Locked.
                this.Active = false;
                base.OnMouseUp(e);
            }
        }
        protected override void OnHold(GestureEventArgs e)
        {
            // Unlike tap and mouse handling, hold checks only Locked and not Enabled.
            if (!Locked)
            {
                Utils.TouchingSound();

                //按下開關
                this.Active = true;
                base.OnHold(e);
            }
        }
        #endregion

        #region Event-Handlers

        public override bool ProcessKeyUp(XKeyEventArgs e)
        {
            // Returns true only for Enter, to report the key as handled; every other key returns
            // false.
            bool prc = false;

            Keys kCode = e.KeyCode;
            switch (kCode)
            {
                case Keys.Enter:
                    // Passes this control's window handle to Utils.OnTouch, so the Enter key goes
                    // through the touch handling path.
                    Utils.OnTouch(this.Handle);
                    prc = true;
                    break;
            }

            return prc;
        }
        #endregion
    }
}
