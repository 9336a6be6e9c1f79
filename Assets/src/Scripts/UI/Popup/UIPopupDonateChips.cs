/*
 * Popup that lets the player donate chips to a buddy passed to Show. The amount lives in a
 * reactive property, and each of its changes reformats the input field. Edits are parsed, capped
 * at the player's balance and written back, and the OK button is enabled only for 100 or more.
 * Confirming opens a modal alert, then sends the donation and shows a loading indicator. The
 * DonateChipsResponse subscription made in Show closes the popup, and subscriptions made in Show
 * go into a per-show CompositeDisposable that Hide releases.
 */
using System;
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using UnityEngine;
using UnityEngine.UI;
using Norsatix.Services.Protocol.Account;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup.PopupView;
using UniRx;
using UniRx.Triggers;
using Assets.Scripts.UI.Popup.GameTable;

namespace Assets.Scripts.UI.Popup
{
	public class UIPopupDonateChips : PopupSub
	{
		private DonateChipsView _donateChipsView;

		[SerializeField]
		private Transform _hideCheckTransform;

		/// <summary>
		/// Amount to donate; each notification runs SetCost, so the field always shows it
		/// formatted.
		/// </summary>
		private readonly ReactiveProperty<long> _donateChips = new ReactiveProperty<long>();
		private CompositeDisposable _disposable;
		/// <summary>
		/// Recipient set by Show; read by the OK confirmation text and by the send call.
		/// </summary>
		private BuddyInformation _receiveUser;
    
		public override void Initialize()
		{
			base.Initialize();
			SetHideCheckTransform(_hideCheckTransform);

			_donateChipsView = GetComponentInChildren<DonateChipsView>();
			// These subscriptions are tied to the GameObject, not to the per-show disposable, so
			// they persist across repeated Show and Hide cycles.
			_donateChipsView.CloseButton.OnClickAsObservable()
				.Subscribe(_ =>
				{
					Hide();
				})
				.AddTo(gameObject);
           
			_donateChipsView.CancelButton.OnClickAsObservable()
				.Subscribe(_ =>
				{
					Hide();
				})
				.AddTo(gameObject);
            
			_donateChipsView.OkButton.OnClickAsObservable()
				.Subscribe(_ =>
				{
					SystemAlert.SetMessage("AlertLabel", StringTableHelper.FromStringTable(
						"DonationPopup_DonateToChip",
						_receiveUser.NickName, StringTableHelper.CurrencyFormatString(_donateChips.Value, CurrencyFormat.Contraction)
					), ButtonType.All, (buttonType, isTimeOut) =>
					{
						if (buttonType == ButtonType.Ok)
						{
							// Re-checks the minimum of 100 when the alert is confirmed, and shows
							// a not-enough-money alert instead of sending.
							if (_donateChips.Value < 100)
							{
								SystemAlert
									.SetMessage("AlertLabel", "NotEnoughMoney", ButtonType.Ok)
									.SetDialog(DialogType.Modal);
								return;
							}

							// No reply is handled here; the DonateChipsResponse subscription set
							// up in Show closes the popup.
							SystemLoading.Show(SystemLoading.LoadingSize.Small, this);
							SocketClientProtocolSender.Instance.DonateChips(_receiveUser.UserId, _donateChips.Value);    
						}
					}).SetDialog(DialogType.Modal);
				})
				.AddTo(gameObject);

			_donateChips.Subscribe(SetCost).AddTo(gameObject);
			_donateChipsView.DonateInputField.OnSelectAsObservable()
				.Subscribe(_ =>
				{
					// On focus, the formatted text is replaced with the plain number so it can be
					// edited and parsed.
					_donateChipsView.DonateInputField.text = _donateChips.Value.ToString();
				})
				.AddTo(gameObject);
			
			_donateChipsView.DonateInputField.onValueChanged.AsObservable()
				.Subscribe(chips =>
				{
					long charge;
					if (long.TryParse(chips, out charge))
					{
						// Enables OK while typing: text that parses to 100 or more enables it, and
						// anything else, including formatted or empty text, disables it.
						_donateChipsView.OkButton.interactable = charge >= 100;
					}
					else
					{
						_donateChipsView.OkButton.interactable = false;
					}
				})
				.AddTo(gameObject);

			_donateChipsView.DonateInputField.OnDone.AsObservable()
				.Subscribe(chips =>
				{
					long charge;
					if (long.TryParse(chips, out charge))
					{
						// Caps the amount at the balance; for example, a balance of 500 and an
						// input of 800 stores 500. Forcing the notify runs SetCost even when the
						// value is unchanged, so the field is reformatted.
						_donateChips.SetValueAndForceNotify(Math.Min(ManageObjectFacade.HeroModel.Balance.Value, charge));
					}
					else
					{
						// Unparsable input puts the previous amount back in the field.
						SetCost(_donateChips.Value);
					}
				})
				.AddTo(gameObject);
			
			// Same handling as OnDone, for when the field loses focus without a submit.
			_donateChipsView.DonateInputField.OnEndEditAsObservable()
				.Subscribe(cost =>
				{
					long charge;
					if (long.TryParse(cost, out charge))
					{
						_donateChips.SetValueAndForceNotify(Math.Min(ManageObjectFacade.HeroModel.Balance.Value, charge));
					}
					else
					{
						SetCost(_donateChips.Value);
					}
				})
				.AddTo(gameObject);
		}

