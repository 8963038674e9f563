/*
 * Event handler signatures passing the UPnP Device that was added or removed.
 */
namespace Plugin.Common
{
    public delegate void UPnPDeviceAddedEventHandler(object sender, Device e);

    public delegate void UPnPDeviceRemovedEventHandler(object sender, Device e);
}
