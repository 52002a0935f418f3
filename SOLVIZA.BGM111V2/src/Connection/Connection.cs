using System;
using System.Runtime.InteropServices;
using SOLVIZA.BGM111V2.Common;

namespace SOLVIZA.BGM111V2.Connection
{
    public class Connection
    {
        /// <summary>
        /// This command can be used to define the default values of the Bluetooth
        /// Low Energy connection parameters. Any new connection will use these
        /// values. This command can be given at any time, such as before
        /// establishing new connections or when a connection is already open. The
        /// maximum connection interval always needs to be greater than or equal to
        /// the minimum connection interval.
        /// </summary>
        /// <param name="minInterval">Minimum connection interval in units of 1.25 ms (6-3200 => 7.5 ms - 4 s)</param>
        /// <param name="maxInterval">Maximum connection interval in units of 1.25 ms (6-3200 => 7.5 ms - 4 s)</param>
        /// <param name="latency">Slave latency (0-5000)</param>
        /// <param name="timeout">Supervision link timeout in units of 10 ms (10-3200 => 100 ms - 32 s)</param>
        /// <param name="minCeLength">Minimum Connection Event Length in units of 625 us</param>
        /// <param name="maxCeLength">Maximum Connection Event Length in units of 625 us</param>
        /// <returns>
        /// Possible return values are:
        ///     * SL_STATUS_OK             - Default values were set successfully.
        ///     * SL_STATUS_INVALID_PARAM  - Given values were not valid.
        /// </returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_connection_set_default_parameters")]
        public static extern StatusCode SetDefaultParameters (ushort minInterval, ushort maxInterval, ushort latency, ushort timeout, ushort minCeLength, ushort maxCeLength);

        /// <summary>
        /// This command can be used to request the change of the current Bluetooth
        /// Low Energy connection parameters. The updated parameters are notified by
        /// sl_bt_evt_connection_parameters event. If the slave latency is changed
        /// then the event may be delayed by the new latency.
        /// This command doesn't define the default parameters used by new
        /// connections. Use sl_bt_connection_set_default_parameters command, if
        /// needed.
        /// The maximum connection interval always needs to be greater than or equal
        /// to the minimum connection interval.
        /// </summary>
        /// <param name="connection">Handle of the connection which should have its parameters updated</param>
        /// <param name="minInterval">Minimum connection interval in units of 1.25 ms (6=3200 => 7.5 ms - 4 s)</param>
        /// <param name="maxInterval">Maximum connection interval in units of 1.25 ms (6=3200 => 7.5 ms - 4 s)</param>
        /// <param name="latency">Slave latency (0-5000)</param>
        /// <param name="timeout">Supervision link timeout in units of 10 ms (10=3200 => 100 ms - 32 s)</param>
        /// <param name="minCeLength">Minimum Connection Event Length in units of 0.625 ms</param>
        /// <param name="maxCeLength">Maximum Connection Event Length in units of 0.625 ms</param>
        /// <returns>
        /// Possible return values are:
        ///     * SL_STATUS_OK             - If a request for parameter update was pushed to link layer.
        ///     * SL_STATUS_BT_INVALID_CONNECTION_HANDLE - The connection is already closed.
        ///     * SL_STATUS_INVALID_PARAM  - Given values were not valid.
        /// </returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_connection_set_parameters")]
        public static extern StatusCode SetParameters(byte connection, ushort minInterval, ushort maxInterval, ushort latency, ushort timeout, ushort minCeLength, ushort maxCeLength);

        /// <summary>
        /// This command can be used to define the default values of the preferred and
        /// accepted PHYs for new connections. The new values will be used for new
        /// connections opened. Default value is 1M Phy, can be set to 2M or coded PHY 
        /// when AE is enabled.
        /// </summary>
        /// <param name="preferredPhy">Preferred PHY for a new connection. Combination of valid PHYs.</param>
        /// <param name="acceptedPhy"> Accepted PHY for a new connection. Combination of valid PHYs.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_connection_set_default_preferred_phy")]
        public static extern StatusCode SetDefaultPreferredPhy(PHYType preferredPhy, PHYType acceptedPhy);

        /// <summary>
        /// This command can be used to update the preferred and accepted PHYs. The
        /// updated PHYs are notified with sl_bt_evt_connection_phy_status event.
        /// </summary>
        /// <param name="connection">Handle of a connection</param>
        /// <param name="preferredPhy">Preferred PHY for a new connection. Combination of valid PHYs.</param>
        /// <param name="acceptedPhy">Accepted PHY for a new connection. Combination of valid PHYs.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_connection_set_preferred_phy")]
        public static extern StatusCode SetPreferredPhy(byte connection, PHYType preferredPhy, PHYType acceptedPhy);

        /// <summary>
        /// This command can be used to open a new Bluetooth Low Energy
        /// connection. The result is provided in sl_bt_evt_connection_opened event.
        /// On an unsuccessful connection establishment
        /// sl_bt_evt_connection_closed indicates that the connection create procedure
        /// failed.
        /// </summary>
        /// <param name="address">Bluetooth address of the device to connect</param>
        /// <param name="addressType">Address type</param>
        /// <param name="initiatingPhy">Initiating PHY</param>
        /// <param name="connection">Handle of new connection</param>
        /// <returns>
        /// Possible return values are:
        ///     * SL_STATUS_OK                   - Connection created successfully.
        ///     * SL_STATUS_BT_CTRL_COMMAND_DISALLOWED - Create command issued in invalid state, e.g. initiating non-whitelisted connection procedure while another active connection procedure is ongoing.
        ///     * SL_STATUS_NO_MORE_RESOURCE     - Create command could not be completed due to no suffcient resource to start connection creation.
        /// </returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_connection_open")]
        public static extern StatusCode ConnectionOpen (bd_addr address, AddressType addressType, PHYType initiatingPhy, ref byte connection);

