/*
 * The 64-bit counterpart of BitMask, holding ids 0 to 63 in a long. It has the same factories,
 * single-bit methods, ascending enumeration and bitwise operators, plus conversions to and from
 * BitMask.
 */
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public struct LongBitMask : IEquatable<LongBitMask>, IEnumerable<int>
{
    public long Value;

    public LongBitMask(long bitMask)
    {
        Value = bitMask;
    }

    /// <summary>
    /// -1L sets all 64 bits.
    /// </summary>
    public static LongBitMask Everything => new LongBitMask(-1L);
    public static LongBitMask Nothing => new LongBitMask(0L);

    public static LongBitMask FromID(int id)
    {
        // The 1L literal makes this a 64-bit shift. C# keeps only the low six bits of a long shift
        // count, so id 64 maps to bit 0, and id 63 sets the sign bit.
        return new LongBitMask(1L << id);
    }

    public static LongBitMask FromIDs(params int[] ids)
    {
        var bitMask = new LongBitMask();

        // The ?. makes a null array give an empty mask.
        for (int i = 0; i < ids?.Length; ++i)
            bitMask.AddID(ids[i]);

        return bitMask;
    }

    public static LongBitMask FromIDs(IEnumerable<int> ids)
    {
        var bitMask = new LongBitMask();

        foreach (var id in ids)
            bitMask.AddID(id);

        return bitMask;
    }

    public bool ContainsID(int index)
    {
        return (Value & (1L << index)) != 0;
    }

    public void AddID(int index)
    {
        Value |= (1L << index);
    }

    public void RemoveID(int index)
    {
        Value &= ~(1L << index);
    }

    public override bool Equals(object obj)
    {
        return (obj is LongBitMask other) && Equals(other);
    }

    public bool Equals(LongBitMask other)
    {
        return Value == other.Value;
    }

    public override int GetHashCode()
    {
        return -1937169414 + Value.GetHashCode();
    }

    public IEnumerator<int> GetEnumerator()
    {
        // Always tests all 64 positions, in ascending order.
        for (var i = 0; i < 64; ++i)
            if (ContainsID(i))
                yield return i;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        for (var i = 0; i < 64; ++i)
            if (ContainsID(i))
                yield return i;
    }

    public static bool operator ==(LongBitMask left, LongBitMask right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(LongBitMask left, LongBitMask right)
    {
        return !(left == right);
    }

    public static LongBitMask operator &(LongBitMask left, LongBitMask right)
    {
        return new LongBitMask(left.Value & right.Value);
    }

    public static LongBitMask operator |(LongBitMask left, LongBitMask right)
    {
        return new LongBitMask(left.Value | right.Value);
    }

    public static LongBitMask operator ^(LongBitMask left, LongBitMask right)
    {
        return new LongBitMask(left.Value ^ right.Value);
    }

    public static LongBitMask operator ~(LongBitMask left)
    {
        return new LongBitMask(~left.Value);
    }

    public static implicit operator LongBitMask(BitMask bitmask)
    {
        // The int is sign-extended, so a BitMask with id 31 set (negative Value) becomes a mask
        // with bits 31 to 63 set, and BitMask.Everything becomes LongBitMask.Everything.
        return new LongBitMask(bitmask.Value);
    }

    public static explicit operator BitMask(LongBitMask longBitMask)
    {
        // In the default unchecked context the cast keeps only the low 32 bits, so ids 32 to 63
        // are dropped.
        return new BitMask((int)longBitMask.Value);
    }
}
