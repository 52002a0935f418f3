/*
 * Bottom toolbar of four 120-by-60 buttons across a 480-pixel strip at y 740. The comm-status and
 * device-status buttons open their modal forms, the standard-source button raises the static
 * SwitchToControlEvent, and an upload button can take over the help slot. It also flashes the
 * device-status button: TrigerDeviceStatusNotifyProc sets shared static state, and each toolbar's
 * one-second timer toggles the image until the shared tick count reaches 20 times the number of
 * live toolbars. DisposeTimer stops an instance's timer and lowers that count.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using SOLVIZA.Resources;
using System.Threading;

using System.Windows.Forms;
using XmasCE.IO.Log;
using SDCModule;

namespace SOLVIZA.SDCControls.Forms
{
    public class SDCToolBar : SOLVIZA.Windows.Forms.ucUserControl
    {
        private const byte MaxTimeCount=20;
        public static event SwitchToControlEventHandler SwitchToControlEvent;
        private Windows.Forms.ucToolButton buttonHelp;
        private Windows.Forms.ucToolButton buttonDeviceStatus;
        private Windows.Forms.ucToolButton buttonCommStatus;
        private Windows.Forms.ucToolButton buttonStandardSource;

        /// <summary>
        /// startCountFlag, timeCount and Count are static, so all toolbars flash together and share
        /// one tick counter. Count is raised in the constructor and lowered only by DisposeTimer.
        /// </summary>
        static bool startCountFlag = false;
        static int timeCount = 0;
        static byte Count = 0;
        static object timelock=new object();
        System.Windows.Forms.Timer flashTimer=null;
        private System.ComponentModel.IContainer components = null;


        public void DisposeTimer()
        {
            if (flashTimer != null)
            {
                flashTimer.Enabled = false;
                flashTimer.Dispose();
                flashTimer = null;
                // Count is lowered once per timer actually disposed, and never below zero, since a
                // second call finds flashTimer null.
                if (Count>0)
                Count--;
            }
        }

        public static void TrigerDeviceStatusNotifyProc()
        {
            // Needs no toolbar instance. Resetting the count means a new notification extends an
            // ongoing flash to its full length.
            startCountFlag = true;
            timeCount = 0;            
        }

        void TimerEventHandler(object sender, EventArgs e)
        {
            // While idle, each tick only puts the normal image back.
            if(startCountFlag==false)
            {
                if (buttonDeviceStatus.Image!= ImagesManager.BottomWhiteButton.DeviceStatus)
                    buttonDeviceStatus.Image = ImagesManager.BottomWhiteButton.DeviceStatus;
                return ;
            }
            
            try
            {
                // Invoke runs the block on the control's UI thread, and the lock serialises
                // updates to the shared counter; any exception is logged and swallowed.
                this.Invoke((EventHandler)delegate(object a, EventArgs b)
                {
                    lock (timelock)
                    {
                        timeCount++;
                        if (buttonDeviceStatus.Image == ImagesManager.BottomWhiteButton.DeviceStatus)
                            buttonDeviceStatus.Image = ImagesManager.BottomWhiteButton.DeviceStatusAlarm;
                        else if (buttonDeviceStatus.Image == ImagesManager.BottomWhiteButton.DeviceStatusAlarm)
                            buttonDeviceStatus.Image = ImagesManager.BottomWhiteButton.DeviceStatus;

                        // Every toolbar's tick increments the same counter, so the limit scales
                        // with Count. With two toolbars, two ticks a second against a limit of 40
                        // end the flash after about 20 seconds, with the count pinned at the limit
                        // and the normal image restored.
                        if (timeCount >= (MaxTimeCount*Count))
                        {
                            timeCount = MaxTimeCount*Count;
                            buttonDeviceStatus.Image = ImagesManager.BottomWhiteButton.DeviceStatus;
                            startCountFlag = false;                            
                        }
                    }
                });
                
            }
            catch (Exception ex)
            {
                LogHelper.WriteDebug(typeof(SDCToolBar), "TimeCallBackHandler error: " + ex.Message);
            }
        }

        public SDCToolBar()
        {
            InitializeComponent();
            this.Location = new Point(0, 740);
            this.Size = new Size(480, 60);
            Count++;
            this.flashTimer = new System.Windows.Forms.Timer();
            flashTimer.Interval = 1000;
            flashTimer.Tick += TimerEventHandler;//有参数
            flashTimer.Enabled = true;
            // A finished flash leaves timeCount at 20 times the toolbar count, never below 20, so
            // a new toolbar resumes only a flash still in progress.
            if ((timeCount > 0) && (timeCount < 20)) {
                startCountFlag = true;
            }
        }

        #region props
        protected bool supportUploadData = false;
        //支持升级数据
        public bool SupportUploadData
        {
            get
            {
                return supportUploadData;
            }
            set
            {
                // Setting the current value again does nothing. Turning it on hides help and shows
                // the upload button, creating it once at help's position; turning it off swaps
                // them back and keeps the upload button for reuse.
                if (supportUploadData != value)
                {
                    supportUploadData = value;
                    if (supportUploadData)
                    {
                        buttonHelp.Visible = false;
                        if (buttonUploadData == null)
                        {
                            buttonUploadData = new Windows.Forms.ucToolButton();
                            this.buttonUploadData.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
                            this.buttonUploadData.Location = new System.Drawing.Point(240, 0);
                            this.buttonUploadData.Name = "buttonUploadData";
                            this.buttonUploadData.Size = new System.Drawing.Size(120, 60);
                            this.buttonUploadData.TabIndex = 0;
                            this.buttonUploadData.TransParent = false;
                            this.buttonUploadData.Image = ImagesManager.SDC.Config;
                            this.buttonUploadData.ActiveImage = ImagesManager.SDC.ConfigSelect;
                            this.buttonUploadData.Visible = true;
                            this.Controls.Add(this.buttonUploadData);
                        }
                        buttonUploadData.Visible = true;
                    }
                    else
                    {
                        buttonHelp.Visible = true;
                        if (buttonUploadData != null)
                        {
                            buttonUploadData.Visible = false;
                        }
                    }
                    this.Refresh();
                }
            }
        }

        public Windows.Forms.ucButton ButtonHelp
        {
            get
            {
                return buttonHelp;
            }
        }

        public Windows.Forms.ucButton ButtonCommStatus
        {
            get
            {
                return buttonCommStatus;
            }
        }

        public Windows.Forms.ucButton ButtonDeviceStatus
        {
            get
            {
                return buttonDeviceStatus;
            }
        }

        public Windows.Forms.ucButton ButtonStandardSource
        {
            get
            {
                return buttonStandardSource;
            }
        }

        Windows.Forms.ucToolButton buttonUploadData = null;
        //升级数据按钮
        public Windows.Forms.ucButton ButtonUploadData
        {
            get
            {
                return buttonUploadData;
            }
        }
        #endregion

        #region events
        protected void buttonDeviceStatus_Tapped(object sender, EventArgs e)
        {
            
            using (SDCDeviceStatusForm form = new SDCDeviceStatusForm())
            {
                form.ShowDialog();
            }
        }

        protected void buttonCommStatus_Tapped(object sender, EventArgs e)
        {
            using (SDCCommStatusForm form = new SDCCommStatusForm())
            {
                form.ShowDialog();
            }
        }

        protected void buttonStandardSource_Tapped(object sender, EventArgs e)
        {
            // The event is static, so its handlers are shared by every toolbar and outlive any one
            // instance.
            if(SDCToolBar.SwitchToControlEvent!=null)
            {
                SDCToolBar.SwitchToControlEvent();

            }
        }
        #endregion

        #region render
        protected override void Dispose(bool disposing)
        {
            // Only the components container is released here; the flash timer is stopped, and
            // Count lowered, only by DisposeTimer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }


        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonHelp = new SOLVIZA.Windows.Forms.ucToolButton();
            this.buttonCommStatus = new SOLVIZA.Windows.Forms.ucToolButton();
            this.buttonDeviceStatus = new SOLVIZA.Windows.Forms.ucToolButton();
            this.buttonStandardSource = new SOLVIZA.Windows.Forms.ucToolButton();
            this.SuspendLayout();
            // 
            // buttonHelp
            // 
            this.buttonHelp.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.buttonHelp.Location = new System.Drawing.Point(240, 0);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(120, 60);
            this.buttonHelp.TabIndex = 0;
            this.buttonHelp.TransParent = false;
            this.buttonHelp.Image = ImagesManager.BottomWhiteButton.Help;

            this.buttonCommStatus.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.buttonCommStatus.Location = new System.Drawing.Point(0, 0);
            this.buttonCommStatus.Name = "buttonCommStatus";
            this.buttonCommStatus.Size = new System.Drawing.Size(120, 60);
            this.buttonCommStatus.TabIndex = 0;
            this.buttonCommStatus.TransParent = false;
            this.buttonCommStatus.Enabled = true;
            this.buttonCommStatus.Visible = true;            
            this.buttonCommStatus.Image = ImagesManager.BottomWhiteButton.CommStatus;
            this.buttonCommStatus.Tapped += buttonCommStatus_Tapped;

            this.buttonDeviceStatus.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.buttonDeviceStatus.Location = new System.Drawing.Point(120, 0);
            this.buttonDeviceStatus.Name = "buttonCommStatus";
            this.buttonDeviceStatus.Size = new System.Drawing.Size(120, 60);
            this.buttonDeviceStatus.TabIndex = 0;
            this.buttonDeviceStatus.TransParent = false;
            this.buttonDeviceStatus.Enabled = true;
            this.buttonDeviceStatus.Visible = true;
            this.buttonDeviceStatus.Image = ImagesManager.BottomWhiteButton.DeviceStatus;
            this.buttonDeviceStatus.Tapped += buttonDeviceStatus_Tapped;            

            this.buttonStandardSource.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.buttonStandardSource.Location = new System.Drawing.Point(360, 0);
            this.buttonStandardSource.Name = "buttonStandardSource";
            this.buttonStandardSource.Size = new System.Drawing.Size(120, 60);
            this.buttonStandardSource.TabIndex = 0;
            this.buttonStandardSource.TransParent = false;
            this.buttonStandardSource.Enabled = true;
            this.buttonStandardSource.Visible = true;
            this.buttonStandardSource.Image = ImagesManager.BottomWhiteButton.TemperatureRef;
            this.buttonStandardSource.Tapped += buttonStandardSource_Tapped;

            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonDeviceStatus);
            this.Controls.Add(this.buttonCommStatus);
            this.Controls.Add(this.buttonStandardSource);
            this.ResumeLayout(false);
        }


        #endregion

        #endregion
    }
}
