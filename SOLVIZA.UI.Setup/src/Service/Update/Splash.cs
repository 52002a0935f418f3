/*
 * Shows a borderless, topmost startup screen with a message label and a loading animation, kept as
 * one shared instance: Entity creates and shows it on first use, and CloseBox closes it and clears
 * the field so the next Entity call builds a fresh one.
 */
using System.Windows.Forms;

namespace SOLVIZA.UI.Setup.Service.Update
{
    public class Splash : SOLVIZA.Windows.Forms.ucForm
    {
        /// <summary>
        /// Show is called only when a new instance is made; later reads return the same form
        /// without showing it again.
        /// </summary>
        public static Splash Entity
        {
            get
            {
                if (entity == null)
                {
                    entity = new Splash();
                    entity.Show();
                }
                return entity;
            }
        }

        private System.ComponentModel.IContainer components = null;

        private SOLVIZA.Windows.Forms.ucLabel lblMessage;
        private SOLVIZA.Windows.Forms.ucAnimation iLoadingBox1;

        private bool animated = false;

        /// <summary>
        /// 動畫顯示 
        /// </summary>
        public bool Animated { 
            get { return iLoadingBox1.Visible; } 
            set 
            {
                // Visibility changes only when the value differs, and the getter reads the
                // animation's visibility rather than the stored field.
                if (iLoadingBox1.Visible != value)
                { 
                    iLoadingBox1.Visible = value;
                    animated = value;
                }
            } }

        /// <summary>
        /// 啟動畫面
        /// </summary>
        public Splash()
        {
            InitializeComponent();
            // Only this constructor hides the status bar; the message constructor leaves it
            // unchanged.
            StatusBarVisible = false;
        }

        /// <summary>
        /// 啟動畫面
        /// </summary>
        /// <param name="message"></param>
        public Splash(string message)
        {
            InitializeComponent();
            lblMessage.Text = message;
        }

        /// <summary>
        /// 顯示訊息
        /// </summary>
        /// <param name="Message"></param>
        public void ShowMessage(string Message)
        {
            lblMessage.Text = Message;
        }

        public static void CloseBox()
        {
            if (entity != null)
            {
                entity.Close();
                entity = null;
            }
        }

        private static volatile Splash entity = null;

        protected override void Dispose(bool disposing)
        {
            // 聲明釋放
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblMessage = new SOLVIZA.Windows.Forms.ucLabel();
            this.iLoadingBox1 = new SOLVIZA.Windows.Forms.ucAnimation();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            
            this.lblMessage.Location = new System.Drawing.Point(0, 80);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(480, 400);
            this.lblMessage.TabIndex = 0;
            this.lblMessage.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.WindowsXP;
            // 
            // iLoadingBox1
            // 
            this.iLoadingBox1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(150)))), ((int)(((byte)(150)))), ((int)(((byte)(150)))));
            this.iLoadingBox1.Location = new System.Drawing.Point(190, 668);
            this.iLoadingBox1.Name = "iLoadingBox1";
            this.iLoadingBox1.Size = new System.Drawing.Size(86, 95);
            this.iLoadingBox1.TabIndex = 1;
            // 
            // Splash
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.iLoadingBox1);
            this.Controls.Add(this.lblMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "Splash";
            this.Text = "FormSplash";
            this.TopMost = true;
            this.ResumeLayout(false);

        }

        
    }
}
