using System.CodeDom;

namespace Kingdee.BOS.SystemFramework.CSharpShell
{
	/// <summary>
	/// Summary for ICodeExpressionParser
	/// <br/>
	/// Parser interface for generics parser.
	/// </summary>
	public interface ICodeExpressionParser
	{
		/// <summary>
		/// parser the text to CodeExpression
		/// </summary>
		CodeExpression Parse(string text);

		/// <summary>
		/// get the token array of the text
		/// </summary>
		Token[] GetTokenArray(string text);
	}
}
