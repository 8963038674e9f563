/*
 * Part of the stand-in indicator: its answer to the UPnP search. It answers a unicast SSDP
 * M-SEARCH on UDP port 1900 of its address with a LOCATION where it serves its device description
 * over HTTP (port 49152 of the same address), taken from its arguments:
 *   --model PR5900  --host Indicator<last byte of the address>  --serial <address digits>
 *   --application Standard  --version 1.00  --build 1  --manufacturer Ixtera
 *   --manufacturer-url http://<address>/
 * The description's applName is "<model>-Appl-<application> <version> <build>", its friendlyName
 * "<model> "<host>"", and its UDN follows from the address. An option given empty leaves its
 * element out, as a device that lacks an optional one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;

namespace Indicator
{
    public static class Discovery
    {
        private const string DeviceType = "urn:schemas-ixtera-com:device:indicator:1";
        private const int SsdpPort = 1900;
        private const int HttpPort = 49152;

        public static void Start(IPAddress address, IDictionary<string, string> options)
        {
            byte[] bytes = address.GetAddressBytes();
            string model = Option(options, "model", "PR5900");
            string host = Option(options, "host", "Indicator" + bytes[3]);
            string serial = Option(options, "serial", string.Format("{0:D3}{1:D3}{2:D3}{3:D3}", bytes[0], bytes[1], bytes[2], bytes[3]));
            string udn = string.Format("uuid:1d1ca70a-0000-1000-8000-{0:x2}{1:x2}{2:x2}{3:x2}0000", bytes[0], bytes[1], bytes[2], bytes[3]);
            string applName = model + "-Appl-" + Option(options, "application", "Standard") + " " + Option(options, "version", "1.00") + " " + Option(options, "build", "1");
            string location = "http://" + address + ":" + HttpPort + "/description.xml";

            string description = "<?xml version=\"1.0\"?>\r\n<root xmlns=\"urn:schemas-upnp-org:device-1-0\">\r\n"
                + "<specVersion><major>1</major><minor>0</minor></specVersion>\r\n<device>\r\n"
                + Element("deviceType", DeviceType)
                + Element("friendlyName", model + " \"" + host + "\"")
                + Element("manufacturer", Option(options, "manufacturer", "Ixtera"))
                + Element("manufacturerURL", Option(options, "manufacturer-url", "http://" + address + "/"))
                + Element("modelName", model)
                + Element("serialNumber", serial)
                + Element("UDN", udn)
                + Element("applName", applName)
                + "</device>\r\n</root>\r\n";

            var ssdp = new UdpClient(new IPEndPoint(address, SsdpPort));
            var http = new TcpListener(address, HttpPort);
            http.Start();
            Run(() => AnswerSearches(ssdp, udn, location));
            Run(() => ServeDescription(http, description));
        }

        private static string Option(IDictionary<string, string> options, string name, string defaultValue)
        {
            string value;
            return options.TryGetValue(name, out value) ? value : defaultValue;
        }

        private static string Element(string name, string value)
        {
            return value == "" ? "" : "<" + name + ">" + SecurityElement.Escape(value) + "</" + name + ">\r\n";
        }

        private static void Run(ThreadStart loop)
        {
            var thread = new Thread(loop);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Answers each M-SEARCH for all devices, root devices, the indicator's type or its UDN.
        /// </summary>
        private static void AnswerSearches(UdpClient ssdp, string udn, string location)
        {
            while (true)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                string[] lines = Encoding.ASCII.GetString(ssdp.Receive(ref from)).Split(new[] { "\r\n" }, StringSplitOptions.None);
                if (!lines[0].StartsWith("M-SEARCH * ", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                string st = null;
                foreach (string line in lines)
                {
                    if (line.StartsWith("ST:", StringComparison.OrdinalIgnoreCase))
                    {
                        st = line.Substring(3).Trim();
                    }
                }

                if (st == "ssdp:all")
                {
                    st = DeviceType;
                }

                if (st == DeviceType || st == "upnp:rootdevice" || st == udn)
                {
                    byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nCACHE-CONTROL: max-age=1800\r\nEXT:\r\n"
                        + "LOCATION: " + location + "\r\nSERVER: Indicator/1.0 UPnP/1.0\r\nST: " + st + "\r\n"
                        + "USN: " + (st == udn ? udn : udn + "::" + st) + "\r\n\r\n");
                    ssdp.Send(answer, answer.Length, from);
                }
            }
        }

        /// <summary>
        /// Serves the description to each GET of /description.xml; anything else is not found. A
        /// connection that breaks off is dropped.
        /// </summary>
        private static void ServeDescription(TcpListener http, string description)
        {
            while (true)
            {
                try
                {
                    using (TcpClient client = http.AcceptTcpClient())
                    {
                        client.ReceiveTimeout = 2000;
                        NetworkStream stream = client.GetStream();
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        string request = reader.ReadLine() ?? "";
                        while (!string.IsNullOrEmpty(reader.ReadLine()))
                        {
                        }

                        byte[] body = Encoding.UTF8.GetBytes(description);
                        string status = request.StartsWith("GET /description.xml ") ? "200 OK" : "404 Not Found";
                        if (status != "200 OK")
                        {
                            body = new byte[0];
                        }

                        byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/xml; charset=\"utf-8\"\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                        stream.Write(head, 0, head.Length);
                        stream.Write(body, 0, body.Length);
                    }
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
