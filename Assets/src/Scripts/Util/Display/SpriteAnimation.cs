/*
 * Cycles an Image through a sprite array on a UniRx interval timer at a set frame rate, either
 * once, looping, or for a fixed duration. Each Play first calls Stop to dispose the subscriptions
 * held in _updater. Stop resets the image to the first sprite.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Util.Display
{
	[RequireComponent(typeof(Image))]
	public class SpriteAnimation : MonoBehaviour
	{
		private CompositeDisposable _updater;

		public Image Image { get; private set; }

		private Sprite[] _sprites;

		public Sprite[] Sprites
		{
			get
			{
				return _sprites;
			}
			set
			{
				// Shows the first frame at once, so the array must not be empty.
				Image.sprite = value[0];
				_sprites = value;
			}
		}

		public int Fps = 12;

		private void Awake()
		{
			Image = GetComponent<Image>();
		}

		public void Play()
		{
			Play(false);
		}

		public void Play(bool isLoop)
		{
			Play(Fps, isLoop);
		}

		public void Play(TimeSpan playTime)
		{
			Play(Fps, playTime);
		}

		public void Play(int fps, TimeSpan playTime)
		{
			Stop();
			// The tick period is 1/fps seconds, about 0.083 s at 12 fps. The frame index wraps
			// modulo the array length, and the Timer ends playback after playTime.
			_updater = new CompositeDisposable
			{
				Observable.Interval(TimeSpan.FromSeconds(1f / (float)fps)).Subscribe(delegate(long frame)
				{
					Image.sprite = Sprites[frame % Sprites.Length];
				}).AddTo(base.gameObject),
				Observable.Timer(playTime).Subscribe(delegate
				{
					Stop();
				}).AddTo(base.gameObject)
			};
		}

		public void Play(int fps, bool isLoop)
		{
			Stop();
			_updater = new CompositeDisposable
			{
				Observable.Interval(TimeSpan.FromSeconds(1f / (float)fps)).Subscribe(delegate(long frame)
				{
					// Without looping, tick n shows sprite n. The tick after the last sprite stops
					// playback and restores frame 0.
					if (isLoop)
					{
						Image.sprite = Sprites[frame % Sprites.Length];
					}
					else if (frame < Sprites.Length)
					{
						Image.sprite = Sprites[frame];
					}
					else
					{
						Stop();
					}
				}).AddTo(base.gameObject)
			};
		}

		public void Stop()
		{
			// Does nothing unless a playback is active and Sprites has been set.
			if (_updater != null && Sprites != null)
			{
				Image.sprite = Sprites[0];
				_updater.Dispose();
				_updater = null;
			}
		}
	}
}
