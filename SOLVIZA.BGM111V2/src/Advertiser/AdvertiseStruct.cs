/*
 * Groups two enums, each backed by byte and numbered 0 to 4, that name advertiser discoverability
 * and connectability modes; the enclosing class holds nothing else and only scopes them.
 */
using SOLVIZA.BGM111V2.Common;
using SOLVIZA.BGM111V2.DataTransport;

namespace SOLVIZA.BGM111V2.Advertiser
{
    public class AdvertiseStruct
    {
        public enum AdvertiserDiscoverableMode : byte
        {
            NonDiscoverable = 0,
            LimitedDiscoverable = 1,
            GeneralDiscoverable = 2,
            Broadcast = 3,
            UserData = 4,
        };

        public enum AdvertiserConnectableMode : byte
        {
            NonConnectable = 0,
            DirectedConnectable = 1,
            ConnectableScanable = 2,
            NonConnectableScanable = 3,
            ConnectableNonScanable = 4,
        };

    }

}
