/*
 * Measures how far a timed span has progressed, as a fraction that reaches 1 when the span ends.
 * Start records the current game time and the length, and the Factor properties read the time
 * elapsed since then. Spans longer than one second scale the elapsed time by the reciprocal, and
 * shorter spans divide it by the length.
 */
using UnityEngine.Events;

[System.Serializable] 
public class GDuration
{
    [UnityEngine.SerializeField]
    float _duration;
    float amountPerDelta;
    float startTime;
    public float Duration {
        get{
            return _duration;
        }
        set{
            _duration = value;
            // A span of 4 stores 0.25, so Factor reaches 1 after 4 seconds; a span of 0.5 stores
            // 0.5, and FactorForDecimal reaches 1 after 0.5 seconds.
            if(_duration > 1f){
                amountPerDelta = 1f / _duration;
            }else{
                amountPerDelta = _duration;
            }
        }
    }

    public float Factor {
        get{
            return amountPerDelta * (UnityEngine.Time.time - startTime);
        }
    }

    public float FactorForDecimal{
        get{
            // With a zero length this returns 0, so IsTimesUp stays false.
            if (amountPerDelta == 0)
            {
                return 0f;
            }
            return (UnityEngine.Time.time - startTime) / amountPerDelta;
        }
    }

    public float FactorForDecimal2{
        get{
            // With a zero length this returns 1 instead of 0.
            if (amountPerDelta == 0)
            {
                return 1f;
            }
            return (UnityEngine.Time.time - startTime) / amountPerDelta;
        }
    }

    public float FactorAuto{
        get{
            // A length of exactly 1 stores 1, so both branches give the elapsed seconds.
            if (_duration >= 1f)
            {
                return Factor;
            }
            return FactorForDecimal;
        }
    }

    public float FactorAuto2{
        get{
            if (_duration >= 1f)
            {
                return Factor;
            }
            return FactorForDecimal2;
        }
    }

    public bool IsTimesUp{
        get{
            return FactorAuto > 1f;
        }
    }


    public void Start(float duration)
    {
        startTime = UnityEngine.Time.time;
        Duration = duration;
    }
}
