/*
 * Evaluates CodeDom expression trees directly, walking each node and using reflection rather than
 * compiling anything. Eval picks a helper by node type: arithmetic and comparison, assignment,
 * property and indexer reads, method calls, object and array creation, type tests, and named
 * special functions. Variables live in a caller-supplied Hashtable, and assignments write back
 * into it. Type names resolve through GetTypeByName, which uses TypeLoader, ImportNameSpaces and
 * assemblies registered by the three-argument Eval, so set those before evaluating. Special
 * functions go first to EvalSpecialFunctionEvent handlers, then to the nested FunctionUtils
 * helpers, which run condition strings through a shared engine per element.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Reflection;

using Kingdee.BOS.SystemFramework.CSharpShell.CodeDom;

using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using System.Text;

namespace Kingdee.BOS.SystemFramework.CSharpShell
{
	/// <summary>
	/// Summary description for ExecuteEngine.
	/// </summary>
	public class InterpreteExecuteEngine : Component, IExecuteEngine
	{
		/// <summary>
		/// The type loader and imported namespaces start as null; GetTypeByName checks both for
		/// null and skips those lookup steps, so a bare engine still resolves runtime and
		/// loaded-assembly types.
		/// </summary>
		public InterpreteExecuteEngine()
		{
		}
		
		///<Method name="Eval">
		///<summary>
		/// Eval
		///</summary>
		///<param name="expr">expression</param>
		///<returns></returns>
		///</Method>
		public object Eval(CodeExpression expr)
		{
			// A fresh empty context means any variable reference inside expr throws "variant not
			// found.", and any assignment made during this call is lost once it returns.
			return Eval(expr,new Hashtable());
		}
		
		///<Method name="Eval">
		///<summary>
		/// Eval
		///</summary>
		///<param name="expr">expression</param>
		///<param name="context">变量上下文</param>
		///<returns></returns>
		///</Method>
		public object Eval(CodeExpression expr,Hashtable context)
		{
			if(expr is CodeArgumentReferenceExpression)
			{
				// 代码参数引用表达式
				throw new Exception("TODO");
			}
			else if(expr is CodeArrayCreateExpression)
			{
				// 代码数组创建表达式
				return ArrayCreate((CodeArrayCreateExpression)expr,context);
			}
			else if(expr is CodeArrayIndexerExpression)
			{
				// 代码数组索引器表达式
				throw new Exception("TODO");
			}
			else if (expr is CodeBaseReferenceExpression)
			{
				// 代码基引用
				throw new Exception("TODO");
			}
			else if(expr is CodeBinaryOperatorExpression)
			{
				// 代码二元运算表示式
				return EvalBinaryOperatorExpression((CodeBinaryOperatorExpression)expr,context);
			}
			else if(expr is CodeCastExpression)
			{
				// 强制类型转换
				throw new Exception("TODO");
			}
			else if(expr is CodeDelegateCreateExpression)
			{
				// 代码委托创建
				throw new Exception("TODO");
			}
			else if (expr is CodeDelegateInvokeExpression)
			{
				// 代码委托调用
				throw new Exception("TODO");
			}
			else if (expr is CodeDirectionExpression)
			{
				// 代码定向表达式
				throw new Exception("TODO");
			}
			else if (expr is CodeEventReferenceExpression)
			{
				// 代码事件引用表达式
				throw new Exception("TODO");
			}
			else if (expr is CodeFieldReferenceExpression)
			{
				// 代码字段引用表达式
				throw new Exception("TODO");
			}
			else if (expr is CodeIndexerExpression)
			{
				// 索引器表达式
				return IndexerGet((CodeIndexerExpression)expr,context);
			}
			else if(expr is CodeMethodInvokeExpression)
			{
				// 代码方法调用表达式
				return MethodInvoke((CodeMethodInvokeExpression)expr,context);
			}
			else if(expr is CodeMethodReferenceExpression)
			{
				// 代码方法引用表达式
				throw new Exception("TODO");
			}
			else if(expr is CodeObjectCreateExpression)
			{
				// 代码对象创建表达式
				return ObjectCreate((CodeObjectCreateExpression)expr,context);
			}
			else if(expr is CodeParameterDeclarationExpression)
			{
				// 参数声明表达式
				throw new Exception("TODO");
			}
			else if (expr is CodePrimitiveExpression)
			{
				// 代码原语表示
				return ((CodePrimitiveExpression)expr).Value;
			}
			else if (expr is CodePropertyReferenceExpression)
			{
				// 代码属性引用表达式
				return PropertyReferenceGet((CodePropertyReferenceExpression)expr,context);
			}
			else if (expr is CodePropertySetValueReferenceExpression)
			{
				// 属性SET值引用表达式
				throw new Exception("TODO");
			}
			else if (expr is CodeSnippetExpression)
			{
				// 代码代码段表达式
				throw new Exception("TODO");
			}
			else if (expr is CodeThisReferenceExpression)
			{
				// 当前引用表达式
				throw new Exception("TODO");
			}
			else if (expr is CodeTypeOfExpression)
			{
				// 代码类型辨别表达式
				CodeTypeOfExpression objExpr = (CodeTypeOfExpression)expr;
				// Only the BaseType name is looked up. A name that resolves nowhere makes typeof
				// yield null rather than throwing.
				string typeName = objExpr.Type.BaseType;
				return GetTypeByName(typeName);
			}
			else if(expr is CodeTypeReferenceExpression)
			{
				// 代码类型引用表达式
				return GetReferenceType((CodeTypeReferenceExpression)expr,context);
			}
			else if (expr is CodeVariableReferenceExpression)
			{
				// 代码变量引用表达式
				return EvalVariableReferenceExpression((CodeVariableReferenceExpression)expr,context);
			}
			else if (expr is CodeAsTypeExpression)
			{
				// CodeReference as typeExpr
				CodeAsTypeExpression codeAsExpr = (CodeAsTypeExpression)expr;
				// For 'as', the target type is resolved first. When it resolves, the left value is
				// returned only if it is an instance of that type, and IsInstanceOfType(null) is
				// false. When it does not resolve, the left value's full runtime type name must
				// equal the written name exactly, so a non-null left value is required.
				CodeTypeReferenceExpression trExpr = codeAsExpr.TypeReference;
				object typeObj = Eval(trExpr,context);
				if(typeObj != null)
				{
					Type objType = (Type)typeObj;
					object leftObj = Eval(codeAsExpr.Left,context);
					if (objType.IsInstanceOfType(leftObj))
						return leftObj;
				}
				else
				{
					object leftObj = Eval(codeAsExpr.Left,context);
					if(leftObj.GetType().FullName == trExpr.Type.BaseType)
						return leftObj;
				}
				// Any failed match gives null, as a C# 'as' expression does.
				return null;
			}
			else if(expr is CodeIsTypeExpression) 
			{
				// CodeReference is typeExpr
				CodeIsTypeExpression codeAsExpr = (CodeIsTypeExpression)expr;
				// 'is' follows the same two paths as 'as' but returns the bool. With an unresolved
				// type the test is an exact FullName string match, so a base-class or interface
				// name written there yields false.
				CodeTypeReferenceExpression trExpr = codeAsExpr.TypeReference;
				object typeObj = Eval(trExpr,context);
				if(typeObj != null)
				{
					Type objType = (Type)typeObj;
					object leftObj = Eval(codeAsExpr.Left,context);
					return objType.IsInstanceOfType(leftObj);
				}
				else
				{
					object leftObj = Eval(codeAsExpr.Left,context);
					return leftObj.GetType().FullName == trExpr.Type.BaseType;
				}
			}
			else if (expr is CodeSpecialFunctionExpression)
			{
				//特殊函数
				return EvalSpecialFunction((CodeSpecialFunctionExpression)expr,context);
			}
			// Reached only by node types that none of the branches above match.
			throw new Exception("TODO");
		}
		
		///<Method name="GetReferenceType">
		///<summary>
		/// GetReferenceType
		///</summary>
		///<param name="expr">类型引用</param>
		///<param name="context">变量上下文</param>
		///<returns></returns>
		///</Method>
		public Type GetReferenceType(CodeTypeReferenceExpression expr,Hashtable context)
		{
			// Only the base type name is resolved, and the result is null when every lookup step
			// fails. Callers that dereference the result, such as the static branch of
			// MethodInvoke, depend on the name resolving.
			return GetTypeByName(expr.Type.BaseType);
		}
		
		///<Method name="Eval">
		///<summary>
		/// Eval
		///</summary>
		///<param name="express">表达式</param>
		///<param name="context">变量上下文</param>
		///<param name="referencedAssemblies">引用的程序集</param>
		///<returns></returns>
		///</Method>
		public object Eval(CodeExpression express,Hashtable context,StringCollection referencedAssemblies)
		{
			// Each referenced assembly name is recorded once per engine instance. The name goes
			// into _refAssemblies before the load is tried, so a failed load is never retried on
			// later calls with the same name.
			foreach(string assembly in referencedAssemblies)
			{
				if(!_refAssemblies.Contains(assembly))
				{
					_refAssemblies.Add(assembly);
					// 与编译时一样，先找给定的路径，再找运行时目录；只加载一次
					try
					{
						// A path that exists on disk is loaded as given; otherwise the name is
						// taken as a file in the runtime directory, e.g. "System.Data.dll" is
						// looked for beside the framework assemblies. Only IOException and its
						// subclasses (file not found, file load) are swallowed; other load errors
						// propagate to the caller.
						_loadedRefAssemblies.Add(Assembly.LoadFrom(File.Exists(assembly)? assembly:
							Path.Combine(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory(), assembly)));
					}
					catch(IOException)
					{
						// 加载不了的程序集不参与查找
					}
				}
			}
			// Loaded assemblies stay in _loadedRefAssemblies for the whole life of the engine, and
			// the final step of GetTypeByName searches them, together with ImportNameSpaces.
			return Eval(express,context);
		}
		
		///<Method name="ArrayCreate">
		///<summary>
		/// ArrayCreate
		///</summary>
		///<param name="expr">CodeArrayCreateExpression</param>
		///<param name="context">变量上下文</param>
		///<returns></returns>
		///</Method>
		public Array ArrayCreate(CodeArrayCreateExpression expr,Hashtable context)
		{
			// The element type comes from CreateType.BaseType. An unresolvable name throws before
			// the size expression is evaluated, so no side effects of that expression happen.
			string typeName = expr.CreateType.BaseType;
			Type type = GetTypeByName(typeName);
			if(type == null) throw new Exception("invalid type name. " + typeName);
			
			// The size must evaluate to a boxed int. The unboxing cast throws InvalidCastException
			// for long or short values, e.g. a size written as 3L.
			object sizeObj = Eval(expr.SizeExpression,context);
			return Array.CreateInstance(type,(int)sizeObj);
		}
		
		///<Method name="ObjectCreate">
		///<summary>
		///核心：对象创建这里
		/// ObjectCreate
		///</summary>
		///<param name="expr">CodeObjectCreateExpression</param>
		/// <param name="context">变量上下文</param>
		///<returns></returns>
		///</Method>
		public object ObjectCreate(CodeObjectCreateExpression expr,Hashtable context)
		{
			// Arguments are evaluated left to right before the type check. Side effects such as
			// assignments into context therefore happen even when the type name turns out to be
			// invalid.
			string typeName = expr.CreateType.BaseType;
			Type type = GetTypeByName(typeName);

			object[] pramArray = new object[expr.Parameters.Count];
			Type[] paramTypes = new Type[expr.Parameters.Count];
			int index = 0;
			foreach(CodeExpression paramExpr in expr.Parameters)
			{
				object paramValue = Eval(paramExpr,context);
				pramArray[index] = paramValue;
				paramTypes[index] = paramValue == null? typeof(object): paramValue.GetType();
				++index;
			}
			 
			if(type == null) 
			{
				throw new Exception("invalid type name. " + typeName);
			}

			// Activator.CreateInstance picks the constructor by binding the runtime argument
			// values. It throws MissingMethodException when no public constructor accepts them,
			// e.g. three values passed to a type whose constructors take two.
			return Activator.CreateInstance(type,pramArray);
		}
		
		///<Method name="IndexerGet">
		///<summary>
		/// IndexerGet
		///</summary>
		///<param name="expr">CodeIndexerExpression</param>
		/// <param name="context">变量上下文</param>
		///<returns></returns>
		///</Method>
		internal object IndexerGet(CodeIndexerExpression expr,Hashtable context)
		{
			// The target is evaluated before the indices. A null target fails at the GetType call
			// below with NullReferenceException.
			object refObject = Eval(expr.TargetObject,context);
			
			//索引参数赋值
			object[] pramArray = new object[expr.Indices.Count];
			Type[] paramTypes = new Type[expr.Indices.Count];
			int index = 0;
			foreach(CodeExpression paramExpr in expr.Indices)
			{
				// 参数值
				object paramValue = Eval(paramExpr,context);
				// 参数值赋值
				pramArray[index] = paramValue;
				// 参数类型赋值
				paramTypes[index] = paramValue == null? typeof(object): paramValue.GetType();
				++index;
			}
			// 获取引用对象类型
			Type type = refObject.GetType();
			
			// 数组按整型索引取值
			if(refObject is Array)
			{
				// Arrays need every index to be a boxed int. A multi-dimensional array takes one
				// index per rank, e.g. arr[1, 2] reads GetValue(new int[]{1, 2}), and an index out
				// of range throws IndexOutOfRangeException.
				int[] arrayIndices = new int[pramArray.Length];
				for(int i = 0; i < arrayIndices.Length; i ++)
				{
					//int值
					arrayIndices[i] = (int)pramArray[i];
				}
				return ((Array)refObject).GetValue(arrayIndices);
			}
			
			// 找到非列表类型索引属性
			PropertyInfo pInfo = type.GetProperty("Item",paramTypes);
			if(pInfo == null)
			{
				throw new Exception("property not found!");
			}

			// 获取索引属性的值
			return pInfo.GetValue(refObject,pramArray);
		}
		
		///<Method name="PropertyReferenceGet">
		///<summary>
		/// PropertyReferenceGet
		///</summary>
		///<param name="expr">CodePropertyReferenceExpression</param>
		///<param name="context">变量上下文</param>
		///<returns></returns>
		///</Method>
		internal object PropertyReferenceGet(CodePropertyReferenceExpression expr,Hashtable context)
		{
			// The whole dotted expression is first rendered as text and tried as a type name. This
			// way System.DateTime, parsed as nested property references, returns the Type itself.
			// If ExprToString cannot render a node, exp becomes empty, GetTypeByName returns null
			// for it, and evaluation continues as a normal property read.
			string exp = null;
			try
			{
				exp = InterpreteExecuteEngine.ExprToString(expr);
			}
			catch{exp="";}

			Type type;
	 
			if( (type = GetTypeByName(exp))!=null)
			{
				return type;
			}

			//目标对象
			CodeExpression refObject = expr.TargetObject;
			// 属性名
			string propertyName = expr.PropertyName;
			 
			// The target is evaluated before its kind is tested. A CodeTypeReferenceExpression
			// target yields a Type here, through GetReferenceType.
			object obj = Eval(refObject,context);
			
			// 静态属性
			if(expr.TargetObject is CodeTypeReferenceExpression)
			{
				// 类型反射引用
				Type t = (Type)obj;
				PropertyInfo pInfo = t.GetProperty(propertyName);
				if(pInfo != null)
					return pInfo.GetValue(null,null);
				FieldInfo fInfo = t.GetField(propertyName);
				if(fInfo == null)
					throw new Exception("property not found!");
				return fInfo.GetValue(null);
			}
			// Instance access looks up the property on the runtime type of the target value and
			// reads it with an empty index array. Fields are not tried on this path, and a null
			// target throws at GetType.
			Type typeObj = obj.GetType();
			PropertyInfo pInfoObj =typeObj.GetProperty(propertyName);
			if(pInfoObj == null)
			{
				throw new Exception("property not found!");
			}
			return pInfoObj.GetValue(obj,new object[0]);
		}
		
		///<Method name="MethodInvoke">
		///<summary>
		/// MethodInvoke
		///</summary>
		///<param name="expr">CodeMethodInvokeExpression</param>
		///<param name="context">变量上下文</param>
		///<returns></returns>
		///</Method>
		internal object MethodInvoke(CodeMethodInvokeExpression expr,Hashtable context)
		{
			// 参数
			object[] pramArray = new object[expr.Parameters.Count];
			Type[] paramTypes = new Type[expr.Parameters.Count];
			int index = 0;
			foreach(CodeExpression paramExpr in expr.Parameters)
			{
				object paramValue = Eval(paramExpr,context);
				pramArray[index] = paramValue;
				paramTypes[index] = paramValue == null? typeof(object): paramValue.GetType();
				++index;
			}
			// 方法
			CodeMethodReferenceExpression methodExpr = expr.Method;
			// 被调用对象
			CodeExpression target = methodExpr.TargetObject;
			// A plain variable target is read straight from context instead of through Eval, with
			// the same "variant not found." error for a missing name. A stored null fails at
			// GetType.
			if (target is CodeVariableReferenceExpression)
			{
				// 指定对象方法调用
				string objName = ((CodeVariableReferenceExpression)target).VariableName;
				object refObj;
				if(context.Contains(objName))
				{
					refObj = context[objName];
				}
				else
					throw new Exception("variant not found.");
				Type type = refObj.GetType();
				// 找到方法
				MethodInfo method = type.GetMethod(methodExpr.MethodName,paramTypes);
				if(method == null) 
				{
					throw new CSharpShellException("method is null");
				}
				// 调用方法
				return method.Invoke(refObj,pramArray);
			}
			else if(target is CodeTypeReferenceExpression)
			{
				// 反射方法调用
				CodeTypeReferenceExpression typeExpr = (CodeTypeReferenceExpression) target;
				// 类型
				Type type = GetTypeByName(typeExpr.Type.BaseType);
				
				// 方法
				MethodInfo method = type.GetMethod(methodExpr.MethodName,paramTypes);
				
				if(method == null) 
				{
					throw new CSharpShellException("method is null");
				}
				// Invoking with a null target needs the chosen method to be static. An instance
				// method found here makes Invoke throw TargetException.
				return method.Invoke(null,pramArray);
			}
			else
			{
				// Any other target, such as a property chain, a method result or typeof, is
				// evaluated first. A Type result is treated as the class whose static method is
				// called, e.g. System.Math.Max(1, 2) reaches here with the target resolved to
				// typeof(Math) by PropertyReferenceGet.
				object result = Eval(target,context);
				Type refType;
				if (result is Type)
				{//静态方法
					refType = (Type)result;
				}
				else
				{
					refType = result.GetType();
				}
				MethodInfo method = refType.GetMethod(methodExpr.MethodName,paramTypes);
				if(method == null) 
				{
					throw new CSharpShellException("method is null");
				}
				// For static methods the target passed to Invoke is ignored, so passing the Type
				// object there does no harm. For instance methods the evaluated value is the
				// receiver.
				return method.Invoke(result,pramArray);
			}
		}
		
		///<Method name="EvalVariableReferenceExpression">
		///<summary>
		/// EvalVariableReferenceExpression
		///</summary>
		///<param name="expr">CodeVariableReferenceExpression</param>
		///<param name="context">变量上下文</param>
		///<returns></returns>
		///</Method>
		internal object EvalVariableReferenceExpression(CodeVariableReferenceExpression expr,Hashtable context)
		{
			// Contains is checked rather than testing for null, so a variable stored with a null
			// value returns null instead of throwing.
			string varname = expr.VariableName;
			if(context.Contains(varname)) return context[varname];
			throw new Exception("variant not found.");
		}
		
		///<Method name="EvalBinaryOperatorExpression">
		///<summary>
		/// EvalBinaryOperatorExpression
		///</summary>
		///<param name="expr">CodeBinaryOperatorExpression</param>
		///<param name="context">变量上下文</param>
		///<returns></returns>
		///</Method>
		internal object EvalBinaryOperatorExpression(CodeBinaryOperatorExpression expr,Hashtable context)
		{
			// For && and || the left side is evaluated first and may decide the result alone. For
			// every other operator the right side is evaluated before the left.
			CodeBinaryOperatorType opType = expr.Operator;
			
			// 逻辑与/或先求左值，左值已定结果时不求右值
			bool isLogical = opType == CodeBinaryOperatorType.BooleanAnd || opType == CodeBinaryOperatorType.BooleanOr;
			object leftValue = isLogical? Eval(expr.Left,context): null;
			// The left value is compared with "is this Or": a true left ends an Or and a false
			// left ends an And. For example, a && b with a false returns false without evaluating
			// b. Convert.ToBoolean turns null into false.
			if(isLogical && Convert.ToBoolean(leftValue) == (opType == CodeBinaryOperatorType.BooleanOr))
			{
				return Convert.ToBoolean(leftValue);
			}
			
			// Because the right side goes first, its side effects happen before the left is read.
			// In x + (x = 5) with x = 1, the right sets x to 5 and returns 5, then the left reads
			// 5, giving 10.
			object rightValue = Eval(expr.Right,context);
			
			// 赋值
			if (opType == CodeBinaryOperatorType.Assign)
			{
				// Assignment never evaluates the left side as a value. Assign writes to a
				// variable, property or field and returns the assigned value, so a = b = 3 sets
				// both to 3.
				return Assign(expr.Left,rightValue,context);
			}
			
			// For logical operators the left value from the short-circuit test is reused, so the
			// left side is evaluated only once.
			if(!isLogical) leftValue = Eval(expr.Left,context);			
			
			//类型兼容转换
			if((leftValue is DateTime || rightValue is DateTime) && !(rightValue is TimeSpan))
			{
				leftValue = Convert.ToDateTime(leftValue);
				rightValue = Convert.ToDateTime(rightValue);	
			}
			//string
			else if(leftValue is string || rightValue is string)
			{
				// Null operands stay null in the string branch, so equality against a string still
				// sees a real null rather than an empty string.
				if(leftValue != null) leftValue = leftValue.ToString();
				if(rightValue != null) rightValue = rightValue.ToString();
			}
			//decimal
			else if(leftValue is decimal || rightValue is decimal)
			{
				leftValue = Convert.ToDecimal(leftValue);
				rightValue = Convert.ToDecimal(rightValue);	
			}
			//double
			else if(leftValue is double || rightValue is double)
			{
				leftValue = Convert.ToDouble(leftValue);
				rightValue = Convert.ToDouble(rightValue);	
			}
			//float
			else if(leftValue is float || rightValue is float)
			{
				leftValue = Convert.ToSingle(leftValue);
				rightValue = Convert.ToSingle(rightValue);	
			}	
			//long
			else if(leftValue is long || rightValue is long)
			{
				leftValue = Convert.ToInt64(leftValue);
				rightValue = Convert.ToInt64(rightValue);	
			}	
			//int
			else if(leftValue is int || rightValue is int)
			{
				// In the numeric branches Convert turns a null operand into zero, e.g. int 5
				// compared with null becomes 5 against 0.
				leftValue = Convert.ToInt32(leftValue);
				rightValue = Convert.ToInt32(rightValue);	
			}			
			//short
			else if(leftValue is short || rightValue is short)
			{
				leftValue = Convert.ToInt16(leftValue);
				rightValue = Convert.ToInt16(rightValue);	
			}	
			//byte
			else if(leftValue is byte || rightValue is byte)
			{
				leftValue = Convert.ToByte(leftValue);
				rightValue = Convert.ToByte(rightValue);	
			}	
			
			// After coercion both operands normally share one type, so Comparer.Default compares
			// like with like. A number compared with a string has already become two strings and
			// is ordered as text with the current culture, e.g. "10" sorts before "9".
			switch(opType)
			{ 
				case CodeBinaryOperatorType.Add:
					return Add(leftValue,rightValue);
				case CodeBinaryOperatorType.BitwiseAnd:
					return BitwiseAnd(leftValue,rightValue);
				case CodeBinaryOperatorType.BitwiseOr:
					return BitwiseOr(leftValue,rightValue);
				case CodeBinaryOperatorType.BooleanAnd:
					return BooleanAnd(leftValue,rightValue);
				case CodeBinaryOperatorType.BooleanOr:
					return BooleanOr(leftValue,rightValue);
				case CodeBinaryOperatorType.Divide:
					return Divide(leftValue,rightValue);
				case CodeBinaryOperatorType.GreaterThan:
					return Comparer.Default.Compare(leftValue,rightValue) > 0;
				case CodeBinaryOperatorType.GreaterThanOrEqual:
					return Comparer.Default.Compare(leftValue,rightValue) >= 0;
				// Identity and value equality share one implementation, so reference identity is
				// never tested: two distinct string instances with the same text compare equal.
				case CodeBinaryOperatorType.IdentityEquality:
				case CodeBinaryOperatorType.ValueEquality:
					// With a string left and a non-null right, the right is turned into text and
					// checked for the two marker prefixes before a plain comparison.
					if(leftValue is string && rightValue != null)
					{
						string s = rightValue.ToString();
						// With the "@@position@@|" prefix, the text between the first and second
						// '|' is searched for inside the left text, turning equality into
						// containment. For example, left "A;B;C" against "@@position@@|B" is true.
						if(s.StartsWith("@@position@@|"))
						{
							//岗位比较特殊处理
							s = s.Split('|')[1];
							return leftValue.ToString().IndexOf(s)>-1;
						}
						else if (s.StartsWith("@@orgunitbelongto@@|"))
						{
							//组织的包含特殊处理
							try
							{
								// With the "@@orgunitbelongto@@|" prefix, a left value that parses
								// as a Guid is replaced by OrganizationalUnit.GetCode of that id.
								// Any exception from the parse or the lookup is swallowed and the
								// original text is kept.
								Guid id  = new Guid(leftValue.ToString());
								leftValue  = OrganizationalUnit.GetCode(id);
							}
							catch
							{
							}
							s = s.Split('|')[1];

							// Belonging is a prefix test on the code, e.g. code "0102" against
							// "@@orgunitbelongto@@|01" gives true.
							return leftValue.ToString().StartsWith(s);
						}
						// Without a marker the comparison is ordinal and case-sensitive, so "abc"
						// and "ABC" are unequal.
						return String.CompareOrdinal((string)leftValue,s) == 0;
					}
					else if(leftValue is int)
					{
						// After coercion a left int means the right was coerced to int too, so the
						// unboxing cast matches. With a null right that was turned into 0, the
						// expression 0 == null evaluates to true.
						return (int)leftValue == (int)rightValue;
					}
					else if(leftValue is decimal)
					{
						return (decimal)leftValue == (decimal)rightValue;
					}
					else if(leftValue is double)
					{
						return (double)leftValue == (double)rightValue;
					}
					else if(leftValue is float)
					{
						return (float)leftValue == (float)rightValue;
					}
					else
					{	
						// Other left types, such as bool, long, DateTime or null, use
						// object.Equals, which compares boxed value types by value and is true for
						// two nulls.
						return object.Equals(leftValue,rightValue);
					}
				// Inequality mirrors the equality branch case by case and negates each result.
				// CodeDom has no value-inequality operator, so IdentityInequality is the only one
				// handled.
				case CodeBinaryOperatorType.IdentityInequality:
					if(leftValue is string && rightValue != null)
					{
						string s = rightValue.ToString();
						if(s.StartsWith("@@position@@|"))
						{
							//岗位比较特殊处理
							s = s.Split('|')[1];
							// Negated position test: true when the segment after the marker does
							// not occur anywhere in the left text.
							return leftValue.ToString().IndexOf(s)==-1;
						}
						else if (s.StartsWith("@@orgunitbelongto@@|"))
						{
							//组织的包含特殊处理
							try
							{
								Guid id  = new Guid(leftValue.ToString());
								leftValue  = OrganizationalUnit.GetCode(id);
							}
							catch
							{
							}
							s = s.Split('|')[1];

							// Negated belonging test: true when the resolved code does not start
							// with the segment after the marker.
							return !leftValue.ToString().StartsWith(s);
						}
						return !(String.CompareOrdinal((string)leftValue,s) == 0);
					}	
					else if(leftValue is int)
					{
						return !((int)leftValue == (int)rightValue);
					}
					else if(leftValue is decimal)
					{
						return (decimal)leftValue != (decimal)rightValue;
					}
					else if(leftValue is double)
					{
						return !((double)leftValue == (double)rightValue);
					}
					else if(leftValue is float)
					{
						return !((float)leftValue == (float)rightValue);
					}
					else
					{	
						return !object.Equals(leftValue,rightValue);
					}
				// Ordering uses the same Comparer.Default rules as the greater-than cases above.
				case CodeBinaryOperatorType.LessThan:
					return Comparer.Default.Compare(leftValue,rightValue) < 0;
				case CodeBinaryOperatorType.LessThanOrEqual:
					return Comparer.Default.Compare(leftValue,rightValue) <= 0;
				// Arithmetic is passed to the static helpers below, which choose the result type
				// again from the already coerced operands.
				case CodeBinaryOperatorType.Modulus:
					return Modulus(leftValue,rightValue);
				case CodeBinaryOperatorType.Multiply:
					return Multiply(leftValue,rightValue);
				case CodeBinaryOperatorType.Subtract:
					return Subtract(leftValue,rightValue);
				// Every CodeBinaryOperatorType member is handled above or by the earlier Assign
				// return, so this is reached only by a value outside the enum.
				default:
					throw new Exception("TODO");
			}
		}
		
		///<Method name="Add">
		///<summary>
		/// 两个对象做+操作
		/// Add
		///</summary>
		///<param name="leftValue">左值</param>
		///<param name="rightValue">右值</param>
		///<returns></returns>
		///</Method>
		internal static object Add(object leftValue,object rightValue)
		{
			// These rules are checked in a different order from the coercion step: double before
			// float before decimal. The aggregate helpers call Add without any prior coercion, so
			// mixed inputs are settled here, e.g. double 1.5 plus decimal 2m gives double 3.5.
			if(leftValue is string || rightValue is string)
			{
				// From the interpreter both sides are already strings here. From the aggregate
				// helpers, a non-string left with a string right makes the cast throw
				// InvalidCastException.
				return (string)leftValue + rightValue.ToString();
			}
			else if(leftValue is DateTime && rightValue is TimeSpan) 
			{
				// DateTime plus TimeSpan keeps the DateTime type. The coercion step in
				// EvalBinaryOperatorExpression deliberately left this pair unconverted.
				return ((DateTime)leftValue) + (TimeSpan)rightValue;
			}
			else if(leftValue is double || rightValue is double) 
			{
				return Convert.ToDouble(leftValue) + Convert.ToDouble(rightValue);
			}
			else if(leftValue is float || rightValue is float) 
			{
				return Convert.ToSingle(leftValue) + Convert.ToSingle(rightValue);
			}
			else if(leftValue is decimal || rightValue is decimal) 
			{
				return Convert.ToDecimal(leftValue) + Convert.ToDecimal(rightValue);
			}
			else if(leftValue is long || rightValue is long) 
			{
				return Convert.ToInt64(leftValue) + Convert.ToInt64(rightValue);
			}
			else if(leftValue is int || rightValue is int) 
			{
				return Convert.ToInt32(leftValue) + Convert.ToInt32(rightValue);
			}
			else if(leftValue is short || rightValue is short) 
			{
				// C# computes short + short as int, so this branch returns a boxed int. The byte
				// branch below does the same, e.g. byte 200 plus byte 100 gives int 300, not a
				// wrapped byte.
				return Convert.ToInt16(leftValue) + Convert.ToInt16(rightValue);
			}
			else if(leftValue is byte || rightValue is byte) 
			{
				return Convert.ToByte(leftValue) + Convert.ToByte(rightValue);
			}

			// The fallback is a user-defined op_Add found by name on the left operand's type. A
			// null left throws NullReferenceException; a type with no op_Add leaves GetMethod
			// null, so Invoke throws NullReferenceException; several op_Add overloads make
			// GetMethod throw AmbiguousMatchException.
			Type t = leftValue.GetType();

			return t.GetMethod("op_Add").Invoke(null,new object[]{leftValue,rightValue});
		}

		///<Method name="Subtract">
		///<summary>
		/// 两个对象做-操作
		/// Subtract
		///</summary>
		///<param name="leftValue">左值</param>
		///<param name="rightValue">右值</param>
		///<returns></returns>
		///</Method>
		internal static object Subtract(object leftValue,object rightValue)
		{
			// Numeric types are checked in the same order as in Add. DateTime pairs are handled
			// only after all the numeric checks have failed.
			if(leftValue is double || rightValue is double) 
			{
				return Convert.ToDouble(leftValue) - Convert.ToDouble(rightValue);
			}
			else if(leftValue is float || rightValue is float) 
			{
				return Convert.ToSingle(leftValue) - Convert.ToSingle(rightValue);
			}
			else if(leftValue is decimal || rightValue is decimal) 
			{
				return Convert.ToDecimal(leftValue) - Convert.ToDecimal(rightValue);
			}
			else if(leftValue is long || rightValue is long) 
			{
				return Convert.ToInt64(leftValue) - Convert.ToInt64(rightValue);
			}
			else if(leftValue is int || rightValue is int) 
			{
				return Convert.ToInt32(leftValue) - Convert.ToInt32(rightValue);
			}
			else if(leftValue is short || rightValue is short) 
			{
				return Convert.ToInt16(leftValue) - Convert.ToInt16(rightValue);
			}
			else if(leftValue is byte || rightValue is byte) 
			{
				return Convert.ToByte(leftValue) - Convert.ToByte(rightValue);
			}
			else if(leftValue is DateTime || rightValue is DateTime) 
			{
				// DateTime minus TimeSpan gives a DateTime. DateTime minus DateTime gives a
				// TimeSpan, e.g. two values one day apart give a one-day span.
				if(rightValue is System.TimeSpan)
					return Convert.ToDateTime(leftValue) - (TimeSpan)rightValue;
				else
					return Convert.ToDateTime(leftValue) - Convert.ToDateTime(rightValue);
			}

			Type t = leftValue.GetType();

			// Unlike the other arithmetic fallbacks, a missing op_Subtract is reported with its
			// own message rather than a NullReferenceException.
			MethodInfo mInfo = t.GetMethod("op_Subtract");

			if (mInfo == null)
			{
				throw new Exception("can not get operater op_Subtract.");
			}
			
			return mInfo.Invoke(null,new object[]{leftValue,rightValue});
		} 

		///<Method name="Modulus">
		///<summary>
		/// 两个表达式做%操作
		/// Modulus
		///</summary>
		///<param name="leftValue">左值</param>
		///<param name="rightValue">右值</param>
		///<returns></returns>
		///</Method>
		internal static object Modulus(object leftValue,object rightValue)
		{
			// Remainder follows C# rules for each type: the sign follows the dividend, e.g. -7 % 3
			// is -1. An integer zero divisor throws DivideByZeroException, while a double zero
			// divisor gives NaN.
			if(leftValue is double || rightValue is double) 
			{
				return Convert.ToDouble(leftValue) % Convert.ToDouble(rightValue);
			}
			else if(leftValue is float || rightValue is float) 
			{
				return Convert.ToSingle(leftValue) % Convert.ToSingle(rightValue);
			}
			else if(leftValue is decimal || rightValue is decimal) 
			{
				return Convert.ToDecimal(leftValue) % Convert.ToDecimal(rightValue);
			}
			else if(leftValue is long || rightValue is long) 
			{
				return Convert.ToInt64(leftValue) % Convert.ToInt64(rightValue);
			}
			else if(leftValue is int || rightValue is int) 
			{
				return Convert.ToInt32(leftValue) % Convert.ToInt32(rightValue);
			}
			else if(leftValue is short || rightValue is short) 
			{
				return Convert.ToInt16(leftValue) % Convert.ToInt16(rightValue);
			}
			else if(leftValue is byte || rightValue is byte) 
			{
				return Convert.ToByte(leftValue) % Convert.ToByte(rightValue);
			}

			// Fallback is the left operand's op_Modulus, found by name, with the same null and
			// missing-operator outcomes as in Add.
			Type t = leftValue.GetType();

			return t.GetMethod("op_Modulus").Invoke(null,new object[]{leftValue,rightValue});
		}
		///<Method name="Multiply">
		///<summary>
		/// 两个表达式做*操作
		/// Multiply
		///</summary>
		///<param name="leftValue"></param>
		///<param name="rightValue"></param>
		///<returns></returns>
		///</Method>
		internal static object Multiply(object leftValue,object rightValue)
		{
			// Result types follow C# promotion as in Add: short and byte products come back as
			// int, e.g. byte 20 times byte 20 is int 400.
			if(leftValue is double || rightValue is double) 
			{
				return Convert.ToDouble(leftValue) * Convert.ToDouble(rightValue);
			}
			else if(leftValue is float || rightValue is float) 
			{
				return Convert.ToSingle(leftValue) * Convert.ToSingle(rightValue);
			}
			else if(leftValue is decimal || rightValue is decimal) 
			{
				return Convert.ToDecimal(leftValue) * Convert.ToDecimal(rightValue);
			}
			else if(leftValue is long || rightValue is long) 
			{
				return Convert.ToInt64(leftValue) * Convert.ToInt64(rightValue);
			}
			else if(leftValue is int || rightValue is int) 
			{
				return Convert.ToInt32(leftValue) * Convert.ToInt32(rightValue);
			}
			else if(leftValue is short || rightValue is short) 
			{
				return Convert.ToInt16(leftValue) * Convert.ToInt16(rightValue);
			}
			else if(leftValue is byte || rightValue is byte) 
			{
				return Convert.ToByte(leftValue) * Convert.ToByte(rightValue);
			}

			// Fallback is the left operand's op_Multiply, found by name only.
			Type t = leftValue.GetType();

			return t.GetMethod("op_Multiply").Invoke(null,new object[]{leftValue,rightValue});
		}
		///<Method name="Divide">
		///<summary>
		/// 两个表达式/操作
		/// Divide
		///</summary>
		///<param name="leftValue"></param>
		///<param name="rightValue"></param>
		///<returns></returns>
		///</Method>
		internal static object Divide(object leftValue,object rightValue)
		{
			// Integer branches truncate toward zero, e.g. int 7 / int 2 gives 3, while a double on
			// either side gives 3.5. A zero divisor throws DivideByZeroException for integers and
			// decimal, and gives Infinity or NaN for double and float.
			if(leftValue is double || rightValue is double) 
			{
				return Convert.ToDouble(leftValue) / Convert.ToDouble(rightValue);
			}
			else if(leftValue is float || rightValue is float) 
			{
				return Convert.ToSingle(leftValue) / Convert.ToSingle(rightValue);
			}
			else if(leftValue is decimal || rightValue is decimal) 
			{
				return Convert.ToDecimal(leftValue) / Convert.ToDecimal(rightValue);
			}
			else if(leftValue is long || rightValue is long) 
			{
				return Convert.ToInt64(leftValue) / Convert.ToInt64(rightValue);
			}
			else if(leftValue is int || rightValue is int) 
			{
				return Convert.ToInt32(leftValue) / Convert.ToInt32(rightValue);
			}
			else if(leftValue is short || rightValue is short) 
			{
				return Convert.ToInt16(leftValue) / Convert.ToInt16(rightValue);
			}
			else if(leftValue is byte || rightValue is byte) 
			{
				return Convert.ToByte(leftValue) / Convert.ToByte(rightValue);
			}
			
			// Fallback is the left operand's op_Divide, found by name only.
			Type t = leftValue.GetType();

			return t.GetMethod("op_Divide").Invoke(null,new object[]{leftValue,rightValue});
		}
		///<Method name="BooleanOr">
		///<summary>
		/// 两个表达式做||操作
		/// BooleanOr
		///</summary>
		///<param name="leftValue"></param>
		///<param name="rightValue"></param>
		///<returns></returns>
		///</Method>
		internal static bool BooleanOr(object leftValue,object rightValue)
		{
			// From the interpreter this runs only after a false left, because a true left has
			// already returned. Convert.ToBoolean maps null to false and accepts only "True" or
			// "False" text, ignoring case.
			return Convert.ToBoolean(leftValue) || Convert.ToBoolean(rightValue);
		}
		///<Method name="BooleanAnd">
		///<summary>
		/// 两个表达式做&&操作
		/// BooleanAnd
		///</summary>
		///<param name="leftValue"></param>
		///<param name="rightValue"></param>
		///<returns></returns>
		///</Method>
		internal static bool BooleanAnd(object leftValue,object rightValue)
		{
			// From the interpreter this runs only after a true left, so the result is the truth
			// value of the right operand.
			return Convert.ToBoolean(leftValue) && Convert.ToBoolean(rightValue);
		}
		///<Method name="BitwiseOr">
		///<summary>
		/// 两个表达式做|操作
		/// BitwiseOr
		///</summary>
		///<param name="leftValue"></param>
		///<param name="rightValue"></param>
		///<returns></returns>
		///</Method>
		internal static object BitwiseOr(object leftValue,object rightValue)
		{
			// Widest unsigned and signed types are checked first: ulong, long, uint, int, ushort,
			// byte, then bool. Mixing ulong with a negative long throws OverflowException in
			// ToUInt64. ushort or byte operands come back as int through C# promotion.
			if(leftValue is ulong || rightValue is ulong) 
			{
				return Convert.ToUInt64(leftValue) | Convert.ToUInt64(rightValue);
			}
			else if(leftValue is long || rightValue is long) 
			{
				return Convert.ToInt64(leftValue) | Convert.ToInt64(rightValue);
			}
			else if(leftValue is uint || rightValue is uint) 
			{
				return Convert.ToUInt32(leftValue) | Convert.ToUInt32(rightValue);
			}
			else if(leftValue is int || rightValue is int) 
			{
				return Convert.ToInt32(leftValue) | Convert.ToInt32(rightValue);
			}
			else if(leftValue is ushort || rightValue is ushort) 
			{
				return Convert.ToUInt16(leftValue) | Convert.ToUInt16(rightValue);
			}
			else if(leftValue is byte || rightValue is byte) 
			{
				return Convert.ToByte(leftValue) | Convert.ToByte(rightValue);
			}
			else if(leftValue is bool || rightValue is bool) 
			{
				// bool | bool is a logical OR that has already evaluated both operands.
				return Convert.ToBoolean(leftValue) | Convert.ToBoolean(rightValue);
			}

			throw new Exception("TODO");
		}
		
		///<Method name="BitwiseAnd">
		///<summary>
		/// 两个表达式做&操作
		/// BitwiseAnd
		///</summary>
		///<param name="leftValue"></param>
		///<param name="rightValue"></param>
		///<returns></returns>
		///</Method>
		internal static object BitwiseAnd(object leftValue,object rightValue)
		{
			// Same order as BitwiseOr, with short and sbyte added. bool & bool gives a logical AND
			// of two already evaluated values, unlike && in the interpreter, which can skip the
			// right side.
			if(leftValue is ulong || rightValue is ulong) 
			{
				return Convert.ToUInt64(leftValue) & Convert.ToUInt64(rightValue);
			}
			else if(leftValue is long || rightValue is long) 
			{
				return Convert.ToInt64(leftValue) & Convert.ToInt64(rightValue);
			}
			else if(leftValue is uint || rightValue is uint) 
			{
				return Convert.ToUInt32(leftValue) & Convert.ToUInt32(rightValue);
			}
			else if(leftValue is int || rightValue is int) 
			{
				return Convert.ToInt32(leftValue) & Convert.ToInt32(rightValue);
			}
			else if(leftValue is ushort || rightValue is ushort) 
			{
				return Convert.ToUInt16(leftValue) & Convert.ToUInt16(rightValue);
			}
			else if(leftValue is short || rightValue is short) 
			{
				return Convert.ToInt16(leftValue) & Convert.ToInt16(rightValue);
			}
			else if(leftValue is byte || rightValue is byte) 
			{
				return Convert.ToByte(leftValue) & Convert.ToByte(rightValue);
			}
			else if(leftValue is sbyte || rightValue is sbyte) 
			{
				return Convert.ToSByte(leftValue) & Convert.ToSByte(rightValue);
			}
			else if(leftValue is bool || rightValue is bool) 
			{
				return Convert.ToBoolean(leftValue) & Convert.ToBoolean(rightValue);
			}

			throw new Exception("TODO");
		}
		
		///<Method name="Assign">
		///<summary>
		/// Assign
		///</summary>
		///<param name="leftExpr">赋值左边的表达式</param>
		///<param name="rightValue">右边的值</param>
		///<param name="context">变量上下文</param>
		///<returns></returns>
		///</Method>
		internal object Assign(CodeExpression leftExpr,object rightValue,Hashtable context)
		{
			// 单独变量
			if (leftExpr is CodeVariableReferenceExpression)
			{
				// The indexer set adds or replaces the entry, so assignment also declares new
				// variables. The caller's Hashtable is changed and keeps the value after Eval
				// returns.
				string name = ((CodeVariableReferenceExpression)leftExpr).VariableName;

				//加入或替换context中的变量
				context[name] = rightValue;

				return rightValue;
			}
			// 属性赋值
			if (leftExpr is CodePropertyReferenceExpression)
			{
				// A property target is evaluated to an object first; then a public property of
				// that name is set, and failing that a public field.
				CodePropertyReferenceExpression propExpr = (CodePropertyReferenceExpression) leftExpr;
				
				string propName = propExpr.PropertyName;

				// 根据左边的表达式获得引用对象
				object obj = Eval(propExpr.TargetObject,context);

				// 设置属性
				Type type = obj.GetType();
				
				// 找到属性
				PropertyInfo pi = type.GetProperty(propName);
				
				// The value is passed as evaluated, with no conversion here. Reflection throws
				// ArgumentException when it cannot store the value in the member's type.
				if(pi != null)
					// 设置属性值
					pi.SetValue(obj,rightValue,new object[0]);
				else
				{
					FieldInfo fInfo = type.GetField(propName);
					
					if(fInfo == null) throw new Exception("TODO");
					
					fInfo.SetValue(obj,rightValue);
				}
				
				return rightValue;
			}
			// Other left-hand sides, such as indexers or array elements, are not assignable here
			// and throw.
			throw new Exception("TODO");
		}
		
		/// <summary>
		/// Key for the Component's handler list. Only its identity matters, so the one static key
		/// serves every engine while each engine keeps its own handler list.
		/// </summary>
		private static readonly object OnEvalSpecialFunctionEvent = new object();
		
		///<property name="EvalSpecialFunctionEvent">
		///<summary>
		/// 计算特殊函数事件
		/// EvalSpecialFunctionEventHanlder
		///</summary>
		///<returns></returns>
		///</property>
		public event EvalSpecialFunctionEventHanlder EvalSpecialFunctionEvent
		{
			// Handlers are stored in Component.Events. With several handlers, the combined
			// delegate returns the last handler's bool and out value.
			add { Events.AddHandler(OnEvalSpecialFunctionEvent,value); }
			remove { Events.RemoveHandler(OnEvalSpecialFunctionEvent,value); }
		}
		
		///<Method name="GetTypeByName">
		///<summary>
		///根据类型名获取类型
		/// GetTypeByName
		///</summary>
		///<param name="typeName"></param>
		///<returns></returns>
		///</Method>
		public Type GetTypeByName(string typeName)
		{

			// Null or empty names give null. PropertyReferenceGet relies on this when its
			// expression could not be rendered as text.
			if (typeName == null || typeName.Length == 0)
			{
				//新4.13解析器报错
				return null;
			}

			Type type = null;
			
			// 指定加载器
			if(_typeLoader != null)
			{
					// The custom loader is asked first. A null answer lets the default lookup
					// steps continue.
					type = _typeLoader.LoadType(typeName);
			}
			
			if(type == null)
			{
				//当前程序集
				type = Type.GetType(typeName);
				// 常用程序集
				if(type == null && !typeName.StartsWith("System."))
				{
					type = Type.GetType("System." + typeName);
				}
				// 所有程序集
				if(type == null)
				{
					// Each loaded assembly is tried in order with the plain name and with a
					// "System." prefix, and the first match wins.
					Assembly[] domainAssemblies = AppDomain.CurrentDomain.GetAssemblies();

					foreach(Assembly a in domainAssemblies)
					{
						type = a.GetType(typeName);
						if(type != null)
						{
							return type;
						}
						type = a.GetType("System." + typeName);
						if(type != null)
						{
							return type;
						}
					}
				}
			}

			// 导入的命名空间及引用的程序集
			if(type == null)
			{
				// Last step. The candidate names are the plain name, then each imported namespace
				// key joined with a dot, e.g. "DataTable" with import "System.Data" also tries
				// "System.Data.DataTable". Hashtable key order is unspecified, so if two imports
				// both contain the name, insertion order does not decide which one wins.
				ArrayList names = new ArrayList();
				names.Add(typeName);
				if(_importNameSpaces != null)
				{
					foreach(string nameSpace in _importNameSpaces.Keys)
					{
						names.Add(nameSpace + "." + typeName);
					}
				}
				// Domain assemblies are searched before the explicitly loaded reference
				// assemblies, and each assembly tries every candidate name before the next
				// assembly is tried.
				ArrayList assemblies = new ArrayList(AppDomain.CurrentDomain.GetAssemblies());
				assemblies.AddRange(_loadedRefAssemblies);
				foreach(Assembly a in assemblies)
				{
					foreach(string name in names)
					{
						type = a.GetType(name);
						if(type != null)
						{
							return type;
						}
					}
				}
			}

			// Null here means no step found the type, and callers decide whether that is an error.
			return type;
		}

		///<Method name="EvalSpecialFunction">
		///<summary>
		/// 计算特殊函数
		///1.聚合函数:
		///
		///  sum(expression) 返回表达式的和
		///
		///  sum(expression: ICollection) 返回集合表达式的和
		///
		///  sum(expression: ICollection, propertyName: String) 返回集合属性的和
		///
		///  sum(expression: ICollection, propertyName: String, conditionExpr: String) 返回符合条件集合属性的和
		///
		///  max(expression) 返回表达式的最大值
		///
		///  max(expression: ICollection)返回集合表达式的最大值
		///
		///  max(expression: ICollection, propertyName: String)返回集合属性的最大值
		///
		///  max(expression: ICollection, propertyName: String, conditionExpr: String)返回符合条件集合属性的最大值
		///
		///  min(expression) 返回表达式的最小值
		///
		///  min(expression: ICollection)返回集合表达式的最小值
		///
		///  min(expression: ICollection, propertyName: String)返回集合属性的最小值
		///
		///  min(expression: ICollection, propertyName: String, conditionExpr: String) 返回符合条件集合属性的最小值
		///
		///  avg(expression) 返回表达式的平均值
		///
		///  avg(expression: ICollection) 返回集合表达式的平均值
		///
		///  avg(expression: ICollection, propertyName: String)返回集合属性的平均值
		///
		///  avg(expression: ICollection, propertyName: String, conditionExpr: String)
		///  返回符合条件集合属性的平均值
		///  count(expression) 返回表达式的数目
		///  count(expression: ICollection)返回集合表达式的数目
		///  count(expression: ICollection,conditionExpr: String)返回符合条件集合表达式的数目
		///
		///2.条件函数:
		///
		///  Iif(conditionExpr:Boolean,leftValue,rightValue) 条件表达式必须返回Boolean值,分别返
		///  回左右值判别
		///
		///3.比较函数:
		///
		///  Contain(expression: String, parten: GString) reture Boolean值
		///
		///  查看expression表达式是否包含parten子串.不区分大小写
		///
		///4.分解函数:
		///
		///  Member(expression: String, separator:String, start: Int32,end:Int32)
		///
		///  return String
		///
		///  根据分隔符分解expression字符创,分隔字符创seperator不能为空且只能为字符
		///
		///  根据start:Int32, end:Int32返回前start到前end的结果.根据返回结果中各子字符串的先后顺
		///  序开始start或小于0或start的值大于字符个数都为不合法,返回问号,当end小于start时将返回
		///  问号
		///</summary>
		/// <param name="expr"></param>
		///<param name="context"></param>
		///<returns></returns>
		///</Method>
		private object EvalSpecialFunction(CodeSpecialFunctionExpression expr,Hashtable context)
		{
			// The handler list is read once, before anything else. Iif is built in and never
			// reaches handlers, and the name is matched case-insensitively.
			EvalSpecialFunctionEventHanlder handler = Events[OnEvalSpecialFunctionEvent] as EvalSpecialFunctionEventHanlder;
			if (expr.FunctionName.ToLower() == "iif")
			{
				// 内置的iif
				if (expr.Parameters.Length != 3)
				{
					throw new Exception("ERROR");
				}
				// Only the chosen branch is evaluated. With x = 0, iif(x != 0, 10 / x, 0) returns
				// 0 without dividing, and a condition that is not a real bool, such as 1 or
				// "true", throws "ERROR".
				object condition = Eval(expr.Parameters[0],context);
				if (condition != null && condition is bool)
				{
					if ((bool)condition)
					{
						return Eval(expr.Parameters[1],context);
					}
					return Eval(expr.Parameters[2],context);
				}
				throw new Exception("ERROR");
			}
			// 参数
			object[] paras = new object[expr.Parameters.Length];
			
			// 索引
			int index = 0;
			
			// 对参数逐一进行求值
			foreach(CodeExpression paramExp in expr.Parameters)
			{
				// 对参数值赋值
				paras[index] =  Eval(paramExp,context);
				// Apart from iif, all arguments are evaluated eagerly, left to right, before any
				// function runs.
				index ++;
			}

			// 聚合函数
			object result;
			// A handler that returns true supplies the result, which can override a built-in name
			// such as "sum". If it returns false, FunctionUtils is used, and there an unknown name
			// throws.
			if (handler != null && handler(expr.FunctionName, paras, out result))
			{
				return result;
			}
			return FunctionUtils.EvalSpecialFunction(expr.FunctionName,paras);
		}

		#region 内部类
		/// <summary>
		/// Static helpers for the built-in functions. A condition string is prefixed with "item.",
		/// parsed once, and evaluated per element with a context holding only that element. The
		/// shared engine here has no TypeLoader or imports set, so conditions resolve types only
		/// through the default lookup.
		/// </summary>
		private class FunctionUtils
		{
			/// <summary>
			/// Engine for condition strings. It is separate from the calling engine, is created on
			/// first use and is then reused.
			/// </summary>
			private static InterpreteExecuteEngine _execEngine = null;
			public static InterpreteExecuteEngine ExecuteEngine
			{
				get
				{
					if(_execEngine == null)
					{
						_execEngine = new InterpreteExecuteEngine();
					}
					return _execEngine;
				}
			}

			/// <summary>
			/// Parser for condition strings, created on first use and reused.
			/// </summary>
			private static CSharpCodeExpressionParser _parser = null;
			public static CSharpCodeExpressionParser Parser
			{
				get
				{
					if(_parser == null)
					{
						_parser = new CSharpCodeExpressionParser();
					}
					return _parser;
				}
			}

			///<Method name="EvalSpecialFunction">
			///<summary>
			/// EvalSpecialFunction
			///</summary>
			///<param name="funcName"></param>
			///<param name="pramArray"></param>
			///<returns></returns>
			///</Method>
			public static object EvalSpecialFunction(string funcName,object[] pramArray)
			{
				// Names are lowercased before the switch, so "SUM" and "Sum" both reach Sum.
				funcName = funcName.ToLower();
				switch(funcName)
				{
					case "sum": // 求 和
						return Sum(pramArray);
					case "count": // 计 数
						return Count(pramArray);
					case "max": // 最大值
						return Max(pramArray);
					case "min": // 最小值
						return Min(pramArray);
					case "avg": // 平均值
						return Avg(pramArray);
					// The engine's own EvalSpecialFunction handles iif before evaluating
					// arguments, so calls from there do not reach this case; here all three values
					// are already evaluated.
					case "iif": // 条件表达式
						return IIF(pramArray);
					case "contain":
						return Contain(pramArray);
					case "member":
						return Member(pramArray);
					default:
						throw new Exception("TODO");
				}
			}
			
			///<Method name="Sum">
			///<summary>
			///1.聚合函数:
			///  sum(expression) 返回表达式的和
			/// Sum
			///</summary>
			///<param name="pramArray"></param>
			///<returns></returns>
			///</Method>
			public static object Sum(object[] pramArray)
			{
				// Behaviour depends on the argument count. One non-collection returns the value
				// itself, e.g. sum(5) is 5, and a string counts as one value because it is not an
				// ICollection. One collection sums its elements. Two arguments sum a member of
				// each element. Three arguments sum a member over the elements that match a
				// condition.
				if(pramArray == null || pramArray.Length == 0)
				{
					throw new ArgumentException("pramArray");
				}
				ICollection con = pramArray[0] as ICollection;
				
				if(con == null)
				{
					if(pramArray.Length == 1)
					{
						return pramArray[0];
					}
					else
					{
						throw new Exception("can not aggragate the target object.");
					}
				}
				if(pramArray.Length == 1)// 给当前集合表达式的和
				{
					return Sum(con);
				}
				// A non-string second argument becomes null through 'as', and the later
				// GetProperty(null) throws ArgumentNullException.
				string condition = pramArray[1] as string;
				
				if(con == null)
					throw new Exception ("invalid expression.");

				if(pramArray.Length == 2) // 集合属性的和
				{
					return Sum(con,condition);
				}
				else if(pramArray.Length == 3) // 符合条件集合属性的和
				{
					return Sum(con,condition,(string)pramArray[2]);
				}
				// Four or more arguments are not supported and throw.
				throw new Exception("TODO");
			}
			///<Method name="Sum">
			///<summary>
			///  sum(expression: ICollection) 返回集合表达式的和
			///Sum
			///</summary>
			///<param name="collection"></param>
			///<returns></returns>
			///</Method>
			public static object Sum(ICollection collection)
			{
				// 求和
				object result = null;
				// The first non-null element seeds the running total, so an empty collection gives
				// null and a single element comes back unchanged. Mixed types are settled by Add,
				// e.g. {1, 2.5, 3} gives 1 + 2.5 = double 3.5, then 6.5.
				foreach(object item in collection)
				{
					if(result == null) result = item;
					else
					{//什么类型都可以
						result = InterpreteExecuteEngine.Add(result,item);
					}
				}
				return result;
			}
			///<Method name="Sum">
			///<summary>
			///  sum(expression: ICollection, propertyName: String) 返回集合属性的和
			/// Sum
			///</summary>
			///<param name="collection"></param>
			///<param name="propertyName"></param>
			///<returns></returns>
			///</Method>
			public static object Sum(ICollection collection,string propertyName)
			{
				// 求和
				object result = null;
				// The member is looked up on each element's own runtime type, a property first and
				// then a public field. Mixed element types work as long as each has the member; a
				// null element throws at GetType.
				foreach(object item in collection)
				{
					// 类型
					Type type = item.GetType();
					// 找到属性
					PropertyInfo propInfo = type.GetProperty(propertyName);
					
					if(propInfo != null)
					{
						// 属性值
						object val = propInfo.GetValue(item,new object[0]);
						if(result == null) result = val;
						else
						{
							result = InterpreteExecuteEngine.Add(result,val);
						}
					}
					else
					{
						FieldInfo fInfo = type.GetField(propertyName);
						if(fInfo == null)
							throw new Exception("TODO");
						
						object val = fInfo.GetValue(item);
						if(result == null) result = val;
						else
						{
							result = InterpreteExecuteEngine.Add(result,val);
						}
					}
				}
				return result;
			}
			
			///<Method name="Sum">
			///<summary>
			///  sum(expression: ICollection, propertyName: String, conditionExpr: String) 返回符合条件集合属性的和
			/// Sum
			///</summary>
			///<param name="collection"></param>
			///<param name="propertyName"></param>
			///<param name="conditionExpr"></param>
			///<returns></returns>
			///</Method>
			public static object Sum(ICollection collection,string propertyName,string conditionExpr)
			{
				// 求和
				object result = null;
				// The condition is appended to "item.", so it must begin with a member of the
				// element. For example, sum(list, "Amount", "Qty > 0") parses "item.Qty > 0" once,
				// before the loop.
				string conditionExpr2 = "item." + conditionExpr.Trim();
				CodeExpression conExpr = Parser.Parse(conditionExpr2);
				foreach(object item in collection)
				{
					// 类型
					Type type = item.GetType();
					// 属性
					PropertyInfo propInfo = type.GetProperty(propertyName);
					// Each element gets a fresh context holding only "item", so conditions cannot
					// see the caller's variables. The result must be a boxed bool, or the cast
					// below throws InvalidCastException.
					Hashtable context = new Hashtable();
					context.Add("item",item);
					object val = ExecuteEngine.Eval(conExpr,context);
					if((bool)val)
					{
						if(propInfo != null)
						{
							// 属性值
							object val2 = propInfo.GetValue(item,new object[0]);
							if(result == null) result = val2;
							else
							{
								result = InterpreteExecuteEngine.Add(result,val2);
							}
						}
						else
						{
							FieldInfo fInfo = type.GetField(propertyName);
							if(fInfo == null)
								throw new Exception("TODO");
						
							object val2 = fInfo.GetValue(item);
							if(result == null) result = val2;
							else
							{
								result = InterpreteExecuteEngine.Add(result,val2);
							}
						}
					}
				}
				return result;
			}
			///<Method name="Max">
			///<summary>
			///  max(expression) 返回表达式的最大值
			/// Max
			///</summary>
			///<param name="pramArray"></param>
			///<returns></returns>
			///</Method>
			public static object Max(object[] pramArray)
			{
				// Argument handling matches Sum: one plain value is returned as is, and one, two
				// or three arguments select the collection, member and filtered forms.
				if(pramArray == null || pramArray.Length == 0)
				{
					throw new ArgumentException("pramArray");
				}
				ICollection con = pramArray[0] as ICollection;
				
				if(con == null)
				{
					if(pramArray.Length == 1)
					{
						return pramArray[0];
					}
					else
						throw new Exception("can not aggragate the target object.");
				}
				if(pramArray.Length == 1)
				{
					return Max(con);
				}
				string condition = pramArray[1] as string;
				
				if(con == null)
					throw new Exception ("invalid expression.");

				if(pramArray.Length == 2)
				{
					return Max(con,condition);
				}
				else if(pramArray.Length == 3)
				{
					return Max(con,condition,(string)pramArray[2]);
				}
				throw new Exception("TODO");
			}
			///<Method name="Max">
			///<summary>
			///  max(expression: ICollection)返回集合表达式的最大值
			///Max
			///</summary>
			///<param name="collection"></param>
			///<returns></returns>
			///</Method>
			public static object Max(ICollection collection)
			{
				// 求最大
				object result = null;
				foreach(object item in collection)
				{
					if(result == null) result = item;
					else
					{
						// Comparer.Default uses the element's IComparable, so mixed types throw,
						// e.g. int against double makes Int32.CompareTo throw ArgumentException.
						// Only a strictly greater item replaces the result, so ties keep the
						// earliest one.
						if(Comparer.Default.Compare(item,result) > 0)
							result = item;
					}
				}
				return result;
			}
			///<Method name="Max">
			///<summary>
			///  max(expression: ICollection, propertyName: String)返回集合属性的最大值
			/// Max
			///</summary>
			///<param name="collection"></param>
			///<param name="propertyName"></param>
			///<returns></returns>
			///</Method>
			public static object Max(ICollection collection,string propertyName)
			{
				// 求最大
				object result = null;
				foreach(object item in collection)
				{
					// 类型
					Type type = item.GetType();
					// 属性
					PropertyInfo propInfo = type.GetProperty(propertyName);
					if(propInfo != null)
					{
						// 属性值
						object val = propInfo.GetValue(item,new object[0]);
						if(result == null) result = val;
						else
						{
							// Member values follow the same comparison rule. Leading null values
							// leave result null, so the next value seeds it.
							if(Comparer.Default.Compare(val,result) > 0)
								result = val;
						}
					}
					else
					{
						FieldInfo fInfo = type.GetField(propertyName);
						if(fInfo == null)
							throw new Exception("TODO");
						
						object val = fInfo.GetValue(item);
						if(result == null) result = val;
						else
						{
							if(Comparer.Default.Compare(val,result) > 0)
								result = val;
						}
					}
				}
				return result;
			}
			///<Method name="Max">
			///<summary>
			///  max(expression: ICollection, propertyName: String, conditionExpr: String)返回符合条件集合属性的最大值
			/// Max
			///</summary>
			///<param name="collection"></param>
			///<param name="propertyName"></param>
			///<param name="conditionExpr"></param>
			///<returns></returns>
			///</Method>
			public static object Max(ICollection collection,string propertyName,string conditionExpr)
			{
				// 求最大
				object result = null;

				string conditionExpr2 = "item." + conditionExpr.Trim();
				CodeExpression conExpr = Parser.Parse(conditionExpr2);

				Token[] tks = Parser.GetTokenArray(conditionExpr2);

				foreach(Token tk in tks)
				{
					Console.WriteLine(tk.Name + "\t|\t" + tk.Type);
				}

				foreach(object item in collection)
				{
					// 类型
					Type type = item.GetType();
					// 属性
					PropertyInfo propInfo = type.GetProperty(propertyName);
					Hashtable context = new Hashtable();
					context.Add("item",item);
					object val = ExecuteEngine.Eval(conExpr,context);
					// Only elements whose condition evaluates to true take part in the comparison.
					// An empty match set leaves the result null.
					if((bool)val)
					{
						if(propInfo != null)
						{
							// 属性值
							object val2 = propInfo.GetValue(item,new object[0]);
							if(result == null) result = val2;
							else
							{
								if(Comparer.Default.Compare(val2,result) > 0)
									result = val2;
							}
						}
						else
						{
							FieldInfo fInfo = type.GetField(propertyName);
							if(fInfo == null)
								throw new Exception("TODO");
						
							object val2 = fInfo.GetValue(item);
							if(result == null) result = val2;
							else
							{
								if(Comparer.Default.Compare(val2,result) > 0)
									result = val2;
							}
						}
					}
				}
				return result;
			}
			///<Method name="Min">
			///<summary>
			///  min(expression) 返回表达式的最小值
			/// Min
			///</summary>
			///<param name="pramArray"></param>
			///<returns></returns>
			///</Method>
			public static object Min(object[] pramArray)
			{
				// Argument handling matches Sum and Max, with the same count-based forms.
				if(pramArray == null || pramArray.Length == 0)
				{
					throw new ArgumentException("pramArray");
				}
				ICollection con = pramArray[0] as ICollection;
				
				if(con == null)
				{
					if(pramArray.Length == 1)
					{
						return pramArray[0];
					}
					else
						throw new Exception("can not aggragate the target object.");
				}
				if(pramArray.Length == 1)
				{
					return Min(con);
				}
				string condition = pramArray[1] as string;
				
				if(con == null)
					throw new Exception ("invalid expression.");

				if(pramArray.Length == 2)
				{
					return Min(con,condition);
				}
				else if(pramArray.Length == 3)
				{
					return Min(con,condition,(string)pramArray[2]);
				}
				throw new Exception("TODO");
			}
			///<Method name="Min">
			///<summary>
			///  min(expression: ICollection)返回集合表达式的最小值
			/// Min
			///</summary>
			///<param name="collection"></param>
			///<returns></returns>
			///</Method>
			public static object Min(ICollection collection)
			{
				// 求最小
				object result = null;
				foreach(object item in collection)
				{
					if(result == null) result = item;
					else
					{
						// Only a strictly smaller item replaces the result, so among equal minimum
						// values the earliest one is kept.
						if(Comparer.Default.Compare(item,result) < 0)
							result = item;
					}
				}
				return result;
			}
			///<Method name="Min">
			///<summary>
			///  min(expression: ICollection, propertyName: String)返回集合属性的最小值
			/// Min
			///</summary>
			///<param name="collection"></param>
			///<param name="propertyName"></param>
			///<returns></returns>
			///</Method>
			public static object Min(ICollection collection,string propertyName)
			{
				// 求最小
				object result = null;
				foreach(object item in collection)
				{
					// 类型
					Type type = item.GetType();
					// 属性
					PropertyInfo propInfo = type.GetProperty(propertyName);
					if(propInfo != null)
					{
						// 属性值
						object val = propInfo.GetValue(item,new object[0]);
						if(result == null) result = val;
						else
						{
							// Member values are compared with the same Comparer rules as in Max,
							// with the test reversed.
							if(Comparer.Default.Compare(val,result) < 0)
								result = val;
						}
					}
					else
					{
						FieldInfo fInfo = type.GetField(propertyName);
						if(fInfo == null)
							throw new Exception("TODO");
						
						object val = fInfo.GetValue(item);
						if(result == null) result = val;
						else
						{
							if(Comparer.Default.Compare(val,result) < 0)
								result = val;
						}
					}
				}
				return result;
			}
			///<Method name="Min">
			///<summary>
			///  min(expression: ICollection, propertyName: String, conditionExpr: String) 返回符合条件集合属性的最小值
			/// Min
			///</summary>
			///<param name="collection"></param>
			///<param name="propertyName"></param>
			///<param name="conditionExpr"></param>
			///<returns></returns>
			///</Method>
			public static object Min(ICollection collection,string propertyName,string conditionExpr)
			{
				// 求最小
				object result = null;

				string conditionExpr2 = "item." + conditionExpr.Trim();
				CodeExpression conExpr = Parser.Parse(conditionExpr2);

				Token[] tks = Parser.GetTokenArray(conditionExpr2);

				foreach(Token tk in tks)
				{
					Console.WriteLine(tk.Name + "\t|\t" + tk.Type);
				}

				foreach(object item in collection)
				{
					// 类型
					Type type = item.GetType();
					// 属性
					PropertyInfo propInfo = type.GetProperty(propertyName);
					Hashtable context = new Hashtable();
					context.Add("item",item);
					object val = ExecuteEngine.Eval(conExpr,context);
					// Elements failing the condition are skipped. The condition must yield a boxed
					// bool.
					if((bool)val)
					{
						if(propInfo != null)
						{
							// 属性值
							object val2 = propInfo.GetValue(item,new object[0]);
							if(result == null) result = val2;
							else
							{
								if(Comparer.Default.Compare(val2,result) < 0)
									result = val2;
							}
						}
						else
						{
							FieldInfo fInfo = type.GetField(propertyName);
							if(fInfo == null)
								throw new Exception("TODO");
						
							object val2 = fInfo.GetValue(item);
							if(result == null) result = val2;
							else
							{
								if(Comparer.Default.Compare(val2,result) < 0)
									result = val2;
							}
						}
					}
				}
				return result;
			}
			///<Method name="Avg">
			///<summary>
			///  avg(expression) 返回表达式的平均值
			/// Avg
			///</summary>
			///<param name="pramArray"></param>
			///<returns></returns>
			///</Method>
			public static object Avg(object[] pramArray)
			{
				// Argument handling matches Sum, so avg(5) returns 5 unchanged.
				if(pramArray == null || pramArray.Length == 0)
				{
					throw new ArgumentException("pramArray");
				}
				ICollection con = pramArray[0] as ICollection;
				
				if(con == null)
				{
					if(pramArray.Length == 1)
					{
						return pramArray[0];
					}
					else
						throw new Exception("can not aggragate the target object.");
				}
				if(pramArray.Length == 1)
				{
					return Avg(con);
				}
				string condition = pramArray[1] as string;
				
				if(con == null)
					throw new Exception ("invalid expression.");

				if(pramArray.Length == 2)
				{
					return Avg(con,condition);
				}
				else if(pramArray.Length == 3)
				{
					return Avg(con,condition,(string)pramArray[2]);
				}
				throw new Exception("TODO");
			}
			///<Method name="Avg">
			///<summary>
			///  avg(expression: ICollection) 返回集合表达式的平均值
			/// Avg
			///</summary>
			///<param name="collection"></param>
			///<returns></returns>
			///</Method>
			public static object Avg(ICollection collection)
			{
				// 求平均
				object result = null;
				foreach(object item in collection)
				{
					if(result == null) result = item;
					else
					{
						result = InterpreteExecuteEngine.Add(result,item);
					}
				}
				// An empty collection gives null rather than dividing by zero.
				if(result == null) return null;
				// The divisor is the collection's Count passed as decimal, so integer sums give
				// decimal averages, e.g. {1, 2} sums to int 3 and 3 / 2m is 1.5m. A double sum
				// stays double, because Divide checks double first.
				return InterpreteExecuteEngine.Divide(result,(decimal)collection.Count);
			}
			///<Method name="Avg">
			///<summary>
			///  avg(expression: ICollection, propertyName: String)返回集合属性的平均值
			/// Avg
			///</summary>
			///<param name="collection"></param>
			///<param name="propertyName"></param>
			///<returns></returns>
			///</Method>
			public static object Avg(ICollection collection,string propertyName)
			{
				// 求平均
				object result = null;
				foreach(object item in collection)
				{
					// 类型
					Type type = item.GetType();
					// 属性
					PropertyInfo propInfo = type.GetProperty(propertyName);
					
					if(propInfo != null)
					{
						// 属性值
						object val = propInfo.GetValue(item,new object[0]);
						if(result == null) result = val;
						else
						{
							result = InterpreteExecuteEngine.Add(result,val);
						}
					}
					else
					{
						FieldInfo fInfo = type.GetField(propertyName);
						if(fInfo == null)
							throw new Exception("TODO");
						
						object val = fInfo.GetValue(item);
						if(result == null) result = val;
						else
						{
							result = InterpreteExecuteEngine.Add(result,val);
						}
					}
				}
				if(result == null) return null;
				// The divisor is again the full collection Count, taken as decimal.
				return InterpreteExecuteEngine.Divide(result,(decimal)collection.Count);
			}
			///<Method name="Avg">
			///<summary>
			///  avg(expression: ICollection, propertyName: String, conditionExpr: String) 返回符合条件集合属性的平均值
			/// Avg
			///</summary>
			///<param name="collection"></param>
			///<param name="propertyName"></param>
			///<param name="conditionExpr"></param>
			///<returns></returns>
			///</Method>
			public static object Avg(ICollection collection,string propertyName,string conditionExpr)
			{
				// 条件结果
				int conditionCount = 0;
				
				// 聚合的值
				object result = null;
				// Only matching elements are counted and summed. For example, four items of which
				// two match with amounts 10 and 20 give 30 / 2m = 15m.
				string conditionExpr2 = "item." + conditionExpr.Trim();
				CodeExpression conExpr = Parser.Parse(conditionExpr2);
				foreach(object item in collection)
				{
					// 类型
					Type type = item.GetType();
					// 属性
					PropertyInfo propInfo = type.GetProperty(propertyName);
					Hashtable context = new Hashtable();
					context.Add("item",item);
					// 条件值
					object val = ExecuteEngine.Eval(conExpr,context);
					
					if((bool)val)
					{
						++conditionCount;
						if(propInfo != null)
						{
							// 属性值
							object val2 = propInfo.GetValue(item,new object[0]);
							if(result == null) result = val2;
							else
							{
								result = InterpreteExecuteEngine.Add(result,val2);
							}
						}
						else
						{
							FieldInfo fInfo = type.GetField(propertyName);
							if(fInfo == null)
								throw new Exception("TODO");
						
							object val2 = fInfo.GetValue(item);
							if(result == null) result = val2;
							else
							{
								result = InterpreteExecuteEngine.Add(result,val2);
							}
						}
					}
				}
				// When nothing matches, the result is null, which avoids a zero divisor.
				if(result == null) return null;
				return InterpreteExecuteEngine.Divide(result,(decimal)conditionCount);
			}

			///<Method name="Count">
			///<summary>
			///  count(expression) 返回表达式的数目
			///</summary>
			///<param name="pramArray"></param>
			///<returns></returns>
			///</Method>
			public static object Count(object[] pramArray)
			{
				// Unlike Sum, a single non-collection argument throws instead of being returned. A
				// single collection gives its Count.
				if(pramArray == null || pramArray.Length == 0)
				{
					throw new ArgumentException("pramArray");
				}
				if(pramArray.Length == 1)
				{
					// 集合
					ICollection con = pramArray[0] as ICollection;
					
					if(con != null)
						return con.Count;
					else
					{
						throw new Exception("can not aggragate the target object.");
					}
				}
				if(pramArray.Length == 2)
				{
					// 统计数
					int count = 0;
					// 集合
					ICollection con = pramArray[0] as ICollection;
					if(con == null)
						throw new Exception("can not aggragate the target object.");
					
					// The second argument must be a condition string. Elements count when it
					// evaluates to true, e.g. count(list, "Active == true").
					if(pramArray[1] is string) // 符合条件的数目
					{
						string conditionExpr2 = "item." + ((string)pramArray[1]).Trim();
						CodeExpression conExpr = Parser.Parse(conditionExpr2);
						foreach(object item in con)
						{
							Hashtable  context = new Hashtable();
							context.Add("item",item);
							object val = ExecuteEngine.Eval(conExpr,context);
							if((bool)val)
							{
								++count;
							}
						}
					}
					else
						throw new Exception("can not aggragate the target object.");
					return count;
				}
				// Three or more arguments throw.
				throw new Exception("TODO");
			}

			///<Method name="IIF">
			///<summary>
			///3.IIF(conditionExpr:Boolean,leftValue,rightValue)
			///  条件表达式必须返回Boolean值,分别返回左右值判别
			///  IIF
			///</summary>
			///<param name="pramArray"></param>
			///<returns></returns>
			///</Method>
			public static object IIF(object[] pramArray)
			{
				// The values arrive already evaluated, so both branches have run before the choice
				// is made.
				if(pramArray.Length == 3)
				{
					return IIF(pramArray[0],pramArray[1],pramArray[2]);
				}
				throw new Exception("TODO");
			}
			///<Method name="IIF">
			///<summary>
			///3.IIF(conditionExpr:Boolean,leftValue,rightValue)
			///  条件表达式必须返回Boolean值,分别返回左右值判别
			///  IIF
			///</summary>
			///<param name="condition">条件</param>
			///<param name="leftValue">左值</param>
			///<param name="rightValue">右值</param>
			///<returns></returns>
			///</Method>
			public static object IIF(object condition,object leftValue,object rightValue)
			{
				// Convert.ToBoolean treats non-zero numbers as true, parses "True" or "False"
				// text, and maps null to false.
				if(Convert.ToBoolean(condition))
					return leftValue;
				return rightValue;
			}
			///<Method name="Contain">
			///<summary>
			///3.Contain(expression: String, parten: GString)
			///reture Boolean值
			///查看expression表达式是否包含parten子串.不区分大小写
			///  Contain
			///</summary>
			///<param name="pramArray">两个参数</param>
			///<returns></returns>
			///</Method>
			public static object Contain(object[] pramArray)
			{
				if(pramArray == null||pramArray.Length!=2)
				{
					throw new ArgumentException("pramArray");
				}
				// Both arguments must already be strings; numbers are rejected rather than
				// converted.
				if(!(pramArray[0] is string)||!(pramArray[1] is string))
				{
					throw new Exception("Expression: param must be string!");
				}
				// Both sides are lowercased with the current culture before a culture-sensitive
				// IndexOf. An empty pattern always matches, because IndexOf of "" is 0.
				string expr = pramArray[0].ToString().ToLower();
				string pattern = pramArray[1].ToString().ToLower();
				
				if(expr.IndexOf(pattern)!=-1)
					return true;
				else
					return false;
			}

			///<Method name="Member">
			///<summary>
			///Member(expression: String expr, seperator:String sep, start: Int32 start,end:Int32 end)
			///根据分隔符sep分解字符创expr
			///分隔字符创sep不能为空且只能为字符
			///根据start:Int32 start, end:Int32 end返回前start到前end的结果.根据返回结果中各子字符串
			///的先后顺序开始start值大于字符个数都为不合法,返回问号,当end小于start时将返回问号.
			///start!=0
			/// Member
			///</summary>
			/// <param name="pramArray">四个参数</param>
			///<returns>String</returns>
			///</Method>
			public static object Member(object[] pramArray)
			{
				if(pramArray == null || pramArray.Length !=4)
				{
					throw new ArgumentException("Expression: pramArray");
				}
				// The type checks are exact, so positions must be boxed ints; a long or a string
				// such as "2" is rejected.
				if(!(pramArray[0] is string)||!(pramArray[1] is string)
					||!(pramArray[2] is int)||!(pramArray[3] is int))
				{
					throw new Exception("Expression: invalid parameter.the first and second parameter must be string,the three and fourth parameter must be int.");
					
				}
				string expr = pramArray[0].ToString();
				// The separator becomes a char array. An empty separator gives an empty array, and
				// Split then breaks the text on white space.
				char[] sep = pramArray[1].ToString().ToCharArray();
				int start = (int)pramArray[2];
				int end = (int)pramArray[3];
				
				if(sep.Length > 1)
				{
					throw new Exception("Expression: the length of split string must not larger than 1.");
					
				}
				// Member("a/b/c/d", "/", 2, 3) splits into four parts, and positions 2 to 3 give
				// "b/c".
				string[] array = expr.Split(sep);
				return MemberResult(array,start,end);
			}

			///<Method name="MemberResult">
			///<summary>
			/// MemberResult
			///</summary>
			///<param name="tempAry"></param>
			///<param name="start"></param>
			///<param name="end"></param>
			///<returns></returns>
			///</Method>
			private static object MemberResult(string[] tempAry,int start, int end)
			{
				if(tempAry.Length<1)
				{
					return "";
				}
				// Positions are 1-based and inclusive. Zero, negative, past-the-end or reversed
				// ranges all return an empty string.
				if(start<1||end<1)
				{
					return "";
				}
				else if(start>tempAry.Length||end>tempAry.Length)
				{
					return "";
				}
				else
				{
					if(end<start)
					{
						return "";
					}
					else
					{
						StringBuilder sb = new StringBuilder();
						// Selected parts are always rejoined with "/", whatever the original
						// separator was, e.g. Member("a,b,c", ",", 1, 2) gives "a/b".
						for(int i=start-1;i<end;i++)
						{
							sb.Append(tempAry[i]+"/");
						}
						string temp = sb.ToString();
						if(temp.EndsWith("/"))
						{
							// TrimEnd removes every trailing '/', so empty trailing parts
							// disappear, e.g. "a,," over positions 1 to 3 builds "a///" and
							// returns "a".
							temp = temp.TrimEnd('/');
						}
						return temp;
					}
				}
			}
		}
		#endregion

		public ITypeLoader TypeLoader 
		{
			// GetTypeByName asks this loader first. A null loader skips that step.
			get
			{
				return _typeLoader;
			}
			set
			{
				_typeLoader = value;
			}
		}
		
		///<Field name="_refAssemblies">
		///<summary>
		/// 引用到的程序集
		/// _refAssemblies
		///</summary>
		///</Field>
		private StringCollection _refAssemblies = new StringCollection();

		// _refAssemblies 中能加载的程序集
		private ArrayList _loadedRefAssemblies = new ArrayList();

		/// <summary>
		/// Optional custom type loader, set only through TypeLoader.
		/// </summary>
		private ITypeLoader _typeLoader;

		///<property name="ImportNameSpaces">
		///<summary>
		/// 导入的命名空间(命名空间名 -> CodeNamespaceImport)，GetTypeByName 逐一尝试
		///</summary>
		///</property>
		public Hashtable ImportNameSpaces
		{
			get
			{
				return _importNameSpaces;
			}
			set
			{
				_importNameSpaces = value;
			}
		}

		/// <summary>
		/// Only the keys (namespace names) are read, by GetTypeByName. Null means no imported
		/// namespaces are tried.
		/// </summary>
		private Hashtable _importNameSpaces;
		
		#region 表达式转换


		/// <summary>
		/// Renders a subset of node kinds back into source-like text. PropertyReferenceGet uses it
		/// to test dotted names as type names and catches the exception thrown for other kinds.
		/// </summary>
		public static string ExprToString(CodeExpression expr)
		{
			if(expr is CodePropertyReferenceExpression)
			{
				return ExprToString((CodePropertyReferenceExpression)expr);
			}
			if(expr is CodeVariableReferenceExpression)
			{
				return ((CodeVariableReferenceExpression)expr).VariableName;
			}
			if(expr is CodeMethodInvokeExpression)
			{
				return ExprToString((CodeMethodInvokeExpression)expr);
			}
			if(expr is  CodeTypeReferenceExpression) 
			{
				return ((CodeTypeReferenceExpression)expr).Type.BaseType;
			}
			
			if(expr is CodeBinaryOperatorExpression)
			{
				return ExprToString((CodeBinaryOperatorExpression)expr);
			}
			
			if(expr is CodeSpecialFunctionExpression)
			{
				//特殊函数
				return ExprToString((CodeSpecialFunctionExpression)expr);
			}
			
			if(expr is CodePrimitiveExpression)
			{
				return ExprToString((CodePrimitiveExpression)expr);
			}
			
			
			throw new Exception("TODO");
		}

		private static string ExprToString(CodeArrayIndexerExpression expr)
		{
			
			throw new Exception("TODO");
		}

		/// <summary>
		/// Null renders as "null" and strings are wrapped in double quotes as they are. Other
		/// values use ToString, so number formatting follows the current culture.
		/// </summary>
		private static string ExprToString(CodePrimitiveExpression expr)
		{
			if(expr.Value == null)
				return "null";
			if(expr.Value is string)
				return "\"" + expr.Value.ToString() + "\"";
			return expr.Value.ToString();
		}

		/// <summary>
		/// For example, a call with FunctionName "sum" and two arguments renders as sum(list, "x"),
		/// with the arguments separated by ", ".
		/// </summary>
		private static string ExprToString(CodeSpecialFunctionExpression expr)
		{
			string ret = expr.FunctionName+"(";
			for(int i=0;i<expr.Parameters.Length;i++)
			{
				if(i != 0) ret += ", ";
				CodeExpression cexpr = expr.Parameters[i];
				ret += ExprToString(cexpr);
			}
			ret += ")";
			return ret;
		}

		/// <summary>
		/// Operands are joined with single spaces and no parentheses, so (a + b) * c and a + (b *
		/// c) render alike. Within this class the text only serves type-name lookup.
		/// </summary>
		private static string ExprToString(CodeBinaryOperatorExpression expr)
		{
			string left = ExprToString(expr.Left);
			string right = ExprToString(expr.Right);

			string op;
			CodeBinaryOperatorType opType = expr.Operator;
			switch(opType)
			{
				case CodeBinaryOperatorType.Add:
					op = "+";
					break;
				case CodeBinaryOperatorType.Assign:
					op = "=";
					break;
				case CodeBinaryOperatorType.BitwiseAnd:
					op = "&";
					break;
				case CodeBinaryOperatorType.BitwiseOr:
					op = "|";
					break;
				case CodeBinaryOperatorType.BooleanAnd:
					op = "&&";
					break;
				case CodeBinaryOperatorType.BooleanOr:
					op = "||";
					break;
				case CodeBinaryOperatorType.Divide:
					op = "/";
					break;
				case CodeBinaryOperatorType.GreaterThan:
					op = ">";
					break;
				case CodeBinaryOperatorType.GreaterThanOrEqual:
					op = ">=";
					break;
				case CodeBinaryOperatorType.IdentityEquality:
					op = "==";
					break;
				case CodeBinaryOperatorType.IdentityInequality:
					op = "!=";
					break;
				case CodeBinaryOperatorType.LessThan:
					op = "<";
					break;
				case CodeBinaryOperatorType.LessThanOrEqual:
					op = "<=";
					break;
				case CodeBinaryOperatorType.Modulus:
					op = "%";
					break;
				case CodeBinaryOperatorType.Multiply:
					op = "*";
					break;
				case CodeBinaryOperatorType.Subtract:
					op = "-";
					break;
				case CodeBinaryOperatorType.ValueEquality:
					op = "==";
					break;
				default:
					throw new Exception("TODO");
			}


			return left + " " + op + " " + right;
		}

		private static string ExprToString(CodePropertyReferenceExpression expr)
		{
			// For example, a property Name on variable emp renders as "emp.Name", and nested
			// references render as longer dotted paths.
			return ExprToString(expr.TargetObject) + "." + expr.PropertyName;
		}

		private static string ExprToString(CodeMethodInvokeExpression expr)
		{
			// For example, obj.Get(1, "a") renders as obj.Get(1, "a"), with the target rendered
			// recursively first.
			string ret = ExprToString(expr.Method.TargetObject) + "." + expr.Method.MethodName+"(";
			for(int i=0;i<expr.Parameters.Count;i++)
			{
				if(i != 0) ret += ", ";
				CodeExpression cexpr = expr.Parameters[i];
				ret += ExprToString(cexpr);
			}
			ret += ")";
			return ret;
		}

		#endregion
	}
}
