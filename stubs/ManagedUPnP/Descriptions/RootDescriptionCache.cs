/*
 * Stand-in for the ManagedUPnP library: the root descriptions of the devices that searches have found,
 * kept while they are found.
 */
using System.Collections.Generic;

namespace ManagedUPnP.Descriptions
{
    public class RootDescriptionCache
    {
        private static readonly RootDescriptionCache cache = new RootDescriptionCache();

        private readonly Dictionary<string, RootDescription> descriptions = new Dictionary<string, RootDescription>();

        public static RootDescriptionCache Cache
        {
            get { return cache; }
        }

        /// <summary>
        /// The device's root description, or null when no search keeps one for it.
        /// </summary>
        public RootDescription this[UPnPDevice device]
        {
            get
            {
                lock (descriptions)
                {
                    RootDescription description;
                    descriptions.TryGetValue(device.UniqueDeviceName, out description);
                    return description;
                }
            }
        }

        internal void Add(string udn, RootDescription description)
        {
            lock (descriptions)
            {
                descriptions[udn] = description;
            }
        }

        internal void Remove(string udn)
        {
            lock (descriptions)
            {
                descriptions.Remove(udn);
            }
        }
    }
}
