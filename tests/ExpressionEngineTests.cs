/*
 * xUnit tests drive the expression engine end to end through Interpreter and
 * CSharpShellWrapperForClient, and test the parser directly through CSharpCodeExpressionParser.
 * Context builds a fresh table on each call, so a test that assigns a variable cannot leak into
 * another test, and Eval wraps the common interpret-only call. The expected values also serve as a
 * reference for operator precedence, literal typing, member and type resolution, the aggregate and
 * string functions, and error wrapping.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Threading;
using Kingdee.BOS.SystemFramework.CSharpShell;
using Kingdee.BOS.SystemFramework.CSharpShell.CodeDom;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A plain row type whose Amount and Name properties the aggregate selectors and filters name
    /// by string.
    /// </summary>
    public class Line
    {
        decimal _amount;
        string _name;

        public Line(string name, decimal amount)
        {
            _name = name;
            _amount = amount;
        }

        public decimal Amount
        {
            get { return _amount; }
        }

        public string Name
        {
            get { return _name; }
        }
    }

    class FixedTypeLoader : ITypeLoader
    {
        public Type LoadType(string typeName)
        {
            // Answers only "Money"; for every other name it returns null, and the later assertions
            // in this test still expect names such as StringBuilder to resolve.
            return typeName == "Money" ? typeof(decimal) : null;
        }
    }

    public class ExpressionEngineTests
    {
        /// <summary>
        /// The three Line amounts are 4, 20 and 12, totalling 36; the aggregate expectations are
        /// worked from these numbers.
        /// </summary>
        static Hashtable Context()
        {
            Hashtable context = new Hashtable();
            context["x"] = 5;
            context["s"] = "hello";
            context["price"] = 1.5m;
            context["list"] = new ArrayList(new object[] { "a", "b", "c" });
            context["nums"] = new int[] { 2, 4, 9 };
            ArrayList lines = new ArrayList();
            lines.Add(new Line("pen", 4m));
            lines.Add(new Line("desk", 20m));
            lines.Add(new Line("lamp", 12m));
            context["lines"] = lines;
            return context;
        }

        static object Eval(string text)
        {
            return new Interpreter().Eval(text, Context());
        }

        [Fact]
        public void InterpretsOperatorsLiteralsAndVariables()
        {
            Assert.Equal(14, Eval("2 + 3 * 4"));
            Assert.Equal(20, Eval("(2 + 3) * 4"));
            // Operators of the same level group left to right: (10 - 4) - 5 = 1, not 10 - (4 - 5)
            // = 11.
            Assert.Equal(1, Eval("10 - 4 - 5"));
            Assert.Equal(2, Eval("17 % 5"));
            Assert.Equal(-3, Eval("x - 8"));
            // The '-' starts the text, so it is part of the literal -3, and -3 + 5 = 2.
            Assert.Equal(2, Eval("-3 + x"));
            Assert.Equal(4.5m, Eval("price * 3"));
            Assert.Equal("hello5", Eval("s + x"));
            Assert.Equal(true, Eval("x > 3 && x <= 5 || false"));
            Assert.Equal(false, Eval("x != 5"));
            Assert.Equal(true, Eval("s == \"hello\""));
            // 5 & 3 is 101 & 011 in binary, giving 1.
            Assert.Equal(1, Eval("x & 3"));
            Assert.Equal('q', Eval("'q'"));
            Assert.Equal("a\"b\n", Eval("\"a\\\"b\\n\""));
            Assert.Null(Eval("null"));

            Hashtable context = Context();
            // Assignment is right-associative, so z gets 7 first and y then gets the value of that
            // assignment.
            Assert.Equal(7, new Interpreter().Eval("y = z = x + 2", context));
            Assert.Equal(7, context["y"]);
            Assert.Equal(7, context["z"]);

            context["n"] = null;
            context["d"] = new DateTime(2024, 1, 2);
            context["span"] = TimeSpan.FromDays(1);
            Interpreter interpreter = new Interpreter();
            // n is null, so these expectations hold only if && and || skip their right side, which
            // would otherwise read Length on null.
            Assert.Equal(false, interpreter.Eval("n != null && n.Length > 0", context));
            Assert.Equal(true, interpreter.Eval("n == null || n.Length == 0", context));
            Assert.Equal(false, interpreter.Eval("s == null", context));
            Assert.Equal(false, interpreter.Eval("null == s", context));
            Assert.Equal(true, interpreter.Eval("s != null", context));
            // Adding or subtracting a one-day TimeSpan moves the DateTime by one day.
            Assert.Equal(new DateTime(2024, 1, 3), interpreter.Eval("d + span", context));
            Assert.Equal(new DateTime(2024, 1, 1), interpreter.Eval("d - span", context));
        }

        [Fact]
        public void InterpretsMembersCreationAndTypes()
        {
            Assert.Equal(5, Eval("s.Length"));
            Assert.Equal("el", Eval("s.Substring(1, 2)"));
            Assert.Equal("HELLO", Eval("s.ToUpper()"));
            // A bracketed type token and a plain dotted name both reach the static Math.Max.
            Assert.Equal(7, Eval("[Math].Max(3, 7)"));
            Assert.Equal(7, Eval("System.Math.Max(3, 7)"));
            Assert.Equal(DateTime.Today, Eval("[System.DateTime].Today"));
            Assert.Equal(new DateTime(2024, 1, 2), Eval("new DateTime(2024, 1, 2)"));
            Assert.Equal(2, Eval("new System.Text.StringBuilder(\"ab\").Length"));
            Assert.Equal(3, ((Array)Eval("new Int32[3]")).Length);
            // Parsed as an indexer on the new three-element array, so element 1 is the default 0.
            Assert.Equal(0, Eval("new Int32[3][1]"));
            Assert.Equal("b", Eval("list[1]"));
            Assert.Equal(typeof(DateTime), Eval("typeof(System.DateTime)"));
            Assert.Equal(true, Eval("s is System.String"));
            // x holds an int, so testing it against String is false, and 'x as String' below
            // yields null.
            Assert.Equal(false, Eval("x is [String]"));
            Assert.Equal("hello", Eval("s as String"));
            Assert.Null(Eval("x as String"));
        }

        [Fact]
        public void CompilesWithMcs()
        {
            Interpreter interpreter = new Interpreter();
            // A third argument of true selects the compiled path instead of interpretation.
            Assert.Equal(7, interpreter.Eval("x + 2", Context(), true));
            Assert.Equal("HELLO", interpreter.Eval("s.ToUpper()", Context(), true));
            Assert.Equal(7, interpreter.Eval("System.Math.Max(3, 7)", true));
        }

        [Fact]
        public void GenerateCSharpCodePrintsTheClass()
        {
            Interpreter interpreter = new Interpreter();
            interpreter.ImportNameSpace("System.Text");
            Hashtable context = new Hashtable();
            context["x"] = 5;
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // GenerateCSharpCode writes to the console, so Console.Out is redirected into a
            // StringWriter and restored in finally even if the call throws.
            Console.SetOut(output);
            try
            {
                interpreter.GenerateCSharpCode("x * 2", context);
            }
            finally
            {
                Console.SetOut(console);
            }
            string code = output.ToString();
            Assert.Contains("namespace CSharpShell.Temporary", code);
            Assert.Contains("using System.Text;", code);
            Assert.Contains("public object Eval(System.Collections.Hashtable context)", code);
            Assert.Contains("(x * 2)", code);
        }

        [Fact]
        public void ClientWrapper()
        {
            Hashtable parameter = new Hashtable();
            parameter["a"] = 2;
            Assert.Equal(6, CSharpShellWrapperForClient.ExecuteExpression("a * 3", parameter));
            // Expected to be valid although no table supplies a, so the check is on form alone.
            Assert.True(CSharpShellWrapperForClient.IsExpressionValid("a.b(1) + [Math].PI"));
            Assert.False(CSharpShellWrapperForClient.IsExpressionValid("1 +"));
            Assert.False(CSharpShellWrapperForClient.IsExpressionValid(null));
            // b follows '.' and precedes '(', so it is a MethodToken rather than a PropertyToken.
            Token[] tokens = CSharpShellWrapperForClient.GetTokenOfExpression("a.b(1)");
            Assert.Equal(new TokenType[] { TokenType.Identifier, TokenType.MemberAccessOperator, TokenType.MethodToken,
                TokenType.LeftBlacket, TokenType.IntegerLiteral, TokenType.RightBlacket }, Types(tokens));
        }

        static TokenType[] Types(Token[] tokens)
        {
            TokenType[] types = new TokenType[tokens.Length];
            for (int i = 0; i < tokens.Length; i++)
                types[i] = tokens[i].Type;
            return types;
        }

        [Fact]
        public void AggregateFunctions()
        {
            Assert.Equal(5, Eval("sum(x)"));
            // 4 + 20 + 12 = 36; with the filter Amount > 10 only 20 + 12 = 32 remain.
            Assert.Equal(36m, Eval("sum(lines, \"Amount\")"));
            Assert.Equal(32m, Eval("sum(lines, \"Amount\", \"Amount > 10\")"));
            // Summing the strings in list concatenates them in order.
            Assert.Equal("abc", Eval("sum(list)"));
            Assert.Equal(3, Eval("count(lines)"));
            // The amounts of at least 12 are 20 and 12, so two lines count.
            Assert.Equal(2, Eval("count(lines, \"Amount >= 12\")"));
            Assert.Equal(5, Eval("max(x)"));
            Assert.Equal("c", Eval("max(list)"));
            Assert.Equal(20m, Eval("max(lines, \"Amount\")"));
            // Excluding desk leaves 4 and 12, so the maximum is 12.
            Assert.Equal(12m, Eval("max(lines, \"Amount\", \"Name != \\\"desk\\\"\")"));
            Assert.Equal(5, Eval("min(x)"));
            Assert.Equal(2, Eval("min(nums)"));
            Assert.Equal(4m, Eval("min(lines, \"Amount\")"));
            Assert.Equal(12m, Eval("min(lines, \"Amount\", \"Amount > 5\")"));
            Assert.Equal(5, Eval("avg(x)"));
            // (2 + 4 + 9) / 3 = 5, returned as a decimal although the items are ints.
            Assert.Equal(5m, Eval("avg(nums)"));
            Assert.Equal(12m, Eval("avg(lines, \"Amount\")"));
            // The amounts above 5 are 20 and 12, averaging 16; when no line passes, as with > 100,
            // the result is null rather than zero.
            Assert.Equal(16m, Eval("avg(lines, \"Amount\", \"Amount > 5\")"));
            Assert.Null(Eval("avg(lines, \"Amount\", \"Amount > 100\")"));
        }

        [Fact]
        public void ConditionAndStringFunctions()
        {
            Assert.Equal("big", Eval("iif(x > 3, \"big\", \"small\")"));
            // The function name is matched regardless of case, as is the searched text in contain
            // below.
            Assert.Equal("small", Eval("IIF(x > 9, \"big\", \"small\")"));
            Assert.Equal(true, Eval("contain(\"Hello World\", \"WORLD\")"));
            // Members 2 through 3 of a.b.c.d split on '.' are b and c, joined here with '/'; a
            // range whose end comes before its start gives an empty string.
            Assert.Equal("b/c", Eval("member(\"a.b.c.d\", \".\", 2, 3)"));
            Assert.Equal("", Eval("member(\"a.b\", \".\", 2, 1)"));
        }

        static bool Twice(string funcName, object[] paramArray, out object rtnValue)
        {
            rtnValue = null;
            // Returning false for every other name leaves those functions to the engine, which is
            // why sum still works below.
            if (funcName != "twice")
                return false;
            rtnValue = (int)paramArray[0] * 2;
            return true;
        }

        [Fact]
        public void EvalSpecialFunctionEventAnswersItsFunctions()
        {
            Interpreter interpreter = new Interpreter();
            interpreter.InterpreteExecuteEngine.EvalSpecialFunctionEvent += new EvalSpecialFunctionEventHanlder(Twice);
            Assert.Equal(10, interpreter.Eval("twice(x)", Context()));
            Assert.Equal(5, interpreter.Eval("sum(x)", Context()));
        }

        [Fact]
        public void TypeLoaderNamespacesAndAssembliesResolveTypes()
        {
            Interpreter interpreter = new Interpreter();
            interpreter.TypeLoader = new FixedTypeLoader();
            Assert.Equal(typeof(decimal), interpreter.Eval("typeof(Money)"));

            // Before System.Text is imported, the bare name StringBuilder does not resolve and the
            // call throws; after the import, both interpreted and compiled runs find it.
            Assert.Throws<CSharpShellException>(delegate { interpreter.Eval("new StringBuilder(\"ab\").Length"); });
            interpreter.ImportNameSpace("System.Text");
            Assert.Equal(2, interpreter.Eval("new StringBuilder(\"ab\").Length"));
            Assert.Equal(2, interpreter.Eval("new StringBuilder(\"ab\").Length", true));

            // typeof on a type in an assembly not yet referenced gives null rather than throwing;
            // once the assembly is added to ReferencedAssemblies the type resolves, for compiled
            // code too.
            Assert.Null(interpreter.Eval("typeof(System.Data.OracleClient.OracleType)"));
            interpreter.ReferencedAssemblies.Add("System.Data.OracleClient.dll");
            Type oracleType = (Type)interpreter.Eval("typeof(System.Data.OracleClient.OracleType)");
            Assert.Equal("System.Data.OracleClient.OracleType", oracleType.FullName);
            Assert.Equal("Int32", interpreter.Eval("System.Data.OracleClient.OracleType.Int32.ToString()", true));
        }

        [Fact]
        public void PositionAndOrgUnitComparisons()
        {
            Hashtable context = new Hashtable();
            context["position"] = "sales;manager";
            context["unit"] = "9b2a4b5e-1c3d-4e5f-8a7b-6c5d4e3f2a1b";
            context["other"] = "d4e5f6a7-b8c9-4d0e-9f1a-2b3c4d5e6f70";
            context["unknown"] = "00000000-0000-0000-0000-000000000001";
            Interpreter interpreter = new Interpreter();
            // position holds the list sales;manager, so a value naming manager matches and one
            // naming clerk does not.
            Assert.Equal(true, interpreter.Eval("position == \"@@position@@|manager\"", context));
            Assert.Equal(true, interpreter.Eval("position != \"@@position@@|clerk\"", context));
            // The orgunitbelongto expectations depend on the hierarchical codes found for these
            // ids; unknown is expected to match nothing.
            Assert.Equal(true, interpreter.Eval("unit == \"@@orgunitbelongto@@|01.02\"", context));
            Assert.Equal(false, interpreter.Eval("other == \"@@orgunitbelongto@@|01.02\"", context));
            Assert.Equal(true, interpreter.Eval("other != \"@@orgunitbelongto@@|01\"", context));
            Assert.Equal(false, interpreter.Eval("unknown == \"@@orgunitbelongto@@|01\"", context));
        }

        [Fact]
        public void ErrorsReachTheCallerWrapped()
        {
            CSharpShellException unknown = Assert.Throws<CSharpShellException>(delegate { Eval("nothing + 1"); });
            // Evaluation errors arrive as CSharpShellException with the cause inside, and a parse
            // error's outer message includes the expression text.
            Assert.Equal("variant not found.", unknown.InnerException.Message);
            CSharpShellException parse = Assert.Throws<CSharpShellException>(delegate { Eval("a + (1"); });
            Assert.IsType<CSharpShellException>(parse.InnerException);
            Assert.Contains("a + (1", parse.Message);
        }

        [Fact]
        public void ParserBuildsTheCodeDomTree()
        {
            CSharpCodeExpressionParser parser = new CSharpCodeExpressionParser();
            // || is the loosest level, so it forms the root, and b == 2 && c forms its right side.
            CodeBinaryOperatorExpression or = (CodeBinaryOperatorExpression)parser.Parse("a < 1 || b == 2 && c");
            Assert.Equal(CodeBinaryOperatorType.BooleanOr, or.Operator);
            Assert.Equal(CodeBinaryOperatorType.BooleanAnd, ((CodeBinaryOperatorExpression)or.Right).Operator);
            Assert.Equal(CodeBinaryOperatorType.IdentityInequality, ((CodeBinaryOperatorExpression)parser.Parse("a != b")).Operator);

            // Without spaces the '-' still follows an identifier, so it is subtraction and the
            // right operand is the positive literal 1; at the start of the text, as in -1.25, the
            // sign stays in the literal.
            CodeBinaryOperatorExpression minus = (CodeBinaryOperatorExpression)parser.Parse("a-1");
            Assert.Equal(1, ((CodePrimitiveExpression)minus.Right).Value);
            Assert.Equal(-1.25m, ((CodePrimitiveExpression)parser.Parse("-1.25")).Value);

            CodeSpecialFunctionExpression sum = (CodeSpecialFunctionExpression)parser.Parse("sum(a, \"b\")");
            Assert.Equal(2, sum.Parameters.Length);
            CodeIndexerExpression indexer = (CodeIndexerExpression)parser.Parse("a[1, 2]");
            Assert.Equal(2, indexer.Indices.Count);
            CodeArrayCreateExpression array = (CodeArrayCreateExpression)parser.Parse("new Int32[x]");
            Assert.IsType<CodeVariableReferenceExpression>(array.SizeExpression);
            // is binds more loosely than +, so its left operand is the whole sum a + 1.
            CodeIsTypeExpression isType = (CodeIsTypeExpression)parser.Parse("a + 1 is [System.Int32]");
            Assert.Equal("System.Int32", isType.TypeReference.Type.BaseType);
            Assert.IsType<CodeBinaryOperatorExpression>(isType.Left);
            CodeAsTypeExpression asType = (CodeAsTypeExpression)parser.Parse("a as System.String");
            Assert.Equal("System.String", asType.TypeReference.Type.BaseType);
        }

        [Fact]
        public void TokensCarryTheirLiteralValues()
        {
            // Day is followed by ',' rather than '(', so it becomes a PropertyToken; the last
            // token's name drops the brackets.
            Token[] tokens = new CSharpCodeExpressionParser().GetTokenArray("(-4 3.5 \"a\\tb\" 'c' true null x.Day, [System.DateTime]");
            Assert.Equal(new TokenType[] { TokenType.LeftBlacket, TokenType.IntegerLiteral, TokenType.RealLiteral,
                TokenType.StringLiteral, TokenType.CharacterLiteral, TokenType.BooleanLiteral, TokenType.NullLiteral,
                TokenType.Identifier, TokenType.MemberAccessOperator, TokenType.PropertyToken, TokenType.Comma,
                TokenType.TypeToken }, Types(tokens));
            Assert.Equal(-4, tokens[1].Value);
            Assert.Equal(3.5m, tokens[2].Value);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // A culture whose decimal separator is a comma must not change how 3.5 is read from
            // the token; the original culture is restored in finally so that other tests are
            // unaffected.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(3.5m, tokens[2].Value);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.Equal("a\tb", tokens[3].Value);
            Assert.Equal('c', tokens[4].Value);
            Assert.Equal("System.DateTime", tokens[11].Name);
        }

        [Fact]
        public void MalformedTextThrows()
        {
            // Each text fails at a different check: no tokens, an operand missing at the end, an
            // unclosed or extra parenthesis, leftover tokens, an unknown character, an unclosed
            // string, a two-character char literal, an empty index list, a missing type after new
            // or a missing name after '.', and an empty bracketed type.
            string[] texts = new string[] { "", "  ", "1 +", "a + (1", "(1))", "1 2", "a #", "\"open", "'ab'", "f(1,", "a[]", "new", "x.", "[ ]" };
            foreach (string text in texts)
            {
                Assert.False(CSharpShellWrapperForClient.IsExpressionValid(text), text);
            }
        }
    }
}