		private void SetCost(long donateChips)
		{
			// The field text is the amount capped at the current balance, in the full currency
			// format.
			_donateChipsView.DonateInputField.text = StringTableHelper.VirtualCurrencyFormatString(
				Math.Min(ManageObjectFacade.HeroModel.Balance.Value, donateChips),
				CurrencyFormat.All);

			_donateChipsView.OkButton.interactable = donateChips >= 100;
		}

		public override void Show(params object[] data)
		{
			base.Show(data);

			// Needs a BuddyInformation as the first argument; without one the popup closes at
			// once.
			if (data.Length < 1 || (BuddyInformation) data[0] == null)
			{
				Hide();
				return;
			}
						
			_receiveUser = (BuddyInformation) data[0];
            
			_donateChipsView.AvailableChips.text = StringTableHelper.CurrencyFormatString(ManageObjectFacade.HeroModel.Balance.Value, CurrencyFormat.All);
			// Starts at 100, or at the whole balance if that is lower; with a balance of 40 the
			// field shows 40 and OK is disabled.
			_donateChips.SetValueAndForceNotify(Math.Min(ManageObjectFacade.HeroModel.Balance.Value, 100));
			
			// Releases subscriptions from an earlier Show before creating new ones, so showing
			// again does not stack balance or response handlers.
			Dispose();

			_disposable = new CompositeDisposable();
			
			// ObserveEveryValueChanged polls the balance each frame and keeps the available-chips
			// label current.
			ManageObjectFacade.HeroModel.Balance.ObserveEveryValueChanged(v => v.Value)
				.Subscribe(balance =>
				{
					_donateChipsView.AvailableChips.text = StringTableHelper.CurrencyFormatString(balance, CurrencyFormat.All);
				})
				.AddTo(_disposable)
				.AddTo(gameObject);

			// A donate response ends the flow: the per-show subscriptions are released and the
			// popup closes.
			MessageBroker.Default.Receive<DonateChipsResponse>()
				.Subscribe(result =>
				{
					Dispose();
					Hide();
				})
				.AddTo(_disposable)
				.AddTo(gameObject);
		}

		public override void Hide()
		{			
			// Releases the per-show subscriptions before hiding; the subscriptions made in
			// Initialize remain.
			Dispose();
			base.Hide();
		}

		private void Dispose()
		{
			// Returns early when nothing is held, so the second of the calls from the response
			// handler and Hide does nothing.
			if(_disposable == null) return;
			
			_disposable.Dispose();
			_disposable = null;
		}
	}
}
