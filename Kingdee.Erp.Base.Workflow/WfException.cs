/*
 * An ApplicationException for the workflow model, with the usual constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Kingdee.Erp.Base.Workflow
{
	/// <summary>Signals an error in the workflow model</summary>
	[Serializable]
	public class WfException : ApplicationException
	{
		public WfException() {}
		public WfException(String message) : base(message) {}
		public WfException(String message, Exception exception) : base(message, exception) {}
		/// <summary>
		/// The serialization constructor lets this [Serializable] exception be rebuilt when it is
		/// deserialized.
		/// </summary>
		protected WfException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
}
