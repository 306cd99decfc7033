/*
 * Keeps Process objects in a SortedList keyed by the owning document's hash code, a colon and the
 * lower-cased process Id. The same process Id from two documents can coexist, and lookups ignore
 * the Id's case. Positional indexing and enumeration follow the sorted key order.
 */
using System;
using System.Collections;

namespace Kingdee.Erp.Base.Workflow.Model
{
	/// <summary>
	/// Summary description for ProcessCollection.
	/// </summary>
	[Serializable]
	public class ProcessCollection: ICollection
	{
		private SortedList _processes;

		public ProcessCollection()
		{
			_processes = new SortedList();
		}

		public Process this[int index] {
			get {return (Process)_processes.GetValueList()[index]; }
		}

		/// <summary>
		/// 通过流程实例Id(DocmentHashCode + ":" + PROCESSID)标识活动
		/// </summary>
		public Process this[int hashCode, string processId] {
			get { 
				// For hashCode 42 and processId "Proc1" the key is "42:proc1", matching what Add
				// stores for such a process; a missing key gives null.
				string processInstKey = hashCode +":"+processId.ToLower();
				return (Process)_processes[processInstKey]; 
			}
		}

		/// <summary>
		/// Returns the count before insertion, which need not be where this[index] later finds the
		/// process; a duplicate document and Id pair throws ArgumentException.
		/// </summary>
		public int Add(Process value)
		{
			lock (_processes.SyncRoot)
			{
				string hashKey = value.DocumentHashCode + ":" + value.Id.ToLower();
				int index = _processes.Count ;
				
				_processes.Add(hashKey, value);
				return index;
			}
		}

		public void AddRange(ICollection value)
		{
			foreach (Process process in value)
			{
				Add(process);
			}
		}

		public void AddRange(ProcessCollection processes)
		{
			foreach (Process process in processes)
			{
				Add(process);
			}
		}

		public bool Contains(Process value)
		{
			string hashKey = value.DocumentHashCode + ":" + value.Id.ToLower();
			return _processes.ContainsKey(hashKey);
		}
		public bool ContainsKey(int docHashCode, string processId)
		{
			string hashKey = docHashCode + ":" + processId.ToLower();
			return _processes.ContainsKey(hashKey);
		}

		/// <summary>
		/// Copies DictionaryEntry pairs; the typed CopyTo overload copies the Process values.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			_processes.CopyTo(array, index);
		}

		public void Remove(Process value)
		{
			_processes.Remove(value.DocumentHashCode + ":" + value.Id.ToLower()) ;
		}

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _processes.Values.GetEnumerator();
		}

		#endregion
		#region ICollection Members

		public int Count
		{
			get {
				return _processes.Count;
			}
		}

		public bool IsSynchronized
		{
			get {
				return _processes.IsSynchronized;
			}
		}

		public object SyncRoot
		{
			get {
				return _processes.SyncRoot;
			}
		}
		#endregion
		#region IEnumerable Members

		public void CopyTo(Process[] processes, int index)
		{
			_processes.Values.CopyTo(processes, index);
		}

		#endregion
	}
}
