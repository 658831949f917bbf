/*
 * An integer paired with inclusive Bounds. The setters reject any change that would leave the
 * value outside the bounds. Reading Value or converting implicitly to int gives the raw value.
 */
using System;

using static System.Math;

namespace GallaVia
{
    public struct BoundedInt
    {
        int value;
        Bounds bounds;

        public int Value
        {
            get { return value; }
            set
            {
                // Throws for a value outside min..max inclusive: with bounds (0,10), 10 is
                // accepted and 11 throws.
                if (bounds.IsWithin(value))
                    this.value = value;
                else
                    throw new ArgumentOutOfRangeException();
            }
        }

        public Bounds Bounds
        {
            get { return bounds; }
            set
            {
                // New bounds must still contain the current value, so narrowing (0,10) to (0,5)
                // while Value is 8 throws.
                if (value.IsWithin(this.value))
                    bounds = value;
                else
                    throw new ArgumentOutOfRangeException();
            }
        }

        public BoundedInt(int value, Bounds bounds)
        {
            this.value = value;
            this.bounds = bounds;
        }

        public BoundedInt(int value, int min, int max)
        {
            this.value = value;
            bounds = new Bounds(min, max);
        }

        public void Set(int value) => Value = value;
        //===================
        //     Conversion
        //===================

        public static implicit operator int(BoundedInt bi) => bi.value;

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
