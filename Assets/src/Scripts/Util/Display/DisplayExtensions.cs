using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Util.Display
{
    /// <summary>
    /// Small helpers for objects on screen.
    /// </summary>
    public static class DisplayExtensions
    {
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }

        /// <summary>
        /// "RRGGBB" after the prefix: white with "#" gives "#FFFFFF".
        /// </summary>
        public static string ToHexString(this Color color, string prefix)
        {
            Color32 color32 = color;
            return string.Format("{0}{1:X2}{2:X2}{3:X2}", prefix, color32.r, color32.g, color32.b);
        }

        /// <summary>
        /// Fades the graphic's alpha from one value to another.
        /// </summary>
        public static void CrossFadeAlpha(this Graphic graphic, float fromAlpha, float toAlpha, float duration, bool ignoreTimeScale)
        {
            graphic.CrossFadeAlpha(fromAlpha, 0f, true);
            graphic.CrossFadeAlpha(toAlpha, duration, ignoreTimeScale);
        }

        /// <summary>
        /// Fades the graphic and every graphic under it from one colour to another.
        /// </summary>
        public static void ChildrenCrossFadeColor(this Graphic graphic, Color fromColor, Color toColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            foreach (var child in graphic.GetComponentsInChildren<Graphic>(true))
            {
                child.CrossFadeColor(fromColor, 0f, true, useAlpha);
                child.CrossFadeColor(toColor, duration, ignoreTimeScale, useAlpha);
            }
        }
    }
}
