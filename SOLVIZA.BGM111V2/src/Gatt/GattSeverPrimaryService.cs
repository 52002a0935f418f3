using System.Runtime.InteropServices;
using SOLVIZA.BGM111V2.Common;

namespace SOLVIZA.BGM111V2.Gatt
{
    public partial class Gatt
    {
        /// <summary>
        /// This command can be used to discover all the primary services supported by
        /// a remote GATT database. The list of services will be provided in
        /// sl_bt_evt_gatt_service event(s). The procedure is completed by
        /// sl_bt_evt_gatt_procedure_completed event.
        /// </summary>
        /// <param name="connection">Connection handle</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gatt_discover_primary_services")]
        public static extern StatusCode DiscoverPrimaryServices(byte connection);

        /// <summary>
        /// This command can be used to discover primary services with a given UUID
        /// supported by a remote GATT database. The list of services will be provided
        /// in sl_bt_evt_gatt_service event(s). The procedure is completed by
        /// sl_bt_evt_gatt_procedure_completed event. The command or
        /// sl_bt_evt_gatt_procedure_completed event contains an error code if the
        /// given primary service could not be found.
        /// </summary>
        /// <param name="connection">Connection handle</param>
        /// <param name="uuidLen">Length of UUID/GATT type</param>
        /// <param name="uuid">UUID in little endian format. GATT type declaration UUID in little endian format.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gatt_discover_primary_services_by_uuid")]
        public static extern StatusCode DiscoverPrimaryServicesByUuid(byte connection, uint uuidLen, [MarshalAs(UnmanagedType.LPArray)] byte[]uuid);

        /// <summary>
        /// This command can be used to discover all the included services of a service.
        /// The list of services will be provided in sl_bt_evt_gatt_service event(s).
        /// The procedure is completed by sl_bt_evt_gatt_procedure_completed event.
        /// The command or sl_bt_evt_gatt_procedure_completed event contains an error
        /// code if the included service discovery failed.
        /// </summary>
        /// <param name="connection">Connection handle</param>
        /// <param name="service">Service handle</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gatt_find_included_services")]
        public static extern StatusCode FindIncludedServices(byte connection, uint service);

        /// <summary>
        /// This command can be used to discover all the characteristics of a GATT
        /// service. The list of characteristics will be provided in
        /// sl_bt_evt_gatt_characteristic event(s). The procedure is completed by
        /// sl_bt_evt_gatt_procedure_completed event.
        /// </summary>
        /// <param name="connection">Connection handle</param>
        /// <param name="service">Service handle</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gatt_discover_characteristics")]
        public static extern StatusCode DiscoverCharacteristics(byte connection, uint service);

        /// <summary>
        /// This command can be used to discover characteristics of a GATT service with
        /// a given UUID. The list of characteristics will be provided in
        /// sl_bt_evt_gatt_characteristic event(s). The procedure is completed by
        /// sl_bt_evt_gatt_procedure_completed event. The command or
        /// sl_bt_evt_gatt_procedure_completed event contains an error code if the
        /// service does not exist or the given characteristic could not be found.
        /// </summary>
        /// <param name="connection">Connection handle</param>
        /// <param name="service">Service handle</param>
        /// <param name="uuidLen">Length of UUID/GATT type</param>
        /// <param name="uuid">Discovered characteristic UUID in little endian format.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gatt_discover_characteristics_by_uuid")]
        public static extern StatusCode DiscoverCharacteristicsByUuid(byte connection, uint service, uint uuidLen, [MarshalAs(UnmanagedType.LPArray)]byte[] uuid);

        /// <summary>
        /// This command can be used to discover all the descriptors of a remote GATT
        /// characteristic without knowing the service handle. The resulting list of
        /// descriptors will be provided in sl_bt_evt_gatt_descriptor event(s). The
        /// procedure is completed by sl_bt_evt_gatt_procedure_completed event. The
        /// command or sl_bt_evt_gatt_procedure_completed event contains an error code
        /// if the characteristic was not found.
        /// </summary>
        /// <param name="connection">Connection handle</param>
        /// <param name="characteristic">Characteristic handle</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gatt_discover_descriptors")]
        public static extern StatusCode DiscoverDescriptors(byte connection, ushort characteristic);
    }
}
