/*
 * Runs the PC lobby popup. Initialize finds the LobbyView, wires its buttons and the model
 * subscriptions, then builds every sub-page prefab side by side in 980-unit columns inside
 * LobbyContents. Page navigation slides that container sideways until the chosen column sits at
 * the origin. _activeSubPages is the navigation stack of page keys and _subPages caches one page
 * instance per key. Page requests arrive as SubLobbyPageInfo messages: a key already on the stack
 * moves back to it, and any other key is pushed and shown. Free-chip promotion state is recomputed
 * whenever the balance or the remaining promotion count changes.
 */
namespace Assets.Scripts.UI.Popup
{
    using System.Collections.Generic;
    using Assets.Scripts.Common;
    using Assets.Scripts.Lobby;
    using Assets.Scripts.ManageObject;
    using Assets.Scripts.PrefabsSource;
    using Assets.Scripts.Services;
    using Assets.Scripts.UI.Popup.Lobby;
    using Assets.Scripts.Util;
    using Assets.Scripts.Util.Display;
    using Norsatix.Services.Protocol.Account;
    using UniRx;
    using UnityEngine;
    using Object = UnityEngine.Object;

    public class UIPopupLobbyPc : PopupBase, IQuitApplication
    {
        /// <summary>
        /// Ordered stack of page keys, where index i is the page placed at x = 980 * i. It starts
        /// with every enum value, and the end of each MovePage tween trims the entries past the
        /// target page.
        /// </summary>
        private readonly List<SubLobbyPage> _activeSubPages = new List<SubLobbyPage>();

        /// <summary>
        /// Filled lazily by GetLobbyPage with one instantiated page per key; entries are never
        /// removed.
        /// </summary>
        private readonly Dictionary<SubLobbyPage, PcLobbyBase> _subPages = new Dictionary<SubLobbyPage, PcLobbyBase>();

        private LobbyView _lobbyView;

        /// <summary>
        /// RemainPromotionCount as seen at the last CheckPromotion, used to tell whether a
        /// promotion was just consumed; it starts at 0.
        /// </summary>
        private int _prevRemainPromotionCount;

        #region

        /// <summary>
        /// 초기화
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Passing true finds the view even on inactive children; it must come first because
            // every following call dereferences _lobbyView.
            this._lobbyView = this.GetComponentInChildren<LobbyView>(true);
            this.AddEventView();
            this.AddEventViewModel();
            // Runs last and fills the stack with every key, so a later request for any key moves
            // to it instead of adding it.
            this.PreloadPages();
        }

        /// <summary>
        /// 감추기
        /// </summary>
        public override void Hide()
        {
            base.Hide();
        }

        /// <summary>
        /// 시스템 종료 확인창
        /// </summary>
        public void QuitApplication()
        {
            // Only the Ok answer quits; any other button or a timeout just closes the modal.
            SystemAlert.SetMessage("AskCloseLobbyTitle", "AskCloseLobby", ButtonType.All, (string[])null,
                (type, isTimeOut) =>
                {
                    if (type.Equals(ButtonType.Ok))
                    {
                        Application.Quit();
                    }
                }).SetDialog(DialogType.Modal);
        }
        #endregion


        #region Event Method


