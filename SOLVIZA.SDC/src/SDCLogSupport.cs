/*
 * Routes log messages from the native module to up to three outlets chosen by channel bits: debug
 * output, an error message box, and a status-bar update run on the status bar's UI thread. The
 * constructor binds GeneralLogEvent to the pointer-based GeneralLog overload. That overload
 * converts the native string and forwards it to the string overload, which does the routing.
 * LogSetup and LogExit switch native logging on and off through the imported PermitLog call.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using SDCModule.SDCSupportModule;

namespace SOLVIZA.SDC
{
    public delegate void DisablePopupEventHandler(string panel1TextString);
    public delegate void EnablePopupEventHandler(string panel1TextString);
    public delegate void ChangeStatusEventHandler(string changeStatusString);

    public class SDCLogSupport : ISDCLogSupport 
    {
        // define the status bar control handle
        private System.Windows.Forms.StatusBar SDCStatus;

        // change Status event, SDCMain need
        public ChangeStatusEventHandler ChangeStatusEvent;

        //general log information
        private GeneralLogEventHandler m_generalLogEvent;

        #region Property
        /// <summary>
        /// Interface property
        /// </summary>
        public GeneralLogEventHandler GeneralLogEvent
        {
            get { return m_generalLogEvent; }
            set { m_generalLogEvent = value; }
        }
        #endregion

        #region Interface
        /// <summary>
        /// PermitLog is resolved from SDCDll.dll on its first call, so a missing library only
        /// surfaces when LogSetup or LogExit runs.
        /// </summary>
        [DllImport("SDCDll.dll")]
        private static extern void PermitLog(uint logFlag);

        public void LogSetup()
        {
            // Passes a fixed flag mask to enable native logging; LogExit passes ChannelOff to turn
            // it off again.
            PermitLog(4096);
        }

        public void LogExit()
        {
            PermitLog((uint)SDCModule.SDCSupportModule.SDC_GENERAL_LOG.ChannelOff);
        }

        #endregion

        #region Constructor
        /// <summary>
        /// constructor
        /// </summary>
        public SDCLogSupport(System.Windows.Forms.StatusBar statusBar)
        {
            // the binding event GeneralLog, used in outside callback function
            GeneralLogEvent += new GeneralLogEventHandler(GeneralLog);

            // copy the control handle
            SDCStatus = statusBar;
        }
        #endregion

        /// <summary>
        /// generalLogEvent event handling processing
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="generalStringPtr"></param>
        /// <param name="specialStringPtr"></param>
        /// <returns></returns>
        public int GeneralLog(int channel, IntPtr generalStringPtr, IntPtr specialStringPtr)
        {
            // The pointer is read as a null-terminated UTF-16 string; specialStringPtr is not
            // read.
            string logString = Marshal.PtrToStringUni(generalStringPtr);

            // Empty strings stop here, so the string overload never receives them by this path.
            if (logString.Length > 0)
            {
                GeneralLog(channel, logString);
            }
            
            // Returns 0 whichever channels handled the message.
            return 0;
        }
        /// <summary>
        /// generalLogEvent event handling processing
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="logString"></param>
        public void GeneralLog(int channel, string logString)
        {
            // channel is a bit mask, so one message can reach several outlets; a value with both
            // the debug and error bits set writes debug output and also shows a box.
            if (logString.Length > 0
                && (channel & ((int)SDC_GENERAL_LOG.ChannelDebug)) != 0)
            {
                System.Diagnostics.Debug.WriteLine(logString);
            }

            if (logString.Length > 0
                && (channel & ((int)SDC_GENERAL_LOG.ChannelError)) != 0)
            {
                // MessageBox.Show blocks the calling thread until the user dismisses it.
                MessageBox.Show(logString, "SDCModule ERROR");
            }

            // Unlike the two outlets above, this one has no length check, so an empty string
            // coming through the string overload still reaches the status handler.
            if ((channel & (int)SDC_GENERAL_LOG.ChannelResource) != 0)
            {
                if (ChangeStatusEvent != null && SDCStatus != null)
                {
                    // Control.Invoke runs ChangeStatusEvent on the status bar's owning thread and
                    // waits for it, passing logString as the single argument.
                    SDCStatus.Invoke(this.ChangeStatusEvent, new object[] { logString });
                }
            }
        }

    }

}
