/*
 * Keeps a table of localized texts for each plugin in one language and serves them by name. The
 * single instance, made once in the static constructor, picks "de" when any command-line argument
 * equals "\de" ignoring case, else "en". Initialize parses a plugin's XML and, for each Text
 * element, adds the value of its Item in that language; GetText returns it, or the name itself
 * when the plugin or name is unknown. The language is applied as each Initialize runs, so a Tag
 * set later affects only later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Plugin.Common.Localization
{
    public class Localizer
    {
        protected string m_tag;
       
        private static readonly Localizer instance;
        public string Tag
        {
            get { return m_tag; }
            set { m_tag = value; }
        }

        public static Localizer Instance
        {
            get { return instance; }
        }
        static Localizer()  //Wird einmal aufgerufen, um die instance zu setzen.
        {
            instance = new Localizer();
        }

        private Dictionary<string, Dictionary<string, string>> m_plugins = new Dictionary<string, Dictionary<string, string>>();

        private Localizer()
        {
            List<string> commands = Environment.GetCommandLineArgs().ToList();
            if (commands.Contains("\\de", StringComparer.OrdinalIgnoreCase))
            {
                m_tag = "de";
            }
            else
            {
                m_tag = "en";
            }
        }

        public void Initialize(string pluginName, string localization)
        {
            Dictionary<string, string> strings;

            // Repeated calls for one plugin merge into the same table instead of replacing it.
            if (!m_plugins.ContainsKey(pluginName))
            {
                strings = new Dictionary<string, string>();
                m_plugins.Add(pluginName, strings);
            }
            else
            {
                strings = m_plugins[pluginName];
            }

            XDocument doc = XDocument.Parse(localization);
            XElement localize = doc.Element("Localization");
            IEnumerable<XElement> texts = localize.Descendants("Text");
            texts.ForEach(text =>
            {
                IEnumerable<XElement> items = text.Elements("Item");
                // A Text with no Item in the current language adds nothing, so GetText later falls
                // back to the name.
                XElement item = items.FirstOrDefault(item1 => item1.Attribute("language").Value == m_tag);
                if (item != null)
                {
                    string name = text.Attribute("name").Value;
                    // The first value loaded under a name wins; a later Initialize with the same
                    // name keeps the old text.
                    if (!strings.ContainsKey(name))
                    {
                        strings.Add(name, item.Attribute("value").Value);
                    }
                }
            });
        }

        public string GetText(string pluginName, string name)
        {
            if (m_plugins.ContainsKey(pluginName))
            {
                Dictionary<string, string> strings = m_plugins[pluginName];
                if (strings.ContainsKey(name))
                {
                    return strings[name];
                }
            }
            return name;
        }
    }
}
