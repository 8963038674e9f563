/*
 * Stand-in for the ManagedUPnP library: the discovery component. While Active it searches again
 * and again with SSDP M-SEARCH for SearchURI, sent unicast to UDP port 1900 of each address that
 * the environment variable UPNP_SEARCH_ADDRESSES names (separated by commas or spaces; read when
 * Active is set), fetches each new answer's LOCATION description over HTTP, and tells of devices
 * that come and of found devices that no longer answer a search. The rounds are one continuing
 * search: SearchStarted comes once at its start, SearchEnded once after its first round.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ManagedUPnP.Descriptions;

namespace ManagedUPnP.Components
{
    public class UPnPDiscovery
    {
        public const string AddressesVariable = "UPNP_SEARCH_ADDRESSES";

        private const int SsdpPort = 1900;

        /// <summary>
        /// How long a search waits for answers, and how long it waits before the next search.
        /// </summary>
        private static readonly TimeSpan AnswerTime = TimeSpan.FromSeconds(1);
        private static readonly TimeSpan SearchInterval = TimeSpan.FromSeconds(2);

        private ManualResetEvent stop;

        /// <summary>
        /// In this stub AddressFamilyFlags, DeviceFindOption, ServiceFindOption and
        /// ResolveNetworkInterface are only stored, and Search never reads them, so setting them
        /// changes nothing here. ManagedUPnP passes such options on to its device search.
        /// </summary>
        public AddressFamilyFlags AddressFamilyFlags { get; set; }

        public DeviceFindOption DeviceFindOption { get; set; }

        public ServiceFindOption ServiceFindOption { get; set; }

        public bool ResolveNetworkInterface { get; set; }

        public string SearchURI { get; set; }

        public event EventHandler<DeviceAddedEventArgs> DeviceAdded;

        public event EventHandler<DeviceRemovedEventArgs> DeviceRemoved;

        public event EventHandler SearchStarted;

        public event EventHandler SearchFailed;

        public event EventHandler SearchEnded;

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public bool Active
        {
            get { return stop != null; }
            set
            {
                if (value && stop == null)
                {
                    stop = new ManualResetEvent(false);
                    var addresses = new List<IPAddress>();
                    // If the variable is unset or blank, the address list stays empty, so no
                    // request is sent and no device is ever added. The rounds still run, and
                    // SearchEnded still follows the first one. A malformed entry makes
                    // IPAddress.Parse throw out of the Active setter. ManagedUPnP reads no such
                    // variable and sends its search by multicast through the Windows UPnP device
                    // finder.
                    foreach (string address in (Environment.GetEnvironmentVariable(AddressesVariable) ?? "").Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        addresses.Add(IPAddress.Parse(address));
                    }

                    ManualResetEvent stopped = stop;
                    var thread = new Thread(() => Search(addresses, SearchURI, stopped));
                    thread.IsBackground = true;
                    thread.Start();
                }
                else if (!value && stop != null)
                {
                    stop.Set();
                    stop = null;
                }
            }
        }

        private void Search(List<IPAddress> addresses, string searchURI, ManualResetEvent stopped)
        {
            // Found devices by the UDN their answers give (the USN's part before "::").
            var found = new Dictionary<string, UPnPDevice>();

            using (var client = new UdpClient(new IPEndPoint(IPAddress.Any, 0)))
            {
                Raise(SearchStarted, stopped);
                for (bool first = true; !stopped.WaitOne(0); first = false)
                {
                    var answered = new HashSet<string>();
                    bool failed = false;
                    try
                    {
                        foreach (IPAddress address in addresses)
                        {
                            byte[] request = Encoding.ASCII.GetBytes("M-SEARCH * HTTP/1.1\r\nHOST: " + address + ":" + SsdpPort + "\r\nMAN: \"ssdp:discover\"\r\nMX: 1\r\nST: " + searchURI + "\r\n\r\n");
                            client.Send(request, request.Length, new IPEndPoint(address, SsdpPort));
                        }

                        DateTime end = DateTime.Now + AnswerTime;
                        while (client.Client.Poll(Math.Max(0, (int)(end - DateTime.Now).TotalMilliseconds) * 1000, SelectMode.SelectRead))
                        {
                            var from = new IPEndPoint(IPAddress.Any, 0);
                            Dictionary<string, string> headers = ReadHeaders(Encoding.ASCII.GetString(client.Receive(ref from)));
                            if (!headers.ContainsKey("USN") || !headers.ContainsKey("LOCATION") || (headers.ContainsKey("ST") && headers["ST"] != searchURI))
                            {
                                continue;
                            }

                            string udn = headers["USN"].Split(new[] { "::" }, StringSplitOptions.None)[0];
                            answered.Add(udn);
                            if (!found.ContainsKey(udn))
                            {
                                UPnPDevice device = Describe(headers["LOCATION"]);
                                if (device != null && !stopped.WaitOne(0))
                                {
                                    found[udn] = device;
                                    var handler = DeviceAdded;
                                    if (handler != null)
                                    {
                                        handler(this, new DeviceAddedEventArgs(device));
                                    }
                                }
                            }
                        }
                    }
                    catch (SocketException)
                    {
                        failed = true;
                        Raise(SearchFailed, stopped);
                    }

                    foreach (string udn in new List<string>(found.Keys))
                    {
                        if (!failed && !answered.Contains(udn) && !stopped.WaitOne(0))
                        {
                            string uniqueDeviceName = found[udn].UniqueDeviceName;
                            found.Remove(udn);
                            RootDescriptionCache.Cache.Remove(uniqueDeviceName);
                            var handler = DeviceRemoved;
                            if (handler != null)
                            {
                                handler(this, new DeviceRemovedEventArgs(uniqueDeviceName));
                            }
                        }
                    }

                    if (first)
                    {
                        Raise(SearchEnded, stopped);
                    }

                    stopped.WaitOne(SearchInterval);
                }
            }
        }

        private void Raise(EventHandler handler, ManualResetEvent stopped)
        {
            if (handler != null && !stopped.WaitOne(0))
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The header fields of an SSDP answer, by upper-case name.
        /// </summary>
        private static Dictionary<string, string> ReadHeaders(string answer)
        {
            var headers = new Dictionary<string, string>();
            foreach (string line in answer.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                {
                    headers[line.Substring(0, colon).Trim().ToUpperInvariant()] = line.Substring(colon + 1).Trim();
                }
            }

            return headers;
        }

        /// <summary>
        /// Fetches the root description at the location and keeps it in the cache; null when it
        /// cannot be had.
        /// </summary>
        private static UPnPDevice Describe(string location)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(location);
                request.Proxy = null;
                request.Timeout = (int)AnswerTime.TotalMilliseconds;
                string xml;
                using (WebResponse response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    xml = reader.ReadToEnd();
                }

                var description = new RootDescription(xml);
                var device = new UPnPDevice(description.Device, new Uri(location).Host);
                RootDescriptionCache.Cache.Add(device.UniqueDeviceName, description);
                return device;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
