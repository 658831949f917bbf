/*
 * Checks the collection types: BitMask and LongBitMask as sets of ids in 32 and 64 bits,
 * OrderedList keeping ascending order through add, indexer set, insert and resort, MinBinaryHeap
 * popping in ascending order, and StringReader splitting text into values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GallaVia.Lists;
using Xunit;

namespace GallaVia.Tests
{
    public class CollectionTests
    {
        [Fact]
        public void BitMaskHoldsIdsZeroToThirtyOne()
        {
            // FromIDs takes ids in any order, so (3, 1) equals the list {1, 3} and the OR of the
            // two single-id masks.
            var mask = BitMask.FromIDs(3, 1);
            Assert.Equal(mask, BitMask.FromIDs(new List<int> { 1, 3 }));
            Assert.Equal(BitMask.FromID(1) | BitMask.FromID(3), mask);
            mask.AddID(31);
            mask.RemoveID(1);
            Assert.True(mask.ContainsID(31) && mask.ContainsID(3) && !mask.ContainsID(1));
            // ToArray lists the set ids in ascending order; after adding 31 and removing 1, the
            // mask holds 3 and 31.
            Assert.Equal(new[] { 3, 31 }, mask.ToArray());
            Assert.Equal(BitMask.FromID(3), mask & BitMask.FromIDs(2, 3));
            Assert.Equal(BitMask.FromID(31), mask ^ BitMask.FromID(3));
            Assert.Equal(BitMask.Everything, ~BitMask.Nothing);
            Assert.True(BitMask.Nothing == new BitMask(0) && mask != BitMask.Nothing);
        }

        [Fact]
        public void LongBitMaskHoldsIdsZeroToSixtyThree()
        {
            Assert.Equal(1L << 40, LongBitMask.FromIDs(new List<int> { 40 }).Value);
            var mask = LongBitMask.FromIDs(63, 40, 2);
            Assert.Equal(mask, LongBitMask.FromIDs(new List<int> { 2, 40, 63 }));
            Assert.Equal(new[] { 2, 40, 63 }, mask.ToArray());
            mask.RemoveID(63);
            Assert.Equal(LongBitMask.FromID(40), mask & ~LongBitMask.FromID(2));
            Assert.Equal(mask, LongBitMask.FromID(40) | LongBitMask.FromID(2));
            Assert.Equal(LongBitMask.Nothing, mask ^ mask);

            // Widening BitMask.Everything gives LongBitMask.Everything, and casting the mask {2,
            // 40} back to BitMask gives {2}.
            LongBitMask widened = BitMask.Everything;
            Assert.Equal(LongBitMask.Everything, widened);
            Assert.Equal(BitMask.FromID(2), (BitMask)mask);
        }

        [Fact]
        public void OrderedListKeepsAscendingOrder()
        {
            var list = new OrderedList<int>(new[] { 9, 1, 5 });
            // The constructor sorts {9, 1, 5}; Add returns the index where the item lands, 1 for
            // the 3, and a negative value when it refuses the duplicate 5.
            Assert.Equal(1, list.Add(3));
            Assert.True(list.Add(5) < 0);
            Assert.Equal(new[] { 1, 3, 5, 9 }, list.ToArray());
            Assert.True(list.Contains(3));
            Assert.True(list.Remove(3));
            Assert.False(list.Remove(3));
            Assert.False(list.Contains(3));

            // With duplicates allowed, both 2s are kept and AddRange returns (3, 0) for these
            // three items.
            var duplicates = new OrderedList<int>(true);
            Assert.Equal((3, 0), duplicates.AddRange(new[] { 2, 1, 2 }));
            Assert.Equal(new[] { 1, 2, 2 }, duplicates.ToArray());
        }

        [Fact]
        public void OrderedListIndexerReplacesOnlyWhatFits()
        {
            // A set through the indexer succeeds only if the new value still lies strictly between
            // its neighbours; on {0, 6, 10}, 11 and -1 fall outside, and 10 equals the next item,
            // which only AllowDuplicates accepts.
            var list = new OrderedList<int>(new[] { 1, 5, 9 });
            list[1] = 6;
            list[0] = 0;
            list[2] = 10;
            Assert.Equal(new[] { 0, 6, 10 }, list.ToArray());
            Assert.Throws<ArgumentException>(() => list[1] = 11);
            Assert.Throws<ArgumentException>(() => list[1] = -1);
            Assert.Throws<ArgumentException>(() => list[1] = 10);

            list.AllowDuplicates = true;
            list[1] = 10;
            Assert.Equal(new[] { 0, 10, 10 }, list.ToArray());
        }

        class Box : IComparable<Box>
        {
            public int Value;
            public int CompareTo(Box other) => Value.CompareTo(other.Value);
        }

        /// <summary>
        /// Shelf re-exposes OrderedList's Insert and SortAt through public wrappers, and Box is
        /// mutable, so a stored value can change in place.
        /// </summary>
        class Shelf : OrderedList<Box>
        {
            public Shelf(params int[] values) : base(values.Select(v => new Box { Value = v })) { }
            public new void Insert(int index, Box item) => base.Insert(index, item);
            public new void SortAt(int index) => base.SortAt(index);
            public int[] Values => this.Select(b => b.Value).ToArray();
        }

        [Fact]
        public void OrderedListInsertAndSortKeepAscendingOrder()
        {
            var shelf = new Shelf(1, 3, 5);
            // Insert at a chosen index succeeds only where the item keeps the order: 2 at 1 and 9
            // at the end fit, while 4 at 0 and a duplicate 1 at 1 throw.
            shelf.Insert(1, new Box { Value = 2 });
            shelf.Insert(4, new Box { Value = 9 });
            Assert.Equal(new[] { 1, 2, 3, 5, 9 }, shelf.Values);
            Assert.Throws<ArgumentException>(() => shelf.Insert(0, new Box { Value = 4 }));
            Assert.Throws<ArgumentException>(() => shelf.Insert(1, new Box { Value = 1 }));

            // The 9 set to 0 is moved to the front by SortAt, then that same box, now first and
            // set to 8, is moved to the end.
            shelf[4].Value = 0;
            shelf.SortAt(4);
            shelf[0].Value = 8;
            shelf.SortAt(0);
            Assert.Equal(new[] { 1, 2, 3, 5, 8 }, shelf.Values);
        }

        [Fact]
        public void MinBinaryHeapPopsInAscendingOrder()
        {
            // Removing 26 from inside the heap keeps Peek on the least item, and popping until
            // Empty gives the rest in ascending order; an empty heap throws on both Peek and Pop.
            var heap = new MinBinaryHeap<int>(new[] { 6, 21, 5, 26, 43, 32, 7 });
            Assert.True(heap.Contains(26));
            Assert.True(heap.Remove(26));
            Assert.False(heap.Remove(26));
            Assert.False(heap.Contains(26));
            Assert.Equal(5, heap.Peek());

            var popped = new List<int>();
            while (!heap.Empty) popped.Add(heap.Pop());
            Assert.Equal(new[] { 5, 6, 7, 21, 32, 43 }, popped);
            Assert.Throws<IndexOutOfRangeException>(() => heap.Peek());
            Assert.Throws<IndexOutOfRangeException>(() => heap.Pop());
        }

        [Fact]
        public void StringReaderReadsQuotedTextNumbersAndWords()
        {
            Assert.Equal(new List<string> { "5" }, StringReader.ReadAllValues("5"));
            // Here commas, semicolons, spaces and parentheses all separate values, quoted text
            // becomes one value without its quotes, and numbers keep their sign, exponent and
            // leading dot.
            Assert.Equal(new List<string> { "say hi", "-1.5E-3", "word2", ".5" },
                StringReader.ReadAllValues("\"say hi\", -1.5E-3; word2 (.5)"));

            // Once no value is left, HasNextValue is false and ReadNextValue returns an empty
            // string.
            var reader = new StringReader("a 12");
            Assert.True(reader.HasNextValue());
            Assert.Equal("a", reader.ReadNextValue());
            Assert.Equal("12", reader.ReadNextValue());
            Assert.False(reader.HasNextValue());
            Assert.Equal("", reader.ReadNextValue());
        }

        [Fact]
        public void ObsoleteReadNextValueWalksTheLine()
        {
            string line = "x 3 \"y z\"";
#pragma warning disable CS0618
            Assert.Equal("x", Auxiliar.ReadNextValue(ref line));
            Assert.Equal("3", Auxiliar.ReadNextValue(ref line));
            Assert.Equal("y z", Auxiliar.ReadNextValue(ref line));
            Assert.Equal("", Auxiliar.ReadNextValue(ref line));
#pragma warning restore CS0618
        }
    }
}
