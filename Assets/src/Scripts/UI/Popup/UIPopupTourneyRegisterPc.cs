/*
 * Shows a tourney registration popup where the player pays the buy-in with cash or with a matching
 * ticket, or enters a freeroll. Show takes a single TourneyViewModel, ties every button and toggle
 * subscription to CancelerObject, and asks the server for fresh tickets. Any change to the hero's
 * ticket list runs UpdateView again. UpdateView picks the visible panel groups, then stores the
 * first usable ticket in _ticket, which drives both the buy-in label and the payment path. On
 * register, OnTourneyRegistration dispatches on the allowed buy-in types, sends the request and
 * hides the popup.
 */
using System;
using System.Linq;
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.Util;
using Weltador.Common;
using Norsatix.Services.Protocol.Account;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup
{
	public class UIPopupTourneyRegisterPc : LobbySub
	{
		[Header("[Buyin Group]")]
		public TextExtension BuyinText;

		[Header("[Color Group]")]
		public Color IdleTextColor;
		public Color SelectedTextColor;

		[Header("[Parent Group]")]
		public GameObject NonFreerollGameObject;
		public GameObject FreerollGameObject;
		public GameObject MultiNonFreerollGameObject;
		public GameObject SingleNonFreerollGameObject;
		public GameObject NoticeGameObject;

		[Header("[Non-Freeroll Group]")]
		public Toggle CashToggle;
		public TextExtension IdleChipText;
		public TextExtension SelectedChipText;
		public Toggle TicketToggle;
		public TextExtension IdleTicketText;
		public TextExtension SelectedTicketText;
		public TextExtension NoTicketText;
		public Image TicketImage;
		public Sprite IdleTicketSprite;
		public Sprite NoTicketSprite;

		[Header("[Single Non-Freeroll Group]")]
		public Button InValidTicketButton;
		public Button ValidTicketButton;
		public Button ValidCashButton;
		public TextExtension ValidTicketText;
		public TextExtension ValidCashText;

		[Header("[Freeroll Group]")]
		public TextExtension FreerollText;

		[Header("[Pupup Group]")]
		public Button CloseButton;
		public Button MyTicketButton;
		public Button RegisterButton;

		[SerializeField]
		private Transform _HideCheckTransform;


		private TourneyViewModel _tourneyViewModel;
		/// <summary>
		/// Set by UpdateView from FindTicket and null when the hero holds no unexpired ticket this
		/// tourney accepts; the ticket toggle and DoTicketPayment both read it.
		/// </summary>
		private Ticket _ticket;
		/// <summary>
		/// Set in SetActiveParentGroup, so UpdateView calls that first before branching on this
		/// flag.
		/// </summary>
		private bool _isMultiRegistration;

		public override void Initialize()
		{
			base.Initialize();
			SetHideCheckTransform(_HideCheckTransform);
			UpdateTextColor();
		}


		public override void Show(params object[] data)
		{
			base.Show(data);

			// With any argument count other than one, nothing below is wired and no view update or
			// ticket request happens.
			if (data.Length != 1)
			{
				return;
			}
			_tourneyViewModel = data[0] as TourneyViewModel;
			if (_tourneyViewModel == null)
			{
				Hide();
				return;
			}
			// ObserveEveryValueChanged polls the Tickets value and fires when it changes, so the
			// list arriving after GetTickets re-renders the view; null lists are filtered out.
			ManageObjectFacade.HeroModel.Tickets.ObserveEveryValueChanged(v => v.Value).Where(list => list != null).Subscribe(
				_ =>
				{
					UpdateView(_tourneyViewModel);
				}).AddTo(CancelerObject);

			RegisterButton.OnClickAsObservable().Subscribe(
				_ =>
				{
					OnTourneyRegistration(_tourneyViewModel);
				}).AddTo(CancelerObject);

			CloseButton.OnClickAsObservable().Subscribe(
				_ =>
				{
					Hide();
				}).AddTo(CancelerObject);

			CashToggle.OnValueChangedAsObservable().Subscribe(
				isOn =>
				{
					// Only the switch-on edge relabels BuyinText, showing the freeroll string or
					// the buy-in total in contracted currency format.
					if (isOn)
					{
						if (_tourneyViewModel != null)
						{
							BuyinText.text = _tourneyViewModel.IsFreeroll ? StringTableHelper.FromStringTable("UIPopupTourneyRegisterFreeroll") : StringTableHelper.CurrencyFormatString(_tourneyViewModel.BuyInTotal, CurrencyFormat.Contraction);
						}
					}
				}).AddTo(CancelerObject);

			TicketToggle.OnValueChangedAsObservable().Subscribe(
				isOn =>
				{
					if (isOn)
					{
						// With no ticket found, switching to ticket leaves BuyinText as it was.
						if (_ticket != null)
						{
							BuyinText.text = StringTableHelper.FromStringTable("UIPopupTourneyRegisterTicket");
						}
					}
				}).AddTo(CancelerObject);

			MyTicketButton.onClick.AsObservable().Subscribe(
				_ =>
				{
					ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Profile);
				}).AddTo(CancelerObject);

			// Renders at once from the cached ticket list; the GetTickets reply then fires the
			// Tickets subscription above and renders again.
			UpdateView(_tourneyViewModel);
			// 獲取最新的票券資訊
			SocketClientProtocolSender.Instance.GetTickets();
		}


		/// <summary>
		/// Runs once from Initialize: selected and valid labels get SelectedTextColor, all others
		/// IdleTextColor.
		/// </summary>
		private void UpdateTextColor()
		{
			NoTicketText.color = IdleTextColor;

			SelectedChipText.color = SelectedTextColor;
			SelectedTicketText.color = SelectedTextColor;
			IdleChipText.color = IdleTextColor;
			IdleTicketText.color = IdleTextColor;

			ValidCashText.color = SelectedTextColor;
			ValidTicketText.color = SelectedTextColor;
		}

		private void SetActiveParentGroup(TourneyViewModel tourneyViewModel)
		{
			if (tourneyViewModel == null)
			{
				return;
			}

			// 目前設計只有 Cash 與 Ticket 的組合
			_isMultiRegistration = tourneyViewModel.AllowBuyInTypes.Equals(TourneyBuyInType.Cash | TourneyBuyInType.Ticket);
			MultiNonFreerollGameObject.SetActive(_isMultiRegistration);
			SingleNonFreerollGameObject.SetActive(!_isMultiRegistration);
			// Shown whenever Ticket is among the allowed types, including the ticket-only case.
			MyTicketButton.gameObject.SetActive(tourneyViewModel.HasBuyInType(TourneyBuyInType.Ticket));

			NonFreerollGameObject.SetActive(!tourneyViewModel.IsFreeroll);
			FreerollGameObject.SetActive(tourneyViewModel.IsFreeroll);

			// 測試要求當 Cash 與 Ticket 同時存在時的註解
			NoticeGameObject.SetActive(!tourneyViewModel.IsFreeroll && _isMultiRegistration);
		}

		private void UpdateView(TourneyViewModel tourneyViewModel)
		{
			if (tourneyViewModel == null)
			{
				return;
			}
			
			SetActiveParentGroup(tourneyViewModel);

			// Every caller passes _tourneyViewModel, so the field used for the cash labels and the
			// parameter are the same object.
			FreerollText.text = StringTableHelper.FromStringTable("UIPopupTourneyRegisterFreeroll");
			IdleChipText.text = StringTableHelper.CurrencyFormatString(_tourneyViewModel.BuyInTotal, CurrencyFormat.Contraction);
			SelectedChipText.text = StringTableHelper.CurrencyFormatString(_tourneyViewModel.BuyInTotal, CurrencyFormat.Contraction);
			ValidCashText.text = StringTableHelper.CurrencyFormatString(_tourneyViewModel.BuyInTotal, CurrencyFormat.Contraction);

			// Must run before the branches below, which choose ticket or cash defaults from it.
			_ticket = FindTicket();
			if (_isMultiRegistration)
			{
				NoTicketText.gameObject.SetActive(_ticket == null);
				IdleTicketText.gameObject.SetActive(_ticket != null);
				// A usable ticket is preselected and labelled with its template name; without one
				// the popup falls back to cash and disables the ticket toggle.
				if (_ticket != null)
				{
					TicketToggle.isOn = true;
					TicketToggle.interactable = true;
					TicketImage.sprite = IdleTicketSprite;
					IdleTicketText.text = ManageObjectFacade.TourneyService.GetTicketTemplateName(_ticket.TicketTemplateId);
					SelectedTicketText.text = ManageObjectFacade.TourneyService.GetTicketTemplateName(_ticket.TicketTemplateId);
					BuyinText.text = StringTableHelper.FromStringTable("UIPopupTourneyRegisterTicket");
				}
				else
				{
					CashToggle.isOn = true;
					TicketToggle.interactable = false;
					TicketImage.sprite = NoTicketSprite;
					BuyinText.text = _tourneyViewModel.IsFreeroll ? StringTableHelper.FromStringTable("UIPopupTourneyRegisterFreeroll") : StringTableHelper.CurrencyFormatString(_tourneyViewModel.BuyInTotal, CurrencyFormat.Contraction);
				}
			}
			else
			{
				// The single layout uses no toggles, because OnTourneyRegistration dispatches on
				// AllowBuyInTypes directly.
				CashToggle.isOn = false;
				TicketToggle.isOn = false;

				// For Ticket-only exactly one of the two ticket buttons shows, depending on
				// _ticket; for Cash-only just the cash button shows; for any other value all three
				// stay hidden.
				InValidTicketButton.gameObject.SetActive(tourneyViewModel.AllowBuyInTypes.Equals(TourneyBuyInType.Ticket) && _ticket == null);
				ValidTicketButton.gameObject.SetActive(tourneyViewModel.AllowBuyInTypes.Equals(TourneyBuyInType.Ticket) && _ticket != null);
				ValidCashButton.gameObject.SetActive(tourneyViewModel.AllowBuyInTypes.Equals(TourneyBuyInType.Cash));
				if (tourneyViewModel.AllowBuyInTypes.Equals(TourneyBuyInType.Ticket))
				{
					BuyinText.text = StringTableHelper.FromStringTable("UIPopupTourneyRegisterTicket");
				}
				else
				{
					BuyinText.text = tourneyViewModel.IsFreeroll ? StringTableHelper.FromStringTable("UIPopupTourneyRegisterFreeroll") : StringTableHelper.CurrencyFormatString(_tourneyViewModel.BuyInTotal, CurrencyFormat.Contraction);
				}
				if (_ticket != null)
				{
					ValidTicketText.text = ManageObjectFacade.TourneyService.GetTicketTemplateName(_ticket.TicketTemplateId);
				}

			}
		}

		/// <summary>
		/// Returns the first non-null ticket, in list order, whose template id is in BuyInTickets
		/// and that has time left. For example, if two tickets match and the first expired five
		/// minutes ago while the second lasts another hour, it returns the second. Returns null if
		/// either list is null, nothing matches, or every match has expired.
		/// </summary>
		private Ticket FindTicket()
		{
			if (ManageObjectFacade.HeroModel.Tickets.Value == null)
			{
				return null;
			}
			if (_tourneyViewModel.BuyInTickets == null)
			{
				return null;
			}
			var _tickets = ManageObjectFacade.HeroModel.Tickets.Value.FindAll(ticket => _tourneyViewModel.BuyInTickets.Contains(ticket.TicketTemplateId));

			if (_tickets.Count <= 0)
			{
				return null;
			}
			for (int i = 0, iMax = _tickets.Count; i < iMax; ++i)
			{
				var ticket = _tickets[i];
				if (ticket == null)
				{
					continue;
				}
				// Time left is the expiration passed through GetServerToLocaleTime minus
				// GetServerDatetime; a value at or below zero milliseconds skips the ticket.
				var expireTime = ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(ticket.ExpirationTime) - ManageObjectFacade.TimeZoneService.GetServerDatetime();
				if (expireTime.TotalMilliseconds <= 0)
				{
					continue;
				}
				return ticket;
			}

			return null;
		}

		private void OnTourneyRegistration(TourneyViewModel tourneyViewModel)
		{
			if (tourneyViewModel == null)
			{
				return;
			}

			// For Cash plus Ticket the two toggles are checked one after the other, so the
			// selected toggle picks the payment. Values matching no case send nothing.
			switch (tourneyViewModel.AllowBuyInTypes)
			{
				case (TourneyBuyInType.Cash | TourneyBuyInType.Ticket):
					if (TicketToggle.isOn)
					{
						DoTicketPayment();
					}
					if (CashToggle.isOn)
					{
						DoCashPayment();
					}
					break;
				case TourneyBuyInType.Ticket:
					DoTicketPayment();
					break;
				case TourneyBuyInType.Cash:
					DoCashPayment();
					break;
			}

			// Hides whether a request was sent or an alert was raised instead.
			Hide();
		}

		private void DoCashPayment()
		{
			var totalBuyIn = _tourneyViewModel.BuyInTotal;
			// Checks the balance locally before sending: a buy-in of 500 against a balance of 300
			// raises the modal alert. Equal amounts pass, since only a strictly greater buy-in is
			// refused.
			if (totalBuyIn > ManageObjectFacade.HeroModel.Balance.Value)
			{
				SystemAlert.SetMessage("TourneyTitle",
						"NotEnoughMoney", ButtonType.Ok)
					.SetDialog(DialogType.Modal);
				return;
			}
			SocketClientProtocolSender.Instance.RegisterTourneyEntry(_tourneyViewModel.TourneyId, TourneyBuyInType.Cash);
		}

		private void DoTicketPayment()
		{
			if (_ticket == null)
			{
				SystemAlert.SetMessage("TourneyTitle",
						"NoTicket", ButtonType.Ok)
					.SetDialog(DialogType.Modal);
				return;
			}

			// Checks expiry again at click time, because the ticket stored by UpdateView may have
			// lapsed since; the same at-or-below-zero test is applied to TotalMinutes.
			var expireTime = ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(_ticket.ExpirationTime) - ManageObjectFacade.TimeZoneService.GetServerDatetime();
			if (expireTime.TotalMinutes <= 0)
			{
				SystemAlert.SetMessage("TourneyTitle",
						"TicketIsExpired", ButtonType.Ok)
					.SetDialog(DialogType.Modal);
				return;
			}
			SocketClientProtocolSender.Instance.RegisterTourneyEntry(_tourneyViewModel.TourneyId, TourneyBuyInType.Ticket, _ticket.Id);

		}
	}
}
