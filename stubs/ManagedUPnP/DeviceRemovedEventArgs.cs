/*
 * Stand-in for the ManagedUPnP library: a found device that stopped answering the search.
 */
using System;

namespace ManagedUPnP
{
    public class DeviceRemovedEventArgs : EventArgs
    {
        public DeviceRemovedEventArgs(string udn)
        {
            UDN = udn;
        }

        /// <summary>
        /// The device's unique device name, "uuid:...".
        /// </summary>
        public string UDN { get; private set; }
    }
}
