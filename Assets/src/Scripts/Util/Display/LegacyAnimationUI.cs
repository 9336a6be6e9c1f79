/*
 * Makes UI Graphics that are driven by legacy Animation components redraw while they animate.
 * Awake pairs each Animation below this object, inactive ones included, with its descendant
 * Graphics. Update then marks every Graphic of a playing Animation dirty each frame, so the values
 * the animation writes get rebuilt.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Util.Display
{
    public class LegacyAnimationUI : MonoBehaviour
    {
        List<AnimatedGraphic> m_AnimatedGraphics = new List<AnimatedGraphic>();

        void Awake()
        {
            var animations = GetComponentsInChildren<Animation>(true);

            foreach (var anim in animations)
            {
                // With nested Animations, a Graphic can appear in more than one entry and be
                // dirtied more than once per frame.
                var graphics = anim.GetComponentsInChildren<Graphic>(true);

                if (graphics.Length > 0)
                {
                    m_AnimatedGraphics.Add(new AnimatedGraphic(anim, graphics));
                }
            }

            if (m_AnimatedGraphics.Count == 0)
            {
                Debug.LogWarning("LegacyAnimationUI couldn't find any Legacy Animated UI components in hierarchy object", gameObject);
                // Disabling stops Update from running for the rest of this component's life.
                enabled = false;
                return;
            }
        }

        void Update()
        {
            foreach (var animGraphic in m_AnimatedGraphics)
            {
                if (animGraphic.animation.isPlaying)
                {
                    foreach (var graphic in animGraphic.graphics)
                    {
                        graphic.SetAllDirty();
                    }
                }
            }
        }

        public class AnimatedGraphic
        {
            public Animation animation;
            public Graphic[] graphics;

            public AnimatedGraphic(Animation animation, Graphic[] graphics)
            {
                this.animation = animation;
                this.graphics = graphics;
            }
        }
    }
}
