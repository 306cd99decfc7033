/*
 * Signals a failure while reading a definition, such as an activity with a missing or unsupported
 * kind element. Being a WfException subtype, it can be caught apart from other WfException errors.
 */
using System;
using System.Runtime.Serialization;

namespace Kingdee.Erp.Base.Workflow.Model
{
	/// <summary>Signal an error in parsing XPDL</summary>
	[Serializable]
	public class XpdlParseException : WfException
	{
		public XpdlParseException() {}
		public XpdlParseException(String message) : base(message) {}
		public XpdlParseException(String message, Exception exception) : base(message, exception) {}
		/// <summary>
		/// Needed so the serializable exception can be rebuilt when deserialized.
		/// </summary>
		protected XpdlParseException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
}
