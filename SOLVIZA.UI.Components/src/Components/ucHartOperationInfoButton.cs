/*
 * Composite touch tile that shows an image button on the left, with a title label and a content
 * label beside it, and paints its own background from a normal or a pressed image. A press records
 * the touch point, marks the tile active, plays the touch sound and switches to the pressed
 * background. When HoldEnable is set, the press also starts a timer that keeps raising Tap at the
 * recorded point while the finger stays down. Releasing stops the timer and restores the normal
 * background. Taps on either label are passed on to the tile's own tap handling, and Click and
 * DoubleClick are swallowed.
 */
using System;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using System.Drawing;
using SOLVIZA.Windows;

namespace SOLVIZA.UI.Components.Components
{
    public class ucHartOperationInfoButton:ucUserControl
    {
        /// <summary>
        /// Created in InitializeComponent and released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;   
        
        private ucButton btnButton;
        private ucLabel lbTitel;
        private ucLabel lbContent;


        private String title = String.Empty;


        private String content = String.Empty;

  

        private Boolean bottomBorder = true;


        private Boolean _RightBorder = false;
       

        private Image _backgroundImageActive = null;
        
        private Boolean active = false;


        /// <summary>
        /// Created on the first held press and reused by later presses; Dispose releases it.
        /// </summary>
        private Timer holdTimer = null;


        /// <summary>
        /// Touch point of the latest press. Every hold-repeat tap reports these coordinates, not
        /// where the finger has moved since.
        /// </summary>
        private int lastCursorCoordinateX = 0;


        private int lastCursorCoordinateY = 0;

   
        private Boolean holdEnable = false;

     
        public ucHartOperationInfoButton()
        {
            InitializeComponent();            
            this.BackColor = ThemesManager.Theme.ButtonBackClr;
            this.Font = new Font("Lucida Sans Unicode", 16, FontStyle.Bold); 
            // Without these handlers, taps on the labels would stop at the child controls; with
            // them, the whole tile responds.
            this.lbTitel.Tapped += new EventHandler(lbTitel_Tapped);
            this.lbContent.Tapped += new EventHandler(lbContent_Tapped);            
        }

        void lbContent_Tapped(object sender, EventArgs e)
        {
           // The as-cast gives null when the label raised plain EventArgs, and OnTap then receives
           // null.
           base.OnTap(e as GestureEventArgs);
        }

        void lbTitel_Tapped(object sender, EventArgs e)
        {
            base.OnTap(e as GestureEventArgs);
        }

        /// <summary>
        /// <para>获取或设置底部边框是否显示。</para>
        /// <para>Gets or sets whether the bottom border was visible.</para>
        /// </summary>
        public Boolean BottomBorder
        {
            get { return bottomBorder; }
            set
            {
                if (bottomBorder != value)
                {
                    bottomBorder = value;
                    Refresh();
                }
            }
        }
        /// <summary>
        /// Returning false keeps the Windows Forms designer from writing this property into
        /// generated code.
        /// </summary>
        private Boolean ShouldSerializeBottomBorder()
        {
            return false;
        }

        /// <summary>
        /// <para>获取或设置右边框是否显示。</para>
        /// <para>Gets or sets whether the right border was visible.</para>
        /// </summary>
        public Boolean RightBorder
        {
            get { return _RightBorder; }
            set
            {
                if (_RightBorder != value)
                {
                    _RightBorder = value;
                    Refresh();
                }
            }
        }
        private Boolean ShouldSerializeRightBorder()
        {
            return false;
        }

        /// <summary>
        /// <para>获取或设置按键被点中时的背景图片。</para>
        /// <para>Gets or sets the image displayed in the background of this control,
        /// when the control was clicked.</para>
        /// </summary>
        public Image BackgroundImageAcitve
        {
            get { return _backgroundImageActive; }
            set
            {

                _backgroundImageActive = value;

            }
        }

