/*
 * Publishes Start and End states through a ReactiveProperty, which notifies subscribers only when
 * the value actually changes.
 */
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Util
{
	public class AnimationFrameEventHandler : MonoBehaviour
	{
		public ReactiveProperty<AnimationFrameState> State = new ReactiveProperty<AnimationFrameState>();

		public void OnAnimationStart()
		{
			State.Value = AnimationFrameState.Start;
		}

		public void OnAnimationEnd()
		{
			State.Value = AnimationFrameState.End;
		}
	}
}
