/*
 * Runs a coroutine on a new throwaway GameObject that destroys itself once the coroutine finishes.
 * The returned Coroutine belongs to the wrapper, which runs the work and then destroys the object.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Util
{
	public class CoroutineWorker : MonoBehaviour
	{
		public Coroutine ProcessWork(IEnumerator coroutine)
		{
			return StartCoroutine(DestroyWhenComplete(coroutine));
		}

		public IEnumerator DestroyWhenComplete(IEnumerator coroutine)
		{
			yield return StartCoroutine(coroutine);
			Object.Destroy(base.gameObject);
		}

		public static Coroutine StartCoroutineWorker(IEnumerator coroutine)
		{
			GameObject obj = new GameObject("CoroutineWorker");
			Component component = obj.AddComponent(typeof(CoroutineWorker));
			if (component)
			{
				CoroutineWorker coroutineWorker = (CoroutineWorker)component;
				return coroutineWorker.ProcessWork(coroutine);
			}
			return null;
		}
	}
}
