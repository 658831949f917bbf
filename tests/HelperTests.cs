/*
 * Checks the helper extensions and small types with worked numbers: Roman numerals, Bounds and
 * BoundedInt range checks and arithmetic, Hideable values, collection, random, TimeSpan, colour,
 * flag, comparison and string helpers, Accelerate and the physics formulas, and Singleton reset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using GallaVia.Physics;
using Xunit;

namespace GallaVia.Tests
{
    public class HelperTests
    {
        [Fact]
        public void RomanNumeralsGoBothWays()
        {
            Assert.Equal("MCMXCIV", 1994.ToRoman());
            Assert.Equal("MMMCMXCIX", 3999.ToRoman());
            // 0 gives an empty string; parsing ignores case, but a trailing space makes the whole
            // input give 0.
            Assert.Equal("", 0.ToRoman());
            Assert.Equal(1994, "MCMXCIV".FromRoman());
            Assert.Equal(14, "xiv".FromRoman());
            Assert.Equal(0, "XIV ".FromRoman());
        }

        [Fact]
        public void BoundsRefuseValuesOutside()
        {
            // Bounds keeps Min at or below Max: a reversed constructor, or a setter that would
            // cross the other end, throws, while widening is allowed.
            var bounds = new Bounds(2, 7);
            Assert.Throws<ArgumentOutOfRangeException>(() => new Bounds(3, 2));
            Assert.Throws<ArgumentOutOfRangeException>(() => bounds.Min = 8);
            Assert.Throws<ArgumentOutOfRangeException>(() => bounds.Max = 1);
            bounds.Max = 10;
            Assert.Equal(new Bounds(2, 10), bounds);
            Assert.True(bounds.IsWithin(10) && bounds.IsOutside(11));

            // BoundedInt refuses a value outside its bounds, and also new bounds that would leave
            // out its current value of 10.
            var value = new BoundedInt(5, 0, 10);
            value.Value = 10;
            Assert.Throws<ArgumentOutOfRangeException>(() => value.Value = 11);
            Assert.Throws<ArgumentOutOfRangeException>(() => value.Bounds = new Bounds(0, 9));
            Assert.Equal(10, (int)value);
        }

        [Fact]
        public void BoundsArithmeticAndEquality()
        {
            var b = new Bounds(1, 3);
            // Bounds add pairwise and a number shifts or scales both ends; multiplying by -1 would
            // put Min above Max and throws, and ~ complements each end and swaps them, so (1, 3)
            // becomes (-4, -2).
            Assert.True(b + new Bounds(1, 2) == new Bounds(2, 5));
            Assert.True(b - 1 == new Bounds(0, 2));
            Assert.True(b * 2 == new Bounds(2, 6));
            Assert.True(new Bounds(4, 8) / 2 == new Bounds(2, 4));
            Assert.True(b * new Bounds(2, 3) == new Bounds(2, 9));
            Assert.Throws<ArgumentOutOfRangeException>(() => b * -1);
            Assert.True(~b == new Bounds(-4, -2));
            // ++ raises both ends by one; Equals accepts a boxed Bounds but not its string form or
            // null.
            b++;
            Assert.Equal("(2,4)", b.ToString());
            Assert.True(b == (object)new Bounds(2, 4));
            Assert.True(b != (object)"(2,4)");
            Assert.False(b.Equals(null));
        }

        [Fact]
        public void HideableReportsDefaultWhileHidden()
        {
            // While hidden, Value and TryGetValue give the default, ToString masks the text and
            // setting Value is ignored; ForceGetValue and SetValue with true reach the real value.
            var secret = new Hideable<string>("real", "none");
            Assert.Equal("none", secret.Value);
            Assert.False(secret.TryGetValue(out string value));
            Assert.Equal("none", value);
            Assert.Equal("?????", secret.ToString());
            secret.Value = "dropped";
            Assert.Equal("real", secret.ForceGetValue());
            secret.SetValue("forced", true);

            secret.IsVisible = true;
            Assert.True(secret.TryGetValue(out value));
            Assert.Equal("forced", value);
            // Once visible, the implicit conversion gives the real value; an int converted to
            // Hideable starts hidden, so casting back gives 0 until GetValue(true).
            string converted = secret;
            Assert.Equal("forced", converted);

            Hideable<int> hidden = 5;
            Assert.Equal(0, (int)hidden);
            Assert.Equal(5, hidden.GetValue(true));
        }

        [Fact]
        public void CollectionHelpers()
        {
            var dictionary = new Dictionary<string, int>();
            // GetOrAdd keeps the first value stored for a key, so the second call's 2 is not
            // stored.
            Assert.Equal(1, dictionary.GetOrAdd("a", 1));
            Assert.Equal(1, dictionary.GetOrAdd("a", () => 2));
            Assert.Equal(2, new[] { 5, 6, 7 }.IndexOf(i => i > 6));
            Assert.Equal(-1, new[] { 5, 6, 7 }.IndexOf(8));
            Assert.True(new[] { "x", "yy" }.TryGetFirst(s => s.Length == 2, out string first));
            Assert.Equal("yy", first);
            Assert.False(new[] { "x" }.TryGetFirst(s => s.Length == 2, out first));
            Assert.Equal(new[] { "ab", "c" }, new[] { "ab", "ad", "c" }.DistinctBy(s => s[0]));
            Assert.True(new List<int> { 4, 5 }.TryFindIndex(i => i == 5, out int index));
            Assert.Equal(1, index);
            Assert.False(new List<int> { 4, 5 }.TryFindIndex(i => i == 6, out _));
        }

        [Fact]
        public void RandomPicksByValue()
        {
            int[] items = { 10, 20, 30 };
            // With a fixed fraction the pick is repeatable: 0 gives the first of three items and
            // 0.4 the second.
            Assert.Equal(10, items.Random(0f));
            Assert.Equal(20, items.Random(0.4f));
            Assert.Equal(10, items.Random(0.99f));
            // With weights 1 and 3 the total is 4, and 0.5 of it is 2, past the 1 of "one", so
            // "three" is picked; empty or null input gives the default, and all-zero weights still
            // give the first item.
            Assert.Equal("three", new[] { "one", "three" }.WeightedRandom(s => s == "one" ? 1f : 3f, 0.5f));
            Assert.Equal(0, new int[0].RandomOrDefault(0.5f));
            Assert.Equal(0, ((IEnumerable<int>)null).RandomOrDefault(0.5f));
            Assert.Equal(10, items.WeightedRandom(i => 0f, 0f));
        }

        [Fact]
        public void TimeSpanHelpers()
        {
            var second = TimeSpan.FromSeconds(1);
            Assert.Equal(second, TimeSpan.Zero.AtLeast(second));
            Assert.Equal(second, TimeSpan.FromMinutes(1).AtMost(second));
            Assert.Equal(second, TimeSpan.FromHours(1).Clamp(TimeSpan.Zero, second));
            // 1 s times 1.5 is 1500 ms, divided by 4 is 250 ms, and times the long 3 is 3 s.
            Assert.Equal(TimeSpan.FromMilliseconds(1500), second.MultiplyBy(1.5f));
            Assert.Equal(TimeSpan.FromMilliseconds(250), second.DivideBy(4f));
            Assert.Equal(TimeSpan.FromSeconds(3), second.MultiplyBy(3L));
        }

        [Fact]
        public void ValueHelpers()
        {
            // Colours match when every channel differs by at most the precision: differences of 2
            // pass, 3 fails.
            Assert.True(Color.FromArgb(255, 10, 20, 30).Approximately(Color.FromArgb(255, 12, 18, 30), 2));
            Assert.False(Color.FromArgb(255, 10, 20, 30).Approximately(Color.FromArgb(255, 13, 20, 30), 2));
            // The 2 by 2 rectangle at (1, 2) gives its points as tuples, holding x while y runs
            // through its values.
            Assert.Equal(new[] { (1, 2), (1, 3), (2, 2), (2, 3) }, new Rectangle(1, 2, 2, 2).GetPoints());
            Assert.Equal(1, "abc".IndexOfAny('c', 'b'));
            Assert.Equal(-1, "abc".IndexOfAny('x'));
            Assert.Equal("HelloBigWorld", "hello big__world".ToPascalCase(' ', '_'));

            var flags = FileAttributes.Hidden | FileAttributes.ReadOnly;
            Assert.True(flags.HasAllFlags(FileAttributes.Hidden, FileAttributes.ReadOnly));
            Assert.False(flags.HasAllFlags(FileAttributes.Hidden, FileAttributes.System));
            Assert.True(flags.HasAnyFlag(FileAttributes.System, FileAttributes.Hidden));
            // HasSingleFlag is true when exactly one of the given flags is set: Hidden with
            // ReadOnly finds two, Hidden with System finds one.
            Assert.False(flags.HasSingleFlag(FileAttributes.Hidden, FileAttributes.ReadOnly));
            Assert.True(flags.HasSingleFlag(FileAttributes.Hidden, FileAttributes.System));

            Assert.True(2.IsBiggerThan(1) && 1.IsSmallerThan(2) && 2.IsBiggerThanOrEqualTo(2));
            Assert.True(2.IsSmallerThanOrEqualTo(2) && 2.IsComparativelyEqualTo(2) && !1.IsBiggerThan(1));
        }

        [Fact]
        public void ReaderAndEnumeratorHelpers()
        {
            using (var reader = new StreamReader(new MemoryStream(System.Text.Encoding.UTF8.GetBytes("a\nb"))))
                Assert.Equal(new[] { "a", "b" }, reader.ReadAllLines());

            Assert.Equal(new[] { 1, 2 }, new List<int> { 1, 2 }.GetEnumerator().ToIEnumerable());
            Assert.Equal(new List<int> { 1, 2 }, ((IEnumerator<int>)new List<int> { 1, 2 }.GetEnumerator()).ToList());
            var seen = new List<(int, int)>();
            ((IEnumerator<int>)new List<int> { 7, 8 }.GetEnumerator()).For((item, i) => seen.Add((item, i)));
            Assert.Equal(new[] { (7, 0), (8, 1) }, seen);
        }

        [Fact]
        public void PhysicsWorkedExamples()
        {
            Assert.Equal(24f, Physics.Physics.GetPositionAfter(0, 2, 4, 3));
            Assert.Equal(3f, Physics.Physics.GetTimeToPosition(0, 2, 4, 24));
            // All four cases fit moving the value toward the target by 5 × 3 = 15 without passing
            // it: 10 reaches 25, 45 stops at 50, 50 drops to 35 and 10 stops at 4.
            Assert.Equal(25, 10.Accelerate(50, 5, 3));
            Assert.Equal(50.0, 45.0.Accelerate(50, 5, 3));
            Assert.Equal(35L, 50L.Accelerate(10, 5, 3));
            Assert.Equal(4f, 10f.Accelerate(4, 5, 3));
        }

        [Fact]
        public void StringDistances()
        {
            // HammingDistance gives -1 for strings of different lengths; kitten to sitting takes 3
            // edits, and an empty string is as far from another as that string's length.
            Assert.Equal(1, "abc".HammingDistance("abd"));
            Assert.Equal(-1, "abc".HammingDistance("ab"));
            Assert.Equal(3, "kitten".LevenshteinDistance("sitting"));
            Assert.Equal(3, "".LevenshteinDistance("abc"));
            Assert.Equal(2, "ab".MeasureDistance(""));
        }

        /// <summary>
        /// Counter reaches the shared Instance through a static property; after ResetInstance, the
        /// next access gives a different instance.
        /// </summary>
        class Counter : Singleton<Counter>
        {
            public static Counter Get => Instance;
        }

        [Fact]
        public void SingletonKeepsOneInstanceUntilReset()
        {
            var first = Counter.Get;
            Assert.Same(first, Counter.Get);
            Counter.ResetInstance();
            Assert.NotSame(first, Counter.Get);
        }
    }
}