        /// <summary>
        /// ViewModel 이벤트 처리
        /// </summary>
        private void AddEventViewModel()
        {
            // Any table opening or closing re-enables the dump-table button, which the click
            // handler disables after sending a create request.
            ManageObjectFacade.MultiTableManager.OpenedTableList.ObserveCountChanged().Subscribe(_ =>
                {
                    this._lobbyView.DumpTableButton.interactable = true;
                }).AddTo(this.gameObject);


            // PartnerLevel's value is used as a flag: the dump-table button is shown only for
            // partners and is re-enabled on each change.
            ManageObjectFacade.HeroModel.PartnerLevel.ObserveEveryValueChanged(v => v.Value).Subscribe(
                isPartner =>
                {
                    this._lobbyView.DumpTableButton.gameObject.SetActive(isPartner);
                    this._lobbyView.DumpTableButton.interactable = true;
                }).AddTo(this.gameObject);

            // Balance and remaining count both feed CheckPromotion, since the free-chip state
            // depends on both.
            ManageObjectFacade.HeroModel.TotalBalance.ObserveEveryValueChanged(v => v.Value)
                .Subscribe(_ => { this.CheckPromotion(); }).AddTo(this.gameObject);

            ManageObjectFacade.HeroModel.RemainPromotionCount.Subscribe(_ => { this.CheckPromotion(); })
                .AddTo(this.gameObject);

            // Only positive amounts pass the filter, and resetting to 0 inside means the next
            // emission comes only from a new grant.
            ManageObjectFacade.HeroModel.PromotionAmount.ObserveEveryValueChanged(v => v.Value).Where(amount => amount > 0)
                .Subscribe(_ =>
                {
                    // 프로모션 메시지가 Received 될때 프로모션 가격은 초기화
                    // 초기화를 해주지 않으면 모달이 연속으로 뜨거나, 상점 테이블 로딩 보상이 DumpTable 보상으로 둔갑되는 문제가 발생
                    ManageObjectFacade.HeroModel.PromotionAmount.Value = 0;

                    // Plays the chip pickup animation starting at the free-chip button.
                    TakeItemAnimaion.GetItem(PlatformItemType.Chips, this._lobbyView.FreeChipButton.transform.position);
                }).AddTo(this.gameObject);

            // My Table stays visible while at least one table is open.
            ManageObjectFacade.MultiTableManager.OpenedTableList.ObserveCountChanged()
                .Subscribe(cnt => { this._lobbyView.MyTableButton.gameObject.SetActive(cnt > 0); }).AddTo(this.gameObject);

            // Once the lobby is initialized, this requests the Main page; because preloading put
            // Main on the stack, the request moves to its index.
            ManageObjectFacade.LobbyViewModel.IsInitializedLobby.ObserveEveryValueChanged(v => v.Value)
                .Subscribe(isInitialized =>
                {
                    if (isInitialized)
                    {
                        MessageBroker.Default.Publish(new SubLobbyPageInfo(SubLobbyPage.Main));
                    }
                }).AddTo(this.gameObject);

            // Mirrors the hero level into the lobby view model.
            ManageObjectFacade.HeroModel.Level.ObserveEveryValueChanged(v => v.Value).Subscribe(level =>
            {
                ManageObjectFacade.LobbyViewModel.Level = level;
            });

            // In TwoacePc the lobby only reappears when the last table closes and is never hidden
            // here; other versions also hide the lobby as soon as any table is open.
            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                ManageObjectFacade.MultiTableManager.OpenedTableList.ObserveCountChanged().Subscribe(
                    openedCount =>
                    {
                        if (openedCount == 0)
                        {
                            this.gameObject.SetActive(true);
                        }
                    }).AddTo(this.gameObject);
            }
            else
            {
                ManageObjectFacade.MultiTableManager.OpenedTableList.ObserveCountChanged()
                    .Subscribe(openedCount => this.gameObject.SetActive(openedCount == 0))
                    .AddTo(this.gameObject);
            }

            // SubPage 
            MessageBroker.Default.Receive<SubLobbyPageInfo>().Subscribe(
                subPage =>
                {
                    // IndexOf returns the first matching position on the stack.
                    var pageIdx = this._activeSubPages.IndexOf(subPage.SubLobbyPage);
                    if (pageIdx == -1)
                    {
                        this.AddSubPage(subPage);
                    }
                    else
                    {
                        this.MovePage(pageIdx, subPage.Data);
                    }
                }).AddTo(this.gameObject);

            // 선물 알림
            ManageObjectFacade.LobbyViewModel.GiftBoxItems.ObserveCountChanged()
                .Subscribe(count => this._lobbyView.NotifyGiftObject.SetActive(count > 0)).AddTo(this.gameObject);