        /// <summary>
        /// This command can be used to enable or disable slave latency for a
        /// connection. If slave latency is disabled then slave responds to every
        /// master poll. Otherwise slave may remain silent if it doesn't have
        /// anything to send.
        /// </summary>
        /// <param name="connection">Handle of a connection</param>
        /// <param name="disable">
        /// Enable/disable slave latency:
        ///     * false - Slave latency will be used according to current connection parameters.
        ///     * true  - Slave latency will be set to zero.
        /// </param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_connection_disable_slave_latency")]
        public static extern StatusCode DsableSlaveLatency(byte connection, bool disable);

        /// <summary>
        /// This command can be used to read the current RSSI value on a Bluetooth
        /// Low Energy connection. The result is returned in
        /// sl_bt_evt_connection_rssi event.
        /// </summary>
        /// <param name="connection">Handle of a connection</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_connection_get_rssi")]
        public static extern StatusCode GetRssi(byte connection);

        /// <summary>
        /// This command can be used to read the local Bluetooth Le Le channel
        /// map. You can get he Bluetooth Le channel map of the slave device by
        /// giving it as an input to this command, but this does not yet work in a
        /// master slave case as the remotechannel map is notconstant over the
        /// connection. Gives an error if the connection handle is invalid.
        /// </summary>
        /// <param name="connection">Handle of a connection</param>
        /// <param name="maxChannelMapSize">Maximum length of return channel_map. Must be set to 5.</param>
        /// <param name="channelMapLen">The number of bytes in the channel_map.</param>
        /// <param name="channel_map">A sequence of 5 octets of channel map.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_connection_read_channel_map")]
        public static extern StatusCode ReadChannelMap(byte connection, UInt32 maxChannelMapSize, ref UInt32 channelMapLen, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 5)] byte[] channel_map);

        /// <summary>
        /// This command can be used to set whether the device reports RSSI level
        /// changes on this connection.
        /// If reporting is enabled then sl_bt_evt_connection_rssi events will be
        /// generated when there are changes in RSSI level. The configured minimum or
        /// maximum threshold as well as hyteresis will impact when sl_bt_evt_connection_rssi
        /// events are generated. The minimum and maximum thresholds can be changed using the
        /// sl_bt_evt_connection_set_rssi_threshold command. Hysteresis is defined as the sum
        /// of the absolute values of sl_bt_connection_rssi_threshold_min_id and
        /// sl_bt_connection_rssi_threshold_max_id.
        /// </summary>
        /// <param name="connection">Handle of a connection</param>
        /// <param name="enable">Whether the device will report power level changes or not.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_connection_set_power_reporting")]
        public static extern StatusCode SetPowerReporting(byte connection, bool enable);

        /// <summary>
        /// This command can be used to enable or disable remote RSSI level
        /// change reporting on this connection.
        /// If reporting is enabled then sl_bt_evt_connection_remote_rssi events
        /// will be generated when there are changes in RSSI level. The configured minimum or
        /// maximum threshold as well as hyteresis will impact when sl_bt_evt_connection_remote_rssi
        /// events are generated. The minimum and maximum thresholds can be changed using the
        /// sl_bt_evt_connection_set_rssi_threshold command. Hysteresis is defined as the sum
        /// of the absolute values of sl_bt_connection_rssi_threshold_min_id and
        /// sl_bt_connection_rssi_threshold_max_id.
        /// </summary>
        /// <param name="connection">Handle of a connection</param>
        /// <param name="enable">Whether the remote device will report power level changes or not.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_connection_set_remote_power_reporting")]
        public static extern StatusCode SetRemotePowerReporting(byte connection, bool enable);

        /// <summary>
        /// This command can be used to read the local TX power on a Bluetooth
        /// Low Energy connection. This command returns the local TX power the slave as the first returned value and the local TX power maximum
        /// in the second returned value.
        /// </summary>
        /// <param name="connection">Handle of a connection</param>
        /// <param name="phy">PHY for TX power level</param>
        /// <param name="currentLevel">Current transmit power in dBm on the given phy of the local device.</param>
        /// <param name="maxLevel">Maximum transmit power in dBm on the given phy observed from the local device.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_connection_get_tx_power")]
        public static extern StatusCode GetTxPower(byte connection, PHYType phy, ref sbyte currentLevel, ref sbyte maxLevel);

        /// <summary>
        /// This command can be used to read the transmit power (TX power) used by the remote device. The result is returned as sl_bt_evt_connection_remote_tx_power event. Stack does not expose remote TX powers unless connection.power_reporting is requested by the application or power control is enabled.
        /// </summary>
        /// <param name="connection">Handle of a connection</param>
        /// <param name="phy">PHY for TX power level. Should be equal to one of the following: PHY constants</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_connection_get_remote_tx_power")]
        public static extern StatusCode GetRemoteTxPower(byte connection, PHYType phy);

        /// <summary>
        /// This command can be used to close a Bluetooth Low Energy
        /// connection.
        /// Gives an error if the connection is already closed. It is recommended
        /// that issuing disconnect command right after a connection attempt is
        /// supported in order to avoid unnecessary waiting if connection cannot be
        /// created.
        /// </summary>
        /// <param name="connection">Handle of a connection</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_connection_close")]
        public static extern StatusCode ConnectionClose(byte connection);

        /// <summary>
        /// This command can be used to read the used link layer features of the
        /// remote device. The result is returned as
        /// sl_bt_evt_connection_remote_used_features event.
        /// </summary>
        /// <param name="connection">Handle of a connection</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_connection_read_remote_used_features")]
        public static extern StatusCode ReadRemoteUsedFeatures(byte connection);
    }
}
