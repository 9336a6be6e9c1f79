/*
 * Drives the lobby panel for one selected tourney. UpdateTourney swaps the shown view model,
 * releases the previous model's server subscription and local streams, and asks the server for
 * live updates or missing final results. It then binds the status tag, the registration view and
 * both info boards. A one-second timer and per-frame value watchers, held in one
 * CompositeDisposable, keep the boards and the tag current until the next swap or until the panel
 * is destroyed. The lobby button opens the tourney info popup for whichever model was bound last.
 */
using System;
using System.Linq;
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup.Tournament;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol;
using Weltador.Common;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Assets.Scripts.UI.Popup.Lobby.SubLobby
{
    public class TourneyGameZone : PcLobbyBase
    {
        [Header("Default Group")]
        public Button LobbyButton;

        [Header("[StatusTag & Electric Clock Group]")]
        public TourneyStatusTag TourneyStatusTag;
        public Item.UIItemTourneyEletricSet TourneyEletricSet;
        public TourneyInfoBoardSet TourneyElectricInfoBoardSet;

        [Header("[TourneyRegistration Group]")]
        public TourneyRegistrationView TourneyRegistrationView;

        [Header("[Etc. Group]")]
        public Image TitleImage;
        public TextExtension TitleText;

        [Space]
        public GameObject NothingText;
        public GameObject TourneyInfos;
        
        /// <summary>
        /// Holds every stream bound for the current tourney; it is null while nothing is bound and
        /// is replaced on each UpdateTourney that binds a new tourney.
        /// </summary>
        private CompositeDisposable _disposable;
   

        /// <summary>
        /// Assigned only at the end of UpdateTourney, so the UnsubscribeTourney call during a swap
        /// still acts on the previous tourney.
        /// </summary>
        private TourneyViewModel _tourneyViewModel;

        private void OnDestroy()
        {
            // Releases the server subscription and streams of whatever tourney is still bound when
            // the panel goes away.
            UnsubscribeTourney();
        }

        public override void Initialize()
        {
            base.Initialize();

            // The lambda reads the field at click time, so the popup gets the tourney bound at
            // that moment, or null if none has been bound yet.
            LobbyButton.OnClickAsObservable().Subscribe(_ =>
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.TourneyInfo, _tourneyViewModel)).AddTo(gameObject);
        }

        public void UpdateTourney(TourneyViewModel tourneyViewModel)
        {
            // A null model only toggles the empty-state objects; the previous model and its
            // streams stay bound.
            if (tourneyViewModel == null)
            {
                NothingText.SetActive(true);
                TourneyInfos.SetActive(false);
                return;
            }

            // Selecting the same TourneyId again returns here, so subscriptions and server
            // requests are not repeated.
            if (_tourneyViewModel != null)
            {
                if (_tourneyViewModel.TourneyId.Equals(tourneyViewModel.TourneyId))
                    return;
            }

            UnsubscribeTourney();

            _disposable = new CompositeDisposable();
            //개별 tourney view model에는 갱신 base data 이벤트가 안오므로 여기서 갱신
            if (!tourneyViewModel.IsSubscribing && tourneyViewModel.TourneyEntryStatus.Value != TourneyEntryStatus.Completed)
                SocketClientProtocolSender.Instance.SubscribeTourney(tourneyViewModel.TourneyId);

            //종료 상태에서 플레이어가 1명 이하이거나 상금을 받은 플레이어가 1명 이하이면 테이블/플레이어 정보 재요청
            if (tourneyViewModel.TourneyEntryStatus.Value.Equals(TourneyEntryStatus.Completed))
            {
                // Example: a finished tourney known with 5 players, of whom only 1 has
                // AwardedMoney above 0, triggers both requests; with 3 awarded players it does
                // not.
                if (tourneyViewModel.AllPlayers.Count <= 1 ||
                    tourneyViewModel.AllPlayers.Count(pair => pair.Value.AwardedMoney.Value > 0) <= 1)
                {
                    SocketClientProtocolSender.Instance.GetTourneyTables(tourneyViewModel.TourneyId);
                    SocketClientProtocolSender.Instance.GetTourneyPlayers(tourneyViewModel.TourneyId);
                }
            }

            if (TitleText != null)
                TitleText.text = tourneyViewModel.TourneyName;

            // Refreshes both boards every second with fromCallTick true, skipped while the panel
            // is inactive in the hierarchy; the subscription is tied both to the GameObject and to
            // _disposable, so a swap also stops it.
            _disposable.Add(Observable.Interval(TimeSpan.FromSeconds(1))
                .Where(_ => gameObject.activeInHierarchy)
                .Subscribe(_ => UpdateEntryStatus(tourneyViewModel, true))
                .AddTo(gameObject));

            //TourneyStatus
            tourneyViewModel.TourneyEntryStatus.ObserveEveryValueChanged(v => v.Value)
                .Subscribe(status =>
                {
                    TourneyStatusTag.SetTourneyStatus(tourneyViewModel);

                    //로비에서 등록중인 경우 마감될 때 자동 구독 해체
                    if (status.Equals(TourneyEntryStatus.Completed) && tourneyViewModel.IsSubscribing)
                        SocketClientProtocolSender.Instance.UnsubscribeTourney(tourneyViewModel.TourneyId);
                })
                .AddTo(_disposable);


            // ObserveEveryValueChanged polls each frame; any change in registrability,
            // registration or join type redraws the tag from the whole model.
            tourneyViewModel.CanRegister.ObserveEveryValueChanged(v => v.Value)
                .Subscribe(_ => { TourneyStatusTag.SetTourneyStatus(tourneyViewModel); })
                .AddTo(_disposable);

            tourneyViewModel.IsRegistered.ObserveEveryValueChanged(v => v.Value)
                .Subscribe(_ => { TourneyStatusTag.SetTourneyStatus(tourneyViewModel); })
                .AddTo(_disposable);

            tourneyViewModel.TourneyJoinType.ObserveEveryValueChanged(v => v.Value)
                .Subscribe(_ => { TourneyStatusTag.SetTourneyStatus(tourneyViewModel); })
                .AddTo(_disposable);

            // Fills both boards at once instead of waiting for the first timer tick.
            UpdateEntryStatus(tourneyViewModel, false);

            TourneyRegistrationView.SetData(tourneyViewModel, TourneyRegistrationView.OwnerType.TounreyList);

            _tourneyViewModel = tourneyViewModel;
        }

        /// <summary>
        /// Pass-throughs to the electric set; these prize texts do not come from the bound view
        /// model.
        /// </summary>
        public void UpdateGuaranteeText(string text)
        {
            TourneyEletricSet.UpdateGuarantee(text);
        }

        public void UpdateTotalPrizePoolText(string text)
        {
            TourneyEletricSet.UpdateTotalPrizePool(text);
        }

        /// <summary>
        /// The server unsubscribe is sent only when the user is neither registered nor observing.
        /// If the service no longer has the tourney, nothing is sent; the local streams are
        /// disposed either way.
        /// </summary>
        private void UnsubscribeTourney()
        {
            if (_tourneyViewModel != null)
            {
                var TourneyViewModel = ManageObjectFacade.TourneyService.GetTourney(_tourneyViewModel.TourneyId);
                if (TourneyViewModel != null && !_tourneyViewModel.IsRegistered.Value && !_tourneyViewModel.IsObserving && _tourneyViewModel.IsSubscribing)
                    SocketClientProtocolSender.Instance.UnsubscribeTourney(_tourneyViewModel.TourneyId);
            }

            DisposeTourney();
        }

        private void DisposeTourney()
        {
            // Nulling the field makes a later call with nothing bound do nothing.
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
        }

        /// <summary>
        /// fromCallTick is true for the one-second timer and false for the immediate fill in
        /// UpdateTourney; both boards receive the same flag.
        /// </summary>
        private void UpdateEntryStatus(TourneyViewModel tourneyViewModel, bool fromCallTick)
        {
            TourneyEletricSet.UpdateEntryStatus(tourneyViewModel, fromCallTick);
            TourneyElectricInfoBoardSet.UpdateEntryStatus(tourneyViewModel, fromCallTick);
        }
    }
}
