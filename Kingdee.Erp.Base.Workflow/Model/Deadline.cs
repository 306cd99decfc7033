/*
 * Deadline read from XML: the exception name and the deadline condition are read by name through
 * XmlUtils.ReadString, and the Execution attribute selects the ExecutionMode.
 */
using System;
using System.Xml;

namespace Kingdee.Erp.Base.Workflow.Model
{
	public class Deadline
	{
        #region constructor
        public Deadline( XmlElement element )
        {
            _exceptionName = Kingdee.Erp.Base.Workflow.Common.XmlUtils.ReadString( element, "ExceptionName" );

            _deadlineCondition = Kingdee.Erp.Base.Workflow.Common.XmlUtils.ReadString( element, "DeadlineCondition" );

            string execution = element.GetAttribute( "Execution" );
            if( execution != null && execution.Length != 0 )
            {
                // Unlike the parse in Condition, this Enum.Parse is case-sensitive, and a name not
                // defined in ExecutionMode throws ArgumentException. A missing attribute yields an
                // empty string and falls to Synchr.
                _executionMode = (ExecutionMode)Enum.Parse( typeof( ExecutionMode ), execution );
            }
            else
        {
                _executionMode = ExecutionMode.Synchr;
            }
        }
        #endregion

        #region property

        public string DeadlineCondition
        {
            get
            {
                return _deadlineCondition;
            }
        }

        public string ExceptionName
        {
            get
            {
                return _exceptionName;
            }
        }

        public ExecutionMode ExecutionMode
        {
            get
            {
                return _executionMode;
            }
        }

        #endregion

        #region private fields
        private string _exceptionName;

        private string _deadlineCondition;

        private ExecutionMode _executionMode;


        #endregion 
	
    }
}
