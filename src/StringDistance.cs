using System;
using System.Linq;

namespace GallaVia
{
	public static class StringDistance
	{
		/// <summary>
		/// Calculates the Hamming Distance between two string:
		/// The hamming distance is the number of characters that aren't the same in both strings.
		/// But it can be only calculated if both strings have the same length.
		/// </summary>
		/// <param name="s">Source string 1</param>
		/// <param name="t">Source string 2</param>
		/// <returns>The number of characters that aren't the same in both strings (the greater the number, the bigger is the distance).</returns>
		public static int HammingDistance(this string s, string t)
		{
			// Returns -1 for a null input or for strings of different lengths, rather than
			// throwing.
			if (s == null || t == null || s.Length != t.Length)
				return -1;

			// The comparison is ordinal and character by character; for example, "abc" and "abd"
			// give 1.
			return s.ToCharArray().Zip(t.ToCharArray(), (c1, c2) => new { c1, c2 })
				.Count(m => m.c1 != m.c2);
		}

		/// <summary>
		/// Calculates the distance between two string using the Levenshtein distance algorithm.
		/// This is also known as the edit distance
		/// </summary>
		/// <param name="s">Source string 1</param>
		/// <param name="t">Source string 2</param>
		/// <returns>The distance (the greater the number, the fewer characters the strings have in common, and the further they are from each other).</returns>
		public static int LevenshteinDistance(this string s, string t)
		{
			if (s == null || t == null)
				return -1;

			// degenerate cases
			if (s.Length == 0)
				return t.Length;
			if (t.Length == 0)
				return s.Length;

			// create the matrix of integer distances
			var n = s.Length;
			var m = t.Length;
			// Uses O(n·m) memory. For example, "kitten" and "sitting" give 3.
			var d = new int[n + 1, m + 1];

			// initialize the first column
			for (int i = 0; i <= n; d[i, 0] = i++) ;

			// initialize the first row
			for (int j = 0; j <= m; d[0, j] = j++) ;

			// main loop
			for (int i = 1; i <= n; i++)
			{
				//inner loop
				for (int j = 1; j <= m; j++)
				{
					int cost = (t[j - 1] == s[i - 1]) ? 0 : 1;

					// The three terms are deletion, insertion and substitution, where a matching
					// character costs 0.
					d[i, j] = Math.Min(
						Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1),
						d[i - 1, j - 1] + cost);
				}
			}

			// returns the minimum cost to do the selected string operation
			return d[n, m];
		}

		public static int MeasureDistance(this string s, string t) => LevenshteinDistance(s, t);
	}
}
