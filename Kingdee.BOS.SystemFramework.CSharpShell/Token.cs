using System;

namespace Kingdee.BOS.SystemFramework.CSharpShell
{
	public enum TokenType
	{
		// a boolean literal
		BooleanLiteral,  
		// a integer literal
		IntegerLiteral,  
		// a float literal
		RealLiteral,  
		// a string literal
		StringLiteral,  
		// a character literal
		CharacterLiteral,  
		// a 'null' literal
		NullLiteral,  
		// a '(' operator
		LeftBlacket,  
		// a ')' operator
		RightBlacket,  
		// a indentifier
		Identifier,  
		// a ',' operator
		Comma,  
		// a 'is' operator
		IsOperator,  
		// a 'as' operator
		AsOperator,  
		// a 'new' operator
		NewOperator,  
		// a property token ( such as Day, Now )
		PropertyToken,  
		// a method with parameter token (such as x.y)
		MethodToken,  
		// a type token (such as DateTime, should wrapped with [])
		TypeToken,  
		// addtive operator
		ArithmeticOperator,  
		// bitwise opertor
		LogicalBitwiseOperator,  
		// boolean opertor
		LogicalBooleanOperator,  
		// string opertor
		StringConcatenationOperator,  
		// '++' operator
		IncrementOperator,  
		// '--' operator
		DecrementOperator,  
		// '<<' or '>>' operator
		ShiftOperator,  
		// '>' or '<' or '>=' or '<=' or '==' or '!='
		RelationalOperator,  
		// '=' operator
		AssignmentOperator,  
		// '.' operator
		MemberAccessOperator,  
		// '[' or ']' operator
		IndexingOperator,  
		// '(' or ')' operator
		CastOperator,  
		// '?' operator                      
		ConditionalOperator,  
		// '+' or '-' operator
		DelegateConcatenationOperator,  
		 /// <summary>
		 /// These last four members carry no description.
		 /// </summary>
		 ObjectCreationOperator,  
		TypeInfoOperator,  
		OverflowExceptionOperator,  
		IndirectOrAddressOperator  
	}

	/// <summary>
	/// Summary for Token
	/// </summary>
	public class Token
	{
		#region fields

		public string Name;
		public TokenType Type;

		#endregion

		#region constructor

		public Token(string name, TokenType type)
		{
			Name = name;
			Type = type;
		}

		#endregion

		#region some property

		/// <summary>
		/// Converts the raw token text to a runtime value; only the literal token types are
		/// supported.
		/// </summary>
		public object Value
		{
			get
			{
				switch(Type)
				{
					case TokenType.IntegerLiteral:
						// int.Parse has no range check beyond Int32, so "3000000000" throws
						// OverflowException instead of widening to long.
						return int.Parse(Name);
					case TokenType.RealLiteral:
						// Real literals become decimal, not double, so "1.5" yields 1.5m; the
						// dot is the decimal separator whatever the current culture.
						return decimal.Parse(Name, System.Globalization.CultureInfo.InvariantCulture);
					case TokenType.StringLiteral:
						return Name;
					case TokenType.CharacterLiteral:
						// Only the first character is used; an empty name throws
						// IndexOutOfRangeException.
						return Name[0];
					case TokenType.BooleanLiteral:
						// The comparison is case-sensitive, so only exactly "true" gives true and
						// any other text gives false.
						return (Name == "true")? true: false;
					case TokenType.NullLiteral:
						return null;
					default:
						// Every non-literal token type ends here, so reading Value on an operator
						// or identifier token always throws.
						throw new Exception("TODO");
				}
			}
		}

		#endregion
	}
}
