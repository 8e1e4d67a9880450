/*
 * Wraps a private serialized List<T> and forwards each IList<T> member to it, so behaviour,
 * including exceptions for bad indexes, is that of List<T>.
 */
namespace Extensions.UnityEngine.EditorUtilities
{
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;

    using global::UnityEngine;

    /// <summary>
    /// A list the inspector can show: the items are kept in one serialized field, so a subclass
    /// with fixed T serializes as a plain list.
    /// </summary>
    [Serializable]
    public class InspectorList<T> : IList<T>
    {
        /// <summary>
        /// SerializeField makes Unity save this private field with the owning object; the
        /// initializer gives a fresh instance an empty list rather than null.
        /// </summary>
        [SerializeField]
        private List<T> items = new List<T>();

        public T this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public bool IsReadOnly
        {
            // Always false, because every member that changes the list is passed through.
            get { return false; }
        }

        public void Add(T item)
        {
            items.Add(item);
        }

        public void Clear()
        {
            items.Clear();
        }

        public bool Contains(T item)
        {
            return items.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Returns the List<T> enumerator, so changing the list during a foreach throws.
            return items.GetEnumerator();
        }

        public int IndexOf(T item)
        {
            return items.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            items.Insert(index, item);
        }

        public bool Remove(T item)
        {
            return items.Remove(item);
        }

        public void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }

        /// <summary>
        /// The explicit non-generic IEnumerable member required by IList&lt;T&gt;; it hands out the
        /// same enumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
