/*
 * Holds the descriptive header of a package: format version, vendor, creation time, description,
 * documentation, and the units for priority and cost. Only Package can create a header. It uses
 * defaults when the package XML has no PackageHeader element and otherwise reads each field from a
 * child element. ToXml writes the same child elements back for Package.ToXml, and every header
 * keeps a back-reference to its owning package.
 */
using System;
using System.Xml;

using Kingdee.Erp.Base.Workflow.Common;

namespace Kingdee.Erp.Base.Workflow.Model
{
	public class PackageHeader
	{
        public static readonly string ModuleName = typeof(PackageHeader).FullName;
        #region private field
        /// <summary>
        /// Owner supplied by the constructor; no member here changes it afterwards.
        /// </summary>
        Package            _package;
        string _xpdlVersion;
        string _vendor;
        DateTime _created;
        string _desc;
        string _doc;
        string _priorityUnit;
        string _costUnit;
        #endregion

        #region construct
        /// <summary>
        /// Default header used when the package XML has none: every string is empty rather than
        /// null, and Created is the local current time, so each load of such a package gets a
        /// different Created value.
        /// </summary>
        internal PackageHeader(Package package)
		{
            _package = package;
            _xpdlVersion = string.Empty;
            _vendor = string.Empty;
            _created = DateTime.Now;
            _desc = string.Empty;
            _doc = string.Empty;
            _priorityUnit = string.Empty;
            _costUnit = string.Empty;
		}

        /// <summary>
        /// Each field comes from the child element of the same name through the XmlUtils readers;
        /// what a missing child yields depends on those helpers.
        /// </summary>
        internal PackageHeader(Package package, XmlElement element)
		{
            _package = package;
			_xpdlVersion = XmlUtils.ReadString(element, "XPDLVersion");
			_vendor = XmlUtils.ReadString(element, "Vendor");
            _created = XmlUtils.ReadDateTime(element, "Created");
            _desc = XmlUtils.ReadString(element, "Description");
            _doc = XmlUtils.ReadString(element, "Documentation");
            _priorityUnit = XmlUtils.ReadString(element, "PriorityUnit");
            _costUnit = XmlUtils.ReadString(element, "CostUnit");
		}
        #endregion

        /// <summary>
        /// Writes every field as a child element. Created is written in the round-trip format,
        /// whatever the current culture.
        /// </summary>
        internal XmlElement ToXml(XmlDocument xmlDoc)
        {
            XmlElement packageHeader = xmlDoc.CreateElement("PackageHeader");
            packageHeader.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "XPDLVersion", XpdlVersion));
            packageHeader.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Vendor", Vendor));
            // The round-trip "o" format keeps fractional seconds and the DateTime kind, adding an
            // offset for local times, "Z" for UTC and nothing for unspecified ones.
            packageHeader.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Created", Created.ToString("o", System.Globalization.CultureInfo.InvariantCulture)));
            packageHeader.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Description", Description));
            packageHeader.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Documentation", Documentation));
            packageHeader.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "PriorityUnit", PriorityUnit));
            packageHeader.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "CostUnit", CostUnit));
            return packageHeader;
        }

        #region properties
        // such as XPDL V1.0
        public string XpdlVersion
        {
            get { return _xpdlVersion; }
            set { _xpdlVersion = value; }
        }

        // such as the name of the tool
        public string Vendor
        {
            get { return _vendor; }
            set { _vendor = value; }
        }

        //Date and time of package creation
        public DateTime Created
        {
            get { return _created; }
            set { _created = value; }
        }

        //description of the package
        public  string Description
        {
            get { return _desc; }
            set { _desc = value; }
        }

        //desc documentation
        public  string Documentation
        {
            get { return _doc; }
            set { _doc = value; }
        }

        //the unit of the PRIORITY. Default Value :" -"   PriorityUnit="hr"
        public string PriorityUnit
        {
            get { return _priorityUnit; }
            set { _priorityUnit = value; }
        }

        //the unit of the Costs. Default Value :"-" CostUnit="Euro"
        public string CostUnit
        {
            get { return _costUnit; }
            set { _costUnit = value; }
        }

        //所属包
        public  Package Package
        {
            // Back-reference to the owning package, fixed when the header is constructed.
            get { return _package; }
        }
        #endregion
	}
}
