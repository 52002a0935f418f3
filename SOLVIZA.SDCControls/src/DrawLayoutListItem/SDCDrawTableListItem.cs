/*
 * Handles taps on a table-layout list item by filling the layout's table content on a worker
 * thread, while the UI thread polls until the fill finishes or a time limit passes. If the fill
 * takes a while, a splash popup is shown meanwhile. A System.Threading.Timer counts ticks in
 * timeCount, and the worker sets fillSelfForTableFlag when it is done; both fields are volatile
 * because several threads share them. On timeout the worker is aborted, the content is destroyed
 * and a message popup is shown. Otherwise the content appears in a modal SDCDrawItemListForm and
 * is destroyed once the form closes.
 */
using SOLVIZA.SDCControls.BaseComponent;
using SOLVIZA.SDCControls.Forms;
using SOLVIZA.SDCControls.Resources;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using SDCModule;
using SDCModule.SDCDrawClass;
using System;
using System.Threading;
using System.Windows.Forms;
using XmasCE.IO.Log;

namespace SOLVIZA.SDCControls.DrawLayoutListItem
{
    public class SDCDrawTableListItem : SDCDrawLayoutListItem
    {
        /// <summary>
        /// This is the timeout measured in timer ticks. With the 500 ms period set on tap, 120
        /// ticks come to roughly 60 seconds.
        /// </summary>
        private const byte MaxTimeCount = 120;

        /// <summary>
        /// One id per item, so the splash popup this item opens is the same one it later closes.
        /// </summary>
        private Guid showSplashingPopupID = Guid.NewGuid();
        private bool showSplashingPopupFlag = false;

        private System.Threading.Timer timer = null;
        /// <summary>
        /// The timer thread writes this and the UI polling loop reads it. A byte is enough, because
        /// the loop stops once the count reaches 120.
        /// </summary>
        private volatile byte timeCount = 0;
        /// <summary>
        /// The worker thread sets this after FillSelfForTable returns, and the polling loop reads
        /// it.
        /// </summary>
        private volatile bool fillSelfForTableFlag = false;

        protected SDCDrawTableListItem() { }

        public SDCDrawTableListItem(SDCDrawLayout ddData) : base(ddData)
        {
            // The timer is created stopped, because a due time of Infinite means no callback fires
            // until Change is called on tap.
            timer = new System.Threading.Timer(TimeCallBackHandler, null, Timeout.Infinite, 1000);
        }

        public override void Rebuild()
        {
            if (ddDrawData != null && ddDrawData.IsDisposed == false)
            {
                HeadText = ddDrawData.GetLabel();
            }
        }

        /// <summary>
        /// Runs on a timer thread once per period and only advances the tick count that the polling
        /// loop reads.
        /// </summary>
        private void TimeCallBackHandler(object state)
        {
            timeCount++;
        }

