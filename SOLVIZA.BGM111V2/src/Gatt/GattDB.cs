using System.Runtime.InteropServices;
using SOLVIZA.BGM111V2.Common;

namespace SOLVIZA.BGM111V2.Gatt
{
    /// <summary>
    /// No member has the value 0, so default(ValueType) is not a named value; set this explicitly
    /// on every add call. Inside this namespace the name ValueType means this enum, not
    /// System.ValueType.
    /// </summary>
    public enum ValueType : byte
    {
        /// <summary>
        /// The server keeps the value, so maxLen and the initial value apply.
        /// </summary>
        Stack = 1,
        /// <summary>
        /// This has the value 2 through implicit numbering. The stack holds no value and maxLen is
        /// ignored. Reads and writes reach the application as user read and write request events,
        /// which the application has to answer.
        /// </summary>
        User
    }

    /// <summary>
    /// The value is sent unchanged as the service type. 0 is not a named type, so
    /// default(ServiceType) must not be passed.
    /// </summary>
    public enum ServiceType : byte
    {
        PrimaryService = 1,
        /// <summary>
        /// This has the value 2 through implicit numbering, which matches the secondary service
        /// code.
        /// </summary>
        SecondaryServices
    }

    public class GattDB
    {
        /// <summary>
        /// This command can be used to obtain a new session from the GATT server. This command can only
        /// be used before the system has booted. The GATT server allows only one local catabase
        /// update session to be present at a time.
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gattdb_new_session")]
        public static extern StatusCode NewSession (ref ushort session);


        /// <summary>
        /// This command can be used to add a GATT service into the local GATT
        /// database. The new service will not contain any included services or
        /// characteristics. They can be added by using the @ref
        /// sl_bt_gattdb_add_included_service, @ref sl_bt_gattdb_add_uuid16_characteristic,
        /// and @ref sl_bt_gattdb_add_uuid128_characteristic commands. The service
        /// must be started by using the @ref sl_bt_gattdb_start_service command after
        /// the definition of the service is completed.
        /// </summary>
        /// <param name="session">GATT database session ID obtained with gattdb_new_session command. This is meant to be used only by the stack's internal functions.</param>
        /// <param name="type">Service type flag. One of the following: primaryService, or secondaryService(0x02)</param>
        /// <param name="property">Service mask flag. Supported UUID types can be specified for authenticated read and write operations. Combination of the below. 
        ///     gattdb_uuid16: 0x02u;
        ///     gattdb_uuid128: 0x01u;
        /// </param>
        /// <param name="uuidLen">Length of Service UUID. 0, 2 or 16 in bytes</param>
        /// <param name="uuid">Service UUID in little endian format.</param>
        /// <param name="service">GATT service handle</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gattdb_add_service")]
        public static extern StatusCode AddService (ushort session, ServiceType type, byte property, uint uuidLen, [MarshalAs(UnmanagedType.LPArray)] byte[] uuid, ref ushort service);

        /// <summary>
        /// This command can be used to remove a local GATT service from the GATT
        /// database. The service must be stopped before it can be removed.
        /// </summary>
        /// <param name="session">GATT database session ID obtained with gattdb_new_session command. This is meant to be used only by the stack's internal functions.</param>
        /// <param name="service">GATT service handle</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gattdb_remove_service")]
        public static extern StatusCode RemoveService(ushort session, ushort service);

        /// <summary>
        /// This command can be used to add an include declaration to a local GATT
        /// service. The included service must be added before this command is used, but
        /// it must not be started yet.
        /// </summary>
        /// <param name="session">GATT database session ID obtained with gattdb_new_session command. This is meant to be used only by the stack's internal functions.</param>
        /// <param name="service">The service to which the new include declaration will be added to.</param>
        /// <param name="includeService">Handle of an existing GATT service that the new include declaration is referring to.</param>
        /// <param name="attribute">The attribute handle in the local GATT database.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gattdb_add_included_service")]
        public static extern StatusCode AddIncludeService(ushort session, ushort service, ushort includeService, ref ushort attribute);

        /// <summary>
        /// This command can be used to remove an included service from a local GATT
        /// service. The service that includes the given included service must not be
        /// started at the time this command is issued.
        /// </summary>
        /// <param name="session">GATT database session ID obtained with gattdb_new_session command. This is meant to be used only by the stack's internal functions.</param>
        /// <param name="attribute">Included service handle</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gattdb_remove_included_service")]
        public static extern StatusCode RemoveIncludeService(ushort session, ushort attribute);        

