/*
 * Converts objects to XML text and back with XmlSerializer, and creates a new serializer on each
 * call.
 */
using System;
using System.IO;
using System.Xml.Serialization;


namespace Plugin.Common
{
    public class Serialize
    {
        /// <summary>
        /// T selects the serializer, not the runtime type of obj. If obj is not a T or a type the
        /// serializer knows, Serialize throws InvalidOperationException. Because StringWriter
        /// reports UTF-16, the XML declaration reads utf-16.
        /// </summary>
        public static string XmlSerializeToString<T>(object obj)
        {
            var serializer = new XmlSerializer(typeof(T));

            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, obj);
                return writer.ToString();
            }
        }


        public static T XmlDeserializeFromString<T>(string objectData)
        {
            return (T)XmlDeserializeFromString(objectData, typeof(T));

        }

        static object XmlDeserializeFromString(string objectData, Type type)
        {
            var serializer = new XmlSerializer(type);

            object result;

            using (TextReader reader = new StringReader(objectData))
            {
                result = serializer.Deserialize(reader);
            }

            return result;
        }

    }
}
