/*
 * Holds an enumeration data type that carries no data of its own.
 */
using System;

namespace Kingdee.Erp.Base.Workflow.Model
{
	[Serializable]
	public class EnumerationType : DataType
	{
		public EnumerationType() { }
	}
}
