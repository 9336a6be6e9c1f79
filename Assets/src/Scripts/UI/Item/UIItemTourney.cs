/*
 * Fills a tournament list row from a TourneyViewModel: name, buy-in, player counts, prize or
 * guarantee text, status tag and registration view. Timing display is handed to the
 * UIItemTourneyEletricSet child. SetData asks the socket sender to unsubscribe the previous
 * tourney if it was subscribing. It then rebuilds the subscriptions in a CompositeDisposable and
 * starts a one-second timer that refreshes entry status while the row is active in the hierarchy.
 * A null model only clears the texts and electric set, keeping the previous model and
 * subscriptions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup.Tournament;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol;
using Weltador.Common;

namespace Assets.Scripts.UI.Item
{
    public class UIItemTourney : MonoBehaviour
    {
        public Text BrandNameText;
        public Text BuyInText;
        public Button DetailButton;
        public Button RegisterButton;
        public Button BuyChipsButton;
        public TextExtension PlayersText;
        public TourneyStatusTag TourneyStatusTag;
        public UIItemTourneyEletricSet TourneyEletricSet;
        public TourneyRegistrationView TourneyRegistrationView;

        public TourneyViewModel TourneyViewModel;

        private CompositeDisposable _disposable;


        private void OnDestroy()
        {
            Dispose();
        }

        private void Dispose()
        {
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
        }

        public void SetData(TourneyViewModel data)
        {
            if (data == null)
            {
                ClearView();
                return;
            }

            // This is reference equality, so setting the same instance again keeps the current
            // view, timer and subscriptions.
            if (TourneyViewModel != null && TourneyViewModel == data)
            {
                return;
            }

            // This must happen before the field is overwritten, because afterwards the previous
            // tourney's id is no longer reachable.
            if (TourneyViewModel != null && TourneyViewModel.IsSubscribing)
            {
                SocketClientProtocolSender.Instance.UnsubscribeTourney(TourneyViewModel.TourneyId);
            }

            TourneyViewModel = data;

            TourneyStatusTag.SetTourneyStatus(TourneyViewModel);

            TourneyRegistrationView.SetData(TourneyViewModel, TourneyRegistrationView.OwnerType.TounreyList);

            UpdateTexts();
            UpdatePrizeText();

            Dispose();
            _disposable = new CompositeDisposable();

            // Ticks are filtered rather than stopped while the row is inactive. The timer belongs
            // both to _disposable, so a new model ends it, and to the GameObject, so destroying
            // the row ends it.
            _disposable.Add(Observable.Interval(TimeSpan.FromSeconds(1)).Where(_ => gameObject.activeInHierarchy).Subscribe(_ =>
            {
                UpdateEntryStatus(true);
            }).AddTo(gameObject));

            // Registration and join type both feed the status tag, so either change rebuilds it
            // from the whole model.
            TourneyViewModel.IsRegistered.ObserveEveryValueChanged(v => v.Value).Subscribe(_ =>
            {
                TourneyStatusTag.SetTourneyStatus(TourneyViewModel);
            }).AddTo(_disposable);

            TourneyViewModel.TourneyJoinType.ObserveEveryValueChanged(v => v.Value).Subscribe(_ =>
            {
                TourneyStatusTag.SetTourneyStatus(TourneyViewModel);
            }).AddTo(_disposable);

            // The initial call uses false so the electric set gets a full draw rather than a tick
            // refresh.
            UpdateEntryStatus(false);
        }

        private void ClearView()
        {
            ClearAllTexts();
            TourneyEletricSet.Clear();
        }

        private void ClearAllTexts()
        {
            BrandNameText.text = string.Empty;
            BuyInText.text = string.Empty;
        }

        public void UpdateTexts()
        {
            // With no model the buy-in text is cleared, but the brand name keeps its previous
            // text.
            string buyinText = string.Empty;
            if (TourneyViewModel != null)
            {
                if (TourneyViewModel.HasBuyInType(TourneyBuyInType.Cash))
                {
                    buyinText = TourneyViewModel.IsFreeroll
                        ? StringTableHelper.FromStringTable("UIItemTourneyFreeroll")
                        : StringTableHelper.CurrencyFormatString(TourneyViewModel.BuyInTotal, CurrencyFormat.Contraction);
                }
                else if (TourneyViewModel.HasBuyInType(TourneyBuyInType.Ticket))
                {
                    buyinText = StringTableHelper.FromStringTable("UIItemTourneyTicket");
                }

                BrandNameText.text = TourneyViewModel.TourneyName;
            }
            BuyInText.text = buyinText;
        }

        public void UpdateEntryStatus(bool fromCallTick)
        {
            // This needs a model to be set, as it reads the status without a null check. A status
            // with no case leaves PlayersText unchanged but still updates the electric set.
            switch (TourneyViewModel.TourneyEntryStatus.Value)
            {
                case TourneyEntryStatus.Announced:
                    PlayersText.text = TourneyViewModel.PlayerCount.Value.ToString("##,##0");
                    break;
                case TourneyEntryStatus.RegistrationStarted:
                    PlayersText.text = TourneyViewModel.PlayerCount.Value.ToString("##,##0");
                    break;
                case TourneyEntryStatus.Running:
                    PlayersText.text = string.Format("{0}/{1}", TourneyViewModel.RemainingPlayerCount.Value.ToString("##,##0"), TourneyViewModel.PlayerCount.Value.ToString("##,##0"));
                    break;
                case TourneyEntryStatus.Completed:
                    PlayersText.text = TourneyViewModel.PlayerCount.Value.ToString("##,##0");
                    break;
            }

            TourneyEletricSet.UpdateEntryStatus(TourneyViewModel, fromCallTick);
        }

        public void UpdatePrizeText()
        {
            // A completed tourney shows the total prize pool label, three spaces, then the amount.
            // Any other status shows the guarantee amount followed by its label.
            if (TourneyViewModel.TourneyEntryStatus.Value.Equals(TourneyEntryStatus.Completed))
            {
                TourneyEletricSet.UpdateTotalPrizePool(string.Format("{1}   {0}", StringTableHelper.CurrencyFormatString(TourneyViewModel.TotalPrizePool.Value,CurrencyFormat.All), StringTableHelper.FromStringTable("TourneyLobbyTotalPrizePool")));
            }
            else
            {
                TourneyEletricSet.UpdateGuarantee(string.Format("{0} {1}", StringTableHelper.CurrencyFormatString(TourneyViewModel.Guaranteed, CurrencyFormat.All),
                        StringTableHelper.FromStringTable("TourneyEntryNameRebuy")));
            }
        }

        /// <summary>
        /// Forces a full refresh with fromCallTick false, unlike the timer's tick calls.
        /// </summary>
        public void UpdateRemainTimeText()
        {
            UpdateEntryStatus(false);
        }
    }
}
