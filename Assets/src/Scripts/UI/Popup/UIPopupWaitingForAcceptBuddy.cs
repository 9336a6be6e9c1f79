/*
 * Shows pending buddy invitations in a reused item list, where the player can accept or decline
 * each one or open an invitee's profile. Initialize wires the back button and the item render
 * callback. Once the reuse component reports its items created, it also adds accept and decline
 * handlers to each pooled item, all tied to the GameObject's lifetime. Show watches
 * InvitedBuddyList, resizes the list and shows the empty-state text at zero. The reuse component
 * then calls WaitingBuddyUpdateItem to fill each item from the entry at its index.
 */
using System;
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Item;
using Assets.Scripts.Util;
using Assets.Scripts.UI.Popup.Buddy;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.Util.Display;
using Norsatix.Services.Protocol.Account;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.UI.Popup
{
	public class UIPopupWaitingForAcceptBuddy : LobbySub
	{
		private WaitingForAcceptBuddyView _waitingForAcceptBuddy;
		[SerializeField]
		private Transform _hideCheckTransform;
		public override void Initialize()
		{
			base.Initialize();
			SetHideCheckTransform(_hideCheckTransform);
			_waitingForAcceptBuddy = GetComponentInChildren<WaitingForAcceptBuddyView>();
			_waitingForAcceptBuddy.BackButton.onClick.AsObservable()
				.Subscribe(_ =>
				{
					Hide();
				}).AddTo(gameObject);

			_waitingForAcceptBuddy.WaitingBuddyReuseComponent.UpdateItem = WaitingBuddyUpdateItem;

			// Handlers go onto each pooled item once, on the first true IsCreated. Because items
			// are reused, each click reads the UserId that WaitingBuddyUpdateItem last wrote, and
			// clicks are ignored while it is Guid.Empty.
			_waitingForAcceptBuddy.WaitingBuddyReuseComponent.IsCreated
				.Where(b => b).Take(1)
				.Subscribe(isCreated =>
				{
					for (int i = 0; i < _waitingForAcceptBuddy.WaitingBuddyReuseComponent.AutoCreateCount; i++)
					{
						var itemBuddy = _waitingForAcceptBuddy.WaitingBuddyReuseComponent.GetContext<UIItemWaitingBuddy>(i);
						itemBuddy.AcceptButton.onClick.AsObservable()
							.Where(_ => !itemBuddy.UserId.Equals(Guid.Empty))
							.Subscribe(_ =>
								{
									// When the buddy manager reports no room for another buddy,
									// accept is refused with a modal alert instead of a request.
									if (!ManageObjectFacade.BuddyManager.IsCanAddBuddy())
									{
										SystemAlert.SetMessage("AlertLabel", StringTableHelper.FromStringTable("ErrorMaximumNumberOfFriends"), ButtonType.Ok)
											.SetDialog(DialogType.Modal, gameObject);
										return;
									}

									SocketClientProtocolSender.Instance.AcceptAddBuddy(itemBuddy.UserId);
								}).AddTo(gameObject);

						itemBuddy.DeclineButton.onClick.AsObservable()
							.Where(_ => !itemBuddy.UserId.Equals(Guid.Empty))
							.Subscribe(_ =>
							{
								SocketClientProtocolSender.Instance.DeclineAddBuddy(itemBuddy.UserId);
								PeriodMessage.SetMessage("Buddy Declined");
							}).AddTo(gameObject);
					}
				}).AddTo(gameObject);

			//Click player, open other player info popup.
			this.OnPointerClickAsObservable().
				Subscribe(eventData =>
				{
					// Takes the first hovered object that has a UIItemWaitingBuddy, so clicks
					// outside any item do nothing.
					var itemBuddy = eventData.hovered.Find(o => o.GetComponent<UIItemWaitingBuddy>());
					if (itemBuddy == null)
					{
						return;
					}
					var list = itemBuddy.GetComponent<UIItemWaitingBuddy>();
					var info = ManageObjectFacade.BuddyManager.GetBuddyInformation(list.UserId);
					ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.OtherProfile, info);
				}).AddTo(gameObject);

		}



		public override void Show(params object[] data)
		{
			base.Show(data);

            // Polled for changes; a null array counts as zero items and shows the empty-state
            // text.
            ManageObjectFacade.BuddyManager.InvitedBuddyList.ObserveEveryValueChanged(v => v.Value).Subscribe(
                lsit =>
                {
                    var count = lsit == null ? 0 : lsit.Length;
                    _waitingForAcceptBuddy.WaitingBuddyReuseComponent.SetCount(count);
                    _waitingForAcceptBuddy.NothingText.gameObject.SetActive(count == 0);
                }).AddTo(CancelerObject);
		}

		private void WaitingBuddyUpdateItem(int index, GameObject go)
		{
			var view = go.GetComponent<UIItemWaitingBuddy>();

			// Indexes InvitedBuddyList.Value directly, so it relies on the count set in Show
			// matching the current array length.
			var itemModel = ManageObjectFacade.BuddyManager.InvitedBuddyList.Value[index];

			view.UserId = itemModel.UserId;
			view.UpdateOnline(itemModel.IsOnline);
			view.NickNameText.text = itemModel.NickName;
			view.AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(itemModel.AvatarId);
		}

	}
}
