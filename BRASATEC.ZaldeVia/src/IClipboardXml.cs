/*
 * Contract for turning an object into an XML element and back, under a fixed element name.
 */
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
    public interface IClipboardXml
    {
        string ElementName { get; }

        XElement GetElement();
        void SetElement(XElement xml);
    }
}
