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

		public string Xref
		{
			get { return _xref; }
		}
		public string Location
		{
			get { return _location; }
		}
		public string Namesapce
		{
			get { return _namespace; }
		}
	}
}
