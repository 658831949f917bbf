/*
 * Keeps items in ascending CompareTo order inside a List<T>, placing each new item with a binary
 * search so no full sort is needed. Add and AddRange are the public way in. The protected Insert
 * and Replace let subclasses place an item at a chosen index after checking that it fits between
 * its neighbours. SortAt, SortUpAt and SortDownAt move one out-of-place element by adjacent swaps.
 * AllowDuplicates decides whether an item equal to one already present is added or rejected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GallaVia.Lists
{
	public class OrderedList<T> : IEnumerable<T> where T : IComparable<T>
	{
		private readonly List<T> list;

		#region Properties
		/// <summary>
		/// Setting goes through Replace, which throws unless the new value still fits between its
		/// neighbours.
		/// </summary>
		public T this[int index] { get => list[index]; set => Replace(index, value); }

		/// <summary>
		/// Checked on each add or insert only; switching it off does not remove duplicates already
		/// stored.
		/// </summary>
		public bool AllowDuplicates { get; set; }

		public int Count { get => list.Count; }

		public int Capacity { get => list.Capacity; set => list.Capacity = value; }
		#endregion

		#region Constructors
		public OrderedList() => list = new List<T>();

		public OrderedList(bool allowDuplicates)
		{
			AllowDuplicates = allowDuplicates;
			list = new List<T>();
		}

		public OrderedList(int capacity) => list = new List<T>(capacity);

		public OrderedList(int capacity, bool allowDuplicates)
		{
			AllowDuplicates = allowDuplicates;
			list = new List<T>(capacity);
		}

		public OrderedList(IEnumerable<T> collection)
		{
			// Count() enumerates the collection once to size the list, and AddRange enumerates it
			// again.
			list = new List<T>(collection.Count());
			AddRange(collection);
		}

		public OrderedList(IEnumerable<T> collection, bool allowDuplicates)
		{
			AllowDuplicates = allowDuplicates;
			list = new List<T>(collection.Count());
			AddRange(collection);
		}
		#endregion

		#region Public functions
		/// <summary>
		/// BinarySearch returns the complement of the insertion point when the item is absent:
		/// adding 2 to [1, 3] gets ~1 = -2, inserts at 1 and returns 1. A duplicate is inserted at
		/// the found index, ahead of an equal item. A rejected duplicate returns the complement of
		/// its index, which is always negative.
		/// </summary>
		public int Add(T item)
		{
			int index = IndexOf(item);
			if (index < 0)
			{
				index = ~index;
				list.Insert(index, item);
				return index;
			}
			else if (AllowDuplicates)
			{
				list.Insert(index, item);
				return index;
			}
			else return ~index;
		}

		public (int added, int failed) AddRange(IEnumerable<T> collection)
		{
			int added = 0, failed = 0;
			// Negative results from Add are the rejected duplicates and are counted as failed.
			foreach (T item in collection) if (Add(item) >= 0) added++; else failed++;
			return (added, failed);
		}

		public void Clear() => list.Clear();

		public bool Contains(T item) => list.BinarySearch(item) >= 0;

		public T ElementAtOrDefault(int index) => list.ElementAtOrDefault(index);

		public IEnumerator<T> GetEnumerator() => new OrderedListEnum<T>(this);

		IEnumerator IEnumerable.GetEnumerator() => new OrderedListEnum<T>(this);

		public int IndexOf(T item) => list.BinarySearch(item);

		/// <summary>
		/// The result is only meaningful when the comparer orders items the same way the list is
		/// stored.
		/// </summary>
		public int IndexOf(T item, IComparer<T> comparer) => list.BinarySearch(item, comparer);

		/// <summary>
		/// Inserts an item into the list at the given index. Does not re-sort.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="item"></param>
		protected virtual void Insert(int index, T item)
		{
			// Index may equal Count, which appends after the last item.
			if (index < 0 || index > list.Count) throw new ArgumentOutOfRangeException();

			if ((index - 1 >= 0 && item.CompareTo(list[index - 1]) < 0) ||
				(index < list.Count && item.CompareTo(list[index]) > 0))
			{
				throw new ArgumentException("Item does not fit into index provided");
			}

			if (!AllowDuplicates && (
				(index < list.Count && item.CompareTo(list[index]) == 0) ||
				(index - 1 >= 0 && item.CompareTo(list[index - 1]) == 0))
				)
			{
				throw new ArgumentException("Duplicates are not currently allowed");
			}

			list.Insert(index, item);
		}

		/// <summary>
		/// Replaces the item at the given index with another item. Does not re-sort.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="item"></param>
		protected virtual void Replace(int index, T item)
		{
			if (index < 0 || index > list.Count) throw new ArgumentOutOfRangeException();

			// Only the neighbours at index - 1 and index + 1 are compared; the item being replaced
			// is not.
			if ((index - 1 >= 0 && item.CompareTo(list[index - 1]) < 0) ||
				(index + 1 < list.Count && item.CompareTo(list[index + 1]) > 0))
			{
				throw new ArgumentException("Item does not fit into index provided");
			}

			if (!AllowDuplicates && (
				(index + 1 < list.Count && item.CompareTo(list[index + 1]) == 0) ||
				(index - 1 >= 0 && item.CompareTo(list[index - 1]) == 0))
				)
			{
				throw new ArgumentException("Duplicates are not currently allowed");
			}

			list[index] = item;
		}

		/// <summary>
		/// Moves one out-of-place element in whichever direction it belongs. For [1, 5, 3, 7],
		/// SortAt(1) finds 5 greater than 3 and swaps them to give [1, 3, 5, 7].
		/// </summary>
		protected virtual void SortAt(int index)
		{
			if (index > 0 && list[index].CompareTo(list[index - 1]) < 0) SortUpAt(index);
			else if (index + 1 < Count && list[index].CompareTo(list[index + 1]) > 0) SortDownAt(index);
		}

		protected virtual void SortUpAt(int index)
		{
			if (index < 0 || !(index < Count)) return;
			while (index > 0 && list[index].CompareTo(list[index - 1]) < 0)
			{
				Swap(index, index - 1);
				index--;
			}
		}

		protected virtual void SortDownAt(int index)
		{
			if (index < 0 || !(index < Count)) return;
			while (index < Count - 1 && list[index].CompareTo(list[index + 1]) > 0)
			{
				Swap(index, index + 1);
				index++;
			}
		}

		public virtual bool Remove(T item)
		{
			// Binary search finds one matching item, so with duplicates only one copy is removed
			// per call.
			int index = IndexOf(item);
			if (index < 0) return false;
			list.RemoveAt(index);
			return true;
		}

		public virtual void RemoveAt(int index) => list.RemoveAt(index);
		#endregion

		/// <summary>
		/// Tuple assignment exchanges the two slots without a temporary.
		/// </summary>
		protected virtual void Swap(int indexA, int indexB) => (list[indexB], list[indexA]) = (list[indexA], list[indexB]);
	}
}
