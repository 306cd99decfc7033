using System.CodeDom;
using System.Collections;
using System.Collections.Specialized;

namespace Kingdee.BOS.SystemFramework.CSharpShell
{
	/// <summary>
	/// Summary for IExecuteEngine
	/// <br/>
	/// the interface can execute a codeexpression
	/// </summary>
	public interface IExecuteEngine
	{
		/// <summary>
		/// The context Hashtable may be null; the Interpreter passes null when no context is given.
		/// </summary>
		object Eval(CodeExpression express, Hashtable context);
		/// <summary>
		/// The Interpreter always uses this overload, passing its lazily created, possibly empty
		/// assembly list.
		/// </summary>
		object Eval(CodeExpression express, Hashtable context, StringCollection referencedAssemblies);
		object Eval(CodeExpression express);
	}
}
