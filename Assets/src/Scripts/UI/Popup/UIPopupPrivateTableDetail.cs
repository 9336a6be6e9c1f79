/*
 * Shows a lobby popup with the details of one private table and sets up only the action buttons
 * that fit the player's relation to it. Show takes a ConfirmType and a PrivateTableViewModel,
 * hides every button, then enables and subscribes the buttons for that mode. Each action sends a
 * socket request and then hides the popup. The fields are drawn at once from the passed model, and
 * a table info request is sent whose response updates the same model and redraws it. Per-show
 * subscriptions, including the once-a-second last-game-time refresh, are collected in one
 * CompositeDisposable that Hide and the next Show dispose.
 */
using System;
using Assets.Scripts.GameDataModels.PrivateTable;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Network;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.UI.Popup.PrivateTable;
using Assets.Scripts.Util;
using SA.Common.Models;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupPrivateTableDetail : LobbySub
    {
        /// <summary>
        /// Selects which buttons Show enables: Wait offers cancelling a pending join request, Join
        /// offers asking to join or answering an invitation, and Enter offers going into the table.
        /// </summary>
        public enum ConfirmType
        {
            Wait,       //待機室
            Join,       //加入
            Enter       //ゲーム画面へ
        }

        /// <summary>
        /// Handed to the base class through SetHideCheckTransform once, during Initialize.
        /// </summary>
        [SerializeField]
        private Transform _hideCheckTransform;

        private PrivateTableDetailView _privateTableDetailView;
        private ConfirmType _confirmType;
        private PrivateTableViewModel _privateTableViewModel;
        /// <summary>
        /// Created anew in each Show and disposed and set to null by DisableButtons. It holds the
        /// button clicks, the info response listener and the timers, so none of them outlive the
        /// current showing.
        /// </summary>
        private CompositeDisposable _disposable;

        public override void Initialize()
        {
            // The close button subscription below is tied to the GameObject rather than
            // _disposable, so it is set up only once and keeps working across Hide and Show.
            base.Initialize();

            SetHideCheckTransform(_hideCheckTransform);

            _privateTableDetailView = GetComponentInChildren<PrivateTableDetailView>();

            _privateTableDetailView.CloseButton.onClick.AsObservable()
                .Subscribe(_ =>
                {
                    Hide();
                }).AddTo(gameObject);
        }

        public override void Show(params object[] data)
        {
            // data[0] must be a ConfirmType and data[1] a PrivateTableViewModel. Fewer than two
            // items or a null model hides the popup at once, with no buttons wired and no request
            // sent.
            base.Show(data);

            if (data.Length < 2 || (PrivateTableViewModel)data[1] == null)
            {
                Hide();
                return;
            }

            // Clears the previous showing's subscriptions and hides all four buttons, so the
            // switch below only has to enable the buttons for this mode.
            DisableButtons();
            _disposable = new CompositeDisposable();

            _confirmType = (ConfirmType)data[0];
            _privateTableViewModel = (PrivateTableViewModel)data[1];

            switch (_confirmType)
            {
                //入室（お引き直し可）
                case ConfirmType.Enter:

                    // Only the TwoaceM project version adds, in Enter mode, a close button for the
                    // owner or a leave button for a member.
                    if (Common.ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoaceM))
                    {
                        // Owner: Close Private Table
                        if (_privateTableViewModel.IsOwner)
                        {
                            EnableButton(_privateTableDetailView.PrivateTableCloseButton, "PrivateTableClose")
                                .Subscribe(_ =>
                                {
                                    // Hide runs whatever the answer, so choosing No also closes
                                    // this popup; only Yes sends the close request for this table
                                    // id.
                                    SystemAlert.SetMessage(
                                        "AlertLabel", "AskPrivateTableClose",
                                        ButtonType.All, new[] { "ButtonNo", "ButtonYes" },
                                        (type,isTimeOut) =>
                                        {
                                            // Yes
                                            if (type == ButtonType.Ok)
                                            {
                                                SocketClientProtocolSender.Instance.ClosePrivateTable(_privateTableViewModel.Id);
                                            }
                                            Hide();

                                        }).SetDialog(DialogType.Modal);
                                }).AddTo(_disposable); ;
                        }
                        // Member: Leave Private Table
                        else
                        {
                            EnableButton(_privateTableDetailView.LeavePrivateMemberButton, "Leave Private")
                                .Subscribe(_ =>
                                {
                                    SystemAlert.SetMessage(
                                   "ButtonLeave", "PrivateTableLeaveMember",
                                   ButtonType.All, new[] { "ButtonCancel", "ButtonLeave" },
                                   (buttonType,isTimeOut) =>
                                   {
                                       if (buttonType == ButtonType.Ok)
                                       {
                                           // Sends the table id together with the player's own
                                           // user id to withdraw from membership; as with closing,
                                           // the popup hides on either answer.
                                           SocketClientProtocolSender.Instance.UnregisterPrivateTableMember(_privateTableViewModel.Id, ManageObjectFacade.HeroModel.UserId);
                                       }
                                       Hide();
                                   }).SetDialog(DialogType.Modal);
                                }).AddTo(_disposable);
                        }
                    }

                    // Offered in Enter mode in every project version. The click hands the
                    // lobby-side table to the multi-table manager and, unlike every other action
                    // here, does not hide the popup.
                    EnableButton(_privateTableDetailView.BlueButton, "PrivateTableEnterTable")
                        .Subscribe(_ =>
                        {
                            // エントリー要求
                            ManageObjectFacade.MultiTableManager.JoinTableForLobby(_privateTableViewModel.TableForLobby, -1);
                        }).AddTo(_disposable);

                    break;

                //お引き直し
                case ConfirmType.Wait:

                    EnableButton(_privateTableDetailView.RedButton, "PrivateTableCancelJoin")
                        .Subscribe(_ =>
                        {
                            // The question is filled with the table name. Unlike the close and
                            // leave dialogs, answering No keeps this popup open; only Yes goes
                            // through SendCancelJoin, which hides it.
                            SystemAlert.SetMessage(
                                     "AlertLabel", "AskPrivateTableCancelJoin", new object[] { _privateTableViewModel.Name },
                                     ButtonType.All, new[] { "ButtonNo", "ButtonYes" },
                                     (buttonType,isTimeOut) =>
                                     {
                                         // Yes
                                         if (buttonType == ButtonType.Ok)
                                         {
                                             SendCancelJoin();
                                         }
                                     }).SetDialog(DialogType.Modal);
                        }).AddTo(_disposable); ;

                    break;

                //入室申請
                case ConfirmType.Join:

                    //お誘いあり
                    if (_privateTableViewModel.TableState.Equals(PrivateTableState.Invited))
                    {
                        // An invited player gets both buttons, red to decline and blue to accept,
                        // and each passes its choice to SendDecide.
                        EnableButton(_privateTableDetailView.RedButton, "PrivateTableJoinDecline")
                            .Subscribe(_ =>
                            {
                                SendDecide(false);
                            }).AddTo(_disposable); ;

                        EnableButton(_privateTableDetailView.BlueButton, "PrivateTableJoinConfirm")
                            .Subscribe(_ =>
                            {
                                SendDecide(true);
                            }).AddTo(_disposable); ;
                    }
                    else
                    {
                        //自動入室可能
                        if (_privateTableViewModel.IsAutoRegister)
                        {
                            EnableButton(_privateTableDetailView.BlueButton, "PrivateTableJoinConfirm")
                               .Subscribe(_ =>
                               {
                                   SendJoin();
                               }).AddTo(_disposable);
                        }
                        else
                        {
                            EnableButton(_privateTableDetailView.BlueButton, "PrivateTableJoinRequest")
                                .Subscribe(_ =>
                                {
                                    SendJoin();
                                }).AddTo(_disposable); ;
                        }
                    }

                    break;
            }

            //プライベートテーブル情報のセット
            _privateTableDetailView.TitleText.text = _privateTableViewModel.Name;

            // Shows the loading placeholder, but UpdatePrivateTable below switches it off and the
            // field on again right away. The cached model is therefore shown until the info
            // response arrives and redraws it.
            if(_privateTableDetailView.FieldLoadingGameObject != null) {
                _privateTableDetailView.FieldLoadingGameObject.SetActive(true);
            }

            if(_privateTableDetailView.FieldGameObject != null) {
                _privateTableDetailView.FieldGameObject.SetActive(false);
            }

            UpdatePrivateTable(_privateTableViewModel);

            // The request goes out before the listener below subscribes. The listener is kept in
            // _disposable and takes every GetPrivateTableInfoResponse published until the popup
            // hides.
            SocketClientProtocolSender.Instance.GetPrivateTableInfo(_privateTableViewModel.Id);

            //プライベートテーブル情報のレスポンスを受け取る処理
            MessageBroker.Default
                .Receive<Norsatix.Services.Protocol.GameTable.GetPrivateTableInfoResponse>()
                .Subscribe(UpdatePrivateTableViewModel)
                .AddTo(_disposable);
        }

        /// <summary>
        /// Update Private Table View Model
        /// </summary>
        /// <param name="response"></param>
        private void UpdatePrivateTableViewModel(Norsatix.Services.Protocol.GameTable.GetPrivateTableInfoResponse response)
        {
            // Ignores a null response, and also a response that arrives before any Show has set
            // the model.
            if(response == null || _privateTableViewModel == null)
            {
                return;
            }

            // Copies only the five fields the info response carries onto the shared model.
            // Everything else, such as member count, owner and hand count, keeps the values passed
            // to Show.
            _privateTableViewModel.JoinedCount.Value = response.JoinedCount;

            _privateTableViewModel.Topic = response.Topic;

            _privateTableViewModel.LastGameTime = response.LastGameTime;

            _privateTableViewModel.CoverImageId = response.CoverImageId;

            _privateTableViewModel.CustomCoverImageUrl = response.CustomCoverImageUrl;

            UpdatePrivateTable( _privateTableViewModel);
        }

        private void DisableButton(Button button)
        {
            // Tolerates a null button, so a view that lacks one of the four buttons can still pass
            // through DisableButtons.
            if (button != null)
            {
                button.gameObject.SetActive(false);
            }
        }

        private IObservable<Unit> EnableButton(Button button, string buttonName)
        {
            // Unlike DisableButton, this needs a non-null button. It shows the button, sets its
            // label from the string table by the given key, and returns the click stream; callers
            // add the subscription to _disposable so that Hide cuts it.
            button.gameObject.SetActive(true);
            var textExtension = button.GetComponentInChildren<TextExtension>();
            if (textExtension != null)
            {
                textExtension.text = StringTableHelper.FromStringTable(buttonName);
            }
            return button.onClick.AsObservable();
        }


        private void SendCancelJoin()
        {
            // Each Send method fires its request without waiting for an answer and hides the popup
            // straight away.
            SocketClientProtocolSender.Instance.CancelJoinTableMember(_privateTableViewModel.Id, ManageObjectFacade.HeroModel.UserId);
            Hide();
        }

        private void SendDecide(bool value)
        {
            // true accepts the invitation and false declines it, for the table shown.
            SocketClientProtocolSender.Instance.DecideInviteTableMember(value, _privateTableViewModel.Id);
            Hide();
        }

        private void SendJoin()
        {
            SocketClientProtocolSender.Instance.JoinTableMember(_privateTableViewModel.Id, string.Empty);
            Hide();
        }

        /// <summary> プライベートテーブルの更新 </summary>
        /// <param name="privateTable"> プライベートテーブル情報 </param>
        private void UpdatePrivateTable(PrivateTableViewModel privateTable)
        {
            // Redraws every field from the given model. It runs once from Show with the cached
            // model and again after each info response.
            if (_privateTableDetailView.FieldLoadingGameObject != null)
            {
                _privateTableDetailView.FieldLoadingGameObject.SetActive(false);
            }

            if(_privateTableDetailView.FieldGameObject != null)
            {
                _privateTableDetailView.FieldGameObject.SetActive(true);
            }

            // The cover spinner goes on first, and each branch turns it off once a sprite is set.
            // For a URL that is not cached, it stays on until the download's OnLoad fires.
            if(_privateTableDetailView.CoverLoadingGameObject != null)
            {
                _privateTableDetailView.CoverLoadingGameObject.SetActive(true);
            }
            
            // A nonzero CoverImageId selects that sprite from the pool. Zero means the custom URL
            // is used, and pool sprite 1 is the fallback when the URL is null.
            if (privateTable.CoverImageId == 0)
            {
                if (privateTable.CustomCoverImageUrl == null) 
                {
                    _privateTableDetailView.CoverImage.sprite = ManageObjectFacade.SpritePool.GetCoverImageSprite(1);

                    if (_privateTableDetailView.CoverLoadingGameObject != null)
                    {
                        _privateTableDetailView.CoverLoadingGameObject.SetActive(false);
                    }
                }
                else
                {
                    // Reuses a texture already downloaded for the same URL from the loader's
                    // shared cache, so the image appears without a new download.
                    if (WWWTextureLoader.LocalCache.ContainsKey(privateTable.CustomCoverImageUrl)) 
                    {
                        _privateTableDetailView.CoverImage.sprite = WWWTextureLoader.LocalCache[privateTable.CustomCoverImageUrl].ToSprite();

                        if (_privateTableDetailView.CoverLoadingGameObject != null)
                        {
                            _privateTableDetailView.CoverLoadingGameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        // A new loader is made for each call. The sprite is set only when its
                        // OnLoad callback fires, which can be after this method has returned.
                        var imageLoader = WWWTextureLoader.Create();
                        imageLoader.OnLoad += (texture) =>
                        {
                            _privateTableDetailView.CoverImage.sprite = texture.ToSprite();

                            if (_privateTableDetailView.CoverLoadingGameObject != null)
                            {
                                _privateTableDetailView.CoverLoadingGameObject.SetActive(false);
                            }
                        };
                        imageLoader.LoadTexture(privateTable.CustomCoverImageUrl);
                    }
                }
            }
            else
            {
                _privateTableDetailView.CoverImage.sprite = ManageObjectFacade.SpritePool.GetCoverImageSprite(privateTable.CoverImageId);
                
                if (_privateTableDetailView.CoverLoadingGameObject != null)
                {
                    _privateTableDetailView.CoverLoadingGameObject.SetActive(false);
                }
            }

            _privateTableDetailView.TopicText.text = privateTable.Topic;

            _privateTableDetailView.OwnerText.text = privateTable.OwnerName;

            if (_privateTableDetailView.GameText != null)
            {
                // Only Holdem and Omaha set a label; any other game type leaves the previous text
                // in place.
                if (privateTable.GameType == Weltador.Common.GameType.Holdem)
                {
                    _privateTableDetailView.GameText.text = StringTableHelper.FromStringTable("CategoryHoldem");
                }
                if (privateTable.GameType == Weltador.Common.GameType.Omaha)
                {
                    _privateTableDetailView.GameText.text = StringTableHelper.FromStringTable("CategoryOmaha");
                }
            }

            // Shows members against the configured table maximum: for example, 3 members with a
            // maximum of 6 gives "3/6".
            _privateTableDetailView.PlayerText.text = string.Format("{0}/{1}", privateTable.MemberCount, ManageObjectFacade.PrivateTableManager.Config.ManagerInfo.MaxPrivateTablePlayers);

            // The PC version shows the approval type as coloured text. Other versions show the
            // lock icon only for tables that do not auto-register.
            if (Common.ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                _privateTableDetailView.ApprovalTypeText.text = StringTableHelper.FromStringTable(privateTable.IsAutoRegister ? "PrivateLobbyApprovalPublic" : "PrivateLobbyApprovalPrivate");
                _privateTableDetailView.ApprovalTypeText.color = privateTable.IsAutoRegister ? _privateTableDetailView.PublicColor : _privateTableDetailView.PrivateColor;
            }
            else
            {
                _privateTableDetailView.LockObject.SetActive(!privateTable.IsAutoRegister);
            }

            _privateTableDetailView.CreatedTimeText.text = StringTimeLocale.GetDateTimeString(privateTable.CreatedTime);

            _privateTableDetailView.HandCountText.text = StringTableHelper.FromStringTable("PrivateDetailViewHandCount", privateTable.HandCount);

            // An active table shows a fixed in-play label in the play colour. Otherwise the time
            // since the last game is written now and then refreshed every second.
            if (privateTable.IsTableActive)
            {
                _privateTableDetailView.LastGameTimeText.text = StringTableHelper.FromStringTable("InPlay");

                _privateTableDetailView.LastGameTimeText.color = _privateTableDetailView.PlayTextColor;
            }
            else
            {
                //オンライン入室時の最終R時刻格納用LocalTimeより（１分未満切り上げ）
                LastGameTimeUpdate();

                // The timer is added to _disposable, so Hide stops it; AddTo(gameObject) also
                // stops it if the object is destroyed. Each redraw of an inactive table starts its
                // own timer.
                _disposable.Add(Observable
                .Interval(TimeSpan.FromSeconds(1))
                .Subscribe(_ =>
                {
                    LastGameTimeUpdate();
                }).AddTo(gameObject));
            }
        }

        /// <summary>
        /// Public and called by the per-second timer. It reads the shared model, so it reflects any
        /// LastGameTime the info response wrote.
        /// </summary>
        public void LastGameTimeUpdate()
        {
            
            // LastGameTime update
            if (0 < _privateTableViewModel.HandCount)
            {   
                // Elapsed time is cut to whole minutes with a floor of one: 30 seconds gives 1
                // minute, and 5 minutes 59 seconds gives 5.
                var lastRoundTimeSpan = ManageObjectFacade.TimeZoneService.GetTimeSpanByBefor(_privateTableViewModel.LastGameTime);
                int spanMinutes = Math.Max((int)lastRoundTimeSpan.TotalMinutes, 1);
                TimeSpan ts = TimeSpan.FromMinutes(spanMinutes);
                
                _privateTableDetailView.LastGameTimeText.text = StringTableHelper.FromStringTable("TimeBefore", StringTableHelper.FromStringTable(ts, true));
            }
            else
            {                
                // With no hands counted, the "NotExist" label is shown instead of an elapsed time.
                _privateTableDetailView.LastGameTimeText.text = StringTableHelper.FromStringTable("NotExist");
            }

            // Both branches use the pause colour, so a table that stopped playing between redraws
            // loses the play colour.
            _privateTableDetailView.LastGameTimeText.color = _privateTableDetailView.PauseTextColor;
        }

        public override void Hide()
        {
            // The following DisableButtons disposes this showing's clicks, info listener and
            // timers, so a later response or tick cannot change the hidden popup.
            base.Hide();

            DisableButtons();
        }

        private void DisableButtons()
        {
            // Setting the field to null makes a repeat call skip disposal, while the four buttons
            // are still hidden each time.
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
            DisableButton(_privateTableDetailView.BlueButton);
            DisableButton(_privateTableDetailView.RedButton);
            DisableButton(_privateTableDetailView.PrivateTableCloseButton);
            DisableButton(_privateTableDetailView.LeavePrivateMemberButton);
        }
    }
}
