/*
 * Shows a popup for adding chips to one member of a private table. Show takes a sender, a table
 * and a member, fills the header, and sets the step size from the table's big blind. The step
 * buttons, the reset button and the text field all write one ReactiveProperty, and its subscriber
 * reformats the field on every change. OnAddChip runs from the add button or when the field is
 * submitted; it asks for confirmation in a modal alert, and only on Yes does it send the request
 * through the sender and hide the popup. Initialize must run before Show, because Show writes
 * through the view that Initialize looks up.
 */
using Assets.Scripts.GameDataModels.PrivateTable;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup.PrivateTable;
using Assets.Scripts.Util;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupMemberChipsPlus : PopupSub
    {
        public Transform _hideCheckTransform = null;

        MemberChipsPlusView _memberChipsPlusView;
        SocketClientProtocolTableSender _sender;
        PrivateTableViewModel _privateTable;
        PrivateMemberViewModel _member;
        /// <summary>
        /// Amount to add, in chips. Every button and the text field write here, and the subscriber
        /// set in Initialize keeps the field's text formatted.
        /// </summary>
        ReactiveProperty<long> _currentSettingChips = new ReactiveProperty<long>();
        /// <summary>
        /// Step for the One button, set in Show from the big blind. It is zero until Show reaches
        /// that point, so the step buttons add nothing before then.
        /// </summary>
        long _defaultChips = 0;

        public override void Initialize()
        {
            base.Initialize();
            SetHideCheckTransform(_hideCheckTransform);
            _memberChipsPlusView = GetComponentInChildren<MemberChipsPlusView>();

            _memberChipsPlusView.ResetButton.onClick.AsObservable().Subscribe(_ => OnReset()).AddTo(gameObject);
            _memberChipsPlusView.OneButton.onClick.AsObservable().Subscribe(_ => OnOne()).AddTo(gameObject);
            _memberChipsPlusView.TenButton.onClick.AsObservable().Subscribe(_ => OnTen()).AddTo(gameObject);
            _memberChipsPlusView.HundredButton.onClick.AsObservable().Subscribe(_ => OnHundred()).AddTo(gameObject);
            _memberChipsPlusView.ThousandButton.onClick.AsObservable().Subscribe(_ => OnThousand()).AddTo(gameObject);
            _memberChipsPlusView.CloseButton.onClick.AsObservable().Subscribe(_ => Hide()).AddTo(gameObject);
            _memberChipsPlusView.AddChipButton.onClick.AsObservable().Subscribe(_ => OnAddChip()).AddTo(gameObject);
            // A UniRx ReactiveProperty emits its current value when subscribed, so the field shows
            // the formatted zero at once and is reformatted after each change.
            _currentSettingChips.Subscribe(SetCost).AddTo(gameObject);

            // on select input field
            _memberChipsPlusView.CostInput.OnSelectAsObservable().Subscribe(_ =>
            {
                // While the field has focus it holds the raw number instead of the formatted text,
                // so the user edits plain digits that long.TryParse can read back.
                _memberChipsPlusView.CostInput.text = _currentSettingChips.Value.ToString();
            }).AddTo(gameObject);
            // on input field submit
            _memberChipsPlusView.CostInput.OnDone.AsObservable().Subscribe(cost => {
                long tempCost;
                if (long.TryParse(cost, out tempCost))
                {
                    // The force-notify makes the field reformat even when the typed number equals
                    // the stored one. Submitting a valid number then opens the confirmation
                    // directly.
                    _currentSettingChips.SetValueAndForceNotify(tempCost);
                    OnAddChip();
                }
                else
                {
                    // Text that can't be parsed, such as an empty field or letters, leaves the
                    // amount unchanged and only restores its formatted display.
                    SetCost(_currentSettingChips.Value);
                }
            }).AddTo(gameObject);
            // on input field end edit
            _memberChipsPlusView.CostInput.OnEndEditAsObservable().Subscribe(cost => {
                long tempCost;
                if (long.TryParse(cost, out tempCost))
                {
                    // Ending the edit keeps a valid number but does not ask for confirmation.
                    _currentSettingChips.SetValueAndForceNotify(tempCost);
                }
                else
                {
                    SetCost(_currentSettingChips.Value);
                }
            }).AddTo(gameObject);
        }

        void SetCost(long settingChips)
        {
            _memberChipsPlusView.CostInput.text = settingChips.VirtualCurrencyFormatString(CurrencyFormat.All);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            // With fewer than three arguments, or with any of the wrong type below, Show stops
            // after the base call and the fields keep whatever an earlier Show set.
            if (data.Length < 3)
            {
                return;
            }
            _sender = data[0] as SocketClientProtocolTableSender;
            _privateTable = data[1] as PrivateTableViewModel;
            _member = data[2] as PrivateMemberViewModel;

            if (_sender == null || _privateTable == null || _member == null)
            {
                return;
            }

            _memberChipsPlusView.AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(_member.AvatarId);
            _memberChipsPlusView.NickNameText.text = _member.NickName;
            _memberChipsPlusView.MemberChipText.text = _member.TotalBalance.VirtualCurrencyFormatString(CurrencyFormat.All);

            // Each opening starts from an amount of zero.
            OnReset();

            _defaultChips = GetChipsByBb(_privateTable.Stake.BigBlind);

            // The button labels show the four steps. With a big blind of 50 the step is 100, so
            // the labels read 100, 1000, 10000 and 100000 in contracted form.
            _memberChipsPlusView.OneText.text = _defaultChips.VirtualCurrencyFormatString(CurrencyFormat.Contraction);
            _memberChipsPlusView.TenText.text = (10 * _defaultChips).VirtualCurrencyFormatString(CurrencyFormat.Contraction);
            _memberChipsPlusView.HundredText.text = (100 * _defaultChips).VirtualCurrencyFormatString(CurrencyFormat.Contraction);
            _memberChipsPlusView.ThousandText.text = (1000 * _defaultChips).VirtualCurrencyFormatString(CurrencyFormat.Contraction);
        }

        /// <summary>
        /// Maps the big blind to the power of ten one digit longer than it: 2–9 gives 10, 10–99
        /// gives 100, and so on up to 10000–99999, which gives 100000. A big blind below 2 or above
        /// 99999 gives 0, so every step button then adds nothing and only typed amounts can be
        /// sent.
        /// </summary>
        long GetChipsByBb(long bigBlind)
        {
            if (IsWithIn(bigBlind, 2, 9))
            {
                return 10;
            }
            else if (IsWithIn(bigBlind, 10, 99))
            {
                return 100;
            }
            else if (IsWithIn(bigBlind, 100, 999))
            {
                return 1000;
            }
            else if (IsWithIn(bigBlind, 1000, 9999))
            {
                return 10000;
            }
            else if (IsWithIn(bigBlind, 10000, 99999))
            {
                return 100000;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Both ends of the range are inclusive.
        /// </summary>
        bool IsWithIn(long value, long min, long max)
        {
            return value >= min && value <= max;
        }

        void OnReset()
        {
            _currentSettingChips.Value = 0;
        }

        void OnOne()
        {
            _currentSettingChips.Value += _defaultChips;
        }

        void OnTen()
        {
            _currentSettingChips.Value += 10 * _defaultChips;
        }

        void OnHundred()
        {
            _currentSettingChips.Value += 100 * _defaultChips;
        }

        void OnThousand()
        {
            _currentSettingChips.Value += 1000 * _defaultChips;
        }

        void OnAddChip()
        {
            // A zero or negative amount, including a negative typed number, opens no dialog.
            if (_currentSettingChips.Value > 0)
            {
                // The message gets the contracted amount, the member's nickname, and the member's
                // MemberChips plus the amount as the total after the addition.
                PrefabsSource.SystemAlert
                    .SetMessage("AlertLabel",
                                "AskPrivateTableAddChip",
                                new object[] {
                                    _currentSettingChips.Value.VirtualCurrencyFormatString(CurrencyFormat.Contraction),
                                    _member.NickName,
                                    (_member.MemberChips + _currentSettingChips.Value).VirtualCurrencyFormatString(CurrencyFormat.Contraction),
                                },
                                PrefabsSource.ButtonType.All,
                                new string[] { "ButtonNo", "ButtonYes" },
                                (type, isTimeOut) =>
                                {
                                    // Only the Ok result sends the request; any other button type
                                    // leaves the popup open with the amount unchanged.
                                    if (type == PrefabsSource.ButtonType.Ok)
                                    {
                                        // The amount is read when Yes is pressed, not when the
                                        // dialog opened. The hero's user id is sent along with the
                                        // table and member ids.
                                        _sender.AddMemberChips(_currentSettingChips.Value, _privateTable.Id, _member.Id, ManageObjectFacade.HeroModel.UserId);
                                        Hide();
                                    }
                                })
                    .SetDialog(PrefabsSource.DialogType.Modal);
            }
        }
    }
}
