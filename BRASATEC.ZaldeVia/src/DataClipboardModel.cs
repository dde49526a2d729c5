using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// A study model that can also be copied to and pasted from the clipboard as XML. A derived
    /// class normally names its element (ElementName) and writes and reads its own children
    /// (GetElement/SetElement). One that does not gets an element named after its type holding the
    /// values it hands to GetObjectData, and reads them back into its properties of the same names.
    /// </summary>
    [Serializable]
    public abstract class DataClipboardModel<T> : StorableModel<T>, IClipboardXml
    {
        protected DataClipboardModel()
        {
        }

        /// <summary>
        /// The element name of the clipboard XML. The base returns String.Empty, so the element is
        /// looked up by the type name.
        /// </summary>
        public virtual string ElementName
        {
            get { return String.Empty; }
        }

        /// <summary>
        /// ElementName, or the type name where ElementName is empty.
        /// </summary>
        protected string XmlName
        {
            get { return String.IsNullOrEmpty(ElementName) ? GetType().Name : ElementName; }
        }

        public virtual XElement GetElement()
        {
            var info = new SerializationInfo(GetType(), new FormatterConverter());
            GetObjectData(info, new StreamingContext(StreamingContextStates.Other));

            var element = new XElement(XmlName);
            foreach (SerializationEntry entry in info)
            {
                var clipboardValue = entry.Value as IClipboardXml;
                if (clipboardValue != null)
                {
                    element.Add(new XElement(entry.Name, clipboardValue.GetElement()));
                }
                else if (entry.Value != null)
                {
                    element.Add(new XElement(entry.Name, Convert.ToString(entry.Value, System.Globalization.CultureInfo.InvariantCulture)));
                }
            }
            return element;
        }

        public virtual void SetElement(XElement xml)
        {
            if (xml == null || xml.Name != XmlName)
            {
                return;
            }

            foreach (XElement child in xml.Elements())
            {
                PropertyInfo property = GetType().GetProperty(child.Name.LocalName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (property == null || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                var clipboardValue = property.CanRead ? property.GetValue(this, null) as IClipboardXml : null;
                if (clipboardValue != null && child.Elements().Any())
                {
                    clipboardValue.SetElement(child.Elements().First());
                }
                else if (property.CanWrite)
                {
                    TypeConverter converter = TypeDescriptor.GetConverter(property.PropertyType);
                    if (converter.CanConvertFrom(typeof(string)))
                    {
                        property.SetValue(this, converter.ConvertFromInvariantString(child.Value), null);
                    }
                }
            }
        }
    }
}