        /// <summary>
        /// This command can be used to add a new characteristic with 16-bit UUID
        /// into a GATT service. The service must not be started yet at this point.
        /// </summary>
        /// <param name="session">GATT database session ID obtained with gattdb_new_session command. This is meant to be used only by the stack's internal functions.</param>
        /// <param name="service">Handle of service to add the new characteristic to.</param>
        /// <param name="property">The set of operations that are made allowed without security. These operations are not limited by the command; any supported combination of flags is allowed. Combination of the below.
        ///     gattdb_expicit_read;
        ///     gattdb_expicit_write;
        ///     gattdb_expicit_none;
        ///     gattdb_permit_read;
        ///     gattdb_permit_write;
        ///     gattdb_permit_none.
        /// </param>
        /// <param name="security">The set of secure connection level operations for this characteristic. Combination of the below.ic
        ///     gattdb_security_mode0_level1;
        ///     gattdb_security_mode1_level1;
        ///     gattdb_security_mode1_level2;
        ///     gattdb_security_mode1_level3;
        ///     gattdb_security_mode1_level4;
        ///     gattdb_security_mode2_level1;
        ///     gattdb_security_mode2_level2;
        /// </param>
        /// <param name="flag">Characteristic mask flag. Combination of the below.
        ///     gattdb_authenticated_write
        ///     gattdb_authenticated_read
        /// </param>
        /// <param name="uuid">16-bit Characteristic UUID in little endian format.</param>
        /// <param name="valueType">Characteristic value type. One of the below.
        ///     gattdb_value_type_stack = 1, // The value should be maintained by the GATT server core component.
        ///     gattdb_value_type_user // The user application should handle all read and write operations to this characteristic.
        /// </param>
        /// <param name="maxLen">Maximum length of the characteristic value in bytes. Ignored if the value type is user. Maximum value is 512.</param>
        /// <param name="valueLen">Initial characteristic value length in bytes. Ignored if the maximum length is 0.</param>
        /// <param name="value">Initial characteristic value. Used only if the length and maximum length are not 0.</param>
        /// <param name="characteristic">The handle of the new characteristic in the local GATT database.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gattdb_add_uuid16_characteristic")]
        public static extern StatusCode AddUuid16Characteristic(ushort session, ushort service, ushort property, ushort security, byte flag, sl_bt_uuid_16_t uuid, ValueType valueType, ushort maxLen, uint valueLen, [MarshalAs(UnmanagedType.LPArray)] byte[] value, ref ushort characteristic);

        /// <summary>
        /// This command can be used to add a new characteristic with 128-bit UUID
        /// into a GATT service. The service must not be started yet at this point.
        /// </summary>
        /// <param name="session">GATT database session ID obtained with gattdb_new_session command. This is meant to be used only by the stack's internal functions.</param>
        /// <param name="service">Handle of service to add the new characteristic to.</param>
        /// <param name="property">The set of operations that are made allowed without security. These operations are not limited by the command; any supported combination of flags is allowed. Combination of the below.
        ///     gattdb_expicit_read;
        ///     gattdb_expicit_write;
        ///     gattdb_expicit_none;
        ///     gattdb_permit_read;
        ///     gattdb_permit_write;
        ///     gattdb_permit_none.
        /// </param>
        /// <param name="security">The set of secure connection level operations for this characteristic. Combination of the below.ic
        ///     gattdb_security_mode0_level1;
        ///     gattdb_security_mode1_level1;
        ///     gattdb_security_mode1_level2;
        ///     gattdb_security_mode1_level3;
        ///     gattdb_security_mode1_level4;
        ///     gattdb_security_mode2_level1;
        ///     gattdb_security_mode2_level2;
        /// </param>
        /// <param name="flag">Characteristic mask flag. Combination of the below.
        ///     gattdb_authenticated_write
        ///     gattdb_authenticated_read
        /// </param>
        /// <param name="uuid">128-bit Characteristic UUID in little endian format.</param>
        /// <param name="valueType">Characteristic value type. One of the below.
        ///     gattdb_value_type_stack = 1, // The value should be maintained by the GATT server core component.
        ///     gattdb_value_type_user // The user application should handle all read and write operations to this characteristic.
        /// </param>
        /// <param name="maxLen">Maximum length of the characteristic value in bytes. Ignored if the value type is user. Maximum value is 512.</param>
        /// <param name="valueLen">Initial characteristic value length in bytes. Ignored if the maximum length is 0.</param>
        /// <param name="value">Initial characteristic value. Used only if the length and maximum length are not 0.</param>
        /// <param name="characteristic">The handle of the new characteristic in the local GATT database.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gattdb_add_uuid128_characteristic")]
        public static extern StatusCode AddUuid128Characteristic(ushort session, ushort service, ushort property, ushort security, byte flag, uuid_128 uuid, ValueType valueType, ushort maxLen, uint valueLen, [MarshalAs(UnmanagedType.LPArray)] byte[] value, ref ushort characteristic);

