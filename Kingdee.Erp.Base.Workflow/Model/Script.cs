/*
 * Holds a script's type, version and grammar text, read from child elements of an XML element.
 * ToXml writes them back as a new Script element. The setters can change the values in between,
 * and ToXml uses the current values.
 */
using System;
using System.Xml;

using Kingdee.Erp.Base.Workflow.Common;

namespace Kingdee.Erp.Base.Workflow.Model
{
    /// <summary>
    /// Script description; each value is whatever XmlUtils.ReadString returns for that element.
    /// </summary>
    public class Script
    {
        #region Members
        private string _type;
        private string _version;
        private string _grammar;
        #endregion

        #region Constructor and Generator
        public Script(XmlElement element)
        {
            _type = XmlUtils.ReadString(element, "Type");
            _version = XmlUtils.ReadString(element, "Version");
            _grammar = XmlUtils.ReadString(element, "Grammar");
        }

        /// <summary>
        /// Builds a new element owned by xmlDoc but not attached; its children always come out in
        /// the order Type, Version, Grammar.
        /// </summary>
        internal XmlElement ToXml(XmlDocument xmlDoc)
        {
            XmlElement script = xmlDoc.CreateElement("Script");
            script.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Type", Type));
            script.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Version", Version));
            script.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Grammar", Grammar));
            return script;
        }
        #endregion

        #region Public Porperties

        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        public string Grammar
        {
            get { return _grammar; }
            set { _grammar = value; }
        }
        #endregion

    }
}
