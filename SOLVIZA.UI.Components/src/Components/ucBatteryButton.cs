/*
 * Shows a running-info button whose face carries a live battery indicator. The constructor places
 * a ucBatteryStatusIndicator child at the top left, subscribes to PowerManager's battery change
 * event and feeds it the current BatteryInfo at once. Each later event hands the new status to the
 * indicator through UIHelper.UIThreadSafe. OnPaint builds the whole face in an off-screen bitmap
 * in a fixed order: background, rounded box, squared edges, header image, bottom line, header and
 * unit text, value text, a gray pass when locked, then the selection border. The finished bitmap
 * reaches the screen in a single draw.
 */
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using XmasCE.OS;
using SOLVIZA.UI.Componets.Components;

using SOLVIZA.Core.Power;

namespace SOLVIZA.UI.Components.Components
{
    /// <summary>
    /// 框框+框框
    /// （左小上方，右小下方，右大上方）
    /// </summary>
    public class ucBatteryButton : ucRuningInfoButton
    {
		#region 绘制用到的Contant
        /// <summary>
        /// _HeadPadding is the x of the header image, and _HeadTextPadding is the x where every
        /// header and unit text rectangle below starts.
        /// </summary>
        const int _HeadPadding = 12;
        const int _Image_Text_Gap = 3;
        const int _HeadTextPadding = 45;
		#endregion

        /// <summary>
        /// Child control of this button; OnPaint resets its BackColor on every paint so its square
        /// matches the box fill.
        /// </summary>
        ucBatteryStatusIndicator batteryIndicator;
        public ucBatteryButton():base()
        {
            batteryIndicator = new ucBatteryStatusIndicator();
            batteryIndicator.Location = new System.Drawing.Point(14, 14);
            batteryIndicator.Size = new System.Drawing.Size(52, 52);
            batteryIndicator.BackColor = ThemesManager.Theme.ucControlCenterBackClr;
            batteryIndicator.Parent = this;
            batteryIndicator.IsVertical = true;
            // The handler is called right after subscribing, with a null sender and
            // PowerManager.BatteryInfo, so the indicator shows the current state before any change
            // event arrives.
            PowerManager.OnBatteryStatusInfoChanged += new OnBatteryStatusInfoChangedHandler(PowerManager_OnBatteryStatusInfoChanged);
            PowerManager_OnBatteryStatusInfoChanged(null, PowerManager.BatteryInfo);
        }

        void PowerManager_OnBatteryStatusInfoChanged(object sender, BatteryStatusInfo batteryStatus)
        {
            // The status is assigned inside UIHelper.UIThreadSafe, bound to this control, rather
            // than directly in the handler.
            UIHelper.UIThreadSafe(this, () =>
                {
                    this.batteryIndicator.BatteryStatus = batteryStatus;
                });
        }

