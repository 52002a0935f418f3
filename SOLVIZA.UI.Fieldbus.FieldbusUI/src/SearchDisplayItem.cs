/*
 * Holds one device found by a fieldbus search as a row of the search list, and the constructor
 * copies its five arguments into these public fields unchanged.
 */
using SOLVIZA.Module.Fieldbus;

namespace SOLVIZA.UI.Fieldbus.FieldbusUI
{
    /// <summary>A device found on the segment, as a row of the search list.</summary>
    public class SearchDisplayItem
    {
        public byte DeviceAddress;
        public string DeviceType;
        public string ManufactureName;
        public string DeviceID_IdentNumber;
        public DeviceCategory DeviceCategory;

        /// <summary>
        /// No argument is checked or converted, so null strings are stored as given.
        /// </summary>
        public SearchDisplayItem(byte deviceAddress, string deviceType, string manufactureName, string deviceID_IdentNumber, DeviceCategory deviceCategory)
        {
            this.DeviceAddress = deviceAddress;
            this.DeviceType = deviceType;
            this.ManufactureName = manufactureName;
            this.DeviceID_IdentNumber = deviceID_IdentNumber;
            this.DeviceCategory = deviceCategory;
        }
    }
}
