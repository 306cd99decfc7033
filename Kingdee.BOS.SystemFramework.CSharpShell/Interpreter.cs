/*
 * Parses expression text into a CodeDom expression through the parser, then evaluates it either
 * with the configurable execute engine (compile path) or with a lazily created interpreting
 * engine. The imported namespaces, referenced assemblies and type loader are kept here and handed
 * to the chosen engine on each evaluation. Any evaluation failure reaches the caller as a
 * CSharpShellException that carries the expression text.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Specialized;

namespace Kingdee.BOS.SystemFramework.CSharpShell
{
	/// <summary>
	/// Summary for CodeExpressionInterpreter.
	/// <br/>
	/// Main class to evaluate expression text.
	/// </summary>
	public class Interpreter
	{
		#region fields

		StringCollection _referencedAssemblies;
		ICodeExpressionParser _parser;
		IExecuteEngine _executeEngine;
		InterpreteExecuteEngine _interpreteExecEngine;
		ITypeLoader _typeLoader;
		
		/// <summary>
		/// Keyed by namespace name; the first import of a name wins and later duplicates are
		/// ignored.
		/// </summary>
		Hashtable importNameSpaces=new Hashtable();

		#endregion

		#region constructor

		public Interpreter()
		{
			_parser = new CSharpCodeExpressionParser();
			_executeEngine = new CompileExecuteEngine();

			ImportNameSpace("System");
		}

		/// <summary>
		/// Unlike the default constructor, imports no namespaces, not even System.
		/// </summary>
		public Interpreter(ICodeExpressionParser parser, IExecuteEngine executeEngine)
		{
			_parser = parser;
			_executeEngine = executeEngine;
		}

		#endregion

		#region internal class being used for Intrepreter

		/// <summary>
		/// Created on first access and then reused, independently of whichever ExecuteEngine is
		/// set.
		/// </summary>
		public InterpreteExecuteEngine InterpreteExecuteEngine
		{
			get
			{
				if (_interpreteExecEngine == null)
					_interpreteExecEngine = new InterpreteExecuteEngine();
				return _interpreteExecEngine;
			}
		}
		#endregion

		public void ImportNameSpace(string namespaceName)
		{
			if (!importNameSpaces.ContainsKey(namespaceName))
				importNameSpaces.Add(namespaceName, new CodeNamespaceImport(namespaceName));

			ImportNameSpace(new CodeNamespaceImport(namespaceName));
		}

		public void ImportNameSpace(CodeNamespaceImport codeNamespaceImport)
		{
			if (!importNameSpaces.ContainsKey(codeNamespaceImport.Namespace))
				importNameSpaces.Add(codeNamespaceImport.Namespace, codeNamespaceImport);
		}

		/// <summary>
		/// Lazily created once, so assemblies added through this property persist across
		/// evaluations.
		/// </summary>
		public StringCollection ReferencedAssemblies
		{
			get
			{
				if(_referencedAssemblies==null)
				{
					_referencedAssemblies = new StringCollection();
				}

				return _referencedAssemblies;
			}
		}

		public ICodeExpressionParser Parser
		{
			get {return _parser;}
			set {_parser = value;}
		}

		public IExecuteEngine ExecuteEngine
		{
			get {return _executeEngine;}
			set {_executeEngine = value;}
		}

		public object Eval(string text)
		{
			return Eval(text, (Hashtable)null);
		}

		public object Eval(string text, bool compile)
		{
			return Eval(text, null, compile);
		}

		/// <summary>
		/// Requires ExecuteEngine to be a CompileExecuteEngine; any other engine makes the cast
		/// throw InvalidCastException.
		/// </summary>
		public void GenerateCSharpCode(string text, Hashtable context)
		{
			CodeExpression expr = Parser.Parse(text);
			((CompileExecuteEngine)ExecuteEngine).ImportNameSpaces = importNameSpaces;
			((CompileExecuteEngine)ExecuteEngine).GenerateCSharpCode(expr, context);
		}


		public object Eval(string statement, Hashtable context, bool compile)
		{
			try	
			{
				// Compile selects the ExecuteEngine path; otherwise the interpreting engine runs.
				return compile? EvalWithCompile(statement, context): EvalWithInterprete(statement,context);
			}
			catch(Exception ex)
			{
				// Every exception from parsing or evaluating is wrapped, keeping the original as
				// the inner exception.
				throw new CSharpShellException("expression eval error. expression is '" + statement + "' ", ex);
			}
		}

		/// <summary>
		/// Defaults to interpreting rather than compiling.
		/// </summary>
		public object Eval(string statement, Hashtable context)
		{
			return Eval(statement, context, false);
		}

		public object EvalWithInterprete(string statement, Hashtable context)
		{
			CodeExpression expr = Parser.Parse(statement);

			// The current TypeLoader and imported namespaces are copied into the shared interpreting
			// engine on every call, so a later change applies to the next evaluation.
			InterpreteExecuteEngine.TypeLoader = _typeLoader;
			InterpreteExecuteEngine.ImportNameSpaces = importNameSpaces;

			return InterpreteExecuteEngine.Eval(expr, context, ReferencedAssemblies);
		}

		public object EvalWithCompile(string statement, Hashtable context)
		{
			CodeExpression expr = Parser.Parse(statement);
			// Only a CompileExecuteEngine receives the imported namespaces; other engines get just
			// the context and referenced assemblies.
			if (ExecuteEngine is CompileExecuteEngine)
				((CompileExecuteEngine)ExecuteEngine).ImportNameSpaces = importNameSpaces;
			return ExecuteEngine.Eval(expr, context, ReferencedAssemblies);
		}

		public ITypeLoader TypeLoader
		{
			get	{ return _typeLoader; }
			set	{ _typeLoader = value; }
		}
	}
}
