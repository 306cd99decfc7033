namespace Kingdee.BOS.SystemFramework.CSharpShell
{
	/// <summary>
	/// Summary for EvalSpecialFunctionEventHanlder
	/// </summary>
	public delegate bool EvalSpecialFunctionEventHanlder(string funcName, object[] paramArray, out object rtnValue);
}
