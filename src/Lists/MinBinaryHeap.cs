/*
 * Keeps items in a List laid out as an array-backed binary min-heap, where Add, Pop and Remove
 * keep each item no larger than the items at 2p+1 and 2p+2, so the smallest item sits at position
 * 0. Add appends the item and sifts it up. Pop moves the last item to the root and sifts it down.
 * Remove swaps the target with the last item, drops it, and sifts the moved item whichever way it
 * needs. Lookups by value walk the tree from the root and skip any subtree whose root is already
 * larger than the item.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MoreLinq;

namespace GallaVia.Lists
{
    public class MinBinaryHeap<T> where T : IComparable<T>
    {
        /// <summary>
        /// Reads and writes slots in storage order, not sorted order. The setter replaces a value
        /// in place without sifting, so after a write the caller must call Sort with the new value
        /// to restore heap order.
        /// </summary>
        public T this[int index]
        {
            get
            {
                if (IsValid(index)) return list[index];
                else throw new IndexOutOfRangeException();
            }
            set
            {
                if (IsValid(index)) list[index] = value;
                else throw new IndexOutOfRangeException();
            }
        }
        public int Count => list.Count;
        public bool Empty => Count == 0;
        public int Capacity { get => list.Capacity; set => list.Capacity = value; }

        /// <summary>
        /// Backing storage; every constructor replaces this initial list with its own.
        /// </summary>
        protected List<T> list = new List<T>();

        public MinBinaryHeap() => list = new List<T>();
        public MinBinaryHeap(int capacity) => list = new List<T>(capacity);
        public MinBinaryHeap(T startingElement) : this() => Add(startingElement);
        /// <summary>
        /// Sizes the list to the collection's count up front, then inserts each item through Add so
        /// each one is sifted into place. The collection is enumerated once by Count and again by
        /// AddRange.
        /// </summary>
        public MinBinaryHeap(IEnumerable<T> collection)
        {
            list = new List<T>(collection.Count());
            AddRange(collection);
        }

        protected bool IsValid(int index) => index >= 0 && index < Count;

        public void Add(T item)
        {
            list.Add(item);
            SortUpAt(list.Count - 1);
        }
        public void AddRange(IEnumerable<T> collection) => collection.ForEach(item => Add(item));
        public void Clear() => list.Clear();
        /// <summary>
        /// Uses storage order, so index 1 is not the second-smallest item.
        /// </summary>
        public T ElementAt(int index) => list.ElementAt(index);
        public T ElementAtOrDefault(int index) => list.ElementAtOrDefault(index);
        /// <summary>
        /// Integer division truncates toward zero: position 4 has parent (4-1)/2 = 1, and position
        /// 0 gets (0-1)/2 = 0, which is itself.
        /// </summary>
        protected int GetParentPos(int pos) => (pos - 1) / 2;
        /// <summary>
        /// Position 1 has children 3 and 4; position 4 has children 9 and 10.
        /// </summary>
        protected int GetLeftChildPos(int pos) => 2 * pos + 1;
        protected int GetRightChildPos(int pos) => 2 * pos + 2;
        private int IndexOf(T item) => IndexOf(item, 0);
        /// <summary>
        /// Searches depth-first from index, left subtree before right. A subtree is abandoned when
        /// its root is greater than item, because every descendant is at least as large as its
        /// root. Matching uses Equals, so an item that compares equal but is not Equals keeps the
        /// search going into the children. Returns -1 when nothing matches, and callers test that
        /// with IsValid.
        /// </summary>
        private int IndexOf(T item, int index)
        {
            if (!IsValid(index) || (item.CompareTo(list[index]) < 0))
                return -1;
            else if (item.Equals(list[index]))
                return index;

            var indexFromLeftChild = IndexOf(item, GetLeftChildPos(index));
            return IsValid(indexFromLeftChild) ? indexFromLeftChild : IndexOf(item, GetRightChildPos(index));
        }
        public bool Contains(T item) => IsValid(IndexOf(item));
        public T Peek()
        {
            if (Empty) throw new IndexOutOfRangeException("Heap is empty");
            return list[0];
        }
        /// <summary>
        /// Returns default(T) on an empty heap instead of throwing.
        /// </summary>
        public T PeekOrDeault() => !Empty ? list[0] : default;
        /// <summary>
        /// Example: for [1,3,2], result is 1, the 2 moves to the root giving [2,3], and SortDownAt
        /// leaves it there because 2 is not bigger than 3. With one element, the root overwrites
        /// itself, RemoveAt empties the list, and the sift does nothing.
        /// </summary>
        public T Pop()
        {
            if (Empty) throw new IndexOutOfRangeException("Heap is empty");

            var result = list[0];

            list[0] = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);

            SortDownAt(0);

            return result;
        }
        /// <summary>
        /// Swapping the target with the last slot lets RemoveAt drop it from the end. The item
        /// moved into the hole may be smaller than its new parent or larger than its children, so
        /// SortAt tries both directions. When the target was already last, the index is invalid
        /// after removal and SortAt does nothing.
        /// </summary>
        public bool Remove(T item)
        {
            var index = IndexOf(item);
            if (index >= 0)
            {
                Swap(index, Count - 1);
                list.RemoveAt(Count - 1);
                SortAt(index);
                return true;
            }
            return false;
        }
        /// <summary>
        /// IndexOf returns -1 for an absent item, and every sift method does nothing on an invalid
        /// index, so these calls have no effect for items not in the heap.
        /// </summary>
        public void Sort(T item) => SortAt(IndexOf(item));
        public void SortDown(T item) => SortDownAt(IndexOf(item));
        public void SortUp(T item) => SortUpAt(IndexOf(item));
        /// <summary>
        /// Runs both sifts at the same index, so an item whose value may have risen or fallen lands
        /// correctly either way.
        /// </summary>
        protected void SortAt(int index)
        {
            SortUpAt(index);
            SortDownAt(index);
        }
        /// <summary>
        /// Swaps the item with its smaller child while that child is smaller, and stops when no
        /// child is smaller or the item reaches a leaf. With two children, the right one is chosen
        /// only when the left is bigger than it, so ties go to the left. With only a left child,
        /// which is the last parent when Count is even, just that child is compared.
        /// </summary>
        protected void SortDownAt(int index)
        {
            while (IsValid(index))
            {
                var childLeftPos = GetLeftChildPos(index);
                var childRightPos = GetRightChildPos(index);

                if (IsValid(childRightPos))
                {
                    if (list[childLeftPos].IsBiggerThan(list[childRightPos]))
                    {
                        if (list[index].IsBiggerThan(list[childRightPos]))
                        {
                            Swap(index, childRightPos);
                            index = childRightPos;
                        }
                        else return;
                    }
                    else if (list[index].IsBiggerThan(list[childLeftPos]))
                    {
                        Swap(index, childLeftPos);
                        index = childLeftPos;
                    }
                    else return;
                }
                else if (IsValid(childLeftPos) && list[index].IsBiggerThan(list[childLeftPos]))
                {
                    Swap(index, childLeftPos);
                    index = childLeftPos;
                }
                else return;
            }
        }
        /// <summary>
        /// Swaps the item with its parent while it is strictly smaller, so equal items never pass
        /// each other upward. At index 0 the computed parent is 0 itself, and the loop ends there
        /// when the item is not smaller than itself.
        /// </summary>
        protected void SortUpAt(int index)
        {
            while (IsValid(index))
            {
                var parentPos = GetParentPos(index);
                if (IsValid(parentPos) && list[index].IsSmallerThan(list[parentPos]))
                {
                    Swap(index, parentPos);
                    index = parentPos;
                }
                else return;
            }
        }
        protected void Swap(int indexA, int indexB) => (list[indexB], list[indexA]) = (list[indexA], list[indexB]);
    }
}
