/*
 * Plays a list of animators one after another by switching their GameObjects on and off on timers.
 * Each pass schedules every valid entry in sequence and tracks the pending ones in _playList. When
 * the last timer removes its entry while playback is on, the repeat styles schedule a new pass,
 * either in inspector order or shuffled. Stopping or destroying cancels all timers and hides every
 * target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Util
{
	[Serializable]
	public class AnimatorPlayer : MonoBehaviour
	{
		public enum PlayStyle
		{
			OnceOrder = 1,
			OnceRandom,
			RepeatOrder,
			RepeatRandom
		}

		private bool isPlay;

		public PlayStyle Style = PlayStyle.RepeatOrder;

		public List<AnimatorData> AnimatorData = new List<AnimatorData>();

		private ReactiveCollection<AnimatorData> _playList = new ReactiveCollection<AnimatorData>();

		private CompositeDisposable _disposable = new CompositeDisposable();

		private void Start()
		{
			// Because the filter also requires isPlay, StopAnimator and OnDestroy can clear the
			// list without starting another pass. Style is read at each restart, so a changed
			// style applies to the next pass.
			DisposableExtensions.AddTo(_playList.ObserveCountChanged().Where((int count) => count.Equals(0) && isPlay).Subscribe(delegate
			{
				if (Style.Equals(PlayStyle.RepeatOrder))
				{
					PlayRepeatOrder();
				}
				if (Style.Equals(PlayStyle.RepeatRandom))
				{
					PlayRepeatRandom();
				}
			}), _disposable);
		}

		private void OnDestroy()
		{
			if (_disposable != null)
			{
				_disposable.Dispose();
				_disposable = null;
			}
			_disposable = new CompositeDisposable();
			isPlay = false;
			for (int i = 0; i < AnimatorData.Count; i++)
			{
				AnimatorDataDispose(AnimatorData[i]);
			}
			_playList.Clear();
		}

		public void SetActive(bool value)
		{
			if (value)
			{
				StartAnimator();
			}
			else
			{
				StopAnimator();
			}
		}

		/// <summary>
		/// Style is set even while already playing. In that case the start itself is ignored, but
		/// the new style decides what happens when the current pass ends.
		/// </summary>
		public void StartAnimator(PlayStyle style)
		{
			Style = style;
			StartAnimator();
		}

		public void StartAnimator()
		{
			if (!isPlay)
			{
				isPlay = true;
				switch (Style)
				{
				case PlayStyle.OnceOrder:
					PlayOrder();
					break;
				case PlayStyle.OnceRandom:
					PlayRandom();
					break;
				case PlayStyle.RepeatOrder:
					PlayRepeatOrder();
					break;
				case PlayStyle.RepeatRandom:
					PlayRepeatRandom();
					break;
				}
			}
		}

		public void StopAnimator()
		{
			isPlay = false;
			for (int i = 0; i < AnimatorData.Count; i++)
			{
				AnimatorDataDispose(AnimatorData[i]);
			}
			_playList.Clear();
		}

		private void PlayOrder()
		{
		}

		private void PlayRandom()
		{
		}

		private void PlayRepeatOrder()
		{
			SetPlayList(AnimatorData);
		}

		private void PlayRepeatRandom()
		{
			SetPlayList(GetRandomAnimatorData());
		}

		/// <summary>
		/// Fisher-Yates shuffle of a copy, which leaves the inspector list untouched. Random.Range
		/// with int bounds excludes the maximum, so each swap index lies in [i, count - 1].
		/// </summary>
		private List<AnimatorData> GetRandomAnimatorData()
		{
			List<AnimatorData> list = Enumerable.ToList(AnimatorData);
			int count = AnimatorData.Count;
			for (int i = 0; i < count; i++)
			{
				int index = UnityEngine.Random.Range(i, count);
				AnimatorData value = list[index];
				list[index] = list[i];
				list[i] = value;
			}
			return list;
		}

		/// <summary>
		/// Times are cumulative: each entry waits an optional random delay, shows for the summed
		/// length of its controller's clips, then hides and leaves _playList. For example, with two
		/// entries that each have DelayRandomRange 3 and 2 s of clips, the first shows at d1 in [0,
		/// 4] and hides at d1 + 2. The second then shows at d1 + 2 + d2 and hides 2 s later.
		/// </summary>
		private void SetPlayList(List<AnimatorData> animatorDatas)
		{
			float seconds = 0f;
			for (int i = 0; i < animatorDatas.Count; i++)
			{
				AnimatorData animatorData = animatorDatas[i];
				// Skipped entries never enter _playList. If every entry is skipped the count never
				// changes, so no repeat follows.
				if (animatorData == null || animatorData.TargetAnimator == null || animatorData.TargetAnimator.runtimeAnimatorController == null)
				{
					continue;
				}
				if (animatorData.DelayRandomRange > 0f)
				{
					seconds += UnityEngine.Random.Range(0f, animatorData.DelayRandomRange + 1f);
				}
				// Interval works here as a one-shot timer, because its subscription is disposed on
				// the first tick.
				animatorData.StartDisposable = Observable.Interval(TimeSpan.FromSeconds(seconds)).Subscribe(delegate
				{
					if (animatorData.StartDisposable != null)
					{
						animatorData.StartDisposable.Dispose();
						animatorData.StartDisposable = null;
					}
					animatorData.TargetAnimator.gameObject.SetActive(true);
				});
				seconds += GetInterval(animatorData.TargetAnimator.runtimeAnimatorController.animationClips);
				animatorData.StopDisposable = Observable.Interval(TimeSpan.FromSeconds(seconds)).Subscribe(delegate
				{
					if (animatorData.StopDisposable != null)
					{
						animatorData.StopDisposable.Dispose();
						animatorData.StopDisposable = null;
					}
					animatorData.TargetAnimator.gameObject.SetActive(false);
					_playList.Remove(animatorData);
				});
				_playList.Add(animatorData);
			}
		}

		private void AnimatorDataDispose(AnimatorData animatorData)
		{
			if (animatorData != null)
			{
				if (animatorData.StartDisposable != null)
				{
					animatorData.StartDisposable.Dispose();
					animatorData.StartDisposable = null;
				}
				if (animatorData.StopDisposable != null)
				{
					animatorData.StopDisposable.Dispose();
					animatorData.StopDisposable = null;
				}
				if (animatorData.TargetAnimator != null)
				{
					animatorData.TargetAnimator.gameObject.SetActive(false);
				}
			}
		}

		private float GetInterval(AnimationClip[] clips)
		{
			float length = 0f;
			foreach (AnimationClip animationClip in clips)
			{
				length += animationClip.length;
			}
			return length;
		}
	}
}
