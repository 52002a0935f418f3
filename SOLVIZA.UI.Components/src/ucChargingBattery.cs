/*
 * Draws a battery whose fill height follows the charge percent, inside a fill area defined in
 * background-image pixels and scaled to the control size on resize. A 600 ms timer repaints the
 * control, and each charging paint swaps between a big and a small lightning image, so the symbol
 * pulses. Each frame is composed on an off-screen bitmap and copied in one draw, and the
 * background erase is skipped. With no battery present, a separate abnormal image fills the whole
 * control instead.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.Core;

using SOLVIZA.Core.Power;


namespace SOLVIZA.UI.Components
{
    public class ucChargingBattery : UserControl
    {
        //private constant
        private const int LEFT = 19;
        /// <summary>
        /// Together with LEFT and RIGHT, these bound the fill area in the background image's own
        /// pixels; OnResize converts them into the _scaled fields.
        /// </summary>
        private const int TOP = 38;
        private const int BOTTOM = 171;
        private const int RIGHT = 91;

        //private field
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Timer _ChargingTimer = null;
        /// <summary>
        /// These stay 0 until the first OnResize, so a paint before any resize draws an empty fill
        /// area at the corner.
        /// </summary>
        int _scaledLeft;
        int _scaledRight;
        int _scaledTop;
        int _scaledBottom;


        int _scaledLightingImageWidth = 0;
        int _scaledLightingImageHeight = 0;

        /// <summary>
        /// This field doubles as the toggle state: OnPaint compares it with BigLighting to choose
        /// the next image.
        /// </summary>
        Image _BatBackgroundImg = ImagesManager.Battery.ChargingBackground;
        Image _LastLightingImage = ImagesManager.Battery.BigLighting;

        public ucChargingBattery()
        {
            InitializeComponent();
            // The timer is enabled at once, so repaints start even before the control is shown;
            // the Visible override stops and restarts it.
            _ChargingTimer = new System.Windows.Forms.Timer();
            _ChargingTimer.Tick += new EventHandler(_ChargingTimer_Tick);
            _ChargingTimer.Interval = 600;
            _ChargingTimer.Enabled = true;
        }

        /// <summary>
        /// Dispose(false) skips the timer and image cleanup, leaving only the base disposal.
        /// </summary>
        ~ucChargingBattery()
        {
            this.Dispose(false);
        }


        void _ChargingTimer_Tick(object sender, EventArgs e)
        {
            this.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                if (_ChargingTimer != null)
                {
                    _ChargingTimer.Enabled = false;
                    _ChargingTimer.Dispose();
                    _ChargingTimer = null;
                }

                // The image references are only dropped, not disposed. Afterwards OnResize keeps
                // both ratios at 1 and DrawChargingBattery draws nothing.
                _BatBackgroundImg = null;
                _LastLightingImage = null;
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();

            this.AutoScaleMode = AutoScaleMode.Dpi;
        }


        /// <summary>
        /// The ratios map image pixels to control pixels: with a 110-pixel-wide background on a
        /// 220-pixel-wide control, ratioX is 2, so LEFT 19 becomes 38 and RIGHT 91 becomes 182.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            float ratioX = 1.0f;
            float ratioY = 1.0f;

            if (this._BatBackgroundImg != null)
            {
                ratioX = (float)this.Width / this._BatBackgroundImg.Width;
                ratioY = (float)this.Height / this._BatBackgroundImg.Height;
            }

            _scaledLeft = (int)(ucChargingBattery.LEFT * ratioX);
            _scaledRight = (int)(ucChargingBattery.RIGHT * ratioX);
            _scaledTop = (int)(ucChargingBattery.TOP * ratioY);
            _scaledBottom = (int)(ucChargingBattery.BOTTOM * ratioY);
            if (this._LastLightingImage != null)
            {
                _scaledLightingImageWidth = (int)(this._LastLightingImage.Width * ratioX);
                _scaledLightingImageHeight = (int)(this._LastLightingImage.Height * ratioY);
            }

            base.OnResize(e);
            this.Invalidate();
        }


        /// <summary>
        /// Because this hides rather than overrides the base property, the timer is only switched
        /// when Visible is set through a ucChargingBattery reference.
        /// </summary>
        new public bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;

                if (value)
                {
                    if (_ChargingTimer != null) _ChargingTimer.Enabled = true;
                }
                else
                {
                    if (_ChargingTimer != null) _ChargingTimer.Enabled = false;
                }
            }
        }


        /// <summary>
        /// Fill height is percent times the scaled span divided by 100, in integers: 50 percent of
        /// a 133-pixel span gives 66. It grows up from the bottom, and the lightning image is
        /// centered in the fill area on top of it.
        /// </summary>
        private void DrawChargingBattery(Graphics g, int batPercent, Image ligthingImage)
        {
            if (this._BatBackgroundImg != null)
            {
                Bitmap theBitmap = new Bitmap(this.Width, this.Height);
                Graphics BMPgraph = Graphics.FromImage(theBitmap);
                // The parent's color stands in for the skipped background erase; without a parent,
                // the bitmap starts blank.
                if (Parent != null) BMPgraph.Clear(Parent.BackColor);

                int height = ((batPercent * (_scaledBottom - _scaledTop)) / 100);

                SOLVIZA.Windows.Forms.GraphicsHelper.DrawImageWithDefaultColorKey(BMPgraph, this._BatBackgroundImg, new Rectangle(0, 0, this.Width, this.Height));

                using (SolidBrush fillBrush = new SolidBrush(ThemesManager.Theme.StartingUpBatteryPercentClr))
                {
                    BMPgraph.FillRectangle(fillBrush, new Rectangle(_scaledLeft, _scaledBottom - height, _scaledRight - _scaledLeft, height));
                }

                if (ligthingImage != null)
                {
                    // The lightning size is rescaled here from the image actually passed in, so it
                    // stays right even if OnResize measured the other lightning image.
                    _scaledLightingImageWidth = (int)(ligthingImage.Width * ((float)this.Width / this._BatBackgroundImg.Width));
                    _scaledLightingImageHeight = (int)(ligthingImage.Height * ((float)this.Height / this._BatBackgroundImg.Height));
                    SOLVIZA.Windows.Forms.GraphicsHelper.DrawImageWithDefaultColorKey(BMPgraph, ligthingImage, new Rectangle(_scaledLeft + (_scaledRight - _scaledLeft - _scaledLightingImageWidth) / 2, _scaledTop + (_scaledBottom - _scaledTop - _scaledLightingImageHeight) / 2, _scaledLightingImageWidth, _scaledLightingImageHeight));
                }

                g.DrawImage(theBitmap, 0, 0);

                BMPgraph.Dispose();
                BMPgraph = null;
                theBitmap.Dispose();
                theBitmap = null;

            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (!PowerManager.IsBatteryOnline)
            {

                Bitmap theBitmap = new Bitmap(this.Width, this.Height);
                Graphics BMPgraph = Graphics.FromImage(theBitmap);
                if (Parent != null) BMPgraph.Clear(Parent.BackColor);

                SOLVIZA.Windows.Forms.GraphicsHelper.DrawImageWithDefaultColorKey(BMPgraph, ImagesManager.Battery.ChargingAbnormal, new Rectangle(0, 0, this.Width, this.Height));


                e.Graphics.DrawImage(theBitmap, 0, 0);

                BMPgraph.Dispose();
                BMPgraph = null;
                theBitmap.Dispose();
                theBitmap = null;

            }
            else
            {

                // No lightning is drawn on battery power, at full charge, or while not charging;
                // only the level is shown.
                if ((PowerManager.IsACOnline == false) || (PowerManager.BatteryInfo.IsFullyCharged) || (PowerManager.BatteryInfo.IsCharging == false))
                {
                    DrawChargingBattery(e.Graphics, PowerManager.BatteryInfo.LifePercent, null);
                }
                else
                {
                    // Every paint flips the image, including paints not caused by the timer.
                    if (_LastLightingImage == ImagesManager.Battery.BigLighting)
                        _LastLightingImage = ImagesManager.Battery.SmallLighting;
                    else
                        _LastLightingImage = ImagesManager.Battery.BigLighting;

                    DrawChargingBattery(e.Graphics, PowerManager.BatteryInfo.LifePercent, _LastLightingImage);
                }


            }
        }

        /// <summary>
        /// Left empty so the background is not erased before OnPaint; every pixel comes from the
        /// copied bitmap, which avoids flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

    }
}
