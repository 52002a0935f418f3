using System;
using System.Runtime.InteropServices;
using SOLVIZA.BGM111V2.Common;

namespace SOLVIZA.BGM111V2.Gatt
{
    public partial class Gatt
    {
        /// <summary>
        /// This command sets the maximum ATT MTU. If the given value is out of the
        /// supported range of the stack, it will be adjusted accordingly.
        /// </summary>
        /// <param name="maxMtu">GATT client acceptable MTU size.</param>
        /// <param name="maxMtuOut">GATT MTU size used.</param>
        /// <returns>Possible return values are:
        ///     * SL_STATUS_OK                      - Maximum MTU size was set successfully.
        ///     * SL_STATUS_INVALID_STATE           - Maximum MTU size couldn't be changed for some reason, e.g. there are active connections.
        ///     * SL_STATUS_COMMAND_TOO_LONG        - Command too long for buffer provided by user </returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gatt_set_max_mtu")]
        public static extern StatusCode SetMaxMtu(UInt16 maxMtu, ref UInt16 maxMtuOut);
    }
}
