/*
 * A growable byte builder over a List<byte>. Append overloads encode values through ByteConverter
 * or IByteConvertable.GetBytes and add them at the end, and Insert places bytes at a position.
 * Every mutator returns this so calls chain. The finished bytes leave through ToArray, or through
 * ToByteArray for reading back with a ByteArray whose cursor starts at 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GallaVia
{
    public class ByteList
    {
        /// <summary>
        /// Exposes the live list, so callers can change the contents without going through Append
        /// or Insert.
        /// </summary>
        public List<byte> GetList { get; }

        /// <summary>
        /// A read-only indexer; writes must go through GetList.
        /// </summary>
        public byte this[int index] => GetList[index];

        public int Capacity => GetList.Capacity;
        public int Count => GetList.Count;

        public ByteList()
        {
            GetList = new List<byte>();
        }

        public ByteList(int capacity)
        {
            GetList = new List<byte>(capacity);
        }

        public ByteList(IEnumerable<byte> byteEnumerable)
        {
            GetList = new List<byte>(byteEnumerable);
        }

        /// <summary>
        /// Copies, so later appends do not change the returned array.
        /// </summary>
        public byte[] ToArray() => GetList.ToArray();
        /// <summary>
        /// The ByteArray gets its own fixed-length copy, so later appends to this list are not
        /// visible to it.
        /// </summary>
        public ByteArray ToByteArray() => new ByteArray(GetList.ToArray());


        [Obsolete("Use Append(byte b) instead.")]
        public ByteList AppendByte(byte b) => Append(b);

        #region Append

        public ByteList Append(bool b) =>
            Append(ByteConverter.GetBytes(b));
        public ByteList Append(short s) =>
            Append(ByteConverter.GetBytes(s));
        public ByteList Append(int i) =>
            Append(ByteConverter.GetBytes(i));
        public ByteList Append(long l) =>
            Append(ByteConverter.GetBytes(l));
        public ByteList Append(ushort us) =>
            Append(ByteConverter.GetBytes(us));
        public ByteList Append(uint ui) =>
            Append(ByteConverter.GetBytes(ui));
        public ByteList Append(ulong ul) =>
            Append(ByteConverter.GetBytes(ul));
        public ByteList Append(float f) =>
            Append(ByteConverter.GetBytes(f));
        public ByteList Append(double d) =>
            Append(ByteConverter.GetBytes(d));
        public ByteList Append(decimal m) =>
            Append(ByteConverter.GetBytes(m));
        /// <summary>
        /// The length prefix is one byte holding the UTF-8 byte count, so a string of over 255
        /// bytes throws OverflowException.
        /// Null and empty strings both write a single 0 byte, or nothing when appendLength is
        /// false. ByteArray.GetString reads this one-byte prefix back.
        /// </summary>
        public ByteList Append(string s, bool appendLength = true) =>
            string.IsNullOrEmpty(s) ? (appendLength ? Append((byte)0) : this) : (appendLength ? Append(checked((byte)Encoding.UTF8.GetByteCount(s))) : this).Append(ByteConverter.GetBytes(s));

        public ByteList Append(IByteListAppendable ibc) =>
            Append(ibc.AppendBytes);
        public ByteList Append(IByteConvertable ibc) =>
            Append(ibc.GetBytes());

        /// <summary>
        /// The params form writes several objects in one call, in argument order.
        /// </summary>
        public ByteList Append(params IByteListAppendable[] ibcs)
        {
            foreach (var ibc in ibcs)
                Append(ibc);
            return this;
        }
        public ByteList Append(params IByteConvertable[] ibcs)
        {
            foreach (var ibc in ibcs)
                Append(ibc);
            return this;
        }

        /// <summary>
        /// Overload resolution picks this over params byte[] for a single byte, so no array is
        /// allocated.
        /// </summary>
        public ByteList Append(byte b)
        {
            GetList.Add(b);
            return this;
        }
        public ByteList Append(params byte[] bytes)
        {
            GetList.AddRange(bytes);
            return this;
        }
        public ByteList Append(IEnumerable<byte> bytes)
        {
            GetList.AddRange(bytes);
            return this;
        }

        /// <summary>
        /// Consumes the enumerator from its current position to the end and leaves it exhausted.
        /// </summary>
        public ByteList Append(IEnumerator<byte> bytes)
        {
            while (bytes.MoveNext())
                Append(bytes.Current);
            return this;
        }

        public ByteList Append(IEnumerable<IByteListAppendable> appendables)
        {
            foreach (var a in appendables)
                Append(a);
            return this;
        }

        public ByteList Append(IEnumerator<IByteListAppendable> appendables)
        {
            while (appendables.MoveNext())
                Append(appendables.Current);
            return this;
        }

        public ByteList Append(IEnumerable<IByteConvertable> appendables)
        {
            foreach (var a in appendables)
                Append(a);
            return this;
        }

        public ByteList Append(IEnumerator<IByteConvertable> appendables)
        {
            while (appendables.MoveNext())
                Append(appendables.Current);
            return this;
        }

        /// <summary>
        /// Runs a caller-supplied step inside a chain; whatever the step returns, not necessarily
        /// this, continues the chain.
        /// </summary>
        public ByteList Append(Func<ByteList, ByteList> func) => func(this);

        #endregion

        #region Insert

        public ByteList Insert(int index, byte b)
        {
            // List.Insert accepts an index equal to Count, which appends, and throws
            // ArgumentOutOfRangeException below 0 or above Count.
            GetList.Insert(index, b);
            return this;
        }

        public ByteList Insert(int index, params byte[] bytes)
        {
            GetList.InsertRange(index, bytes);
            return this;
        }
        public ByteList Insert(int index, IEnumerable<byte> bytes)
        {
            GetList.InsertRange(index, bytes);
            return this;
        }

        #endregion

        public bool SequenceEqual(ByteList bl)
        {

            // A null bl makes bl?.Count null, which never equals Count, so the result is false;
            // lists of different lengths are also unequal.
            if (bl?.Count == Count)
            {
                for (int i = 0; i < Count; i++)
                    if (GetList[i] != bl.GetList[i])
                        return false;
                return true;
            }
            return false;
        }

        public override string ToString()
        {
            return ByteConverter.ToString(ToArray(), false);
        }
    }
}
