/*
 * Lets the player register for a tourney by cash, by ticket, or, for a freeroll, with no buy-in.
 * Show takes the TourneyViewModel, wires the buttons and toggles, renders once and asks the server
 * for the hero's tickets. Whenever the hero's ticket list changes, UpdateView runs again:
 * SetActiveParentGroup picks which group is visible and sets _isMultiRegistration, then UpdateView
 * finds a usable ticket, fills the labels and preselects a payment toggle. The register button
 * dispatches on the allowed buy-in types to the cash or ticket payment, each of which checks its
 * own precondition before sending the request, and the popup then closes.
 */
using System.Linq;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.Util;
using Weltador.Common;
using Norsatix.Services.Protocol;
using Norsatix.Services.Protocol.Account;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UniRx.Triggers;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupTourneyRegister : LobbySub
    {

        [SerializeField]
        private Transform _HideCheckTransform;

        [Header("[Buyin Group]")]
        public Text BuyinText;

        [Header("[Parent Group]")]
        public GameObject NonFreerollGameObject;
        public GameObject FreerollGameObject;
        public GameObject MultiNonFreerollGameObject;
        public GameObject SingleNonFreerollGameObject;

        [Header("[Multi Non-Freeroll Group]")]
        public Toggle CashToggle;
        public Text CashText;

        public Toggle TicketToggle;
        public Text TicketText;
        public Image EmptyTicketImage;

        [Header("[Single Non-Freeroll Group]")]
        public Image CashOnlyImage;
        public Text CashOnlyText;

        public Image TicketOnlyImage;
        public Text TicketOnlyText;
        public Image EmptyTicketOnlyImage;

        [Header("[Freeroll Group]")]
        public Text FreerollText;

        [Header("[Pupup Group]")]
        public Button CloseButton;
        public Button MyTicketButton;
        public Button RegisterButton;

        private TourneyViewModel _tourneyViewModel;
        /// <summary>
        /// The first matching, unexpired ticket from the hero's list; refreshed on every UpdateView
        /// and read by the ticket toggle handler and DoTicketPayment.
        /// </summary>
        private Ticket _ticket;

        /// <summary>
        /// Written by SetActiveParentGroup and read right after in UpdateView, so the group must be
        /// chosen before the branches there run.
        /// </summary>
        private bool _isMultiRegistration = false;

        public override void Initialize()
        {
            base.Initialize();
            this.SetHideCheckTransform(_HideCheckTransform);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            // Any count other than exactly one returns with the popup shown and no handlers wired.
            if (data.Length != 1) return;
            _tourneyViewModel = data[0] as TourneyViewModel;

            if (_tourneyViewModel == null)
            {
                Hide();
                return;
            }

            // Null lists are filtered out, so the view is rebuilt only once a ticket list exists.
            ManageObjectFacade.HeroModel.Tickets
                .ObserveEveryValueChanged(v => v.Value)
                .Where(list => list != null)
                .Subscribe(list =>
                {
                    UpdateView(_tourneyViewModel);
                }).AddTo(CancelerObject);

            RegisterButton.OnClickAsObservable().Subscribe(_ => OnTourneyRegistration(_tourneyViewModel)).AddTo(CancelerObject);
            CloseButton.OnClickAsObservable().Subscribe(_ => Hide()).AddTo(CancelerObject);

            // Only the switch to on updates the label; turning the toggle off leaves it to the
            // other toggle's handler, which fires as that toggle turns on.
            CashToggle.OnValueChangedAsObservable().Subscribe(isOn =>
            {
                if (isOn && _tourneyViewModel != null)
                {
                    BuyinText.text = _tourneyViewModel.IsFreeroll
                        ? StringTableHelper.FromStringTable("UIPopupTourneyRegisterFreeroll")
                        : StringTableHelper.CurrencyFormatString(_tourneyViewModel.BuyInTotal, CurrencyFormat.Contraction);
                }
            }).AddTo(CancelerObject);

            TicketToggle.OnValueChangedAsObservable().Subscribe(isOn =>
            {
                // Changes the label only when a usable ticket was found, so with no ticket it
                // keeps the cash text.
                if (isOn && _ticket != null)
                {
                    BuyinText.text = StringTableHelper.FromStringTable("UIPopupTourneyRegisterTicket");
                }
            }).AddTo(CancelerObject);

            MyTicketButton.onClick.AsObservable().Subscribe(_ =>
            {
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Profile);
            }).AddTo(CancelerObject);

            UpdateView(_tourneyViewModel);
            SocketClientProtocolSender.Instance.GetTickets();
        }

        private void SetActiveParentGroup(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null) return;

            // The ticket shortcut stays visible for every tourney that accepts tickets, whether
            // alone or together with cash.
            MyTicketButton.gameObject.SetActive(
                tourneyViewModel.HasBuyInType(TourneyBuyInType.Ticket));

            NonFreerollGameObject.SetActive(!tourneyViewModel.IsFreeroll);
            FreerollGameObject.SetActive(tourneyViewModel.IsFreeroll);

            // An exact match against the combined flags: a tourney allowing only Cash gives false
            // and shows the single-type group.
            _isMultiRegistration = tourneyViewModel.AllowBuyInTypes.Equals(
                TourneyBuyInType.Cash | TourneyBuyInType.Ticket);

            MultiNonFreerollGameObject.SetActive(_isMultiRegistration);
            SingleNonFreerollGameObject.SetActive(!_isMultiRegistration);
        }

        private void UpdateView(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null) return;

            // Active views
            SetActiveParentGroup(tourneyViewModel);

            // txt pls.. Sprit text -.-
            BuyinText.text = tourneyViewModel.IsFreeroll
                ? StringTableHelper.FromStringTable("UIPopupTourneyRegisterFreeroll")
                : StringTableHelper.CurrencyFormatString(_tourneyViewModel.BuyInTotal, CurrencyFormat.Contraction);
            // Labels for every group are filled whatever group is visible, so switching groups on
            // a later update needs no extra step.
            FreerollText.text  = StringTableHelper.FromStringTable("UIPopupTourneyRegisterFreeroll");
            CashText.text = StringTableHelper.CurrencyFormatString(_tourneyViewModel.BuyInTotal, CurrencyFormat.Contraction);
            CashOnlyText.text = StringTableHelper.CurrencyFormatString(_tourneyViewModel.BuyInTotal, CurrencyFormat.Contraction);
            // Must run before the branches below, which show or hide parts and pick the toggle
            // from this result.
            _ticket = FindTicket();

            // With a ticket, the ticket toggle is preselected and named by its template; without
            // one, the toggle is hidden, the empty-ticket image shown and cash preselected.
            // Setting isOn fires the toggle handlers, and the explicit label after it keeps the
            // text right when the value did not change.
            if (_isMultiRegistration)
            {
                TicketToggle.gameObject.SetActive(_ticket != null);
                EmptyTicketImage.gameObject.SetActive(_ticket == null);
                CashToggle.isOn = _ticket == null;
                TicketToggle.isOn = _ticket != null;

                if (_ticket != null)
                {
                    TicketText.text = ManageObjectFacade.TourneyService.GetTicketTemplateName(_ticket.TicketTemplateId);
                    BuyinText.text = StringTableHelper.FromStringTable("UIPopupTourneyRegisterTicket");
                }
                else
                {
                    BuyinText.text = tourneyViewModel.IsFreeroll
                        ? StringTableHelper.FromStringTable("UIPopupTourneyRegisterFreeroll")
                        : StringTableHelper.CurrencyFormatString(_tourneyViewModel.BuyInTotal, CurrencyFormat.Contraction);
                }
            }
            else
            {
                // Both toggles are cleared because single-type registration dispatches on the
                // allowed type, not on the toggles.
                CashToggle.isOn = false;
                TicketToggle.isOn = false;

                // Ticket-only tourneys show the empty image when no ticket was found and the
                // ticket image when one was; the cash image shows only for cash-only.
                EmptyTicketImage.gameObject.SetActive(tourneyViewModel.AllowBuyInTypes.Equals(TourneyBuyInType.Ticket) && _ticket == null);
                TicketOnlyImage.gameObject.SetActive(tourneyViewModel.AllowBuyInTypes.Equals(TourneyBuyInType.Ticket) && _ticket != null);
                CashOnlyImage.gameObject.SetActive(tourneyViewModel.AllowBuyInTypes.Equals(TourneyBuyInType.Cash));

                if (tourneyViewModel.AllowBuyInTypes.Equals(TourneyBuyInType.Ticket))
                {
                    BuyinText.text = StringTableHelper.FromStringTable("UIPopupTourneyRegisterTicket");
                }
                else
                {
                    BuyinText.text = tourneyViewModel.IsFreeroll
                        ? StringTableHelper.FromStringTable("UIPopupTourneyRegisterFreeroll")
                        : StringTableHelper.CurrencyFormatString(_tourneyViewModel.BuyInTotal, CurrencyFormat.Contraction);
                }

                if (_ticket != null)
                {
                    TicketOnlyText.text = ManageObjectFacade.TourneyService.GetTicketTemplateName(_ticket.TicketTemplateId);
                }
            }
        }

        /// <summary>
        /// Keeps the hero's tickets whose template id is in the tourney's buy-in list and returns
        /// the first in list order whose expiry, converted to local time, is still after the server
        /// time. A ticket expiring exactly now gives 0 ms and is skipped, and null comes back when
        /// either list is missing or no ticket qualifies.
        /// </summary>
        private Ticket FindTicket()
        {
            if (ManageObjectFacade.HeroModel.Tickets.Value == null) return null;
            if (_tourneyViewModel.BuyInTickets == null) return null;

            var ticketsMatch = ManageObjectFacade.HeroModel.Tickets.Value.FindAll(
                ticket => _tourneyViewModel.BuyInTickets.Contains(ticket.TicketTemplateId));

            if (ticketsMatch.Count <= 0) return null;

            for (int count = ticketsMatch.Count, i = 0; i < count; i++)
            {
                var ticket = ticketsMatch[i];

                if (ticket == null) continue;
                if (
                    (ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(ticket.ExpirationTime) -
                     ManageObjectFacade.TimeZoneService.GetServerDatetime()).TotalMilliseconds <= 0) continue;

                return ticket;
            }

            return null;
        }

        private void OnTourneyRegistration(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null) return;

            // Matches the exact flag value; in the combined case each toggle that is on triggers
            // its payment, and any other value sends nothing but still closes the popup.
            switch (tourneyViewModel.AllowBuyInTypes)
            {
                case TourneyBuyInType.Cash | TourneyBuyInType.Ticket:
                    {
                        if (TicketToggle.isOn)
                        {
                            DoTicketPayment();
                        }

                        if (CashToggle.isOn)
                        {
                            DoCashPayment();
                        }
                    }
                    break;
                case TourneyBuyInType.Ticket:
                    {
                        DoTicketPayment();
                    }
                    break;
                case TourneyBuyInType.Cash:
                    {
                        DoCashPayment();
                    }
                    break;
            }
            // Runs even after a payment method shows an alert, so a failed check also closes the
            // popup.
            Hide();
        }

        private void DoCashPayment()
        {
            // With a buy-in of 1000 and a balance of 999, the alert is shown and no request is
            // sent; equal amounts pass.
            if (_tourneyViewModel.BuyInTotal > ManageObjectFacade.HeroModel.Balance.Value)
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

            // Expiry is checked again at click time because the ticket found at render can expire
            // while the popup stays open; any difference of zero minutes or less counts as
            // expired.
            if ((ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(_ticket.ExpirationTime) -
                 ManageObjectFacade.TimeZoneService.GetServerDatetime()).TotalMinutes <= 0)
            {
                SystemAlert.SetMessage("TourneyTitle",
                        "TicketIsExpired", ButtonType.Ok)
                        .SetDialog(DialogType.Modal);
                return;
            }

            // The chosen ticket's id is sent together with the tourney id.
            SocketClientProtocolSender.Instance.RegisterTourneyEntry(_tourneyViewModel.TourneyId, TourneyBuyInType.Ticket,
                _ticket.Id);
        }
    }
}
