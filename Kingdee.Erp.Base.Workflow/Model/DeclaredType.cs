/*
 * Refers to a declared data type by the Id attribute of its element.
 */
using System;
using System.Xml;


namespace Kingdee.Erp.Base.Workflow.Model
{
	[Serializable]
	public class DeclaredType : DataType
	{
		private string _id;

		public DeclaredType(XmlElement element)
		{
			_id = element.GetAttribute("Id");
		}

		public string Id {
			get { return _id; }
		}
	}
}