        /// <summary>
        /// This command can be used to remove a characteristic from a GATT service.
        /// The service must be stopped before this command can be used.
        /// </summary>
        /// <param name="session">GATT database session ID obtained with gattdb_new_session command. This is meant to be used only by the stack's internal functions.</param>
        /// <param name="characteristic">The characteristic handle.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gattdb_remove_characteristic")]
        public static extern StatusCode RemoveCharacteristic(ushort session, ushort characteristic);        

        /// <summary>
        /// This command can be used to add a new 16-bit UUID descriptor into a
        /// characteristic. The characteristic and service must not be started yet at
        /// this point.
        /// </summary>
        /// <param name="session">GATT database session ID obtained with gattdb_new_session command. This is meant to be used only by the stack's internal functions.</param>
        /// <param name="characteristic">Handle of the characteristic that the new descriptor will be added to.</param>
        /// <param name="property">The set of operations that are made allowed without security. These operations are not limited by the command; any supported combination of flags is allowed. Combination of the below.
        ///     gattdb_expicit_read;
        ///     gattdb_expicit_write;
        ///     gattdb_expicit_none;
        ///     gattdb_permit_read;
        ///     gattdb_permit_write;
        ///     gattdb_permit_none.
        /// </param>
        /// <param name="security">The set of secure connection level operations for this characteristic. Combination of the below.ic
        ///     gattdb_security_mode0_level1;
        ///     gattdb_security_mode1_level1;
        ///     gattdb_security_mode1_level2;
        ///     gattdb_security_mode1_level3;
        ///     gattdb_security_mode1_level4;
        ///     gattdb_security_mode2_level1;
        ///     gattdb_security_mode2_level2;
        /// </param>
        /// <param name="uuid">16-bit Descriptor UUID in little endian format.</param>
        /// <param name="valueType">Characteristic value type. One of the below.
        ///     gattdb_value_type_stack = 1, // The value should be maintained by the GATT server core component.
        ///     gattdb_value_type_user // The user application should handle all read and write operations to this characteristic.
        /// </param>
        /// <param name="maxLen">Maximum length of the characteristic value in bytes. Ignored if the value type is user. Maximum value is 512.</param>
        /// <param name="valueLen">Initial characteristic or descriptor value length in bytes. Ignored if the maximum length is 0.</param>
        /// <param name="value">Initial characteristic or descriptor value. Used only if the length and maximum length are not 0.</param>
        /// <param name="descriptor">The handle of the new descriptor in the local GATT database.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gattdb_add_uuid16_descriptor")]
        public static extern StatusCode AddUuid16Descriptor(ushort session, ushort characteristic, ushort property, ushort security, sl_bt_uuid_16_t uuid, ValueType valueType, ushort maxLen, uint valueLen, [MarshalAs(UnmanagedType.LPArray)] byte[] value, ref ushort descriptor);

