/*
 * Prints each command-line expression followed by its value or error message, first from an
 * interpreted and then from a compiled evaluation, both by one shared Interpreter.
 */
using System;
using System.Collections;
using Kingdee.BOS.SystemFramework.CSharpShell;

namespace ExpressionExample
{
    /// <summary>
    /// Evaluates each expression on the command line, interpreted and compiled, with the
    /// variables x = 5, s = "hello" and price = 1.5.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Interpreter interpreter = new Interpreter();
            foreach (string text in args)
            {
                Console.WriteLine(text);
                Console.WriteLine("  interpreted: " + Show(interpreter, text, false));
                Console.WriteLine("  compiled:    " + Show(interpreter, text, true));
            }
        }

        static string Show(Interpreter interpreter, string text, bool compile)
        {
            // Each call builds its own table, so an assignment made by the interpreted run is not
            // seen by the compiled one.
            Hashtable context = new Hashtable();
            context["x"] = 5;
            context["s"] = "hello";
            context["price"] = 1.5m;
            try
            {
                object result = interpreter.Eval(text, context, compile);
                // A value is shown with its runtime type name, for example 'x + 2' as 7 (Int32).
                return result == null ? "null" : result + " (" + result.GetType().Name + ")";
            }
            catch (CSharpShellException e)
            {
                return "error: " + e.InnerException.Message;
            }
        }
    }
}
