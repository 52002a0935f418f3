/*
 * Shows a form with one large button that starts the HART communicator. The constructor builds the
 * button and a single HARTCommunicatorApp instance. Each tap asks ChannelManager to load the HART
 * channel and calls Open on that instance only when the load reports success.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using XmasCE.IO.Log;
using SOLVIZA.Module.Base;
using SOLVIZA.UI.HART.HartCommunicatorPreConnection;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.UI.Base;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricM.Hart;
using SOLVIZA.Core;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Calibrator;

namespace SOLVIZA.App.HARTCommunicator
{
    /// <summary>
    /// Summary description for HARTCommunicatorLauncherForm.
    /// </summary>
    public class HARTCommunicatorLauncherForm : ucForm
    {
        private ucButton button;
        HARTCommunicatorApp app;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer code adds nothing to components, so it stays null and only the base
            // disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region [ Windows form Designer generated code]

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.Name = "Form1";
            this.Text = "Form1";
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        public HARTCommunicatorLauncherForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Runs after InitializeComponent, so the designer's 638x455 client size is replaced by
            // a 480x800 window.
            this.Size = new Size(480, 800);
            button = new ucButton();
            button.Size = new Size(200, 200);
            button.Location = new Point(100, 300);
            button.Parent = this;
            button.Tapped+=new EventHandler(button_Tapped);
            // Every tap reuses this instance, so its entry guard carries over between taps.
            app = new HARTCommunicatorApp();
        }

        void button_Tapped(object sender, EventArgs e)
        {
            // When LoadChannel returns false the tap has no visible effect.
            if(ChannelManager.Entity.LoadChannel(FunctionType.Hart, null))
            app.Open();    
        }



    }
}
