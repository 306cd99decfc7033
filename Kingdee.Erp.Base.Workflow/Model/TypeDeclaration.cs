/*
 * Holds a type declaration read from an XML element's Id and Name attributes, its Description
 * child and extended attributes. ToXml writes it back as a TypeDeclaration element. The string
 * properties turn null into an empty string, so ToXml passes non-null values. ExtendedAttributes
 * hands out a shallow clone, so callers cannot add or remove entries in the stored table.
 */
using System;
using System.Xml;
using System.Collections;
using Kingdee.Erp.Base.Workflow.Common;

namespace Kingdee.Erp.Base.Workflow.Model
{
    public class TypeDeclaration
    {
        /// <summary>
        /// Fields are internal, so code in the same assembly can set them directly without going
        /// through the constructor.
        /// </summary>
        internal string _id;

        internal string _name;

        internal string _desc;

        internal Hashtable _extendedAttributes;

        internal DataType _dataType = null;


        public TypeDeclaration(XmlElement element)
        {
            _id = element.GetAttribute("Id");
            _name = element.GetAttribute("Name");
            _desc = XmlUtils.ReadString(element, "Description");
            _extendedAttributes = XmlUtils.Deserialize(element);
        }

        /// <summary>
        /// Output order follows the calls: the Id and Name attributes, then the Description
        /// element, then the serialized extended attributes.
        /// </summary>
        internal XmlElement ToXml(XmlDocument xmlDoc)
        {
            XmlElement typeDeclaration = xmlDoc.CreateElement("TypeDeclaration");
            typeDeclaration.Attributes.Append(XmlUtils.CreateXmlAttribute(xmlDoc, "Id", Id));
            typeDeclaration.Attributes.Append(XmlUtils.CreateXmlAttribute(xmlDoc, "Name", Name));
            typeDeclaration.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Description", Description));
            typeDeclaration.AppendChild(XmlUtils.Serialize(xmlDoc, _extendedAttributes));
            return typeDeclaration;
        }

        public string Id
        {
            get
            {
                if(_id==null)
                {
                    return string.Empty;
                }

                return _id;

            }
        }

        public string Name
        {
            get
            {
                if (_name == null)
                {
                    return string.Empty;
                }

                return _name;
            }
        }

        public string Description
        {
            get
            {
                if (_desc == null)
                {
                    return string.Empty;
                }
                return _desc;
            }
        }

        public Hashtable ExtendedAttributes
        {
            get
            {
                return (Hashtable)_extendedAttributes.Clone();
            }
        }


        public DataType DataType
        {
            get
            {
                return _dataType;
            }
        }
    }
}
