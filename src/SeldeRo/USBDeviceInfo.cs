/*
 * Holds three strings that describe a USB device. They are set once in the constructor and cannot
 * be changed from outside.
 */
namespace SeldeRo
{
    class USBDeviceInfo
    {
        public USBDeviceInfo(string deviceID, string pnpDeviceID, string description)
        {
            this.DeviceID = deviceID;
            this.PnpDeviceID = pnpDeviceID;
            this.Description = description;
        }

        public string DeviceID
        {
            get;
            private set;
        }
        public string PnpDeviceID
        {
            get;
            private set;
        }
        public string Description
        {
            get;
            private set;
        }
    }
}
