using System;
using System.Collections;
using System.Xml;

namespace Kingdee.Erp.Base.Workflow.Common
{
    /// <summary>
    /// Reads and writes the plain XML forms the model classes use: child element text, dates and
    /// extended attribute tables.
    /// </summary>
    public class XmlUtils
    {
        private XmlUtils() {}

        #region read
        /// <summary>
        /// The text of node's child element <paramref name="name"/>; null when there is none.
        /// </summary>
        public static string ReadString(XmlNode node, string name)
        {
            XmlNode child = node.SelectSingleNode(name);
            if (child == null)
                return null;
            return child.InnerText;
        }

        /// <summary>
        /// The child element's text as a DateTime; DateTime.MinValue when absent or empty.
        /// </summary>
        public static DateTime ReadDateTime(XmlNode node, string name)
        {
            string text = ReadString(node, name);
            if (text == null || text.Trim().Length == 0)
                return DateTime.MinValue;
            return DateTime.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Maps the Name of each ExtendedAttribute under element to its Value attribute, or to its
        /// inner XML when it has no Value.
        /// </summary>
        public static Hashtable Deserialize(XmlElement element)
        {
            Hashtable table = new Hashtable();
            foreach (XmlElement attribute in element.SelectNodes(".//ExtendedAttribute"))
            {
                if (attribute.HasAttribute("Value"))
                    table[attribute.GetAttribute("Name")] = attribute.GetAttribute("Value");
                else
                    table[attribute.GetAttribute("Name")] = attribute.InnerXml;
            }
            return table;
        }
        #endregion

        #region write
        /// <summary>
        /// An element holding text; a null text leaves it empty.
        /// </summary>
        public static XmlElement CreateXmlElement(XmlDocument doc, string name, string text)
        {
            XmlElement element = doc.CreateElement(name);
            if (text != null)
                element.InnerText = text;
            return element;
        }

        /// <summary>
        /// An "xsi:" name is put in the XML schema instance namespace, which the package element
        /// declares.
        /// </summary>
        public static XmlAttribute CreateXmlAttribute(XmlDocument doc, string name, string value)
        {
            XmlAttribute attribute = name.StartsWith("xsi:") ?
                doc.CreateAttribute(name, "http://www.w3.org/2001/XMLSchema-instance") : doc.CreateAttribute(name);
            attribute.Value = value;
            return attribute;
        }

        /// <summary>
        /// Writes table as the ExtendedAttributes element Deserialize reads: one ExtendedAttribute
        /// a entry, with its Name and Value.
        /// </summary>
        public static XmlElement Serialize(XmlDocument doc, Hashtable table)
        {
            XmlElement element = doc.CreateElement("ExtendedAttributes");
            foreach (DictionaryEntry entry in table)
            {
                XmlElement attribute = doc.CreateElement("ExtendedAttribute");
                attribute.Attributes.Append(CreateXmlAttribute(doc, "Name", (string)entry.Key));
                attribute.Attributes.Append(CreateXmlAttribute(doc, "Value", Convert.ToString(entry.Value)));
                element.AppendChild(attribute);
            }
            return element;
        }
        #endregion
    }
}
