/*
 * Converts between a DataType element and DataType objects in both directions. ReadDataType
 * chooses the class from the name of the element's first child; WriteDataType chooses the child
 * element from the object's class.
 */
using System;
using System.Xml;

namespace Kingdee.Erp.Base.Workflow.Model
{
	public class DataTypeUtils
	{
		public DataTypeUtils() { }

		public static DataType ReadDataType(XmlElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			DataType dataType;
			// Only the first child node is looked at, and it must be an element.
			XmlElement child = (XmlElement)element.ChildNodes[0];

			if (child.Name == "BasicType")
			{
				dataType = new BasicType(child.GetAttribute("Type"));
			}
			else if (child.Name == "DeclaredType")
			{
				dataType = new DeclaredType(child);
			}
			else if (child.Name == "ExternalReference")
			{
				dataType = new ExternalReference(child);
			}
			else
			{
				// Any other child name throws WfException with that name appended.
				throw new WfException("TODO" + child.Name);
			}

			return dataType;
		}

		/// <summary>
		/// Writes dataType as the DataType element ReadDataType reads.
		/// </summary>
		public static XmlElement WriteDataType(XmlDocument xmlDoc, DataType dataType)
		{
			XmlElement element = xmlDoc.CreateElement("DataType");
			XmlElement child;
			if (dataType is BasicType)
			{
				child = xmlDoc.CreateElement("BasicType");
				child.SetAttribute("Type", ((BasicType)dataType).Type);
			}
			else if (dataType is DeclaredType)
			{
				child = xmlDoc.CreateElement("DeclaredType");
				child.SetAttribute("Id", ((DeclaredType)dataType).Id);
			}
			else
			{
				// Any DataType that is neither BasicType nor DeclaredType is cast to
				// ExternalReference, so another subclass throws InvalidCastException.
				child = ((ExternalReference)dataType).ToXml(xmlDoc);
			}
			element.AppendChild(child);
			return element;
		}
	}
}
