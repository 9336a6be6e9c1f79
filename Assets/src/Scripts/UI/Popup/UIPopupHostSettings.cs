/*
 * Lets the host of a private table manage it from one popup with Users, Settings, Requests,
 * Invites and Ban list tabs. Initialize loads the shared table-setting prefab, hands it to a
 * mediator and wires all view buttons once for the life of the GameObject. Show must get the table
 * id, the table socket sender and the seated player view models, and then binds the table's
 * reactive state into a CompositeDisposable that Hide or the next Show releases. The four recycled
 * scroll lists fill rows through the *UpdateItem callbacks, reading the table model at each call.
 * Most host actions ask for confirmation in a Yes/No modal and send a request only on Yes. The
 * pause, resume and invite buttons are disabled on send and turned back on when the server's reply
 * changes state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels.PrivateTable;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Item;
using Assets.Scripts.UI.Popup.PrivateTable;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Weltador.Client.Protocol.Enum;
using Weltador.Common;
using Norsatix.Services.Protocol.Account;
using SA.Common.Models;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Assets.Scripts.UI.Popup
{
    /// <summary>
    /// プライベートテーブル作成・ゲスト設定管理ポップアップ
    /// </summary>
    public class UIPopupHostSettings : PopupSub
    {
        private PrivateTable.HostSettingsView _hostSettingsView;
        private PrivateTableSetting _tableSetting;
        private PrivateTableViewModel _privateTable;
        /// <summary>
        /// Ids of buddies ticked in the Invites list. The Invite button sends them all at once, and
        /// InviteReset clears them. Because it is a set, ticking the same row twice keeps one
        /// entry.
        /// </summary>
        private readonly HashSet<Guid> _inviteSelectIds = new HashSet<Guid>();
        /// <summary>
        /// Buddies that can be invited, as filtered by UpdateInviteMembers. It is null after Hide,
        /// and both InviteUpdateItem and the count subscription in Show treat null as an empty
        /// list.
        /// </summary>
        private readonly ReactiveProperty<BuddyInformation[]> _invitationBuddies = new ReactiveProperty<BuddyInformation[]>();
        /// <summary>
        /// Maps a member id to the recycled member row that shows that member, so a
        /// LastUpdatedMember push can refresh just that row. MemberUpdateItem keeps each row under
        /// only one key.
        /// </summary>
        private readonly Dictionary<Guid, UIItemPrivateMember> _memberToItemMap = new Dictionary<Guid, UIItemPrivateMember>();
        private SocketClientProtocolTableSender _sender;
        private readonly PrivateTableSettingMediator _settingMediator = new PrivateTableSettingMediator();
        /// <summary>
        /// Read only by OnMinusChips, to find the seat stack of a member who is playing.
        /// </summary>
        private List<TablePlayerViewModel> _playerViewModels;
        /// <summary>
        /// Holds the subscriptions made in Show. The button subscriptions from BindEventWithView
        /// are tied to gameObject instead and are not released here.
        /// </summary>
        private CompositeDisposable _disposable;

        /// <summary>
        /// 0 means a custom cover image, which OnApply uploads as PNG bytes. Any other value is a
        /// preset cover id. It is set from the table in Show and by SelectImage, and goes to the
        /// server only on Apply.
        /// </summary>
        private int _coverImageId;

        public UIPopupHostSettings()
        {}

        #region 共通処理
        /// <summary>
        /// シーンビルダー実行時に呼ばれる
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            _hostSettingsView = GetComponentInChildren<PrivateTable.HostSettingsView>();
            // The same PrivateTableSetting UI is instantiated under SettingsContent and switched
            // to the MotifySetting view type for editing an existing table.
            var privateTableSetting = LoadPrefab("UI/Popup/PrivateTable/PrivateTableSetting", _hostSettingsView.SettingsContent);
            _tableSetting = privateTableSetting.GetComponent<PrivateTableSetting>();
            _tableSetting.ViewType = PrivateTableSetting.PrivateTableSettingViewType.MotifySetting;
            // The mediator must hold TableSetting before Show calls OnShow or LoadCurrentSettings
            // drives its sliders.
            _settingMediator.TableSetting = _tableSetting;
            // Each scroll calls its callback with a row index and the recycled row GameObject
            // whenever a row needs to be filled.
            _hostSettingsView.MemberScroll.UpdateItem = MemberUpdateItem;
            _hostSettingsView.RequestsScroll.UpdateItem = RequestUpdateItem;
            _hostSettingsView.InvitesScroll.UpdateItem = InviteUpdateItem;
            _hostSettingsView.BanlistScroll.UpdateItem = BanListUpdateItem;
            // Runs last, because it subscribes to buttons on _tableSetting, which is set above.
            BindEventWithView();
        }

        /// <summary>
        /// ビューにイベントをバインドする
        /// </summary>
        private void BindEventWithView()
        {
            // 閉じるボタン
            _hostSettingsView.CloseButton.onClick.AsObservable().Subscribe(_ => { Hide(); }).AddTo(gameObject);

            // Users toggle
            _hostSettingsView.UsersToggle.onValueChanged.AsObservable().Subscribe(isOn => 
            {
                _hostSettingsView.UsersPanel.SetActive(isOn);
                // Any change of the Users toggle hides the floating More menu, so it does not stay
                // over another tab or over a row that has been reused.
                _hostSettingsView.MoreButtons.gameObject.SetActive(false);
            }).AddTo(gameObject);

            // Settings toggle
            _hostSettingsView.SettingsToggle.onValueChanged.AsObservable().Subscribe(active =>
            {
                _hostSettingsView.SettingsPanel.SetActive(active);
                if (!active)
                {
                    return;
                }
                // Sliders are reset first, and LoadCurrentSettings applies the table's values a
                // frame later, so edits left over from an earlier visit do not remain.
                _settingMediator.ResetAllSliders();
                LoadCurrentSettings();
            }).AddTo(gameObject);

            // Requests toggle
            _hostSettingsView.RequestsToggle.onValueChanged.AsObservable().Subscribe(
                _hostSettingsView.RequestsPanel.SetActive).AddTo(gameObject);

            // Invites toggle
            _hostSettingsView.InvitesToggle.onValueChanged.AsObservable().Subscribe(isOn =>
            {
                _hostSettingsView.InvitesPanel.SetActive(isOn);
                // The invite selection is cleared each time this tab's toggle changes, both on and
                // off.
                InviteReset();
            }).AddTo(gameObject);

            // Ban list toggle
            _hostSettingsView.BanlistToggle.onValueChanged.AsObservable().Subscribe(
                _hostSettingsView.BanListPanel.SetActive).AddTo(gameObject);
            
            // Invoke calls the Users handler directly, so the Users panel is active and the More
            // menu hidden from the start.
            _hostSettingsView.UsersToggle.onValueChanged.Invoke(true);

            // Invite button
            _hostSettingsView.InviteButton.onClick.AsObservable().Subscribe(_ =>
            {
                // With nothing ticked, an alert is shown and no request is sent.
                if (_inviteSelectIds.Count > 0)
                {
                    _hostSettingsView.InviteButton.enabled = false;
                    // The set is copied to a list. The button stays disabled until InviteReset
                    // runs for the InviteTableMember message.
                    _sender.InviteTableMember(string.Empty, _privateTable.Id, _inviteSelectIds.ToList(), ManageObjectFacade.HeroModel.UserId);
                }
                else
                {
                    SystemAlert.SetMessage("TitleInvite", "SelectPersonInvite", ButtonType.Ok).SetDialog(DialogType.Modal);
                }
            }).AddTo(gameObject);

            // Pause botton
            _hostSettingsView.PauseButton.onClick.AsObservable().Subscribe(_ =>
            {
                // With no pause pending, the host is asked to confirm a pause. While a pause is
                // pending (IsPausedWait), the same button sends Resume to cancel it, which matches
                // the PauseCancel label shown by the IsPausedWait subscription.
                if (!_privateTable.IsPausedWait.Value)
                {
                    SystemAlert.SetMessage("AlertLabel", "AskTablePause", ButtonType.All, new [] { "ButtonNo", "ButtonYes" },
                        (type, isTimeOut) =>
                        {
                            if (type.Equals(ButtonType.Ok))
                            {
                                // The button is disabled only after Yes. The IsPaused and
                                // IsPausedWait subscriptions in Show enable it again when either
                                // value changes.
                                _hostSettingsView.PauseButton.enabled = false;
                                _sender.PausePrivateTable(_privateTable.Id, ManageObjectFacade.HeroModel.UserId);
                            }
                        }).SetDialog(DialogType.Modal);
                }
                else
                {
                    _hostSettingsView.PauseButton.enabled = false;
                    _sender.ResumePrivateTable(_privateTable.Id, ManageObjectFacade.HeroModel.UserId);
                }
            }).AddTo(gameObject);

            // Resume button
            _hostSettingsView.ResumeButton.onClick.AsObservable().Subscribe(_ =>
            {
                _hostSettingsView.ResumeButton.enabled = false;
                _sender.ResumePrivateTable(_privateTable.Id, ManageObjectFacade.HeroModel.UserId);
            }).AddTo(gameObject);

            // More menu
            _hostSettingsView.MoreButtons.BuyinResetButton.onClick.AsObservable().Subscribe(_ => OnBuyinReset(_hostSettingsView.MoreButtons.UserId)).AddTo(gameObject);
            _hostSettingsView.MoreButtons.MemberLeaveSeatButton.onClick.AsObservable().Subscribe(_ => OnLeaveSeat(_hostSettingsView.MoreButtons.UserId)).AddTo(gameObject);
            _hostSettingsView.MoreButtons.MemberIgnoreButton.onClick.AsObservable().Subscribe(_ => OnBan(_hostSettingsView.MoreButtons.UserId)).AddTo(gameObject);
            _hostSettingsView.MoreButtons.gameObject.SetActive(false);

            // メンバー一覧スクロール作成後のイベント登録
            _hostSettingsView.MemberScroll.IsCreated.ObserveEveryValueChanged(v => v.Value).Where(x => x).Take(1).Subscribe(notUsed =>
            {
                // Rows are built once (Take(1) on the first true IsCreated) and reused for many
                // members. Each handler reads item.UserId when clicked, so it acts on the member
                // the row shows at that moment.
                for (var i = 0; i < _hostSettingsView.MemberScroll.AutoCreateCount; i++)
                {
                    var item = _hostSettingsView.MemberScroll.GetContext<UIItemPrivateMember>(i);

                    item.PlusButton.OnClickAsObservable().Subscribe(_ => OnPlusChips(item.UserId)).AddTo(gameObject);

                    item.MinusButton.OnClickAsObservable().Subscribe(_ => OnMinusChips(item.UserId)).AddTo(gameObject);

                    item.MoreButton.OnClickAsObservable().Subscribe(_ => OnMore(item)).AddTo(gameObject);

                    item.AvatarButton.OnClickAsObservable().Subscribe(_ => OnUserProfile(item)).AddTo(gameObject);
                }
            }).AddTo(gameObject);

            // 参加リクエスト一覧スクロール作成後のイベント登録
            _hostSettingsView.RequestsScroll.IsCreated.ObserveEveryValueChanged(v => v.Value).Where(x => x).Take(1).Subscribe(x =>
            {
                for (var i = 0; i < _hostSettingsView.RequestsScroll.AutoCreateCount; i++)
                {
                    var item = _hostSettingsView.RequestsScroll.GetContext<UIItemRequest>(i);

                    item.AcceptButton.onClick.AsObservable().Subscribe(_ => OnAccept(item)).AddTo(gameObject);

                    item.DenyButton.onClick.AsObservable().Subscribe(_ => OnDeny(item)).AddTo(gameObject);
                }
            }).AddTo(gameObject);

            // 招待一覧スクロール作成後のイベント登録
            _hostSettingsView.InvitesScroll.IsCreated.ObserveEveryValueChanged(v => v.Value).Where(x => x).Take(1).Subscribe(_ =>
            {
                for (var i = 0; i < _hostSettingsView.InvitesScroll.AutoCreateCount; i++)
                {
                    var item = _hostSettingsView.InvitesScroll.GetContext<UIItemInviteMember>(i);

                    // The toggle keeps the selection set in step with the row. InviteUpdateItem
                    // and InviteReset set isOn from code, which also runs this handler, and that
                    // only repeats an add or remove the set already reflects.
                    item.InviteToggle.onValueChanged.AsObservable().Subscribe(isOn =>
                    {
                        if (isOn)
                        {
                            _inviteSelectIds.Add(item.UserId);
                        }
                        else
                        {
                            _inviteSelectIds.Remove(item.UserId);
                        }
                    }).AddTo(gameObject);
                }
            }).AddTo(gameObject);
            
            // 設定適用ボタン
            _tableSetting.ApplyButton.onClick.AsObservable().Subscribe(_ => OnApply()).AddTo(gameObject);

            // テーブル終了ボタン
            _tableSetting.CloseAndCreateButton.onClick.AsObservable().Subscribe(_ => OnCloseTable()).AddTo(gameObject);

            // カバー画像選択ボタン
            _tableSetting.CameraButton.onClick.AsObservable().Subscribe(_ =>
            {
                // Opens the cover image picker with the cover atlas and the current id. The choice
                // comes back through SelectImage.
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.CustomImageSelect, ResourceManager.LoadSpriteAtlas(AtlasName.PrivateTableCover), (Action<int, Sprite>)SelectImage, _coverImageId);
            }).AddTo(gameObject);
        }
        #endregion

        #region カスタムメソッド

        /// <summary>
        /// Resources以下の指定パスからプレファブを作る
        /// </summary>
        /// <param name="path"></param>
        /// <param name="parent"></param>
        private GameObject LoadPrefab(string path, Transform parent)
        {
            // Instantiates the prefab and parents it under the target. It then resets the scale
            // and zeroes both rect offsets, so the copy fills its parent's anchors.
            var prefab = ResourcesLoadExtensions.Load<GameObject>(path);
            var go = Instantiate(prefab);
            go.transform.SetParent(parent);
            go.transform.localScale = Vector3.one;
            var rect = go.GetComponent<RectTransform>();
            rect.offsetMin = rect.offsetMax = Vector2.zero;
            return go;
        }

        /// <summary>
        /// 現在のテーブル設定値でスライダー等の表示を初期化する
        /// </summary>
        private void LoadCurrentSettings()
        {
            // スライダーに値設定
            Observable.NextFrame().Subscribe(_ =>
            {
                // Deferred one frame with NextFrame, so it runs after ResetAllSliders and OnShow
                // from the same frame. The subscription is tied to gameObject, so Hide does not
                // cancel it.
                _settingMediator.SetTitleText(_privateTable.Name);
                _settingMediator.SetTopicText(_privateTable.Topic);
                _settingMediator.SelectBlindSliderValue(_privateTable.Stake.SmallBlind, _privateTable.Stake.BigBlind);
                _settingMediator.SelectAdvancedBuyInSliderValue(_privateTable.Stake.BigBlind, _privateTable.Stake.MinBuyIn, _privateTable.Stake.MaxBuyIn);
                _settingMediator.SelectFeeSliderValue(_privateTable.Stake.BigBlind, _privateTable.Stake.Fee);
                _settingMediator.SelectMaxPlayerSliderValue(_privateTable.MaxPlayer);
                _settingMediator.SelectTimeBettingSliderValue(_privateTable.TimeBetting);
                // A cover id of 0 means a custom image. With no URL, preset cover 1 is shown. A
                // cached texture is used if present, and otherwise a download sets the sprite when
                // it finishes.
                if (_privateTable.CoverImageId == 0)
                {
                    if (_privateTable.CustomCoverImageUrl == null)
                    {
                        _tableSetting.CustomImage.sprite = ManageObjectFacade.SpritePool.GetCoverImageSprite(1);
                    }
                    else if (WWWTextureLoader.LocalCache.ContainsKey(_privateTable.CustomCoverImageUrl))
                    {
                        _tableSetting.CustomImage.sprite = WWWTextureLoader.LocalCache[_privateTable.CustomCoverImageUrl].ToSprite();
                    }
                    else
                    {
                        var textureLoader = WWWTextureLoader.Create();
                        textureLoader.OnLoad += texture =>
                        {
                            _tableSetting.CustomImage.sprite = texture.ToSprite();
                        };
                        textureLoader.LoadTexture(_privateTable.CustomCoverImageUrl);
                    }
                }
                else
                {
                    _tableSetting.CustomImage.sprite = ManageObjectFacade.SpritePool.GetCoverImageSprite(_privateTable.CoverImageId);
                }

                // 認証イベントスイッチ
                _settingMediator.TableSetting.ApprovalToggle.isOn = !_privateTable.IsAutoRegister;
                _settingMediator.TableSetting.LevelType = PrivateTableSetting.PrivateTableSettingLevelType.Normal;
                _settingMediator.TableSetting.SetLayout(false);
            }).AddTo(gameObject);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            // With fewer than three arguments the popup is shown but no table state is bound.
            if (data.Length < 3)
            {
                return;
            }
            var privateTableId = (Guid) data[0];
            _privateTable = ManageObjectFacade.PrivateTableManager.GetPrivateTable(privateTableId, false);
            _sender = data[1] as SocketClientProtocolTableSender;
            _playerViewModels = data[2] as List<TablePlayerViewModel>;

            // If the table is not found, or the sender or player list has the wrong type, Show
            // returns before any subscription is made.
            if (_privateTable == null || _sender == null || _playerViewModels == null)
            {
                return;
            }
            // Subscriptions from an earlier Show are released first, so showing twice without Hide
            // does not bind everything twice.
            Dispose();
            _disposable = new CompositeDisposable();

            _settingMediator.OnShow();

            // ObserveEveryValueChanged checks the value each frame and emits the current value
            // first, so the badge and list counts are set at once and then follow changes.
            _privateTable.JoinedCount.ObserveEveryValueChanged(v => v.Value).Subscribe(UpdateJoinMemberCounter)
                .AddTo(_disposable);
            _privateTable.JoiningMembers.ObserveEveryValueChanged(v => v.Value).Subscribe(members =>
            {
                // Only the row count is set here. RequestUpdateItem reads JoiningMembers.Value by
                // index when each row is filled.
                _hostSettingsView.RequestsScroll.SetCount(members.Length);
            }).AddTo(_disposable);
            _privateTable.RegisteredMembers.ObserveEveryValueChanged(v => v.Value).Subscribe(members =>
            {
                _hostSettingsView.MemberScroll.SetCount(members.Length);
            }).AddTo(_disposable);

            // ObserveCountChanged(true) emits the current count at once. ThrottleFrame(5) merges a
            // burst of member changes into one refilter of the invite list.
            _privateTable.PrivateTableMembers.ObserveCountChanged(true).ThrottleFrame(5)
                .Subscribe(_ => UpdateInviteMembers()).AddTo(_disposable);
            ManageObjectFacade.BuddyManager.SubscribedBuddyList.ObserveEveryValueChanged(v => v.Value)
                .Subscribe(_ => UpdateInviteMembers()).AddTo(_disposable);
            _invitationBuddies.ObserveEveryValueChanged(v => v.Value).Subscribe(buddies =>
            {
                // A null buddy array, such as the one Hide leaves, counts as 0 rows.
                var count = buddies == null ? 0 : buddies.Length;
                _hostSettingsView.InvitesScroll.SetCount(count);
            }).AddTo(_disposable);

            // Both buttons are enabled again on any change, so whichever one was disabled on send
            // can be clicked. Only the one that fits the current state is active: Pause while
            // running, Resume while paused.
            _privateTable.IsPaused.ObserveEveryValueChanged(v => v.Value).Subscribe(isPaused =>
            {
                _hostSettingsView.PauseButton.enabled = true;
                _hostSettingsView.ResumeButton.enabled = true;
                _hostSettingsView.PauseButton.gameObject.SetActive(!isPaused);
                _hostSettingsView.ResumeButton.gameObject.SetActive(isPaused);
            }).AddTo(_disposable);

            _privateTable.IsPausedWait.ObserveEveryValueChanged(v => v.Value).Subscribe(isWait =>
            {
                _hostSettingsView.PauseButton.enabled = true;
                _hostSettingsView.ResumeButton.enabled = true;
                // A pending pause swaps the Pause label for PauseCancel, and the Pause button's
                // handler then sends Resume.
                if (isWait)
                {
                    _hostSettingsView.Pause.SetActive(false);
                    _hostSettingsView.PauseCancel.SetActive(true);
                }
                else
                {
                    _hostSettingsView.Pause.SetActive(true);
                    _hostSettingsView.PauseCancel.SetActive(false);
                }
            }).AddTo(_disposable);

            // A ban changes both the ban list and who may be invited, so the invite list is
            // filtered again as well.
            _privateTable.BannedMembers.ObserveCountChanged(true).ThrottleFrame(5).Subscribe(count =>
            {
                _hostSettingsView.BanlistScroll.SetCount(count);
                UpdateInviteMembers();
            }).AddTo(_disposable);

            // Only a member whose row is currently mapped is refreshed. Members not shown on a row
            // are filled in when the scroll reaches them.
            _privateTable.LastUpdatedMember.Subscribe(privateMember =>
            {
                UIItemPrivateMember temp;
                if (_memberToItemMap.TryGetValue(privateMember.Id, out temp))
                {
                    MemberUpdateItem(temp, privateMember);
                }
            }).AddTo(_disposable);

            // The InviteTableMember table message clears the selection and enables the invite
            // button again after a send.
            MessageBroker.Default.Receive<WeltadorClientTableEnum>()
                .Where(weltadorClientTableEnum => weltadorClientTableEnum == WeltadorClientTableEnum.InviteTableMember)
                .Subscribe(_ => InviteReset()).AddTo(_disposable);

            UpdateInviteMembers();
            InviteReset();

            // The table's cover id is copied here. Picking a new image changes only this copy
            // until Apply.
            _coverImageId = _privateTable.CoverImageId;
            LoadCurrentSettings();
        }

        private void SelectImage(int selectIndex, Sprite sprite)
        {
            _tableSetting.CustomImage.sprite = sprite;
            // The index from the picker becomes the cover id that OnApply sends.
            _coverImageId = selectIndex;
        }

        public override void Hide()
        {
            // The map is cleared because rows are rebound on the next Show. The buddy array is
            // cleared after the subscriptions are released, and Show filters it again.
            _settingMediator.OnHide();
            Dispose();
            _memberToItemMap.Clear();
            _invitationBuddies.Value = null;
            base.Hide();
        }

        private void Dispose()
        {
            // The field is set to null after disposal, so calling this again does nothing.
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
        }

        /// <summary>
        /// 結合待ちメンバー数表示
        /// </summary>
        /// <param name="count"></param>
        private void UpdateJoinMemberCounter(int count)
        {
            // The badge is hidden when no one is waiting. The text is updated either way.
            _hostSettingsView.RequestCountObject.SetActive(count > 0);
            _hostSettingsView.RequestCountText.text = count.ToString();
        }

        /// <summary>
        /// create invite players
        /// </summary>
        private void UpdateInviteMembers()
        {
            // Keeps subscribed buddies who are neither table members nor banned. For example,
            // buddies A, B and C, with A a member and C banned, leave only B.
            _invitationBuddies.Value = ManageObjectFacade.BuddyManager.SubscribedBuddyList.Value.Where(
                information => !_privateTable.PrivateTableMembers.Any(model => model.Id.Equals(information.UserId)) &&
                    !_privateTable.BannedMembers.Any(model => model.Id.Equals(information.UserId))).ToArray();
        }

        public void InviteReset()
        {
            // The selection is cleared and the invite button re-enabled here. This runs on Show,
            // on switching the Invites tab, and when an InviteTableMember table message
            // arrives. It is the only place the button disabled on sending is turned back on.
            _inviteSelectIds.Clear();
            _hostSettingsView.InviteButton.enabled = true;
            if (!_hostSettingsView.InvitesScroll.IsCreated.Value)
            {
                return;
            }
            for (var i = 0; i < _hostSettingsView.InvitesScroll.AutoCreateCount; i++)
            {
                var item = _hostSettingsView.InvitesScroll.GetContext<UIItemInviteMember>(i);
                item.InviteToggle.isOn = false;
            }
        }

        private void MemberUpdateItem(int index, GameObject go)
        {
            // The index points into RegisteredMembers, whose length sets MemberScroll's count in
            // Show.
            var member = _privateTable.RegisteredMembers.Value[index];
            var item = go.GetComponent<UIItemPrivateMember>();
            MemberUpdateItem(item, member);
        }

        private void MemberUpdateItem(UIItemPrivateMember item, PrivateMemberViewModel member)
        {
            item.UserId = member.Id;
            item.AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(member.AvatarId);
            item.UserNameText.text = member.NickName;
            item.MemberChipText.text = StringTableHelper.VirtualCurrencyFormatString(member.TotalBalance, CurrencyFormat.Contraction);
            // Net result is balance minus chips given. For example, 1200 - 1000 = 200 shows the
            // profit colour, 0 the same colour, and a negative value the loss colour.
            var nettoProfic = member.TotalBalance - member.TotalGivenChips;

            item.MemberChipText.color = nettoProfic == 0 ? item.SameColor : nettoProfic > 0 ? item.ProfitColor : item.LossColor;
            item.BuyinChipText.text = StringTableHelper.VirtualCurrencyFormatString(member.TotalGivenChips, CurrencyFormat.Contraction);

            item.MoreButton.gameObject.SetActive(true);
            // テーブルオーナー
            item.IsOwnerGameObject.SetActive(member.IsLocal);
            item.IsPlayingGameObject.SetActive(member.IsPlaying);

            // A reused row may still be mapped under its previous member. If row R showed A and
            // now shows B, A's key is removed and B maps to R, so updates for A no longer repaint
            // R.
            if (_memberToItemMap.ContainsValue(item))
            {
                _memberToItemMap.Remove(_memberToItemMap.First(pair => pair.Value.Equals(item)).Key);
            }

            _memberToItemMap[member.Id] = item;
        }

        private void InviteUpdateItem(int index, GameObject go)
        {
            // The row count can trail a new buddy array, so a null array or an index past its end
            // leaves the row as it is.
            if (_invitationBuddies.Value == null || index >= _invitationBuddies.Value.Length)
            {
                return;
            }
            var buddy = _invitationBuddies.Value[index];
            var item = go.GetComponent<UIItemInviteMember>();
            item.UserId = buddy.UserId;
            item.AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(buddy.AvatarId);
            item.UserNameText.text = buddy.NickName;
            item.InviteToggle.isOn = _inviteSelectIds.Contains(buddy.UserId);
        }

        private void BanListUpdateItem(int index, GameObject go)
        {
            // The banned entry goes to the row's SetData together with the table id and sender.
            var banMember = _privateTable.BannedMembers[index];
            var item = go.GetComponent<UIItemBanMember>();
            item.SetData(banMember, _privateTable.Id, _sender);
        }

        private void RequestUpdateItem(int index, GameObject go)
        {
            var member = _privateTable.JoiningMembers.Value[index];
            var item = go.GetComponent<UIItemRequest>();
            // The id is stored on the row so OnAccept and OnDeny can look the requester up at
            // click time.
            item.UserId = member.Id;
            UpdateUIItemRequest(item, member);
        }

        private void OnPlusChips(Guid userId)
        {
            // Only members in the Registered state are accepted. If the member is no longer
            // registered, the click does nothing.
            var member = _privateTable.GetPrivateMember(userId, TableMemberState.Registered);
            if (member == null)
            {
                return;
            }
            // チップ増額ポップアップ表示
            ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.MemberChipsPlus, _sender, _privateTable, member);
        }

        private void OnMinusChips(Guid userId)
        {
            var member = _privateTable.GetPrivateMember(userId, TableMemberState.Registered);
            if (member == null)
            {
                return;
            }
            string text;
            object[] args;
            // For a member who is playing, the message shows the seat stack and the member chips.
            // If no seated player matches, nothing is asked. Otherwise the message shows the name
            // and all member chips.
            if (member.IsPlaying)
            {
                var player = _playerViewModels.Find(x => x.UserId.Value == member.Id);
                if (player == null)
                {
                    return;
                }
                text = "AskPrivateTableRemoveChipWithoutPlaying";
                args = new object[] { StringTableHelper.VirtualCurrencyFormatString(player.Stack.Value, CurrencyFormat.Contraction),
                                      StringTableHelper.VirtualCurrencyFormatString(member.MemberChips, CurrencyFormat.Contraction),
                                      member.NickName};
            }
            else
            {
                text = "AskPrivateTableRemoveChipAll";
                args = new object[] { member.NickName,
                                      StringTableHelper.VirtualCurrencyFormatString(member.MemberChips, CurrencyFormat.Contraction) };              
            }
            SystemAlert.SetMessage("AlertLabel", text, args, ButtonType.All, new [] { "ButtonNo", "ButtonYes" }, (type, isTimeOut) =>
            {
                if (type == ButtonType.Ok)
                {
                    // The amount requested is member.MemberChips as read when Yes is pressed.
                    _sender.RemoveMemberChips(member.MemberChips, _privateTable.Id, member.Id, ManageObjectFacade.HeroModel.UserId);
                }
            }).SetDialog(DialogType.Modal);
        }

        private void OnUserProfile(UIItemPrivateMember item)
        {
            // The host's own avatar opens their own Profile. Other users use buddy info if it
            // exists, or else info built from the registered member. If neither exists, nothing
            // opens.
            if (item.UserId.Equals(ManageObjectFacade.HeroModel.UserId))
            {
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Profile);
            }
            else
            {
                var state = ManageObjectFacade.BuddyManager.GetBuddyInformation(item.UserId);
                if (state == null)
                {
                    var member = _privateTable.GetPrivateMember(item.UserId, TableMemberState.Registered);
                    if (member == null)
                    {
                        return;
                    }
                    state = member.GetBuddyInformation();
                }
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.OtherProfile, state);
            }
        }

        private void OnMore(UIItemPrivateMember item)
        {
            // その場にポップアップを表示させる
            _hostSettingsView.MoreButtons.gameObject.SetActive(true);
            // The menu is moved to the world position of the clicked row's More button.
            _hostSettingsView.MoreButtons.transform.position = item.MoreButton.transform.position;

            // オーナーはBAN不可
            _hostSettingsView.MoreButtons.MemberIgnoreButton.gameObject.SetActive(item.UserId != _privateTable.OwnerId);

            _hostSettingsView.MoreButtons.UserId = item.UserId;
            var member = _privateTable.GetPrivateMember(item.UserId, TableMemberState.Registered);
            // Leave seat is offered only for a registered member who is playing.
            _hostSettingsView.MoreButtons.MemberLeaveSeatButton.gameObject.SetActive(member != null && member.IsPlaying);
        }

        private void OnBuyinReset(Guid userId)
        {
            var member = _privateTable.GetPrivateMember(userId, TableMemberState.Registered);
            if (member == null)
            {
                return;
            }
            SystemAlert.SetMessage("AlertLabel", "AskPrivateTableBuyinReset", new object[] {member.NickName}, ButtonType.All,
                new [] { "ButtonNo", "ButtonYes" }, (type, isTimeOut) =>
            {
                if (type == ButtonType.Ok)
                {
                    // The request names the table, the acting host and the target member.
                    _sender.ClearMemberChipsHistory(_privateTable.Id, ManageObjectFacade.HeroModel.UserId, userId);
                }
            }).SetDialog(DialogType.Modal);
        }

        private void OnLeaveSeat(Guid userId)
        {
            var member = _privateTable.GetPrivateMember(userId, TableMemberState.Registered);
            if (member == null)
            {
                return;
            }
            SystemAlert.SetMessage("AlertLabel", "AskPrivateMemberLeaveSeat", new object[] { member.NickName }, ButtonType.All, new [] { "ButtonNo", "ButtonYes" },
                (type, isTimeOut) =>
                {
                    if (type == ButtonType.Ok)
                    {
                        _sender.LeaveSeatPrivateMember(_privateTable.Id, ManageObjectFacade.HeroModel.UserId, userId);
                    }
                }).SetDialog(DialogType.Modal);
        }

        private void OnBan(Guid userId)
        {
            var member = _privateTable.GetPrivateMember(userId, TableMemberState.Registered);
            if (member == null)
            {
                return;
            }
            SystemAlert.SetMessage("AlertLabel", "AskPrivateTableBanPlayer", new object[] { member.NickName }, ButtonType.All, new [] { "ButtonNo", "ButtonYes" },
                (type, isTimeOut) =>
                {
                    if (type == ButtonType.Ok)
                    {
                        var userList = new List<Guid> { member.Id };
                        // BanTableUser takes a list, and here it holds only this member.
                        _sender.BanTableUser(_privateTable.Id, ManageObjectFacade.HeroModel.UserId, userList);
                    }
                }).SetDialog(DialogType.Modal);
        }

        private void UpdateUIItemRequest(UIItemRequest item, PrivateMemberViewModel member)
        {
            item.AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(member.AvatarId);
            item.UserNameText.text = member.NickName;
            item.MessageText.text = member.JoinMessage;
        }

        private void OnAccept(UIItemRequest item)
        {
            // Join requests are looked up in the Joined state. A request that was already handled
            // finds no member and does nothing.
            var member = _privateTable.GetPrivateMember(item.UserId, TableMemberState.Joined);
            if (member == null)
            {
                return;
            }
            SystemAlert.SetMessage("AlertLabel", "AskPrivateTableAcceptTntoTable", new object[] { member.NickName }, ButtonType.All, new [] { "ButtonNo", "ButtonYes" },
                (type, isTimeOut) =>
                {
                    if (type == ButtonType.Ok)
                    {
                        _sender.DecideJoinTableMember(true,  _privateTable.Id, member.Id, ManageObjectFacade.HeroModel.UserId);
                    }
                }).SetDialog(DialogType.Modal);
        }

        private void OnDeny(UIItemRequest item)
        {
            var member = _privateTable.GetPrivateMember(item.UserId, TableMemberState.Joined);
            if (member == null)
            {
                return;
            }
            SystemAlert.SetMessage("AlertLabel", "AskPrivateTableDenyRequest", new object[] { member.NickName }, ButtonType.All, new [] { "ButtonNo", "ButtonYes" },
                (type, isTimeOut) =>
                {
                    if (type == ButtonType.Ok)
                    {
                        // DecideJoinTableMember is shared with OnAccept, and false rejects the
                        // request.
                        _sender.DecideJoinTableMember(false, _privateTable.Id, member.Id, ManageObjectFacade.HeroModel.UserId);
                    }
                }).SetDialog(DialogType.Modal);
        }

        private void OnApply()
        {
            // Only the topic text is checked for bad words. A match shows an alert and sends
            // nothing.
            if (BadWordTableHelper.CheckBadWord(_settingMediator.GetTopicText()))
            {
                SystemAlert.SetMessage("AlertLabel", "BadWordDescription", ButtonType.Ok).SetDialog(DialogType.Modal);
                return;
            }
            
            byte[] texureData = null;

            if (_coverImageId == 0)
            {
                // For a custom cover, the sprite's texture is resized to 200x200 and encoded as
                // PNG. The temporary texture is destroyed after encoding. For a preset cover no
                // bytes are sent.
                var convertTex = _tableSetting.CustomImage.sprite.texture.ResizeTexture(200, 200);
                texureData = convertTex.EncodeToPNG();
                Destroy(convertTex);
            }
            
            var topic = _settingMediator.GetTopicText();
            var isAutoRegister = !_settingMediator.GetApproval();
            // The popup hides right after sending and does not wait for a reply.
            _sender.ChangePrivateTableSettings(_privateTable.Id, ManageObjectFacade.HeroModel.UserId, _coverImageId, texureData, topic, isAutoRegister);

            Hide();
        }

        private void OnCloseTable()
        {
            SystemAlert.SetMessage("AlertLabel", "AskPrivateTableClose", ButtonType.All, new[] { "ButtonNo", "ButtonYes" },
                (type, isTimeOut) =>
                {
                    if (type == ButtonType.Ok)
                    {
                        // The close request goes through the shared SocketClientProtocolSender
                        // instance, not the table sender passed to Show.
                        SocketClientProtocolSender.Instance.ClosePrivateTable(_privateTable.Id);
                        Hide();
                    }
                }).SetDialog(DialogType.Modal);
        }

        #endregion
    }
}
