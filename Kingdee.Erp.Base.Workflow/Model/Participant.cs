/*
 * Builds one participant from a Participant XML element and writes it back with ToXml, which the
 * owning Package uses for its participant table and for Clone. Attributes and the Description are
 * stored as read. The ParticipantType is parsed once in the constructor, and the extended
 * attributes become a Hashtable. The relation properties read keys from that table on each call,
 * so a bad relation value only throws when the property is read, never at load.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;
using Kingdee.Erp.Base.Workflow.Common;


namespace Kingdee.Erp.Base.Workflow.Model
{
    /// <summary>
    /// A workflow participant parsed from a Participant element. Its relation details are read on
    /// demand from the extended attributes.
    /// </summary>
    public class Participant
    {
        public static readonly string ModuleName = typeof(Participant).FullName;

        #region private field
        /// <summary>
        /// The owning Package keys its participant Hashtable by this value. Two participants
        /// sharing an Id make the package fail to load.
        /// </summary>
        string _id;
        string _parterId;
        string _name;
        string _desc;
        ParticipantType _participantType;
        /// <summary>
        /// Kept as raw text and parsed by OrgType on each read. ToXml writes this raw text back, so
        /// a non-numeric value survives a round trip and only fails when OrgType is read.
        /// </summary>
        string _orgType;
        /// <summary>
        /// Stays null when the element has no ExternalReference child. ToXml then leaves the child
        /// out.
        /// </summary>
        ExternalReference _externalReference;
        Hashtable _extendedAttributes;
        #endregion

        #region construct
        public Participant(XmlElement element)
        {
            // Missing attributes become empty strings, not null.
            _id = element.GetAttribute("Id");
            _parterId = element.GetAttribute("ParterId");
            _name = element.GetAttribute("Name");
            _orgType = element.GetAttribute("OrgTypeID");
            _desc = XmlUtils.ReadString(element, "Description");

            XmlElement externalRefEl = (XmlElement)element.SelectSingleNode("ExternalReference");
            if (externalRefEl != null)
            {
                _externalReference = new ExternalReference(externalRefEl);
            }

            XmlElement participantTypeEl = (XmlElement)element.SelectSingleNode("ParticipantType");
            // The type is matched without regard to case. The three underscored XPDL spellings map
            // explicitly, and any other value must be an enum name, or Enum.Parse throws.
            string type = participantTypeEl.GetAttribute("Type");
            if (type != null && type.Length != 0)
            {
                if ( type.ToLower() == "organizational_unit")
                {
                    _participantType = ParticipantType.OrganizationalUnit;
                }
                else if (type.ToLower() == "resource_set")
                {
                    _participantType = ParticipantType.ResourceSet;
                }
                else if (type.ToLower() == "relation")
                {
                    _participantType = ParticipantType.Relation;
                }
                else
                {
                    // Example: "ORGANIZATIONAL_UNIT" lowercases to "organizational_unit" and maps
                    // above. "resourceset" reaches this line and matches ResourceSet because the
                    // third argument ignores case.
                    _participantType = (ParticipantType)Enum.Parse(typeof(ParticipantType), type, true);
                }
            }
            else
            {
                // An empty or missing Type attribute is rejected, with the element name passed to
                // the exception.
                throw new XpdlParseException("ParticipantType");
            }

            // With no element, the table is empty, so the relation properties find null keys
            // instead of hitting a null table.
            XmlElement extendedElement = (XmlElement)element.SelectSingleNode("ExtendedAttributes");
            if (extendedElement != null)
            {
                _extendedAttributes = XmlUtils.Deserialize(extendedElement);
            }
            else
            {
                _extendedAttributes = new Hashtable();
            }
        }
        #endregion

        internal XmlElement ToXml(XmlDocument xmlDoc)
        {
            XmlElement participant = xmlDoc.CreateElement("Participant");
            participant.Attributes.Append(XmlUtils.CreateXmlAttribute(xmlDoc, "Id", Id));
            participant.Attributes.Append(XmlUtils.CreateXmlAttribute(xmlDoc, "Name", Name));

            participant.Attributes.Append(XmlUtils.CreateXmlAttribute(xmlDoc, "ParterId", ParterId));
            // The raw field is written, not OrgType. A missing attribute comes back as an empty
            // one, which OrgType still reads as 1.
            participant.Attributes.Append(XmlUtils.CreateXmlAttribute(xmlDoc, "OrgTypeID", _orgType));

            // Written even when empty. The constructor reads it back through XmlUtils.ReadString.
            participant.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Description", Description));

            XmlElement participantType = xmlDoc.CreateElement("ParticipantType");
            // The enum member name is written, such as OrganizationalUnit, not the underscored
            // spelling. The constructor's case-insensitive Enum.Parse accepts it, so a Clone keeps
            // the same type.
            participantType.Attributes.Append(XmlUtils.CreateXmlAttribute(xmlDoc, "Type", ParticipantType.ToString()));
            participant.AppendChild(participantType);
            if (ExternalReference != null)
            {
                participant.AppendChild(ExternalReference.ToXml(xmlDoc));
            }
            // The extended attributes are always written, even when the table is empty. The
            // relation keys read below therefore survive a round trip.
            participant.AppendChild(XmlUtils.Serialize(xmlDoc, ExtendedAttributes));
            return participant;
        }

        #region properties
        // id的唯一值，该地址可以表示其所属
        public string Id
        {
            get { return _id; }
        }

        // 参与者Id，该属性是必须的，加入该属性是为了要支持XPDL2.0
        // 用动态路径表示人员时PARTNERID为动态的NAME，需要从数据库解析
        public string ParterId
        {
            get { return _parterId; }
        }

        //显示参与者的名称
        public string Name
        {
            get { return _name; }
        }

        //描述单位信息
        public string Description
        {
            get { return _desc; }
        }

        /// <summary>
        /// Returns 1 when OrgTypeID is absent or empty. Non-numeric text makes int.Parse throw
        /// FormatException.
        /// </summary>
        public int OrgType
        {
            get 
            {
                if (_orgType == null || _orgType.Length ==0)
                {
                    return 1; 
                }
                return int.Parse(_orgType);
            }
        }

        //单位的类型
        public ParticipantType ParticipantType
        {
            get { return _participantType; }
        }

        public Hashtable ExtendedAttributes
        {
            get { return _extendedAttributes; }
        }

        public ExternalReference ExternalReference
        {
            get { return _externalReference; }
        }

        // 关系的要素
        public RelationRefercenceType ReferenceType
        {
            // Parsed without regard to case. A missing "referenceType" passes null to Enum.Parse,
            // which throws.
            get
            {
                // The cast throws InvalidCastException if the stored value is not a string. The
                // parse runs again on every read.
                string refType = (string)ExtendedAttributes["referenceType"];
                return (RelationRefercenceType)Enum.Parse(typeof(RelationRefercenceType), refType, true);
            }
        }
        public string ReferenceObjectId
        {
            get
            {
                // Returns the raw value with no parsing, or null when the key is absent.
                return (string)ExtendedAttributes["referenceObjId"];
            }
        }

        //关系的类型
        public RelationType RelationType
        {
            // Maps the stored codes "1" to "5" onto relation kinds. Empty or missing values and
            // any other code throw XpdlParseException, each with its own message.
            get 
            {
                // Compared as exact strings. "4" gives IndirectSupervisor, while " 4" or "04"
                // falls through to the invalid-value exception.
                string relationType = (string)ExtendedAttributes["relationType"];
                if (relationType == "1")
                {
                    return RelationType.Supervisor;
                }
                else if (relationType == "2")
                {
                    return RelationType.Subordinate;
                }
                else if (relationType == "3")
                {
                    return RelationType.Confrere;
                }
                else if (relationType == "4")
                {
                    return RelationType.IndirectSupervisor;
                }
                else if (relationType == "5")
                {
                    return RelationType.Self;
                }
                else if (relationType == null || relationType.Length == 0)
                {
                    throw new XpdlParseException(LocalUtils.FormatResourceString("RelationType is null."));
                }
                // The offending value is appended after the formatted text. A stored "7" therefore
                // ends the message with 7.
                throw new XpdlParseException(LocalUtils.FormatResourceString("invalid relationType value :") + relationType);
            }
        }
        #endregion

        /// <summary>
        /// 检验系统的合法性，如果合法则返回true,不合法则将信息写入infoWriter并返回false
        /// </summary>
        public bool CheckValid(TextWriter infoWriter)
        {
            // Performs no checks and writes nothing to infoWriter.
            return true;
        }
    }
}
