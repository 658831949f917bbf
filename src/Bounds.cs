/*
 * An inclusive integer interval that keeps min <= max. The constructor and both setters throw
 * ArgumentOutOfRangeException otherwise. Arithmetic operators build their results through the
 * constructor, so any result with min > max also throws.
 */
namespace GallaVia
{
    public struct Bounds
    {
        int min;
        int max;

        public int Min
        {
            get { return min; }
            set
            {
                // Min may equal Max, giving a one-value interval; the default struct is (0,0).
                if (value <= max)
                    min = value;
                else
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        public int Max
        {
            get { return max; }
            set
            {
                if (value >= min)
                    max = value;
                else
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        public Bounds(int min, int max)
        {
            if (min > max)
                throw new System.ArgumentOutOfRangeException();
            this.min = min;
            this.max = max;
        }

        /// <summary>
        /// This is the width, not the count: (2,5) gives 3 though it holds four integers.
        /// </summary>
        public int Range { get { return Max - Min; } }

        public int Dif(int i)
        {
            // Offset from min: 7 in (5,9) gives 2, and a value below min gives a negative result.
            return i - min;
        }

        public bool IsWithin(int i) => i >= min && i <= max;
        public bool IsOutside(int i) => i < min || i > max;

        /// <summary>
        /// Changing b is safe because the struct arrives as a copy; the returned copy is the
        /// interval shifted by one at both ends.
        /// </summary>
        public static Bounds operator ++(Bounds b)
        {
            b.min++;
            b.max++;
            return b;
        }
        public static Bounds operator --(Bounds b)
        {
            b.min--;
            b.max--;
            return b;
        }

        public static Bounds operator ~(Bounds b)
        {
            // ~x equals -x-1, which reverses order, so the ends are swapped to keep min <= max:
            // (2,5) becomes (-6,-3).
            return new Bounds(~b.max, ~b.min);
        }

        public static Bounds operator +(Bounds b1, Bounds b2)
        {
            return new Bounds(b1.min + b2.min, b1.max + b2.max);
        }
        public static Bounds operator -(Bounds b1, Bounds b2)
        {
            // End-wise subtraction can invert the interval: (1,2) - (0,5) gives (1,-3), which
            // throws.
            return new Bounds(b1.min - b2.min, b1.max - b2.max);
        }
        public static Bounds operator *(Bounds b1, Bounds b2)
        {
            return new Bounds(b1.min * b2.min, b1.max * b2.max);
        }
        public static Bounds operator /(Bounds b1, Bounds b2)
        {
            // Integer division truncates toward zero, and a zero end in b2 throws
            // DivideByZeroException.
            return new Bounds(b1.min / b2.min, b1.max / b2.max);
        }

        public static Bounds operator +(Bounds b1, int i)
        {
            return new Bounds(b1.min + i, b1.max + i);
        }
        public static Bounds operator -(Bounds b1, int i)
        {
            return new Bounds(b1.min - i, b1.max - i);
        }
        public static Bounds operator *(Bounds b1, int i)
        {
            // A negative factor reverses order, so (1,2) * -1 gives (-1,-2) and throws.
            return new Bounds(b1.min * i, b1.max * i);
        }
        public static Bounds operator /(Bounds b1, int i)
        {
            return new Bounds(b1.min / i, b1.max / i);
        }

        public static bool operator ==(Bounds b1, Bounds b2)
        {
            return b1.min == b2.min && b1.max == b2.max;
        }
        /// <summary>
        /// Takes object, so comparing with null or a non-Bounds value compiles and yields false.
        /// </summary>
        public static bool operator ==(Bounds b1, object o)
        {
            if (o is Bounds b)
                return b1 == b;
            return false;
        }
        public static bool operator !=(Bounds b1, Bounds b2)
        {
            return b1.min != b2.min || b1.max != b2.max;
        }
        public static bool operator !=(Bounds b1, object o)
        {
            if (o is Bounds b)
                return b1 != b;
            return true;
        }

        public override bool Equals(object obj)
        {
            // ValueType.Equals compares the two int fields, so it agrees with ==.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return "(" + min.ToString() + "," + max.ToString() + ")";
        }
    }
}
