/*
 * Holds the xref, location and namespace attributes of an ExternalReference data-type element;
 * DataTypeUtils.WriteDataType calls ToXml for any type that is neither BasicType nor DeclaredType.
 */
using System;
using System.Xml;

namespace Kingdee.Erp.Base.Workflow.Model
{
	[Serializable]
	public class ExternalReference : DataType
	{
		private string _xref;
		private string _location;
		private string _namespace;

		/// <summary>
		/// Missing attributes come back as empty strings.
		/// </summary>
		public ExternalReference(XmlElement element)
		{
			_xref = element.GetAttribute("xref");
			_location = element.GetAttribute("location");
			_namespace = element.GetAttribute("namespace");
		}

		/// <summary>
		/// An attribute missing on input was read as an empty string, so it is written back as an
		/// empty attribute rather than left out.
		/// </summary>
		internal XmlElement ToXml(XmlDocument xmlDoc)
		{
			XmlElement element = xmlDoc.CreateElement("ExternalReference");
			element.SetAttribute("xref", _xref);
			element.SetAttribute("location", _location);
			element.SetAttribute("namespace", _namespace);
			return element;
		}

		public string Xref
		{
			get { return _xref; }
		}
		public string Location
		{
			get { return _location; }
		}
		public string Namespace
		{
			get { return _namespace; }
		}
	}
}
