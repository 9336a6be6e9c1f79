/*
 * Lists the members of a private table in a scrolling grid, three per row. It also shows hover
 * tooltips for stakes and topic, the local player's balance and a leave button. Initialize wires
 * the buttons once, and wires avatar clicks after the reusable list first reports its rows
 * created. Show expects a PrivateTableViewModel as data[0]; it resets panel state and subscribes
 * to member and local-balance updates. SetPrivateProfileList turns the member count into a row
 * count and stores the array that UpdatePrivateMember and the avatar clicks read. HideEvent hides
 * the popup and disposes the subscriptions.
 */
using System;
using System.Linq;
using Assets.Scripts.GameDataModels.PrivateTable;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI.Item;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupPrivateTableMemberList : LobbySub
    {
        public Button CloseButton;
        public Button InfoButton;
        public Button SecessionButton;
        public Button Title2Button;
        public TextExtension Title2Text;
        public TextExtension Blind;
        public TextExtension BuyIn;
        public TextExtension DescriptionText;
        public TextExtension TotalBalanceText;
        public GameObject InfoWindow;
        public GameObject DescriptionWindow;
        public ReuseComponent PrivateMemberList;
        public Animator PopupSlider;
        /// <summary>
        /// Flat member array, indexed by row × ColumnCount + slot; null when the table reports no
        /// members.
        /// </summary>
        private Assets.Scripts.GameDataModels.PrivateTable.PrivateMemberViewModel[] _members;

        /// <summary>
        /// Set in Show; the tooltip and leave handlers read it, so they depend on Show having run.
        /// </summary>
        private Assets.Scripts.GameDataModels.PrivateTable.PrivateTableViewModel PrivateTableViewModel;
        private CompositeDisposable _disposable;

        /// <summary>
        /// Members per list row; used both for the row count and for mapping a row to member
        /// indices.
        /// </summary>
        private const int ColumnCount = 3;


        public override void Initialize()
        {
            base.Initialize();

            CloseButton.OnClickAsObservable().Subscribe(_ =>
            {
                // Close does not call Hide here; it only fires the slider's "isRight" trigger.
                PopupSlider.SetTrigger("isRight");
            }).AddTo(this.gameObject);

            PrivateMemberList.UpdateItem = UpdatePrivateMember;
            // Waits for the first true IsCreated and takes it once, so each pooled slot gets one
            // click handler. The handler reads playerProfile.UserId at click time, so it follows
            // whichever member UpdatePrivateMember last bound to that slot.
            PrivateMemberList.IsCreated.ObserveEveryValueChanged(v => v.Value).Where(x => x).Take(1).Subscribe(notUsed =>
            {
                for (var i = 0; i < PrivateMemberList.AutoCreateCount; ++i)
                {
                    var context = PrivateMemberList.GetContext<UIItemPrivateProfileColumn>(i);
                    for (var j = 0; j < context.PlayerProfiles.Length; ++j)
                    {
                        var playerProfile = context.PlayerProfiles[j];
                        playerProfile.AvatarButton.OnClickAsObservable().Subscribe(_ =>
                            {
                                // Your own avatar opens your profile. For other players, buddy
                                // info is used if known, otherwise it is built from the member
                                // list. If the user is not in _members, the click does nothing.
                                if (playerProfile.UserId.Equals(ManageObjectFacade.HeroModel.UserId))
                                {
                                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Profile);
                                }
                                else
                                {
                                    var buddyInformation = ManageObjectFacade.BuddyManager.GetBuddyInformation(playerProfile.UserId);
                                    if (buddyInformation == null)
                                    {
                                        var player = _members.FirstOrDefault(player2 => player2.Id.Equals(playerProfile.UserId));
                                        if (player == null)
                                            return;
                                        buddyInformation = player.GetBuddyInformation();
                                    }

                                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.OtherProfile, buddyInformation);
                                }
                            }).AddTo(this.gameObject);
                    }
                }
            }).AddTo(this.gameObject);

            InfoButton.OnPointerEnterAsObservable().Subscribe(_ =>
            {
                // Blinds are shown as small/big in contracted currency format.
                Blind.text = string.Format("Blind: {0}/{1}",
                    PrivateTableViewModel.Stake.SmallBlind.VirtualCurrencyFormatString
                        (CurrencyFormat.Contraction),
                    PrivateTableViewModel.Stake.BigBlind.VirtualCurrencyFormatString
                        (CurrencyFormat.Contraction));
                // When min and max buy-in are equal, one value is shown; otherwise "min ~ max".
                if (PrivateTableViewModel.Stake.MinBuyIn.Equals(PrivateTableViewModel.Stake.MaxBuyIn))
                {
                    BuyIn.text = string.Format("Buy-in: {0}",
                        PrivateTableViewModel.Stake.MaxBuyIn.VirtualCurrencyFormatString(
                            CurrencyFormat.Contraction));
                }
                else
                {
                    BuyIn.text = string.Format("Buy-in: {0} ~ {1}",
                        PrivateTableViewModel.Stake.MinBuyIn.VirtualCurrencyFormatString(
                            CurrencyFormat.Contraction),
                        PrivateTableViewModel.Stake.MaxBuyIn.VirtualCurrencyFormatString(
                            CurrencyFormat.Contraction));
                }
                InfoWindow.SetActive(true);
            }).AddTo(this.gameObject);


            InfoButton.OnPointerExitAsObservable().Subscribe(_ =>
            {
                InfoWindow.SetActive(false);
            }).AddTo(this.gameObject);

            Title2Button.OnPointerEnterAsObservable().Subscribe(_ =>
            {
                // An empty topic shows a fallback string from the string table.
                if (PrivateTableViewModel.TableForLobby.Topic.Equals(string.Empty))
                {
                    DescriptionText.text = "NullOrEmptyText".FromStringTable();
                }
                else
                {
                    DescriptionText.text = PrivateTableViewModel.TableForLobby.Topic;
                }
                DescriptionWindow.SetActive(true);
            }).AddTo(this.gameObject);

            Title2Button.OnPointerExitAsObservable().Subscribe(_ =>
            {
                DescriptionWindow.SetActive(false);
            }).AddTo(this.gameObject);


            // Slides the panel away and asks for confirmation in a modal dialog. Ok leaves the
            // table by Id, and Cancel calls Show again with the same model to bring the panel
            // back.
            SecessionButton.OnClickAsObservable().Subscribe(_ =>
            {
                PopupSlider.SetTrigger("isRight");
                SystemAlert.SetMessage("ButtonLeave", "PrivateTableLeaveMember", ButtonType.All
                    , new[] {"ButtonCancel", "ButtonLeave" }
                , (buttonType, isTimeOut) =>
                {
                    if (buttonType == ButtonType.Ok)
                    {
                        ManageObjectFacade.MultiTableManager.LeavePrivateButton(
                            PrivateTableViewModel.Id);
                    }
                    else if (buttonType == ButtonType.Cancel)
                    {
                        Show(PrivateTableViewModel);
                    }
                }).SetDialog(DialogType.Modal);
            }).AddTo(this.gameObject);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            // Called without data, the popup hides at once and nothing below runs.
            if (data.Length.Equals(0))
            {
                Hide();
                return;
            }

            // Resets the animator to layer 0 fully weighted and layer 1 off.
            PopupSlider.SetLayerWeight(0, 1f);
            PopupSlider.SetLayerWeight(1, 0f);
            // data[0] must be a PrivateTableViewModel, or the cast throws.
            PrivateTableViewModel = (PrivateTableViewModel)data[0];
            InfoButton.gameObject.SetActive(true);
            InfoWindow.gameObject.SetActive(false);
            // The owner gets no leave button.
            SecessionButton.gameObject.SetActive(!(PrivateTableViewModel.IsOwner));
            DescriptionWindow.SetActive(false);

            // Drops the previous subscriptions first, so showing again (as the Cancel path does)
            // does not stack them.
            InitDispose();
            _disposable = new CompositeDisposable();

            PrivateTableViewModel.RegisteredMembers.ObserveEveryValueChanged(v => v.Value).Subscribe(members =>
            {
                // Title reads "name(count)", with a count of 0 when the member array is null.
                Title2Text.text = string.Format("{0}({1})", PrivateTableViewModel.Name,
                    "FilterTypeTourneyPlayersUnit".FromStringTable(members == null ? 0 : members.Length));
                SetPrivateProfileList(members);
            }).AddTo(_disposable);

            
            // Only updates for the local member change the balance text.
            PrivateTableViewModel.LastUpdatedMember.Where(player => player.IsLocal).Subscribe(member =>
            {
                TotalBalanceText.text = member.TotalBalance.VirtualCurrencyFormatString(CurrencyFormat.All);
            }).AddTo(_disposable);

            // Sets the balance at once when the local member is already known; otherwise the text
            // waits for a local update.
            if (PrivateTableViewModel.LocalMember.Value != null)
            {
                TotalBalanceText.text =
                    PrivateTableViewModel.LocalMember.Value.TotalBalance.VirtualCurrencyFormatString(
                        CurrencyFormat.All);
            }
            // Returns the list to its start position for each Show.
            PrivateMemberList.ResetPosition();

        }
		
		/// <summary>
		/// Hide alone, as Show calls it on empty data, leaves _disposable in place; this method
		/// also disposes it.
		/// </summary>
		public void HideEvent()
        {
            Hide();
            InitDispose();
        }

        private void InitDispose()
        {
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
        }
        /// <summary>
        /// Row index maps to members by ColumnCount. For example, row 2 covers members 6–8, and
        /// with 7 members it shows slot 0 (member 6) and hides slots 1 and 2.
        /// </summary>
        private void UpdatePrivateMember(int index, GameObject go)
        {
            var memberIndex = ColumnCount * index;
            var column = go.GetComponent<UIItemPrivateProfileColumn>();
            for (var i = 0; i < ColumnCount; ++i)
            {
                var playerProfile = column.PlayerProfiles[i];
                var realMemberIndex = memberIndex + i;
                if (realMemberIndex >= _members.Length)
                {
                    playerProfile.gameObject.SetActive(false);
                }
                else
                {
                    playerProfile.gameObject.SetActive(true);
                    var member = _members[realMemberIndex];
                    playerProfile.UserId = member.Id;
                    playerProfile.NickNameText.text = member.NickName;
                    playerProfile.AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(member.AvatarId);
                    playerProfile.IsOwnerGameObject.SetActive(member.IsOwner);
                    playerProfile.IsPlayingGameObject.SetActive(member.IsPlaying);
                }
            }
        }

        public void SetPrivateProfileList(Assets.Scripts.GameDataModels.PrivateTable.PrivateMemberViewModel[] members)
        {
            // Rows are the member count divided by 3, rounded up: 7 members give 3 rows, and null
            // or empty gives 0.
            var rows = members == null ? 0 : Mathf.CeilToInt(members.Length / (float)ColumnCount);
            PrivateMemberList.SetCount(rows);
            _members = members;
        }
    }
}
