/*
 * Drives a poker table's scene from its view model: dealer motion, community and rabbit cards,
 * pots, background, title, seat ring and the local player's hand-rank popup. Awake caches the
 * child views and wires click and rabbit-card handlers that live as long as the GameObject. Start
 * then calls OnSubscribe, which rebuilds every view-model subscription into one
 * CompositeDisposable, dropping any earlier set first. When the table reports connected, it loads
 * a seat-ring prefab sized by MaxPlayers, gives its seat manager the players, dealer callbacks and
 * chip-animation targets, and subscribes it. The seat manager's reserve and hand-rank events come
 * back here to send seat reservations and evaluate the local hand.
 */
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.GameDataModels.PrivateTable;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.TableUI;
using Assets.Scripts.TableUI.CardUI;
using Assets.Scripts.Util;
using Weltador.Common;
using Weltador.Holdem.Elements.Cards;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.TableData
{
    using ChipManager;

    public class ClientGameTableMediator : MonoBehaviour
    {
        [SerializeField]
        private TextExtension _titleText;

        /// <summary>
        /// Parent of the seat-ring prefab; LoadRing destroys its existing children before adding a
        /// new ring.
        /// </summary>
        public Transform PlayerTransform;

        /// <summary>
        /// Hand-strength label. It is hidden in Awake and Clear, and only SetHandValue turns it on.
        /// </summary>
        public GameObject HandValue;

        public GameObject LoadingCircle;

        public HandRankView HandRankView;

        /// <summary>
        /// The total-pot colour is picked from these three by table kind: public first, then
        /// private, then tourney.
        /// </summary>
        public Color PublicChipColor = Color.white;

        public Color PrivateChipColor = Color.white;

        public Color TourneyChipColor = Color.white;

        /// <summary>
        /// Replaced by BindTableViewModel on each bind and set to null by DisposeTableViewModel, so
        /// after OnUnSubscribe it stays null until the next bind.
        /// </summary>
        private CompositeDisposable _tableViewModelDisposable = new CompositeDisposable();

        private ClientGameTableDealerView _dealer;

        private ClientGameTableCommunityCardsView _communityCards;

        private ClientGameTableRabbitCardsView _rabbitCards;

        /// <summary>
        /// Not found in Awake: it comes from the ring prefab in LoadRing, so it is null until the
        /// table first connects, and Clear and OnUnSubscribe check for that.
        /// </summary>
        private TablePlayerSeatManager _tablePlayerSeatManager;

        private ClientGameTableTotalPot _gameTableTotalPot;

        private ClientGameTableBgView _bgView;

        private ClientGameTableCardRankView _cardRank;

        private TablePotView _tablePotView;

        public TableViewModel TableViewModel { get; set; }

        public List<TablePlayerViewModel> PlayerViewModels { get; set; }

        public SocketClientProtocolTableSender TableProtocolSender { get; set; }

        public PrivateTableViewModel PrivateTableViewModel { get; set; }

        /// <summary>
        /// Value is null while there is no local player; the card-effect and hand-rank code checks
        /// it before reading pocket cards.
        /// </summary>
        public ReactiveProperty<TablePlayerViewModel> LocalPlayerViewModel { get; set; }

        public ClientGameTableChipManager ClientGameTableChipManager { get; set; }

        private void Awake()
        {
            // GetComponentInChildren searches this object and its active children and returns null
            // if nothing matches. Later code null-checks only the community-card and card-rank
            // views; the others are used as found.
            this._dealer = base.GetComponentInChildren<ClientGameTableDealerView>();
            this._communityCards = base.GetComponentInChildren<ClientGameTableCommunityCardsView>();
            this._rabbitCards = base.GetComponentInChildren<ClientGameTableRabbitCardsView>();
            this._gameTableTotalPot = base.GetComponentInChildren<ClientGameTableTotalPot>();
            this._tablePotView = base.GetComponentInChildren<TablePotView>();
            this._bgView = base.GetComponentInChildren<ClientGameTableBgView>();
            this._cardRank = base.GetComponentInChildren<ClientGameTableCardRankView>();
            this._tablePotView.TableViewModel = TableViewModel;

            // While the hand-rank popup is open, a click it does not hover over closes it. Like
            // the rabbit-card handler below, this subscription is tied to the GameObject, so
            // DisposeAll does not remove it.
            this.OnPointerClickAsObservable().Where(_ => this.HandRankView.gameObject.activeSelf)
                .Subscribe(eventData => {
                    if (!eventData.hovered.Any(o => o.transform.IsChildOf(this.HandRankView.transform)))
                    {
                        this.HandRankView.gameObject.SetActive(false);
                    }
                }).AddTo(this.gameObject);

            // ObserveEveryValueChanged polls once per frame and emits the current value first, so
            // the cards open and the sound plays on each switch to true, including a value that is
            // already true at the start.
            this._rabbitCards.OnRabbitCard.ObserveEveryValueChanged(open => open.Value)
                .Where(open => open)
                .Subscribe(open =>
            {
                this._rabbitCards.OpenRabbitCards();
                ManageObjectFacade.SoundManager.PlaySound(SoundType.RabbitCard, TableViewModel.SoundGroupId);
            }).AddTo(this.gameObject);

            this.HandValue.SetActive(false);
        }

        private void Start()
        {
            // Start runs after Awake, so TableViewModel must be assigned by then;
            // BindTableViewModel dereferences it right away.
            this.OnSubscribe();
        }
     
        private void OnDestroy()
        {
            // Subscriptions go first so no handler touches the views while Clear resets them.
            this.DisposeAll();
            this.Clear();
        }

        public void OnSubscribe()
        {
            this.BindTableViewModel();
        }

        /// <summary>
        /// Drops view-model and seat subscriptions but leaves the UI as it is and keeps the Awake
        /// handlers; OnSubscribe binds again later.
        /// </summary>
        public void OnUnSubscribe()
        {
            this.DisposeAll();

            if(this._tablePlayerSeatManager != null)
                this._tablePlayerSeatManager.OnUnSubscribe();
        }

        /// <summary>
        /// Also runs when IsConnectTable turns false, which blanks the hand label and
        /// remaining-hand text and unsubscribes the seats.
        /// </summary>
        public void Clear()
        {
            this.HandValue.SetActive(false);
            this._bgView.RemainHandText.text = string.Empty;

            if (this._tablePlayerSeatManager != null)
                this._tablePlayerSeatManager.OnUnSubscribe();
        }

        /// <summary>
        /// Puts every community card back into its ready states, so the next deal plays its
        /// animation and shading again.
        /// </summary>
        public void CleanupCommunityCards()
        {
            if (this._communityCards != null)
            {
                foreach (CommunityCard communityCard in this._communityCards.CommunityCards)
                {
                    communityCard.Status = CommunityCard.CommunityCardStatus.AnimationReady;
                    communityCard.ShadeStatus = CommunityCard.CommunityCardShadeStatus.ShadeReady;
                }
            }
        }
        
        private void DisposeAll()
        {
            this.DisposeTableViewModel();
        }

        /// <summary>
        /// Nulling the field lets this run twice safely; BindTableViewModel creates a new container
        /// afterwards.
        /// </summary>
        private void DisposeTableViewModel()
        {
            if (this._tableViewModelDisposable != null)
            {
                this._tableViewModelDisposable.Dispose();
                this._tableViewModelDisposable = null;
            }
        }

        /// <summary>
        /// Most handlers here use ObserveEveryValueChanged, which samples each frame and emits the
        /// current value at once. Each handler therefore runs at bind time with the present state,
        /// which is how a rebind brings the view up to date.
        /// </summary>
        private void BindTableViewModel()
        {
            this.DisposeTableViewModel();
            this._tableViewModelDisposable = new CompositeDisposable();

            this.TableViewModel.IsConnectTable
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(isConnected =>
                {
                    if (isConnected)
                    {
                        this.TableViewModel.ChipAnimationTransforms.TablePotTransform = this._tablePotView.gameObject.transform;
                        // There is one target per side-pot slot, taken from the first Image in
                        // that slot (hidden slots too: SetPotCount hides the unused ones between tables).
                        this.TableViewModel.ChipAnimationTransforms.TableSidePotPositions = this._tablePotView.PotPositionList.Select(go => go.GetComponentInChildren<Image>(true).transform).ToArray();

                        // Must come before the OnSubscribe call below, because LoadRing is what
                        // creates and assigns the seat manager.
                        this.LoadRing(this.TableViewModel.MaxPlayers);

                        this._bgView.RemainHandText.gameObject.SetActive(this.TableViewModel.IsDumpTable);
                        // The PC build uses a left and right sprite per stage and game type; other
                        // builds show a single stage sprite on both halves.
                        if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
                        {
                            var bgs = ManageObjectFacade.SpritePool.GetTableSpriteLevelAndType(this.TableViewModel.StageId, this.TableViewModel.TableType.GameType); 
                            if (bgs.Length > 0)
                            {
                                this._bgView.LeftBgImage.sprite = bgs[0];
                                this._bgView.RightBgImage.sprite = bgs[1];
                            }
                        }
                        else
                        {
                            Sprite bg = ManageObjectFacade.SpritePool.GetTableBgStage(this.TableViewModel.StageId);

                            if (bg != null)
                            {
                                this._bgView.LeftBgImage.sprite = this._bgView.RightBgImage.sprite = bg;
                            }
                        }

                        // Unity's object truth test skips the title when the text reference is
                        // unset or destroyed.
                        if(_titleText)
                        {
                            _titleText.text = TableViewModel.TableTitleName;
                        }

                        this._tablePlayerSeatManager.OnSubscribe();
                    }
                    else
                    {
                        this.Clear();
                    }
                }).AddTo(this._tableViewModelDisposable);

            // Only dump tables show remaining hands. A value of 0 blanks the text, and any other
            // count, such as 3, is formatted into the localized string.
            this.TableViewModel.RemainingHand
                .ObserveEveryValueChanged(v => v.Value)
                .Where(_ => TableViewModel.IsDumpTable)
                .Subscribe(hand =>
                {
                    this._bgView.RemainHandText.text = hand.Equals(0) ? string.Empty : "ClientGameTableMediatorRemainingHand".FromStringTable(hand);
                  
                    if (this.TableViewModel.IsConnectTable.Value && hand.Equals(0))
                    {
                        Assets.Scripts.Util.Debug.Log("꺼야 하는거 아닌가?");
                    }
                }).AddTo(this._tableViewModelDisposable);

            this.TableViewModel.TotalPotCount
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(potCount =>
                {
                    // SetPotCount runs first so the pot list holds potCount entries before the
                    // loop fills them. PotViewModels must also have at least potCount entries.
                    this._tablePotView.SetPotCount(potCount);

                    for (int i = 0; i < potCount; i++)
                    {
                        PotViewModel new_pot_view_model = this.TableViewModel.PotViewModels[i];
                        TablePot pot = this._tablePotView.TablePotList[i];
                        pot.SetAmountText(new_pot_view_model.AmountTextValue.Value, this.TableViewModel.TableInformationType);
                    }
                }).AddTo(this._tableViewModelDisposable);

            // Only the pot view models present at bind time get an amount subscription; the guard
            // inside skips indexes the pot view has no slot for.
            for (int i = 0; i < this.TableViewModel.PotViewModels.Count; i++)
            {
                // A copy per iteration, so each closure keeps its own pot index.
                int refI = i;
	            PotViewModel pot_view_model = this.TableViewModel.PotViewModels[i];

                pot_view_model.AmountTextValue
                    .ObserveEveryValueChanged(v => v.Value)
                    .Subscribe(amount =>
                    {
                        if (this._tablePotView.TablePotList.Count <= refI)
                            return;
                        this._tablePotView.TablePotList[refI].SetAmountText(amount, this.TableViewModel.TableInformationType);
                    }).AddTo(this._tableViewModelDisposable);
            }

            // Dealing motion runs only when no showdown is under way and the table is not catching
            // up. The IsCatchingUp handler below applies the same rule, so whichever flag changes
            // last sets the dealer.
            this.TableViewModel.ShowdownStarted
                .ObserveEveryValueChanged(v => v.Value)
                .Where(_ => !this.TableViewModel.IsCatchingUp.Value)
                .Subscribe(isShowDown => this._dealer.IsDealingMotion = !isShowDown).AddTo(this._tableViewModelDisposable);

            // Subscribed directly rather than polled, so each emission of the flag shows or hides
            // the spinner.
            this.TableViewModel.LoadingActiveShow.Subscribe(this.LoadingCircle.SetActive).AddTo(this._tableViewModelDisposable);

            // If the table is none of public, private or tourney, the previous colour is left in
            // place.
            this.TableViewModel.TotalPot
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(totalPot =>
                {
                    this._gameTableTotalPot.SetStack(totalPot, this.TableViewModel.IsVirtualChip);

                    if (TableViewModel.IsPublicGame)
                    {
                        this._gameTableTotalPot.SetColor(PublicChipColor);
                    }
                    else if (TableViewModel.IsPrivate)
                    {
                        this._gameTableTotalPot.SetColor(PrivateChipColor);
                    }
                    else if (TableViewModel.IsTourney)
                    {
                        this._gameTableTotalPot.SetColor(TourneyChipColor);
                    }
                }).AddTo(this._tableViewModelDisposable);

            this.TableViewModel.IsCatchingUp
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(isCatchup =>
                {
                    if (!isCatchup)
                    {
                        this._dealer.IsDealingMotion = !this.TableViewModel.ShowdownStarted.Value;
                    }
                    else
                    {
                        this._dealer.IsDealingMotion = false;
                    }
                }).AddTo(this._tableViewModelDisposable);

            // The table has five community-card slots, indexes 0 to 4.
            for (int i = 0; i < 5; i++)
            {
                int refI = i;
                this.TableViewModel.CommunityCardViewModels[i].IsShaded
                    .ObserveEveryValueChanged(v => v.Value)
                    .Where(_ => !this.TableViewModel.IsCatchingUp.Value)
                    .Subscribe(isShaded => { this._communityCards.UpdateShaded(refI, isShaded); }).AddTo(this._tableViewModelDisposable);

                this.TableViewModel.CommunityCardViewModels[i].Card.Subscribe(card =>
                {
                    // Cards animate only when live; during catch-up they are placed without
                    // motion.
                    this._communityCards.UpdateCard(refI, card, !this.TableViewModel.IsCatchingUp.Value);

                    // Indexes 0 and 1 stop here. From index 2, the third flop card, each arrival
                    // triggers the made-hand callback and a hand-rank refresh.
                    if (refI < 2)
                        return;

                    this.CommunityCardMotionComplete(refI);

                    // UpdateHandRank flips the popup's visibility, so with the popup open this
                    // call hides it.
                    if (this.HandRankView.gameObject.activeSelf)
                    {
                        List<Card> cards = this.TableViewModel.CommunityCardViewModels
                                .Where(model => HandExtension.IsValid(model.Card.Value))
                                .Select(model => model.Card.Value).ToList();
                        this.UpdateHandRank(cards);
                    }
                }).AddTo(this._tableViewModelDisposable);
            }
            
            this.TableViewModel.RabbitCardActiveShow
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(isActiveShow =>
                {
                    if (isActiveShow)
                    {
                        // Rabbit cards are laid out from the current holdem state and the table
                        // size.
                        this._rabbitCards.SetRabbitCards(this.TableViewModel.RabbitCards, this.TableViewModel.GameHoldemState.Value, this.TableViewModel.MaxPlayers);
                    }
                    else
                    {
                        this._rabbitCards.UnActiveRabbitCards();    
                    }
                }
                ).AddTo(this._tableViewModelDisposable);

            TableViewModel.CardRankActiveShow
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(isActiveShow =>
                {
                    // The card-rank view is optional in the table prefab.
                    if (_cardRank == null)
                        return;

                    if (isActiveShow)
                    {
                        _cardRank.SetCardRank(TableViewModel.TableBestCardRank);
                    }
                    else
                    {
                        _cardRank.Clear();
                    }
                }).AddTo(this._tableViewModelDisposable);

            TableViewModel.CardEffectActiveShow
                .ObserveEveryValueChanged(v => v.Value)
                .Where(_ => this._communityCards != null)
                .Subscribe(isActive =>
                {
                    // The glow shows on a card only when the effect is on and that card is not
                    // shaded.
                    for (int i = 0; i < TableViewModel.CommunityCardViewModels.Count; i++)
                    {
                        var card = TableViewModel.CommunityCardViewModels[i];
                        if (card == null)
                            continue;

                        this._communityCards.CardEffectActiveShow(i, isActive && !card.IsShaded.Value);
                    }
                }).AddTo(this._tableViewModelDisposable);

            TableViewModel.CardMadeEffectActiveHide
                .ObserveEveryValueChanged(v => v.Value)
                .Where(_ => this._communityCards != null)
                .Subscribe(isActive =>
                {
                    // The flag's value is ignored: any change, to true or to false, clears the
                    // made-hand highlights.
                    this.CardMadeEffectHide();
                }).AddTo(this._tableViewModelDisposable);

            TableViewModel.RefreshCommunityCardMadeEffect
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(isActiveShow =>
                {
                    // The value is ignored here as well. The highlight is recomputed, then the
                    // flag is reset so a later true counts as a change. The reset from true is
                    // itself a change, so one more refresh follows on the next frame.
                    this.CardMadeEffectActiveShow();
                     TableViewModel.RefreshCommunityCardMadeEffect.Value = false;
                }).AddTo(this._tableViewModelDisposable);
        }

        /// <summary>
        /// Flips the popup. If it is now shown, it evaluates the community cards plus the local
        /// pocket cards with HandManager and displays the description. Any exception, such as no
        /// local player, hides it.
        /// </summary>
        private void UpdateHandRank(List<Card> cards)
        {
            try
            {
                this.HandRankView.gameObject.SetActive(!this.HandRankView.gameObject.activeSelf);

                if (!this.HandRankView.gameObject.activeSelf)
                    return;

                var manager = new HandManager();

                manager.SetCard(cards, LocalPlayerViewModel.Value.PocketCardViewModels.Select(model => model.Card.Value).ToList());
                this.HandRankView.UpdateHandRank(manager.GetDescription());
            }
            catch (System.Exception)
            {
                this.HandRankView.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Needs a local player and an index of 2 or more. It tells the community view which card
        /// finished, then sets the completion callback. Raising both refresh flags is what makes
        /// the RefreshCommunityCardMadeEffect handler redraw the highlights. Each call replaces the
        /// callback.
        /// </summary>
        private void CommunityCardMotionComplete(int index)
        {
            if (this.LocalPlayerViewModel.Value != null)
            {
                if (index < 2)
                    return;

                this._communityCards.CommunityCardMotionComplete(index);
                this._communityCards.MotionCompleteCard = () =>
                {
                    TableViewModel.RefreshCommunityCardMadeEffect.Value = true;
                    TableViewModel.RefreshHoleCardMadeEffect.Value = true;
                };
            }
        }

        /// <summary>
        /// Highlights each community card that appears in the ordered cards of the local player's
        /// made hand. Nothing happens without hole cards, and exceptions are swallowed, so
        /// highlights set before a failure stay.
        /// </summary>
        private void CardMadeEffectActiveShow()
        {
            if (this.LocalPlayerViewModel.Value != null)
            {
                var myAllCards = this.TableViewModel.CommunityCardViewModels
                        .Where(model => HandExtension.IsValid(model.Card.Value))
                        .Select(model => model.Card.Value).ToList();

                var myHoleCards = this.LocalPlayerViewModel.Value.PocketCardViewModels.Select(model => model.Card.Value).ToList();

                if (myHoleCards.Count > 0)
                {
                    try
                    {
                        var manager = new HandManager();     
                        manager.SetCard(myAllCards, myHoleCards);

                        for (int i = 0; i < TableViewModel.CommunityCardViewModels.Count; i++)
                        {
                            var card = TableViewModel.CommunityCardViewModels[i];
                            if (card == null)
                                continue;

                            // GetMadeDescription is called again for every card; a card shows the
                            // effect only if its value is in OrderedCards.
                            this._communityCards.CardMadeEffectActiveShow(i, manager.GetMadeDescription().OrderedCards.Contains(card.Card.Value));
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Turns off the made-hand highlight on every community card, but only while a local player
        /// exists.
        /// </summary>
        private void CardMadeEffectHide()
        {
            if (this.LocalPlayerViewModel.Value != null)
            {
                for (int i = 0; i < TableViewModel.CommunityCardViewModels.Count; i++)
                    this._communityCards.CardMadeEffectActiveShow(i, false);
            }
        }

        /// <summary>
        /// Hidden when there is no local player or any pocket card is unknown. Otherwise it shows
        /// the hand description, plus a draw line when fewer than five community cards are out and
        /// the game is not short deck.
        /// </summary>
        private void SetHandValue(List<Card> cards)
        {
            if(LocalPlayerViewModel.Value == null || LocalPlayerViewModel.Value.PocketCardViewModels.Any(card => card.UnknownCard))
            {
                this.HandValue.SetActive(false);
                return;
            }

            try
            {
                var manager = new HandManager();      
                manager.SetCard(cards, LocalPlayerViewModel.Value.PocketCardViewModels.Select(model => model.Card.Value).ToList());           

                this.HandValue.SetActive(true);

                string str_draw = string.Empty;
                if (cards.Count < 5 && !this.TableViewModel.TableType.GameType.Equals(GameType.ShortDeck))
                {
                    var draw = manager.GetHandDraws();

                    // A default HandValue means there is no draw. On a three-card flop with a
                    // draw, that draw's localized name goes on a second line.
                    if (!draw.Equals(default(Weltador.Holdem.Elements.Hands.HandValue)))
                        str_draw = $"\n{StringTableHelper.FromStringTable(draw.ToString())}";
                }

                this.HandValue.GetComponentInChildren<TextExtension>().text = manager.GetDescription() + str_draw;
            }
            catch (System.Exception)
            {
                this.HandValue.SetActive(false);
            }
        }

        /// <summary>
        /// Rebuilds the seat ring. Old children go through Destroy, which takes effect at frame
        /// end. The prefab path comes from the player count: for example, 6 gives
        /// "UI/GameTable/6ring".
        /// </summary>
        private void LoadRing(uint maxPlayers)
        {
            if(this.PlayerTransform.childCount > 0)
            {
                for (int i = 0, n = this.PlayerTransform.childCount; i < n; i++)
                {
                    Transform child = this.PlayerTransform.GetChild(i);
                    Destroy(child.gameObject);
                }
            }

            string path = $"UI/GameTable/{maxPlayers}ring";
            GameObject pfb = ResourcesLoadExtensions.Load(path) as GameObject;
            GameObject gameObj = GameObject.Instantiate(pfb);
            if (pfb != null)
            {
                gameObj.name = pfb.name;
            }
            gameObj.transform.SetParent(this.PlayerTransform ?? this.transform);
            // SetParent keeps the world position by default, so the local scale and position are
            // reset to sit the ring at the parent's origin.
            gameObj.transform.localScale = Vector3.one;
            gameObj.transform.localPosition = Vector3.zero;

            if (this._communityCards != null)
            {
                // Community cards are placed to match the table size.
                this._communityCards.SetPosition(maxPlayers);
            }

            if (this._tablePlayerSeatManager != null)
            {
                // The previous ring's seat manager is destroyed right away rather than at frame
                // end, before the field takes the new ring's manager.
                DestroyImmediate(this._tablePlayerSeatManager);
                this._tablePlayerSeatManager = null;
            }

            // The ring prefab's root must carry a TablePlayerSeatManager; everything below uses it
            // without a null check.
            this._tablePlayerSeatManager = gameObj.GetComponent<TablePlayerSeatManager>();

            // ReserveIndex is -1 when there is no request, and a value above -1 is the chosen
            // seat. These subscriptions are tied to the ring object, so they end when the next
            // LoadRing destroys it.
            this._tablePlayerSeatManager.ReserveIndex
                .ObserveEveryValueChanged(v => v.Value)
                .Where(index => index > -1)
                .Subscribe(reserveIndex =>
                {
                    if (PrivateTableViewModel != null)
                    {
                        // A private table needs a local member holding at least the stake's
                        // minimum buy-in. Otherwise an alert opens and the index is reset to -1,
                        // which the filter above drops, so no request is sent.
                        if (this.PrivateTableViewModel.LocalMember.Value == null || this.PrivateTableViewModel.LocalMember.Value.MemberChips < this.PrivateTableViewModel.Stake.MinBuyIn)
                        {
                            SystemAlert.SetMessage("AlertLabel", "PrivateTableNotEnoughBalance".FromStringTable(), ButtonType.Ok)
                                .SetDialog(DialogType.Modal, this.gameObject);
                            this._tablePlayerSeatManager.ReserveIndex.Value = -1; // 취소
                            return;
                        }
                    }

                    // Sends the reservation with the table id, the local user id and the seat
                    // index.
                    this.TableProtocolSender.ReserveSeat(this.TableViewModel.TableId, ManageObjectFacade.HeroModel.UserId, reserveIndex);
                })
                .AddTo(gameObj);

            // The seat manager's hand-rank button hides the popup when the local hand is missing
            // or unknown. Otherwise it toggles the popup with the valid community cards.
            this._tablePlayerSeatManager.OnHandRank.AsObservable()
                .Subscribe(_ =>
                {
                    if (this.LocalPlayerViewModel.Value == null || this.LocalPlayerViewModel.Value.PocketCardViewModels.Any(card => card.UnknownCard))
                    {
                        this.HandRankView.gameObject.SetActive(false);
                        return;
                    }
                    var cards = this.TableViewModel.CommunityCardViewModels
                               .Where(model => HandExtension.IsValid(model.Card.Value))
                               .Select(model => model.Card.Value).ToList();
                    this.UpdateHandRank(cards);
                }).AddTo(gameObj);

            this.UpdatePlayerSeatManager();
        }

        /// <summary>
        /// Hands the seat manager its models and the dealer's deal and fold callbacks. It publishes
        /// per-seat chip-pile and avatar transforms in PlayerSeats order, so index i is seat i, and
        /// a seat without a HUD gets a null avatar entry. Seat mediators are refreshed last.
        /// </summary>
        private void UpdatePlayerSeatManager()
        {
            this._tablePlayerSeatManager.PlayerViewModels = this.PlayerViewModels;
            this._tablePlayerSeatManager.TableViewModel = this.TableViewModel;
            this._tablePlayerSeatManager.DealingCard = this._dealer.DealingCard;
            this._tablePlayerSeatManager.FoldCard = this._dealer.FoldCard;

            this.TableViewModel.ChipAnimationTransforms.PlayerPotPositions = this._tablePlayerSeatManager.PlayerSeats.Select(tablePlayer => tablePlayer.ChipsForPile.transform).ToArray();
            this.TableViewModel.ChipAnimationTransforms.PlayerAvatarPositions = this._tablePlayerSeatManager.PlayerSeats.Select(tablePlayer =>
                {
                    if (tablePlayer.CurrentHudView != null)
                        return tablePlayer.CurrentHudView.AvatarImage.transform;
                    return null;
                }).ToArray();
            
            this._tablePlayerSeatManager.UpdatePlayerSeatMediators();
        }
    }
}
