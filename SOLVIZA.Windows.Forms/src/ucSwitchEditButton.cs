/*
 * Draws and drives a two-part toggle control: an upper switch zone with a head image and text and
 * an on/off indicator, and a lower edit zone that shows a value text. The edit zone is available
 * only while SwitchOn equals EditZoneEnabledWhenSwitchOn. Mouse down and hold set the Active or
 * EditZoneActive highlight flags, and mouse up or tap clear them. A tap inside an available edit
 * zone raises OnEditZoneTapped, and a tap anywhere else flips SwitchOn and raises
 * OnOptionsSelectedChanged. Key-up handling moves the selection between the whole control and the
 * edit zone. OnPaint renders every state into an off-screen bitmap and copies it to the screen in
 * one step.
 */
using System;
using System.Text;
using System.Windows.Forms;
using XmasCE.OS;
using XmasCE.IO.Log;
using System.Drawing;
using System.Drawing.Drawing2D;
using SOLVIZA.Resources;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// ucSwitchEditButton
    /// </summary>
    public class ucSwitchEditButton : ucBaseControl
    {
        #region Field

        /// <summary>
        /// Vertical gap in pixels between the bottom of the switch zone and the top of the edit
        /// zone. EditRect, OnPaint and the hit tests in the input handlers all use it, so changing
        /// it moves the edit zone everywhere at once.
        /// </summary>
        private const int Seperate_Zone_Height = 5;

        /// <summary>
        /// Used only to place the divider line. Half of it, rounded up, is added to
        /// SwitchZoneHeight: 60 + ceil(2 / 2) = 61.
        /// </summary>
        private const int Seperate_Line_With = 2;
        #endregion

        #region Event
        /// <summary>
        /// Backing delegate for OnOptionsSelectedChanged. It is invoked only from OnTap after
        /// SwitchOn has been flipped, and it always receives null event arguments.
        /// </summary>
        private OnOptionsSelectedChangedHandler optionsSelectedChanged = null;

        public event OnOptionsSelectedChangedHandler OnOptionsSelectedChanged
        {
            add
            {
                optionsSelectedChanged += value;
            }
            remove
            {
                optionsSelectedChanged -= value;
            }
        }

        /// <summary>
        /// Backing delegate for OnEditZoneTapped. It is raised only by a tap inside EditRect while
        /// the edit zone is available, and that tap does not toggle the switch.
        /// </summary>
        private GestureEventHandler editZoneTapped = null;

        public event GestureEventHandler OnEditZoneTapped
        {
            add
            {
                editZoneTapped += value;
            }
            remove
            {
                editZoneTapped -= value;
            }
        }

        #endregion
        #region Property

        /// <summary>
        /// Switch state. It decides which toggle image or text is drawn and, together with
        /// EditZoneEnabledWhenSwitchOn, whether the edit zone reacts to input.
        /// </summary>
        private bool _SwitchOn = false;

        public bool SwitchOn
        {
            get
            {
                return _SwitchOn;
            }
            set
            {
                // Repaints only on a real change, so assigning the same value does not redraw.
                if (_SwitchOn != value)
                {
                    _SwitchOn = value;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Designer convention: the value is written to designer code only when it is true, which
        /// is not the default.
        /// </summary>
        private bool ShouldSerializeSwitchOn()
        {
            return _SwitchOn;
        }

        /// <summary>
        /// When true, the edit zone is usable while the switch is on; when false, it is usable
        /// while the switch is off. Every edit-zone branch in this class tests this flag first and
        /// then SwitchOn.
        /// </summary>
        private bool _EditZoneEnabledWhenSwitchOn = true;

        public bool EditZoneEnabledWhenSwitchOn
        {
            get
            {
                return _EditZoneEnabledWhenSwitchOn;
            }
            set
            {
                if (_EditZoneEnabledWhenSwitchOn != value)
                {
                    _EditZoneEnabledWhenSwitchOn = value;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Written to designer code only when it differs from its default of true.
        /// </summary>
        private bool ShouldSerializeEditZoneEnabledWhenSwitchOn()
        {
            return !_EditZoneEnabledWhenSwitchOn;
        }

        /// <summary>
        /// Overrides the base selection so that deselecting the control also drops the edit-zone
        /// selection. The next selection then starts with the whole control highlighted.
        /// </summary>
        public override bool Selected
        {
            get
            {
                return base.Selected;
            }
            set
            {
                if (base.Selected != value)
                {
                    base.Selected = value;
                    // Only the false transition is handled. Selecting the control again keeps
                    // EditZoneSelected false until a Down key moves focus into the edit zone.
                    if (!base.Selected)
                        EditZoneSelected = false;
                }
            }
        }

        /// <summary>
        /// Sub-selection inside a selected control. It is set only inside this class, by
        /// ProcessKeyUp and the Selected override. OnPaint and the Return key use it to target the
        /// edit zone instead of the whole control.
        /// </summary>
        private bool _EditZoneSelected = false;

        public bool EditZoneSelected
        {
            get
            {
                return _EditZoneSelected;
            }
            // The setter is protected, so outside code can read the edit-zone selection but cannot
            // move it.
            protected set
            {
                if (_EditZoneSelected != value)
                {
                    _EditZoneSelected = value;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// A runtime-only state that is never written to designer code.
        /// </summary>
        private bool ShouldSerializeEditZoneSelected()
        {
            return false;
        }

        /// <summary>
        /// Area below the switch zone and the gap, full width, down to the bottom edge. With the
        /// default 360x125 size and a SwitchZoneHeight of 60 it is (0, 65, 360, 60). The height
        /// becomes zero or negative if SwitchZoneHeight + 5 reaches Height.
        /// </summary>
        public Rectangle EditRect
        {
            get
            {
                return new Rectangle(0, this.SwitchZoneHeight + ucSwitchEditButton.Seperate_Zone_Height, this.Width, this.Height - this.SwitchZoneHeight - ucSwitchEditButton.Seperate_Zone_Height);
            }
        }

        private bool ShouldSerializeEditRect()
        {
            return false;
        }

        /// <summary>
        /// The fill colour for the rounded box when it is not Active. It takes its default from the
        /// current theme when the instance is created.
        /// </summary>
        private Color _BoxBackColor = SOLVIZA.Resources.ThemesManager.Theme.LabelBoxBackColor;

        public Color BoxBackColor
        {
            get
            {
                return _BoxBackColor;
            }

            // Does not repaint; the new colour shows on the next paint.
            set
            {
                _BoxBackColor = value;
            }
        }

        private bool ShouldSerializeBoxBackColor()
        {
            return false;
        }

        /// <summary>
        /// Compares Font with the face the constructor assigns, so the designer writes Font only
        /// when it differs from that default.
        /// </summary>
        private bool ShouldSerializeFont()
        {
            return !Font.Name.Equals("Lucida Sans Unicode") ||
                                                  Font.Size != 16f ||
                                                  Font.Style != FontStyle.Bold;
        }

        /// <summary>
        /// Font used only for the edit-zone value text. The head text and the toggle text are drawn
        /// with Font.
        /// </summary>
        private Font textFont = new Font("Lucida Sans Unicode",
                                                  16f, FontStyle.Bold);

        public Font TextFont
        {
            get
            {
                return textFont;
            }
            // In design mode the assignment is ignored entirely. At run time the previous font is
            // disposed after the swap unless it is in the theme's StaticFontList, so a font passed
            // here ends up being disposed by this control when it is later replaced or disposed.
            set
            {
                if (!ucBaseControl.IsDesignMode)
                {
                    if (textFont != value)
                    {
                        Font tf = textFont;
                        textFont = value;
                        // The old font is disposed only after the field already points at the new
                        // value, so the field never refers to a disposed font.
                        if (tf != null && !SOLVIZA.Resources.ThemesManager.Theme.StaticFontList.Contains(tf))
                        {
                            tf.Dispose();
                            tf = null;
                        }
                    }
                }
            }
        }

        private bool ShouldSerializeTextFont()
        {
            return !textFont.Name.Equals("Lucida Sans Unicode") ||
                                                  textFont.Size != 16f ||
                                                  textFont.Style != FontStyle.Bold;
        }

        private string headText = null;

        /// <summary>
        /// A localized string is preferred. If LocalizableHeadTextKeyword is set and the lookup
        /// returns a non-empty string, that string wins; otherwise the plain headText is returned,
        /// which may be null.
        /// </summary>
        public string HeadText
        {
            get
            {
                if (!string.IsNullOrEmpty(LocalizableHeadTextKeyword))
                {
                    string strText = SOLVIZA.Resources.StringsManager.GetString(LocalizableHeadTextKeyword);
                    if (!string.IsNullOrEmpty(strText))
                        return strText;
                }
                return headText;
            }
            // Does not repaint, unlike the keyword setter; the new text appears on the next paint.
            set
            {
                headText = value;
            }
        }

        /// <summary>
        /// Tests the resolved HeadText, so a localized lookup result also counts as a value to
        /// write to designer code.
        /// </summary>
        private bool ShouldSerializeHeadText()
        {
            return !string.IsNullOrEmpty(HeadText);
        }


        private Image _HeadImage=null;

        public Image HeadImage
        {
            get
            {
                return _HeadImage;
            }
            set
            {
                // Refresh runs on every assignment, including an assignment of the same image.
                _HeadImage = value;
                Refresh();
            }
        }

        private bool ShouldSerializeHeadImage()
        {
            return false;
        }

        /// <summary>
        /// Key passed to StringsManager.GetString by HeadText. An empty key turns localization off.
        /// </summary>
        private string localHeadTextKeyword = string.Empty;

        public string LocalizableHeadTextKeyword
        {
            get
            {
                return localHeadTextKeyword;
            }
            set
            {
                localHeadTextKeyword = value;
                Refresh();
            }
        }

        private bool ShouldSerializeLocalizableTextKeyword()
        {
            return !string.IsNullOrEmpty(LocalizableHeadTextKeyword);
        }


        /// <summary>
        /// Horizontal inset in pixels on both sides of every text and image rectangle in OnPaint.
        /// Each line is Width - 2 * TextPadding wide, for example 360 - 20 = 340.
        /// </summary>
        private int _TextPadding = 10;

        public int TextPadding
        {
            get
            {
                return _TextPadding;
            }
            set
            {
                _TextPadding = value;
            }
        }

        private bool ShouldSerializeTextPadding()
        {
            return false;
        }

        /// <summary>
        /// Height of the head line at the top of the switch zone. The toggle indicator takes the
        /// rest of the switch zone below it, so this should stay below SwitchZoneHeight.
        /// </summary>
        private int headTextHeight = 30;


        public int HeadTextHeight
        {
            get
            {
                return headTextHeight;
            }
            set
            {
                headTextHeight = value;
            }
        }

        private bool ShouldSerializeHeadTextHeight()
        {
            return headTextHeight != 30;
        }

        /// <summary>
        /// Height of the upper zone, holding the head line and the toggle. It also sets the top of
        /// EditRect, the divider position and all edit-zone hit tests.
        /// </summary>
        private int _switchZoneHeight = 60;


        public int SwitchZoneHeight
        {
            get
            {
                return _switchZoneHeight;
            }
            // Does not repaint, so a layout change needs a later Refresh to appear.
            set
            {
                _switchZoneHeight = value;

            }
        }

        private bool ShouldSerializeSwitchZoneHeight()
        {
            return _switchZoneHeight != 60;
        }

        /// <summary>
        /// Value text drawn right-aligned in the edit zone with TextFont. Nothing is drawn when it
        /// is null or empty.
        /// </summary>
        private string _EditValueText = string.Empty;

        public string EditValueText
        {
            get
            {
                return _EditValueText;
            }
            set
            {
                _EditValueText = value;
                Refresh();
            }
        }

        private bool ShouldSerializeEditValueText()
        {
            return !string.IsNullOrEmpty(_EditValueText);
        }


        /// <summary>
        /// Colour of the value text while the edit zone is available and the control is enabled but
        /// not Active.
        /// </summary>
        private Color valueTextForeColor = SOLVIZA.Resources.ThemesManager.Theme.LabelBoxValueTextForeClr;

        public Color ValueTextForeColor
        {
            get
            {
                return valueTextForeColor;
            }
            set
            {
                valueTextForeColor = value;
            }
        }

        private bool ShouldSerializeValueTextForeColor()
        {
            return false;
        }

        /// <summary>
        /// Passed to GraphicsHelper.DrawString for the head, toggle and value texts.
        /// </summary>
        private bool autoAdjustmentFont = true;

        /// <summary>
        /// 获取或设置当文字过长时,控件是否自动使用适合的字体显示
        /// </summary>
        public bool AutoAdjustmentFont
        {
            get
            {
                return autoAdjustmentFont;
            }
            set
            {
                autoAdjustmentFont = value;
            }
        }

        private bool ShouldSerializeAutoAdjustmentFont()
        {
            return !autoAdjustmentFont;
        }


        /// <summary>
        /// Set by mouse down or hold outside the usable edit zone and cleared by mouse up and tap.
        /// While true, the whole box gets the theme's active background and the texts use the
        /// active text colour.
        /// </summary>
        private bool active = false;

        public bool Active
        {
            get
            {
                return active;
            }
            set
            {
                if (active != value)
                {
                    active = value;
                    Refresh();
                }
            }
        }

        private bool ShouldSerializeActive()
        {
            return active;
        }

        /// <summary>
        /// Like Active, but only for the edit zone. Handlers set it only when the press lands
        /// inside EditRect while that zone is available, and OnPaint then fills only EditRect with
        /// the active colour.
        /// </summary>
        private bool _EditZoneActive = false;

        public bool EditZoneActive
        {
            get
            {
                return _EditZoneActive;
            }
            set
            {
                if (_EditZoneActive != value)
                {
                    _EditZoneActive = value;
                    Refresh();
                }
            }
        }

        private bool ShouldSerializeEditZoneActive()
        {
            return _EditZoneActive;
        }

        /// <summary>
        /// Forwarded to every GraphicsHelper.DrawString call in OnPaint.
        /// </summary>
        private bool isEllipsis = false;

        public bool IsEllipsis
        {
            get
            {
                return isEllipsis;
            }
            set
            {
                isEllipsis = value;
            }
        }

        private bool ShouldSerializeIsEllipsis()
        {
            return isEllipsis;
        }

        #endregion

        #region Method
        /// <summary>
        /// Layout is suspended while the size, colours and font are set. The font is the same face
        /// and size that ShouldSerializeFont treats as the default.
        /// </summary>
        public ucSwitchEditButton()
        {
            this.SuspendLayout();
            this.Size = new Size(360, 125);
            this.BackColor = SOLVIZA.Resources.ThemesManager.Theme.WorkspaceBackClr;
            this.ForeColor = SOLVIZA.Resources.ThemesManager.Theme.LabelBoxHeadTextForeClr;
            Font = new Font("Lucida Sans Unicode", 16f, FontStyle.Bold);
            // Assigns false to a field that already holds false, so the setter returns without
            // calling Refresh.
            this.EditZoneSelected = false;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Clears the text sources and, outside design mode, disposes textFont unless it belongs to
        /// the theme's StaticFontList. Any exception in this cleanup is swallowed, and base.Dispose
        /// always runs from the finally block.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    headText = string.Empty;
                    // This goes through the property setter, which also calls Refresh.
                    LocalizableHeadTextKeyword = string.Empty;

                    if (!ucBaseControl.IsDesignMode)
                    {
                        if (textFont != null && !SOLVIZA.Resources.ThemesManager.Theme.StaticFontList.Contains(textFont))
                        {
                            textFont.Dispose();
                            textFont = null;
                        }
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

        /// <summary>
        /// Left empty so that no default background is erased before OnPaint. OnPaint covers the
        /// whole surface with its bitmap anyway.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {

        }

        /// <summary>
        /// The static theme colour, images and On/Off strings are read once when the type is first
        /// used and are shared by every instance. A later theme or language change is not picked up
        /// by these fields.
        /// </summary>
        private static Color SelectedBorderColor = SOLVIZA.Resources.ThemesManager.Theme.LabelBoxSelectedBorderClr;

        private static Image _Off = SOLVIZA.Resources.ImagesManager.Control.Off;
        private static Image _Off_ReadOnly = SOLVIZA.Resources.ImagesManager.Control.Off_Readonly;
        private static Image _On = SOLVIZA.Resources.ImagesManager.Control.On;
        private static Image _On_ReadOnly = SOLVIZA.Resources.ImagesManager.Control.On_Readonly;
        private static string _On_Text = SOLVIZA.Resources.StringsManager.GetString("On");
        private static string _Off_Text = SOLVIZA.Resources.StringsManager.GetString("Off");


        /// <summary>
        /// Builds the whole frame on a bitmap in order: background, zone fills and divider, head
        /// image and text, toggle, value text, then the selection border, which goes on top. The
        /// bitmap is then copied in one call. With the defaults the head line is (10, 0, 340, 30),
        /// the toggle line is (10, 30, 340, 30) and the value line is (10, 65, 340, 60).
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Bitmap bmp = new Bitmap(Width, Height);
            Graphics g = Graphics.FromImage(bmp);
            int totalTextperLineWith = Width - 2 * TextPadding;
            Rectangle headTextRectangle = new Rectangle(TextPadding, 0, totalTextperLineWith, HeadTextHeight);
            Rectangle SwitchTextRectangle = new Rectangle(TextPadding, HeadTextHeight, totalTextperLineWith, SwitchZoneHeight - HeadTextHeight);
            Rectangle EditTextRectangle = new Rectangle(TextPadding, SwitchZoneHeight + ucSwitchEditButton.Seperate_Zone_Height, totalTextperLineWith, Height - SwitchZoneHeight - ucSwitchEditButton.Seperate_Zone_Height);

            #region 绘制底图
            g.Clear(BackColor);
            //画控件

            Color c1 = Active ? SOLVIZA.Resources.ThemesManager.Theme.LabelBoxActivedBackColor : BoxBackColor;
            // The full-size rounded box uses the active colour while Active and BoxBackColor
            // otherwise. The bitmap is first cleared with BackColor, so the corners outside the
            // rounding show BackColor.
            Native.RoundRect(g, DashStyle.Solid, 1, c1, c1, new Rectangle(0, 0, Width, Height), 8, 8);

            // The edit zone gets its own active fill only while it is available. The check matches
            // SwitchOn against EditZoneEnabledWhenSwitchOn, the same way as the input handlers.
            if (EditZoneEnabledWhenSwitchOn)
            {
                if (SwitchOn && EditZoneActive)
                {
                    c1 = SOLVIZA.Resources.ThemesManager.Theme.LabelBoxActivedBackColor;
                    Native.RoundRect(g, DashStyle.Solid, 1, c1, c1, EditRect, 8, 8);
                }
            }
            else
            {
                if (!SwitchOn && EditZoneActive)
                {
                    c1 = SOLVIZA.Resources.ThemesManager.Theme.LabelBoxActivedBackColor;
                    Native.RoundRect(g, DashStyle.Solid, 1, c1, c1, EditRect, 8, 8);
                }
            }

            // Divider drawn in BackColor so that it looks like a cut between the two zones. With
            // the defaults it sits at y = 61, inside the 5-pixel gap.
            int seperateHeight = SwitchZoneHeight + (int)Math.Ceiling((double)ucSwitchEditButton.Seperate_Line_With / 2);
            Pen p = new Pen(BackColor);
            g.DrawLine(p, 0, seperateHeight, Width, seperateHeight);
            p.Dispose();

            #endregion

            if (HeadImage != null)
            {
                // The image goes before the text in the head line. The head rectangle passed in by
                // reference is narrowed to the space left for the text.
                System.Drawing.Rectangle rt = TextImageRelation.CalculateTextImageRelationRectangle(TextImageRelationStyle.ImageBeforeText, headTextRectangle,  HeadImage, out headTextRectangle, this.HeadTextHeight);
                GraphicsHelper.DrawImageWithDefaultColorKey(g, HeadImage, rt, Alignment.MiddleLeft);
            }

            string tex = HeadText;
            if (!string.IsNullOrEmpty(tex))
            {
                // The head text uses the theme's disabled colour whenever the control is disabled,
                // whatever Active is set to.
                Color tempColor;
                if (Enabled)
                {
                    tempColor = Active ? SOLVIZA.Resources.ThemesManager.Theme.LabelBoxTextActivedForeClr : ForeColor;
                }
                else
                {
                    tempColor = SOLVIZA.Resources.ThemesManager.Theme.LabelBoxTextDisabledForeClr;
                }
                GraphicsHelper.DrawString(g, tex, Font, tempColor, headTextRectangle, Alignment.MiddleLeft, AutoAdjustmentFont, IsEllipsis);
            }

            Image toggleImg = null;
            string toggleText = string.Empty;
            // An enabled control shows the On/Off image. A disabled control shows the localized
            // On/Off text in the disabled colour instead, so toggleImg stays null and the else
            // branch draws the text.
            if (Enabled)
            {
                toggleImg = SwitchOn ? _On : _Off;
            }
            else
            {
                toggleText = SwitchOn ? _On_Text : _Off_Text;
            }
            if (toggleImg != null)
            {
           
                GraphicsHelper.DrawImageWithDefaultColorKey(g, toggleImg, SwitchTextRectangle, Alignment.MiddleRight);
            }
            else
            {
                GraphicsHelper.DrawString(g, toggleText, Font, SOLVIZA.Resources.ThemesManager.Theme.LabelBoxTextDisabledForeClr, SwitchTextRectangle, Alignment.MiddleRight, AutoAdjustmentFont, IsEllipsis);
            }

            Color tempCl;
            // The value text is drawn in the normal or active colour only when the control is
            // enabled and the edit zone is available. Otherwise it is greyed with the disabled
            // colour.
            if (EditZoneEnabledWhenSwitchOn)
            {
                if (Enabled && SwitchOn)
                    tempCl = Active ? SOLVIZA.Resources.ThemesManager.Theme.LabelBoxTextActivedForeClr : ValueTextForeColor;
                else
                    tempCl = SOLVIZA.Resources.ThemesManager.Theme.LabelBoxTextDisabledForeClr;
            }
            else
            {
                if (Enabled && !SwitchOn)
                    tempCl = Active ? SOLVIZA.Resources.ThemesManager.Theme.LabelBoxTextActivedForeClr : ValueTextForeColor;
                else
                    tempCl = SOLVIZA.Resources.ThemesManager.Theme.LabelBoxTextDisabledForeClr;
            }
            if (!string.IsNullOrEmpty(EditValueText))
            {
                GraphicsHelper.DrawString(g, EditValueText, TextFont, tempCl, EditTextRectangle, Alignment.MiddleRight, AutoAdjustmentFont, IsEllipsis);
            }

            // The 2-pixel border is inset by 1 pixel so that it stays inside the bounds. It goes
            // around EditRect when the edit zone is available and sub-selected; otherwise it goes
            // around the whole client area.
            if (Selected)
            {
                if (EditZoneEnabledWhenSwitchOn)
                {
                    if (SwitchOn && EditZoneSelected)
                    {
                        GraphicsHelper.DrawHollowRoundRectangle(g, DashStyle.Solid, 2, SelectedBorderColor, new Rectangle(this.EditRect.X + 1, this.EditRect.Y + 1, this.EditRect.Width - 2, this.EditRect.Height - 2), 24, 24);
                    }
                    else
                    {
                        GraphicsHelper.DrawHollowRoundRectangle(g, DashStyle.Solid, 2, SelectedBorderColor, new Rectangle(this.ClientRectangle.X + 1, this.ClientRectangle.Y + 1, this.ClientRectangle.Width - 2, this.ClientRectangle.Height - 2), 24, 24);
                    }
                }
                else
                {
                    if (!SwitchOn && EditZoneSelected)
                    {
                        GraphicsHelper.DrawHollowRoundRectangle(g, DashStyle.Solid, 2, SelectedBorderColor, new Rectangle(this.EditRect.X + 1, this.EditRect.Y + 1, this.EditRect.Width - 2, this.EditRect.Height - 2), 24, 24);
                    }
                    else
                    {
                        GraphicsHelper.DrawHollowRoundRectangle(g, DashStyle.Solid, 2, SelectedBorderColor, new Rectangle(this.ClientRectangle.X + 1, this.ClientRectangle.Y + 1, this.ClientRectangle.Width - 2, this.ClientRectangle.Height - 2), 24, 24);
                    }
                }
            }


            // Copying the finished bitmap in one call means the screen never shows a partly drawn
            // frame. Both the bitmap and its Graphics are disposed on each paint.
            e.Graphics.DrawImage(bmp, 0, 0);
            g.Dispose();
            bmp.Dispose();
        }

        /// <summary>
        /// Clears both highlight flags set during the press, then decides the action. A tap inside
        /// an available edit zone raises only editZoneTapped and returns. Any other tap flips
        /// SwitchOn and raises optionsSelectedChanged. Disabled or locked controls ignore taps
        /// completely.
        /// </summary>
        protected override void OnTap(GestureEventArgs e)
        {
            if (Enabled && !Locked)
            {
                Utils.TouchingSound();
                Active = false;
                EditZoneActive = false;

                if (EditZoneEnabledWhenSwitchOn)
                {
                    if (SwitchOn)
                    {
                        // The hit test runs against the state from before the tap. Once the switch
                        // flips, the edit zone can change availability on the next input.
                        if (EditRect.Contains(e.X, e.Y))
                        {
                            if (editZoneTapped != null)
                                editZoneTapped(this, null);
                            return;
                        }
                    }
                }
                else
                {
                    if (!SwitchOn)
                    {
                        if (EditRect.Contains(e.X, e.Y))
                        {
                            if (editZoneTapped != null)
                                editZoneTapped(this, null);
                            return;
                        }
                    }
                }
                // Setting SwitchOn repaints through its setter before listeners are notified, so
                // handlers see the new state already drawn.
                SwitchOn = !SwitchOn;

                if (optionsSelectedChanged != null)
                {
                    optionsSelectedChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Chooses which highlight to show while pressed. EditZoneActive is set if the press is
        /// inside an available edit zone; Active is set otherwise. The base handler runs only when
        /// the control is enabled and not locked.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (Enabled && !Locked)
            {
                if (EditZoneEnabledWhenSwitchOn)
                {
                    if (SwitchOn)
                    {
                        if (EditRect.Contains(e.X, e.Y))
                            EditZoneActive = true;
                        else
                            Active = true;
                    }
                    else
                    {
                        Active = true;
                    }
                }
                else
                {
                    if (!SwitchOn)
                    {
                        if (EditRect.Contains(e.X, e.Y))
                            EditZoneActive = true;
                        else
                            Active = true;
                    }
                    else
                    {
                        Active = true;
                    }
                }
                base.OnMouseDown(e);
            }
        }

        /// <summary>
        /// Releasing clears both highlights. A disabled or locked control keeps whatever flags it
        /// had and skips the base handler.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (Enabled && !Locked)
            {
                Active = false;
                EditZoneActive = false;
                base.OnMouseUp(e);
            }
        }

        /// <summary>
        /// Same highlight choice as OnMouseDown, but only Locked is checked here, not Enabled. The
        /// flags are cleared later by mouse up or tap.
        /// </summary>
        protected override void OnHold(GestureEventArgs e)
        {
            if (!Locked)
            {
                Utils.TouchingSound();
                if (EditZoneEnabledWhenSwitchOn)
                {
                    if (SwitchOn)
                    {
                        if (EditRect.Contains(e.X, e.Y))
                            EditZoneActive = true;
                        else
                            Active = true;
                    }
                    else
                        Active = true;
                }
                else
                {
                    if (!SwitchOn)
                    {
                        if (EditRect.Contains(e.X, e.Y))
                            EditZoneActive = true;
                        else
                            Active = true;
                    }
                    else
                        Active = true;
                }


                base.OnHold(e);
            }
        }

        #region 按键处理

        /// <summary>
        /// Returns true when the key was consumed and false otherwise. Left and Right are never
        /// consumed, and any key not listed also returns false.
        /// </summary>
        public override bool ProcessKeyUp(XKeyEventArgs e)
        {
            bool result = false;

            switch (e.KeyCode)
            {
                // check for return key
                case (Keys.Return):
                    {
                        // When the edit zone is available and sub-selected, the screen position of
                        // EditRect's top-left corner is passed to Utils.OnTouch along with the
                        // handle. Otherwise only the handle is passed. Return always reports true.
                        if (EditZoneEnabledWhenSwitchOn)
                        {
                            if (SwitchOn && EditZoneSelected)
                            {
                                Point p = this.PointToScreen(new Point(EditRect.X, EditRect.Y));
                                Utils.OnTouch(Handle, p.X, p.Y);
                            }
                            else
                                Utils.OnTouch(Handle);
                        }
                        else
                        {
                            if (!SwitchOn && EditZoneSelected)
                            {
                                Point p = this.PointToScreen(new Point(EditRect.X, EditRect.Y));
                                Utils.OnTouch(Handle, p.X, p.Y);
                            }
                            else
                                Utils.OnTouch(Handle);
                        }
                        result = true;
                        break;
                    }
                // Up leaves the edit zone and goes back to the whole control. It is consumed only
                // when the edit zone is available and currently selected.
                case (Keys.Up):
                    {
                        if (EditZoneEnabledWhenSwitchOn)
                        {
                            if (SwitchOn && EditZoneSelected)
                            {
                                EditZoneSelected = false;
                                result = true;
                            }
                        }
                        else
                        {
                            if (!SwitchOn && EditZoneSelected)
                            {
                                EditZoneSelected = false;
                                result = true;
                            }
                        }
                        break;
                    }
                // Down enters the edit zone. It is consumed only when the edit zone is available
                // and not yet selected, so a second Down returns false.
                case (Keys.Down):
                    {
                        if (EditZoneEnabledWhenSwitchOn)
                        {
                            if (SwitchOn && !EditZoneSelected)
                            {
                                EditZoneSelected = true;
                                result = true;
                            }
                        }
                        else
                        {
                            if (!SwitchOn && !EditZoneSelected)
                            {
                                EditZoneSelected = true;
                                result = true;
                            }
                        }
                        break;
                    }
                case (Keys.Left):
                    {
                        break;
                    }
                case (Keys.Right):
                    {
                        break;
                    }
            }

            return result;
        }

        #endregion

        #endregion
    }
}
