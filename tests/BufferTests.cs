/*
 * Checks ByteList and ByteArray: a record of every supported type is written with ByteList and
 * read back in the same order, TryGet reads past the end fail with defaults, a fixed-size
 * ByteArray refuses to grow, and Insert and SequenceEqual on ByteList behave as expected.
 */
using System;
using GallaVia.Security;
using Xunit;

namespace GallaVia.Tests
{
    public class BufferTests
    {
        /// <summary>
        /// Writes two fixed bytes, and GetBytes(2) later reads exactly those two, so nothing else
        /// is expected to be stored with them.
        /// </summary>
        class Pair : IByteConvertable
        {
            public int BytesSize => 2;
            public byte[] GetBytes() => new byte[] { 7, 8 };
        }

        [Fact]
        public void RecordOfEveryTypeReadsBackInOrder()
        {
            var password = Password.Hash("correct horse");
            ByteArray ba = new ByteList()
                .Append(true).Append((short)-2).Append(3).Append(4L).Append((ushort)5).Append(6u).Append(7ul)
                .Append(1.5f).Append(2.25).Append(3.125m).Append("hé wörld").Append(new Pair()).Append(password)
                .Append("next")
                .ToByteArray();

            ba.Update(out bool b).Update(out short s).Update(out int i).Update(out long l).Update(out ushort us)
                .Update(out uint ui).Update(out ulong ul).Update(out float f).Update(out double d)
                .Update(out decimal m).Update(out string text);
            Assert.Equal((true, (short)-2, 3, 4L, (ushort)5, 6u, 7ul), (b, s, i, l, us, ui, ul));
            Assert.Equal((1.5f, 2.25, 3.125m, "hé wörld"), (f, d, m, text));
            Assert.Equal(new byte[] { 7, 8 }, ba.GetBytes(2));
            Assert.True(Password.FromStoredHash(ba).Matches("correct horse"));
            Assert.Equal("next", ba.GetString());
            Assert.True(ba.EndReached);

            // A 256-character string is expected to throw OverflowException from both builders,
            // even from a 300-byte ByteArray that has room for its bytes.
            string tooLong = new string('a', 256);
            Assert.Throws<OverflowException>(() => new ByteList().Append(tooLong));
            Assert.Throws<OverflowException>(() => new ByteArray(300).Append(tooLong));
        }

        [Fact]
        public void TryGetPastTheEndIsFalse()
        {
            // The buffer holds only two bytes, so TryGetInt fails and gives 0 without consuming
            // them, because TryGetShort still reads 1 afterwards; then nothing is left for a byte
            // or a decimal.
            ByteArray ba = new ByteList().Append((short)1).ToByteArray();
            Assert.False(ba.TryGetInt(out int i));
            Assert.Equal(0, i);
            Assert.True(ba.TryGetShort(out short s));
            Assert.Equal(1, s);
            Assert.False(ba.TryGetByte(out _));
            Assert.False(ba.TryGetDecimal(out _));
        }

        [Fact]
        public void ByteArrayNeverGrows()
        {
            // An int and a short fill the 6 bytes exactly; the extra byte throws, Index stays at
            // 6, and setting Index past the end throws.
            var ba = new ByteArray(6).Append(1).Append((short)2);
            Assert.Throws<ArgumentException>(() => ba.Append((byte)3));
            Assert.Equal(6, ba.Index);
            Assert.Throws<IndexOutOfRangeException>(() => ba.Index = 7);
        }

        [Fact]
        public void InsertAndSequenceEqual()
        {
            var list = new ByteList(new byte[] { 1, 4 }).Insert(1, (byte)2).Insert(2, new byte[] { 3 });
            Assert.True(list.SequenceEqual(new ByteList(new byte[] { 1, 2, 3, 4 })));
            Assert.False(list.SequenceEqual(new ByteList(new byte[] { 1, 2, 3 })));
            Assert.False(list.SequenceEqual(new ByteList(new byte[] { 1, 2, 3, 5 })));
            Assert.False(list.SequenceEqual(null));
        }
    }
}
