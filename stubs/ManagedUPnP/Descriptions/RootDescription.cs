/*
 * Stand-in for the ManagedUPnP library: a device's root description document.
 */
using System.Xml;

namespace ManagedUPnP.Descriptions
{
    public class RootDescription
    {
        public RootDescription(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            foreach (XmlNode node in document.DocumentElement.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element && node.LocalName == "device")
                {
                    Device = new DeviceDescription((XmlElement)node);
                }
            }
        }

        public DeviceDescription Device { get; private set; }
    }
}
