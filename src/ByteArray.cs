/*
 * A fixed-size byte buffer with one cursor, index, shared by writes and reads. Append overloads
 * encode values through ByteConverter at the cursor, and the Get, Update and TryGet families
 * decode from it, each passing index by reference to the converter. Because one cursor serves both
 * directions, written data is read back only after Index is set back. Update methods return this
 * so reads chain, and TryGet methods turn any exception into false with a zero or false output.
 */
using System;
using System.Text;

namespace GallaVia
{
    public class ByteArray
    {
        /// <summary>
        /// The next position to read or write. Both directions use it, so mixing writes and reads
        /// makes them step through the same bytes.
        /// </summary>
        int index;
        /// <summary>
        /// The array given to a constructor is stored, not copied, so outside changes to it show up
        /// here and the reverse.
        /// </summary>
        readonly byte[] array;

        public int Length => array.Length;
        public int Index
        {
            get => index;
            set
            {
                // The range check is delegated to Mathn.Within; a value it rejects throws
                // IndexOutOfRangeException and leaves index unchanged.
                if (Mathn.Within(value, 0, Length) == false)
                    throw new IndexOutOfRangeException();
                index = value;
            }
        }

        /// <summary>
        /// True once the cursor reaches Length; a zero-length array starts with it true.
        /// </summary>
        public bool EndReached => index >= Length;

        public ByteArray(int length)
        {
            array = new byte[length];
        }

        public ByteArray(byte[] array)
        {
            this.array = array;
        }

        public ByteArray(byte[] array, int index)
        {
            this.array = array;
            // Goes through the Index setter so the starting position is range-checked.
            Index = index;
        }

        /// <summary>
        /// Returns the internal array itself, so writing to the result changes this buffer.
        /// </summary>
        public static explicit operator byte[] (ByteArray array) => array.array;
        /// <summary>
        /// Wraps the array without copying, with the cursor at 0.
        /// </summary>
        public static implicit operator ByteArray(byte[] array) => new ByteArray(array);

        /// <summary>
        /// Each Append returns this so writes chain, e.g.
        /// buffer.Append(1).Append("x").Append(true).
        /// </summary>
        public ByteArray Append(bool b) =>
            Append(ByteConverter.GetBytes(b));
        public ByteArray Append(short s) =>
            Append(ByteConverter.GetBytes(s));
        public ByteArray Append(int i) =>
            Append(ByteConverter.GetBytes(i));
        public ByteArray Append(long l) =>
            Append(ByteConverter.GetBytes(l));
        public ByteArray Append(ushort us) =>
            Append(ByteConverter.GetBytes(us));
        public ByteArray Append(uint ui) =>
            Append(ByteConverter.GetBytes(ui));
        public ByteArray Append(ulong ul) =>
            Append(ByteConverter.GetBytes(ul));
        public ByteArray Append(float f) =>
            Append(ByteConverter.GetBytes(f));
        public ByteArray Append(double d) =>
            Append(ByteConverter.GetBytes(d));
        public ByteArray Append(decimal m) =>
            Append(ByteConverter.GetBytes(m));
        /// <summary>
        /// Always writes a one-byte length prefix holding the UTF-8 byte count, then the string
        /// bytes. A null s throws ArgumentNullException, and one of over 255 bytes
        /// OverflowException.
        /// </summary>
        public ByteArray Append(string s) =>
            Append(new byte[] { checked((byte)Encoding.UTF8.GetByteCount(s)) }).Append(ByteConverter.GetBytes(s));
        public ByteArray Append(IByteConvertable ibc) =>
            Append(ibc.GetBytes());
        /// <summary>
        /// Every typed Append ends here: the bytes go to ByteConverter.Append at the current index,
        /// which it receives by reference.
        /// </summary>
        public ByteArray Append(params byte[] bytes)
        {
            ByteConverter.Append(array, ref index, bytes);
            return this;
        }

