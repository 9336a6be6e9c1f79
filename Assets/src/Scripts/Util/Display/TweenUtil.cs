using System;
using UnityEngine;

namespace Assets.Scripts.Util.Display
{
    /// <summary>
    /// Tweens of a GameObject's position, rotation, scale or of a plain value, each run frame by
    /// frame by a Tweener on that object. Each call returns the tween, whose SetCallback runs once
    /// it ends; Stop and Clear end an object's tweens without their callbacks.
    /// </summary>
    public static class TweenUtil
    {
        private static Tweener Create(GameObject target, float time, float delay, iTween.EaseType easeType, Action<float> apply, Action start = null)
        {
            var tween = target.AddComponent<Tweener>();
            tween._time = time;
            tween._delay = delay;
            tween._easeType = easeType;
            tween._apply = apply;
            tween._start = start;
            return tween;
        }

        public static Tweener MoveLocalToLocal(GameObject target, Vector3 from, Vector3 to, float time, float delay, iTween.EaseType easeType)
        {
            return Create(target, time, delay, easeType, t => target.transform.localPosition = Vector3.LerpUnclamped(from, to, t));
        }

        public static Tweener MoveWorldToWorld(GameObject target, Vector3 from, Vector3 to, float time, float delay, iTween.EaseType easeType)
        {
            return Create(target, time, delay, easeType, t => target.transform.position = Vector3.LerpUnclamped(from, to, t));
        }

        /// <summary>
        /// From a world position to a local one: the start is turned local when the tween starts.
        /// </summary>
        public static Tweener MoveWorldToLocal(GameObject target, Vector3 from, Vector3 to, float time, float delay, iTween.EaseType easeType)
        {
            var localFrom = Vector3.zero;
            return Create(target, time, delay, easeType, t => target.transform.localPosition = Vector3.LerpUnclamped(localFrom, to, t),
                () =>
                {
                    target.transform.position = from;
                    localFrom = target.transform.localPosition;
                });
        }

        public static Tweener MoveLocalToWorld(GameObject target, Vector3 from, Vector3 to, float time, float delay, iTween.EaseType easeType)
        {
            var localTo = Vector3.zero;
            return Create(target, time, delay, easeType, t => target.transform.localPosition = Vector3.LerpUnclamped(from, localTo, t),
                () =>
                {
                    target.transform.position = to;
                    localTo = target.transform.localPosition;
                    target.transform.localPosition = from;
                });
        }

        public static Tweener RotateTo(GameObject target, Vector3 from, Vector3 to, float time, iTween.EaseType easeType)
        {
            return RotateTo(target, from, to, time, 0f, easeType);
        }

        public static Tweener RotateTo(GameObject target, Vector3 from, Vector3 to, float time, float delay, iTween.EaseType easeType)
        {
            return Create(target, time, delay, easeType, t => target.transform.eulerAngles = Vector3.LerpUnclamped(from, to, t));
        }

        public static Tweener ScaleTo(GameObject target, Vector3 from, Vector3 to, float time, iTween.EaseType easeType)
        {
            return ScaleTo(target, from, to, time, 0f, easeType);
        }

        public static Tweener ScaleTo(GameObject target, Vector3 from, Vector3 to, float time, float delay, iTween.EaseType easeType)
        {
            return Create(target, time, delay, easeType, t => target.transform.localScale = Vector3.LerpUnclamped(from, to, t));
        }

        /// <summary>
        /// update receives the current value boxed (a float, or a Rect for the Rect overload).
        /// </summary>
        public static Tweener ValueTo(GameObject target, float from, float to, float time, Action<object> update, iTween.EaseType easeType = iTween.EaseType.linear)
        {
            return Create(target, time, 0f, easeType, t => update(from + (to - from) * t));
        }

        public static Tweener ValueTo(GameObject target, Rect from, Rect to, float time, Action<object> update, iTween.EaseType easeType = iTween.EaseType.linear)
        {
            return Create(target, time, 0f, easeType, t => update(new Rect(
                Mathf.LerpUnclamped(from.x, to.x, t), Mathf.LerpUnclamped(from.y, to.y, t),
                Mathf.LerpUnclamped(from.width, to.width, t), Mathf.LerpUnclamped(from.height, to.height, t))));
        }

        public static void Stop(this GameObject target, bool includeChildren)
        {
            var tweens = includeChildren ? target.GetComponentsInChildren<Tweener>(true) : target.GetComponents<Tweener>();
            foreach (var tween in tweens)
            {
                tween.enabled = false;
                UnityEngine.Object.Destroy(tween);
            }
        }

        public static void Clear(this GameObject target)
        {
            Stop(target, true);
        }

        /// <summary>
        /// One running tween.
        /// </summary>
        public class Tweener : MonoBehaviour
        {
            internal float _time;
            internal float _delay;
            private float _elapsed;
            internal iTween.EaseType _easeType;
            internal Action<float> _apply;
            internal Action _start;
            private Action _callback;

            public Tweener SetCallback(Action callback)
            {
                _callback = callback;
                return this;
            }

            public Tweener SetCallback(Action<object[]> callback, params object[] args)
            {
                _callback = () => callback(args);
                return this;
            }

            private void Update()
            {
                _elapsed += Time.deltaTime;
                if (_elapsed < _delay)
                    return;

                if (_start != null)
                {
                    _start();
                    _start = null;
                }

                var progress = _time <= 0f ? 1f : Mathf.Clamp01((_elapsed - _delay) / _time);
                _apply(Ease(_easeType, progress));
                if (progress < 1f)
                    return;

                enabled = false;
                Destroy(this);
                if (_callback != null)
                    _callback();
            }
        }

        private static float Ease(iTween.EaseType easeType, float t)
        {
            var name = easeType.ToString();
            Func<float, float> easeIn;
            if (name.EndsWith("Quad")) easeIn = x => x * x;
            else if (name.EndsWith("Cubic")) easeIn = x => x * x * x;
            else if (name.EndsWith("Quart")) easeIn = x => x * x * x * x;
            else if (name.EndsWith("Quint")) easeIn = x => x * x * x * x * x;
            else if (name.EndsWith("Sine")) easeIn = x => 1f - Mathf.Cos(x * Mathf.PI / 2f);
            else if (name.EndsWith("Expo")) easeIn = x => x <= 0f ? 0f : Mathf.Pow(2f, 10f * (x - 1f));
            else if (name.EndsWith("Circ")) easeIn = x => 1f - Mathf.Sqrt(1f - x * x);
            else if (name.EndsWith("Back")) easeIn = x => x * x * (2.70158f * x - 1.70158f);
            else if (name.EndsWith("Bounce")) easeIn = x => 1f - Bounce(1f - x);
            else if (name.EndsWith("Elastic")) easeIn = x => x <= 0f || x >= 1f ? x : -Mathf.Pow(2f, 10f * (x - 1f)) * Mathf.Sin((x - 1.075f) * 2f * Mathf.PI / 0.3f);
            else return t;

            if (name.StartsWith("easeInOut"))
                return t < 0.5f ? easeIn(t * 2f) / 2f : 1f - easeIn((1f - t) * 2f) / 2f;
            if (name.StartsWith("easeOut"))
                return 1f - easeIn(1f - t);
            return easeIn(t);
        }

        private static float Bounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
            if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
            return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
        }
    }
}
