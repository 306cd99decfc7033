/*
 * Keeps Participant objects in a SortedList keyed by participant Id, so enumeration and positional
 * indexing follow key order, not insertion order. Activity builds a new one on each read of its
 * performer properties.
 */
using System;
using System.Collections;

namespace Kingdee.Erp.Base.Workflow.Model
{
	/// <summary>
	/// Summary description for ParticipantCollection.
	/// </summary>
	[Serializable]
	public class ParticipantCollection: ICollection
	{
		private SortedList _participants;

		public ParticipantCollection()
		{
			_participants = new SortedList();
		}

		public Participant this[int index] {
			get {return (Participant)_participants.GetValueList()[index]; }
		}

		public Participant this[int hashCode, string processId] {
			get { 
				string processInstKey = hashCode +":"+processId;
				return (Participant)_participants[processInstKey]; 
			}
		}

		/// <summary>
		/// Returns the count before insertion, which is the new item's position only if its Id
		/// sorts last: after adding "b" then "a", Add returned 1 for "a" yet this[0] is "a". A
		/// duplicate Id makes SortedList.Add throw ArgumentException.
		/// </summary>
		public int Add(Participant value)
		{
			lock (_participants.SyncRoot)
			{
				string hashKey = value.Id ;
				int index = _participants.Count ;
				
				_participants.Add(hashKey, value);
				return index;
			}
		}

		public void AddRange(ICollection value)
		{
			foreach (Participant participant in value)
			{
				Add(participant);
			}
		}

		public void AddRange(ParticipantCollection participants)
		{
			foreach (Participant participant in participants)
			{
				Add(participant);
			}
		}

		public bool Contains(Participant value)
		{
			return _participants.ContainsKey(value.Id);
		}

		public bool ContainsKey( string participantId)
		{
			return _participants.ContainsKey(participantId);
		}

		/// <summary>
		/// Copies DictionaryEntry pairs, whereas the typed CopyTo overload below copies the
		/// Participant values.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			_participants.CopyTo(array, index);
		}

		public void Remove(Participant value)
		{
			_participants.Remove(value.Id) ;
		}

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			// Enumerates values only, in sorted Id order.
			return _participants.Values.GetEnumerator();
		}

		#endregion
		#region ICollection Members

		public int Count
		{
			get {
				return _participants.Count;
			}
		}

		public bool IsSynchronized
		{
			get {
				return _participants.IsSynchronized;
			}
		}

		public object SyncRoot
		{
			get {
				return _participants.SyncRoot;
			}
		}
		#endregion
		#region IEnumerable Members

		public void CopyTo(Participant[] participants, int index)
		{
			_participants.Values.CopyTo(participants, index);
		}

		#endregion
	}
}
