using System;

namespace Kingdee.Erp.Base.Workflow.Model
{
	/// <summary>
	/// Base for the data-type forms read by DataTypeUtils.ReadDataType.
	/// </summary>
	[Serializable]
	public abstract class DataType
	{
		public DataType() { }
	}
}
