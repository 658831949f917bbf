/*
 * Splits a line into values, which are quoted text, numbers, or words that start with a letter,
 * and skips anything else between them. ReadNextValue moves an index past the value it returns.
 * HasNextValue checks from that index whether a letter or digit remains, so ReadAllValues
 * alternates the two until none does. The instance members apply the static ones to a stored
 * string and cursor.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GallaVia
{
	public class StringReader
	{
		public string BaseString;
		public int Index;

		public StringReader (string baseString, int startIndex = 0) {
			BaseString = baseString ?? throw new ArgumentNullException(nameof(baseString));
			Index = startIndex;
		}

		public bool HasNextValue () => HasNextValue(BaseString, Index);
		/// <summary>
		/// Only letters and digits count, so a line holding just spaces and punctuation gives
		/// false.
		/// </summary>
		public static bool HasNextValue (string line, int index) {
			for (; index < line.Length; index++) {
				if (Char.IsLetterOrDigit(line[index]))
					return true;
			}
			return false;
		}

		public string ReadNextValue () => ReadNextValue(BaseString, ref Index);
		public static string ReadNextValue (string line, ref int index) {
			while (index < line.Length) {
				// Quoted text comes back without its quotes and the index moves past the closing
				// quote, so "a b" x gives a b, then x. With no closing quote, the rest of the line
				// is returned and the index jumps to the end.
				if (line[index].Equals ('"')) {
					int endingIndex = line.IndexOf('"', index + 1);
					if (endingIndex > index) {
						var result = line.Substring(index + 1, endingIndex - index - 1);
						index = endingIndex + 1;
						return result;
					}
					else {
						var result = line.Substring(index + 1);
						index = line.Length;
						return result;
					}
				}
				else if (char.IsDigit(line[index]) || line[index].EqualsAny('-', '.') && index + 1 < line.Length && char.IsDigit(line[index + 1])) {
					var result = new StringBuilder(line[index]);
					// The index has not moved yet, so the loop appends the first character itself;
					// digits and the characters listed here continue the number.
					while(index < line.Length && (char.IsDigit(line[index]) || line[index].EqualsAny ('.', 'E', '-')))
						result.Append(line[index++]);

					return result.ToString();
				} else if (char.IsLetter(line[index])) {
					var result = new StringBuilder(line[index]);
					// A word runs while letters or digits follow, so abc12 is read as one value.
					while(index < line.Length && char.IsLetterOrDigit(line[index]))
						result.Append(line[index++]);

					return result.ToString();
				} else index++;
			}

			// An empty string means nothing readable remains after the index.
			return "";
		}

		public static List<string> ReadAllValues (string line) {
			int currentIndex = 0;
			var result = new List<string>();

			while (HasNextValue(line, currentIndex))
				result.Add(ReadNextValue(line, ref currentIndex));

			return result;
		}
	}

	public static class StringReaderExtensions {
		/// <summary>
		/// The index is passed by value, so the caller's index does not move.
		/// </summary>
		public static string ReadNextValue(this string line, int index) => StringReader.ReadNextValue(line, ref index);

		public static string ReadNextValue(this string line, ref int index) => StringReader.ReadNextValue(line, ref index);
	}


}
