/*
 * Captures the Id and Name attributes of one responsible-person element; missing attributes become
 * empty strings.
 */
using System.Xml;
using Kingdee.Erp.Base.Workflow.Common;

namespace Kingdee.Erp.Base.Workflow.Model
{
	public class Responsible
	{
		public string Id;
		public string Name;

		public Responsible(XmlElement element)
		{
			Id = element.GetAttribute("Id");
			Name = element.GetAttribute("Name");
		}
	}
}
