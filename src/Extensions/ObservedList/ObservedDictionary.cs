/*
 * Wraps a Dictionary and, after each mutation made through this class, raises OnDictionaryChanged
 * with a DictionaryChanges snapshot of the pairs added and removed. Reads, lookups and enumeration
 * pass straight to the inner dictionary. Each event is raised after the inner dictionary has been
 * updated, so handlers that read it see the new state. A call that throws inside the dictionary
 * raises nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Extensions.ObservedList
{
	public enum DictionaryChangeType
	{
		Insertion,
		Deletion
	}

	/// <summary>
	/// Immutable record of one change. The constructor copies both incoming lists, so later edits
	/// to them do not show here, and the getters hand out read-only wrappers over those copies.
	/// </summary>
	public class DictionaryChanges<TKey, TValue>
	{
		private readonly DictionaryChangeType changeType;
		private readonly List<KeyValuePair<TKey, TValue>> addedItemList, removedItemList;

		public DictionaryChanges(DictionaryChangeType changeType,
			IList<KeyValuePair<TKey, TValue>> addedItems,
			IList<KeyValuePair<TKey, TValue>> removedItems)
		{
			this.changeType = changeType;
			this.addedItemList = new List<KeyValuePair<TKey, TValue>>(addedItems);
			this.removedItemList = new List<KeyValuePair<TKey, TValue>>(removedItems);
		}

		public DictionaryChangeType ChangeType { get { return changeType; } }
		public IList<KeyValuePair<TKey, TValue>> AddedItems { get { return addedItemList.AsReadOnly(); } }
		public IList<KeyValuePair<TKey, TValue>> RemovedItems { get { return removedItemList.AsReadOnly(); } }
	}

	public class ObservedDictionary<TKey, TValue> : IDictionary<TKey, TValue>
	{
		private readonly Dictionary<TKey, TValue> currentDictionary;

		/// <summary>
		/// Starts with a no-op handler so the class can invoke the event without a null check.
		/// Handlers run synchronously inside the mutating call.
		/// </summary>
		public event Action<DictionaryChanges<TKey, TValue>> OnDictionaryChanged = (a) => { }; //Do nothing

		public ObservedDictionary()
		{
			currentDictionary = new Dictionary<TKey, TValue>();
		}

		#region IDictionary<TKey, TValue>
		public TValue this[TKey key] {
			get {
				return currentDictionary[key];
			}
			// A new key is reported as an Insertion; replacing a value is reported as an Insertion
			// carrying the new pair as added and the old one as removed, as ObservedList does.
			set {
				TValue oldValue;
				bool replaced = currentDictionary.TryGetValue(key, out oldValue);
				// The dictionary is updated before the event, so handlers already see the new
				// value. Equals here is the static object.Equals, which accepts null values on
				// either side.
				currentDictionary[key] = value;

				// Storing an equal value raises nothing.
				if (!replaced || !Equals(oldValue, value)) {
					OnDictionaryChanged(new DictionaryChanges<TKey, TValue>(DictionaryChangeType.Insertion,
						new List<KeyValuePair<TKey, TValue>> { new KeyValuePair<TKey, TValue>(key, value) },
						replaced ? new List<KeyValuePair<TKey, TValue>> { new KeyValuePair<TKey, TValue>(key, oldValue) }
							: new List<KeyValuePair<TKey, TValue>>()));
				}
			}
		}

		public int Count {
			get {
				return currentDictionary.Count;
			}
		}

		public bool IsReadOnly {
			get {
				return ((IDictionary<TKey, TValue>)currentDictionary).IsReadOnly;
			}
		}

		/// <summary>
		/// Keys and Values are live views of the inner dictionary, so they reflect later changes.
		/// </summary>
		public ICollection<TKey> Keys {
			get {
				return currentDictionary.Keys;
			}
		}

		public ICollection<TValue> Values {
			get {
				return currentDictionary.Values;
			}
		}

		public void Add(KeyValuePair<TKey, TValue> item)
		{
			// Dictionary.Add throws on a duplicate key before the event line is reached, so a
			// rejected pair raises nothing.
			currentDictionary.Add(item.Key, item.Value);
			var change = new DictionaryChanges<TKey, TValue>(DictionaryChangeType.Insertion,
				new List<KeyValuePair<TKey, TValue>> { item }, new List<KeyValuePair<TKey, TValue>>());

			OnDictionaryChanged(change);
		}

		public void Add(TKey key, TValue value)
		{
			currentDictionary.Add(key, value);
			var change = new DictionaryChanges<TKey, TValue>(DictionaryChangeType.Insertion,
				new List<KeyValuePair<TKey, TValue>>
				{ new KeyValuePair<TKey, TValue>(key, value) },
				new List<KeyValuePair<TKey, TValue>>());

			OnDictionaryChanged(change);
		}

		public void Clear()
		{
			// Pairs are copied out before Clear so the Deletion event can list them. An already
			// empty dictionary still raises a Deletion with no removed pairs.
			var removedPairs = new List<KeyValuePair<TKey, TValue>>(currentDictionary.Count);
			foreach (var key in currentDictionary.Keys) {
				removedPairs.Add(new KeyValuePair<TKey, TValue>(key, currentDictionary[key]));
			}

			var change = new DictionaryChanges<TKey, TValue>(DictionaryChangeType.Deletion,
				new List<KeyValuePair<TKey, TValue>>(), removedPairs);

			currentDictionary.Clear();
			OnDictionaryChanged(change);
		}

		public bool Contains(KeyValuePair<TKey, TValue> item)
		{
			return ((IDictionary<TKey, TValue>)currentDictionary).Contains(item);
		}

		public bool ContainsKey(TKey key)
		{
			return currentDictionary.ContainsKey(key);
		}

		public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			((IDictionary<TKey, TValue>)currentDictionary).CopyTo(array, arrayIndex);
		}

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			return ((IDictionary<TKey, TValue>)currentDictionary).GetEnumerator();
		}

		public bool Remove(KeyValuePair<TKey, TValue> item)
		{
			var change = new DictionaryChanges<TKey, TValue>(DictionaryChangeType.Deletion,
				new List<KeyValuePair<TKey, TValue>>(), new List<KeyValuePair<TKey, TValue>> { item });

			// Removes the entry only when both key and value match the stored pair. The change
			// prepared above is raised only on success, so a key held with a different value stays
			// in place and raises nothing.
			bool success = ((IDictionary<TKey, TValue>)currentDictionary).Remove(item);
			if (success) {
				OnDictionaryChanged(change);
			}

			return success;
		}

		public bool Remove(TKey key)
		{
			// The stored value is read before removal so the event reports the pair that was
			// actually held. A missing key returns false without raising.
			if (currentDictionary.ContainsKey(key)) {
				var change = new DictionaryChanges<TKey, TValue>(DictionaryChangeType.Deletion,
					new List<KeyValuePair<TKey, TValue>>(),
					new List<KeyValuePair<TKey, TValue>>
					{ new KeyValuePair<TKey, TValue>(key, currentDictionary[key]) });

				currentDictionary.Remove(key);
				OnDictionaryChanged(change);

				return true;
			}

			return false;
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			return currentDictionary.TryGetValue(key, out value);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return currentDictionary.GetEnumerator();
		}
		#endregion
	}
}
