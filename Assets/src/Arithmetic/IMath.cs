namespace Arithmetic
{
    /// <summary>
    /// A type's zero for generic arithmetic.
    /// </summary>
    public interface IZeroProvider<T>
    {
        T Zero { get; }
    }

    /// <summary>
    /// A type's one for generic arithmetic.
    /// </summary>
    public interface IOneProvider<T>
    {
        T One { get; }
    }

    /// <summary>
    /// Addition and subtraction of T for generic code (GnIncreaseNumber).
    /// </summary>
    public interface IMath<T> : IZeroProvider<T>
    {
        T Add(T a, T b);

        T Subtract(T a, T b);
    }

    /// <summary>
    /// The logic operations of T.
    /// </summary>
    public interface IBinaryMath<T>
    {
        T And(T a, T b);

        T Or(T a, T b);

        T Xor(T a, T b);

        T Not(T a);
    }

    /// <summary>
    /// T to and from floating point, for scaling by a factor.
    /// </summary>
    public interface IConversionProvider<T>
    {
        float ConvertToFloat(T value);

        T ConvertFrom(double value);
    }

    /// <summary>
    /// long for generic arithmetic; conversion from double truncates toward zero.
    /// </summary>
    public struct LongMath : IMath<long>, IConversionProvider<long>
    {
        public long Zero
        {
            get { return 0L; }
        }

        public long Add(long a, long b)
        {
            return a + b;
        }

        public long Subtract(long a, long b)
        {
            return a - b;
        }

        public float ConvertToFloat(long value)
        {
            return value;
        }

        public long ConvertFrom(double value)
        {
            return (long)value;
        }
    }
}
