/*
 * Wraps the engine's native calls on a loaded device, and each call takes the device handle from
 * SDCDLL.CurrentDevice as its first argument. Most entry points are public as they stand. The ones
 * that return string pointers or take arrays are private, and managed helpers wrap them: the
 * helpers turn ANSI pointers into strings with Marshal.PtrToStringAnsi and turn lists of variable
 * handles into arrays passed with their counts. GetExtendDeviceStatus first asks for the bit count
 * and then reads each bit by its index.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SDCModule.SDCDataExchange
{
    /// <summary>
    /// The engine's calls on a loaded device (the handle in SDCDLL.CurrentDevice).
    /// </summary>
    public static class SDCDeviceInterface
    {
        [DllImport(SDCMacro.DDImport)]
        public static extern void SDChCddbDeviceDoIdle(IntPtr device);

        [DllImport(SDCMacro.DDImport)]
        public static extern void SDChCddbDeviceAbortUIChanges(IntPtr device);

        [DllImport(SDCMacro.DDImport)]
        public static extern void SDChCddbDeviceCommitUIChanges(IntPtr device);

        [DllImport(SDCMacro.DDImport)]
        public static extern void SDChCddbDeviceCommitUIOneChange(IntPtr device, IntPtr hCVar);

        [DllImport(SDCMacro.DDImport)]
        public static extern int SDChCddbDeviceGetStandardCommStatus(IntPtr device);

        [DllImport(SDCMacro.DDImport)]
        public static extern int SDChCddbDeviceGetStandardDeviceStatus(IntPtr device);

        [DllImport(SDCMacro.DDImport)]
        public static extern DeviceStatus SDChCddbDeviceGetDeviceStatus(IntPtr device);

        /// <summary>
        /// By default the bool return is marshalled as a 4-byte Win32 BOOL, so any nonzero result
        /// reads as true.
        /// </summary>
        [DllImport(SDCMacro.DDImport)]
        public static extern bool SDChCddbDeviceIsVariablesChanged(IntPtr device);

        [DllImport(SDCMacro.DDImport)]
        public static extern RETURNCODE SDChCddbDeviceStaleCmd48Status(IntPtr device);

        [DllImport(SDCMacro.DDImport)]
        public static extern RETURNCODE SDChCddbDeviceStaleActiveVariables(IntPtr device);

        [DllImport(SDCMacro.DDImport)]
        public static extern RETURNCODE SDChCddbDevicePublish(IntPtr device, uint updatePeriod);

        /// <summary>
        /// The callback is marshalled as a native function pointer. The caller must keep a managed
        /// reference to the delegate for as long as the engine may still call it, or the garbage
        /// collector can reclaim it.
        /// </summary>
        [DllImport(SDCMacro.DDImport)]
        public static extern RETURNCODE SDChCddbDeviceUpload(IntPtr device, int retries, OnNotifyDeviceUploadProcessEventHandler onNotifyDeviceUploadProcess);

        [DllImport(SDCMacro.DDImport)]
        public static extern RETURNCODE SDChCddbDeviceWriteVariableValueByPtr(IntPtr device, int retries, IntPtr hCVar);

        [DllImport(SDCMacro.DDImport)]
        public static extern RETURNCODE SDChCddbDeviceReadVariableValueByPtr(IntPtr device, int retries, IntPtr hCVar, bool isOffline);

        [DllImport(SDCMacro.DDImport)]
        public static extern IntPtr SDChCddbDeviceReadVariableValueByID(IntPtr device, int retries, uint symbolID, bool isOffline);

        /// <summary>
        /// cmdNum and transactionNum are passed in and out: the engine receives the caller's values
        /// and can overwrite them.
        /// </summary>
        [DllImport(SDCMacro.DDImport)]
        public static extern RETURNCODE SDChCddbDeviceGetReadVariableCmd(IntPtr device, IntPtr hCVar, ref int cmdNum, ref int transactionNum);

        [DllImport(SDCMacro.DDImport)]
        public static extern RETURNCODE SDChCddbDeviceGetWriteVariableCmd(IntPtr device, IntPtr hCVar, ref int cmdNum, ref int transactionNum);

        [DllImport(SDCMacro.DDImport)]
        public static extern bool SDChCddbDeviceIsMethodReadyToClose(IntPtr device);

        [DllImport(SDCMacro.DDImport)]
        public static extern bool SDChCddbDeviceIsMethodExecuting(IntPtr device);

        /// <summary>
        /// Returns an ANSI string pointer, which GetDeviceName converts.
        /// </summary>
        [DllImport(SDCMacro.DDImport)]
        private static extern IntPtr SDChCddbDeviceGetDeviceName(IntPtr device);

        /// <summary>
        /// With index -1 this returns only the number of status bits, and GetExtendDeviceStatus
        /// treats a negative number as no status. With an index from 0 up to that count it fills in
        /// that bit's label pointer and value.
        /// </summary>
        [DllImport(SDCMacro.DDImport)]
        private static extern int SDChCddbDeviceGetExtendDeviceStatus(IntPtr device, int index, out IntPtr label, out bool value);

        /// <summary>
        /// The handle array is marshalled in with its length passed separately, so count has to
        /// match the array's length.
        /// </summary>
        [DllImport(SDCMacro.DDImport)]
        private static extern RETURNCODE SDChCddbDeviceReadVariables(IntPtr device, IntPtr[] variables, int count);

        [DllImport(SDCMacro.DDImport)]
        private static extern RETURNCODE SDChCddbDeviceRefreshActiveVariableList(IntPtr device, IntPtr[] variables, int count);

        [DllImport(SDCMacro.DDImport)]
        private static extern bool SDChCddbDeviceServiceReads(IntPtr device);

        public static string GetDeviceName(IntPtr device)
        {
            // PtrToStringAnsi gives null when the engine returns a null pointer.
            return Marshal.PtrToStringAnsi(SDChCddbDeviceGetDeviceName(device));
        }

        /// <summary>
        /// One entry per status bit that the DD labels; false when the engine has no status.
        /// </summary>
        public static bool GetExtendDeviceStatus(IntPtr device, out List<ResponseCode> deviceStatusList, out int deviceStatusBitCount)
        {
            IntPtr label;
            bool value;
            deviceStatusList = null;
            // This first call, with index -1, is made only for the bit count, and the label and
            // value it fills are not used.
            deviceStatusBitCount = SDChCddbDeviceGetExtendDeviceStatus(device, -1, out label, out value);
            // On a negative count the list stays null and the count is set to 0, so callers have
            // to check the return value before they touch deviceStatusList.
            if (deviceStatusBitCount < 0)
            {
                deviceStatusBitCount = 0;
                return false;
            }

            deviceStatusList = new List<ResponseCode>();
            // For example, a count of 3 makes calls with indices 0, 1 and 2 and yields three
            // ResponseCode entries in bit order.
            for (int i = 0; i < deviceStatusBitCount; i++)
            {
                SDChCddbDeviceGetExtendDeviceStatus(device, i, out label, out value);
                // A null label pointer becomes a null BitLabel, and the entry is still added.
                deviceStatusList.Add(new ResponseCode() { BitLabel = Marshal.PtrToStringAnsi(label), BitValue = value });
            }
            return true;
        }

        public static RETURNCODE ReadVariables(IntPtr device, List<IntPtr> variablesToRead)
        {
            // ToArray copies the handles into a contiguous array for the engine. An empty list
            // passes a zero-length array with a count of 0.
            return SDChCddbDeviceReadVariables(device, variablesToRead.ToArray(), variablesToRead.Count);
        }

        public static RETURNCODE RefreshActiveVariableList(IntPtr device, List<IntPtr> variableList)
        {
            // Marshals the list the same way ReadVariables does: an array copy plus its count.
            return SDChCddbDeviceRefreshActiveVariableList(device, variableList.ToArray(), variableList.Count);
        }

        public static bool ServiceReads(IntPtr device)
        {
            return SDChCddbDeviceServiceReads(device);
        }
    }
}
