/*
 * Keeps one persistent ChangeResolution object and offers an observable that reports the screen
 * size whenever it changes. ResizeWindow runs CheckResize as a coroutine that samples the screen
 * width and height on each loop and publishes after the next fixed-update wait.
 */
using System.Collections;
using Assets.Scripts.Util.Display;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Util
{
	public class ChangeResolution : MonoBehaviour
	{
		private const int PcScreenWidth = 980;

		private const int PcScreenheight = 720;

		private const float PcAspectRatio = 1.3611112f;

		private static Vector2 _prevScreenSize;

		public OnWindowResize ResizeEvent;

		public static ChangeResolution Instance { get; private set; }

		public static void Init()
		{
			if (!(Instance != null))
			{
				Instance = DisplayExtensions.GetOrAddComponent<ChangeResolution>(new GameObject("ChangeResolution"));
			}
		}

		private void Awake()
		{
			// During Init, AddComponent runs Awake before Instance is assigned, so only copies
			// created after that destroy themselves.
			if (Instance != null)
			{
				Object.Destroy(base.gameObject);
				return;
			}
			Object.DontDestroyOnLoad(this);
		}

		private IEnumerator ResizeScreen(int width, int height)
		{
			yield return new WaitForEndOfFrame();
			Screen.SetResolution(width, height, false);
		}

		public static System.IObservable<Vector2> ResizeWindow()
		{
			return Observable.FromCoroutine<Vector2>((System.IObserver<Vector2> observer, CancellationToken cancellationToken) => CheckResize(observer, cancellationToken));
		}

		/// <summary>
		/// The last size is static and shared across all loops. The first sample after startup
		/// therefore publishes unless the screen is 0x0, and a change is recorded by whichever
		/// running loop sees it first. Cancellation is checked once per loop, before the
		/// comparison.
		/// </summary>
		private static IEnumerator CheckResize(System.IObserver<Vector2> observer, CancellationToken cancellationToken)
		{
			bool isPublish;
			CheckLoop:
			isPublish = false;
			try
			{
				Vector2 vector = new Vector2(Screen.width, Screen.height);
				if (cancellationToken.IsCancellationRequested)
				{
					yield break;
				}
				if (!vector.Equals(_prevScreenSize))
				{
					isPublish = true;
					_prevScreenSize = vector;
				}
			}
			catch (global::System.Exception ex)
			{
				observer.OnError(ex);
			}
			yield return new WaitForFixedUpdate();
			if (isPublish)
			{
				observer.OnNext(_prevScreenSize);
			}
			goto CheckLoop;
		}
	}
}
