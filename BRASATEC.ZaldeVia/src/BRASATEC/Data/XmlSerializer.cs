using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using BRASATEC.ZaldeVia;

namespace BRASATEC.Data
{
    /// <summary>
    /// Writes an object of T to an XML string and reads it back, for the XML blocks the study
    /// file, the binary serialization and the clipboard XML keep (alpha matrix, prior covariance,
    /// attribute table, nested settings …). A model that writes its own clipboard XML
    /// (IClipboardXml) is written and read through it, created by its parameterless constructor;
    /// any other type goes through the framework's XML serializer, in the default namespace where
    /// one is given.
    /// </summary>
    public static class XmlSerializer<T>
    {
        private static bool IsClipboardModel
        {
            get { return typeof(IClipboardXml).IsAssignableFrom(typeof(T)); }
        }

        private static XmlSerializer CreateSerializer(string defaultNamespace)
        {
            return defaultNamespace == null
                ? new XmlSerializer(typeof(T))
                : new XmlSerializer(typeof(T), defaultNamespace);
        }

        public static string WriteToString(T obj, string defaultNamespace = null)
        {
            if (IsClipboardModel)
            {
                return ((IClipboardXml)obj).GetElement().ToString();
            }

            var serializer = CreateSerializer(defaultNamespace);
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, defaultNamespace ?? string.Empty);

            var settings = new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true, Encoding = Encoding.UTF8 };
            var builder = new StringBuilder();
            using (var writer = XmlWriter.Create(builder, settings))
            {
                serializer.Serialize(writer, obj, namespaces);
            }
            return builder.ToString();
        }

        public static T ReadFromString(string xml, string defaultNamespace = null)
        {
            if (IsClipboardModel)
            {
                var obj = (T)Activator.CreateInstance(typeof(T), true);
                ((IClipboardXml)obj).SetElement(XElement.Parse(xml));
                return obj;
            }

            var serializer = CreateSerializer(defaultNamespace);
            using (var reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
