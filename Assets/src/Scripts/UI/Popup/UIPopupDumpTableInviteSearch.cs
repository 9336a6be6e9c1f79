/*
 * Popup for inviting a player by name to a table. Submitting sends an invite through the table
 * sender passed to Show, then switches to a searching view with a one-minute countdown. On expiry
 * it shows a no-response alert and restores the input view. The CurrentState setter drives the
 * view: setting SearchInput always resets it. Cancel either closes the popup or, during a search,
 * resets the view and cancels the invite on the server.
 */
using System;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup.DumbTable;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Norsatix.Services.Protocol.GameTable;
using UniRx;
using Assets.Scripts.ManageObject;

namespace Assets.Scripts.UI.Popup
{
	public class UIPopupDumpTableInviteSearch : PopupSub
	{
		public enum State
		{
			SearchInput,
			Searching
		}
        
		private DumpTableInviteSearchView _inviteSearchView;
		private SocketClientProtocolTableSender _tableClientProtocolTableSender;
		private TableForLobby _tableForLobby;

		private State _currentState;

		/// <summary>
		/// Assigning SearchInput resets the view and stops the countdown every time, even when
		/// already in that state; assigning Searching only records the state.
		/// </summary>
		public State CurrentState
		{
			get { return _currentState; }
			set
			{
				if (value.Equals(State.SearchInput))
				{
					ResetSearch();
				}

				_currentState = value;
			}
		}
        
		public override void Initialize()
		{
			base.Initialize();

			_inviteSearchView = GetComponentInChildren<DumpTableInviteSearchView>();

			_inviteSearchView.InputField.onValueChanged.AsObservable()
				.Subscribe(text =>
				{
					// OK is enabled only for names of 3 or more characters.
					_inviteSearchView.OkButton.interactable = text.Length > 2;
				})
				.AddTo(gameObject);

			_inviteSearchView.InputField.OnDone.AsObservable()
				.Subscribe(_ =>
				{
					InviteDumpTable();
				})
				.AddTo(gameObject);
			
			_inviteSearchView.OkButton.onClick.AsObservable()
				.Subscribe(_ =>
				{
					InviteDumpTable();
				})
				.AddTo(gameObject);

			_inviteSearchView.CancelButton.onClick.AsObservable()
				.Subscribe(_ =>
				{
					if (CurrentState.Equals(State.SearchInput))
					{
						Hide();
					}
					else
					{
						CurrentState = State.SearchInput;
						// The state is reset before the cancel is sent, which stops the countdown
						// so its no-response alert cannot appear.
						_tableClientProtocolTableSender.CancelInviteDumpTable(_tableForLobby.Id, ManageObjectFacade.HeroModel.UserId);
					}
				})
				.AddTo(gameObject);

			CurrentState = State.SearchInput;
		}

		private void InviteDumpTable()
		{
			// Sends the typed name with the lobby table id and the hero's user id; Show must have
			// supplied the sender and the table first.
			_tableClientProtocolTableSender.InviteDumpTable(_tableForLobby.Id, ManageObjectFacade.HeroModel.UserId,
				_inviteSearchView.InputField.text);
            
			SetTimer(TimeSpan.FromMinutes(1));
		}

		private void SetTimer(TimeSpan timeSpan)
		{
			// A zero span skips the searching view and returns to input.
			if (timeSpan.Equals(TimeSpan.Zero))
			{
				CurrentState = State.SearchInput;
				return;
			}
            
			_inviteSearchView.OkButton.gameObject.SetActive(false);
            
			_inviteSearchView.InputField.gameObject.SetActive(false);
			_inviteSearchView.SearchingGameObject.SetActive(true);

			CurrentState = State.Searching;
			// The waiting label reads the name still held in the now hidden input field.
			_inviteSearchView.InvitedUserText.text = StringTableHelper.FromStringTable("DumpTableCheckingAcceptInvite",
				_inviteSearchView.InputField.text);

			TweenUtil.ValueTo(gameObject, 1, 0, (float)timeSpan.TotalSeconds, update =>
			{
				_inviteSearchView.ProgressSlider.value = (float)update;
			}).SetCallback(() =>
			{
				// The alert is built before ResetSearch runs, because ResetSearch empties the
				// field that the message reads.
				SystemAlert.SetMessage("AlertLabel", StringTableHelper.FromStringTable(
						"DumpTableInviteNoResponse",
						_inviteSearchView.InputField.text), ButtonType.Ok)
					.SetDialog(DialogType.Modal);

				ResetSearch();
			});
		}

		private void ResetSearch()
		{
			_inviteSearchView.OkButton.gameObject.SetActive(true);
			_inviteSearchView.InputField.gameObject.SetActive(true);
			_inviteSearchView.SearchingGameObject.SetActive(false);
			_inviteSearchView.InputField.text = string.Empty;
			
			// Stops the countdown tween on this GameObject so an earlier search cannot complete
			// later.
			TweenUtil.Stop(gameObject, false);
		}
		
		public override void Show(params object[] data)
		{
			base.Show(data);

			// Expects the table sender and the lobby table; the as casts leave either one null if
			// its argument has another type.
			if (data.Length < 2)
			{
				Hide();
				return;
			}

			CurrentState = State.SearchInput;
			_tableClientProtocolTableSender = data[0] as SocketClientProtocolTableSender;
			_tableForLobby = data[1] as TableForLobby;
		}

		public override void Hide()
		{
			base.Hide();
			// Resets after hiding so the next Show starts from the input view.
			CurrentState = State.SearchInput;
		}
	}
}
