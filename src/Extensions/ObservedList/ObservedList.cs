/*
 * Wraps a List and, after each mutation made through this class, raises OnListChanged with a
 * ListChanges snapshot of the items added and removed. Reads and searches pass straight through.
 * Events carry items but no indices, so a handler cannot tell where an insertion or removal
 * happened.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Extensions.ObservedList
{
	public enum ListChangeType
	{
		Insertion,
		Deletion,
	}

	/// <summary>
	/// Copies both incoming lists and exposes read-only wrappers, so a raised change cannot be
	/// altered afterwards.
	/// </summary>
	public class ListChanges<T>
	{
		private readonly ListChangeType changeType;
		private readonly List<T> addedItemList, removedItemList;

		public ListChanges(ListChangeType changeType, IList<T> addedItems, IList<T> removedItems)
		{
			this.changeType = changeType;
			this.addedItemList = new List<T>(addedItems);
			this.removedItemList = new List<T>(removedItems);
		}

		public ListChangeType ChangeType { get { return changeType; } }
		public IList<T> AddedItems { get { return addedItemList.AsReadOnly(); } }
		public IList<T> RemovedItems { get { return removedItemList.AsReadOnly(); } }
	}

	public class ObservedList<T> : IList<T>
	{
		private List<T> currentList;

		public event Action<ListChanges<T>> OnListChanged = (a) => { }; //Do nothing

		public ObservedList()
		{
			currentList = new List<T>();
		}

		public ObservedList(int capacity)
		{
			currentList = new List<T>(capacity);
		}

		public ObservedList(IEnumerable<T> collection)
		{
			currentList = new List<T>(collection);
		}

		#region IList<T>
		public T this[int index] {
			get {
				return currentList[index];
			}
			set {
				T oldItem = currentList[index];
				currentList[index] = value;

				// Replacing an item with an equal one raises nothing. Otherwise the change is
				// reported as an Insertion with the new item added and the old one removed.
				if (!Equals(oldItem, value)) {
					OnListChanged(new ListChanges<T>(ListChangeType.Insertion,
						new List<T> { value }, new List<T> { oldItem }));
				}
			}
		}

		public int Count {
			get {
				return currentList.Count;
			}
		}

		public bool IsReadOnly {
			get {
				return ((IList<T>)currentList).IsReadOnly;
			}
		}

		public void AddRange(IEnumerable<T> collection)
		{
			// The sequence is read once, so the event carries the very items stored.
			var addedItems = new List<T>(collection);
			foreach (T item in addedItems) {
				currentList.Add(item);
			}

			// Raised even when the sequence was empty, as an Insertion with no added items.
			OnListChanged(new ListChanges<T>(ListChangeType.Insertion,
				addedItems, new List<T>()));
		}

		public T[] ToArray()
		{
			T[] copiedArray = new T[currentList.Count];
			for (int i = 0; i < currentList.Count; i++) {
				copiedArray[i] = currentList[i];
			}

			return copiedArray;
		}

		public void Add(T item)
		{
			currentList.Add(item);

			OnListChanged(new ListChanges<T>(ListChangeType.Insertion,
				new List<T> { item }, new List<T>()));
		}

		public void Clear()
		{
			// The snapshot lets the Deletion event list every removed item. An empty list still
			// raises a Deletion with nothing removed.
			var removedItems = new List<T>(currentList);
			currentList.Clear();

			OnListChanged(new ListChanges<T>(ListChangeType.Deletion,
				new List<T>(), removedItems));
		}

		public bool Contains(T item)
		{
			return currentList.Contains(item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			currentList.CopyTo(array, arrayIndex);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return currentList.GetEnumerator();
		}

		public int IndexOf(T item)
		{
			return currentList.IndexOf(item);
		}

		public void Insert(int index, T item)
		{
			currentList.Insert(index, item);

			OnListChanged(new ListChanges<T>(ListChangeType.Insertion,
				new List<T> { item }, new List<T>()));
		}

		public bool Remove(T item)
		{
			// List.Remove drops only the first equal item. The event reports the argument, which
			// may be a different but equal instance from the one that was stored.
			bool success = currentList.Remove(item);
			if (success) {
				OnListChanged(new ListChanges<T>(ListChangeType.Deletion,
					new List<T>(), new List<T> { item }));
			}

			return success;
		}

		public void RemoveAt(int index)
		{
			// Reading the item first makes an out-of-range index throw before anything changes,
			// and keeps the removed value for the event.
			T item = currentList[index];
			currentList.RemoveAt(index);

			OnListChanged(new ListChanges<T>(ListChangeType.Deletion,
				new List<T>(), new List<T> { item }));
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return currentList.GetEnumerator();
		}
		#endregion
	}
}
