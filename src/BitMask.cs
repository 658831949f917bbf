/*
 * A struct that treats a 32-bit int as a set of ids 0 to 31, where bit n set means id n is
 * present. Factories build masks, instance methods test and toggle single bits, and enumeration
 * lists the set ids in ascending order. The operators combine whole masks bitwise, and equality
 * and hashing depend only on Value.
 */
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public struct BitMask : IEquatable<BitMask>, IEnumerable<int>
{
    /// <summary>
    /// A public mutable field in a struct, so AddID and RemoveID change only the copy they are
    /// called on; a mask read from a property or collection must be stored back after changes.
    /// </summary>
    public int Value;

    public BitMask(int bitMask)
    {
        Value = bitMask;
    }

    /// <summary>
    /// -1 has all 32 bits set.
    /// </summary>
    public static BitMask Everything => new BitMask(-1);
    public static BitMask Nothing => new BitMask(0);

    public static BitMask FromID(int id)
    {
        // C# keeps only the low five bits of an int shift count, so id 32 gives the same bit as id
        // 0 and -1 the same as 31. Id 31 sets the sign bit and makes Value negative.
        return new BitMask(1 << id);
    }

    public static BitMask FromIDs(params int[] ids)
    {
        var bitMask = new BitMask();

        // The ?. makes a null array produce an empty mask instead of throwing.
        for (int i = 0; i < ids?.Length; ++i)
            bitMask.AddID(ids[i]);

        return bitMask;
    }

    public static BitMask FromIDs(IEnumerable<int> ids)
    {
        var bitMask = new BitMask();

        // Unlike the params overload, a null sequence throws here.
        foreach (var id in ids)
            bitMask.AddID(id);

        return bitMask;
    }

    public bool ContainsID(int index)
    {
        return (Value & (1 << index)) != 0;
    }

    public void AddID(int index)
    {
        Value |= (1 << index);
    }

    public void RemoveID(int index)
    {
        Value &= ~(1 << index);
    }

    public override bool Equals(object obj)
    {
        return (obj is BitMask other) && Equals(other);
    }

    public bool Equals(BitMask other)
    {
        return Value == other.Value;
    }

    public override int GetHashCode()
    {
        return -1937169414 + Value.GetHashCode();
    }

    public IEnumerator<int> GetEnumerator()
    {
        // Always tests all 32 positions, whatever the number of ids set.
        for (var i = 0; i < 32; ++i)
            if (ContainsID(i))
                yield return i;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        for (var i = 0; i < 32; ++i)
            if (ContainsID(i))
                yield return i;
    }

    public static bool operator ==(BitMask left, BitMask right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(BitMask left, BitMask right)
    {
        return !(left == right);
    }

    public static BitMask operator &(BitMask left, BitMask right)
    {
        return new BitMask(left.Value & right.Value);
    }

    public static BitMask operator |(BitMask left, BitMask right)
    {
        return new BitMask(left.Value | right.Value);
    }

    public static BitMask operator ^(BitMask left, BitMask right)
    {
        return new BitMask(left.Value ^ right.Value);
    }

    public static BitMask operator ~(BitMask left)
    {
        return new BitMask(~left.Value);
    }

}
