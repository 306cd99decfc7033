using System;
using System.Collections;
using System.Reflection;
using System.CodeDom.Compiler;
using System.CodeDom;
using Microsoft.CSharp;

namespace Kingdee.BOS.SystemFramework.CSharpShell
{
    /// <summary>
    /// 编译执行策略
    /// </summary>
    public class CompileExecuteEngine : IExecuteEngine
    {
        public CompileExecuteEngine()
        { }

        private Hashtable _importNameSpaces;

        /// <summary>
        /// 调用方导入的命名空间(命名空间名 -> CodeNamespaceImport)，加入生成代码的引用
        /// </summary>
        public Hashtable ImportNameSpaces
        {
            get { return _importNameSpaces; }
            set { _importNameSpaces = value; }
        }

        /// <summary>
        /// 直接根据表达式求表达式的值(没有上下文变量)
        /// </summary>
        /// <param name="express">表达式</param>
        /// <returns></returns>
        public Object Eval(CodeExpression express)
        {
            // With a null context, the generated method declares no locals and holds only its
            // return statement.
            return Eval(express, null);
        }

        /// <summary>
        /// 根据表达式求表达式的值(带上下文变量)
        /// </summary>
        /// <param name="express">表达式</param>
        /// <param name="context">表达式中使用了的变量以及变量值</param>
        /// <returns></returns>
        public Object Eval(CodeExpression express, Hashtable context)
        {
            // With a null assembly list, no references are added to the compile unit.
            return Eval(express, context, null);
        }

        /// <summary>
        /// 根据表达式求表达式的值(带上下文变量及引用程序集)
        /// </summary>
        /// <param name="express">表达式</param>
        /// <param name="context">表达式中使用了的变量以及变量值</param>
        /// <param name="referencedAssemblies">得到表达式值额外需要引用的程序集</param>
        /// <returns></returns>
        public Object Eval(CodeExpression express, Hashtable context, System.Collections.Specialized.StringCollection referencedAssemblies)
        {
            //生成表达式类的代码Dom
            CodeCompileUnit cu = this.MakeCodeCompileUnit(express, context, referencedAssemblies);

            //产生C#代码提供类型
            CSharpCodeProvider csharpCode = new CSharpCodeProvider();
            //获取该代码类型的编译器
            ICodeCompiler cc = csharpCode.CreateCompiler();
            //指定编译器的编译参数
            CompilerParameters cp = new CompilerParameters();
            //设定编译器生成内存中的映像
            cp.GenerateInMemory = true;

            //编译程序集
            CompilerResults cr = cc.CompileAssemblyFromDom(cp, cu);

            //调用CompilerResults类的CompiledAssembly属性获取编译生成的程序集
            Assembly objAssembly;

            // Each call compiles and loads a new assembly, and nothing is cached between calls. A
            // failed compile is expected to surface when CompiledAssembly is read; it is rethrown
            // as CSharpShellException with the expression appended.
            try
            {
                objAssembly = cr.CompiledAssembly;

            }
            catch (Exception e)
            {
                // Uses the eighth output line as detail only when there are more than seven lines;
                // with five lines, for example, the detail is empty.
                string detail = cr.Output.Count > 7 ? cr.Output[7] : string.Empty;
                throw new CSharpShellException("expression eval error. expression is '" + express + "' " + detail, e);
            }

            Type compiledType = objAssembly.GetType("CSharpShell.Temporary.TempClass");
            Object objTempClass = Activator.CreateInstance(compiledType);
            MethodInfo mi = compiledType.GetMethod("Eval");
            // The caller's context table is passed in, so the generated casts read the caller's
            // values. An exception thrown by the expression reaches the caller wrapped in
            // TargetInvocationException by MethodInfo.Invoke.
            return mi.Invoke(objTempClass, new Object[] { context });
        }

        /// <summary>
        /// 生成表达式对应的c#代码(没有上下文变量)
        /// </summary>
        /// <param name="express">表达式</param>
        public void GenerateCSharpCode(CodeExpression express)
        {
            // Only prints the source; nothing is compiled.
            GenerateCSharpCode(express, null);
        }

        /// <summary>
        /// 生成表达式对应的c#代码(带上下文变量)
        /// </summary>
        /// <param name="express">表达式</param>
        /// <param name="context">表达式中使用到的变量</param>
        public void GenerateCSharpCode(CodeExpression express, Hashtable context)
        {
            //生成表达式类的代码Dom
            CodeCompileUnit cu = this.MakeCodeCompileUnit(express, context);

            //产生C#代码提供类型
            CSharpCodeProvider csharpCode = new CSharpCodeProvider();
            // 创建C#代码生成器
            ICodeGenerator cg = csharpCode.CreateGenerator();

            // 生成表达式所对应的C#代码
            cg.GenerateCodeFromCompileUnit(cu, Console.Out, new CodeGeneratorOptions());
        }

        /// <summary>
        /// 根据表达式返回表达式所对应的类的c#代码Dom树(没有上下文变量)
        /// </summary>
        /// <param name="express">表达式</param>
        /// <returns></returns>
        public CodeCompileUnit MakeCodeCompileUnit(CodeExpression express)
        {
            return MakeCodeCompileUnit(express, null);
        }