        /// <summary>
        /// This command can be used to add a new 128-bit UUID descriptor into a
        /// characteristic. The characteristic and service must not be started yet at
        /// this point.
        /// </summary>
        /// <param name="session">GATT database session ID obtained with gattdb_new_session command. This is meant to be used only by the stack's internal functions.</param>
        /// <param name="characteristic">Handle of the characteristic that the new descriptor will be added to.</param>
        /// <param name="property">The set of operations that are made allowed without security. These operations are not limited by the command; any supported combination of flags is allowed. Combination of the below.
        ///     gattdb_expicit_read;
        ///     gattdb_expicit_write;
        ///     gattdb_expicit_none;
        ///     gattdb_permit_read;
        ///     gattdb_permit_write;
        ///     gattdb_permit_none.
        /// </param>
        /// <param name="security">The set of secure connection level operations for this characteristic. Combination of the below.ic
        ///     gattdb_security_mode0_level1;
        ///     gattdb_security_mode1_level1;
        ///     gattdb_security_mode1_level2;
        ///     gattdb_security_mode1_level3;
        ///     gattdb_security_mode1_level4;
        ///     gattdb_security_mode2_level1;
        ///     gattdb_security_mode2_level2;
        /// </param>
        /// <param name="uuid">128-bit descriptor UUID in little endian format.</param>
        /// <param name="valueType">Characteristic value type. One of the below.
        ///     gattdb_value_type_stack = 1, // The value should be maintained by the GATT server core component.
        ///     gattdb_value_type_user // The user application should handle all read and write operations to this characteristic.
        /// </param>
        /// <param name="maxLen">Maximum length of the characteristic value in bytes. Ignored if the value type is user. Maximum value is 512.</param>
        /// <param name="valueLen">Initial characteristic or descriptor value length in bytes. Ignored if the maximum length is 0.</param>
        /// <param name="value">Initial characteristic or descriptor value. Used only if the length and maximum length are not 0.</param>
        /// <param name="descriptor">The handle of the new descriptor in the local GATT database.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gattdb_add_uuid128_descriptor")]
        public static extern StatusCode AddUuid128Descriptor(ushort session, ushort characteristic, ushort property, ushort security, uuid_128 uuid, ValueType valueType, ushort maxLen, uint valueLen, [MarshalAs(UnmanagedType.LPArray)] byte[] value, ref ushort descriptor);

        /// <summary>
        /// This command can be used to remove a descriptor from a characteristic. The
        /// characteristic and service must be stopped before this command can be used.
        /// </summary>
        /// <param name="session">GATT database session ID obtained with gattdb_new_session command. This is meant to be used only by the stack's internal functions.</param>
        /// <param name="descriptor">The descriptor handle.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gattdb_remove_descriptor")]
        public static extern StatusCode RemoveDescriptor(ushort session, ushort descriptor);

        /// <summary>
        /// This command can be used to start a previously added service.
        /// </summary>
        /// <param name="session">GATT database session ID obtained with gattdb_new_session command. This is meant to be used only by the stack's internal functions.</param>
        /// <param name="service">The service handle.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gattdb_start_service")]
        public static extern StatusCode StartService(ushort session, ushort service);

        /// <summary>
        /// This command can be used to stop a previously started GATT service.
        /// </summary>
        /// <param name="session">GATT database session ID obtained with gattdb_new_session command. This is meant to be used only by the stack's internal functions.</param>
        /// <param name="service">The service handle.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gattdb_stop_service")]
        public static extern StatusCode StopService(ushort session, ushort service);

        /// <summary>
        /// This command can be used to start a previously added characteristic.
        /// </summary>
        /// <param name="session">GATT database session ID obtained with gattdb_new_session command. This is meant to be used only by the stack's internal functions.</param>
        /// <param name="characteristic">Characteristic handle</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gattdb_start_characteristic")]
        public static extern StatusCode StartCharacteristic(ushort session, ushort characteristic);

        /// <summary>
        /// This command can be used to stop a previously started characteristic.
        /// </summary>
        /// <param name="session">GATT database session ID obtained with gattdb_new_session command. This is meant to be used only by the stack's internal functions.</param>
        /// <param name="characteristic">Characteristic handle</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gattdb_stop_characteristic")]
        public static extern StatusCode StopCharacteristic(ushort session, ushort characteristic);

        /// <summary>
        /// This command can be used to commit a GATT database session. The changes are applied and stored
        /// permanently across system boots for the services marked as persistent.
        /// </summary>
        /// <param name="session">GATT database session ID obtained with gattdb_new_session command. This is meant to be used only by the stack's internal functions.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gattdb_commit")]
        public static extern StatusCode Commit(ushort session);

        /// <summary>
        /// This command can be used to abort a GATT database session.
        /// </summary>
        /// <param name="session">GATT database session ID obtained with gattdb_new_session command. This is meant to be used only by the stack's internal functions.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gattdb_abort")]
        public static extern StatusCode Abort(ushort session);
    }
}
