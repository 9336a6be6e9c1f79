/*
 * Popup asking the player to accept or decline an invitation to a table, given the inviting
 * owner's name and the table id. Either button sends the decision to the server and closes the
 * popup. A one-minute progress bar counts down and hides the popup on expiry without sending a
 * decision. Accepting with a total balance under 100 sends a decline instead and shows an alert.
 */
using System;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup.DumbTable;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using UnityEngine;
using UniRx;

namespace Assets.Scripts.UI.Popup
{
	public class UIPopupDumpTableInviteConfirm : LobbySub
	{
		private DumpTableInviteConfirmView _inviteConfirmView;

		/// <summary>
		/// Table from the invitation, set in Show and sent back with the decision.
		/// </summary>
		private Guid _tableId;
        
		public override void Initialize()
		{
			base.Initialize();

			_inviteConfirmView = GetComponentInChildren<DumpTableInviteConfirmView>();

			_inviteConfirmView.CancelButton.onClick.AsObservable()
				.Subscribe(_ =>
				{
					InviteDecide(false);
				})
				.AddTo(gameObject);

			_inviteConfirmView.OkButton.onClick.AsObservable()
				.Subscribe(_ =>
				{
					InviteDecide(true);
				})
				.AddTo(gameObject);
		}

		private void InviteDecide(bool accept)
		{
			// Accepting needs a total balance of at least 100; below that the server is told the
			// invite was declined.
			if (accept && ManageObjectFacade.HeroModel.TotalBalance.Value < 100)
			{
				SocketClientProtocolSender.Instance.DecideDumpTableInvitation(false, _tableId);
				Hide();
				SystemAlert.SetMessage("AlertLabel", "DumpTableNotAccept", ButtonType.Ok)
					.SetDialog(DialogType.Modal);
				return;
			}
			
			SocketClientProtocolSender.Instance.DecideDumpTableInvitation(accept, _tableId);
			Hide();
		}

		private void SetTimer(TimeSpan timeSpan)
		{
			// Tweens the slider from 1 to 0 over the span; a 60-second span lowers it about 0.017
			// per second. When the tween finishes, Hide closes the popup.
			TweenUtil.ValueTo(gameObject, 1, 0, (float) timeSpan.TotalSeconds, update =>
			{
				_inviteConfirmView.ProgressSlider.value = (float) update;
			}).SetCallback(Hide);
		}

		public override void Show(params object[] data)
		{
			base.Show(data);

			// Expects the owner name and a Guid table id; with fewer arguments the popup closes.
			if (data.Length < 2)
			{
				Hide();
				return;
			}

			// The as cast gives null for a non-string owner, while the Guid cast throws if the
			// second argument is not a Guid.
			var owner = data[0] as string;
			_tableId = (Guid)data[1];
			
			_inviteConfirmView.InvitedOwnerText.text = StringTableHelper.FromStringTable("UIPopupDumpTableInviteConfirmText",
				owner);
            
			SetTimer(TimeSpan.FromMinutes(1));
		}

		public override void Hide()
		{
			base.Hide();
			// Stops the countdown tween so its Hide callback does not run after the popup is
			// closed.
			TweenUtil.Stop(gameObject, false);
		}
	}
}
