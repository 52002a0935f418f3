/*
 * Draws a small battery gauge showing the charge level, a charger symbol, a red fault image, a
 * blinking low-power alarm or a charging animation, chosen from the last BatteryStatus assigned.
 * The BatteryStatus setter picks a mode by enabling at most one of two timers: the 400 ms charging
 * timer grows a fill bar in steps, and the 800 ms low-power timer toggles a red bar on and off.
 * Both timer handlers draw straight onto the control, and OnPaint redraws the same frame from the
 * shared chargingTemp and bTicked state. IsVertical chooses the images and the fill rectangle used
 * by FillBatteryLifePercent. Every path draws into a bitmap, grays it when Locked and darkens it
 * when Weakened.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SOLVIZA.Core.Power;
using SOLVIZA.Resources;
using SOLVIZA.Windows;
using SOLVIZA.Windows.Drawing;
using SOLVIZA.Windows.Forms;

using ImageConverter = SOLVIZA.Windows.Drawing.ImageConverter;

namespace SOLVIZA.UI.Componets.Components
{
	public class ucBatteryStatusIndicator : SOLVIZA.Windows.Forms.ucBaseControl
	{
		private Image _background = SOLVIZA.Resources.ImagesManager.Battery.Background;
		private Image _background_Red = SOLVIZA.Resources.ImagesManager.Battery.Background_Red;
		private Image _adapter = SOLVIZA.Resources.ImagesManager.Battery.Adapter;

		/// <summary>
		/// Only horizontal mode sets these. Vertical mode clears _adapter, so the adapter is never
		/// drawn there.
		/// </summary>
		int adapter_x, adapter_y;
		private Rectangle _fillRec;
		/// <summary>
		/// The brushes are created on first use and released in Dispose.
		/// </summary>
		private Brush brush = null;
		private Brush alarmBursh = null;
        private Brush chargeBrush = null;

		private Timer lowPowerTimer = null;
        private Timer chargingTimer = null;

        /// <summary>
        /// Switching orientation swaps the fill rectangle and images but does not repaint. Vertical
        /// mode uses a 17x37 fill at (17,8) and no adapter image.
        /// </summary>
        public bool IsVertical
        {
            get { return isVertical; }
            set 
            { 
                isVertical = value;
                if (isVertical)
                {
                    _fillRec = new Rectangle(17, 8, 17, 37);
                    _background = ImagesManager.ControlCenter.Battery;
                    _background_Red = ImagesManager.ControlCenter.BatteryAbnormal;
                    _adapter = null;
                }
                else
                {
                    _fillRec = new Rectangle(4, 8, 34, 17);
                    _background = ImagesManager.Battery.Background;
                    _background_Red = ImagesManager.Battery.Background_Red;
                    _adapter = ImagesManager.Battery.Adapter;
                    adapter_x = 47;
                    adapter_y = 0;
                }
            }
        }
        bool isVertical;


        /// <summary>
        /// The value must not be null, because it is dereferenced at once. A charging, healthy
        /// battery starts the charging animation. Low life or low power on a healthy battery starts
        /// the blinking alarm. In every other case both timers stop and the control repaints once.
        /// In the timer modes, the timers drive all later redraws.
        /// </summary>
        public BatteryStatusInfo BatteryStatus
        {
            get { return batteryStatus; }
            set
            {
                batteryStatus = value;
                if (batteryStatus.IsCharging && batteryStatus.IsBatteryOk)
                {
                    lowPowerTimer.Enabled = false;
                    chargingTimer.Enabled = true;
                }
                else if ((batteryStatus.IsLifeTooLow
                    || PowerManager.IsBatteryLowPower(batteryStatus))
                    && batteryStatus.IsBatteryOk)
                {
                    lowPowerTimer.Enabled = true;
                    chargingTimer.Enabled = false;
                }
                else
                {
                    lowPowerTimer.Enabled = false;
                    chargingTimer.Enabled = false;
                    Refresh();
                }
            }
        }

        BatteryStatusInfo batteryStatus = null;
        /// <summary>
        /// chargingTemp is the current charging-bar level in percent, from 0 to LifePercent.
        /// bTicked is whether the alarm bar is shown in the current blink phase.
        /// </summary>
        byte chargingTemp = 0;
        bool bTicked = false;

        public ucBatteryStatusIndicator()
        {
            // The 60x32 size fits the horizontal body plus the adapter image drawn at x 47.
            Size = new Size(60, 32);
            this.BackColor = ThemesManager.Theme.BackColor;

			lowPowerTimer = new Timer();
			lowPowerTimer.Interval = 800;
			lowPowerTimer.Tick += new EventHandler(lowPowerTimer_Tick);

            // This must run, because _fillRec starts empty and the adapter position is set only
            // here.
            IsVertical = false;

            chargingTimer = new Timer();
            chargingTimer.Interval = 400;
            chargingTimer.Tick += new EventHandler(chargingTimer_Tick);
        }

        /// <summary>
        /// Each tick raises the bar 10 percent, capped at LifePercent, and restarts from 0 once the
        /// cap is reached. Example: with LifePercent 35 the bar shows 10, 20, 30, 35, 0, 10 and so
        /// on.
        /// </summary>
        void chargingTimer_Tick(object sender, EventArgs e)
        {
            Graphics g = CreateGraphics();

            if (chargeBrush == null)
                chargeBrush = new SolidBrush(ThemesManager.Theme.BatteryChargingClr);

            // Clear
            Bitmap bmp = new Bitmap(Width, Height);
            Graphics tmp = Graphics.FromImage(bmp);
            tmp.Clear(BackColor);

            // Draw Bar
            if (chargingTemp >= batteryStatus.LifePercent)
                chargingTemp = 0;
            else
                chargingTemp = (chargingTemp + 10) > batteryStatus.LifePercent ? batteryStatus.LifePercent : (byte)(chargingTemp + 10); ;

            GraphicsHelper.DrawImageWithDefaultColorKey(tmp, _background, 0, 0);
            if (_adapter != null)
                GraphicsHelper.DrawImageWithDefaultColorKey(tmp, _adapter, adapter_x, adapter_y);

            FillBatteryLifePercent(chargingTemp, tmp, chargeBrush);

            // A grayscale copy is drawn over the frame.
            if (Locked)
            {
                Bitmap grayBmp = ImageConverter.ConvertToGrayWithoutDefaultKeyColor(bmp);
                GraphicsHelper.DrawImageWithDefaultColorKey(tmp, grayBmp, 0, 0);
                grayBmp.Dispose();
            }
            // The frame is replaced by a darker copy, and the original is disposed.
            if (Weakened)
            {
                Bitmap tmpBmp = bmp;
                bmp = ImageConverter.MakeDarker(tmpBmp);
                tmpBmp.Dispose();
            }

            g.DrawImage(bmp, 0, 0);
            tmp.Dispose();
            bmp.Dispose();
            g.Dispose();
        }

		private void lowPowerTimer_Tick(object sender, EventArgs e)
		{
			// Toggling on every tick makes the red bar appear on one tick and disappear on the
			// next, so one blink cycle takes 1.6 s.
			bTicked = !bTicked;
			Graphics g = CreateGraphics();

			// Clear
			Bitmap bmp = new Bitmap(Width, Height);
			Graphics tmp = Graphics.FromImage(bmp);
			tmp.Clear(BackColor);

			// Draw Bar
			if (bTicked)
			{
                if (alarmBursh == null)
					alarmBursh = new SolidBrush(ThemesManager.Theme.BatteryAlarmClr);

				// The alarm bar shows 10 percent, which is 3 px on the 34 px horizontal fill, or
				// nothing when the voltage is low.
				byte lifePercent = 10;
				if (BatteryStatus.IsLowVoltage)
					lifePercent = 0;

				GraphicsHelper.DrawImageWithDefaultColorKey(tmp, _background_Red, 0, 0);
				FillBatteryLifePercent(lifePercent, tmp, alarmBursh);
			}
			if (Locked)
			{
				Bitmap grayBmp = ImageConverter.ConvertToGrayWithoutDefaultKeyColor(bmp);
				GraphicsHelper.DrawImageWithDefaultColorKey(tmp, grayBmp, 0, 0);
				grayBmp.Dispose();
			}
			if (Weakened)
			{
				Bitmap tmpBmp = bmp;
				bmp = ImageConverter.MakeDarker(tmpBmp);
				tmpBmp.Dispose();
			}

			g.DrawImage(bmp, 0, 0);
			tmp.Dispose();
			bmp.Dispose();
			g.Dispose();
		}

        /// <summary>
        /// Scales the percent into _fillRec. Horizontal fills from the left: 50 percent gives
        /// 50*34/100 = 17 px. Vertical fills from the bottom: 50 percent gives 18 px starting at y
        /// 8+37-18 = 27.
        /// </summary>
        void FillBatteryLifePercent(byte lifePercent, Graphics g, Brush brush)
        {
            if (isVertical)
            {
                int l = lifePercent * _fillRec.Height / 100;
                g.FillRectangle(brush, new Rectangle(
                       _fillRec.Left, _fillRec.Top + _fillRec.Height - l, _fillRec.Width, l));
            }
            else
            {
                int l = lifePercent * _fillRec.Width / 100;
                g.FillRectangle(brush, new Rectangle(_fillRec.Left, _fillRec.Top, l, _fillRec.Height));
            }
        }

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			Bitmap bmp = new Bitmap(Width, Height);
			Graphics tmp = Graphics.FromImage(bmp);
			tmp.Clear(BackColor);

            // With no status, only the background color is drawn, plus the Locked or Weakened
            // effects.
            if (BatteryStatus != null)
            {
                // The checks follow the timer state set by BatteryStatus, so a repaint reproduces
                // the current animation frame.
                if (lowPowerTimer.Enabled)
                {
                    // During the off phase of the blink, the frame is left blank.
                    if (bTicked)
                    {
                        #region Low Power
                        if (alarmBursh == null)
                            alarmBursh = new SolidBrush(ThemesManager.Theme.BatteryAlarmClr);

                        byte lifePercent = 10;
                        if (BatteryStatus.IsLowVoltage)
                            lifePercent = 0;

                        GraphicsHelper.DrawImageWithDefaultColorKey(tmp, _background_Red, 0, 0);
                        FillBatteryLifePercent(lifePercent, tmp, alarmBursh);
                        #endregion
                    }
                }
                else if (chargingTimer.Enabled)
                {
                    #region Charging

                    if (chargeBrush == null)
                        chargeBrush = new SolidBrush(ThemesManager.Theme.BatteryChargingClr);

                    GraphicsHelper.DrawImageWithDefaultColorKey(tmp, _background, 0, 0);
                    if (_adapter != null)
                        GraphicsHelper.DrawImageWithDefaultColorKey(tmp, _adapter, adapter_x, adapter_y);

                    // The frame uses the current animation level, not the real LifePercent.
                    FillBatteryLifePercent(chargingTemp, tmp, chargeBrush);
                    #endregion
                }
                else
                {
                    // Static states apply only when neither timer is running.
                    if (BatteryStatus.IsBatteryOnline)
                    {
                        if (BatteryStatus.IsBatteryOk)
                        {
                            #region Normal
                            GraphicsHelper.DrawImageWithDefaultColorKey(tmp, _background, 0, 0);

                            if (brush == null)
                                brush = new SolidBrush(ThemesManager.Theme.BatteryPercentClr);

                            FillBatteryLifePercent(BatteryStatus.LifePercent, tmp, brush);
                            #endregion

                            // The adapter is drawn over the fill only when AC power is present.
                            if (BatteryStatus.IsACOnline
                                && _adapter != null)
                                GraphicsHelper.DrawImageWithDefaultColorKey(tmp, _adapter, adapter_x, adapter_y);
                        }
                        else
                        {
                            #region Battery failure
                            GraphicsHelper.DrawImageWithDefaultColorKey(tmp, _background_Red, 0, 0);
                            #endregion
                        }
                    }
                    else if (BatteryStatus.IsACOnline
                        && _adapter != null)
                    {
                        #region AC online
                        // AC power without a battery shows the red image with the adapter. In
                        // vertical mode _adapter is null, so this case falls to the next branch.
                        GraphicsHelper.DrawImageWithDefaultColorKey(tmp, _background_Red, 0, 0);
                        GraphicsHelper.DrawImageWithDefaultColorKey(tmp, _adapter, adapter_x, adapter_y);
                        #endregion
                    }
                    else
                    {
                        #region No signal
                        // Neither battery nor usable AC information: only the red image is shown.
                        GraphicsHelper.DrawImageWithDefaultColorKey(tmp, _background_Red, 0, 0);
                        #endregion
                    }
                }
            }
			if (Locked)
			{
				Bitmap grayBmp = ImageConverter.ConvertToGrayWithoutDefaultKeyColor(bmp);
				GraphicsHelper.DrawImageWithDefaultColorKey(tmp, grayBmp, 0, 0);
				grayBmp.Dispose();
			}
			if (Weakened)
			{
				Bitmap tmpBmp = bmp;
				bmp = ImageConverter.MakeDarker(tmpBmp);
				tmpBmp.Dispose();
			}

			g.DrawImage(bmp, 0, 0);
			tmp.Dispose();
			bmp.Dispose();
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (brush != null)
				{
					brush.Dispose();
					brush = null;
				}

				if (alarmBursh != null)
				{
					alarmBursh.Dispose();
					alarmBursh = null;
				}

				if (chargeBrush != null)
				{
					chargeBrush.Dispose();
					chargeBrush = null;
				}

				if (lowPowerTimer != null)
				{
					lowPowerTimer.Dispose();
					lowPowerTimer = null;
				}

                if (chargingTimer != null)
                {
                    // The timer is stopped before it is disposed.
                    chargingTimer.Enabled = false;
                    chargingTimer.Dispose();
                    chargingTimer = null;
                }
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Returning false keeps the designer from writing BatteryStatus into generated code.
		/// </summary>
		private bool ShouldSerializeBatteryStatus()
		{
			return false;
		}
	}
}