        /// <summary>
        /// The out parameters let reads chain in order, e.g. buffer.Update(out int id).Update(out
        /// string name) reads an int and then a length-prefixed string.
        /// </summary>
        public ByteArray Update(out bool b)
        {
            b = GetBool();
            return this;
        }
        public ByteArray Update(out short s)
        {
            s = GetShort();
            return this;
        }
        public ByteArray Update(out int i)
        {
            i = GetInt();
            return this;
        }
        public ByteArray Update(out long l)
        {
            l = GetLong();
            return this;
        }
        public ByteArray Update(out ushort us)
        {
            us = GetUShort();
            return this;
        }
        public ByteArray Update(out uint ui)
        {
            ui = GetUInt();
            return this;
        }
        public ByteArray Update(out ulong ul)
        {
            ul = GetULong();
            return this;
        }
        public ByteArray Update(out float f)
        {
            f = GetFloat();
            return this;
        }
        public ByteArray Update(out double d)
        {
            d = GetDouble();
            return this;
        }
        public ByteArray Update(out decimal m)
        {
            m = GetDecimal();
            return this;
        }
        public ByteArray Update(out string s)
        {
            s = GetString();
            return this;
        }

        public bool GetBool() =>
            ByteConverter.ToBool(array, ref index);
        /// <summary>
        /// The Short/Int16, Int/Int32 and similar pairs are aliases that call the same converter.
        /// </summary>
        public short GetShort() =>
            ByteConverter.ToInt16(array, ref index);
        public short GetInt16() =>
            ByteConverter.ToInt16(array, ref index);
        public int GetInt() =>
            ByteConverter.ToInt32(array, ref index);
        public int GetInt32() =>
            ByteConverter.ToInt32(array, ref index);
        public long GetLong() =>
            ByteConverter.ToInt64(array, ref index);
        public long GetInt64() =>
            ByteConverter.ToInt64(array, ref index);
        public ushort GetUShort() =>
            ByteConverter.ToUInt16(array, ref index);
        public ushort GetUInt16() =>
            ByteConverter.ToUInt16(array, ref index);
        public uint GetUInt() =>
            ByteConverter.ToUInt32(array, ref index);
        public uint GetUInt32() =>
            ByteConverter.ToUInt32(array, ref index);
        public ulong GetULong() =>
            ByteConverter.ToUInt64(array, ref index);
        public ulong GetUInt64() =>
            ByteConverter.ToUInt64(array, ref index);
        public float GetFloat() =>
            ByteConverter.ToFloat(array, ref index);
        public float GetSingle() =>
            ByteConverter.ToFloat(array, ref index);
        public double GetDouble() =>
            ByteConverter.ToDouble(array, ref index);
        public decimal GetDecimal() =>
            ByteConverter.ToDecimal(array, ref index);

