/*
 * Drives a community card's face, deal motion and shading. OpenCard either shows the front at once
 * or hides it, tweens the card from DealerTransform to its local origin, and plays the first
 * Animation clip partway through. MotionCompleteCard fires once the card is settled. ShadedCard
 * plays the second clip. Both animated paths use the states collected in Start, so they only work
 * after Start has run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using iTween = Soomla.iTween;
using Soomla;
using Assets.Scripts.Util.Display;

namespace Assets.Scripts.TableUI.CardUI
{
    public class CommunityCard : CoreCard
    {
        public enum CommunityCardShadeStatus
        {
            ShadeReady = 0,
            ShadeDone = 1
        }

        public enum CommunityCardStatus
        {
            AnimationReady = 0,
            AnimationDone = 1
        }

        [NonSerialized]
        public Transform DealerTransform;

        [NonSerialized]
        public float CardMoveTime = 0.5f;

        [NonSerialized]
        public iTween.EaseType EaseType = iTween.EaseType.easeOutQuad;

        public delegate void CallbackMotionCompleteCard();

        public CallbackMotionCompleteCard MotionCompleteCard;

        // front image component of card
        public Image FrontImage;

        // back image component of card
        public Image BackImage;

        public CommunityCardStatus Status;

        /// <summary>
        /// Every ShadedCard call that gets past its null check sets this to ShadeDone, whether it
        /// shades or unshades.
        /// </summary>
        public CommunityCardShadeStatus ShadeStatus;

        private Animation _animation;
        private System.Collections.Generic.List<AnimationState> _animationStates;

        public override Sprite Sprite
        {
            set
            {
                // Writes go to both the base property and FrontImage; reads use the inherited
                // getter.
                base.Sprite = FrontImage.sprite = value;
            }
        }

        void Start()
        {
            _animation = GetComponent<Animation>();
            if (_animation == null)
                return;

            _animationStates = new System.Collections.Generic.List<AnimationState>();

            // States are kept in the component's enumeration order: index 0 is the open clip and
            // index 1 the shade clip, so at least two clips are needed.
            foreach(AnimationState animationState in _animation)
            { 
                _animationStates.Add(animationState);
            }
        }

        public override void CloseCard(bool isAni)
        {
            BackImage.gameObject.SetActive(true);            
            FrontImage.gameObject.SetActive(false);
        }

        public override void OpenCard(bool isAni)
        {
            Show();

            if (isAni)
            {
                // The back stays visible while the card travels; CardAnimation fades it out.
                CloseCard(false);
                StartCoroutine(CardAnimation(CardMoveTime));
            }
            else
            {   
                BackImage.gameObject.SetActive(false);
            
                FrontImage.gameObject.SetActive(true);
                
                // The quaternion (0, 1, 0, 0) is a 180-degree turn about the Y axis, the
                // orientation the card is left in when opened without animation.
                var rot = new Quaternion(0f, 1f, 0f, 0f);

                this.transform.localScale = new Vector3(1f, 1f, 1f);
                this.transform.localRotation = rot;

                if (MotionCompleteCard != null) MotionCompleteCard();
            }
        }

        public void HandHistoryOpenCard()
        {
            Show();

            BackImage.gameObject.SetActive(false);

            FrontImage.gameObject.SetActive(true);
        }

        public void ShadedCard(bool isShaded, bool isAni)
        {
            if (_animationStates == null)
                return;

            var animationState = _animationStates[1];

            if(isShaded)
            {
                // Animated shading plays from 0; without animation, time jumps to the clip's
                // length so the last frame shows at once.
                animationState.time = isAni ? 0 : animationState.length;
                animationState.speed = 1f;
            }
            else
            {
                // Speed 0 holds the clip on its first frame.
                animationState.time = 0;
                animationState.speed = 0;
            }

            _animation.Play(animationState.name);

            ShadeStatus = CommunityCardShadeStatus.ShadeDone;
        }

        private IEnumerator CardAnimation(float aniTime)
        {
            var halfTime = aniTime / 2f;

            // The callback fires after the full aniTime move, not when the open clip ends.
            TweenUtil.MoveWorldToLocal(this.gameObject, DealerTransform.position, Vector3.zero, aniTime, 0f, EaseType).SetCallback(() =>
                {
                    if (MotionCompleteCard != null)
                        MotionCompleteCard();
                });

            BackImage.CrossFadeAlpha(0f, 1f, halfTime, true);

            // The open clip starts midway through the move, e.g. 0.25 s into the default 0.5 s
            // CardMoveTime.
            yield return new WaitForSeconds(halfTime);

            _animation.Play(_animationStates[0].name);
        }
    }
}
