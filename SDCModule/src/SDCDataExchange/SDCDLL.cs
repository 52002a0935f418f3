using System;
using System.Runtime.InteropServices;

namespace SDCModule.SDCDataExchange
{
    /// <summary>
    /// Filled by StartSDCDLL: the handle of the device the engine has loaded.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDCDLL
    {
        public IntPtr CurrentDevice;
    }
}
