/*
 * Byte-sized enums shared by the wrappers for connection security, address type, characteristic
 * status flags and client configuration.
 */
namespace SOLVIZA.BGM111V2.Common
{
    #region Common Values

    public enum ConnectionSecurity : byte
    {
        level1 = 0,
        level2,
        level3,
        level4
    }

    public enum AddressType : byte
    {
        PublicAddress = 0,
        StaticAddress = 1,
        RandomResolvableAddress = 2,
        RandomNonresolvableAddress = 3
    }

    public enum CharacteristicStatusFlag : byte
    {
        ClientConfig = 0x01,
        Confirmation = 0x02,
        /// <summary>
        /// Alias of ClientConfig: both are 0x01 and compare equal.
        /// </summary>
        TrueClientConfigChanged = ClientConfig
    }

    public enum ClientConfiguration : byte
    {
        Disable = 0x00,
        Notification = 0x01,
        Indication = 0x02,
        /// <summary>
        /// Equals Notification and Indication combined bitwise.
        /// </summary>
        NotificationAndIndication = 0x03
    }

    #endregion
}
