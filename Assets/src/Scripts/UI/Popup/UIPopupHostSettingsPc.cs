/*
 * Runs the host's settings popup for a private table, with tabs for members, join requests,
 * invites, the ban list and the table settings form. Initialize loads the settings form, sets how
 * each scroll list fills its rows, and binds every button and toggle once for the life of the
 * GameObject. Show reads the table, the table sender and the seated player models from its
 * arguments, then subscribes to the table's reactive state so that lists, counters and pause
 * buttons follow the server. Those subscriptions live in _disposable and end on Hide. Most host
 * actions ask for confirmation first, then call _sender with the table id and the local hero's
 * user id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameDataModels.PrivateTable;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Item;
using Assets.Scripts.UI.Popup.PrivateTable;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Norsatix.Services.Protocol.Account;
using Weltador.Client.Protocol.Enum;
using Weltador.Common;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.UI.Popup
{
    /// <summary>
    /// Overrides the PopupSub lifecycle: Initialize must run before Show, because Show and every
    /// handler use the views that Initialize resolves.
    /// </summary>
    public class UIPopupHostSettingsPc : PopupSub
    {
        /// <summary>
        /// Found with GetComponentInChildren in Initialize; every handler assumes it exists.
        /// </summary>
        private HostSettingsView _hostSettingsView;
        /// <summary>
        /// The settings form instantiated from the prefab and switched to the ModifySetting view
        /// type.
        /// </summary>
        private PrivateTableSettingPc _tableSetting;

        /// <summary>
        /// Set in Show from the table id in data[0]; the handlers dereference it without a null
        /// check, so they rely on a successful Show.
        /// </summary>
        private PrivateTableViewModel _privateTable;
        /// <summary>
        /// User ids of the buddies whose invite toggle is on. As a set, repeated toggle events for
        /// one id cannot duplicate it; InviteReset clears it and the invite button sends it.
        /// </summary>
        private readonly HashSet<Guid> _inviteSelectIds = new HashSet<Guid>();
        /// <summary>
        /// Maps a member id to the pooled row that shows that member, so LastUpdatedMember can
        /// redraw just that row. MemberUpdateItem keeps each row under at most one id, and Hide
        /// clears the map.
        /// </summary>
        private readonly Dictionary<Guid, UIItemPrivateMember> _memberToItemMap = new Dictionary<Guid, UIItemPrivateMember>();
        /// <summary>
        /// Buddies who can be invited: subscribed buddies that are neither table members nor
        /// banned. Hide sets it to null, and the subscriber treats null as zero rows.
        /// </summary>
        private readonly ReactiveProperty<BuddyInformation[]> _invitationBuddies = new ReactiveProperty<BuddyInformation[]>();
        /// <summary>
        /// The table protocol sender passed in data[1]; it sends nearly every host request here.
        /// </summary>
        private SocketClientProtocolTableSender _sender;
        /// <summary>
        /// Seated player models from data[2]; OnMinusChips reads a playing member's current stack
        /// from them.
        /// </summary>
        private List<TablePlayerViewModel> _playerViewModels;

        /// <summary>
        /// Holds only the subscriptions made in Show. They are disposed on the next Show or on
        /// Hide, unlike the AddTo(gameObject) bindings, which last as long as the GameObject.
        /// </summary>
        private CompositeDisposable _disposable;

        /// <summary>
        /// -1 until Show copies the table's CoverImageId; OnApply replaces it with the selected
        /// cover index before sending.
        /// </summary>
        private Int32 _coverImageId = -1;

        public override void Initialize()
        {
            base.Initialize();
            
            _hostSettingsView = GetComponentInChildren<HostSettingsView>();
            
            // Places the settings form under SettingsContent; LoadPrefab stretches it to that
            // parent.
            GameObject obj = LoadPrefab("UI/Popup/PrivateTable/PrivateTableSetting", _hostSettingsView.SettingsContent);
            _tableSetting = obj.GetComponent<PrivateTableSettingPc>();
            _tableSetting.ViewType = PrivateTableSettingPc.PrivateTableSettingViewType.ModifySetting;
            _tableSetting.PrivateCoverList.IsCustomImageDialog = true;

            // Each scroll calls its callback with a row index and a pooled row object to fill. The
            // index points into that list's data, and the lambdas read _privateTable when called,
            // so they follow whichever table Show bound last.
            _hostSettingsView.MemberScroll.UpdateItem = (index, go) => MemberUpdateItem(index, go);
            _hostSettingsView.RequestsScroll.UpdateItem = (index, go) => RequestUpdateItem(index, go);
            _hostSettingsView.InvitesScroll.UpdateItem = (index, go) => InviteUpdateItem(index, go);
            _hostSettingsView.BanlistScroll.UpdateItem = (index, go) => BanListUpdateItem(index, go);

            // Bound to gameObject rather than _disposable, so the binding survives Hide and Show
            // cycles.
            _hostSettingsView.CloseButton
                .OnClickAsObservable()
                .Subscribe(_ => Hide())
                .AddTo(gameObject);
            
            // Must run after _tableSetting is assigned, because it subscribes to that form's
            // buttons.
            BindEventWithView();
        }

        /// <summary>
        /// Makes the long-lived bindings. Row buttons are bound once, when each scroll first
        /// reports its pooled rows created, and they read the row's current UserId at click time.
        /// </summary>
        private void BindEventWithView()
        {
            _tableSetting.CloseButton.onClick
                .AsObservable()
                .Subscribe(_ => Hide())
                .AddTo(gameObject);

            // Any change to the Users toggle, on or off, also hides the floating MoreButtons menu
            // that OnMore opens over a member row.
            _hostSettingsView.UsersToggle.onValueChanged.AsObservable().Subscribe((isOn) =>
                                                                                  {
                                                                                      _hostSettingsView.UsersPanel.SetActive(isOn);
                                                                                      _hostSettingsView.MoreButtons.gameObject.SetActive(false);
                                                                                  }).AddTo(gameObject);
            // Each time the Settings tab turns on, the form is filled again from the current
            // table.
            _hostSettingsView.SettingsToggle.onValueChanged.AsObservable().Subscribe(active =>
                                                                                     {
                                                                                         _hostSettingsView.SettingsPanel.SetActive(active);
                                                                                         if (active)
                                                                                         {
                                                                                             _tableSetting.SetData(_privateTable);
                                                                                         }
                                                                                     }).AddTo(gameObject);
            // The Requests and Ban list toggles just pass their state to their panels' SetActive.
            _hostSettingsView.RequestsToggle.onValueChanged.AsObservable()
                             .Subscribe(_hostSettingsView.RequestsPanel.SetActive)
                             .AddTo(gameObject);
            // Turning the Invites tab on or off clears the current invite selection and unchecks
            // the visible rows.
            _hostSettingsView.InvitesToggle.onValueChanged.AsObservable().Subscribe(isOn =>
                                                                                    {
                                                                                        _hostSettingsView.InvitesPanel.SetActive(isOn);

                                                                                        InviteReset();
                                                                                    }).AddTo(gameObject);
            _hostSettingsView.BanlistToggle.onValueChanged.AsObservable()
                             .Subscribe(_hostSettingsView.BanListPanel.SetActive)
                             .AddTo(gameObject);

            // UnityEvent.Invoke calls the Users listeners directly without changing the toggle's
            // isOn, so the Users panel starts visible.
            _hostSettingsView.UsersToggle.onValueChanged.Invoke(true);

            // With no one selected it shows an alert instead of sending. After a send the button
            // stays disabled until InviteReset, which the InviteTableMember broker message, Show
            // or the Invites tab triggers.
            _hostSettingsView.InviteButton
                             .onClick
                             .AsObservable()
                             .Subscribe(_ =>
                                        {
                                            if (_inviteSelectIds.Count > 0)
                                            {
                                                _hostSettingsView.InviteButton.enabled = false;
                                                // ToList hands the sender a new list, so clearing
                                                // _inviteSelectIds later does not change what was
                                                // passed.
                                                _sender.InviteTableMember(String.Empty, _privateTable.Id, _inviteSelectIds.ToList(), ManageObjectFacade.HeroModel.UserId);
                                            }
                                            else
                                            {
                                                SystemAlert.SetMessage("TitleInvite", "SelectPersonInvite", ButtonType.Ok)
                                                           .SetDialog(DialogType.Modal);
                                            }

                                        })
                             .AddTo(gameObject);
            // When no pause is pending it asks first, then sends a pause request. While
            // IsPausedWait is true the same button sends a resume at once without asking, acting
            // as the pause-cancel shown by the PauseCancel object.
            _hostSettingsView.PauseButton
                             .onClick
                             .AsObservable().Subscribe(_ =>
                                                       {
                                                           if (_privateTable.IsPausedWait.Value == false)
                                                           {
                                                               // The callback sends only when the result equals
                                                               // ButtonType.Ok; any other result, including a
                                                               // timeout, does nothing.
                                                               SystemAlert.SetMessage("AlertLabel", "AskTablePause", ButtonType.All, new[]
                                                                                      {
                                                                                          "ButtonNo",
                                                                                          "ButtonYes"
                                                                                      }, (type, isTimeOut) =>
                                                                                         {
                                                                                             if (type.Equals(ButtonType.Ok))
                                                                                             {
                                                                                                 // Disabled until the IsPaused or IsPausedWait
                                                                                                 // subscriber in Show enables both buttons again.
                                                                                                 _hostSettingsView.PauseButton.enabled = false;
                                                                                                 _sender.PausePrivateTable(_privateTable.Id, ManageObjectFacade.HeroModel.UserId);
                                                                                             }

                                                                                         })
                                                                          .SetDialog(DialogType.Modal);
                                                           }
                                                           else
                                                           {
                                                               _hostSettingsView.PauseButton.enabled = false;
                                                               _sender.ResumePrivateTable(_privateTable.Id, ManageObjectFacade.HeroModel.UserId);
                                                           }

                                                       })
                             .AddTo(gameObject);
            // Unlike pausing, resuming needs no confirmation.
            _hostSettingsView.ResumeButton
                             .onClick
                             .AsObservable().Subscribe(_ =>
                                                       {
                                                           _hostSettingsView.ResumeButton.enabled = false;
                                                           _sender.ResumePrivateTable(_privateTable.Id, ManageObjectFacade.HeroModel.UserId);
                                                       })
                             .AddTo(gameObject);
            // These three menu buttons act on MoreButtons.UserId, which OnMore sets from the row
            // whose More button was last clicked.
            _hostSettingsView.MoreButtons.BuyinResetButton
                             .onClick
                             .AsObservable()
                             .Subscribe(_ => OnBuyinReset(_hostSettingsView.MoreButtons.UserId))
                             .AddTo(gameObject);
            _hostSettingsView.MoreButtons.MemberLeaveSeatButton
                             .onClick
                             .AsObservable()
                             .Subscribe(_ => OnLeaveSeat(_hostSettingsView.MoreButtons.UserId))
                             .AddTo(gameObject);
            _hostSettingsView.MoreButtons.MemberIgnoreButton
                             .onClick
                             .AsObservable()
                             .Subscribe(_ => OnBan(_hostSettingsView.MoreButtons.UserId))
                             .AddTo(gameObject);
            // The menu starts hidden; only OnMore shows it.
            _hostSettingsView.MoreButtons.gameObject.SetActive(false);
            // Where and Take(1) bind the pooled rows once, on the first true IsCreated. The item
            // variable is declared inside the loop, so each lambda keeps its own row. Because the
            // rows are reused, handlers read item.UserId when clicked instead of keeping an id
            // from bind time.
            _hostSettingsView.MemberScroll.IsCreated
                             .Where(x => x)
                             .Take(1)
                             .Subscribe(notUsed =>
                                        {
                                            // Only AutoCreateCount row objects exist; scrolling
                                            // refills these same rows through UpdateItem.
                                            for (int i = 0; i < _hostSettingsView.MemberScroll.AutoCreateCount; ++i)
                                            {
                                                var item = _hostSettingsView.MemberScroll.GetContext<UIItemPrivateMember>(i);
                                                
                                                item.PlusButton.OnClickAsObservable().Subscribe(_ => OnPlusChips(item.UserId)).AddTo(gameObject);
                                                item.MinusButton.OnClickAsObservable().Subscribe(_ => OnMinusChips(item.UserId)).AddTo(gameObject);
                                                item.MoreButton.OnClickAsObservable().Subscribe(_ => OnMore(item)).AddTo(gameObject);
                                                item.AvatarButton.OnClickAsObservable().Subscribe(_ => OnUserProfile(item)).AddTo(gameObject);
                                            }
                                        }).AddTo(gameObject);

            // Request rows are bound the same way; OnAccept and OnDeny read the UserId that
            // RequestUpdateItem stored.
            _hostSettingsView.RequestsScroll.IsCreated
                             .Where(x => x)
                             .Take(1)
                             .Subscribe(x =>
                                        {
                                            for (int i = 0; i < _hostSettingsView.RequestsScroll.AutoCreateCount; i++)
                                            {
                                                var item = _hostSettingsView.RequestsScroll.GetContext<UIItemRequest>(i);
                                                
                                                item.AcceptButton.onClick.AsObservable().Subscribe(_ => OnAccept(item)).AddTo(gameObject);
                                                item.DenyButton.onClick.AsObservable().Subscribe(_ => OnDeny(item)).AddTo(gameObject);
                                            }
                                        }).AddTo(gameObject);

            // Each invite row's toggle adds or removes its UserId in the selection set. Setting
            // isOn in code, as InviteUpdateItem and InviteReset do, also raises this event, and
            // set semantics make that repeat harmless.
            _hostSettingsView.InvitesScroll.IsCreated
                             .Where(x => x)
                             .Take(1)
                             .Subscribe(_ =>
                                        {
                                            for (int i = 0; i < _hostSettingsView.InvitesScroll.AutoCreateCount; i++)
                                            {
                                                var item = _hostSettingsView.InvitesScroll.GetContext<UIItemInviteMember>(i);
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

                                        })
                             .AddTo(gameObject);
            // Closes without sending anything; unsent form edits are replaced the next time the
            // Settings tab calls SetData.
            _tableSetting.CancelButton
                         .onClick
                         .AsObservable()
                         .Subscribe(_ => Hide())
                         .AddTo(gameObject);
            // OnApply checks the name, sends the settings and hides the popup.
            _tableSetting.ApplyButton
                         .onClick
                         .AsObservable()
                         .Subscribe(_ => OnApply())
                         .AddTo(gameObject);
            // Asks for confirmation before closing the table; see OnCloseTable.
            _tableSetting.CloseButton
                         .onClick
                         .AsObservable()
                         .Subscribe(_ => OnCloseTable())
                         .AddTo(gameObject);
        }

        /// <summary>
        /// Loads the prefab through the string Load extension and instantiates it under parent.
        /// Scale and position are reset after SetParent, and zero offsets put the RectTransform's
        /// edges on its anchors. The prefab must have a RectTransform, because rt is used without a
        /// check.
        /// </summary>
        private GameObject LoadPrefab(String path, Transform parent)
        {
            GameObject prefab = path.Load<GameObject>();
            GameObject go = Instantiate(prefab);

            go.transform.SetParent(parent);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            RectTransform rt = go.GetComponent<RectTransform>();
            rt.offsetMin = rt.offsetMax = Vector2.zero;
            return go;
        }

        /// <summary>
        /// Expects data as [Guid table id, SocketClientProtocolTableSender,
        /// List&lt;TablePlayerViewModel&gt;]. With fewer than three items, or if the table lookup
        /// or either cast gives null, it returns before any new subscription. A non-Guid in data[0]
        /// makes the unboxing cast throw.
        /// </summary>
        public override void Show(params object[] data)
        {
            base.Show(data);
            if (data.Length < 3)
            {
                return;
            }

            Guid tableId = (Guid)data[0];
            _privateTable = ManageObjectFacade.PrivateTableManager.GetPrivateTable(tableId);
            _sender = data[1] as SocketClientProtocolTableSender;
            _playerViewModels = data[2] as List<TablePlayerViewModel>;
            if (_privateTable == null || _sender == null || _playerViewModels == null)
            {
                return;
            }

            // Ends the previous Show's subscriptions, so a second Show without Hide does not stack
            // a second set.
            Dispose();

            _disposable = new CompositeDisposable();
            _tableSetting.SetData(_privateTable);
            
            // ObserveEveryValueChanged emits the current value, then checks Value every frame and
            // emits when it differs. For array values that check compares references, so only a
            // newly assigned array re-emits.
            _privateTable.JoinedCount
                         .ObserveEveryValueChanged(v => v.Value)
                         .Subscribe(UpdateJoinMemberCounter)
                         .AddTo(_disposable);
            // The request list and its empty marker follow the length of the JoiningMembers array;
            // for example, 0 gives no rows and shows RequestMemberEmpty.
            _privateTable.JoiningMembers
                         .ObserveEveryValueChanged(v => v.Value)
                         .Subscribe(members =>
                                    {
                                        _hostSettingsView.RequestsScroll.SetCount(members.Length);
                                        _hostSettingsView.RequestMemberEmpty.gameObject.SetActive(members.Length <= 0);
                                    })
                         .AddTo(_disposable);

            // Only the row count is set here; the rows fill themselves through MemberUpdateItem.
            _privateTable.RegisteredMembers
                         .ObserveEveryValueChanged(v => v.Value)
                         .Subscribe(members =>
                                    {
                                        _hostSettingsView.MemberScroll.SetCount(members.Length);
                                    })
                         .AddTo(_disposable);
            // ObserveCountChanged fires only when the count changes, and ThrottleFrame(5) waits
            // until five frames pass with no new change. A burst of joins or leaves then yields
            // one recomputation of the invite list.
            _privateTable.PrivateTableMembers
                         .ObserveCountChanged()
                         .ThrottleFrame(5)
                         .Subscribe(_ => UpdateInviteMembers())
                         .AddTo(_disposable);
            // A new buddy list array also recomputes who can be invited.
            ManageObjectFacade
                .BuddyManager
                .SubscribedBuddyList
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(_ => UpdateInviteMembers())
                .AddTo(_disposable);
            // Null and empty both give zero rows and show the InviteMemberEmpty marker.
            _invitationBuddies
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(buddies =>
                           {
                               var count = buddies == null ? 0 : buddies.Length;
                               _hostSettingsView.InvitesScroll.SetCount(count);
                               _hostSettingsView.InviteMemberEmpty.gameObject.SetActive(count <= 0);
                           })
                .AddTo(_disposable);
            // Shows either Pause or Resume, and re-enables both, undoing the disable done when
            // they were clicked.
            _privateTable.IsPaused
                         .ObserveEveryValueChanged(v => v.Value)
                         .Subscribe(isPaused =>
                                    {
                                        _hostSettingsView.PauseButton.enabled = true;
                                        _hostSettingsView.ResumeButton.enabled = true;
                                        _hostSettingsView.PauseButton.gameObject.SetActive(isPaused == false);
                                        _hostSettingsView.ResumeButton.gameObject.SetActive(isPaused);
                                    })
                         .AddTo(_disposable);
            // Swaps the Pause and PauseCancel objects. The PauseButton click handler reads the
            // same IsPausedWait to choose between pause and resume.
            _privateTable.IsPausedWait
                         .ObserveEveryValueChanged(v => v.Value)
                         .Subscribe(isWait =>
                                    {
                                        _hostSettingsView.PauseButton.enabled = true;
                                        _hostSettingsView.ResumeButton.enabled = true;

                                        if (isWait == true)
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
            // The emitted count drives the ban list size and its empty marker. Banned users are
            // also removed from the invite candidates.
            _privateTable.BannedMembers
                         .ObserveCountChanged()
                         .ThrottleFrame(5)
                         .Subscribe(count =>
                                    {
                                        _hostSettingsView.BanlistScroll.SetCount(count);
                                        UpdateInviteMembers();
                                        _hostSettingsView.BanMemberEmpty.gameObject.SetActive(count <= 0);
                                    })
                         .AddTo(_disposable);
            
            // Redraws a member only if a pooled row currently shows them; other members are drawn
            // when a row is filled for them.
            _privateTable.LastUpdatedMember
                .Subscribe(privateMember =>
                {
                    UIItemPrivateMember item;
                    if (_memberToItemMap.TryGetValue(privateMember.Id, out item))
                    {
                        MemberUpdateItem(item, privateMember);
                    }
                })
                .AddTo(_disposable);

            // Once the invite message is seen on the broker, the selection is cleared and the
            // invite button can be used again.
            MessageBroker.Default
                .Receive<WeltadorClientTableEnum>()
                .Where(weltadorClientTableEnum => weltadorClientTableEnum == WeltadorClientTableEnum.InviteTableMember)
                .Subscribe(_ => InviteReset())
                .AddTo(_disposable);

            // Builds the invite list and clears the selection at once, without waiting for the
            // first throttled or polled event.
            UpdateInviteMembers();
            InviteReset();
            // Keeps the table's current cover id, which OnApply overwrites before sending.
            _coverImageId = _privateTable.CoverImageId;
        }

        /// <summary>
        /// Disposes the subscriptions before nulling _invitationBuddies, so the empty-list
        /// subscriber does not run during Hide. The member map is cleared because rows are rebound
        /// on the next Show.
        /// </summary>
        public override void Hide()
        {
            Dispose();
            
            _memberToItemMap.Clear();
            _invitationBuddies.Value = null;
            base.Hide();
        }

        /// <summary>
        /// Safe to call twice: the field is nulled after disposing, so a second call does nothing.
        /// </summary>
        private void Dispose()
        {
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
        }

        /// <summary>
        /// The request badge is hidden at zero, but its text is still set; for example, 3 shows the
        /// badge reading "3".
        /// </summary>
        private void UpdateJoinMemberCounter(int count)
        {
            _hostSettingsView.RequestCountObject.SetActive(count > 0);
            _hostSettingsView.RequestCountText.text = count.ToString();
        }

        /// <summary>
        /// Keeps subscribed buddies whose UserId matches no id in PrivateTableMembers or
        /// BannedMembers. Example: buddies A, B and C, with A a member and C banned, give [B]. Each
        /// call assigns a new array, so the subscriber in Show always sees a change.
        /// </summary>
        private void UpdateInviteMembers()
        {
            _invitationBuddies.Value = ManageObjectFacade.BuddyManager
                                                         .SubscribedBuddyList
                                                         .Value
                                                         .Where(information => !_privateTable.PrivateTableMembers.Any(model => model.Id.Equals(information.UserId)) &&
                                                                                !_privateTable.BannedMembers.Any(model => model.Id.Equals(information.UserId)))
                                                         .ToArray();
        }

        /// <summary>
        /// 멤버가 남아있으면 찾아와서 초기화해야함 
        /// </summary>
        public void InviteReset()
        {
            //체크된다던지..멤버 내보낸 이후에 문제가 될수 있음
            _inviteSelectIds.Clear();
            // Re-enables the invite button that the InviteButton handler disables after sending.
            _hostSettingsView.InviteButton.enabled = true;
            // Before the pooled rows exist there are no toggles to uncheck; the cleared set is
            // enough.
            if (!_hostSettingsView.InvitesScroll.IsCreated.Value)
            {
                return;
            }

            for (int i = 0; i < _hostSettingsView.InvitesScroll.AutoCreateCount; i++)
            {
                UIItemInviteMember item = _hostSettingsView.InvitesScroll.GetContext<UIItemInviteMember>(i);
                // Unchecking raises the row's toggle event, whose Remove finds nothing, because
                // the set is already empty.
                item.InviteToggle.isOn = false;
            }
        }

        /// <summary>
        /// The index points into the RegisteredMembers.Value array, whose length set the member
        /// scroll's count.
        /// </summary>
        private void MemberUpdateItem(int index, GameObject go)
        {
            PrivateMemberViewModel member = _privateTable.RegisteredMembers.Value[index];
            UIItemPrivateMember item = go.GetComponent<UIItemPrivateMember>();

            MemberUpdateItem(item, member);
        }

        /// <summary>
        /// Fills a member row and records which member it shows. The chip text color compares
        /// TotalBalance with TotalGivenChips: balance 1500 against given 1000 gives diff 500 and
        /// ProfitColor, 800 gives LossColor, and equal values give SameColor.
        /// </summary>
        private void MemberUpdateItem(UIItemPrivateMember item, PrivateMemberViewModel member)
        {
            item.UserId = member.Id;
            item.AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(member.AvatarId);
            item.UserNameText.text = member.NickName;
            
            item.MemberChipText.text = StringTableHelper.VirtualCurrencyFormatString(member.TotalBalance, CurrencyFormat.Contraction);
            long diff = member.TotalBalance - member.TotalGivenChips;
            item.MemberChipText.color = diff == 0 ? item.SameColor : diff > 0 ? item.ProfitColor : item.LossColor;

            item.BuyinChipText.text = StringTableHelper.VirtualCurrencyFormatString(member.TotalGivenChips, CurrencyFormat.Contraction);

            item.MoreButton.gameObject.SetActive(true);

            // 이름 오른쪽에 방장 UI (주인장 배지)
            item.IsOwnerGameObject.SetActive(member.IsLocal);
            // Task-11459 테이블 인원 수 UI 업데이트
            item.IsPlayingGameObject.SetActive(member.IsPlaying);

            // A reused row may still be mapped under the member it showed before. That entry is
            // removed first so a later update to the old member cannot redraw this row. Example:
            // row R moves from member X to Y, so X→R is dropped and Y→R is set.
            if (_memberToItemMap.ContainsValue(item))
            {
                _memberToItemMap.Remove(_memberToItemMap.First(pair => pair.Value.Equals(item)).Key);
            }
            _memberToItemMap[member.Id] = item;
        }

        /// <summary>
        /// Returns when there is no list or the index is past its end. UserId is set before isOn,
        /// so the toggle event raised by isOn records the new buddy's id.
        /// </summary>
        private void InviteUpdateItem(int index, GameObject go)
        {
            if (_invitationBuddies.Value == null || index >= _invitationBuddies.Value.Length)
            {
                return;
            }

            BuddyInformation member = _invitationBuddies.Value[index];
            UIItemInviteMember item = go.GetComponent<UIItemInviteMember>();
            item.UserId = member.UserId;
            item.AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(member.AvatarId);
            item.UserNameText.text = member.NickName;
            item.InviteToggle.isOn = _inviteSelectIds.Contains(member.UserId);
        }

        /// <summary>
        /// The index points into the BannedMembers collection; the row gets the table id and sender
        /// with its member.
        /// </summary>
        private void BanListUpdateItem(int index, GameObject go)
        {
            PrivateMemberViewModel member = _privateTable.BannedMembers[index];
            UIItemBanMember item = go.GetComponent<UIItemBanMember>();

            item.SetData(member, _privateTable.Id, _sender);
        }

        /// <summary>
        /// The stored UserId is what OnAccept and OnDeny use to look up the request.
        /// </summary>
        private void RequestUpdateItem(int index, GameObject go)
        {
            PrivateMemberViewModel member = _privateTable.JoiningMembers.Value[index];
            UIItemRequest item = go.GetComponent<UIItemRequest>();
            item.UserId = member.Id;

            UpdateUIItemRequest(item, member);
        }

        /// <summary>
        /// Only Registered members can receive chips; for anyone else the click does nothing.
        /// </summary>
        private void OnPlusChips(Guid userId)
        {
            PrivateMemberViewModel member = _privateTable.GetPrivateMember(userId, TableMemberState.Registered);
            if (member == null)
            {
                return;
            }
            ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.MemberChipsPlus, _sender, _privateTable, member);
        }

        /// <summary>
        /// A playing member needs a seated player in _playerViewModels; if none matches, nothing
        /// happens. The amount sent is member.MemberChips, read inside the callback, so it is the
        /// value at the moment of confirming.
        /// </summary>
        private void OnMinusChips(Guid userId)
        {
            PrivateMemberViewModel member = _privateTable.GetPrivateMember(userId, TableMemberState.Registered);
            if (member == null)
            {
                return;
            }

            String body;
            object[] args;
            if (member.IsPlaying)
            {
                // UserId is reactive, so its Value is compared with the member id.
                TablePlayerViewModel playerViewModel = _playerViewModels.Find(x => x.UserId.Value == member.Id);
                if (playerViewModel == null)
                {
                    return;
                }

                body = "AskPrivateTableRemoveChipWithoutPlaying";
                args = new object[]
                       {
                           StringTableHelper.VirtualCurrencyFormatString(playerViewModel.Stack.Value, CurrencyFormat.Contraction),
                           StringTableHelper.VirtualCurrencyFormatString(member.MemberChips, CurrencyFormat.Contraction),
                           member.NickName
                       };
            }
            else
            {
                body = "AskPrivateTableRemoveChipAll";
                args = new object[]
                       {
                           member.NickName,
                           StringTableHelper.VirtualCurrencyFormatString(member.MemberChips, CurrencyFormat.Contraction),
                       };
            }

            // The two messages take different argument orders: [stack, chips, name] when playing
            // and [name, chips] otherwise.
            SystemAlert.SetMessage("AlertLabel", body, args, ButtonType.All, new[]
                {
                    "ButtonNo",
                    "ButtonYes"
                }, (type, isTimeOut) =>
                   {
                       if (type == ButtonType.Ok)
                       {
                           _sender.RemoveMemberChips(member.MemberChips, _privateTable.Id, member.Id, ManageObjectFacade.HeroModel.UserId);
                       }
                   }).SetDialog(DialogType.Modal);
        }

        /// <summary>
        /// The host's own id opens the Profile popup. Anyone else opens OtherProfile, with
        /// BuddyManager data first, then the registered member's data; if neither exists, nothing
        /// opens.
        /// </summary>
        private void OnUserProfile(UIItemPrivateMember item)
        {
            if (item.UserId.Equals(ManageObjectFacade.HeroModel.UserId))
            {
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Profile);
            }
            else
            {
                // 스마트로 전환될시 할당됐었던 버디 타입이 현재 보여지고 있는 테이블의 플레이어와 다를수 있으므로 항상 버디 플레이어의 정보로 현시점에서 보여줌
                BuddyInformation internalPlayer = ManageObjectFacade.BuddyManager.GetBuddyInformation(item.UserId);
                if (internalPlayer == null)
                {
                    PrivateMemberViewModel member = _privateTable.GetPrivateMember(item.UserId, TableMemberState.Registered);
                    if (member == null)
                    {
                        return;
                    }
                    internalPlayer = member.GetBuddyInformation();
                }
                
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.OtherProfile, internalPlayer);
            }
        }

        /// <summary>
        /// Moves the menu onto the clicked row's More button and stores the user id for the three
        /// menu actions. Ban is hidden for the table owner, and Leave seat shows only for a
        /// registered member who is playing.
        /// </summary>
        private void OnMore(UIItemPrivateMember item)
        {
            _hostSettingsView.MoreButtons.gameObject.SetActive(true);
            _hostSettingsView.MoreButtons.transform.position = item.MoreButton.transform.position;
            _hostSettingsView.MoreButtons.MemberIgnoreButton.gameObject.SetActive(item.UserId != _privateTable.OwnerId);
            _hostSettingsView.MoreButtons.UserId = item.UserId;

            PrivateMemberViewModel member = _privateTable.GetPrivateMember(item.UserId, TableMemberState.Registered);
            _hostSettingsView.MoreButtons.MemberLeaveSeatButton.gameObject.SetActive(member != null && member.IsPlaying);
        }

        /// <summary>
        /// Arguments are table id, hero id, then target id, an order unlike RemoveMemberChips,
        /// which puts the target before the hero.
        /// </summary>
        private void OnBuyinReset(Guid userId)
        {
            PrivateMemberViewModel member = _privateTable.GetPrivateMember(userId, TableMemberState.Registered);
            if (member == null)
            {
                return;
            }

            SystemAlert
                .SetMessage("AlertLabel", "AskPrivateTableBuyinReset", new[] { member.NickName }, ButtonType.All, new[]
                {
                    "ButtonNo",
                    "ButtonYes"
                }, (type, isTimeOut) =>
                   {
                       if (type == ButtonType.Ok)
                       {
                           _sender.ClearMemberChipsHistory(_privateTable.Id, ManageObjectFacade.HeroModel.UserId, userId);
                       }

                   }).SetDialog(DialogType.Modal);
        }

        /// <summary>
        /// Targets only Registered members; the confirmed request asks the server to take the
        /// member out of their seat.
        /// </summary>
        private void OnLeaveSeat(Guid userId)
        {
            PrivateMemberViewModel member = _privateTable.GetPrivateMember(userId, TableMemberState.Registered);
            if (member == null)
            {
                return;
            }

            SystemAlert
                .SetMessage("AlertLabel", "AskPrivateMemberLeaveSeat", new[] { member.NickName }, ButtonType.All, new[]
                {
                    "ButtonNo",
                    "ButtonYes"
                }, (type, isTimeOut) =>
                   {
                       if (type == ButtonType.Ok)
                       {
                           _sender.LeaveSeatPrivateMember(_privateTable.Id, ManageObjectFacade.HeroModel.UserId, userId);
                       }

                   }).SetDialog(DialogType.Modal);
        }

        /// <summary>
        /// BanTableUser takes a list; a one-item list bans this single member.
        /// </summary>
        private void OnBan(Guid userId)
        {
            PrivateMemberViewModel member = _privateTable.GetPrivateMember(userId, TableMemberState.Registered);
            if (member == null)
            {
                return;
            }

            SystemAlert
                .SetMessage("AlertLabel", "AskPrivateTableBanPlayer", new[] { member.NickName }, ButtonType.All, new[]
                {
                    "ButtonNo",
                    "ButtonYes"
                }, (type, isTimeOut) =>
                   {
                       if (type == ButtonType.Ok)
                       {
                           List<Guid> list;
                           list = new List<Guid> { member.Id };
                           
                           _sender.BanTableUser(_privateTable.Id, ManageObjectFacade.HeroModel.UserId, list);
                       }

                   }).SetDialog(DialogType.Modal);
        }

        /// <summary>
        /// Fills the shared request row parts, including the member's join message.
        /// </summary>
        private void UpdateUIItemRequest(UIItemRequest item, PrivateMemberViewModel member)
        {
            item.AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(member.AvatarId);
            item.UserNameText.text = member.NickName;
            item.MessageText.text = member.JoinMessage;
        }

        /// <summary>
        /// Requests are looked up in the Joined state, not Registered; a user whose request is gone
        /// is ignored.
        /// </summary>
        private void OnAccept(UIItemRequest item)
        {
            PrivateMemberViewModel member = _privateTable.GetPrivateMember(item.UserId, TableMemberState.Joined);
            if (member == null)
            {
                return;
            }

            SystemAlert
                .SetMessage("AlertLabel", "AskPrivateTableAcceptTntoTable", new[] { member.NickName }, ButtonType.All, new[]
                {
                    "ButtonNo",
                    "ButtonYes"
                }, (type, isTimeOut) =>
                   {
                       if (type == ButtonType.Ok)
                       {
                           _sender.DecideJoinTableMember(true, _privateTable.Id, member.Id, ManageObjectFacade.HeroModel.UserId);
                       }
                   }).SetDialog(DialogType.Modal);
        }

        /// <summary>
        /// Same lookup as OnAccept, but sends false for the decision.
        /// </summary>
        private void OnDeny(UIItemRequest item)
        {
            PrivateMemberViewModel member = _privateTable.GetPrivateMember(item.UserId, TableMemberState.Joined);
            if (member == null)
            {
                return;
            }

            SystemAlert
                .SetMessage("AlertLabel", "AskPrivateTableDenyRequest", new[] { member.NickName }, ButtonType.All, new[]
                {
                    "ButtonNo",
                    "ButtonYes"
                }, (type, isTimeOut) =>
                   {
                       if (type == ButtonType.Ok)
                       {
                           _sender.DecideJoinTableMember(false, _privateTable.Id, member.Id, ManageObjectFacade.HeroModel.UserId);
                       }
                   }).SetDialog(DialogType.Modal);
        }

        /// <summary>
        /// A name that fails the bad-word check shows an alert and leaves the popup open with
        /// nothing sent. Otherwise it sends the settings and hides at once, without waiting for a
        /// reply.
        /// </summary>
        private void OnApply()
        {
            String tableName = _tableSetting.TopicInput.text;

            if (BadWordTableHelper.CheckBadWord(tableName))
            {
                SystemAlert.SetMessage("AlertLabel", "BadWordDescription", ButtonType.Ok)
                           .SetDialog(DialogType.Modal);
                return;
            }

            Byte[] coverImage = null;
            // Index 0 is the custom image: it is resized to 200 by 200, encoded as PNG, and the
            // resized texture is destroyed. Any other index sends null image bytes.
            if (_tableSetting.SelectCoverIndex == 0)
            {
                Texture2D valueImage = _tableSetting.CoverImage.sprite.texture.ResizeTexture(200, 200);
                coverImage = valueImage.EncodeToPNG();
                UnityEngine.GameObject.Destroy(valueImage);

            } //기존 로비이미지
            _coverImageId = _tableSetting.SelectCoverIndex;

            Boolean publicOn = _tableSetting.CurrentPublic.Value;

            // Sends the selected cover id, together with the edited name and visibility.
            _sender.ChangePrivateTableSettings(_privateTable.Id, ManageObjectFacade.HeroModel.UserId, 
                _coverImageId, coverImage, tableName, publicOn);

            Hide();
        }

        /// <summary>
        /// On confirmation it calls SocketClientProtocolSender.Instance, not _sender, with only the
        /// table id, then hides the popup.
        /// </summary>
        private void OnCloseTable()
        {
            SystemAlert
                .SetMessage("AlertLabel", "AskPrivateTableClose", ButtonType.All, new[]
                {
                    "ButtonNo",
                    "ButtonYes"
                }, (type, isTimeOut) =>
                   {
                       if (type == ButtonType.Ok)
                       {
                           SocketClientProtocolSender.Instance.ClosePrivateTable(_privateTable.Id);
                           Hide();
                       }
                   })
                .SetDialog(DialogType.Modal);
        }
    }
}