        /// <summary>
        /// 根据表达式返回表达式所对应的类的c#代码Dom树(带上下文变量)
        /// </summary>
        /// <param name="express">表达式</param>
        /// <param name="context">表达式中使用到的变量</param>
        /// <returns></returns>
        public CodeCompileUnit MakeCodeCompileUnit(CodeExpression express, Hashtable context)
        {
            return MakeCodeCompileUnit(express, context, null);
        }

        /// <summary>
        /// 根据表达式返回表达式对应类的c#代码Dom树，类中的Eval方法返回表达式的值
        /// </summary>
        /// <param name="express">表达式</param>
        /// <param name="context">表达式中使用到的变量</param>
        /// <param name="referencedAssemblies">引用的程序集</param>
        /// <returns></returns>
        public CodeCompileUnit MakeCodeCompileUnit(CodeExpression express, Hashtable context, System.Collections.Specialized.StringCollection referencedAssemblies)
        {
            CodeCompileUnit cu = new CodeCompileUnit();

            //定义 CSharpShell.Temporary 命名空间
            CodeNamespace nameSpace = new CodeNamespace("CSharpShell.Temporary");

            //引用system命名空间
            nameSpace.Imports.Add(new CodeNamespaceImport("System"));
            //引用system.Collections命名空间
            nameSpace.Imports.Add(new CodeNamespaceImport("System.Collections"));
            //引用调用方导入的命名空间
            if (_importNameSpaces != null)
            {
                // Caller imports follow System and System.Collections, and their order comes from
                // Hashtable enumeration.
                foreach (CodeNamespaceImport import in _importNameSpaces.Values)
                {
                    nameSpace.Imports.Add(import);
                }
            }

            //定义动态代码类型TempClass的类
            CodeTypeDeclaration cc = new CodeTypeDeclaration("TempClass");
            cc.IsClass = true;
            nameSpace.Types.Add(cc);

            //添加方法
            CodeMemberMethod method = new CodeMemberMethod();
            method.ReturnType = new CodeTypeReference(typeof(Object));
            method.Name = "Eval";
            // Clears the access bits and sets Public; GetMethod("Eval") in Eval searches public
            // members by default and would not find a non-public method.
            method.Attributes = (method.Attributes & (~MemberAttributes.AccessMask)) | MemberAttributes.Public;

            //添加method参数
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(Hashtable), "context"));
            #region 创建表达式上下文中使用到的变量声明表达式及赋值表达式并添加到Eval方法里

            if (context != null)
            {
                // For key "x" with value 5, the method gains roughly int x; and x =
                // ((int)(context["x"])); so the expression can name x directly. Keys must be
                // strings that are valid identifiers. Values must be non-null because the local's
                // type comes from GetType.
                foreach (DictionaryEntry exp in context)
                {
                    //表达式类型
                    Type type = exp.Value.GetType();
                    //表达式变量声明语句
                    CodeVariableDeclarationStatement varDeclareStatement = new CodeVariableDeclarationStatement(type, (string)exp.Key);

                    //表达式变量引用
                    CodeVariableReferenceExpression varrefExp = new CodeVariableReferenceExpression((string)exp.Key);
                    //索引访问表达式给     varName = context[varName]
                    CodeIndexerExpression indexerExp = new CodeIndexerExpression();
                    // context[varName]
                    indexerExp.TargetObject = new CodeArgumentReferenceExpression("context");
                    //[varName]
                    indexerExp.Indices.Add(new CodePrimitiveExpression((string)exp.Key));

                    // Casting to the exact runtime type keeps the local strongly typed, so the
                    // expression can use that type's members.
                    CodeCastExpression castExp = new CodeCastExpression(type, indexerExp);
                    //变量赋值赋值语句   varName = context[varName]
                    CodeAssignStatement assignStatement = new CodeAssignStatement(varrefExp, castExp);

                    // Declarations and assignments go in before the return that is appended below,
                    // so every local is set before the expression reads it.
                    method.Statements.Add(varDeclareStatement);
                    method.Statements.Add(assignStatement);
                }
            }
            #endregion

            //添加return表达式
            CodeMethodReturnStatement returnStatement = new CodeMethodReturnStatement(express);

            //添加method的声明语句(结合前面的return表达式)
            method.Statements.Add(returnStatement);
            //添加类型成员
            cc.Members.Add(method);

            //将命名空间添加到编译单元中
            cu.Namespaces.Add(nameSpace);

            //添加表达式解析时引用的程序集
            if (referencedAssemblies != null)
            {
                for (int i = 0; i < referencedAssemblies.Count; ++i)
                {
                    // Each name is added to the unit's referenced assemblies so types used by the
                    // imports or the expression can resolve at compile time.
                    cu.ReferencedAssemblies.Add(referencedAssemblies[i]);
                }
            }

            //返回生成的类的c#代码dom树
            return cu;
        }
    }
}
