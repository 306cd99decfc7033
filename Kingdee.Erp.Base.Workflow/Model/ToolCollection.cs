/*
 * Keeps Tool objects in a SortedList keyed by tool Id alone. Positional indexing and enumeration
 * follow sorted Id order, and two tools with one Id cannot coexist.
 */
using System;
using System.Collections;

namespace Kingdee.Erp.Base.Workflow.Model
{
	/// <summary>
	/// ToolCollection 的摘要说明。
	/// </summary>
	public class ToolCollection : ICollection
	{
		private SortedList _tools;

		public ToolCollection()
		{
			_tools = new SortedList();
		}

		public Tool this[int index] {
			get {return (Tool)_tools.GetValueList()[index]; }
		}

		/// <summary>
		/// Returns the count before insertion, which need not be the position this[index] later
		/// finds the tool at; a duplicate Id throws ArgumentException.
		/// </summary>
		public int Add(Tool value)
		{
			lock (_tools.SyncRoot)
			{
				string hashKey = value.Id ;
				int index = _tools.Count ;
				
				_tools.Add(hashKey, value);
				return index;
			}
		}

		public void AddRange(ICollection value)
		{
			foreach (Tool tool in value)
			{
				Add(tool);
			}
		}

		public void AddRange(ToolCollection tools)
		{
			foreach (Tool tool in tools)
			{
				Add(tool);
			}
		}

		public bool Contains(Tool value)
		{
			return _tools.ContainsKey(value.Id);
		}

		/// <summary>
		/// Tools are keyed by Id alone, as Add keys them, so docHashCode is not part of the key.
		/// </summary>
		public bool ContainsKey(int docHashCode, string toolId)
		{
			return _tools.ContainsKey(toolId);
		}

		/// <summary>
		/// Copies DictionaryEntry pairs; the typed CopyTo overload copies the Tool values.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			_tools.CopyTo(array, index);
		}

		public void Remove(Tool value)
		{
			_tools.Remove(value.Id) ;
		}

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _tools.Values.GetEnumerator();
		}

		#endregion
		#region ICollection Members

		public int Count
		{
			get {
				return _tools.Count;
			}
		}

		public bool IsSynchronized
		{
			get {
				return _tools.IsSynchronized;
			}
		}

		public object SyncRoot
		{
			get {
				return _tools.SyncRoot;
			}
		}
		#endregion
		#region IEnumerable Members

		public void CopyTo(Tool[] tools, int index)
		{
			_tools.Values.CopyTo(tools, index);
		}

		#endregion
	}
}
