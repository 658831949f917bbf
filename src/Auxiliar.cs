/*
 * Static helpers that do three separate jobs. Three obsolete wrappers forward string reading to
 * StringReader.ReadNextValue. An extension pair converts between integers and Roman numerals, and
 * one shared Random instance is exposed. ToRoman maps each decimal digit through a place-value
 * table, while FromRoman sums symbol values and subtracts a symbol that comes before a larger one.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;

namespace GallaVia
{
    public static class Auxiliar
    {
        #region Reading

        [Obsolete("Use StringReader.ReadNextValue or the extension string.ReadNextValue")]
        public static string ReadNextValue(ref string line)
        {
            // Reading starts at the beginning of line. Afterwards line is cut to begin at whatever
            // index the reader left, so repeated calls walk through the text.
            int index = 0;
            string s = StringReader.ReadNextValue(line, ref index);
            line = line.Substring(index);
            return s;
        }

        [Obsolete("Use StringReader.ReadNextValue or the extension string.ReadNextValue")]
        public static string ReadNextValue(string line, int index)
        {
            // index is passed by value here, so the caller's own index does not move.
            return StringReader.ReadNextValue(line, ref index);
        }

        [Obsolete("Use StringReader.ReadNextValue or the extension string.ReadNextValue")]
        public static string ReadNextValue(string line, ref int index)
        {
            return StringReader.ReadNextValue(line, ref index);
        }

        #endregion

        #region Roman and Arabic conversion

        /// <summary>
        /// Row i holds the symbols for decimal place i (units, tens, hundreds, thousands), and the
        /// column is the digit; thousands stop at 3, so ToRoman covers 0 to 3999.
        /// </summary>
        static string[][] RomanNumerals => new string[][]
        {
            new string[] { "", "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX" },
            new string[] { "", "X", "XX", "XXX", "XL", "L", "LX", "LXX", "LXXX", "XC" },
            new string[] { "", "C", "CC", "CCC", "CD", "D", "DC", "DCC", "DCCC", "CM" },
            new string[] { "", "M", "MM", "MMM" }
        };

        public static string ToRoman(this byte number) =>
            ToRoman((int)number);

        public static string ToRoman(this short number) =>
            ToRoman((int)number);

        public static string ToRoman(this ushort number) =>
            ToRoman((int)number);

        public static string ToRoman(this uint number) =>
            ToRoman((int)number);

        public static string ToRoman(this int number)
        {
            var result = new StringBuilder();

            // Reversed so digits[i] is the digit of place i. For 1994 the digits are
            // '4','9','9','1', read back as M, CM, XC, IV = "MCMXCIV". 4000 and above index past
            // the table and throw IndexOutOfRangeException, a '-' fails int.Parse, and 0 yields
            // "".
            char[] digits = number.ToString().Reverse().ToArray();
            int i = digits.Length;

            while (i --> 0)
            {
                result.Append(RomanNumerals[i][int.Parse(digits[i].ToString())]);
            }

            return result.ToString();
        }

        /// <summary>
        /// Upper and lower case letters share values, so FromRoman ignores case.
        /// </summary>
        static Dictionary<char, ushort> romanValues = new Dictionary<char, ushort>()
        {
            { 'M', 1000 },
            { 'm', 1000 },
            { 'D', 500 },
            { 'd', 500 },
            { 'C', 100 },
            { 'c', 100 },
            { 'L', 50 },
            { 'l', 50 },
            { 'X', 10 },
            { 'x', 10 },
            { 'V', 5 },
            { 'v', 5 },
            { 'I', 1 },
            { 'i', 1 },
        };

        public static int FromRoman(this string roman)
        {
            int value = 0;

            // A null string throws here.
            char[] values = roman.ToArray();

            for (int i = 0; i < values.Length; ++i)
            {
                // Any character missing from the table makes the whole result 0, which is also the
                // result for an empty string.
                if (romanValues.TryGetValue(values[i], out var v))
                {
                    // A symbol smaller than the next one is subtracted, so "MCMXCIV" gives +1000
                    // -100 +1000 -10 +100 -1 +5 = 1994. Order is not otherwise checked, so "IIII"
                    // gives 4 and "IC" gives 99.
                    if (i < values.Length - 1 && romanValues.TryGetValue(values[i + 1], out var nextV) && nextV > v)
                        value -= v;
                    else
                        value += v;
                }
                else
                    return 0;
            }
            return value;
        }

        #endregion

        #region Random

        /// <summary>
        /// One instance is created at type initialization and shared by every caller. System.Random
        /// instance methods are not thread-safe, so concurrent callers must synchronize.
        /// </summary>
        public static Random GetRandom { get; } = new Random();

        #endregion
    }
}
