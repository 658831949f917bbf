/*
 * Provides general-purpose extension methods used across the namespace: sequence and enumerator
 * helpers, dictionary lookups that fill in or fall back to a default, picking elements from a
 * caller-supplied random number, TimeSpan arithmetic on ticks, color tolerance checks, string and
 * enum-flag helpers, and thin comparison wrappers. The methods are independent static helpers with
 * no shared state, and several hand rounding, clamping and tolerance checks to Mathn. Random,
 * RandomOrDefault and WeightedRandom take the random number as an argument rather than drawing
 * one, so a given value always selects the same element from the same sequence.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

using System.Security.Cryptography;
using MoreLinq;

namespace GallaVia {
	public static class Extensions {

		/// <summary>
		/// Lazily yields only the first element seen for each key and skips later elements whose
		/// key the set already holds, so the order of first appearance is kept.
		/// </summary>
		public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector) {
			HashSet<TKey> seenKeys = new HashSet<TKey>();
			foreach (TSource element in source)
				if (seenKeys.Add(keySelector(element)))
					yield return element;
		}

		public static IEnumerable<string> SelectToString<T>(this IEnumerable<T> source) {
			return source.Select(t => t.ToString());
		}

		public static IEnumerable<string> SelectToString<T>(this IEnumerable<T> source, Func<T, string> func) {
			return source.Select(t => func(t));
		}

		public static List<string> ToStringList<T>(this IEnumerable<T> source) {
			return source.SelectToString().ToList();
		}

		public static List<string> ToStringList<T>(this IEnumerable<T> source, Func<T, string> func) {
			return source.SelectToString(func).ToList();
		}

		/// <summary>
		/// The class constraint lets a null result mean no match, so a matching element that is
		/// itself null also reports false.
		/// </summary>
		public static bool TryGetFirst<T>(this IEnumerable<T> source, Func<T, bool> func, out T value) where T : class {
			value = source.FirstOrDefault(func);
			return value is not null;
		}

		/// <summary>
		/// Returns the zero-based position of the first element satisfying the predicate, or -1
		/// once the whole sequence is scanned without a match.
		/// </summary>
		public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> func) {
			int i = 0;
			foreach (T t in source) {
				if (func(t))
					return i;
				i++;
			}
			return -1;
		}

		public static void AddMultiple<T>(this List<T> list, params T[] objects) {
			list.AddRange(objects);
		}


		/// <summary>
		/// Stores defaultValue under the key only when the key is absent, then returns whatever the
		/// dictionary holds for it.
		/// </summary>
		public static TValue GetOrAdd<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue) {
			if (!dictionary.TryGetValue(key, out TValue value))
				dictionary[key] = value = defaultValue;
			return value;
		}

		/// <summary>
		/// The factory runs only on a miss, so defaults are not built for keys that already exist.
		/// </summary>
		public static TValue GetOrAdd<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, Func<TValue> defaultValueGetter) {
			if (!dictionary.TryGetValue(key, out TValue value))
				dictionary[key] = value = defaultValueGetter();
			return value;
		}




		 




		/// <summary>
		/// Converts an IEnumerator to a "callback style" IEnumerable
		/// </summary>
		public static IEnumerable<T> ToIEnumerable<T>(this IEnumerator<T> enumerator) {
			// Wraps the enumerator lazily; a null enumerator yields nothing, and because the same
			// enumerator is consumed, a second pass after it is exhausted yields nothing.
			if (enumerator != null)
				while (enumerator.MoveNext())
					yield return enumerator.Current;
		}

		/// <summary>
		/// Returns null rather than an empty list for a null enumerator; TrimExcess drops spare
		/// capacity left over from list growth.
		/// </summary>
		public static List<T> ToList<T>(this IEnumerator<T> enumerator) {
			if (enumerator == null)
				return null;
			List<T> list = new List<T>();
			while (enumerator.MoveNext())
				list.Add(enumerator.Current);
			list.TrimExcess();
			return list;
		}

		public static void ForEach<T>(this IEnumerator<T> enumerator, Action<T> action) {
			if (enumerator == null)
				return;
			while (enumerator.MoveNext())
				action(enumerator.Current);
		}

		public static void For<T>(this IEnumerator<T> enumerator, Action<T, int> action) {
			if (enumerator == null)
				return;
			for (int i = 0; enumerator.MoveNext(); i++)
				action(enumerator.Current, i);
		}

		/// <summary>
		/// Runs the action eagerly over every element with its index, then returns the same source,
		/// so it serves side effects inside a chain but is not deferred like LINQ operators.
		/// </summary>
		public static IEnumerable<T> For<T>(this IEnumerable<T> source, Action<T, int> action) {
			using (IEnumerator<T> enumerator = source.GetEnumerator()) {
				for (int i = 0; enumerator.MoveNext(); i++)
					action(enumerator.Current, i);
				return source;
			}
		}

		public static T[] Populate<T>(this T[] array, Func<int, T> function) {
			for (int i = 0; i < array.Length; i++)
				array[i] = function(i);
			return array;
		}

		public static T[] Populate<T>(this T[] array) where T : new() {
			for (int i = 0; i < array.Length; i++)
				array[i] = new T();
			return array;
		}




		 




		public static int IndexOf<T>(this IEnumerable<T> source, T element) {
			IEnumerator<T> enumerator = source.GetEnumerator();
			for (int i = 0; enumerator.MoveNext(); i++)
				if (element.Equals(enumerator.Current))
					return i;
			return -1;
		}

		

		/// <summary>
		/// A null key or dictionary yields default instead of throwing; on a miss TryGetValue
		/// leaves value at default.
		/// </summary>
		public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key) {
			if (key == null || dictionary == null)
				return default;
			
			dictionary.TryGetValue(key, out TValue value);
			return value;
		}

		/// <summary>
		/// The modulo folds a product equal to count back to the start: with count 4 and
		/// randomValue 1 the index is 4 % 4 = 0. A count of 0 makes the modulo divide by zero,
		/// which RandomOrDefault avoids by returning default.
		/// </summary>
		public static T Random<T>(this IEnumerable<T> source, float randomValue) {
			int count = source.Count();
			int index = Mathn.RoundToInt(randomValue * count) % count;
			return source.ElementAt(index);
		}

		public static T RandomOrDefault<T>(this IEnumerable<T> source, float randomValue) {
			if (source == null)
				return default;
			int count = source.Count();
			if (count == 0)
				return default;
			int index = Mathn.RoundToInt(randomValue * count) % count;
			return source.ElementAt(index);
		}

		/// <summary>
		/// Subtracts each weight from randomValue times the total until the remainder drops below
		/// zero: weights 1 and 3 with randomValue 0.5 give 2, then 1, then -2, picking the second
		/// element. If nothing drives it below zero, as with randomValue 1, it falls back to
		/// Random; the source is enumerated several times.
		/// </summary>
		public static T WeightedRandom<T>(this IEnumerable<T> source, Func<T, float> selector, float randomValue) {
			float ran = randomValue * source.Sum(selector);
			foreach (T t in source)
				if ((ran -= selector(t)) < 0)
					return t;
			return Random(source, randomValue);
		}

		/// <summary>
		/// Behaves like the IEnumerable overload but reads Count directly instead of counting the
		/// sequence.
		/// </summary>
		public static T Random<T>(this IReadOnlyCollection<T> source, float randomValue) {
			int count = source.Count;
			int index = Mathn.RoundToInt(randomValue * count) % count;
			return source.ElementAt(index);
		}

		public static T RandomOrDefault<T>(this IReadOnlyCollection<T> source, float randomValue) {
			if (source == null)
				return default;
			int count = source.Count;
			if (count == 0)
				return default;
			int index = Mathn.RoundToInt(randomValue * count) % count;
			return source.ElementAt(index);
		}

		public static T WeightedRandom<T>(this IReadOnlyCollection<T> source, Func<T, float> selector, float randomValue) {
			float ran = randomValue * source.Sum(selector);
			foreach (T t in source)
				if ((ran -= selector(t)) < 0)
					return t;
			return Random(source, randomValue);
		}



		public static bool Empty<T>(this IEnumerable<T> source) => !source.Any();
		public static bool IsEmpty<T>(this IEnumerable<T> source) => !source.Any();

		public static bool NullOrEmpty<T>(this IEnumerable<T> source) => source == null || source.Empty();
		public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) => source == null || source.Empty();

		/// <summary>
		/// Compares and clamps the raw tick counts through Mathn, then rebuilds a TimeSpan from the
		/// resulting ticks.
		/// </summary>
		public static TimeSpan AtLeast(this TimeSpan value, TimeSpan min) => TimeSpan.FromTicks(Mathn.AtLeast(value.Ticks, min.Ticks));

		public static TimeSpan AtMost(this TimeSpan value, TimeSpan max) => TimeSpan.FromTicks(Mathn.AtMost(value.Ticks, max.Ticks));

		public static TimeSpan Clamp(this TimeSpan value, TimeSpan min, TimeSpan max) => TimeSpan.FromTicks(Mathn.Clamp(value.Ticks, min.Ticks, max.Ticks));


		public static TimeSpan MultiplyBy(this TimeSpan timeSpan, long value) => TimeSpan.FromTicks(timeSpan.Ticks * value);

		/// <summary>
		/// The float overloads pass the scaled tick count through Mathn.RoundToLong to get whole
		/// ticks, while the long overloads use integer arithmetic, so DivideBy(long) truncates.
		/// </summary>
		public static TimeSpan MultiplyBy(this TimeSpan timeSpan, float value) => TimeSpan.FromTicks(Mathn.RoundToLong(timeSpan.Ticks * value));



		public static TimeSpan DivideBy(this TimeSpan timeSpan, long value) => TimeSpan.FromTicks(timeSpan.Ticks / value);

		public static TimeSpan DivideBy(this TimeSpan timeSpan, float value) => TimeSpan.FromTicks(Mathn.RoundToLong(timeSpan.Ticks / value));




		
		public static ByteArray ToByteArray(this byte[] bytes) => new ByteArray(bytes);
		

		
		/// <summary>
		/// Every ARGB channel must pass Mathn.Approximately with the same tolerance; one channel
		/// outside it makes the colors differ.
		/// </summary>
		public static bool Approximately(this System.Drawing.Color color, System.Drawing.Color reference, byte precision) =>
			Mathn.Approximately(color.A, reference.A, precision) &&
			Mathn.Approximately(color.R, reference.R, precision) &&
			Mathn.Approximately(color.G, reference.G, precision) &&
			Mathn.Approximately(color.B, reference.B, precision)
		;

		/// <summary>
		/// Each channel uses its own tolerance, taken from the matching channel of the precision
		/// color.
		/// </summary>
		public static bool Approximately(this System.Drawing.Color color, System.Drawing.Color reference, System.Drawing.Color precision) =>
			Mathn.Approximately(color.A, reference.A, precision.A) &&
			Mathn.Approximately(color.R, reference.R, precision.R) &&
			Mathn.Approximately(color.G, reference.G, precision.G) &&
			Mathn.Approximately(color.B, reference.B, precision.B)
		;
		

		public static bool EqualsAny(this object obj, params object[] others) => others.Any(o => obj.Equals(o));



		/// <summary>
		/// Yields absolute coordinates column by column, x outer and y inner: a 2 by 2 rectangle at
		/// (2, 5) gives (2, 5), (2, 6), (3, 5), (3, 6). Zero width or height yields nothing.
		/// </summary>
		public static IEnumerable<(int x, int y)> GetPoints(this System.Drawing.Rectangle rect) {
			for (int x = 0; x < rect.Width; x++)
				for (int y = 0; y < rect.Height; y++)
					yield return (rect.X + x, rect.Y + y);
		}



		/// <summary>
		/// Maps each char to its first position, ranks -1 as int.MaxValue so absent chars come
		/// last, and takes the first minimum: "a-b_c" with '_' and '-' returns 1. When none occur,
		/// all rank equal and the first entry, -1, is returned.
		/// </summary>
		public static int IndexOfAny(this string s, params char[] chars) => chars.Select(c => s.IndexOf(c)).MinBy(i => i < 0 ? int.MaxValue : i).First();



		/// <summary>
		/// FindIndex returns -1 when nothing matches, so the bool reports success while index
		/// always carries FindIndex's result.
		/// </summary>
		public static bool TryFindIndex<T>(this List<T> list, Predicate<T> match, out int index) => (index = list.FindIndex(match)) >= 0;
		public static bool TryFindIndex<T>(this List<T> list, int startIndex, Predicate<T> match, out int index) => (index = list.FindIndex(startIndex, match)) >= 0;
		public static bool TryFindIndex<T>(this List<T> list, int startIndex, int count, Predicate<T> match, out int index) => (index = list.FindIndex(startIndex, count, match)) >= 0;



		/// <summary>
		/// Splits on the separators, drops empty pieces from doubled or edge separators,
		/// upper-cases each piece's first char and joins them: "hello__big world" with '_' and ' '
		/// gives "HelloBigWorld". With no separators, string.Split splits on whitespace.
		/// </summary>
		public static string ToPascalCase(this string s, params char[] separators) =>
			string.Join("", s.Split(separators).Where(a => a.Length > 0).Select(b => (b[0].ToString().ToUpper() + new string(b.Skip(1).ToArray()))).ToArray());



		/// <summary>
		/// Each listed flag is tested with Enum.HasFlag; HasSingleFlag is true only when exactly
		/// one of the listed flags is set.
		/// </summary>
		public static bool HasAllFlags(this Enum enumValue, params Enum[] flags) => flags.All(flag => enumValue.HasFlag(flag));
		public static bool HasAnyFlag(this Enum enumValue, params Enum[] flags) => flags.Any(flag => enumValue.HasFlag(flag));
		public static bool HasSingleFlag(this Enum enumValue, params Enum[] flags) => flags.Count(flag => enumValue.HasFlag(flag)) == 1;



		/// <summary>
		/// Lazily reads lines until the end of the stream; a null reader yields an empty sequence.
		/// </summary>
		public static IEnumerable<string> ReadAllLines(this StreamReader reader) {
			if (reader == null)
				yield break;
			while (!reader.EndOfStream)
				yield return reader.ReadLine();
		}




		/// <summary>
		/// Thin wrappers that put CompareTo into words, such as a.IsBiggerThan(b) for
		/// a.CompareTo(b) &gt; 0.
		/// </summary>
		public static bool IsBiggerThan<T>(this T t1, T t2) where T : IComparable<T> => t1.CompareTo(t2) > 0;
		public static bool IsSmallerThan<T>(this T t1, T t2) where T : IComparable<T> => t1.CompareTo(t2) < 0;
		public static bool IsBiggerThanOrEqualTo<T>(this T t1, T t2) where T : IComparable<T> => t1.CompareTo(t2) >= 0;
		public static bool IsSmallerThanOrEqualTo<T>(this T t1, T t2) where T : IComparable<T> => t1.CompareTo(t2) <= 0;
		public static bool IsComparativelyEqualTo<T>(this T t1, T t2) where T : IComparable<T> => t1.CompareTo(t2) == 0;
	}
}
