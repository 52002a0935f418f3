/*
 * Installs a low-level keyboard hook through KeyboardHook and, in its callback, re-posts each
 * key-down and key-up message to the current foreground window, remembering the virtual key code
 * of the last key released. Initialize must run before keys are routed this way, and the hook
 * delegate stays referenced by a static field once created. Separately, a fixed table maps F2 to
 * F7 to private wrappers that call public handler fields, which callers assign to react to those
 * keys.
 */
using SOLVIZA.Core;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using XmasCE.IO.Log;
using XmasCE.OS;
using XmasCE.OS.Hook;

namespace SOLVIZA.Windows
{
    public class Keyboard
    {
        #region defined static key event handlers

        /// <summary>
        /// Set only on key-up in LowLevelKeyboardProc, so it stays null until the first key is
        /// released after the hook is installed.
        /// </summary>
        public static uint? LastKeyCode;

        public static EventHandler OnVentKeyPressHandler = null;

        public static EventHandler OnStandbyKeyPressHandler = null;

        public static EventHandler OnControlKeyPressHandler = null;

        public static EventHandler OnSaveKeyPressHandler = null;

        public static EventHandler OnSetupKeyPressHandler = null;

        public static EventHandler OnHomeKeyPressHandler = null;

        /// <summary>
        /// The values are the private wrappers, which read the handler fields at call time, so
        /// handlers assigned after type initialization still take effect. F2 to F4 pass the Keypad
        /// trigger source as sender, while F5 to F7 pass the caller's sender on.
        /// </summary>
        public static readonly Dictionary<Keys, EventHandler> DefinedKeyEventHanlders = new Dictionary<Keys, EventHandler>()
        {
            {Keys.F2,OnVentKeyPress},
            {Keys.F3,OnStandbyKeyPress},
            {Keys.F4,OnControlKeyPress},
            {Keys.F5,OnSaveKeyPress},
            {Keys.F6,OnSetupKeyPress},
            {Keys.F7,OnHomeKeyPress}
        };
        #endregion

        #region  local keyboard hook with callback

        private static HookProc hookProc = null;

        /// <summary>
        /// Returns false without installing anything when a hook delegate already exists.
        /// Unitialize does not clear hookProc, so a later Initialize also returns false.
        /// </summary>
        public static bool Initialize(IntPtr instance)
        {
            if (hookProc == null)
            {
                hookProc = new HookProc(LowLevelKeyboardProc);

                return KeyboardHook.InstallKbdHook(instance, hookProc);
            }

            return false;
        }

        public static bool Unitialize()
        {
            return KeyboardHook.UninstallKbdHook();
        }
        #endregion

        #region local callback function for windows own 

        public static IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            bool isPassWindows = false;

            // Only key-down and key-up messages with nCode at least HC_ACTION are handled. Every
            // other message goes straight to the next hook.
            if (nCode >= Native.HC_ACTION && (wParam == new IntPtr((int)WM.KEYUP) || wParam == new IntPtr((int)WM.KEYDOWN)))
            {
                KBDLLHOOKSTRUCT kbdLlHookStruct = (KBDLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(KBDLLHOOKSTRUCT));

                if (wParam == new IntPtr((int)WM.KEYUP))
                {
                    LastKeyCode = kbdLlHookStruct.vkCode;
                }

                IntPtr hForegroundWindow = Native.GetForegroundWindow();

                if (hForegroundWindow != IntPtr.Zero)
                {
                    isPassWindows = true;

                    // The copy carries the same message id with the virtual key code as wParam and
                    // a zero lParam, so scan code and flags from the hook structure are not passed
                    // on.
                    Native.PostMessage(hForegroundWindow, (int)(wParam), new IntPtr(kbdLlHookStruct.vkCode), IntPtr.Zero);
                }
                else
                {
                    LogHelper.WriteFatal(typeof(Keyboard), string.Format("Get Message {0} Keyvalue {1} without ForegroundWindow", ((WM)(int)(wParam)).ToString(), ((Keys)(int)(kbdLlHookStruct.vkCode)).ToString()));
                }
            }

            // A nonzero result stops the event from going further down the hook chain, so the key
            // reaches the foreground window only through the posted copy. With no foreground
            // window the event is passed on unchanged.
            return isPassWindows ? new IntPtr(1) : KeyboardHook.CallNextHook(nCode, wParam, lParam);
        }
        #endregion

        #region  defined static key event handler

        /// <summary>
        /// Replaces the sender with the Keypad trigger source, as the Standby and Control wrappers
        /// also do.
        /// </summary>
        private static void OnVentKeyPress(object sender, EventArgs e)
        {
            if (OnVentKeyPressHandler != null)
            {
                OnVentKeyPressHandler(TriggerSource.CommandTriggerSource.Keypad, e);
            }
        }

        private static void OnStandbyKeyPress(object sender, EventArgs e)
        {
            if (OnStandbyKeyPressHandler != null)
            {
                OnStandbyKeyPressHandler(TriggerSource.CommandTriggerSource.Keypad, e);
            }
        }

        private static void OnControlKeyPress(object sender, EventArgs e)
        {
            if (OnControlKeyPressHandler != null)
            {
                OnControlKeyPressHandler(TriggerSource.CommandTriggerSource.Keypad, e);
            }
        }

        /// <summary>
        /// Unlike the first three wrappers, this one and the two below forward the original sender.
        /// </summary>
        private static void OnSaveKeyPress(object sender, EventArgs e)
        {
            if (OnSaveKeyPressHandler != null)
            {
                OnSaveKeyPressHandler(sender, e);
            }
        }

        private static void OnSetupKeyPress(object sender, EventArgs e)
        {
            if (OnSetupKeyPressHandler != null)
            {
                OnSetupKeyPressHandler(sender, e);
            }
        }

        private static void OnHomeKeyPress(object sender, EventArgs e)
        {
            if (OnHomeKeyPressHandler != null)
            {
                OnHomeKeyPressHandler(sender, e);
            }
        }
        #endregion
    }
}
