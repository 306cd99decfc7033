using System;

namespace Kingdee.BOS.SystemFramework.CSharpShell
{
	/// <summary>
	/// Summary for ITypeLoader
	/// </summary>
	public interface ITypeLoader
	{
		/// <summary>
		/// Lets a caller resolve type names itself; it is passed into the interpreting engine
		/// before each evaluation.
		/// </summary>
		Type LoadType(string typeName);
	}
}
