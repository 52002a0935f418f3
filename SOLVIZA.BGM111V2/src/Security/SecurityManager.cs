/*
 * Binds the security manager commands of the native Bluetooth library to static C# stubs that
 * return its StatusCode as is, with no state kept in C#. Several commands only start work whose
 * results arrive later as events read through NcpHostCommon.WaitEvent or PopEvent. ListAllBondings
 * yields bonding entry events and then a completion event. The passkey request, confirm passkey
 * and confirm bonding events listed in EventId are answered with EnterPasskey, PasskeyConfirm and
 * BondingConfirm for the same connection handle. Addresses travel as the six-byte bd_addr struct,
 * passed by value except in GetBondingDetails, where the native call writes one back.
 */
using System;
using System.Runtime.InteropServices;
using SOLVIZA.BGM111V2.Common;
using SOLVIZA.BGM111V2.DataTransport;

namespace SOLVIZA.BGM111V2.Security
{
    /// <summary>
    /// GetBondingHandles and UseCcOob use the caller-buffer pattern. The caller allocates the byte
    /// array and passes its length as max_bondings_size or maxOobDataSize. The filled length comes
    /// back in bondings_len or oobDataLen, and GetBondingHandles also returns num_bondings. The
    /// byte array is blittable, so it is pinned and written in place. GetBondingDetails and
    /// FindBondingByAddress return their results only through ref parameters, so read them only
    /// after the returned StatusCode has been checked. SetOob takes its two aes_key_128 arguments
    /// by ref, while SetLegacyOob, SetBondingKey and SetRemoteOob take them by value, so only
    /// SetOob can hand key values back to the caller.
    /// </summary>
    public class SecurityManager
    {
        // sl_bt_sm_configure
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_configure")]
        public static extern StatusCode Configure(byte flags, IoCapability io_capabilities);
        // sl_bt_sm_set_minimum_key_size
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_set_minimum_key_size")]
        public static extern StatusCode SetMinimumKeySize(byte minimumKeySize);
        // sl_bt_sm_set_debug_mode
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_set_debug_mode")]
        public static extern StatusCode SetDebugMde();
        // sl_bt_sm_add_to_whitelist
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_add_to_whitelist")]
        public static extern StatusCode AddToWhitelist(bd_addr address, AddressType addressType);
        // sl_bt_sm_store_bonding_configuration
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_store_bonding_configuration")]
        public static extern StatusCode StoreBondingConfiguration(byte maxBondingCount, byte policyFlags);
        // sl_bt_sm_set_bondable_mode
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_set_bondable_mode")]
        public static extern StatusCode SetBondableMode(byte bondable);
        // sl_bt_sm_set_passkey
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_set_passkey")]
        public static extern StatusCode SetPasskey(Int32 passkey);
        // sl_bt_sm_set_oob_data
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_set_oob_data")]
        public static extern StatusCode SetOobData(UInt32 oobDataLen, [MarshalAs(UnmanagedType.LPArray)] byte[] oobData);
        // sl_bt_sm_use_sc_oob
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_use_sc_oob")]
        public static extern StatusCode UseCcOob(bool enable, UInt32 maxOobDataSize, ref UInt32 oobDataLen, [MarshalAs(UnmanagedType.LPArray)] byte[] oobData);
        // sl_bt_sm_set_sc_remote_oob_data
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_set_sc_remote_oob_data")]
        public static extern StatusCode RemoteOobData(UInt32 oobDataLen, [MarshalAs(UnmanagedType.LPArray)] byte[] oobData);
        // sl_bt_sm_increase_security
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_increase_security")]
        public static extern StatusCode IncreaseSecurity(byte connection);
        // sl_bt_sm_enter_passkey
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_enter_passkey")]
        public static extern StatusCode EnterPasskey(byte connection, Int32 passKey);
        // sl_bt_sm_passkey_confirm
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_passkey_confirm")]
        public static extern StatusCode PasskeyConfirm(byte connection, bool confirm);
        // sl_bt_sm_bonding_confirm
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_bonding_confirm")]
        public static extern StatusCode BondingConfirm(byte connection, bool confirm);
        // sl_bt_sm_list_all_bondings
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_list_all_bondings")]
        public static extern StatusCode ListAllBondings();
        // sl_bt_sm_delete_bonding
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_delete_bonding")]
        public static extern StatusCode DeleteBonding(byte bonding);
        // sl_bt_sm_delete_bondings
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_delete_bondings")]
        public static extern StatusCode DeleteBondings();
        // sl_bt_sm_get_bonding_handles
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_get_bonding_handles")]
        public static extern StatusCode GetBondingHandles(UInt32 reserved, ref UInt32 num_bondings, UInt32 max_bondings_size, ref UInt32 bondings_len, [MarshalAs(UnmanagedType.LPArray)] byte[] bondings);
        // sl_bt_sm_get_bonding_details
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_get_bonding_details")]
        public static extern StatusCode GetBondingDetails(UInt32 bonding, ref bd_addr address, ref AddressType address_type, ref ConnectionSecurity security_mode, ref byte key_size);
        // sl_bt_sm_find_bonding_by_address
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_find_bonding_by_address")]
        public static extern StatusCode FindBondingByAddress(bd_addr address, ref UInt32 bonding, ref ConnectionSecurity security_mode, ref byte key_size);
        // sl_bt_sm_set_bonding_key
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_set_bonding_key")]
        public static extern StatusCode SetBondingKey(UInt32 bonding, BodingKey key_type, aes_key_128 key);
        // sl_bt_sm_set_legacy_oob
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_set_legacy_oob")]
        public static extern StatusCode SetLegacyOob(bool enable, aes_key_128 oob_data);
        // sl_bt_sm_set_oob
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_set_oob")]
        public static extern StatusCode SetOob(bool enable, ref aes_key_128 random, ref aes_key_128 confirm);
        // sl_bt_sm_set_remote_oob
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_sm_set_remote_oob")]
        public static extern StatusCode SetRemoteOob(Boolean enable, aes_key_128 random, aes_key_128 confirm);

    }
}
