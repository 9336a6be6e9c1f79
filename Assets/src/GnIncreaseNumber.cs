/*
 * Interpolates a generic number from a start value toward a target over a timed duration, doing
 * all math through the arithmetic provider. Before Start, all three values are zero. Start records
 * both ends and their difference and starts the timer; current then adds that difference, scaled
 * by the timer's progress factor, to the start.
 */
using Arithmetic;
using System;

public class GnIncreaseNumber<T, TArithmetic>
    where T : struct
    where TArithmetic : IMath<T>, IConversionProvider<T>, new()
{
    private T _sorceNumber;
    private T _destNumber;
    private T _between;

    private GDuration _duration = new GDuration();

    private TArithmetic _arithmetic = Activator.CreateInstance<TArithmetic>();

    public GnIncreaseNumber()
    {
        _between = _arithmetic.Zero;

        _sorceNumber = _arithmetic.Zero;
        _destNumber = _arithmetic.Zero;
    }

    public T dest
    {
        get { return _destNumber; }
    }

    public T sorce
    {
        get { return _sorceNumber; }
    }

    public T current
    {
        get
        {
            var between = _arithmetic.ConvertToFloat(_between);
            // Once progress exceeds 0.9, the exact target is returned instead of the scaled sum.
            if (_duration.FactorAuto > 0.9f)
                return _destNumber;

            var next = _arithmetic.ConvertFrom((double)(between * _duration.FactorAuto));

            return _arithmetic.Add(_sorceNumber, next);
        }
    }

    public void Start(float duration, T sorce, T dest)
    {
        _duration.Start(duration);
        _sorceNumber = sorce;
        _destNumber = dest;
        _between = _arithmetic.Subtract(dest, sorce);
    }

}
