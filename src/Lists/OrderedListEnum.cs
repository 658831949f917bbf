/*
 * Walks an OrderedList by index from before its first item; Current is default before the first
 * MoveNext and after the end, and Reset only rewinds the index.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GallaVia.Lists
{
	public class OrderedListEnum<T> : IEnumerator<T> where T : IComparable<T>
	{
		private readonly OrderedList<T> list;
		private int index = -1;

		public T Current { get; private set; } = default;

		public OrderedListEnum(OrderedList<T> list) => this.list = list ?? throw new ArgumentNullException(nameof(list));

		object IEnumerator.Current => Current;

		public bool MoveNext()
		{
			if (++index < list.Count)
			{
				Current = list[index];
				return true;
			}
			Current = default;
			return false;
		}

		public void Reset() => index = -1;

		public void Dispose() { }
	}
}
