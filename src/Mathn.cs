using System;

namespace GallaVia
{
    public static class Mathn
    {
        /// <summary>
        /// Inclusive at both ends, so Within(0, 0, 1) and Within(1, 0, 1) are true.
        /// </summary>
        public static bool Within<T>(this T value, T min, T max) where T : IComparable<T> =>
            value.CompareTo(min) >= 0 && value.CompareTo(max) <= 0;

        /// <summary>
        /// min is checked first, so when min lies above max a value below min gives min and any
        /// other value gives max.
        /// </summary>
        public static T Clamp<T>(this T value, T min, T max) where T : IComparable<T> =>
            value.CompareTo(min) < 0 ? min : value.CompareTo(max) > 0 ? max : value;

        public static T AtLeast<T>(this T value, T min) where T : IComparable<T> =>
            value.CompareTo(min) < 0 ? min : value;

        public static T AtMost<T>(this T value, T max) where T : IComparable<T> =>
            value.CompareTo(max) > 0 ? max : value;

        public static int RoundToInt(this float value) => (int)Math.Round(value);

        public static long RoundToLong(this float value) => (long)Math.Round(value);

        public static short RoundToShort(this double value) => (short)Math.Round(value);

        /// <summary>
        /// True when a and b differ by at most precision.
        /// </summary>
        public static bool Approximately(this byte a, byte b, byte precision) => Math.Abs(a - b) <= precision;
    }
}
