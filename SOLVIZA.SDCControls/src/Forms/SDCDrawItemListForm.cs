/*
 * Shows a device-variable list form that keeps its rows refreshed from the connected device and,
 * when writing is enabled, can send edits back to it. InitialForm walks the listed items and
 * builds the list of variable handles the module refreshes for this form. Any variables with no
 * display value yet get one batch read. On older device revisions it may also write the device's
 * polling address into the poll-address variable. Two WinForms timers drive repainting: a
 * one-second timer counts down the list box's exit flag after a commit, and a two-second timer
 * re-updates edit-display items while the form is active. The title-bar buttons commit changes or
 * warn about unsent ones before closing. Layout rebuild and delete events tear down and refill the
 * list or close the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using SDCModule;
using SDCModule.SDCDrawClass;

using SOLVIZA.Resources;

using SOLVIZA.SDCControls.Resources;

using XmasCE.IO.Log;
using SOLVIZA.SDCControls.DrawBaseListItem;
using SOLVIZA.UI.Components;

using System.Drawing;

namespace SOLVIZA.SDCControls.Forms
{
    /// <summary>
    /// Variable Base List Form
    /// </summary>
    public class SDCDrawItemListForm : SDCDrawBaseListForm
    {
        /// <summary>
        /// Parameterless delegate used by SDCRebuildHelper to pass Rebuild to Invoke.
        /// </summary>
        public delegate void MethodInvoker();

        /// <summary>
        /// Symbol id of the poll-address variable, which InitialForm handles apart from every other
        /// variable.
        /// </summary>
        private const uint PollAddrSymbolId = 162;
        /// <summary>
        /// Value put in the list box's subFormExitFlag after a commit; OnTimer counts it down one
        /// step per tick, so 3 gives three page-grid refreshes (3→2, 2→1, 1→0) one second apart.
        /// </summary>
        private const int SubFormExitModeWithUpdate = 3;

        /// <summary>
        /// Created and started in OnLoad, stopped and unhooked in OnClosing.
        /// </summary>
        protected Timer refreshTimer;

        /// <summary>The variables of the listed items: the list the module refreshes for this form.</summary>
        protected List<IntPtr> rtBaseItemHandle { get { return updateVariableList; } }
        /// <summary>
        /// Set from the constructor's enableWrite; when true the title bar gets the send and back
        /// handlers.
        /// </summary>
        protected bool enableCommit = false;
        
        /// <summary>
        /// Created on the first edit-display item InitialForm finds and never at construction, so
        /// forms without such items have no timer. It is only enabled in OnActivated, and a later
        /// Rebuild reuses it rather than making a second one.
        /// </summary>
        private Timer editDisplayUpdateTimer = null;
        
        /// <summary>
        /// Collects the edit-display items met in InitialForm; it is cleared and dropped in
        /// Dispose.
        /// </summary>
        private List<SDCDrawEditDisplay> _EditDisplayList = new List<SDCDrawEditDisplay>();
        
        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        protected SDCDrawItemListForm()
            : base()
        {
        }
        

        /// <summary>
        /// UserConstructor
        /// </summary>
        /// <param name="mainDDItem">Main draw item</param>
        /// <param name="enableWrite">Whether changes can be sent to the device</param>
        public SDCDrawItemListForm(SDCDrawBase mainDDItem, bool enableWrite) : base(mainDDItem)
        {
            // Stored before AddCommitFunction is considered, so the flag is already set when the
            // buttons are wired.
            enableCommit = enableWrite;

            if (mainDrawData != null && !mainDrawData.IsDisposed)
            {
                // Subscribes only when the main draw item is alive; RegisterRebuildEvent further
                // requires it to be an SDCDrawLayout.
                RegisterRebuildEvent();
            }

            if (enableCommit)
            {
                AddCommitFunction();
            }
        }
        #endregion

        /// <summary>
        /// Initial Form
        /// </summary>
        /// <returns></returns>
        public override bool InitialForm()
        {
            // The base initialisation fills subItemListBox; its result is also the return value,
            // even if the code below throws.
            bool result = base.InitialForm();

            // Cleared before the result check, so a rebuild or a failed base initialisation starts
            // from an empty refresh list.
            rtBaseItemHandle.Clear();
            try
            {
                if( result)
                {
                    if( subItemListBox.SDCItemList.Count > 0 )
                    {
                        List<IntPtr> noReadRealTimeItemHandle = new List<IntPtr>();

                        // Becomes true if any listed variable is writable; it decides whether the
                        // right title-bar button is shown.
                        bool RightButtonVisibleFlag = false;

                        // first loop add all variable need to read 
                        foreach (SDCDrawBaseListItem item in subItemListBox.SDCItemList)
                        {
                            if (item.ddDrawData != null)
                            {
                                if (item.ddDrawData.IsVariable())
                                {
                                    // Ordinary variables always join the refresh list; only the
                                    // poll-address variable depends on the device revision.
                                    if (item.ddDrawData.SymbolID != PollAddrSymbolId)
                                    {
                                        rtBaseItemHandle.Add(item.ddDrawData.GetItem());
                                    }
                                    else
                                    {
                                        // On a universal revision above 5 the poll-address
                                        // variable is refreshed like any other variable.
                                        if (SDCModule.SDCModule.SDCInstance.DeviceIdentity.cUniversalRev > 5)
                                        {
                                            rtBaseItemHandle.Add(item.ddDrawData.GetItem());
                                        }
                                        else
                                        {
                                            // On older revisions it is never added to the refresh
                                            // list. Instead, if it has no pending edit and no
                                            // poll-address change is flagged, its value is checked
                                            // against the device's polling address.
                                            if (item.ddDrawData.GetVariableStatus() == instanceDataState.Clean)
                                            {
                                                if (SDCDrawBaseListItem.ChangPollAddrFlag == 0)
                                                {
                                                    // An empty display value or one that differs from
                                                    // DevicePollingAddr (for example "3" shown while the
                                                    // device reports 5) triggers writing the device's
                                                    // address into the variable.
                                                    if (String.IsNullOrEmpty(item.ddDrawData.GetDisplayValue()) || item.ddDrawData.GetDisplayValue() != SDCModule.SDCModule.SDCInstance.DevicePollingAddr.ToString())
                                                    {
                                                        SDCVariable var = new SDCVariable(item.ddDrawData.GetItem());

                                                        if ((var != null) && (var.InitialVariable() == RETURNCODE.SUCCESS))
                                                        {
                                                            LogHelper.WriteDebug(GetType(), "PollAddr SetEditBoxValue!");

                                                            // The edit goes through the pre-edit and post-edit
                                                            // actions, as a user edit would.
                                                            // SetDefaultPollAddrFlag counts each such automatic
                                                            // write and is reset to 0 by CommitChanges.
                                                            var.DoPreEditActions();
                                                            var.SetEditBoxValue(SDCModule.SDCModule.SDCInstance.DevicePollingAddr.ToString());
                                                            var.DoPostEditActions();

                                                            SDCDrawVariableListItem.SetDefaultPollAddrFlag++;
                                                        }
                                                    }
                                                }

                                            }
                                        }

                                    }

                                    // Variables with no value yet are gathered for one batch read
                                    // below. The poll-address variable on older revisions is left
                                    // out, as it was filled above.
                                    if (string.IsNullOrEmpty(item.ddDrawData.GetDisplayValue()))
                                    {
                                        if (item.ddDrawData.SymbolID != PollAddrSymbolId ||
                                            SDCModule.SDCModule.SDCInstance.DeviceIdentity.cUniversalRev > 5)
                                        {
                                            noReadRealTimeItemHandle.Add(item.ddDrawData.GetItem());
                                        }
                                    }

                                    if (!item.ddDrawData.IsReadOnlyRealTime())
                                    {
                                        RightButtonVisibleFlag = true;
                                    }
                                }
                                else if (item.ddDrawData is SDCDrawEditDisplay)
                                {
                                    // Edit-display items are not variables themselves; their
                                    // display and edit handle lists are merged into the refresh
                                    // list instead.
                                    SDCDrawEditDisplay subDrawItem = item.ddDrawData as SDCModule.SDCDrawClass.SDCDrawEditDisplay;
                                    if (subDrawItem != null)
                                    {
                                        _EditDisplayList.Add(subDrawItem);
                                        List<IntPtr> dispHandle;
                                        // Either list is skipped when its getter does not return
                                        // SUCCESS, so a failed lookup drops only those handles.
                                        if (subDrawItem.GetDisplayList(out dispHandle) == RETURNCODE.SUCCESS)
                                        {
                                            foreach (var i in dispHandle)
                                            {
                                                rtBaseItemHandle.Add(i);
                                            }
                                        }

                                        List<IntPtr> editHandle;
                                        if (subDrawItem.GetEditList(out editHandle) == RETURNCODE.SUCCESS)
                                        {
                                            foreach (var i in editHandle)
                                            {
                                                rtBaseItemHandle.Add(i);
                                            }
                                        }

                                        if (editDisplayUpdateTimer == null)
                                        {
                                            editDisplayUpdateTimer = new Timer();
                                            editDisplayUpdateTimer.Interval = 2000;
                                            editDisplayUpdateTimer.Tick += new EventHandler(editDisplayUpdateTimer_Tick);
                                        }
                                    }
                                }

                            }
                        }//foreach

                        // A single ReadVariables call covers every empty variable, and none is
                        // made when all already show values.
                        if (noReadRealTimeItemHandle.Count > 0) SDCModule.SDCModule.SDCInstance.ReadVariables(noReadRealTimeItemHandle);

                        // Visibility follows the writability scan whether or not the commit
                        // handlers were wired.
                        titleBar.RightButton.Visible = RightButtonVisibleFlag;
                    }   
                }
            }
            catch (Exception e)
            {
                // Any exception stops the scan where it was thrown, so the refresh list keeps the
                // handles added up to that item; it is only logged.
                LogHelper.WriteDebug(GetType(), "InitialForm()() err :" + e.Message);
            }
            return result;
        }
        
        /// <summary>
        /// edit display update timer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void editDisplayUpdateTimer_Tick(Object sender, EventArgs e)
        {
            // Runs every two seconds while the form is active. Each edit-display row gets a
            // Display_Block_Data_Changed update with its own symbol id; other rows are left alone.
            foreach (var item in subItemListBox.SDCItemList)
            {
                if (item.ddDrawData is SDCModule.SDCDrawClass.SDCDrawEditDisplay)
                {
                    item.Update(UpdateType.Display_Block_Data_Changed, (int)item.ddDrawData.SymbolID);
                }
            }
        }

        /// <summary>
        ///  when form is activated
        /// </summary>
        /// <param name="e">passed parameters</param>
        protected override void OnActivated(EventArgs e)
        {
            // The edit-display timer runs only while this form is active, so hidden forms stop
            // repainting these rows.
            if (editDisplayUpdateTimer != null)
            {
                editDisplayUpdateTimer.Enabled = true;
            }
            
            base.OnActivated(e);
        }

        /// <summary>
        /// when form is deactivated
        /// </summary>
        /// <param name="e">passed parameters</param>
        protected override void OnDeactivate(EventArgs e)
        {
            if (editDisplayUpdateTimer != null)
            {
                editDisplayUpdateTimer.Enabled = false;
            }
            
            base.OnDeactivate(e);
        }        

        /// <summary>
        /// when form is closing
        /// </summary>
        /// <param name="e">passed parameters</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Both timers are stopped before the events are dropped, so no tick reaches a closing
            // form.
            refreshTimer.Enabled = false;
            refreshTimer.Tick -= OnTimer;

            if (editDisplayUpdateTimer != null)
            {
                editDisplayUpdateTimer.Enabled = false;
            }

            //Unregister Events
            UnRegisterRebuildEvent();
            UnRegisterDeleteElementEvent();
            if (mainDrawData != null && !mainDrawData.IsDisposed)
            {
                // Detaches the update handler from the main draw item while it is still alive.
                mainDrawData.SDCControlUpdateEvent -= SDCUpdateHelper;
            }
            
            base.OnClosing(e);
        }

        /// <summary>
        /// Helper Method for data update notifications
        /// </summary>
        /// <param name="updateType"></param>
        /// <param name="symbolID"></param>
        /// <returns></returns>
        protected bool SDCUpdateHelper(UpdateType updateType, int symbolID)
        {
            // Forwards notifications to the virtual Update while the form exists; a call arriving
            // after disposal unsubscribes this handler instead. It always returns false.
            if (!IsDisposed)
            {
                Update(updateType, symbolID);
            }
            else
            {
                if (mainDrawData != null && !mainDrawData.IsDisposed)
                {
                    mainDrawData.SDCControlUpdateEvent -= SDCUpdateHelper;
                }
            }
            return false;

        }

        /// <summary>
        /// Update Function for On Event data update notification
        /// </summary>
        protected virtual bool Update(UpdateType updateType, int symbolID)
        {
            // No update is handled here; a derived form overrides this to react to the
            // notification, and the false result passes back unchanged through SDCUpdateHelper.
            return false;
        }

        /// <summary>
        /// Add result Button
        /// </summary>
        protected void AddCommitFunction()
        {
            // Removing each handler before adding it keeps one subscription even if this is called
            // again. With DialogResult None, neither button closes the form by itself;
            // CheckChanges decides when to close.
            titleBar.Style = TitleBarStyle.OneButtonLeftOneButtonRightAndText;
            titleBar.RightButton.Image = ImagesManager.General.Send;
            titleBar.RightButton.DialogResult = DialogResult.None;
            titleBar.RightButton.Tapped -= CommitChanges;
            titleBar.RightButton.Tapped += CommitChanges;
            titleBar.LeftButton.Tapped -= CheckChanges;
            titleBar.LeftButton.Tapped += CheckChanges;
            titleBar.LeftButton.DialogResult = DialogResult.None;            
        }

        /// <summary>
        /// Write Changes Back To Device
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Passed Parameters</param>
        protected void CommitChanges(Object sender, EventArgs e)
        {
            SDCModule.SDCModule sdcInstance = SDCModule.SDCModule.SDCInstance;
            if (sdcInstance != null)
            {
                // Read before the commit, so it reflects the state the commit acts on rather than
                // the state after it.
                bool variablesChangedFlag = SDCModule.SDCModule.SDCInstance.IsVariablesChanged();

                sdcInstance.CommitChanges();

                //第一次安装设备之后commit Poll Addr，然后再点击左键回退，进入到子菜单将会因为CodeOff的检查没有读取
                //Poll Addr并且显示CodeOff
                if (variablesChangedFlag)
                {
                    // After a commit of changed variables the poll-address counters and change
                    // flag are reset and WritePollAddrFlag is set.
                    SDCDrawVariableListItem.SetDefaultPollAddrFlag = 0;
                    SDCDrawBaseListItem.ChangPollAddrFlag = 0;

                    SDCDrawBaseListItem.WritePollAddrFlag = true;

                    // Starts the countdown OnTimer uses to refresh the page grid three more times.
                    subItemListBox.subFormExitFlag = SubFormExitModeWithUpdate;
                }
            }

        }
       
        protected override void OnLoad(EventArgs e)
        {
            // The refresh timer starts only after the base load, ticking once per second.
            base.OnLoad(e);

            refreshTimer = new Timer();
            refreshTimer.Tick += new EventHandler(OnTimer);
            refreshTimer.Interval = 1000; 
            refreshTimer.Enabled = true;
        }

        protected void OnTimer(Object sender, EventArgs e)
        {
            // Does nothing while the refresh list is empty or the flag is 0; otherwise the flag
            // drops by one (a value of 1 becomes 0) and the page grid is redrawn on each tick.
            if (rtBaseItemHandle.Count > 0 && subItemListBox.subFormExitFlag > 0)
            {
                if(subItemListBox.subFormExitFlag > 1)
                    subItemListBox.subFormExitFlag--;
                else
                    subItemListBox.subFormExitFlag = 0;
                subItemListBox.item_OnUpdatePageGrid();
            }
        }

        /// <summary>
        /// To check changed variable notfification
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void CheckChanges(Object sender, EventArgs e)
        {
            // Only this form's own refresh handles are checked for unsent changes; with none, the
            // form closes at once.
            if (rtBaseItemHandle.Count > 0)
            {
                if (SDCModule.SDCModule.SDCInstance.IsSpecificVariablesChanged(rtBaseItemHandle))
                {
                    using (SDCMessageForm msgForm = new SDCMessageForm())
                    {
                        msgForm.MessageBox.Text = SDCControlResourceManager.GetString("SDC_Changed_Variable_Unsend_Message");
                        msgForm.Title = SDCControlResourceManager.GetString("SDC_Changed_Variable_Unsend_Title");

                        // OK discards nothing explicitly and just closes; any other answer keeps
                        // the form open so the user can still send.
                        if (msgForm.ShowDialog() == DialogResult.OK)
                        {
                            Close();
                        }
                        else
                        {
                        }

                    }
                }
                else
                {
                    base.Close();
                }
            }
            else
            {
                base.Close();
            }
        }

        #region Event Registration "Rebuild"

        /// <summary>
        /// Register to the Rebuild form event
        /// </summary>
        public void RegisterRebuildEvent()
        {
            // Only an SDCDrawLayout raises the rebuild event, and the form must not be disposed
            // yet.
            if (mainDrawData != null && !this.IsDisposed && mainDrawData is SDCDrawLayout)
            {
                SDCDrawLayout layout = mainDrawData as SDCDrawLayout;
                if (layout != null)
                {
                    //remove the duplicate subscription, make sure SDCRebuildHelper only subscribe once.
                    layout.SDCContainerRebuildEvent -= this.SDCRebuildHelper;
                    layout.SDCContainerRebuildEvent += this.SDCRebuildHelper;
                }
            }
        }

        /// <summary>
        /// Unregister from the Rebuild form event
        /// </summary>
        public void UnRegisterRebuildEvent()
        {
            // Tests the main draw item's disposal, not the form's, so it can still run from
            // Dispose and OnClosing.
            if (mainDrawData != null && !mainDrawData.IsDisposed && mainDrawData is SDCDrawLayout)
            {
                SDCDrawLayout layout = mainDrawData as SDCDrawLayout;
                if (layout != null)
                {
                    layout.SDCContainerRebuildEvent -= this.SDCRebuildHelper;
                }
            }
        }

        /// <summary>
        /// Rebuild all the items inside
        /// </summary>
        public void SDCRebuildHelper(int symbolID)
        {
            // The rebuild event may come from another thread; Invoke runs Rebuild on the form's UI
            // thread and waits for it to finish. After disposal the handler unsubscribes itself.
            if (!this.IsDisposed)
            {
                MethodInvoker call = delegate() { this.Rebuild(); };
                this.Invoke(call);
            }
            else
            {
                UnRegisterRebuildEvent();
            }
        }

        protected virtual void Rebuild()
        {
            // Open sub-forms are closed first, as the items they show are about to be destroyed.
            CloseSpecificSubForms(this);

            if (mainDrawData != null &&
                    !mainDrawData.IsDisposed &&
                    mainDrawData is SDCDrawLayout)
            {
                // The layout's table is destroyed and refilled from the same symbol id, with the
                // parent style set to variable drawing.
                mainDrawData.Destroy(mainDrawData.SymbolID);

                LogHelper.WriteDebug(GetType(), "Rebuild().FillSelfForTable() Excute...");
                SDCDrawLayout layout = mainDrawData as SDCDrawLayout;
                layout.FillSelfForTable(mainDrawData.SymbolID, new menuHist { parentStyle = menuItemDrawingStyles.Variable_Drawing });
                LogHelper.WriteDebug(GetType(), "Rebuild().FillSelfForTable() Excute OK");

            }

            //Reinitialize the Form
            SuspendLayout();
            // Rows are removed and InitialForm rebuilds the refresh list and timers between
            // SuspendLayout and ResumeLayout, then a Refresh repaints once.
            subItemListBox.RemoveAllItems();
            InitialForm();
            ResumeLayout();
            this.Refresh();
        }

        #endregion

        #region DeleteElement

        /// <summary>
        /// Register to the DeleteElement form event
        /// </summary>
        public void RegisterDeleteElementEvent()
        {
            // Same guard as RegisterRebuildEvent; removing before adding keeps a single
            // subscription.
            if (mainDrawData != null && !this.IsDisposed && mainDrawData is SDCDrawLayout)
            {
                SDCDrawLayout layout = mainDrawData as SDCDrawLayout;
                if (layout != null)
                {
                    //remove the duplicate subscription, make sure SDCDeleteElementHelper only subscribe once.
                    layout.SDCControlDeleteElementEvent -= this.SDCDeleteElementHelper;
                    layout.SDCControlDeleteElementEvent += this.SDCDeleteElementHelper;
                }
            }
        }

        /// <summary>
        /// Unregister from the DeleteElement form event
        /// </summary>
        public void UnRegisterDeleteElementEvent()
        {
            // Guarded on the main draw item's state, like UnRegisterRebuildEvent.
            if (mainDrawData != null && !mainDrawData.IsDisposed && mainDrawData is SDCDrawLayout)
            {
                SDCDrawLayout layout = mainDrawData as SDCDrawLayout;
                if (layout != null)
                {
                    layout.SDCControlDeleteElementEvent -= this.SDCDeleteElementHelper;
                }
            }
        }

        /// <summary>
        /// Handle the deletion of an element
        /// </summary>
        public void SDCDeleteElementHelper(uint symbolID)
        {
            // After disposal the handler detaches itself instead of acting on the removed element.
            if (!this.IsDisposed)
            {
                DeleteElement(symbolID);
            }
            else
            {
                UnRegisterDeleteElementEvent();
            }
        }

        protected virtual void DeleteElement(uint symbolID)
        {
            // By default the whole form closes whatever symbol id was deleted; derived forms can
            // narrow this.
            CloseSpecificForm(this);
        }

        #endregion

        #region IDisposable Support

        protected override void Dispose(bool disposing)
        {
            // The edit-display timer is stopped, unhooked, disposed and set to null. Because of
            // the null checks a second Dispose call skips this block.
            if (editDisplayUpdateTimer != null)
            {
                editDisplayUpdateTimer.Enabled = false;
                editDisplayUpdateTimer.Tick -= new EventHandler(editDisplayUpdateTimer_Tick);
                editDisplayUpdateTimer.Dispose();
                editDisplayUpdateTimer = null;
            }

            if (_EditDisplayList != null)
            {
                // The list is also nulled after clearing, so a second Dispose skips it.
                _EditDisplayList.Clear();
                _EditDisplayList = null;
            }
            //Unregister Events
            UnRegisterRebuildEvent();
            UnRegisterDeleteElementEvent();

            base.Dispose(disposing);
        }
        
        #endregion
    }
}