        #region TryGet
        /// <summary>
        /// Catches every exception type, so an overrun and any other failure of the read look the
        /// same to the caller.
        /// </summary>
        public bool TryGetByte(out byte b)
        {
            try
            {
                b = GetByte();
                return true;
            }
            catch (Exception)
            {
                b = 0;
                return false;
            }
        }
        public bool TryGetBool(out bool b)
        {
            try
            {
                b = GetBool();
                return true;
            }
            catch (Exception)
            {
                b = false;
                return false;
            }
        }
        public bool TryGetShort(out short s)
        {
            try
            {
                s = GetShort();
                return true;
            }
            catch (Exception)
            {
                s = 0;
                return false;
            }
        }
        public bool TryGetInt16(out short s)
        {
            try
            {
                s = GetShort();
                return true;
            }
            catch (Exception)
            {
                s = 0;
                return false;
            }
        }
        public bool TryGetInt(out int i)
        {
            try
            {
                i = GetInt();
                return true;
            }
            catch (Exception)
            {
                i = 0;
                return false;
            }
        }
        public bool TryGetInt32(out int i)
        {
            try
            {
                i = GetInt();
                return true;
            }
            catch (Exception)
            {
                i = 0;
                return false;
            }
        }
        public bool TryGetLong(out long l)
        {
            try
            {
                l = GetLong();
                return true;
            }
            catch (Exception)
            {
                l = 0;
                return false;
            }
        }
        public bool TryGetInt64(out long l)
        {
            try
            {
                l = GetLong();
                return true;
            }
            catch (Exception)
            {
                l = 0;
                return false;
            }
        }
        public bool TryGetUShort(out ushort us)
        {
            try
            {
                us = GetUShort();
                return true;
            }
            catch (Exception)
            {
                us = 0;
                return false;
            }
        }
        public bool TryGetUInt16(out ushort us)
        {
            try
            {
                us = GetUShort();
                return true;
            }
            catch (Exception)
            {
                us = 0;
                return false;
            }
        }
        public bool TryGetUInt(out uint ui)
        {
            try
            {
                ui = GetUInt();
                return true;
            }
            catch (Exception)
            {
                ui = 0;
                return false;
            }
        }
        public bool TryGetUInt32(out uint ui)
        {
            try
            {
                ui = GetUInt();
                return true;
            }
            catch (Exception)
            {
                ui = 0;
                return false;
            }
        }
        public bool TryGetULong(out ulong ul)
        {
            try
            {
                ul = GetULong();
                return true;
            }
            catch (Exception)
            {
                ul = 0;
                return false;
            }
        }
        public bool TryGetUInt64(out ulong ul)
        {
            try
            {
                ul = GetULong();
                return true;
            }
            catch (Exception)
            {
                ul = 0;
                return false;
            }
        }
        public bool TryGetFloat(out float f)
        {
            try
            {
                f = GetFloat();
                return true;
            }
            catch (Exception)
            {
                f = 0;
                return false;
            }
        }
        public bool TryGetSingle(out float f)
        {
            try
            {
                f = GetFloat();
                return true;
            }
            catch (Exception)
            {
                f = 0;
                return false;
            }
        }
        public bool TryGetDouble(out double d)
        {
            try
            {
                d = GetDouble();
                return true;
            }
            catch (Exception)
            {
                d = 0;
                return false;
            }
        }
        public bool TryGetDecimal(out decimal m)
        {
            try
            {
                m = GetDecimal();
                return true;
            }
            catch (Exception)
            {
                m = 0;
                return false;
            }
        }
        #endregion

        public string GetString()
        {
            // GetByte consumes the one-byte UTF-8 count written by Append(string) and advances the
            // cursor, so GetString starts at the byte after it.
            byte length = GetByte();
            return ByteConverter.GetString(array, ref index, length);
        }
        /// <summary>
        /// Reads exactly length bytes with no prefix, for strings whose size is known some other
        /// way.
        /// </summary>
        public string GetString(int length) =>
            ByteConverter.GetString(array, ref index, length);

        /// <summary>
        /// The post-increment moves the cursor past the byte just returned.
        /// </summary>
        public byte GetByte() =>
            array[index++];
        /// <summary>
        /// Reads at the given position without moving the cursor; the parameter hides the field.
        /// </summary>
        public byte GetByteAt(int index) =>
            array[index];
        /// <summary>
        /// Same as GetByte but leaves the cursor in place, so the next GetByte returns this byte
        /// again.
        /// </summary>
        public byte Peek() =>
            array[index];


        /// <summary>
        /// All three public forms take the absolute value, so a length of -4 reads 4 bytes;
        /// Math.Abs(int.MinValue) throws OverflowException.
        /// </summary>
        public byte[] Take(int length) => GetBytes((uint)Math.Abs(length));
        public byte[] GetByteArray(int length) => GetBytes((uint)Math.Abs(length));
        public byte[] GetBytes(int length) => GetBytes((uint)Math.Abs(length));

        byte[] GetBytes(uint length)
        {
            // int plus uint is computed as long, so the sum cannot overflow. With Length 10 and
            // index 8, a length of 3 gives 11 and throws, while 2 copies bytes 8 and 9 and leaves
            // index at 10, making EndReached true.
            if (index + length > Length)
                throw new ArgumentOutOfRangeException(nameof(length), length, "Getting this many bytes would go out of array bounds.");

            // A new array is returned, so later changes to the buffer do not affect it.
            byte[] bytes = new byte[length];
            Array.Copy(array, index, bytes, 0, length);
            index += (int)length;

            return bytes;
        }

        public override string ToString()
        {
            // Formats the whole array regardless of where the cursor is.
            return ByteConverter.ToString(array, false);
        }
    }
}
