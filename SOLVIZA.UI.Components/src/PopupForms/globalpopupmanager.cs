/*
 * Runs one hidden, borderless form on its own thread and uses it as the owner and dispatch target
 * for every popup the app shows: splashing popups, splashing progress popups, message popups and
 * exception popups. Start launches that thread. The thread builds the form, signals
 * InitializedEvent and then blocks in ShowDialog. Each show method does nothing while the form is
 * null. Every popup is stored in _PopupDic under a Guid, and while any entry exists the current
 * foreground form's window is disabled; when a close leaves the dictionary empty, that form is
 * re-enabled and activated. Message popups make their caller poll for a result every 100 ms,
 * except in CreateOrUpdateMessagePopup, which posts the polling loop to the foreground form
 * instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using XmasCE.OS;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.Components.PopupForms
{
    /// <summary>
    /// At most one instance exists at a time, because the constructor is private and only the
    /// worker thread creates it, under _Locker and only while _Entity is null.
    /// </summary>
    public class GlobalPopupManager : ucForm
    {
        #region Private members

        /// <summary>
        /// The worker thread signals this once _Entity exists, so a caller of Start can wait on it
        /// before showing popups. Stop closes it and sets it to null, and nothing here recreates
        /// it.
        /// </summary>
        private static AutoResetEvent _InitializedEvent = new AutoResetEvent(false);

        /// <summary>
        /// Holds every live popup of every kind, keyed by the Guid its show method returned or was
        /// given. NoPopup, and with it the disabling and re-enabling of the foreground form,
        /// depends on whether this is empty. _Locker does not guard it; most reads and writes
        /// happen inside delegates handed to UIHelper.UIThreadInvoke with _Entity or the popup as
        /// target.
        /// </summary>
        private static Dictionary<Guid, ucForm> _PopupDic = new Dictionary<Guid, ucForm>();

        /// <summary>
        /// Per-id show flag for splashing popups, guarded by _Locker. Show sets it true and Close
        /// sets it false, and a creation delegate that finds false returns without creating the
        /// popup. Entries are never removed, so a closed id keeps a false entry until it is shown
        /// again.
        /// </summary>
        private static Dictionary<Guid, bool> _SplashingPopupShowEnabledDic = new Dictionary<Guid, bool>();

        /// <summary>
        /// Same show-flag scheme as the splashing dictionary, for progress popups.
        /// SetSplashingProgressValue also treats key presence as proof that an id is known.
        /// </summary>
        private static Dictionary<Guid, bool> _SplashingPopupProgressShowEnabledDic = new Dictionary<Guid, bool>();

        /// <summary>
        /// Message popups in the order they were shown, so Last() is the newest. The splashing show
        /// methods and Entity_PermitShowDialog activate that newest entry in preference to any
        /// other popup.
        /// </summary>
        private static List<IMessagePopup> _MessagePopupList = new List<IMessagePopup>();

        /// <summary>
        /// Thread that creates _Entity and runs its ShowDialog loop. It is null before Start and
        /// after Stop.
        /// </summary>
        public static Thread WorkingThread = null;

        /// <summary>
        /// Guards Start, Stop, the creation of _Entity and both show-flag dictionaries.
        /// </summary>
        private static object _Locker = new object();

        /// <summary>
        /// The manager form. Each popup gets it as Owner, and while it is null every show method
        /// returns without doing anything.
        /// </summary>
        private static GlobalPopupManager _Entity = null;

        private IContainer components = null;

        /// <summary>
        /// Called only from GlobalPopupManagerWorkingThread, so the form is built on the same
        /// thread that later runs its ShowDialog.
        /// </summary>
        private GlobalPopupManager()
        {
            InitializeComponent();
            StatusBarVisible = false;
            InterceptHomeKey = true;
        }

        #endregion

        #region Public static methods

        /// <summary>
        /// Returns the same object as _InitializedEvent, so it reads null after Stop.
        /// </summary>
        public static AutoResetEvent InitializedEvent { get { return _InitializedEvent; } }

        public static void Start()
        {
            // Double-checked test. The unlocked check skips the lock once the manager is running,
            // and the repeat under _Locker stops two racing callers from starting two workers.
            // Start returns before the form exists, and show calls made before that return
            // Guid.Empty or DialogResult.None, so wait on InitializedEvent first.
            if (_Entity == null && WorkingThread == null)
            {
                lock (_Locker)
                {
                    if (_Entity == null && WorkingThread == null)
                    {
                        // Installs Entity_PermitShowDialog as ucForm's PermitShowDialog hook while
                        // the manager runs; Stop sets it back to null.
                        ucForm.PermitShowDialog = Entity_PermitShowDialog;
                        WorkingThread = new Thread(GlobalPopupManagerWorkingThread);
                        WorkingThread.Start();
                    }
                }
            }
        }

        public static void Stop()
        {
            if (_Entity != null || WorkingThread != null)
            {
                lock (_Locker)
                {
                    // The hook is cleared before any popup is closed, so Entity_PermitShowDialog
                    // is already detached during teardown.
                    ucForm.PermitShowDialog = null;

                    if (_Entity != null)
                    {
                        // The first delegate closes every popup through CloseAll, closes the
                        // manager form, clears _Entity and sleeps one second. The second delegate
                        // only clears _Entity, so whichever one runs, _Entity ends up null.
                        UIThreadDelegate action = () => { _Entity.CloseAll(); _Entity.Close();_Entity = null; Thread.Sleep(1000); };
                        UIThreadDelegate nonUIThreadAction = () => { _Entity = null; };
                        UIHelper.UIThreadInvoke(_Entity, action, nonUIThreadAction);
                    }

                    if (WorkingThread != null)
                    {
                        // The worker is aborted and the field cleared. Together with _Entity being
                        // null, this lets a later Start launch a new worker.
                        WorkingThread.Abort();
                        WorkingThread = null;
                    }

                    if (_InitializedEvent != null)
                    {
                        _InitializedEvent.Close();
                        _InitializedEvent = null;
                    }
                }
            }
        }

        public static Dictionary<Guid, ucForm> PopupDic
        {
            get
            {
                // Returns a snapshot, not the live dictionary, so changing the result has no
                // effect on the popups. Both delegate slots get the same action, so a copy is made
                // on either path, and it is made directly when no manager exists.
                Dictionary<Guid, ucForm> copy = null;
                UIThreadDelegate action = () => { copy = new Dictionary<Guid, ucForm>(_PopupDic); };
                // Reads _Entity once into a local, so Stop clearing the field cannot make it null
                // between the check and the call.
                GlobalPopupManager entity = _Entity;
                if (entity != null)
                    UIHelper.UIThreadInvoke(entity, action, action);
                else
                    action();
                return copy;
            }
        }

        public static bool NoPopup
        {
            get
            {
                // Reads the live count without marshalling. True means no popup of any kind is
                // registered.
                return _PopupDic.Count == 0;
            }
        }
        #endregion

        #region Private static methods

        /// <summary>
        /// Worker body. The form is created and InitializedEvent set inside the lock. ShowDialog
        /// then runs outside the lock and blocks this thread for the life of the form; if it held
        /// _Locker, Stop could never take the lock.
        /// </summary>
        private static void GlobalPopupManagerWorkingThread()
        {
            lock (_Locker)
            {
                // A pre-existing _Entity is reused rather than replaced.
                if (_Entity == null)
                {
                    _Entity = new GlobalPopupManager();
                }

                if (_InitializedEvent != null)
                    _InitializedEvent.Set();
            }

            _Entity.ShowDialog();
        }

        /// <summary>
        /// Returns true only when _PopupDic is empty. Otherwise it disables the foreground form's
        /// window, sets that form's WeakenControls, re-activates the newest message popup (or, with
        /// none, the last popup in _PopupDic), and then returns false.
        /// </summary>
        private static bool Entity_PermitShowDialog()
        {
            bool returnValue = NoPopup;

            if (!returnValue)
            {
                UIThreadDelegate action = () => { XmasCE.OS.Native.EnableWindow(ucForm.ForegroundForm.Handle, false); ucForm.ForegroundForm.WeakenControls = true; };
                UIThreadDelegate nonUIThreadAction = () => { };
                UIHelper.UIThreadInvoke(ucForm.ForegroundForm, action, nonUIThreadAction);

                // NoPopup is tested again inside the delegate, because popups may have closed
                // since the first test. Values.Last() is the last entry in the dictionary's
                // enumeration order.
                action = () => { if (!NoPopup) { if (_MessagePopupList.Count > 0) GraphicsHelper.Activate(_MessagePopupList.Last()); else GraphicsHelper.Activate(_PopupDic.Values.Last()); } };
                nonUIThreadAction = () => { };
                UIHelper.UIThreadInvoke(_Entity, action, nonUIThreadAction);
            }

            return returnValue;
        }

        private void CloseAll()
        {
            // Iterates a ToList copy because closing a popup can remove it from _PopupDic while
            // the loop runs; ExceptionPopup_Closed does exactly that.
            foreach (ucForm popup in _PopupDic.Values.ToList())
            {
                // Message popups are not closed here. Setting Result to Abort lets the polling
                // loop that waits on the popup close it, and ShowMessagePopup then returns Abort
                // to its blocked caller. All other popups are closed directly.
                if (popup is IMessagePopup)
                {
                    UIHelper.UIThreadInvoke(popup, () =>
                    {
                        ((IMessagePopup)popup).Result = DialogResult.Abort;
                        System.Windows.Forms.Application.DoEvents();
                    }, () => { });
                }
                else
                {
                    UIHelper.UIThreadInvoke(popup, () =>
                    {
                        popup.Close();
                        System.Windows.Forms.Application.DoEvents();
                    }, () => { });
                }
            }

            // Pumps pending messages, then waits one second before Stop goes on to close the
            // manager form.
            Application.DoEvents();

            Thread.Sleep(1000);
        }
        #endregion

        #region Splashing popup
        /// <summary>
        /// Creates a splashing popup under a fresh Guid and returns that id. Guid.Empty means no
        /// manager was running and nothing was shown.
        /// </summary>
        public static Guid ShowSplashingPopup(string message, string title)
        {
            Guid returnValue = Guid.Empty;

            if (_Entity != null)
            {
                returnValue = Guid.NewGuid(); // When return guid is Empty, don't use the guid

                // The flag is registered as true before the creation delegate runs, so a
                // CloseSplashingPopup arriving in between can flip it to false, and the delegate
                // checks for that.
                lock(_Locker)
                {
                    if(_SplashingPopupShowEnabledDic.Keys.Contains(returnValue))
                    {
                        _SplashingPopupShowEnabledDic[returnValue] = true;
                    }
                    else
                    {
                        _SplashingPopupShowEnabledDic.Add(returnValue, true);
                    }
                }

                // Disables the current foreground form's window so input goes to the popups. The
                // close methods re-enable it once _PopupDic is empty.
                UIThreadDelegate action = () => { XmasCE.OS.Native.EnableWindow(ucForm.ForegroundForm.Handle, false); System.Windows.Forms.Application.DoEvents(); };
                UIThreadDelegate nonUIThreadAction = () => { };
                UIHelper.UIThreadInvoke(ucForm.ForegroundForm, action, nonUIThreadAction);

                Guid id = returnValue;

                action = () =>
                {
                    // Under the lock, a false flag means the popup was closed before this delegate
                    // ran, so nothing is created. A missing entry counts as allowed.
                    lock(_Locker)
                    {
                        if(_SplashingPopupShowEnabledDic.Keys.Contains(id))
                        {
                            if(!_SplashingPopupShowEnabledDic[id])
                            {
                                return;
                            }
                        }
                    }

                    ISplashingPopup popup = null;

                    popup = new ISplashingPopup(message, title);
                    // Add throws if the id is already present; a freshly generated Guid is not.
                    _PopupDic.Add(id, popup);

                    // The popup is owned by the hidden manager form, not by the foreground form.
                    popup.Owner = _Entity;

                    popup.Show();

                    // Focus goes to the newest message popup if one is open, and otherwise to the
                    // new splash.
                    if (_MessagePopupList.Count > 0) GraphicsHelper.Activate(_MessagePopupList.Last()); else GraphicsHelper.Activate(popup);
                };
                nonUIThreadAction = () => { };
                UIHelper.UIThreadInvoke(_Entity, action, nonUIThreadAction);
            }

            return returnValue;
        }

        /// <summary>
        /// Shows or refreshes a splashing popup under a caller-chosen id and returns that id. It
        /// returns Guid.Empty when the id is empty or no manager exists. Example: two calls with
        /// the same id create the popup once; the second call only replaces Message and calls Show
        /// again. After CloseSplashingPopup has removed the popup, the same id creates a fresh one,
        /// because the flag is set back to true.
        /// </summary>
        public static Guid ShowSplashingPopup(Guid id, string message, string title)
        {
            Guid returnValue = Guid.Empty;

            if (_Entity != null && id != Guid.Empty)
            {
                returnValue = id;

                lock (_Locker)
                {
                    if (_SplashingPopupShowEnabledDic.Keys.Contains(id))
                    {
                        _SplashingPopupShowEnabledDic[id] = true;
                    }
                    else
                    {
                        _SplashingPopupShowEnabledDic.Add(id, true);
                    }
                }

                UIThreadDelegate action = () => { XmasCE.OS.Native.EnableWindow(ucForm.ForegroundForm.Handle, false); System.Windows.Forms.Application.DoEvents(); };
                UIThreadDelegate nonUIThreadAction = () => { };
                UIHelper.UIThreadInvoke(ucForm.ForegroundForm, action, nonUIThreadAction);

                action = () =>
                {
                    lock (_Locker)
                    {
                        if (_SplashingPopupShowEnabledDic.Keys.Contains(id))
                        {
                            if (!_SplashingPopupShowEnabledDic[id])
                            {
                                return;
                            }
                        }
                    }

                    ISplashingPopup popup = null;
                    if (_PopupDic.ContainsKey(id))
                    {
                        // The cast throws if the id belongs to another kind of popup, such as a
                        // progress or message popup.
                        popup = (ISplashingPopup)_PopupDic[id];
                        popup.Message = message;
                    }
                    else
                    {
                        popup = new ISplashingPopup(message, title);
                        _PopupDic.Add(id, popup);

                        popup.Owner = _Entity;
                    }

                    popup.Show();

                    if (_MessagePopupList.Count > 0) GraphicsHelper.Activate(_MessagePopupList.Last()); else GraphicsHelper.Activate(popup);
                };
                nonUIThreadAction = () => { };
                UIHelper.UIThreadInvoke(_Entity, action, nonUIThreadAction);
            }

            return returnValue;
        }

        /// <summary>
        /// Sets the flag to false first, so a creation delegate that has not yet run will return
        /// without creating the popup. Then, on the manager form, it hides the popup, starts its
        /// CloseTimer and drops it from _PopupDic. An id with no popup in _PopupDic only has its
        /// flag changed.
        /// </summary>
        public static void CloseSplashingPopup(Guid id)
        {
            if (_Entity != null && id != Guid.Empty)
            {
                lock (_Locker)
                {
                    if (_SplashingPopupShowEnabledDic.Keys.Contains(id))
                    {
                        _SplashingPopupShowEnabledDic[id] = false;
                    }
                }

                UIThreadDelegate action = () =>
                {
                    ISplashingPopup popup = null;
                    if (_PopupDic.ContainsKey(id))
                    {
                        popup = (ISplashingPopup)_PopupDic[id];
                        popup.Hide();
                        // The popup is not closed here; closing is left to its CloseTimer.
                        popup.CloseTimer.Enabled = true;
                        _PopupDic.Remove(id);
                    }
                };
                UIThreadDelegate nonUIThreadAction = () => { };
                UIHelper.UIThreadInvoke(_Entity, action, nonUIThreadAction);

                // Checked after the removal. The foreground form is re-enabled and activated only
                // when no popup of any kind remains; otherwise it stays disabled under the
                // remaining popups.
                if (NoPopup)
                {
                    action = () =>
                    {
                        // Pending messages are pumped before the foreground window is re-enabled.
                        System.Windows.Forms.Application.DoEvents();
                        XmasCE.OS.Native.EnableWindow(ucForm.ForegroundForm.Handle, true);
                        GraphicsHelper.Activate(ucForm.ForegroundForm);
                    };
                    nonUIThreadAction = () => { };
                    UIHelper.UIThreadInvoke(ucForm.ForegroundForm, action, nonUIThreadAction);
                }
            }
        }
        #endregion

        #region Splashing progress popup
        /// <summary>
        /// Follows the same flow as ShowSplashingPopup but uses ISplashingProgressPopup and the
        /// progress flag dictionary. The returned id is the one SetSplashingProgressValue and
        /// CloseSplashingProgressPopup expect.
        /// </summary>
        public static Guid ShowSplashingProgressPopup(string message, string title)
        {
            Guid returnValue = Guid.Empty;

            if (_Entity != null)
            {
                returnValue = Guid.NewGuid(); // When return guid is Empty, don't use the guid

                lock (_Locker)
                {
                    if (_SplashingPopupProgressShowEnabledDic.Keys.Contains(returnValue))
                    {
                        _SplashingPopupProgressShowEnabledDic[returnValue] = true;
                    }
                    else
                    {
                        _SplashingPopupProgressShowEnabledDic.Add(returnValue, true);
                    }
                }

                UIThreadDelegate action = () => { XmasCE.OS.Native.EnableWindow(ucForm.ForegroundForm.Handle, false); System.Windows.Forms.Application.DoEvents(); };
                UIThreadDelegate nonUIThreadAction = () => { };
                UIHelper.UIThreadInvoke(ucForm.ForegroundForm, action, nonUIThreadAction);

                Guid id = returnValue;

                action = () =>
                {
                    lock (_Locker)
                    {
                        if (_SplashingPopupProgressShowEnabledDic.Keys.Contains(id))
                        {
                            if (!_SplashingPopupProgressShowEnabledDic[id])
                            {
                                return;
                            }
                        }
                    }

                    ISplashingProgressPopup popup = null;

                    popup = new ISplashingProgressPopup(message, title);
                    _PopupDic.Add(id, popup);

                    popup.Owner = _Entity;

                    popup.Show();

                    if (_MessagePopupList.Count > 0) GraphicsHelper.Activate(_MessagePopupList.Last()); else GraphicsHelper.Activate(popup);
                };
                nonUIThreadAction = () => { };
                UIHelper.UIThreadInvoke(_Entity, action, nonUIThreadAction);
            }

            return returnValue;
        }

        /// <summary>
        /// Progress variant of the id-based show. An existing popup has its Message replaced and is
        /// shown again, and a missing one is created. Guid.Empty is returned for an empty id or
        /// when no manager exists.
        /// </summary>
        public static Guid ShowSplashingProgressPopup(Guid id, string message, string title)
        {
            Guid returnValue = Guid.Empty;

            if (_Entity != null && id != Guid.Empty)
            {
                returnValue = id;

                lock (_Locker)
                {
                    if (_SplashingPopupProgressShowEnabledDic.Keys.Contains(id))
                    {
                        _SplashingPopupProgressShowEnabledDic[id] = true;
                    }
                    else
                    {
                        _SplashingPopupProgressShowEnabledDic.Add(id, true);
                    }
                }

                UIThreadDelegate action = () => { XmasCE.OS.Native.EnableWindow(ucForm.ForegroundForm.Handle, false); System.Windows.Forms.Application.DoEvents(); };
                UIThreadDelegate nonUIThreadAction = () => { };
                UIHelper.UIThreadInvoke(ucForm.ForegroundForm, action, nonUIThreadAction);

                action = () =>
                {
                    lock (_Locker)
                    {
                        if (_SplashingPopupProgressShowEnabledDic.Keys.Contains(id))
                        {
                            if (!_SplashingPopupProgressShowEnabledDic[id])
                            {
                                return;
                            }
                        }
                    }

                    ISplashingProgressPopup popup = null;
                    if (_PopupDic.ContainsKey(id))
                    {
                        // The cast throws if the id belongs to a different kind of popup.
                        popup = (ISplashingProgressPopup)_PopupDic[id];
                        popup.Message = message;
                    }
                    else
                    {
                        popup = new ISplashingProgressPopup(message, title);
                        _PopupDic.Add(id, popup);

                        popup.Owner = _Entity;
                    }

                    popup.Show();

                    if (_MessagePopupList.Count > 0) GraphicsHelper.Activate(_MessagePopupList.Last()); else GraphicsHelper.Activate(popup);
                };
                nonUIThreadAction = () => { };
                UIHelper.UIThreadInvoke(_Entity, action, nonUIThreadAction);
            }

            return returnValue;
        }

        /// <summary>
        /// Only acts on ids registered by a progress show call. A closed id still has a false entry
        /// and passes the check, but it is gone from _PopupDic, so nothing happens. The value goes
        /// to setProgress unchanged, with no range check here.
        /// </summary>
        public static void SetSplashingProgressValue(Guid id, int progress)
        {
            if (_Entity != null && id != Guid.Empty)
            {
                bool known;
                lock (_Locker)
                {
                    // Only the lookup is locked; the UI work runs after the lock is released.
                    known = _SplashingPopupProgressShowEnabledDic.Keys.Contains(id);
                }
                if (known)
                {
                    UIThreadDelegate action = () =>
                    {
                        ISplashingProgressPopup popup = null;
                        if (_PopupDic.ContainsKey(id))
                        {
                            popup = (ISplashingProgressPopup)_PopupDic[id];
                            popup.setProgress(progress);
                        }
                    };
                    UIThreadDelegate nonUIThreadAction = () => { };
                    UIHelper.UIThreadInvoke(_Entity, action, nonUIThreadAction);
                }
            }
        }

        /// <summary>
        /// Mirrors CloseSplashingPopup for progress popups: set the flag false, hide the popup,
        /// start its CloseTimer, remove it, and re-enable the foreground form once nothing is left.
        /// </summary>
        public static void CloseSplashingProgressPopup(Guid id)
        {
            if (_Entity != null && id != Guid.Empty)
            {
                lock (_Locker)
                {
                    if (_SplashingPopupProgressShowEnabledDic.Keys.Contains(id))
                    {
                        _SplashingPopupProgressShowEnabledDic[id] = false;
                    }
                }

                UIThreadDelegate action = () =>
                {
                    ISplashingProgressPopup popup = null;
                    if (_PopupDic.ContainsKey(id))
                    {
                        popup = (ISplashingProgressPopup)_PopupDic[id];
                        popup.Hide();
                        popup.CloseTimer.Enabled = true;
                        _PopupDic.Remove(id);
                    }
                };
                UIThreadDelegate nonUIThreadAction = () => { };
                UIHelper.UIThreadInvoke(_Entity, action, nonUIThreadAction);

                if (NoPopup)
                {
                    action = () =>
                    {
                        System.Windows.Forms.Application.DoEvents();
                        XmasCE.OS.Native.EnableWindow(ucForm.ForegroundForm.Handle, true);
                        GraphicsHelper.Activate(ucForm.ForegroundForm);
                    };
                    nonUIThreadAction = () => { };
                    UIHelper.UIThreadInvoke(ucForm.ForegroundForm, action, nonUIThreadAction);
                }
            }
        }
        #endregion
        
        #region MessagePopup
        /// <summary>
        /// Shows a new message popup and blocks the caller until the popup has a result, then
        /// returns that result. It returns DialogResult.None when no manager runs. The id is local
        /// to this call, so only the popup itself or CloseAll (through Abort) can end the wait.
        /// </summary>
        public static DialogResult ShowMessagePopup(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon, int timeout, bool showTimeLabel)
        {
            DialogResult result = DialogResult.None;

            if (_Entity != null)
            {
                Guid id = Guid.NewGuid();
                
                UIThreadDelegate action = () => { XmasCE.OS.Native.EnableWindow(ucForm.ForegroundForm.Handle, false); System.Windows.Forms.Application.DoEvents(); };
                UIThreadDelegate nonUIThreadAction = () => { };
                UIHelper.UIThreadInvoke(ucForm.ForegroundForm, action, nonUIThreadAction);

                IMessagePopup popup = null;
                action = () =>
                {
                    // The loop below reads popup, which is set only once this delegate has run.
                    popup = new IMessagePopup(text, title, buttons, icon, timeout, showTimeLabel);
                    popup.Owner = _Entity;

                    _PopupDic.Add(id, popup);

                    // Adding the popup to _MessagePopupList makes the splashing shows and the
                    // dialog hook keep activating it ahead of other popups.
                    _MessagePopupList.Add(popup);

                    popup.Show();

                    GraphicsHelper.Activate(popup);
                };
                nonUIThreadAction = () => { };
                UIHelper.UIThreadInvoke(_Entity, action, nonUIThreadAction);

                bool exitFlag = false;

                // Polls every 100 ms, pumping this thread's messages, until the popup has a
                // result. On a result the popup is closed, removed from both collections, and its
                // result kept. If UIHelper.UIThreadInvoke takes the second delegate, the loop also
                // ends and result stays None.
                while (!exitFlag)
                {
                    Thread.Sleep(100);
                    Application.DoEvents();

                    UIHelper.UIThreadInvoke(popup,
                        () =>
                        {
                            if (popup.Result != DialogResult.None)
                            {
                                exitFlag = true;
                                popup.Close();
                                result = popup.Result;
                                _PopupDic.Remove(id);

                                _MessagePopupList.Remove(popup);
                            }
                        },
                        () =>
                        {
                            exitFlag = true;
                        });
                }

                // Runs after this popup was removed; the foreground form comes back only if it was
                // the last popup.
                if (NoPopup)
                {
                    action = () =>
                    {
                        System.Windows.Forms.Application.DoEvents();
                        XmasCE.OS.Native.EnableWindow(ucForm.ForegroundForm.Handle, true);
                        GraphicsHelper.Activate(ucForm.ForegroundForm);
                    };
                    nonUIThreadAction = () => { };
                    UIHelper.UIThreadInvoke(ucForm.ForegroundForm, action, nonUIThreadAction);
                }
            }

            return result;
        }

        /// <summary>
        /// Passes showTimeLabel as false.
        /// </summary>
        public static DialogResult ShowMessagePopup(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon ,int timeout)
        {
            return ShowMessagePopup(text, title, buttons, icon, timeout, false);
        }
        
        /// <summary>
        /// Passes timeout as -1 and showTimeLabel as false.
        /// </summary>
        public static DialogResult ShowMessagePopup(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return ShowMessagePopup(text, title, buttons, icon, -1, false);
        }
        
        /// <summary>
        /// Id-based variant. An existing message popup under the id gets the new text and title
        /// through IMessagePopup.Update, and this caller then waits on it as well; otherwise a new
        /// popup is created and shown. Buttons, icon, timeout and showTimeLabel take effect only on
        /// creation. It returns None for an empty id or when no manager exists.
        /// </summary>
        public static DialogResult ShowMessagePopup(Guid id, string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon, int timeout, bool showTimeLabel)
        {
            DialogResult result = DialogResult.None;

            if (_Entity != null && id != Guid.Empty)
            {
                UIThreadDelegate action = () => { XmasCE.OS.Native.EnableWindow(ucForm.ForegroundForm.Handle, false); System.Windows.Forms.Application.DoEvents(); };
                UIThreadDelegate nonUIThreadAction = () => { };
                UIHelper.UIThreadInvoke(ucForm.ForegroundForm, action, nonUIThreadAction);

                IMessagePopup popup = null;
                action = () =>
                {
                    if (_PopupDic.ContainsKey(id))
                    {
                        // The cast throws if the id maps to a popup that is not a message popup.
                        popup = (IMessagePopup)_PopupDic[id];
                        IMessagePopup.Update(popup, text, title);
                    }
                    else
                    {
                        popup = new IMessagePopup(text, title, buttons, icon, timeout, showTimeLabel);
                        popup.Owner = _Entity;
                        
                        _PopupDic.Add(id, popup);

                        _MessagePopupList.Add(popup);
                        
                        popup.Show();

                        GraphicsHelper.Activate(popup);
                    }
                };
                nonUIThreadAction = () => { };
                UIHelper.UIThreadInvoke(_Entity, action, nonUIThreadAction);

                bool exitFlag = false;

                while (!exitFlag)
                {
                    Thread.Sleep(100);
                    Application.DoEvents();

                    UIHelper.UIThreadInvoke(popup,
                        () =>
                        {
                            if (popup.Result != DialogResult.None)
                            {
                                exitFlag = true;
                                popup.Close();
                                result = popup.Result;
                                _PopupDic.Remove(id);

                                _MessagePopupList.Remove(popup);
                            }
                        },
                        () =>
                        {
                            exitFlag = true;
                        });
                }

                if (NoPopup)
                {
                    action = () =>
                    {
                        System.Windows.Forms.Application.DoEvents();
                        XmasCE.OS.Native.EnableWindow(ucForm.ForegroundForm.Handle, true);
                        GraphicsHelper.Activate(ucForm.ForegroundForm);
                    };
                    nonUIThreadAction = () => { };
                    UIHelper.UIThreadInvoke(ucForm.ForegroundForm, action, nonUIThreadAction);
                }
            }

            return result;
        }

        public static DialogResult ShowMessagePopup(Guid id, string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon, int timeout)
        {
            return ShowMessagePopup(id, text, title, buttons, icon, timeout, false);
        }

        public static DialogResult ShowMessagePopup(Guid id, string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return ShowMessagePopup(id, text, title, buttons, icon, -1, false);
        }
        
        /// <summary>
        /// True only when the id maps to a message popup whose IsTimeOut is set. Each PopupDic read
        /// builds a fresh snapshot. A closed id, or an id for another kind of popup, gives false.
        /// </summary>
        public static bool IsMessagePopupTimeout(Guid id)
        {
            bool returnValue = false;

            if (_Entity != null && id != Guid.Empty)
            {
                if (PopupDic.ContainsKey(id))
                {
                    IMessagePopup message = PopupDic[id] as IMessagePopup;

                    if (message != null)
                        returnValue = message.IsTimeOut;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Non-blocking counterpart of ShowMessagePopup, keyed by a caller id. With show true it
        /// updates an existing message popup or creates one. Only on creation is a polling loop
        /// posted with BeginInvoke to the foreground form; that loop closes and removes the popup
        /// once it has a result, and this method does not wait for it. With show false it sets the
        /// popup's Result to OK, which the loop then acts on. No result is returned to the caller.
        /// </summary>
        public static void CreateOrUpdateMessagePopup(Guid id, bool show, string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon, int timeout, bool showTimeLabel)
        {
            if (_Entity != null && id != Guid.Empty)
            {
                IMessagePopup popup = null;

                if (show)
                {
                    bool startMessageLoop = false;

                    UIThreadDelegate action = () => { XmasCE.OS.Native.EnableWindow(ucForm.ForegroundForm.Handle, false); System.Windows.Forms.Application.DoEvents(); };
                    UIThreadDelegate nonUIThreadAction = () => { };
                    UIHelper.UIThreadInvoke(ucForm.ForegroundForm, action, nonUIThreadAction);

                    action = () =>
                    {
                        if (_PopupDic.ContainsKey(id))
                        {
                            // An existing entry is only updated; no second loop is started for it.
                            popup = _PopupDic[id] as IMessagePopup;
                            IMessagePopup.Update(popup, text, title);
                        }
                        else
                        {
                            // Creation goes through a second, nested UIThreadInvoke on _Entity.
                            // startMessageLoop is true only if createAction has run before the
                            // check below.
                            UIThreadDelegate createAction = () =>
                            {
                                popup = new IMessagePopup(text, title, buttons, icon, timeout, showTimeLabel);
                                popup.Owner = _Entity;

                                _PopupDic.Add(id, popup);

                                _MessagePopupList.Add(popup);

                                popup.Show();

                                GraphicsHelper.Activate(popup);

                                startMessageLoop = true;
                            };
                            UIHelper.UIThreadInvoke(_Entity, createAction, () => { });
                        }
                    };
                    nonUIThreadAction = () => { };
                    UIHelper.UIThreadInvoke(_Entity, action, nonUIThreadAction);

                    if (startMessageLoop)
                    {
                        // BeginInvoke needs a live form, hence the null and IsDisposed test. Any
                        // exception from BeginInvoke is caught and ignored.
                        if (ucForm.ForegroundForm != null && !ucForm.ForegroundForm.IsDisposed)
                        {
                            try
                            {
                                ucForm.ForegroundForm.BeginInvoke(new ThreadStart(() =>
                                {
                                    // From here on the loop runs on the foreground form's thread,
                                    // sleeping 100 ms there on each pass.
                                    bool exitFlag = false;

                                    while (!exitFlag)
                                    {
                                        Thread.Sleep(100);
                                        Application.DoEvents();

                                        UIHelper.UIThreadInvoke(popup,
                                            () =>
                                            {
                                                if (popup.Result != DialogResult.None)
                                                {
                                                    exitFlag = true;
                                                    popup.Close();
                                                    _PopupDic.Remove(id);
                                                    _MessagePopupList.Remove(popup);
                                                }
                                            },
                                            () =>
                                            {
                                                exitFlag = true;
                                            });
                                    }

                                    if (NoPopup)
                                    {
                                        // Reassigns the captured action variables from the outer
                                        // method, which has already used them.
                                        action = () =>
                                        {
                                            System.Windows.Forms.Application.DoEvents();
                                            XmasCE.OS.Native.EnableWindow(ucForm.ForegroundForm.Handle, true);
                                            GraphicsHelper.Activate(ucForm.ForegroundForm);
                                        };
                                        nonUIThreadAction = () => { };
                                        UIHelper.UIThreadInvoke(ucForm.ForegroundForm, action, nonUIThreadAction);
                                    }
                                }));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                else
                {
                    // Ending the popup here means setting Result to OK, not closing it; the posted
                    // loop sees the non-None result, closes the popup and removes it. Ids that are
                    // absent, or that are not message popups, are ignored. This branch calls
                    // UIHelper.UIThread, not UIThreadInvoke.
                    UIThreadDelegate action = () =>
                    {
                        if (_PopupDic.ContainsKey(id))
                        {
                            popup = _PopupDic[id] as IMessagePopup;

                            if (popup != null)
                            {
                                popup.Result = DialogResult.OK;
                            }
                        }
                    };
                    UIThreadDelegate nonUIThreadAction = () => { };
                    UIHelper.UIThread(_Entity, action, nonUIThreadAction);
                }
            }
        }
        #endregion

        #region ExceptionPopup
        /// <summary>
        /// Shows an exception popup and returns without waiting. Unlike the other show methods, it
        /// does not disable the foreground form first. The Guid is stored in Tag because this
        /// method returns nothing and ExceptionPopup_Closed needs the id to remove the entry.
        /// </summary>
        public static void ShowExceptionPopup(string message, string errorCode, string caption, int timeout)
        {
            Guid id = Guid.Empty;

            if (_Entity != null)
            {
                id = Guid.NewGuid();

                UIThreadDelegate action = () =>
                {
                    IExceptionPopup popup = new IExceptionPopup(message, errorCode, caption, timeout);
                    popup.Tag = id;
                    _PopupDic.Add(id, popup);
                    popup.Owner = _Entity;
                    // The Closed handler is where this popup leaves _PopupDic, including when
                    // CloseAll closes it.
                    popup.Closed += ExceptionPopup_Closed;
                    popup.Show();

                    GraphicsHelper.Activate(popup);
                };
                UIThreadDelegate nonUIThreadAction = () => { };
                UIHelper.UIThreadInvoke(_Entity, action, nonUIThreadAction);
            }
        }

        /// <summary>
        /// Removes a closed exception popup's id and, if it was the last popup, re-enables and
        /// activates the foreground form. Senders of any other type, and ids already removed, are
        /// ignored.
        /// </summary>
        private static void ExceptionPopup_Closed(object sender, EventArgs e)
        {
            IExceptionPopup ExceptionPopup = sender as IExceptionPopup;

            if (ExceptionPopup != null)
            {
                Guid id = (Guid)ExceptionPopup.Tag;

                if (_PopupDic.ContainsKey(id))
                {
                    _PopupDic.Remove(id);

                    if (NoPopup)
                    {
                        UIThreadDelegate action = () =>
                        {
                            System.Windows.Forms.Application.DoEvents();
                            XmasCE.OS.Native.EnableWindow(ucForm.ForegroundForm.Handle, true);
                            GraphicsHelper.Activate(ucForm.ForegroundForm);
                        };
                        UIThreadDelegate nonUIThreadAction = () => { };
                        UIHelper.UIThreadInvoke(ucForm.ForegroundForm, action, nonUIThreadAction);
                    }
                }
            }
        }

        /// <summary>
        /// Uses 8000 as the timeout.
        /// </summary>
        public static void ShowExceptionPopup(string message, string errorCode, string caption)
        {
            ShowExceptionPopup(message, errorCode, caption, 8000);
        }

        public static void ShowExceptionPopup(string message, string caption)
        {
            // Passes an empty error code and 8000 as the timeout.
            ShowExceptionPopup(message, "", caption, 8000);
        }
        #endregion

        /// <summary>
        /// Left empty and does not call the base, so activating the hidden manager form triggers
        /// nothing.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
        }

        /// <summary>
        /// Paints nothing; the form is zero-sized and borderless.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Passes straight through to the base. The worker thread blocks inside this call for the
        /// life of the form.
        /// </summary>
        public override DialogResult ShowDialog()
        {
            return base.ShowDialog();
        }

        /// <summary>
        /// Empty, so the Enter key does nothing on the manager form.
        /// </summary>
        protected override void FormEnterTapped()
        {
        }

        /// <summary>
        /// Empty, so the Escape key does nothing on the manager form.
        /// </summary>
        protected override void FormEscapeTapped()
        {
        }

        /// <summary>
        /// Disposes the designer components container before the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a zero-size, borderless form; it shows nothing itself and exists to own the
        /// popups and run the worker's dialog loop.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new Size(0, 0);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "GlobalPopupManager";
            this.Text = "GlobalPopupManager";
            this.ResumeLayout(false);
        }
    }
}
