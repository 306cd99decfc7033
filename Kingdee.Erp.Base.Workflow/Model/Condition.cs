/*
 * Condition read from an XML element: the element's text is the expression, and its Type attribute
 * selects a ConditionType.
 */
using System;
using System.Xml;
namespace Kingdee.Erp.Base.Workflow.Model
{
	public class Condition
	{
        #region  constructor
        public Condition(XmlElement element)
        {
            string type = element.GetAttribute("Type");
            if (type != null && type.Length != 0)
            {
                // Enum.Parse ignores case here, and a name that is not a ConditionType member
                // throws ArgumentException. An absent attribute yields an empty string and so
                // falls to ConditionType.Condition.
                _type = (ConditionType)Enum.Parse(typeof(ConditionType), type, true);
            }
            else
            {
                _type = ConditionType.Condition;
            }
            _expression = element.InnerText;
        }
        #endregion
	
        #region property

        public string Expression
        {
            get
            {
                return _expression;
            }
        }

        public ConditionType Type
        {
            get
            {
                return _type;
            }
        }
        #endregion 
	
        #region fields 
        private string _expression;
        private ConditionType _type;
        #endregion
    }
}
