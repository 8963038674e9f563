/*
 * Runs a UPnP search for one device type over IPv4 and keeps a list of the found devices whose
 * model name is in a caller-given list. It hands those devices to callers and to subscribers.
 * StartSearch fills the shared static model-name list and resets the device list, then starts the
 * discovery object. The discovery object's DeviceAdded and DeviceRemoved handlers add to and
 * remove from that list and call the subscribed delegates. Lookups and notifications return new
 * Device objects built from the stored entries rather than the entries themselves. Logging goes
 * through ModuleHandler, so it must be set before a search starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ManagedUPnP;
using ManagedUPnP.Components;
using Plugin.Common;
using Plugin.Common.Interfaces;
using WeifenLuo.WinFormsUI.Docking;

namespace Plugin.UPnP
{
    public static class UPnPCommandFacade
    {
        /// <summary>
        /// A found device is kept only if its model name is in this list; StartSearch adds to it
        /// and StopSearch clears it.
        /// </summary>
        private static List<string> _modelNames = new List<string>();

        /// <summary>
        /// Devices found so far; callers only ever get new Device objects built from these entries.
        /// </summary>
        private static List<Device> devices = new List<Device>();
        private static UPnPLogInterceptor uPnPLogInterceptor;
        private static UPnPDiscovery uPnPDiscovery;
        /// <summary>
        /// Multicast delegates grown and shrunk by the subscription methods; each subscriber is
        /// called once per added or removed device.
        /// </summary>
        private static UPnPDeviceRemovedEventHandler uPnPRemovedEventHandler;
        private static UPnPDeviceAddedEventHandler uPnPAddedEventHandler;

        public static IModuleHandler ModuleHandler { get; set; }

        public static string GetPluginName()
        {
            return "UPnP Discovery Module";
        }

        public static IDockContent Open()
        {
            return null;
        }

        internal static bool Close()
        {
            return true;
        }

        public static bool StartSearch(List<string> modelNames)
        {
            // A running search is stopped first, which clears the old model names so the new list
            // replaces rather than extends them.
            if (uPnPDiscovery != null)
                StopSearch();
            _modelNames.AddRange(modelNames);
            devices = new List<Device>();
            uPnPLogInterceptor = new UPnPLogInterceptor();

            uPnPDiscovery = new UPnPDiscovery();
            // Settings go between BeginInit and EndInit, and Active is set only after EndInit, so
            // the search starts with every setting and handler in place.
            uPnPDiscovery.BeginInit();
            uPnPDiscovery.AddressFamilyFlags = AddressFamilyFlags.IPv4;
            uPnPDiscovery.DeviceFindOption = default(DeviceFindOption);
            uPnPDiscovery.ResolveNetworkInterface = true;
            uPnPDiscovery.SearchURI = "urn:schemas-ixtera-com:device:indicator:1";
            uPnPDiscovery.ServiceFindOption = default(ServiceFindOption);
            uPnPDiscovery.DeviceAdded += uPnPDiscovery_DeviceAdded;
            uPnPDiscovery.DeviceRemoved += uPnPDiscovery_DeviceRemoved;
            uPnPDiscovery.SearchStarted += uPnPDiscovery_SearchStarted;
            uPnPDiscovery.SearchFailed += uPnPDiscovery_SearchFailed;
            uPnPDiscovery.SearchEnded += uPnPDiscovery_SearchEnded;

            uPnPDiscovery.EndInit();
            uPnPDiscovery.Active = true;

            return true;
        }

        public static bool StopSearch()
        {
            _modelNames.Clear();
            devices = new List<Device>();
            // Needs a prior StartSearch, since uPnPDiscovery is only created there.
            uPnPDiscovery.Active = false;
            return true;
        }

        public static List<Device> GetUPnPDevices()
        {
            List<Device> hosts = new List<Device>();

            // Iterates a snapshot of the list rather than the live list.
            foreach (var host in devices.ToArray())
            {
                hosts.Add(new Device(host));
            }

            return hosts;
        }

        public static Device GetUPnPDeviceByIpAddressOrUniqueId(Device device)
        {
            // A non-empty UniqueDeviceName decides the match and the IP address is used only when
            // it is null or empty; the first match wins and null means no match.
            if (!string.IsNullOrEmpty(device.UniqueDeviceName))
            {
                foreach (var host in devices.ToArray())
                {
                    if (host.UniqueDeviceName == device.UniqueDeviceName)
                    {
                        return new Device(host);
                    }
                }
            }
            else
            {
                foreach (var host in devices.ToArray())
                {
                    if (host.IpAddress == device.IpAddress)
                    {
                        return new Device(host);
                    }
                }
            }

            return null;
        }

        #region EventHandler

        #region AddSubscriptionRemoved

        public static bool AddSubscriptionRemoved(UPnPDeviceRemovedEventHandler eventHandler)
        {
            uPnPRemovedEventHandler += eventHandler;

            return true;
        }

        #endregion

        #region AddSubscriptionAdded

        public static bool AddSubscriptionAdded(UPnPDeviceAddedEventHandler eventHandler)
        {
            uPnPAddedEventHandler += eventHandler;

            foreach (var host in devices.ToArray())
            {
                // Replays every device already known to the new handler at once, with a fresh
                // object as sender, so a late subscriber still sees earlier devices.
                eventHandler(new object(), new Device(host));
            }

            return true;
        }

        #endregion

        #region RemoveSubscriptionRemoved

        public static bool RemoveSubscriptionRemoved(UPnPDeviceRemovedEventHandler eventHandler)
        {
            uPnPRemovedEventHandler -= eventHandler;

            return true;
        }

        #endregion

        #region RemoveSubscriptionAdded

        public static bool RemoveSubscriptionAdded(UPnPDeviceAddedEventHandler eventHandler)
        {
            uPnPAddedEventHandler -= eventHandler;

            return true;
        }

        #endregion

        #endregion

        #region UPnP

        private static void uPnPDiscovery_SearchStarted(object sender, EventArgs e)
        {
            Log("Started...");
        }

        private static void uPnPDiscovery_SearchFailed(object sender, EventArgs e)
        {
            Log("Failed...");
        }

        private static void uPnPDiscovery_DeviceAdded(object sender, DeviceAddedEventArgs a)
        {
            // Devices whose model name is not in the list are ignored without logging.
            if (_modelNames.Find(p => p == a.Device.ModelName) != null)
            {
                var rootDescription = ManagedUPnP.Descriptions.RootDescriptionCache.Cache[a.Device];

                if (rootDescription != null)
                {
                    string applName = rootDescription.Device.GetPropertyString("applName", null);

                    if (!string.IsNullOrEmpty(applName))
                    {
                        // Example: model "M" and applName "M-Appl-Foo Bar 1.2 x" leave "Foo Bar
                        // 1.2 x", which splits into four tokens.
                        applName = applName.Replace(a.Device.ModelName + "-Appl-", "");
                        var values = applName.Split(' ');
                        applName = "";

                        // With those four tokens the loop takes only the first two, giving "Foo
                        // Bar" after Trim; the second-to-last token becomes the firmware version
                        // and the last token is dropped.
                        for (int i = 0; i < values.Length - 2; i++)
                        {
                            applName += " " + values[i];
                        }
                        string firmwareVersion = values[values.Length - 2];

                        Device device = new Device();
                        device.Application = applName.Trim();
                        device.ApplicationVersion = firmwareVersion;
                        // Takes the second space-separated word of the friendly name without
                        // quotes, e.g. `Name "box1"` gives box1.
                        device.HostName = a.Device.FriendlyName.Split(' ')[1].Replace("\"", "");
                        device.ModelName = a.Device.ModelName;
                        // The "uuid:" prefix is stripped here and in DeviceRemoved so both sides
                        // compare the same form.
                        device.UniqueDeviceName = a.Device.UniqueDeviceName.Replace("uuid:", "");
                        device.Type = a.Device.Type;
                        device.IpAddress = a.Device.RootHostName;
                        device.ManuafacturerName = a.Device.ManufacturerName;
                        device.ManuafacturerURL = a.Device.ManufacturerURL;
                        device.SerialNumber = a.Device.SerialNumber;
                        device.Available = true;

                        devices.Add(device);

                        if (uPnPAddedEventHandler != null)
                            foreach (UPnPDeviceAddedEventHandler eventHandler in uPnPAddedEventHandler.GetInvocationList())
                            {
                                eventHandler(sender, new Device(device));
                            }
                    }
                }
            }
        }

        private static void uPnPDiscovery_DeviceRemoved(object sender, DeviceRemovedEventArgs e)
        {
            // Same prefix stripping as in DeviceAdded, so it matches the stored UniqueDeviceName.
            var uniqueDeviceName = e.UDN.Replace("uuid:", "");

            foreach (var device in devices.ToArray())
            {
                if (device.UniqueDeviceName == uniqueDeviceName)
                {
                    // Every entry with this name is removed, and each one triggers its own
                    // notification and log line.
                    devices.Remove(device);

                    if (uPnPRemovedEventHandler != null)
                        foreach (UPnPDeviceRemovedEventHandler eventHandler in uPnPRemovedEventHandler.GetInvocationList())
                        {
                            eventHandler(sender, new Device(device));
                        }

                    Log(String.Format("Device removed '{0}'", uniqueDeviceName));
                }
            }
        }

        private static void uPnPDiscovery_SearchEnded(object sender, EventArgs e)
        {
        }

        #endregion

        #region Log

        public static void Log(string message)
        {
            // Messages are dropped when no module named "Logger" is loaded.
            IModule loggerPlugin = UPnPCommandFacade.ModuleHandler.GetModuleInstance("Logger");
            if (loggerPlugin != null)
            {
                loggerPlugin.Commands.Execute<string, bool>("Logger.Log", message);
            }
        }

        #endregion

    }
}
