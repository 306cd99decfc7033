/*
 * Defines CodeDom expression nodes, derived from System.CodeDom's CodeExpression, that carry the
 * parts of an as-conversion, an is-test and a named function call with its arguments, so they can
 * sit in an expression tree next to the standard node types. The as and is nodes hold a left
 * expression and a CodeTypeReferenceExpression. The function node holds a name and an argument
 * array, and its getters guard against null. None of the classes evaluates or emits code.
 */
using System.CodeDom;

namespace Kingdee.BOS.SystemFramework.CSharpShell.CodeDom
{
    #region 表达式
    /// <summary>
    ///as操作符表达式
    /// </summary>
    public class CodeAsTypeExpression : CodeExpression
    {
        /// <summary>
        /// Operand being converted; it stays null when the parameterless constructor is used, and
        /// no getter supplies a default.
        /// </summary>
        private CodeExpression _left;
        /// <summary>
        /// Target type, held as a CodeTypeReferenceExpression rather than a bare CodeTypeReference.
        /// </summary>
        private CodeTypeReferenceExpression _typeRefExpr;

        /// <summary>
        /// Leaves both parts null so a caller can fill them later through the properties.
        /// </summary>
        public CodeAsTypeExpression()
        {
        }
        /// <summary>
        /// as操作符表达式
        /// </summary>
        /// <param name="left"></param>
        /// <param name="typeRefExpr"></param>
        public CodeAsTypeExpression(CodeExpression left, CodeTypeReferenceExpression typeRefExpr)
        {
            // Both arguments are stored as given; null is accepted without a check.
            this._left = left;
            this._typeRefExpr = typeRefExpr;
        }
        /// <summary>
        /// 左边表达式
        /// </summary>
        public CodeExpression Left
        {
            get
            {
                return _left;
            }
            set
            {
                _left = value;
            }
        }
        /// <summary>
        /// 将要转换的类型
        /// </summary>
        public CodeTypeReferenceExpression TypeReference
        {
            get
            {
                return _typeRefExpr;
            }
            set
            {
                _typeRefExpr = value;
            }
        }
    }
    //is操作符表达式
    public class CodeIsTypeExpression : CodeExpression
    {
        /// <summary>
        /// Operand whose type is tested; like the as node, it has no null default.
        /// </summary>
        private CodeExpression _left;
        private CodeTypeReferenceExpression _typeRefExpr;

        public CodeIsTypeExpression()
        {
        }
        /// <summary>
        /// is操作符表达式
        /// </summary>
        /// <param name="left"></param>
        /// <param name="typeRefExpr"></param>
        public CodeIsTypeExpression(CodeExpression left, CodeTypeReferenceExpression typeRefExpr)
        {
            this._left = left;
            this._typeRefExpr = typeRefExpr;
        }
        /// <summary>
        /// 左边表达式
        /// </summary>
        public CodeExpression Left
        {
            get
            {
                return _left;
            }
            set
            {
                _left = value;
            }
        }
        /// <summary>
        /// 将要判断的类型
        /// </summary>
        public CodeTypeReferenceExpression TypeReference
        {
            get
            {
                return _typeRefExpr;
            }
            set
            {
                _typeRefExpr = value;
            }
        }
    }
    //位移操作符表达式
    public class CodeShiftExpression
    {
        public CodeShiftExpression()
        {
        }
    }
    //特殊函数
    public class CodeSpecialFunctionExpression : CodeExpression
    {
        private string _functionName;
        private CodeExpression[] _params;
        /// <summary>
        /// Stores the name and the array reference as given, so the array is not copied and later
        /// changes to the caller's array show through Parameters.
        /// </summary>
        public CodeSpecialFunctionExpression(string funcName, CodeExpression[] prams)
        {
            this._functionName = funcName;
            this._params = prams;
        }
        /// <summary>
        /// 函数的参数
        /// </summary>
        public CodeExpression[] Parameters
        {
            get
            {
                // A null array is replaced once by an empty array and kept, so this getter never
                // returns null and later reads return that same instance.
                if (_params == null)
                {
                    _params = new CodeExpression[0];
                }
                return _params;
            }
            set
            {
                _params = value;
            }
        }
        /// <summary>
        /// 函数名
        /// </summary>
        public string FunctionName
        {
            get
            {
                // Unlike Parameters, a null name is not stored back: each read returns
                // string.Empty while the field stays null.
                if (_functionName == null)
                {
                    return string.Empty;
                }
                return _functionName;
            }
            set
            {
                _functionName = value;
            }
        }
    }
    #endregion
}