        public override void SDCListItem_Tapped(object sender, EventArgs e)
        {
            // In offline edit mode the tap is only logged and ignored.
            if (SDCModule.SDCModule.SDCInstance.DeviceEditMode == DeviceEditMode.EDITMODE_OFFLINE)
            {
                LogHelper.WriteDebug(this.GetType(), "OfflineMode ItemClicked---");
                return;
            }
            try
            {
                // Before filling, the sending grid is disabled so that further taps are blocked
                // until the work finishes.
                if (ddDrawData != null && ddDrawData.IsDisposed == false && ddDrawData is SDCDrawLayout)
                {
                    (sender as ucSDCDrawBasePageGrid).Enabled = false;

                    if (timer != null)
                    {
                        timeCount = 0;
                        // The counter is reset and ticking starts: the first tick comes after 50
                        // ms, then one every 500 ms.
                        timer.Change(50, 500);
                    }
                    showSplashingPopupFlag = false;

                    fillSelfForTableFlag = false;

                    // The fill runs off the UI thread, so the loop below can watch the elapsed
                    // time and show the splash popup.
                    Thread fillSelfThread = new Thread(new ThreadStart(() =>
                                    {
                                        menuHist inputHist = new menuHist()
                                        {
                                            parentStyle = menuItemDrawingStyles.QUEUE
                                        };
                                        (ddDrawData as SDCDrawLayout).FillSelfForTable(this.ddDrawData.SymbolID, inputHist);

                                        fillSelfForTableFlag = true;
                                    }));
                    fillSelfThread.Start();

                    // The UI thread stays in this loop until the worker signals completion or
                    // timeCount reaches MaxTimeCount.
                    while (timeCount < MaxTimeCount && fillSelfForTableFlag == false)
                    {
                        // The popup appears from the third tick onward, about 1.05 s in (50 + 500
                        // + 500 ms). Once that point is reached, ShowSplashingPopup is called
                        // again on every loop pass with the same id.
                        if (timeCount >= 3)
                        {
                            GlobalPopupManager.ShowSplashingPopup(showSplashingPopupID, SDCControlResourceManager.GetString("SDC_GET_SUBMENU"), SDCControlResourceManager.GetString("SDC_HART_Setup"));
                            showSplashingPopupFlag = true;
                        }
                    }

                    (sender as ucSDCDrawBasePageGrid).Enabled = true;
                    // A due time of -1 stops the timer, so no more ticks occur.
                    timer.Change(-1, 500);

                    // The splash popup is closed only if the loop actually showed it.
                    if (showSplashingPopupFlag)
                        GlobalPopupManager.CloseSplashingPopup(showSplashingPopupID);

                    // This is the timeout branch: the limit was reached before the loop saw the
                    // worker finish.
                    if (timeCount >= MaxTimeCount)
                    {
                        try
                        {
                            // Any exception thrown by Abort is only logged, and the timeout
                            // handling goes on.
                            fillSelfThread.Abort();
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteDebug(this.GetType(), "Thread.Abort() err:" + ex.Message);
                        }
                        //超时提醒
                        LogHelper.WriteDebug(this.GetType(), "FillSelfForTable() Timeout : Failed to get the submenu---:" + ddDrawData.GetLabel());
                        // The counter is reset, the partly filled content is destroyed, and the
                        // user is told that getting the submenu timed out.
                        timeCount = 0;
                        if (ddDrawData != null && ddDrawData.IsDisposed == false)
                            ddDrawData.Destroy(ddDrawData.SymbolID);
                        GlobalPopupManager.ShowMessagePopup(SDCControlResourceManager.GetString("SDC_GET_SUBMENU_TIMEOUT"), SDCControlResourceManager.GetString("SDC_HART_Setup"), MessageBoxButtons.OK, MessageBoxIcon.Information,5000);
                        return;
                    }

                    // The content is shown only if the form's InitialForm succeeds.
                    using (SDCDrawItemListForm form = new SDCDrawItemListForm(ddDrawData, true))
                    {

                        if (form.InitialForm())
                        {
                            try
                            {
                                form.ShowDialog();
                            }
                            catch (Exception x)
                            {
                                // An exception thrown while the modal form runs is only written to
                                // the console, so Destroy below still runs.
                                Console.WriteLine("Get Exception<<<<<<<<");
                                Console.WriteLine(x.ToString());
                                Console.WriteLine("Get Exception<<<<<<<<");
                            }
                        }


                    }
                    // The content filled for this tap is destroyed once the form closes, unless
                    // the data was disposed meanwhile.
                    if (ddDrawData != null && ddDrawData.IsDisposed == false)
                        ddDrawData.Destroy(ddDrawData.SymbolID);
                }
            }
            catch(Exception x)
            {
                // Exceptions inside the try block are logged and not rethrown.
                LogHelper.WriteDebug(this.GetType(), "ItemClicked Excute Err:" + x.Message);
            }
        }

        /// <summary>
        /// When disposing is true, the tick timer is released and its field set to null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
               
            }

            base.Dispose(disposing);
        }
    }
}
