using System;
using System.Linq;
using System.Text;

namespace GallaVia
{
    /// <summary>
    /// Turns values into bytes and back. Numbers are little-endian as BitConverter writes them, a
    /// decimal is its four decimal.GetBits ints (16 bytes) and strings are UTF-8. Every read and
    /// Append moves index past the bytes it used.
    /// </summary>
    public static class ByteConverter
    {
        public static byte[] GetBytes(bool b) => BitConverter.GetBytes(b);
        public static byte[] GetBytes(short s) => BitConverter.GetBytes(s);
        public static byte[] GetBytes(int i) => BitConverter.GetBytes(i);
        public static byte[] GetBytes(long l) => BitConverter.GetBytes(l);
        public static byte[] GetBytes(ushort us) => BitConverter.GetBytes(us);
        public static byte[] GetBytes(uint ui) => BitConverter.GetBytes(ui);
        public static byte[] GetBytes(ulong ul) => BitConverter.GetBytes(ul);
        public static byte[] GetBytes(float f) => BitConverter.GetBytes(f);
        public static byte[] GetBytes(double d) => BitConverter.GetBytes(d);
        public static byte[] GetBytes(decimal m) =>
            decimal.GetBits(m).SelectMany(BitConverter.GetBytes).ToArray();
        public static byte[] GetBytes(string s) => Encoding.UTF8.GetBytes(s);

        public static bool ToBool(byte[] array, ref int index) =>
            Read(array, ref index, sizeof(bool), BitConverter.ToBoolean);
        public static short ToInt16(byte[] array, ref int index) =>
            Read(array, ref index, sizeof(short), BitConverter.ToInt16);
        public static int ToInt32(byte[] array, ref int index) =>
            Read(array, ref index, sizeof(int), BitConverter.ToInt32);
        public static long ToInt64(byte[] array, ref int index) =>
            Read(array, ref index, sizeof(long), BitConverter.ToInt64);
        public static ushort ToUInt16(byte[] array, ref int index) =>
            Read(array, ref index, sizeof(ushort), BitConverter.ToUInt16);
        public static uint ToUInt32(byte[] array, ref int index) =>
            Read(array, ref index, sizeof(uint), BitConverter.ToUInt32);
        public static ulong ToUInt64(byte[] array, ref int index) =>
            Read(array, ref index, sizeof(ulong), BitConverter.ToUInt64);
        public static float ToFloat(byte[] array, ref int index) =>
            Read(array, ref index, sizeof(float), BitConverter.ToSingle);
        public static double ToDouble(byte[] array, ref int index) =>
            Read(array, ref index, sizeof(double), BitConverter.ToDouble);
        public static decimal ToDecimal(byte[] array, ref int index)
        {
            var bits = new int[4];
            for (int i = 0; i < bits.Length; i++)
                bits[i] = ToInt32(array, ref index);
            return new decimal(bits);
        }

        /// <summary>
        /// Copies bytes into array at index. The array never grows, so writing past its end
        /// throws and leaves index where it was.
        /// </summary>
        public static void Append(byte[] array, ref int index, byte[] bytes)
        {
            Array.Copy(bytes, 0, array, index, bytes.Length);
            index += bytes.Length;
        }

        public static string GetString(byte[] array, ref int index, int length) =>
            Read(array, ref index, length, (a, i) => Encoding.UTF8.GetString(a, i, length));
        public static string GetString(byte[] bytes) => Encoding.UTF8.GetString(bytes);
        public static string GetString(byte[] bytes, int index, int count) => Encoding.UTF8.GetString(bytes, index, count);

        /// <summary>
        /// A readable dump of the bytes: "0A-FF" in hex, otherwise "10 255" in decimal.
        /// </summary>
        public static string ToString(byte[] bytes, bool hex) =>
            hex ? BitConverter.ToString(bytes) : string.Join(" ", bytes);

        public static byte[] Merge(params byte[][] arrays) => arrays.SelectMany(a => a).ToArray();

        /// <summary>
        /// Reads at index and moves index past the length bytes read; a read that throws leaves
        /// index where it was.
        /// </summary>
        static T Read<T>(byte[] array, ref int index, int length, Func<byte[], int, T> read)
        {
            T value = read(array, index);
            index += length;
            return value;
        }
    }
}
