/*
 * Holds a complex data type that carries no data of its own.
 */
namespace Kingdee.Erp.Base.Workflow.Model
{
	public class ComplexDataType : DataType
	{
		public ComplexDataType() { }
	}
}
