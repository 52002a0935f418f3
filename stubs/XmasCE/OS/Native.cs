// Stand-in for the outside framework's XmasCE.OS.Native, its non-GUI members (the GUI members are
// in Native.Forms.cs): Windows CE named events kept in this process (with the power manager's user
// activity events, UserActivity.cs), file versions, locale, wave volume, disk space. A device
// driver call (DeviceIoControl) goes to the device library's stand-in (TdxAllLibrariesDll), whose
// PWM channel answers it; it fails on any other handle.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Threading;

namespace XmasCE.OS
{
    public static partial class Native
    {
        public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
        public const uint WAIT_OBJECT_0 = 0;
        public const uint WAIT_TIMEOUT = 0x102;
        public const uint WAIT_FAILED = 0xFFFFFFFF;
        public const uint INFINITE = 0xFFFFFFFF;

        public enum EVENT
        {
            EVENT_PULSE = 1,
            EVENT_RESET = 2,
            EVENT_SET = 3,
            PULSE = EVENT_PULSE,
            RESET = EVENT_RESET,
            SET = EVENT_SET
        }

        public enum EVENT_ACCESS : uint
        {
            EVENT_ALL_ACCESS = 0x1F0003
        }

        private static readonly Dictionary<IntPtr, EventWaitHandle> Events = new Dictionary<IntPtr, EventWaitHandle>();
        private static readonly Dictionary<string, IntPtr> EventNames = new Dictionary<string, IntPtr>();
        private static int lastHandle = 0x1000;
        /// <summary>
        /// The volume lives only in this field, starting at full on both channels; the waveOut
        /// handle is ignored and no sound device is touched.
        /// </summary>
        private static uint waveOutVolume = 0xFFFFFFFF;

        public static bool IsInvalidHandle(IntPtr handle)
        {
            return handle == INVALID_HANDLE_VALUE;
        }

        /// <summary>A new event, or the one already created under the name.</summary>
        public static IntPtr CreateEvent(IntPtr eventAttributes, bool manualReset, bool initialState, string name)
        {
            lock (Events)
            {
                IntPtr handle;
                // Windows gives each CreateEvent call its own handle to a shared named event; here
                // one name maps to one handle, so a CloseHandle on it drops the event for every
                // caller, whose later waits then give WAIT_FAILED.
                if (!string.IsNullOrEmpty(name) && EventNames.TryGetValue(name, out handle))
                    return handle;
                handle = new IntPtr(++lastHandle);
                Events[handle] = new EventWaitHandle(initialState, manualReset ? EventResetMode.ManualReset : EventResetMode.AutoReset);
                if (!string.IsNullOrEmpty(name))
                    EventNames[name] = handle;
                return handle;
            }
        }

        /// <summary>The event created under the name; IntPtr.Zero where none is.</summary>
        public static IntPtr OpenEvent(uint desiredAccess, bool inheritHandle, string name)
        {
            // Opening a name with UserActivity's prefix starts UserActivity first; Windows CE's
            // OpenEvent has no such side effect.
            if (name != null && name.StartsWith(UserActivity.Prefix))
                UserActivity.Start();
            lock (Events)
            {
                IntPtr handle;
                return name != null && EventNames.TryGetValue(name, out handle) ? handle : IntPtr.Zero;
            }
        }

        private static EventWaitHandle Find(IntPtr handle)
        {
            lock (Events)
            {
                EventWaitHandle e;
                return Events.TryGetValue(handle, out e) ? e : null;
            }
        }

        public static bool EventModify(IntPtr handle, EVENT func)
        {
            EventWaitHandle e = Find(handle);
            if (e == null)
                return false;
            if (func == EVENT.EVENT_RESET)
                return e.Reset();
            bool set = e.Set();
            if (func == EVENT.EVENT_PULSE)
            {
                // Windows CE's PulseEvent releases the threads then waiting in one step; here the
                // event is set, the thread yields once, then it is reset, so a waiter that gets no
                // time slice in between stays blocked.
                Thread.Sleep(0);
                e.Reset();
            }
            return set;
        }

