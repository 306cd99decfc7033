/*
 * Offers entry points for filling model objects from XPDL XML. A whole Package is built by handing
 * the document to the Package constructor. ReadPackageHeader and ReadScript copy named values from
 * a node, using XmlUtils helpers, into objects the caller has already created.
 */
using System;
using System.Xml;
using Kingdee.Erp.Base.Workflow.Common;

namespace Kingdee.Erp.Base.Workflow.Model
{
    public class XpdlReader
    {
        public XpdlReader()
        {
        }



        public Package ReadPackage(XmlDocument document)
        {
            return new Package(document);
        }

        public void ReadPackage(XmlElement element, Package package)
        {
            throw new XpdlParseException("NULL");
        }

        public void ReadPackageHeader(XmlNode node, PackageHeader header)
        {

            header.Description = XmlUtils.ReadString(node, "Description");
            header.Documentation = XmlUtils.ReadString(node, "Documentation");
            header.PriorityUnit = XmlUtils.ReadString(node, "PriorityUnit");
            header.CostUnit = XmlUtils.ReadString(node, "CostUnit");
            header.XpdlVersion = XmlUtils.ReadString(node, "XPDLVersion");
            header.Vendor = XmlUtils.ReadString(node, "Vendor");
            // Created is read as a date and time; every other header value is read as a plain
            // string.
            header.Created = XmlUtils.ReadDateTime(node, "Created");
        }

        public void ReadScript(XmlNode node, Script script)
        {
            script.Type = XmlUtils.ReadString(node, "Type");
            script.Grammar = XmlUtils.ReadString(node, "Grammar");
            script.Version = XmlUtils.ReadString(node, "Version");
        }

    }
}
