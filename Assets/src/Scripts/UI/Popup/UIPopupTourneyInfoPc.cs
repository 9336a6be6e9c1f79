/*
 * Shows the detail popup for one tourney and keeps it tied to the live tourney list. Initialize
 * wires the close button, a hover tooltip on the info button, the blind-structure button and a
 * watch that closes the popup once the shown tourney leaves the sorted list. Show takes the
 * TourneyViewModel as its first data argument, subscribes to that tourney's feed if needed,
 * requests tables and players unless the tourney is completed, then hands the model to the child
 * view. Initialize must run before Show, because Show uses the child view found there.
 */
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup.Tournament;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using Assets.Scripts.UI;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupTourneyInfoPc : PopupSub
    {
        // [CloseGroup]
        public UnityEngine.UI.Button CloseButton;
        
        // [InformationGroup]
        [UnityEngine.Header("[InformationGroup]")]
        public UnityEngine.UI.Button InfoButton;
        /// <summary>
        /// Works as a tooltip: it is active only while the pointer is over InfoButton, and either
        /// field may be left unassigned.
        /// </summary>
        public UnityEngine.UI.Image InfoImage;
        
        // [BlindGroup]
        [UnityEngine.Header("[BlindGroup]")]
        public UnityEngine.UI.Button BlindStructureButton;

        // [attributes]
        private TourneyInfoViewPc _tourneyInfoView;
        /// <summary>
        /// Set by Show and not cleared by Hide; the subscriptions made in Initialize return early
        /// until the first Show sets it.
        /// </summary>
        private TourneyViewModel _tourneyViewModel;

        public override void Initialize()
        {
            base.Initialize();
            // Looked up once here; Show later calls SetData on this view.
            _tourneyInfoView = GetComponentInChildren<TourneyInfoViewPc>();

            CloseButton.OnClickAsObservable().Subscribe(_ => Hide()).AddTo(gameObject);

            if (InfoButton != null)
            {
                InfoButton.OnPointerEnterAsObservable().Subscribe(_ =>
                {
                    if (InfoImage != null)
                    {
                        InfoImage.gameObject.SetActive(true);
                    }
                }).AddTo(gameObject);

                InfoButton.OnPointerExitAsObservable().Subscribe(_ =>
                {
                    if (InfoImage != null)
                    {
                        InfoImage.gameObject.SetActive(false);
                    }
                }).AddTo(gameObject);
            }

            // ObserveEveryValueChanged checks Value every frame and emits when it differs from the
            // last value. If the new list has ids 5 and 7 while tourney 9 is shown, no match is
            // found and the popup hides.
            ManageObjectFacade.TourneyService.SortedTourneys
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(tourneys =>
                {
                    if (tourneys == null) return;
                    if (_tourneyViewModel == null) return;
                    // Matches by TourneyId equality, so a rebuilt list holding new objects for the
                    // same tourney keeps the popup open.
                    var existTourney = tourneys.FirstOrDefault(tourney => _tourneyViewModel.TourneyId.Equals(tourney.TourneyId));
                    if (null == existTourney)
                    {
                        Hide();
                    }
                }).AddTo(gameObject);

            if (BlindStructureButton != null)
            {
                BlindStructureButton.onClick.AsObservable().Subscribe(_ =>
                {
                    if (_tourneyViewModel == null) return;
                    // Passes the current model so the blind-structure popup describes the same
                    // tourney.
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.TourneyBlindStructure, _tourneyViewModel);
                }).AddTo(gameObject);
            }
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            // Null or empty data leaves the previous model and view as they were.
            if (data == null || data.Length < 1) return;
            // A direct cast, so a first element of another type throws InvalidCastException, while
            // null passes and is caught below.
            _tourneyViewModel = (TourneyViewModel)data[0];

            if (_tourneyViewModel == null) return;

            // Skips the subscribe request when the model already reports an active subscription,
            // so none is sent twice.
            if (!_tourneyViewModel.IsSubscribing)
            {
                SocketClientProtocolSender.Instance.SubscribeTourney(_tourneyViewModel.TourneyId);
            }

            // Completed tourneys skip the table and player requests.
            if (!_tourneyViewModel.TourneyEntryStatus.Value.Equals(Norsatix.Services.Protocol.TourneyEntryStatus.Completed))
            {
                SocketClientProtocolSender.Instance.GetTourneyTables(_tourneyViewModel.TourneyId);
                SocketClientProtocolSender.Instance.GetTourneyPlayers(_tourneyViewModel.TourneyId);
            }

            // The view is filled from the model right away; the requests above are only sent here,
            // not awaited.
            _tourneyInfoView.SetData(_tourneyViewModel);
        }

        public override void Hide()
        {
            base.Hide();
            // Unsubscribes only for a completed tourney the player neither registered for nor
            // observes. Any other state keeps the live feed for other screens.
            if (_tourneyViewModel != null && !_tourneyViewModel.IsRegistered.Value && !_tourneyViewModel.IsObserving && _tourneyViewModel.IsSubscribing && _tourneyViewModel.TourneyEntryStatus.Value.Equals(Norsatix.Services.Protocol.TourneyEntryStatus.Completed))
            {
                SocketClientProtocolSender.Instance.UnsubscribeTourney(_tourneyViewModel.TourneyId);
            }
        }
    }
}
