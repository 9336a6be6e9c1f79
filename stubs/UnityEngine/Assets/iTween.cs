// Stand-in for the iTween asset (Unity Asset Store, not on any registry): only its EaseType names are used. Callers reach it through
// `using UnityEngine;` alone and beside a `using iTween = Soomla.iTween;` alias, so it sits in UnityEngine and Soomla's copy is the same class.
namespace UnityEngine
{
    public class iTween
    {
        public enum EaseType
        {
            easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutQuart,
            easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
            easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack,
            easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
        }
    }
}

namespace Soomla
{
    public class iTween : UnityEngine.iTween { }
}
