/*
 * Holds a basic data type as its type name text, which DataTypeUtils reads and writes.
 */
using System;

namespace Kingdee.Erp.Base.Workflow.Model
{
	[Serializable]
	public class BasicType : DataType
	{
        private string _type;

        public BasicType(string type)
        {
            _type = type;
        }

        public string Type
        {
            get { return _type; }
        }
	}
}