		#region 绘图内容
		//框框+框框
        protected override void OnPaint(PaintEventArgs e)
        {
            //画到memmory上
            Bitmap image = new Bitmap(this.Width, this.Height);
            Graphics g = System.Drawing.Graphics.FromImage(image);
            Region region = new Region(this.ClientRectangle);
            g.Clip = region;
            //画出来的图，一定不能带有LarageButton的样式,但是一定要借鉴它的那些颜色配置
            bool styleIsBig = this.Style == RuningInfoButtonStyle.Big;

            //--檫干净背景色
            g.Clear(this.BackColor);
            // Enabled and Active gives LabelBoxActivedBackColor, enabled but not active gives
            // ucRunningInfoBackClr, and disabled gives BoxBackColor, whatever Active is.
            Color fillingColor;
            if (this.Enabled)
                fillingColor = (this.Active ? ThemesManager.Theme.LabelBoxActivedBackColor : ThemesManager.Theme.ucRunningInfoBackClr);
            else
                fillingColor = BoxBackColor;
            batteryIndicator.BackColor = fillingColor;
            // A 2-pixel border in ucRunningInfoBackClr, filled with fillingColor and inset 1 pixel
            // on each side, with both corner diameters taken from the theme.
            Native.RoundRect(g, System.Drawing.Drawing2D.DashStyle.Solid, 2,
                    ThemesManager.Theme.ucRunningInfoBackClr, fillingColor,
                    new System.Drawing.Rectangle(1, 1, this.Width - 2, this.Height - 2),
                    ThemesManager.Theme.Button_Round_Diameter,
                    ThemesManager.Theme.Button_Round_Diameter);

            //画直角
            if (!IsUpRound)
            {
                // When the top is not rounded, a full-width strip one corner diameter high is
                // painted over the top edge, which turns the rounded corners square and also
                // covers the border along that edge.
                System.Drawing.SolidBrush fillBrush = new SolidBrush(fillingColor);
                g.FillRectangle(fillBrush, new Rectangle(0, 0, 
					this.Width, ThemesManager.Theme.Button_Round_Diameter));
                fillBrush.Dispose();
            }
            // Same as the top strip, for the bottom edge when IsDownRound is false.
            if (!IsDownRound)
            {
                SolidBrush fillBrush = new SolidBrush(fillingColor);
                g.FillRectangle(fillBrush, new Rectangle(0, this.Height - ThemesManager.Theme.Button_Round_Diameter,
                    this.Width, ThemesManager.Theme.Button_Round_Diameter));
                fillBrush.Dispose();
            }
            //-画headerImae
            Rectangle rectangle =
                 new Rectangle(_HeadPadding, 2, this.Width - _HeadPadding, 30);

            // The header image is centred vertically: a 52-pixel image on a 137-pixel button gets
            // y = (137 - 52) / 2 = 42.
            if (this.HeaderImage != null)
            {
                GraphicsHelper.DrawImageWithDefaultColorKey(g, this.HeaderImage,
                    new Rectangle(_HeadPadding, (this.Height - this.HeaderImage.Height) / 2, this.HeaderImage.Width, this.HeaderImage.Height));
            }
            //-画BottomLine
            if (BottomBorder)
            {
                // One-pixel line across the full width, two pixels above the bottom edge.
                Pen penTopHit = new Pen(Bottom_Line_Color, 1);
                g.DrawLine(penTopHit, 0, this.Height - 2, this.Width, this.Height - 2);
                penTopHit.Dispose();
            }
            //----------
            Color headerColor;
            // Header and unit text share one colour, the theme's InfoTextClr when locked or
            // disabled and Header_Color otherwise.
            if (this.Locked || !this.Enabled)
                headerColor = ThemesManager.Theme.InfoTextClr;
            else
                headerColor = Header_Color;

            // With header text, the unit row sits at y 35, 25 high, and ends at the right edge of
            // the value rectangle: 5 + 299 = 304 for Big, so width 304 - 45 = 259, and 80 + 138 =
            // 218 for Small, so width 173. Without header text the row moves to y 2 (Big) or y 25
            // (Small), 30 high.
            rectangle = new Rectangle(_HeadTextPadding, 2, this.Width - _HeadTextPadding, 30);
            if (!string.IsNullOrEmpty(this.HeaderText))
            {
                GraphicsHelper.DrawString(g, this.HeaderText,
                    styleIsBig ? Big_Header_Font : Small_Header_Font,
                    headerColor, rectangle, Alignment.CenterMiddle, true, true);
                if (styleIsBig)
                    rectangle = new Rectangle(_HeadTextPadding, 35, Big_Value_Rect.Right - _HeadTextPadding, 25);
                else
                    rectangle = new Rectangle(_HeadTextPadding, 35, Small_Value_WithoutHeaderText_Rect.Right - _HeadTextPadding, 25);
            }
            else
            {
                if (styleIsBig)
                    rectangle = new Rectangle(_HeadTextPadding, 2, Big_Value_Rect.Right - _HeadTextPadding, 30);
                else
                    rectangle = new Rectangle(_HeadTextPadding, 25, Small_Value_WithoutHeaderText_Rect.Right - _HeadTextPadding, 30);
            }
            // Unit text is right-aligned in the row chosen above, so it ends at x 304 for Big and
            // x 218 for Small.
            if (!string.IsNullOrEmpty(this.UnitText))
            {
                GraphicsHelper.DrawString(g, this.UnitText,
                    styleIsBig ? Big_Unit_Font : Small_Unit_Font,
                    headerColor, rectangle, Alignment.RightMiddle, true, true);
            }
            //-画TextValue或者Image--
            if (!string.IsNullOrEmpty(this.ValueText) || this.Image != null)
            {
                // DrawValueText comes from the base class and runs only when there is value text
                // or an image to show.
                DrawValueText(g);
            }

            //画置灰
            if (Locked)
            {
                // The whole composed bitmap is converted to gray and swapped in, with its old
                // Graphics and bitmap disposed first. Because the selection border is drawn after
                // this swap, it keeps its own colour on a locked button.
                Bitmap grayImage = SOLVIZA.Windows.Drawing.ImageConverter.ConvertToGrayWithoutDefaultKeyColor(image);
                g.Dispose();
                image.Dispose();
                image = grayImage;
                g = System.Drawing.Graphics.FromImage(image);
            }

            //画SELECT
            if (this.Selected)
            {
                // Hollow rounded border, 2 pixels wide, inset 1 pixel, with 24-pixel corners.
                GraphicsHelper.DrawHollowRoundRectangle(g, System.Drawing.Drawing2D.DashStyle.Solid, 2,
                         SelectedBorderColor, new Rectangle(this.ClientRectangle.X + 1, this.ClientRectangle.Y + 1, 
						 this.ClientRectangle.Width - 2, this.ClientRectangle.Height - 2), 24, 24);
            }
            // Everything reaches the screen in one DrawImage call from the off-screen bitmap.
            e.Graphics.DrawImage(image, 0, 0);

            image.Dispose();
            image = null;
            g.Dispose();
            g = null;
            region.Dispose();
        }

