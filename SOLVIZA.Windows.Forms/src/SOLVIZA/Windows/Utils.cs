/*
 * Static helpers shared by the forms controls: startup path and screen bounds, optional sound
 * callbacks, global click and touch switches, recursive locking of control trees, click gating
 * against the screen lock, and a synthetic tap gesture. The click switches are read and reset by
 * IsClickEventHandled, so setting ClickEnabled or SplashParentUnEnable elsewhere changes how the
 * next click is treated.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using XmasCE.OS;
using System.Runtime.InteropServices;
using SOLVIZA.Windows.Forms;
namespace SOLVIZA.Windows
{
    public sealed class Utils
    {
        public static bool MouseAttached = false;

        #region 方法

        public static string StartupPath
        {
            get { return XmasCE.OS.Utility.StartupPath; }
        }

        public static Rectangle ScreenRectangle
        {
            get { return Screen.PrimaryScreen.Bounds; }
        }

        /// <summary>
        /// 操作成功后发声
        /// </summary>
        public static Action TouchingAction = null;

        /// <summary>
        /// Does nothing until a caller assigns TouchingAction.
        /// </summary>
        public static void TouchingSound()
        {
            if (TouchingAction!= null)
            {
                TouchingAction();
            }
        }

        /// <summary>
        /// 操作失败后发声
        /// </summary>
        public static Action PromptAction = null;

        /// <summary>
        /// Same pattern with PromptAction.
        /// </summary>
        internal static void PromptSound()
        {
            if (PromptAction != null)
            {
                PromptAction();
            }
        }

        private static bool touchEnabled = true;

        public static bool TouchEnabled
        {
            get { return Utils.touchEnabled; }
            set { Utils.touchEnabled = value; }
        }
        private static bool clickEnabled = true;

        public static bool ClickEnabled
        {
            get { return Utils.clickEnabled; }
            set { Utils.clickEnabled = value; }
        }
        
        private static bool splashParentUnEnable = false;

        public static bool SplashParentUnEnable
        {
            get { return splashParentUnEnable; }
            set { splashParentUnEnable = value; }
        }

        /// <summary>
        /// Walks every descendant depth-first and sets Locked on each ucPanel, ucUserControl or
        /// ucBaseControl it finds. The control passed in is not itself changed. Both branches set
        /// Locked the same way, and only controls with children are recursed into.
        /// </summary>
        public static void LockControls(Control form, bool locked)
        {
            foreach (Control core in form.Controls)
            {
                if (core.Controls.Count > 0)
                {
                    if (core is ucPanel)
                    {
                        ((ucPanel)core).Locked = locked;
                    }
                    if (core is ucUserControl)
                    {
                        ((ucUserControl)core).Locked = locked;
                    }
                    if (core is ucBaseControl)
                    {
                        ((ucBaseControl)core).Locked = locked;
                    }
                    LockControls(core, locked);
                }
                else
                {
                    if (core is ucPanel)
                    {
                        ((ucPanel)core).Locked = locked;
                    }
                    if (core is ucUserControl)
                    {
                        ((ucUserControl)core).Locked = locked;
                    }
                    if (core is ucBaseControl)
                    {
                        ((ucBaseControl)core).Locked = locked;
                    }
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// True means the click is consumed. SplashParentUnEnable swallows every click without
        /// touching ClickEnabled. With ClickEnabled false, exactly one click is swallowed, because
        /// the call turns it back on. Otherwise a click is consumed only when the screen lock is
        /// on, the caller's locked is true and a prompt handler exists; that handler is then
        /// called. With no handler the click passes.
        /// </summary>
        public static bool IsClickEventHandled(bool locked)
        {
            if (SplashParentUnEnable)
                return true;
            if (ClickEnabled)
            {
                if (ScreenLocker.Entity.Locked && locked && ScreenLocker.Entity.OnScreentLockPrompt != null)
                {
                    ScreenLocker.Entity.OnScreentLockPrompt();
                    return true;
                }
            }
            else
            {
                ClickEnabled = true;
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Does nothing if either argument is null; isAdd picks Add or Remove.
        /// </summary>
        internal static void SetSelectableContainer(ISelectable iSelectable, ISelectableContainer iSelectableContainer, bool isAdd)
        {
            if (iSelectableContainer != null && iSelectable != null)
            {
                if (isAdd)
                {
                    iSelectableContainer.Add(iSelectable);

                }
                else
                {
                    iSelectableContainer.Remove(iSelectable);
                }
            }
        }

        /// <summary>
        /// Builds a tap gesture at (x, y) and passes it to Native.Gesture for the window handle.
        /// The coordinates are cast to short, so values beyond 32767 wrap.
        /// </summary>
        public static void OnTouch(IntPtr handle, int x, int y)
        {
            GESTUREINFO stuInfo = new GESTUREINFO();
            // cbSize carries the marshalled size of the struct, taken from the instance.
            stuInfo.cbSize = Marshal.SizeOf(stuInfo);
            stuInfo.dwFlags = 0x05;
            stuInfo.dwID = GID.TAP;
            POINTS pt = new POINTS();
            pt.X = (short)x;
            pt.Y = (short)y;
            stuInfo.ptsLocation = pt;
            Native.Gesture(handle, ref stuInfo, null);
        }

        /// <summary>
        /// Tap at (0, 0).
        /// </summary>
        public static void OnTouch(IntPtr handle)
        {
            OnTouch(handle, 0, 0);
        }
    }
}
