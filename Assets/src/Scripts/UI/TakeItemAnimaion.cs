/*
 * Keeps one shared item-coin animation dialog, loaded from a resource prefab on first use and
 * reused by later calls. GetItem starts an animation for an item type from a world position. The
 * dialog's GameObject is shown only while the coin animation list holds entries.
 */
using System;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI.Item;
using Norsatix.Services.Protocol.Account;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.UI
{
	public class TakeItemAnimaion : DialogAbstruct
	{
		private const string ResourcePath = "UI/TakeItemAnimaion";

		public UIItemCoinAnimation CoinAnimation;

		private static TakeItemAnimaion _instance;

		private void Awake()
		{
			// A second copy destroys only this component and leaves the static instance unchanged.
			if (_instance != null)
			{
				UnityEngine.Object.Destroy(this);
				return;
			}
			CoinAnimation.Init();
			// Reacting only when the count reaches 1 or 0 avoids toggling on every change:
			// reaching 1 activates and reaching 0 hides. AddTo ends the subscription with the
			// GameObject.
			DisposableExtensions.AddTo(CoinAnimation.AnimationList.ObserveCountChanged().Where((int count) => count <= 1).Subscribe(delegate(int count)
			{
				base.gameObject.SetActive(count > 0);
			}), base.gameObject);
			SetDialog(DialogType.Modal);
			_instance = this;
		}

		private void OnDestroy()
		{
			_instance = null;
		}

		private void StartAnimation(PlatformItemType itemType, Vector3 from)
		{
			CoinAnimation.StartAnimation(itemType, from);
		}

		public static void ResetItem()
		{
			GetInstance().CoinAnimation.Reset();
		}

		public static IDialog GetItem(PlatformItemType itemType, Vector3 from)
		{
			TakeItemAnimaion instance = GetInstance();
			instance.StartAnimation(itemType, from);
			return instance;
		}

		private static TakeItemAnimaion GetInstance()
		{
			if (_instance == null)
			{
				_instance = LoadPrefabAndComponent<TakeItemAnimaion>("UI/TakeItemAnimaion");
				_instance.name = "TakeItemAnimaion";
			}
			return _instance;
		}
	}
}
