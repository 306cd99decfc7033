/*
 * Turns C# expression text into results through three static entry points: evaluate it against a
 * parameter table, check whether it parses, or split it into tokens. Evaluation parses the text
 * into a CodeDom expression and hands that tree and the table to an interpreting engine. Each call
 * builds its own parser and engine, so no state is shared between calls. A serializable exception
 * type can carry the expression text alongside its message.
 */
using System;
using System.Runtime.Serialization;
using System.Collections;
using System.CodeDom;

namespace Kingdee.BOS.SystemFramework.CSharpShell
{
    /// <summary>
    /// 程序集定义：Kingdee.BOS.SystemFramework.CSharpShell
    /// 命名空间：Kingdee.BOS.SystemFramework.CSharpShell
    /// 类型名称：CSharpShellException
    /// 类型说明：CSharpShell异常类
    /// </summary>
    [Serializable]
    public class CSharpShellException : System.ApplicationException
    {
        /// <summary>
        /// Stays null unless Expression is set, since no constructor assigns it.
        /// </summary>
        private string _expr = null;

        public CSharpShellException()
        {
        }
        public CSharpShellException(string message) :
            base(message)
        {
        }
        public CSharpShellException(string message, System.Exception innerException) :
            base(message, innerException)
        {
        }
        /// <summary>
        /// Serialization constructor; it only passes the stored data to the base type.
        /// </summary>
        protected CSharpShellException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
        }

        public string Expression
        {
            get
            {
                return this._expr;
            }
            set
            {
                this._expr = value;
            }
        }
    }
    
    /// <summary>
    /// 程序集定义：Kingdee.BOS.SystemFramework.CSharpShell
    /// 命名空间：Kingdee.BOS.SystemFramework.CSharpShell
    /// 类型名称：CSharpShellWrapperForClient
    /// 类型说明：CSharpShell客户端包装类
    /// </summary>
    public class CSharpShellWrapperForClient
    {
        public CSharpShellWrapperForClient()
        { }

        /// <summary>
        /// Exceptions from Parse or Eval are not caught here and reach the caller. The parameter
        /// table goes to Eval unchanged.
        /// </summary>
        public static object ExecuteExpression(string expression, Hashtable parameter)
        {
            CSharpCodeExpressionParser parser = new CSharpCodeExpressionParser();
            CodeExpression codeExpression = parser.Parse(expression);
            InterpreteExecuteEngine e = new InterpreteExecuteEngine();
            return e.Eval(codeExpression, parameter);
        }

        public static bool IsExpressionValid(string expression)
        {
            bool result = true;

            try
            {
                CSharpCodeExpressionParser parser = new CSharpCodeExpressionParser();
                parser.Parse(expression);
            }
            catch
            {
                // Any exception from parsing, including one caused by null input, is reported as
                // invalid rather than rethrown. The parsed result is not kept because only
                // success matters here.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Uses a fresh parser for each call and returns its token array for the text without
        /// evaluating anything.
        /// </summary>
        public static Token[] GetTokenOfExpression(string expression)
        {
            CSharpCodeExpressionParser parser = new CSharpCodeExpressionParser();
            return parser.GetTokenArray(expression);
        }
    }
}
