/*
 * Stand-in for the ManagedUPnP library: a device found by a search.
 */
using System;

namespace ManagedUPnP
{
    public class DeviceAddedEventArgs : EventArgs
    {
        public DeviceAddedEventArgs(UPnPDevice device)
        {
            Device = device;
        }

        public UPnPDevice Device { get; private set; }
    }
}
