/*
 * Stand-in for the ManagedUPnP library: the device element of a description.
 */
using System.Xml;

namespace ManagedUPnP.Descriptions
{
    public class DeviceDescription
    {
        private readonly XmlElement element;

        public DeviceDescription(XmlElement element)
        {
            this.element = element;
        }

        /// <summary>
        /// The text of the device's child element of that name (in that namespace, or in any when
        /// it is null); null when there is none.
        /// </summary>
        public string GetPropertyString(string name, string namespaceURI)
        {
            foreach (XmlNode node in element.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element && node.LocalName == name && (namespaceURI == null || node.NamespaceURI == namespaceURI))
                {
                    return node.InnerText.Trim();
                }
            }

            return null;
        }
    }
}