		#region 绘制用到的Contant

        /// <summary>
        /// Static fonts are created once and shared by every instance.
        /// </summary>
        readonly static Font Big_Header_Font = new Font("Lucida Sans Unicode", 18f, FontStyle.Bold);//标题Size
        readonly static Font Small_Header_Font = new Font("Lucida Sans Unicode", 16f, FontStyle.Bold);
        readonly static Font Big_Unit_Font = new Font("Arial", 16f, FontStyle.Regular);//单位
        readonly static Font Small_Unit_Font = new Font("Arial", 20f, FontStyle.Regular);
        readonly static Font Big_Value_Font = new Font("Arial", 50f, FontStyle.Regular);//数值
        readonly static Font Small_Value_Font = new Font("Arial", 20f, FontStyle.Regular);

        /// <summary>
        /// These theme colours are read once, when the class's static fields initialise, so a later
        /// theme change does not reach them.
        /// </summary>
        readonly static Color Header_Color = ThemesManager.Theme.LabelBoxValueTextForeClr;//控件上所有字体的颜色
        readonly static Color Big_Value_Color = Color.FromArgb(255, 255, 255);//数值颜色
        readonly static Color Small_Value_Color = Color.FromArgb(155, 155, 155);
        readonly static Color Bottom_Line_Color = ThemesManager.Theme.WorkspaceBackClr;//底部的线的颜色
        readonly static Color SelectedBorderColor = ThemesManager.Theme.LabelBoxSelectedBorderClr;//选择框的颜色
        
        readonly static Size Big_Size = new Size(354, 137);//大矩形
        readonly static Size Small_Size = new Size(172, 135);//小矩形

        /// <summary>
        /// Only the Right edges of Big_Value_Rect (304) and Small_Value_WithoutHeaderText_Rect
        /// (218) are used in OnPaint, to bound the unit row.
        /// </summary>
        readonly static Rectangle Big_Value_Rect = new Rectangle(5, 35, 299, 80);
        readonly static Rectangle Big_Image_Rect = new Rectangle(0, 35, 354, 80);
        readonly static Rectangle Small_Value_WithHeaderText_Rect = new Rectangle(5, 65, 142, 45);
        readonly static Rectangle Small_Value_WithoutHeaderText_Rect = new Rectangle(80, 40, 138, 40);
        readonly static Rectangle Small_Image_Rect = new Rectangle(0, 0, 80, 80);

		#endregion
		#endregion
    }
}