            // A page banner's choice (CurrentLobby): the shop opens as its popup, the other pages are the main page's tabs. The
            // choice goes back to Home, the banners' page, so the same banner is taken again.
            ManageObjectFacade.LobbyViewModel.CurrentLobby.Skip(1).Subscribe(lobby =>
            {
                // Any choice other than Tourney, Buddy or PrivateList, Home included, maps to the
                // Home tab. For example, Shop opens the shop popup and Buddy selects the Friend
                // tab.
                ManageObjectFacade.LobbyViewModel.CurrentLobby.Value = LobbyName.Home;
                if (lobby == LobbyName.Shop)
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Shop);
                else
                    MessageBroker.Default.Publish(lobby == LobbyName.Tourney ? SubPageMain.SubMainTab.Tourney : lobby == LobbyName.Buddy ? SubPageMain.SubMainTab.Friend
                        : lobby == LobbyName.PrivateList ? SubPageMain.SubMainTab.PrivateTable : SubPageMain.SubMainTab.Home);
            }).AddTo(this.gameObject);
        }

        /// <summary>
        /// View 이벤트 처리
        /// </summary>
        private void AddEventView()
        {
            this._lobbyView.MyTableButton.OnClickAsObservable().Subscribe(_ =>
            {
                ManageObjectFacade.MultiTableManager.ShowLastActedTable();
            }).AddTo(this.gameObject);

            this._lobbyView.BackButton.OnClickAsObservable().Subscribe(_ => { this.BackPage(); }).AddTo(this.gameObject);

            this._lobbyView.TopBarBalances.ChipAddButton.onClick.AsObservable().Subscribe(_ =>
            {
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Shop);
            }).AddTo(this.gameObject);

            this._lobbyView.MenuButton.OnClickAsObservable().Subscribe(_ => { LobbySceneManager.QuitApplicationAsk(); })
                .AddTo(this.gameObject);

            this._lobbyView.DumpTableButton.OnClickAsObservable().Subscribe(_ =>
            {
                // Uses the same 100-chip threshold as CheckPromotion; below it, the modal offers
                // the shop instead of creating a table.
                if (ManageObjectFacade.HeroModel.TotalBalance.Value < 100)
                {
                    SystemAlert.SetMessage("AlertLabel", "DumpTableNotCreate", ButtonType.All, (type, isTimeOut) =>
                    {
                        if (type == ButtonType.Ok)
                        {
                            ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Shop);
                        }
                    }).SetDialog(DialogType.Modal);

                    return;
                }

                // The button stays disabled until an opened-table count change or a PartnerLevel
                // change re-enables it.
                SocketClientProtocolSender.Instance.CreateDumpTable();
                this._lobbyView.DumpTableButton.interactable = false;
            }).AddTo(this.gameObject);

            this._lobbyView.FreeChipButton.onClick.AsObservable().Subscribe(
                _ =>
                {
                    // Greys and disables the button right after the request; CheckPromotion sets
                    // it again on the next balance or count change.
                    SocketClientProtocolSender.Instance.GetDailyBonus();
                    this._lobbyView.FreeChipImage.color = Color.gray;
                    this._lobbyView.FreeChipTxtImage.color = Color.gray;
                    this._lobbyView.FreeChipButton.interactable = false;
                }).AddTo(this.gameObject);

            this._lobbyView.RankButton.OnClickAsObservable().Subscribe(_ =>
            {
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Rank);
            }).AddTo(this.gameObject);

            this._lobbyView.GiftButton.OnClickAsObservable().Subscribe(_ =>
            {
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Gift);
            }).AddTo(this.gameObject);

            this._lobbyView.OptionButton.OnClickAsObservable().Subscribe(_ =>
            {
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Option);
            }).AddTo(this.gameObject);
        }
        #endregion


        private void CheckPromotion()
        {
            // The button is claimable only while the balance is under 100 and the count has not
            // dropped since the last check. For example, a previous count of 3 and a current count
            // of 2 gives false even at balance 50, while 2 and 2 at balance 50 gives true.
            var bCanGetPromotion = ManageObjectFacade.HeroModel.TotalBalance.Value < 100 &&
                                   !(this._prevRemainPromotionCount > ManageObjectFacade.HeroModel.RemainPromotionCount.Value);

            // With a count of 0 the button is hidden entirely.
            var bPromotionButtonEnable = ManageObjectFacade.HeroModel.RemainPromotionCount.Value > 0;

            this._lobbyView.FreeChipButton.gameObject.SetActive(bPromotionButtonEnable);
            this._lobbyView.FreeChipButton.interactable = bCanGetPromotion;
            this._lobbyView.FreeChipImage.color = bCanGetPromotion ? Color.white : Color.gray;
            this._lobbyView.FreeChipTxtImage.color = bCanGetPromotion ? Color.white : Color.gray;

            this._prevRemainPromotionCount = ManageObjectFacade.HeroModel.RemainPromotionCount.Value;
        }

        private void BackPage()
        {
            // One entry or fewer means the root page is showing and there is nothing to go back
            // to.
            if (this._activeSubPages.Count <= 1)
            {
                return;
            }

            // Count - 2 is the page just below the top of the stack.
            this.MovePage(this._activeSubPages.Count - 2);
        }

        /// <summary>
        /// Shows every stacked page with data, slides to the page at index page, then hides the
        /// other pages and pops everything above it.
        /// </summary>
        private void MovePage(int page,params object[] data)
        {
            // 진행 중인 트위닝이 있을 경우 종료
            TweenUtil.Stop(this._lobbyView.LobbyContents.gameObject, false);

            // 뷰 숨기기 전 데이터 설정 및 리프레쉬 진행
            foreach (var subPage in this._activeSubPages)
            {
                // Every stacked page receives the same data, so all of them are visible during the
                // slide.
                var prevPage = this._subPages[subPage];
                prevPage.Show(data);
            }

            // page must be a valid index into the stack.
            var nextPage = this._subPages[this._activeSubPages[page]];

            // The top content and the back button are mutually exclusive, chosen by whether the
            // target page needs the back button.
            this._lobbyView.TopContentGameObject.SetActive(!nextPage.NeedLobbyBackButton);
            this._lobbyView.BackButton.gameObject.SetActive(nextPage.NeedLobbyBackButton);

            // Moving to x = -980 * page brings column page to the origin; for example, page 2
            // slides to -1960 over 0.5 seconds.
            TweenUtil.MoveLocalToLocal(
                this._lobbyView.LobbyContents.gameObject
                , this._lobbyView.LobbyContents.localPosition
                , new Vector3(-980 * page, this._lobbyView.LobbyContents.localPosition.y)
                , 0.5f
                , 0
                , iTween.EaseType.easeOutExpo).SetCallback(
                    () =>
                    {
                        // After the slide, every page except the target is hidden.
                        foreach (var subPage in this._activeSubPages)
                        {
                            if (this._activeSubPages[page] == subPage)
                            {
                                continue;
                            }

                            var lobbyPage = this._subPages[subPage];
                            lobbyPage.Hide();
                        }

                        // Pops the pages above the target. For example, with 4 entries and page 1,
                        // removableCount is 2 and indices 2 and 3 are removed.
                        var targetPage = page + 1;
                        var removableCount = this._activeSubPages.Count - targetPage;
                        if (removableCount > 0)
                        {
                            this._activeSubPages.RemoveRange(page + 1, removableCount);
                        }
                    });
        }

        private void AddSubPage(SubLobbyPageInfo subLobbyPage)
        {
            // The new page goes into the next free column.
            var idx = this._activeSubPages.Count;

            var lobbyPage = this.GetLobbyPage(subLobbyPage.SubLobbyPage);
            // Re-places the page, because an earlier visit may have left it in a different column.
            lobbyPage.RectTransform.anchoredPosition = new Vector2(980 * idx, 0);
            this._activeSubPages.Add(subLobbyPage.SubLobbyPage);

            this.MovePage(idx, subLobbyPage.Data);
        }

        private void PreloadPages()
        {
            // Enum.GetValues returns the values sorted by their underlying value, which fixes each
            // page's column.
            var pageKeys = System.Enum.GetValues(typeof(SubLobbyPage));
            for (int i = 0; i < pageKeys.Length; i++)
            {
                var key = (SubLobbyPage)pageKeys.GetValue(i);
                var lobbyPage = this.GetLobbyPage(key);
                lobbyPage.RectTransform.anchoredPosition = new Vector2(980 * i, 0);
                this._activeSubPages.Add(key);
                // Preloaded pages are shown with no data.
                lobbyPage.Show();
            }
        }

        private PcLobbyBase GetLobbyPage(SubLobbyPage subLobbyPage)
        {
            if (!this._subPages.ContainsKey(subLobbyPage))
            {
                // The prefab path is built from the enum member's name; for example, Main loads
                // UI/Popup/Lobby/SubPageMain.
                var path = string.Format("UI/Popup/Lobby/SubPage{0}", subLobbyPage);
                var prefab = ResourcesLoadExtensions.Load(path) as GameObject;
                var obj = Object.Instantiate(prefab);
                var rtr = obj.GetComponent<RectTransform>();

                rtr.SetParent(this._lobbyView.LobbyContents);
                // Parenting keeps the world transform, so the scale is reset to one in local
                // space.
                rtr.localScale = Vector3.one;

                // The cache stores the prefab's PcLobbyBase component under its key.
                this._subPages.Add(subLobbyPage, obj.GetComponent<PcLobbyBase>());
            }

            return this._subPages[subLobbyPage];
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            // While the lobby is not yet initialized, showing this popup also opens the login
            // popup.
            if (!ManageObjectFacade.LobbyViewModel.IsInitializedLobby.Value)
            {
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Login);
            }
        }
    }
}