        /// <summary>
        /// <para>获取或设置按键是否处于被点中的状态。</para>
        /// <para>Gets or sets whether the control was clicked.</para>
        /// </summary>
        public Boolean Active
        {
            get { return active; }
            set
            {
                if (active != value)
                {
                    active = value;
                    Refresh();
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A disabled or locked tile ignores the press entirely, including the sound and the
            // pressed look.
            if (Enabled && !Locked)
            {
                lastCursorCoordinateX = e.X;
                lastCursorCoordinateY = e.Y;

                if (HoldEnable)
                {
                    if (holdTimer == null)
                    {
                        holdTimer = new Timer();

                        holdTimer.Tick += new EventHandler(holdTimer_Tick);
                    }

                    // Reset to 500 ms on every press because the tick handler shortens it to 200
                    // ms. The first repeat therefore comes after half a second and later ones
                    // every 200 ms.
                    holdTimer.Interval = 500;
                    holdTimer.Enabled = true;
                }

                Active = true;

                Utils.TouchingSound();

                // OnMouseUp switches this back to BackgroundImage.
                this.CurrentBackgroundImage = BackgroundImageAcitve;

                base.OnMouseDown(e);
            }
        }

        /// <summary>
        /// Each tick raises a synthetic tap. For example, holding for 1.1 s gives taps at about
        /// 0.5, 0.7, 0.9 and 1.1 s.
        /// </summary>
        void holdTimer_Tick(object sender, EventArgs e)
        {
            holdTimer.Interval = 200;

            OnTap(new GestureEventArgs(lastCursorCoordinateX, lastCursorCoordinateY));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (Enabled && !Locked)
            {
                base.OnMouseMove(e);
            }
        }

        /// <summary>
        /// <para>获取或设置按键在按住的情况下是否处理点中事件。</para>
        /// <para>Gets or sets whether the control is triggers clicked event if it pressed.</para>
        /// </summary>
        public Boolean HoldEnable
        {
            get { return holdEnable; }
            set
            {

                holdEnable = value;
            }
        }
        private Boolean ShouldSerializeHoldEnable()
        {
            return false;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Stopped before the Enabled/Locked check, so a repeat started while enabled does not
            // keep firing after the tile becomes disabled or locked.
            if (holdTimer != null)
                holdTimer.Enabled = false;

            if (Enabled && !Locked)
            {
                Active = false;
                this.CurrentBackgroundImage = this.BackgroundImage;


                if (HoldEnable)
                {
                    if (holdTimer != null)
                        holdTimer.Enabled = false;
                }

                base.OnMouseUp(e);
            }
        }

        /// <summary>
        /// Left empty so the base Click event is not raised from here; presses are reported through
        /// Tap instead.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
        }

        protected override void OnDoubleClick(EventArgs e)
        {
        }

        private Boolean wrapped = true;

        /// <summary>
        /// <para>获取或设置按键文字是否自动换行。</para>
        /// <para>Gets or sets text wrapping in Label. </para>
        /// </summary>
        public Boolean Wrapped
        {
            get { return wrapped; }
            set
            {

                wrapped = value;
            }
        }

        /// <summary>
        /// Paints into a fresh bitmap, chosen in order: a copy of the pressed image when active and
        /// set, else a copy of BackgroundImage, else a control-sized bitmap filled with BackColor.
        /// Weakened swaps in a darkened version before the result is drawn at the origin.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Bitmap destImage1;
            Graphics destGraphics1;
            if (Active && BackgroundImageAcitve != null)
            {
                // A copy, so the disposal at the end frees only this bitmap and not the assigned
                // image.
                destImage1 = new Bitmap(BackgroundImageAcitve);
                destGraphics1 = Graphics.FromImage(destImage1);
            }
            else
                if (BackgroundImage != null)
                {
                    destImage1 = new Bitmap(BackgroundImage);
                    destGraphics1 = Graphics.FromImage(destImage1);
                }
                else
                {

                    destImage1 = new Bitmap(Width, Height);
                    destGraphics1 = Graphics.FromImage(destImage1);
                    destGraphics1.Clear(BackColor);
                }

            if (Weakened)
            {
                Bitmap imageTmp = destImage1;

                destImage1 = SOLVIZA.Windows.Drawing.ImageConverter.MakeDarker(imageTmp);

                imageTmp.Dispose();
            }

            e.Graphics.DrawImage(destImage1, 0, 0);
            destGraphics1.Dispose();
            destImage1.Dispose();
        }

        ///<summary>
        /// Clean up any resources being used.
        ///</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && (holdTimer != null))
            {
                holdTimer.Dispose();
                holdTimer = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Fixed layout on a 404x160 tile. The 100x100 button sits at (12,30), and both labels
        /// start at x=124 with width 268, ending at x=392. The title spans y 2 to 32 and the
        /// content spans y 30 to 158, so they overlap by two pixels.
        /// </summary>
        private void InitializeComponent()
        {

            this.SuspendLayout();
            // 
            // btnButton
            // 
            this.btnButton = new ucButton();

            this.lbContent = new ucLabel();

            this.lbTitel = new ucLabel();

            this.components = new System.ComponentModel.Container();

            // 
            // lbTitel
            // 
            this.lbTitel.Location = new System.Drawing.Point(124, 2);
            this.lbTitel.Size = new System.Drawing.Size(268, 30);
            this.lbTitel.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Bold);
            this.lbTitel.Transparent = true;
            // 
            // lbContent
            // 
            this.lbContent.Location = new System.Drawing.Point(124, 30);
            this.lbContent.Size = new System.Drawing.Size(268, 128);
            this.lbContent.Alignment = SOLVIZA.Windows.Forms.Alignment.xH;
            this.lbContent.Font = new System.Drawing.Font("Lucida Sans Unicode", 12F, System.Drawing.FontStyle.Bold);
            this.lbContent.Transparent = true;

            // 
            // btnButton
            // 
            this.btnButton.Size = new System.Drawing.Size(100, 100);
            this.btnButton.Location = new System.Drawing.Point(12, 30);
            this.btnButton.IsForwardingClickToParent = true;
            this.btnButton.TransParent = true;
            // 
            // ucHartOperationInfoButton
            // 
            this.Size = new System.Drawing.Size(404, 160);
            this.Controls.Add(this.btnButton);     
            this.Controls.Add(this.lbTitel);
            this.Controls.Add(this.lbContent);
            this.ResumeLayout();

        }

        /// <summary>
        /// Stored in the field and shown in the title label; nothing else in this class reads the
        /// field.
        /// </summary>
        public void SetTitle(string title)
        {
            this.title = title;
            this.lbTitel.Text = title;
        }

        public void SetContent(string content)
        {
            this.content = content;
            this.lbContent.Text = content;
        }

        /// <summary>
        /// Sets the left button's normal and pressed images.
        /// </summary>
        public void SetImage(Image image, Image activeImage)
        {
            this.btnButton.Image = image;
            this.btnButton.ActiveImage = activeImage;
        }
    }
}
