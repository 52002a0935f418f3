/*
 * Draws a touch-friendly radio-style button by hand: a rounded box with header text, value text or
 * both, and a radio image on the right. Tapping sets Checked, which clears Checked on every other
 * ucConfirmRadioButton with the same Parent and raises CheckedChanged. Mouse down, move and up set
 * Active, which only changes the box colour while the control is enabled. OnPaint builds the whole
 * picture in an offscreen bitmap and copies it to the screen in one call. The text and state
 * setters call Refresh, so each change repaints at once.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using XmasCE.OS;
using System.Drawing.Drawing2D;
using SOLVIZA.Resources;

namespace SOLVIZA.Windows.Forms
{
    public class ucConfirmRadioButton : ucBaseButton
    {
        /// <summary>
        /// These images are shared by every instance, so OnPaint disposes only the grey copy it
        /// makes and leaves these alone.
        /// </summary>
        private static readonly Image RadioImage_Checked = ImagesManager.Control.Radio_Checked;
        private static readonly Image RadioImage_UnChecked = ImagesManager.Control.Radio_UnChecked;
        /// <summary>
        /// Left inset, in pixels, where every text rectangle starts.
        /// </summary>
        private static int _MarginOfLineInfo = 20;

        /// <summary>
        /// Width of the right-hand strip kept for the radio image; text rectangles end where this
        /// strip begins.
        /// </summary>
        private static int _RadioImageWidth = 50;

        private static int _ConflictMargin = 7;

        private static Font _RegularFont = new Font("Lucida Sans Unicode", 16, FontStyle.Regular);
        /// <summary>
        /// OnPaint draws all header and value text with this font, whatever the control's Font
        /// property holds.
        /// </summary>
        private static Font _MainFont = new Font("Lucida Sans Unicode", 16, FontStyle.Bold);
        private static Font _AdditionalFont = new Font("Lucida Sans Unicode", 15, FontStyle.Regular);
        /// <summary>
        /// Static readonly colours are read once when the class is first used, while BoxBackColor
        /// and ValueTextForeColor are read again for each new instance.
        /// </summary>
        private static readonly Color _ReadonlyClr = ThemesManager.Theme.LabelBoxTextDisabledForeClr;
        private static readonly Color _MainHeaderClr = ThemesManager.Theme.LabelBoxHeadTextForeClr;

        #region Override Properties

        /// <summary>
        /// Raised on every Checked assignment, even when the value does not change, including when
        /// a sibling clears this button.
        /// </summary>
        public event EventHandler CheckedChanged;

        [DefaultValue(typeof(Color), "Color.Empty")]
        public Color BoxBackColor
        {
            get { return _BoxBackColor; }
            // The setter does not repaint, so a new colour appears only on the next paint.
            set { _BoxBackColor = value; }
        }
        Color _BoxBackColor = ThemesManager.Theme.LabelBoxBackColor;
        /// <summary>
        /// Returning false keeps the designer from ever writing this property into generated code;
        /// the same holds for the other ShouldSerialize methods that return false.
        /// </summary>
        private bool ShouldSerializeBoxBackColor()
        {
            return false;
        }

        [Category("Appearance")]
        [Description("ValueText(Default) value ForeColor.")]
        [DefaultValue(typeof(Color), "Color.Empty")]
        public Color ValueTextForeColor
        {
            get { return valueTextForeColor; }
            set
            {
                // Repaint only on a real change, so assigning the same colour costs nothing.
                if (valueTextForeColor != value)
                {
                    valueTextForeColor = value;
                    this.Refresh();
                }
            }
        }
        Color valueTextForeColor = ThemesManager.Theme.LabelBoxValueTextForeClr;
        private bool ShouldSerializeValueTextForeColor()
        {
            return false;
        }

        string _HeaderText = string.Empty;
        [Category("Appearance")]
        [DefaultValue("")]
        public string HeaderText
        {
            get
            {
                // A localized string wins when LocalizableTextKeyword is set and the lookup gives
                // non-empty text. If the lookup gives an empty string, the stored _HeaderText is
                // used instead.
                if (!string.IsNullOrEmpty(LocalizableTextKeyword))
                {
                    string text = StringsManager.GetString(LocalizableTextKeyword);
                    if (!string.IsNullOrEmpty(text))
                        return text;
                }
                return _HeaderText;
            }
            set
            {
                // Compares against the stored text, not the localized text the getter may return.
                if (_HeaderText != value)
                {
                    _HeaderText = value;
                    this.Refresh();
                }
            }
        }
        private bool ShouldSerializeHeaderText()
        {
            return false;
        }

        string _ValueText = string.Empty;
        [Category("Appearance")]
        [DefaultValue("")]
        public string ValueText
        {
            get { return _ValueText; }
            set
            {
                if (_ValueText != value)
                {
                    _ValueText = value;
                    this.Refresh();
                }
            }
        }
        private bool ShouldSerializeValueText()
        {
            return false;
        }

        #endregion

        #region Construction

        public ucConfirmRadioButton()
        {
            // Default size 360x60. OnPaint's layout examples below use these numbers.
            Width = 360;
            Height = 60;
            BackColor = ThemesManager.Theme.WorkspaceBackClr;
            Font = new Font("Lucida Sans Unicode", 15, FontStyle.Bold);
        }
        private bool ShouldSerializeFont()
        {
            // The font is serialized only when its name, size or style differs from what the
            // constructor set.
            return !Font.Name.Equals("Lucida Sans Unicode") || Font.Size != 15 || Font.Style != FontStyle.Bold;
        }
        #endregion

        #region Local Properties

        bool active = false;
        [DefaultValue(false)]
        public bool Active
        {
            get { return active; }
            set
            {
                if (active != value)
                {
                    active = value;
                    this.Refresh();
                }
            }
        }
        private bool ShouldSerializeActive()
        {
            // Serialized only when true, since false matches the DefaultValue.
            return active;
        }

        bool _checked = false;
        [DefaultValue(false)]
        public bool Checked
        {
            get { return _checked; }
            set
            {
                // The new value is stored and painted before siblings are touched or the event is
                // raised.
                _checked = value;
                this.Refresh();
                // Only a true value walks the siblings. Setting a sibling to false skips this
                // loop, so the clearing goes no deeper. Each sibling raises its own CheckedChanged
                // before this one does.
                if (value)
                {
                    if (Parent != null)
                    {
                        for (int i = 0; i < Parent.Controls.Count; i++)
                        {
                            // Only direct children of the same Parent are affected; buttons inside
                            // other containers keep their state. The Equals check stops the
                            // control from clearing itself.
                            if (Parent.Controls[i] is ucConfirmRadioButton && !Parent.Controls[i].Equals(this))
                            {
                                ((ucConfirmRadioButton)Parent.Controls[i]).Checked = false;
                            }
                        }
                    }
                }
                if (CheckedChanged != null)
                {
                    CheckedChanged(this, EventArgs.Empty);
                }
            }
        }
        private bool ShouldSerializeChecked()
        {
            return this.Checked;
        }

        #endregion

        #region Handle UI events


        /// <summary>
        /// Last pointer position, used by OnMouseMove to tell when the pointer crosses the
        /// control's edge.
        /// </summary>
        private int lastCursorCoordinateX = 0, lastCursorCoordinateY = 0;


        protected override void OnMouseDown(MouseEventArgs e)
        {
            // When disabled or Locked the press is ignored completely, including the base handler.
            if (this.Enabled && !Locked)
            {
                lastCursorCoordinateX = e.X;
                lastCursorCoordinateY = e.Y;

                this.Active = true;
                base.OnMouseDown(e);
            }
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (this.Enabled && !Locked)
            {
                // Active changes only when the pointer crosses the edge. For example, with Width
                // 360, a move from (10,10) to (400,10) leaves the client area and clears Active,
                // and moving back inside sets it again.
                if (!ClientRectangle.Contains(e.X, e.Y).Equals(ClientRectangle.Contains(lastCursorCoordinateX, lastCursorCoordinateY)))
                {
                    if (ClientRectangle.Contains(e.X, e.Y))
                        this.Active = true;
                    else
                        this.Active = false;
                }
                lastCursorCoordinateX = e.X;
                lastCursorCoordinateY = e.Y;

                base.OnMouseMove(e);
            }
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (this.Enabled && !Locked)
            {
                // Releasing always clears the pressed look. Checking happens through OnTap, not
                // here.
                this.Active = false;

                base.OnMouseUp(e);
            }
        }
        protected override void OnTap(GestureEventArgs e)
        {
            // Only Locked is tested here, not Enabled. A tap plays the touch sound, then sets
            // Checked, which clears the siblings.
            if (!Locked)
            {
                Utils.TouchingSound();

                this.Checked = true;

                base.OnTap(e);
            }
        }
        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // A fresh bitmap the size of the control is made for each paint and disposed at the
            // end.
            Bitmap bmp = new Bitmap(this.Width, this.Height);
            Graphics bmpGraphics = Graphics.FromImage(bmp);
            bmpGraphics.Clear(this.BackColor);

            Color color = Color.Empty;
            Color disabledTextClr = Color.Empty;
            Image image = null;
            // The active colour is used only when the control is enabled and pressed. A disabled
            // control always shows BoxBackColor.
            if (Enabled)
            {
                if (this.Active)
                {
                    color = ThemesManager.Theme.LabelBoxActivedBackColor;
                }
                else
                {
                    color = BoxBackColor;
                }
            }
            else
            {
                color = BoxBackColor;
                disabledTextClr = ThemesManager.Theme.DisabledTextClr;
            }

            // Fill and outline use the same colour, so the box has no visible border of its own.
            Native.RoundRect(bmpGraphics,
                DashStyle.Solid,
                1,
                color,
                color,
                new Rectangle(0, 0, Width, Height),
                ThemesManager.Theme.Button_Round_Diameter,
                ThemesManager.Theme.Button_Round_Diameter
                );

            Rectangle clientRect = this.ClientRectangle;

            Image radioImage = this.Checked ? RadioImage_Checked : RadioImage_UnChecked;

            // If the image lookup gave null, no radio image is drawn and the text layout stays the
            // same.
            if (radioImage != null)
            {
                bool convertedToGrey = false;
                if (!Enabled)
                {
                    // A disabled control shows a grey copy of the image. The flag makes sure only
                    // this copy is disposed after drawing.
                    Bitmap graImage = Drawing.ImageConverter.ConvertToGray(radioImage);
                    radioImage = graImage;
                    convertedToGrey = true;
                }
                // Centres the image in the right-hand strip. With Width 360, a 30-pixel-wide image
                // and Height 60, x = 360 - 50 + 10 = 320 and y = (60 - 30) / 2 = 15.
                GraphicsHelper.DrawImageWithDefaultColorKey(bmpGraphics,
                    radioImage,
                    new Rectangle(
                        Width - _RadioImageWidth + (_RadioImageWidth - radioImage.Width) / 2,
                        (Height - radioImage.Height) / 2,
                        radioImage.Width,
                        radioImage.Height)
                        );
                if (convertedToGrey)
                    radioImage.Dispose();
            }

            if (Enabled)
            {
                // Header only, or value only, is centred across the whole text area. When both
                // texts are empty, nothing is drawn.
                if (string.IsNullOrEmpty(ValueText) && !string.IsNullOrEmpty(HeaderText))
                {
                    GraphicsHelper.DrawString(
                              bmpGraphics,
                              HeaderText,
                              _MainFont,
                              _MainHeaderClr,
                              new Rectangle(_MarginOfLineInfo, 0, Width - _RadioImageWidth - _MarginOfLineInfo, Height),
                              Alignment.MiddleCenter,
                              true);
                }
                else if (!string.IsNullOrEmpty(ValueText) && string.IsNullOrEmpty(HeaderText))
                {
                    GraphicsHelper.DrawString(
                              bmpGraphics,
                              ValueText,
                              _MainFont,
                              ValueTextForeColor,
                              new Rectangle(_MarginOfLineInfo, 0, Width - _RadioImageWidth - _MarginOfLineInfo, Height),
                              Alignment.MiddleCenter,
                              true);
                }
                else if (!string.IsNullOrEmpty(ValueText) && !string.IsNullOrEmpty(HeaderText))
                {
                    // With both texts, the text area is split in half. With Width 360 it is 360 -
                    // 50 - 20 = 290 pixels wide. The header goes left-aligned at x 20, width 145,
                    // and the value goes right-aligned at x 165, width 145.
                    GraphicsHelper.DrawString(
                              bmpGraphics,
                              HeaderText,
                              _MainFont,
                              _MainHeaderClr,
                              new Rectangle(_MarginOfLineInfo, 0, (Width - _RadioImageWidth - _MarginOfLineInfo) / 2, Height),
                              Alignment.MiddleLeft,
                              true);
                    GraphicsHelper.DrawString(
                               bmpGraphics,
                               ValueText,
                               _MainFont,
                               ValueTextForeColor,
                               new Rectangle(_MarginOfLineInfo + (Width - _RadioImageWidth - _MarginOfLineInfo) / 2, 0, (Width - _RadioImageWidth - _MarginOfLineInfo) / 2, Height),
                               Alignment.MiddleRight,
                               true);
                }
            }
            else
            {
                // The disabled layout matches the enabled one, but header and value both use the
                // read-only colour.
                if (string.IsNullOrEmpty(ValueText) && !string.IsNullOrEmpty(HeaderText))
                {
                    GraphicsHelper.DrawString(
                              bmpGraphics,
                              HeaderText,
                              _MainFont,
                              _ReadonlyClr,
                              new Rectangle(_MarginOfLineInfo, 0, Width - _RadioImageWidth - _MarginOfLineInfo, Height),
                              Alignment.MiddleCenter,
                              true);
                }
                else if (!string.IsNullOrEmpty(ValueText) && string.IsNullOrEmpty(HeaderText))
                {
                    GraphicsHelper.DrawString(
                              bmpGraphics,
                              ValueText,
                              _MainFont,
                              _ReadonlyClr,
                              new Rectangle(_MarginOfLineInfo, 0, Width - _RadioImageWidth - _MarginOfLineInfo, Height),
                              Alignment.MiddleCenter,
                              true);
                }
                else if (!string.IsNullOrEmpty(ValueText) && !string.IsNullOrEmpty(HeaderText))
                {
                    GraphicsHelper.DrawString(
                              bmpGraphics,
                              HeaderText,
                              _MainFont,
                              _ReadonlyClr,
                              new Rectangle(_MarginOfLineInfo, 0, (Width - _RadioImageWidth - _MarginOfLineInfo) / 2, Height),
                              Alignment.MiddleLeft,
                              true);
                    GraphicsHelper.DrawString(
                               bmpGraphics,
                               ValueText,
                               _MainFont,
                               _ReadonlyClr,
                               new Rectangle(_MarginOfLineInfo + (Width - _RadioImageWidth - _MarginOfLineInfo) / 2, 0, (Width - _RadioImageWidth - _MarginOfLineInfo) / 2, Height),
                               Alignment.MiddleRight,
                               true);
                }
            }
            if (Selected)
            {
                // Selection draws a 2-pixel outline inset by 1 pixel, so it stays inside the
                // bitmap. It uses a fixed corner size of 24 rather than the theme diameter used
                // for the fill.
                GraphicsHelper.DrawHollowRoundRectangle(
                  bmpGraphics,
                  DashStyle.Solid,
                  2,
                  ThemesManager.Theme.LabelBoxSelectedBorderClr,
                  new Rectangle(ClientRectangle.X + 1, ClientRectangle.Y + 1, ClientRectangle.Width - 2, ClientRectangle.Height - 2),
                  24,
                  24);
            }

            // The finished image is copied to the screen in a single draw, so the partly drawn
            // picture is never shown.
            g.DrawImage(bmp, 0, 0);
            bmpGraphics.Dispose();
            bmp.Dispose();
        }

        /// <summary>
        /// Left empty because OnPaint clears and covers the whole surface itself. Painting a
        /// background here as well would only cause flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
    }
}
