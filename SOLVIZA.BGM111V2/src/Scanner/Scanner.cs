using System.Linq;
using System.Runtime.InteropServices;
using SOLVIZA.BGM111V2.Common;

namespace SOLVIZA.BGM111V2.Scanner
{
    /// <summary>
    /// Static bindings for scanning. Interval and window are in 0.625 ms steps: 0x0010 is 16 ×
    /// 0.625 = 10 ms, 0x0004 is 2.5 ms, and 0x4000 is 16384 × 0.625 = 10.24 s. The window must not
    /// exceed the interval. A window equal to the interval scans without gaps, and a window of half
    /// the interval listens half of the time.
    /// </summary>
    public class Scanner
    {
        /// <summary>
        /// This command can be used to set scanning timing values like interval
        /// scanning interval and window.
        /// </summary>
        /// <param name="phys">Scanned PHYs. One of phy type constants.</param>
        /// <param name="scanInterval">
        /// Scan interval is defined as the time interval from when the Controller
        /// started its last LE scan until it begins the subsequent LE scan. Time =
        /// Range: 0x0004 to 0x4000, Default: 0x0010 (10 ms) 
        /// Scan Interval / 1.6 ms.
        /// </param>
        /// <param name="scanWindow">
        /// The duration of the LE scan. Scan_Window shall be less than or equal to
        /// Scan_Interval. Time = Scan_Window * 0.625 ms
        /// Range: 0x0004 to 0x4000, Default: 0x0010 (10 ms)
        /// </param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_scanner_set_timing")]
        public static extern StatusCode SetTiming(PHYType phys, ushort scanInterval, ushort scanWindow);

        /// <summary>
        /// This command can be used to set scanning mode.
        /// </summary>
        /// <param name="phys">Scanned PHYs. One of phy type constants.</param>
        /// <param name="scanMode">Scan mode. One of ScanMode.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_scanner_set_mode")]
        public static extern StatusCode SetScanMode(PHYType phys, ScanMode scanMode);

        /// <summary>
        /// This command can be used to start scanning on the 1M PHY and/or the LE
        /// coded PHY.
        /// </summary>
        /// <param name="scanningPhy">Scanned PHYs. One of phy type constants.</param>
        /// <param name="discoverMode">
        /// Scanning discover mode. One of scan discoverable mode:
        ///     scan_mode_limited_discovery = 0x00, // Limited discovery Scans only advertising packets with the limited discoverable mode flag.
        ///     scan_mode_generic_discovery = 0x01,  // Generic discovery Scans both limited and general discoverable mode advertisements. </param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_scanner_start")]
        public static extern StatusCode StartScan(PHYType scanningPhy, ScanDiscoverMode discoverMode);

        /// <summary>
        /// This command can be used to stop a scanning procedure.
        /// </summary>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_scanner_stop")]
        public static extern StatusCode StopScan();
    }
}
