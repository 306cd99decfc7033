/*
 * Models an activity whose implementation starts another process. After the Activity base
 * constructor runs, it reads the Implementation/SubFlow element for the target process id and
 * execution mode. It then collects actual parameters keyed by their Index attribute. CheckValid
 * accepts the subflow only when that target id is present.
 */
using System;
using System.Collections;
using System.Xml;

using Kingdee.Erp.Base.Workflow.Common;
namespace Kingdee.Erp.Base.Workflow.Model
{
    public class Subflow : Activity
	{
		#region Members
        private readonly ExecutionMode _execution;
        private readonly string _subProcessId;
        private Hashtable _actualParams;
        #endregion

        #region Constructor and Generator
        public Subflow(XmlElement element,object parent) : base(element,parent)
        {
            XmlElement implementationElement = (XmlElement)element.SelectSingleNode("Implementation");
            // The element must contain an Implementation child holding a SubFlow child; otherwise
            // the next dereference throws NullReferenceException.
            XmlElement subFlowElement = (XmlElement)implementationElement.SelectSingleNode("SubFlow");

            _subProcessId = subFlowElement.GetAttribute("Id");
            string exe = subFlowElement.GetAttribute("Execution");
            // Execution is matched case-insensitively; an unrecognised value throws
            // ArgumentException, and only a missing one falls back to Synchr.
            if (exe != null && exe.Length != 0)
                _execution = (ExecutionMode)Enum.Parse(typeof(ExecutionMode), exe, true);
            else
                _execution = ExecutionMode.Synchr;//默认模式

            //actual params
            _actualParams = new Hashtable();
            XmlElement actualParamsElement = (XmlElement)element.SelectSingleNode("ActualParameters");
            if (actualParamsElement != null)
            {
                XmlNodeList actualParamList = actualParamsElement.SelectNodes("ActualParameter");
                // Keys are the raw Index text, not normalized as in Tool, so "1" and "01" are
                // different keys; a repeated Index makes Hashtable.Add throw ArgumentException.
                for (int i = 0; i < actualParamList.Count; i++)
					_actualParams.Add(((XmlElement)actualParamList[i]).GetAttribute("Index"),new ActualParameter((XmlElement)actualParamList[i]));
            }
        }
		#endregion

		#region Public Properties
        public ExecutionMode ExecutionMode
        {
            get { return _execution; }
        }

        public Hashtable ActualParameters
        {
            get { return _actualParams; }
        }

        public string SubProcessId
        {
            get { return _subProcessId; }
        }
		#endregion

		#region Override Methods
        /// <summary>
        /// Returns false and writes one line to infoWriter when SubProcessId is empty.
        /// </summary>
        public override bool CheckValid(System.IO.TextWriter infoWriter)
        {
            if (SubProcessId == null || SubProcessId.Length == 0)
            {
                infoWriter.WriteLine("invalid subflow : " + _subProcessId);
                return false;
            }
            return true;
        }

		#endregion
	}
}
