/*
 * Turns expression text into a System.CodeDom tree in two passes: GetTokenArray scans characters
 * into typed tokens, and Parse runs a recursive descent over them. While scanning, the previous
 * token decides whether a '-' starts a negative number and whether '[' opens a type name or an
 * indexer. Parse gives each call a private instance holding the tokens and a read position, so the
 * public instance keeps no state between calls and can be reused. The descent goes from
 * assignment, through the BinaryLevels rows from loosest to tightest, then postfix member access
 * and indexing, down to primary operands, and raises its failures as CSharpShellException.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Text;

using Kingdee.BOS.SystemFramework.CSharpShell.CodeDom;

namespace Kingdee.BOS.SystemFramework.CSharpShell
{
	/// <summary>
	/// Summary for CSharpCodeExpressionParser.
	/// <br/>
	/// Parses C#-like expression text into the System.CodeDom tree the execute engines run.
	/// </summary>
	public class CSharpCodeExpressionParser : ICodeExpressionParser
	{
		#region fields

		/// <summary>
		/// Binary operators from the loosest to the tightest level; "is" and "as" share the
		/// relational level.
		/// </summary>
		static readonly string[][] BinaryLevels = new string[][]
			{
				new string[] {"||"}, new string[] {"&&"}, new string[] {"|"}, new string[] {"&"},
				new string[] {"==", "!="}, new string[] {"<", "<=", ">", ">="},
				new string[] {"+", "-"}, new string[] {"*", "/", "%"}
			};
		/// <summary>
		/// Index of the &lt;, &lt;=, &gt;, &gt;= row in BinaryLevels; ParseBinary also reads is and
		/// as at this level, so 'a + 1 is [System.Int32]' tests the whole sum.
		/// </summary>
		const int RelationalLevel = 5;

		// The state of one Parse call, which reads through its own instance.
		Token[] _tokens;
		/// <summary>
		/// Index of the next unread token; it only moves forward, except where ParsePrimary and
		/// ReadName step back one so that Unexpected names the offending token.
		/// </summary>
		int _pos;

		#endregion

		#region constructor

		public CSharpCodeExpressionParser()
		{
		}

		private CSharpCodeExpressionParser(Token[] tokens)
		{
			_tokens = tokens;
		}

		#endregion

		#region ICodeExpressionParser

		/// <summary>
		/// Malformed text throws CSharpShellException.
		/// </summary>
		public CodeExpression Parse(string text)
		{
			CSharpCodeExpressionParser reader = new CSharpCodeExpressionParser(GetTokenArray(text));
			if (reader._tokens.Length == 0)
			{
				throw new CSharpShellException("expression is empty.");
			}
			CodeExpression expr = reader.ParseAssignment();
			// Tokens left over after a complete expression mean trailing text, as in '(1))' or '1
			// 2', which is rejected rather than ignored.
			if (reader._pos < reader._tokens.Length)
			{
				throw reader.Unexpected();
			}
			return expr;
		}

		/// <summary>
		/// A minus that starts an operand belongs to the number after it; a '[' that starts an
		/// operand opens a type token, written [System.DateTime].
		/// </summary>
		public Token[] GetTokenArray(string text)
		{
			if (text == null)
			{
				throw new CSharpShellException("expression is null.");
			}
			ArrayList tokens = new ArrayList();
			int i = 0;
			while (i < text.Length)
			{
				char c = text[i];
				Token last = tokens.Count > 0 ? (Token)tokens[tokens.Count - 1] : null;
				int start = i;
				if (char.IsWhiteSpace(c))
				{
					++i;
				}
				else if (char.IsDigit(c) || (c == '-' && !EndsOperand(last) && i + 1 < text.Length && char.IsDigit(text[i + 1])))
				{
					// A '-' counts as a sign only when the previous token cannot end an operand,
					// so 'a-1' gives a, -, 1 while '-3 + x' and 'x * -2' give the literals -3 and
					// -2; a '-' before a non-digit is always an operator.
					TokenType type = TokenType.IntegerLiteral;
					for (++i; i < text.Length && char.IsDigit(text[i]); ++i) {}
					// A '.' makes the number real only when a digit follows it, so '3.5' is one
					// RealLiteral while in '3.x' the '.' becomes member access.
					if (i + 1 < text.Length && text[i] == '.' && char.IsDigit(text[i + 1]))
					{
						type = TokenType.RealLiteral;
						for (++i; i < text.Length && char.IsDigit(text[i]); ++i) {}
					}
					tokens.Add(new Token(text.Substring(start, i - start), type));
				}
				else if (char.IsLetter(c) || c == '_')
				{
					for (++i; i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_'); ++i) {}
					string name = text.Substring(start, i - start);
					// Whether '(' follows, after any whitespace, decides between MethodToken and
					// PropertyToken for a name that comes after '.'.
					tokens.Add(new Token(name, WordType(name, last, text.Substring(i).TrimStart().StartsWith("("))));
				}
				else if (c == '"' || c == '\'')
				{
					StringBuilder literal = new StringBuilder();
					for (++i; i < text.Length && text[i] != c; ++i)
					{
						// A backslash passes the next character through Unescape and appends it,
						// so an escaped quote is added to the literal instead of closing it.
						if (text[i] == '\\' && ++i < text.Length)
						{
							literal.Append(Unescape(text[i]));
						}
						else
						{
							literal.Append(text[i]);
						}
					}
					// Reaching the end means there was no closing quote; a character literal must
					// hold exactly one character after unescaping, so 'ab' and '' fail.
					if (i >= text.Length || (c == '\'' && literal.Length != 1))
					{
						throw new CSharpShellException("invalid literal at " + start + ".");
					}
					++i;
					tokens.Add(new Token(literal.ToString(), c == '"' ? TokenType.StringLiteral : TokenType.CharacterLiteral));
				}
				else if (c == '[' && !EndsOperand(last))
				{
					// IndexOf returns -1 when there is no ']', which makes i zero and the name
					// empty, and that throws; for [System.DateTime] at 0 the ']' is at 16, i
					// becomes 17 and the 15 characters between the brackets are kept.
					i = text.IndexOf(']', start) + 1;
					string typeName = i > 0 ? text.Substring(start + 1, i - start - 2).Trim() : string.Empty;
					if (typeName.Length == 0)
					{
						throw new CSharpShellException("invalid type at " + start + ".");
					}
					tokens.Add(new Token(typeName, TokenType.TypeToken));
				}
				else
				{
					// Two-character operators are tried first so that '==' is not read as two '=';
					// at the last character the pair is empty and the single character is used.
					string op = i + 1 < text.Length ? text.Substring(i, 2) : string.Empty;
					if (op == "&&" || op == "||")
					{
						tokens.Add(new Token(op, TokenType.LogicalBooleanOperator));
					}
					else if (op == "==" || op == "!=" || op == "<=" || op == ">=")
					{
						tokens.Add(new Token(op, TokenType.RelationalOperator));
					}
					else
					{
						op = c.ToString();
						tokens.Add(new Token(op, OperatorType(c, start)));
					}
					i += op.Length;
				}
			}
			return (Token[])tokens.ToArray(typeof(Token));
		}

		#endregion

		#region tokens

		/// <summary>
		/// True for tokens after which an operand is complete, so a following '-' means subtraction
		/// and a following '[' means indexing; ']' counts but '[' does not, so in 'a[-2]' the -2 is
		/// a literal.
		/// </summary>
		private static bool EndsOperand(Token token)
		{
			if (token == null)
			{
				return false;
			}
			if (IsLiteral(token))
			{
				return true;
			}
			switch (token.Type)
			{
				case TokenType.Identifier:
				case TokenType.PropertyToken:
				case TokenType.MethodToken:
				case TokenType.TypeToken:
				case TokenType.RightBlacket:
					return true;
				case TokenType.IndexingOperator:
					return token.Name == "]";
				default:
					return false;
			}
		}

		/// <summary>
		/// A name after '.' is a method token when '(' follows it, else a property token.
		/// </summary>
		private static TokenType WordType(string name, Token last, bool called)
		{
			// The previous token is checked before the keywords, so a keyword-like name after '.'
			// is still a member name.
			if (last != null && last.Type == TokenType.MemberAccessOperator)
			{
				return called ? TokenType.MethodToken : TokenType.PropertyToken;
			}
			switch (name)
			{
				case "true":
				case "false":
					return TokenType.BooleanLiteral;
				case "null":
					return TokenType.NullLiteral;
				case "is":
					return TokenType.IsOperator;
				case "as":
					return TokenType.AsOperator;
				case "new":
					return TokenType.NewOperator;
				case "typeof":
					return TokenType.TypeInfoOperator;
				default:
					return TokenType.Identifier;
			}
		}

		/// <summary>
		/// Characters not listed here, such as '#' or a lone '!', stop tokenizing with an exception
		/// that carries their character position.
		/// </summary>
		private static TokenType OperatorType(char c, int position)
		{
			switch (c)
			{
				case '+': case '-': case '*': case '/': case '%':
					return TokenType.ArithmeticOperator;
				case '<': case '>':
					return TokenType.RelationalOperator;
				case '&': case '|':
					return TokenType.LogicalBitwiseOperator;
				case '=':
					return TokenType.AssignmentOperator;
				case '(':
					return TokenType.LeftBlacket;
				case ')':
					return TokenType.RightBlacket;
				case ',':
					return TokenType.Comma;
				case '.':
					return TokenType.MemberAccessOperator;
				case '[': case ']':
					return TokenType.IndexingOperator;
				default:
					throw new CSharpShellException("unknown character '" + c + "' at " + position + ".");
			}
		}

		/// <summary>
		/// Escapes other than n, r, t and 0 yield the character itself, so a backslash or a quote
		/// after a backslash stands for itself.
		/// </summary>
		private static char Unescape(char c)
		{
			switch (c)
			{
				case 'n':
					return '\n';
				case 'r':
					return '\r';
				case 't':
					return '\t';
				case '0':
					return '\0';
				default:
					return c;
			}
		}

		#endregion

		#region expressions

		/// <summary>
		/// Assignment binds right to left: a = b = 1.
		/// </summary>
		private CodeExpression ParseAssignment()
		{
			CodeExpression left = ParseBinary(0);
			if (Accept(TokenType.AssignmentOperator, "="))
			{
				// Recursing into ParseAssignment for the right side makes 'y = z = x + 2' group as
				// y = (z = (x + 2)).
				return new CodeBinaryOperatorExpression(left, CodeBinaryOperatorType.Assign, ParseAssignment());
			}
			return left;
		}

		/// <summary>
		/// Operators of one level bind left to right.
		/// </summary>
		private CodeExpression ParseBinary(int level)
		{
			if (level == BinaryLevels.Length)
			{
				return ParsePostfix();
			}
			CodeExpression left = ParseBinary(level + 1);
			while (_pos < _tokens.Length)
			{
				Token token = _tokens[_pos];
				if (level == RelationalLevel && (token.Type == TokenType.IsOperator || token.Type == TokenType.AsOperator))
				{
					++_pos;
					// After is or as only a type name is read, not an expression, so the type can
					// be written bracketed or dotted.
					CodeTypeReferenceExpression type = new CodeTypeReferenceExpression(ReadTypeName());
					if (token.Type == TokenType.IsOperator)
						left = new CodeIsTypeExpression(left, type);
					else
						left = new CodeAsTypeExpression(left, type);
				}
				else if (IsOperator(token) && Array.IndexOf(BinaryLevels[level], token.Name) >= 0)
				{
					// The right side is parsed one level tighter and the loop then folds any
					// further operators onto left, so '10 - 4 - 5' builds (10 - 4) - 5, giving 1.
					// IsOperator is checked as well because a string literal token's name can
					// equal an operator's text.
					++_pos;
					left = new CodeBinaryOperatorExpression(left, BinaryOperator(token.Name), ParseBinary(level + 1));
				}
				else
				{
					break;
				}
			}
			return left;
		}

		private static CodeBinaryOperatorType BinaryOperator(string op)
		{
			switch (op)
			{
				case "||": return CodeBinaryOperatorType.BooleanOr;
				case "&&": return CodeBinaryOperatorType.BooleanAnd;
				case "|": return CodeBinaryOperatorType.BitwiseOr;
				case "&": return CodeBinaryOperatorType.BitwiseAnd;
				case "==": return CodeBinaryOperatorType.ValueEquality;
				case "!=": return CodeBinaryOperatorType.IdentityInequality;
				case "<": return CodeBinaryOperatorType.LessThan;
				case "<=": return CodeBinaryOperatorType.LessThanOrEqual;
				case ">": return CodeBinaryOperatorType.GreaterThan;
				case ">=": return CodeBinaryOperatorType.GreaterThanOrEqual;
				case "+": return CodeBinaryOperatorType.Add;
				case "-": return CodeBinaryOperatorType.Subtract;
				case "*": return CodeBinaryOperatorType.Multiply;
				case "/": return CodeBinaryOperatorType.Divide;
				default: return CodeBinaryOperatorType.Modulus;
			}
		}

		/// <summary>
		/// Member access, method calls and indexers after an operand: a.b, a.b(x), a[i, j].
		/// </summary>
		private CodeExpression ParsePostfix()
		{
			CodeExpression expr = ParsePrimary();
			while (true)
			{
				if (Accept(TokenType.MemberAccessOperator, "."))
				{
					string name = ReadName();
					// The tokenizer already marked the name as MethodToken or PropertyToken, but
					// the parser checks for '(' again itself, and ReadName accepts either kind.
					if (Peek(TokenType.LeftBlacket))
						expr = new CodeMethodInvokeExpression(expr, name, ReadArguments());
					else
						expr = new CodePropertyReferenceExpression(expr, name);
				}
				else if (Accept(TokenType.IndexingOperator, "["))
				{
					CodeExpression[] indices = ReadList("]");
					if (indices.Length == 0)
					{
						throw new CSharpShellException("indexer without index.");
					}
					expr = new CodeIndexerExpression(expr, indices);
				}
				else
				{
					return expr;
				}
			}
		}

		private CodeExpression ParsePrimary()
		{
			Token token = Next();
			if (IsLiteral(token))
			{
				return new CodePrimitiveExpression(token.Value);
			}
			switch (token.Type)
			{
				case TokenType.TypeToken:
					return new CodeTypeReferenceExpression(token.Name);
				case TokenType.Identifier:
					// A call without a target is a special function (sum, iif, ...).
					if (Peek(TokenType.LeftBlacket))
						return new CodeSpecialFunctionExpression(token.Name, ReadArguments());
					// Without a following '(' the name is a variable, so a dotted name such as
					// System.Math starts as a variable, and ParsePostfix builds property
					// references onto it.
					return new CodeVariableReferenceExpression(token.Name);
				case TokenType.LeftBlacket:
					// Parentheses reset precedence by parsing a full expression, assignment
					// included, and leave no node of their own.
					CodeExpression inner = ParseAssignment();
					Expect(TokenType.RightBlacket, ")");
					return inner;
				case TokenType.NewOperator:
					string typeName = ReadTypeName();
					// 'new T[n]' makes an array of size n; any other new needs an argument list,
					// so 'new T' with nothing after it fails in ReadArguments.
					if (Accept(TokenType.IndexingOperator, "["))
					{
						CodeExpression size = ParseAssignment();
						Expect(TokenType.IndexingOperator, "]");
						return new CodeArrayCreateExpression(typeName, size);
					}
					return new CodeObjectCreateExpression(typeName, ReadArguments());
				case TokenType.TypeInfoOperator:
					Expect(TokenType.LeftBlacket, "(");
					CodeTypeOfExpression typeOf = new CodeTypeOfExpression(ReadTypeName());
					Expect(TokenType.RightBlacket, ")");
					return typeOf;
				default:
					// Steps back so that Unexpected reports the token that could not start an
					// operand, for example the second '+' in '1 + + 2' or a '-' before a variable.
					--_pos;
					throw Unexpected();
			}
		}

		/// <summary>
		/// A bracketed type token or a dotted name: [System.DateTime], System.DateTime.
		/// </summary>
		private string ReadTypeName()
		{
			if (Peek(TokenType.TypeToken))
			{
				return Next().Name;
			}
			string name = ReadName();
			while (Accept(TokenType.MemberAccessOperator, "."))
			{
				name += "." + ReadName();
			}
			return name;
		}

		private string ReadName()
		{
			Token token = Next();
			// Names after '.' arrive as PropertyToken or MethodToken, so all three kinds are
			// accepted; this lets ReadTypeName read dotted names such as System.Text.StringBuilder
			// before '('.
			if (token.Type != TokenType.Identifier && token.Type != TokenType.PropertyToken && token.Type != TokenType.MethodToken)
			{
				--_pos;
				throw Unexpected();
			}
			return token.Name;
		}

		private CodeExpression[] ReadArguments()
		{
			Expect(TokenType.LeftBlacket, "(");
			return ReadList(")");
		}

		/// <summary>
		/// Comma-separated expressions up to the closing token, which is read too.
		/// </summary>
		private CodeExpression[] ReadList(string close)
		{
			ArrayList list = new ArrayList();
			TokenType closeType = close == ")" ? TokenType.RightBlacket : TokenType.IndexingOperator;
			if (!Accept(closeType, close))
			{
				do
				{
					list.Add(ParseAssignment());
				}
				while (Accept(TokenType.Comma, ","));
				Expect(closeType, close);
			}
			return (CodeExpression[])list.ToArray(typeof(CodeExpression));
		}

		#endregion

		#region token reading

		private static bool IsLiteral(Token token)
		{
			switch (token.Type)
			{
				case TokenType.IntegerLiteral:
				case TokenType.RealLiteral:
				case TokenType.StringLiteral:
				case TokenType.CharacterLiteral:
				case TokenType.BooleanLiteral:
				case TokenType.NullLiteral:
					return true;
				default:
					return false;
			}
		}

		private static bool IsOperator(Token token)
		{
			return token.Type == TokenType.ArithmeticOperator || token.Type == TokenType.RelationalOperator
				|| token.Type == TokenType.LogicalBitwiseOperator || token.Type == TokenType.LogicalBooleanOperator;
		}

		private bool Peek(TokenType type)
		{
			return _pos < _tokens.Length && _tokens[_pos].Type == type;
		}

		private bool Accept(TokenType type, string name)
		{
			if (Peek(type) && _tokens[_pos].Name == name)
			{
				++_pos;
				return true;
			}
			return false;
		}

		private void Expect(TokenType type, string name)
		{
			if (!Accept(type, name))
			{
				// At the end of the tokens Unexpected would have no token to name, so a message
				// naming the missing token is thrown instead.
				throw _pos < _tokens.Length ? Unexpected() : new CSharpShellException("'" + name + "' expected at the end.");
			}
		}

		private Token Next()
		{
			if (_pos >= _tokens.Length)
			{
				throw new CSharpShellException("expression ends too early.");
			}
			return _tokens[_pos++];
		}

		private CSharpShellException Unexpected()
		{
			return new CSharpShellException("unexpected '" + _tokens[_pos].Name + "' at token " + _pos + ".");
		}

		#endregion
	}
}
