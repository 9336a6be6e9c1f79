/*
 * Builds the main lobby page from five tab toggles, each bound to a sub-lobby panel loaded from
 * resources. Initialize turns Home on. It then runs a coroutine that creates one panel per
 * SubMainTab value, one per fixed-update step. Only after every panel exists are the toggle,
 * broker and button subscriptions attached and the loading indicator hidden. Turning a toggle on
 * shows its panel and hides the rest. Show can pass a SubMainTab, which is published on the
 * MessageBroker; the broker handler then turns the matching toggle on. Badges on the private-table
 * and friend toggles follow counts from two managers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Weltador.Common;

namespace Assets.Scripts.UI.Popup.Lobby
{
    public class SubPageMain : PcLobbyBase
    {
        public Toggle HomeToggle;
        public Toggle CashGameToggle;
        public Toggle TourneyToggle;
        public Toggle HomeGameToggle;
        public Toggle FriendToggle;

        public PcLobbyUserInfo UserInfo;

		public GameObject ToggleOffHomeGameNotiObject;
		public GameObject ToggleOnHomeGameNotiObject;

		public GameObject ToggleOffFriendNotiObject;
		public GameObject ToggleOnFriendNotiObject;

		public RectTransform SubLobbyRectTransform;

        private const SubMainTab FirstTab = SubMainTab.Home;

		/// <summary>
		/// Maps each tab to its toggle; built in Initialize before any subscription, so the broker
		/// handler can index it for all five enum values.
		/// </summary>
		private Dictionary<SubMainTab, Toggle> _toggleMap;
		/// <summary>
		/// Filled one entry at a time by CreatedSubLobby; ChangeSubLobby quietly ignores a tab that
		/// has no panel yet.
		/// </summary>
		private readonly Dictionary<SubMainTab, PcLobbyBase> _subLobbies = new Dictionary<SubMainTab, PcLobbyBase>();

		private void AddEvent()
		{
			HomeToggle.OnValueChangedAsObservable()
				.Subscribe(value =>
				{
					// Only the switch-on event changes panels; the false event from the toggle
					// being turned off is ignored.
					if (value)
					{
						this.ChangeSubLobby(SubMainTab.Home);
					}
				})
				.AddTo(gameObject);

			CashGameToggle.OnValueChangedAsObservable()
				.Subscribe(value =>
				{
					if (value)
					{
						this.ChangeSubLobby(SubMainTab.CashGame);
					}
				})
				.AddTo(gameObject);

			TourneyToggle.OnValueChangedAsObservable()
				.Subscribe(value =>
				{
					if (value)
					{
						this.ChangeSubLobby(SubMainTab.Tourney);
					}
				})
				.AddTo(gameObject);

			HomeGameToggle.OnValueChangedAsObservable()
				.Subscribe(value =>
				{
					if (value)
					{
						this.ChangeSubLobby(SubMainTab.PrivateTable);
					}
				})
				.AddTo(gameObject);

			FriendToggle.OnValueChangedAsObservable()
				.Subscribe(value =>
				{
					if (value)
					{
						this.ChangeSubLobby(SubMainTab.Friend);
					}
				})
				.AddTo(gameObject);

			MessageBroker.Default.Receive<SubMainTab>()
				.Subscribe(subMain =>
				{
					_toggleMap.ToList().ForEach(toggle => toggle.Value.isOn = false);
					// A tab missing from _toggleMap would throw KeyNotFoundException here; each of
					// the five enum values has an entry.
					_toggleMap[subMain].isOn = true;
				})
				.AddTo(gameObject);
			UserInfo.Button.onClick.AsObservable()
				.Subscribe(_ =>
				{
					Util.Debug.Log("Popup PersonalSettings");
					ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Profile);
				})
				.AddTo(gameObject);

			UserInfo.UserLevelButton.onClick.AsObservable()
				.Subscribe(_ =>
				{
					ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.StageInfo);
				})
				.AddTo(gameObject);
		}

		public override void Initialize()
		{
			base.Initialize();

			SystemLoading.Show(SystemLoading.LoadingSize.Small, this);

			_toggleMap = new Dictionary<SubMainTab, Toggle>
			{
				{ SubMainTab.Home, HomeToggle },
				{ SubMainTab.CashGame, CashGameToggle },
				{ SubMainTab.Tourney, TourneyToggle },
				{ SubMainTab.PrivateTable, HomeGameToggle },
				{ SubMainTab.Friend, FriendToggle }
			};

			// No subscription exists yet, so this does not call ChangeSubLobby; the Home panel is
			// visible because CreatedSubLobby activates only that instance.
			_toggleMap[SubMainTab.Home].isOn = true;

			// Subscriptions are attached only when every panel exists, so toggle changes made
			// while loading do not switch panels.
			Observable.FromCoroutine(CreatedSubLobby)
				.Subscribe(_ =>
				{
					AddEvent();
					SystemLoading.Hide(this);
				})
				.AddTo(gameObject);

			// The on and off badge objects follow the same count: shown when it is above zero,
			// hidden at zero or below.
			ManageObjectFacade.PrivateTableManager.NotiCount
				.ObserveEveryValueChanged(v => v.Value)
				.Subscribe(count =>
				{
					ToggleOffHomeGameNotiObject.SetActive(count > 0);
					ToggleOnHomeGameNotiObject.SetActive(count>0);
				}).AddTo(gameObject);

			ManageObjectFacade.BuddyManager.NotiCount
				.ObserveEveryValueChanged(v => v.Value)
				.Subscribe(count =>
				{
					ToggleOffFriendNotiObject.SetActive(count > 0);
					ToggleOnFriendNotiObject.SetActive(count > 0);
				}).AddTo(gameObject);
		}

		private IEnumerator CreatedSubLobby()
		{
			// Iterates the enum in declaration order; each resource path is
			// "UI/Popup/Lobby/SubMain" plus the value name, e.g. SubMainCashGame, so a new enum
			// value needs a matching prefab.
			var subMainList = (SubMainTab[])Enum.GetValues(typeof(SubMainTab));

			foreach (var subMain in subMainList)
			{
				var resourcePath = string.Format("UI/Popup/Lobby/SubMain{0}", subMain);
				var loadLobby = Util.ResourcesLoadExtensions.Load(resourcePath) as GameObject;
				var subLobby = Instantiate(loadLobby);
				subLobby.SetActive(subMain == SubMainTab.Home);
				_subLobbies.Add(subMain, subLobby.GetComponent<PcLobbyBase>());

				var rectTransform = subLobby.GetComponent<RectTransform>();
				rectTransform.SetParent(SubLobbyRectTransform);
				// Reset after reparenting so each panel sits at the container's anchor at unit
				// scale.
				rectTransform.anchoredPosition = Vector3.zero;
				rectTransform.localScale = Vector3.one;
				yield return new WaitForFixedUpdate();
			}
		}

		/// <summary>
		/// Does nothing if the requested panel is not created yet; otherwise it hides every other
		/// panel first and then shows the chosen one.
		/// </summary>
		public void ChangeSubLobby(SubMainTab mainTabType)
		{
			if (_subLobbies.TryGetValue(mainTabType, out var tab))
			{
				foreach (var pair in _subLobbies.Where(pair => !pair.Key.Equals(mainTabType)))
				{
					pair.Value.Hide();
				}

				tab.Show();
			}
		}

		public override void Show(params object[] data)
		{
			base.Show(data);

			// Only a SubMainTab passed as the first argument is forwarded. The broker handler that
			// reacts to it is subscribed only after loading, so a publish before then reaches no
			// handler in this class.
			if (data.Length>0 && data[0] is SubMainTab)
			{
				MessageBroker.Default.Publish((SubMainTab)data[0]);
			}
		}

		/// <summary>
		/// The names form resource paths and the order sets the load order.
		/// </summary>
		public enum SubMainTab
        {
            Home,
            CashGame,
            Tourney,
            PrivateTable,
            Friend
        }
    }
}
