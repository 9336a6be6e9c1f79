/*
 * Per-animator settings plus the two pending timer subscriptions, which are kept out of
 * serialization.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Util
{
	[Serializable]
	public class AnimatorData
	{
		public Animator TargetAnimator;

		[NonSerialized]
		public IDisposable StartDisposable;

		[NonSerialized]
		public IDisposable StopDisposable;

		[Tooltip("딜레이 시간이 0초 이상이면 적용 된다.")]
		public float DelayRandomRange = 3f;
	}
}
