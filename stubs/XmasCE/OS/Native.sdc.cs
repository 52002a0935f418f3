// Stand-in for the outside framework's XmasCE.OS.Native, the event members (Windows CE kernel
// events): an event handle is the index of a managed EventWaitHandle in a table.
using System;
using System.Collections.Generic;
using System.Threading;

namespace XmasCE.OS
{
    public static partial class Native
    {
        public const uint WAIT_OBJECT_0 = 0;
        public const uint WAIT_TIMEOUT = 258;
        public const uint WAIT_FAILED = 0xFFFFFFFF;
        public const uint INFINITE = 0xFFFFFFFF;

        private static readonly Dictionary<IntPtr, EventWaitHandle> events = new Dictionary<IntPtr, EventWaitHandle>();
        private static int lastEvent;

        public static IntPtr CreateEvent(IntPtr eventAttributes, bool manualReset, bool initialState, string name)
        {
            lock (events)
            {
                IntPtr handle = new IntPtr(++lastEvent);
                events[handle] = new EventWaitHandle(initialState, manualReset ? EventResetMode.ManualReset : EventResetMode.AutoReset);
                return handle;
            }
        }

        private static EventWaitHandle GetEvent(IntPtr handle)
        {
            lock (events)
            {
                EventWaitHandle waitHandle;
                return events.TryGetValue(handle, out waitHandle) ? waitHandle : null;
            }
        }

        public static bool SetEvent(IntPtr handle)
        {
            EventWaitHandle waitHandle = GetEvent(handle);
            return waitHandle != null && waitHandle.Set();
        }

        public static uint WaitForSingleObject(IntPtr handle, uint milliseconds)
        {
            EventWaitHandle waitHandle = GetEvent(handle);
            if (waitHandle == null)
            {
                return WAIT_FAILED;
            }
            int timeout = milliseconds == INFINITE ? Timeout.Infinite : (int)milliseconds;
            return waitHandle.WaitOne(timeout) ? WAIT_OBJECT_0 : WAIT_TIMEOUT;
        }

        public static bool CloseHandle(IntPtr handle)
        {
            lock (events)
            {
                EventWaitHandle waitHandle;
                if (!events.TryGetValue(handle, out waitHandle))
                {
                    return false;
                }
                events.Remove(handle);
                waitHandle.Close();
                return true;
            }
        }
    }
}
