/*
 * Stand-in for the ManagedUPnP library: a device as its HTTP description tells it.
 */
using ManagedUPnP.Descriptions;

namespace ManagedUPnP
{
    public class UPnPDevice
    {
        public UPnPDevice(DeviceDescription description, string rootHostName)
        {
            Type = description.GetPropertyString("deviceType", null);
            FriendlyName = description.GetPropertyString("friendlyName", null);
            ManufacturerName = description.GetPropertyString("manufacturer", null);
            ManufacturerURL = description.GetPropertyString("manufacturerURL", null);
            ModelName = description.GetPropertyString("modelName", null);
            SerialNumber = description.GetPropertyString("serialNumber", null);
            UniqueDeviceName = description.GetPropertyString("UDN", null);
            RootHostName = rootHostName;
        }

        public string Type { get; private set; }

        public string FriendlyName { get; private set; }

        public string ManufacturerName { get; private set; }

        public string ManufacturerURL { get; private set; }

        public string ModelName { get; private set; }

        public string SerialNumber { get; private set; }

        /// <summary>
        /// "uuid:..." as the description's UDN element gives it.
        /// </summary>
        public string UniqueDeviceName { get; private set; }

        /// <summary>
        /// The host of the description's location.
        /// </summary>
        public string RootHostName { get; private set; }
    }
}