        public static bool SetEvent(IntPtr handle)
        {
            return EventModify(handle, EVENT.EVENT_SET);
        }

        public static bool ResetEvent(IntPtr handle)
        {
            return EventModify(handle, EVENT.EVENT_RESET);
        }

        public static uint WaitForSingleObject(IntPtr handle, uint milliseconds)
        {
            return WaitForMultipleObjects(1, new[] { handle }, false, milliseconds);
        }

        /// <summary>WAIT_OBJECT_0 plus the index of the event that came (all of them with waitAll), WAIT_TIMEOUT, or WAIT_FAILED for an unknown handle.</summary>
        public static uint WaitForMultipleObjects(int count, IntPtr[] handles, bool waitAll, uint milliseconds)
        {
            WaitHandle[] waits = new WaitHandle[count];
            for (int i = 0; i < count; i++)
            {
                waits[i] = Find(handles[i]);
                if (waits[i] == null)
                    return WAIT_FAILED;
            }
            int timeout = milliseconds == INFINITE ? Timeout.Infinite : (int)Math.Min(milliseconds, int.MaxValue);
            if (waitAll)
                return WaitHandle.WaitAll(waits, timeout) ? WAIT_OBJECT_0 : WAIT_TIMEOUT;
            int index = WaitHandle.WaitAny(waits, timeout);
            return index == WaitHandle.WaitTimeout ? WAIT_TIMEOUT : WAIT_OBJECT_0 + (uint)index;
        }

        /// <summary>Closes an event; true for other handles, which hold nothing here.</summary>
        public static bool CloseHandle(IntPtr handle)
        {
            lock (Events)
            {
                EventWaitHandle e;
                if (Events.TryGetValue(handle, out e))
                {
                    Events.Remove(handle);
                    foreach (KeyValuePair<string, IntPtr> pair in new List<KeyValuePair<string, IntPtr>>(EventNames))
                        if (pair.Value == handle)
                            EventNames.Remove(pair.Key);
                }
            }
            // Windows returns false for a handle it doesn't know; here only IntPtr.Zero and
            // INVALID_HANDLE_VALUE give false.
            return handle != IntPtr.Zero && handle != INVALID_HANDLE_VALUE;
        }

        public static bool DeviceIoControl(IntPtr device, uint ioControlCode, IntPtr inBuffer, int inBufferSize, byte[] outBuffer, int outBufferSize, ref int bytesReturned, IntPtr overlapped)
        {
            bytesReturned = 0;
            try
            {
                return TdxDeviceIoControl(device, ioControlCode, inBuffer, inBufferSize, outBuffer, outBufferSize, ref bytesReturned, overlapped);
            }
            catch (DllNotFoundException)
            {
                return false;
            }
        }

        [DllImport("TdxAllLibrariesDll.dll", EntryPoint = "DeviceIoControl")]
        private static extern bool TdxDeviceIoControl(IntPtr device, uint ioControlCode, IntPtr inBuffer, int inBufferSize, byte[] outBuffer, int outBufferSize, ref int bytesReturned, IntPtr overlapped);

        /// <summary>The product version of the program file; 0.0 where the file has none.</summary>
        public static Version GetProductVersionCe(string path)
        {
            try
            {
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(path);
                return new Version(info.ProductMajorPart, info.ProductMinorPart, info.ProductBuildPart, info.ProductPrivatePart);
            }
            catch (FileNotFoundException)
            {
                return new Version(0, 0);
            }
        }

        /// <summary>The user's locale name ("en-US" for the neutral C locale) and its length.</summary>
        public static int GetUserDefaultLocaleName(StringBuilder localeName, int size)
        {
            string name = CultureInfo.CurrentCulture.Name;
            if (name.Length == 0)
                name = "en-US";
            if (name.Length >= size)
                return 0;
            localeName.Length = 0;
            localeName.Append(name);
            return name.Length + 1;
        }

        public static int SetUserDefaultLCID(uint lcid)
        {
            // Only this process's default thread culture changes, where Windows CE sets the
            // device's user locale; the result is always 1.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo((int)lcid);
            return 1;
        }

        public static int WaveOutGetVolume(IntPtr waveOut, ref uint volume)
        {
            volume = waveOutVolume;
            return 0;
        }

        public static int WaveOutSetVolume(IntPtr waveOut, uint volume)
        {
            waveOutVolume = volume;
            return 0;
        }

        public static IntPtr OpenThread(uint desiredAccess, bool inheritHandle, uint threadId)
        {
            // Windows opens a new handle to the thread; here the thread id itself is the handle,
            // and nothing is opened that CloseHandle would need to release.
            return new IntPtr(threadId);
        }

        /// <summary>Only Windows CE pins a thread to a processor; here the call has nothing to do.</summary>
        public static bool CeSetThreadAffinity(IntPtr thread, uint affinity)
        {
            return true;
        }

        public static bool GetDiskFreeSpaceEx(string directoryName, ref ulong freeBytesAvailable, ref ulong totalNumberOfBytes, ref ulong totalNumberOfFreeBytes)
        {
            try
            {
                DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(directoryName)));
                freeBytesAvailable = (ulong)drive.AvailableFreeSpace;
                totalNumberOfBytes = (ulong)drive.TotalSize;
                totalNumberOfFreeBytes = (ulong)drive.TotalFreeSpace;
                return true;
            }
            catch (Exception e) when (e is IOException || e is ArgumentException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>The machine's memory (from /proc/meminfo where there is one), in bytes, each at most 4 GB.</summary>
        public static void GlobalMemoryStatus(ref OSMemoryStatus status)
        {
            Dictionary<string, ulong> info = new Dictionary<string, ulong>();
            if (File.Exists("/proc/meminfo"))
                foreach (string line in File.ReadAllLines("/proc/meminfo"))
                {
                    string[] parts = line.Split(new[] { ':', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    ulong kb;
                    if (parts.Length >= 2 && ulong.TryParse(parts[1], out kb))
                        info[parts[0]] = kb * 1024;
                }
            Func<string, uint> get = key => { ulong v; return info.TryGetValue(key, out v) ? (uint)Math.Min(v, uint.MaxValue) : 0; };
            status.dwLength = System.Runtime.InteropServices.Marshal.SizeOf(typeof(OSMemoryStatus));
            status.dwTotalPhys = get("MemTotal");
            status.dwAvailPhys = get("MemAvailable");
            status.dwTotalPageFile = get("SwapTotal");
            status.dwAvailPageFile = get("SwapFree");
            status.dwTotalVirtual = get("VmallocTotal");
            status.dwAvailVirtual = (uint)Math.Max(0L, (long)get("VmallocTotal") - get("VmallocUsed"));
            ulong total, available;
            if (info.TryGetValue("MemTotal", out total) && info.TryGetValue("MemAvailable", out available) && total > 0)
                status.dwMemoryLoad = (uint)(100 - 100.0 * available / total);
        }

        /// <summary>The processor's idle share in percent over the next 100 ms (from /proc/stat); 100 where it can't be read.</summary>
        public static int GetCpuIdelPercent()
        {
            Func<ulong[]> sample = () =>
            {
                string[] parts = File.ReadAllLines("/proc/stat")[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                ulong total = 0;
                for (int i = 1; i < parts.Length; i++)
                    total += ulong.Parse(parts[i]);
                return new[] { total, ulong.Parse(parts[4]) };
            };
            if (!File.Exists("/proc/stat"))
                return 100;
            ulong[] a = sample();
            Thread.Sleep(100);
            ulong[] b = sample();
            return b[0] == a[0] ? 100 : (int)(100 * (b[1] - a[1]) / (b[0] - a[0]));
        }

        /// <summary>The removable disks mounted (USB sticks), by their folder.</summary>
        public static string[] GetUsbDiskVolumes()
        {
            List<string> volumes = new List<string>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
                if (drive.DriveType == DriveType.Removable && drive.IsReady)
                    volumes.Add(drive.RootDirectory.FullName);
            return volumes.ToArray();
        }

        public static int GetUsbDiskCount()
        {
            return GetUsbDiskVolumes().Length;
        }
    }
}
