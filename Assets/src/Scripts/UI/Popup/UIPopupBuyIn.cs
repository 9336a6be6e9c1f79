/*
 * Lets the player choose how many chips to bring to a table, either when taking a seat (BuyIn) or
 * when topping up (AddChip). Show needs exactly three arguments: a PopupBuyInRequest, a
 * SocketClientProtocolTableSender and a TableViewModel. SliderSetting then derives the slider
 * range from the request and, for BuyIn only, starts a countdown that submits on its own when it
 * runs out. The slider value is the state every submit reads, and the Minus/Plus buttons, dragging
 * and typed input all change it. OK routes to SendBuyin (TakeSeat) or SendAddChip
 * (BuyInChangeRequest), while close and cancel send ReserveSeatCancel; every path ends in Hide,
 * which stops the countdown.
 */
using System;
using System.Linq;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Services;
using Assets.Scripts.Util;
using Weltador.Common;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = Assets.Scripts.Util.Debug;

namespace Assets.Scripts.UI.Popup 
{
    public class UIPopupBuyIn : PopupSub
    {
        public enum BuyinType
        {
            BuyIn,
            AddChip
        }

        /// <summary>
        /// Seconds the BuyIn countdown shows before SendBuyin fires automatically.
        /// </summary>
        private const int TimeLimitSec = 10;
        public CanvasGroup BuyInSliderGroup;
        public Slider BuyInSlider;
        public Button CloseButton;
        public Button OkButton;
        public TextExtension OkButtonText;
        public Button CancelButton;
        public Button MinusButton;
        public Button PlusButton;
        public TextExtension TitleText;
        public TextExtension SmallBlindText;
        public TextExtension BigBlindText;
        public TextExtension BuyInText;
        public GameObject TimerObject;
        public TextExtension TimerText;
        public Button _hideCheckTransformButton;
        public Button BuyinButton;
        public InputFieldExtension BuyinInpuField;
        private PopupBuyInRequest _buyInrequest;
        private global::Assets.Scripts.GameDataModels.Table.TableViewModel _tableViewModel;
        private SocketClientProtocolTableSender _tableClientProtocolTableSender;
        /// <summary>
        /// Countdown subscription, or null when none runs; DisposeTimer is called from Hide and at
        /// the start of SliderSetting so a re-shown popup never runs two timers.
        /// </summary>
        private IDisposable _disposeTimer;
        public AvailableBalanceComponent AvailableBalance;

        public override void Show(params object[] data)
        {
            base.Show(data);

            // With a wrong argument count, or when the request or sender cast fails below, the
            // popup stays shown but the slider is not configured.
            if (data.Count() != 3)
            {
                return;
            }

            _buyInrequest = data[0] as PopupBuyInRequest;

            _tableClientProtocolTableSender = data[1] as SocketClientProtocolTableSender;
            _tableViewModel = data[2] as TableViewModel;

            if (_buyInrequest == null ||
                _tableClientProtocolTableSender == null)
            {
                return;
            }

            SetActiveInputField(false);
            SliderSetting();
            // The available balance is shown only when a view model was passed and the table is a
            // ring or dump table.
            AvailableBalance.gameObject.SetActive(_tableViewModel != null && (_tableViewModel.IsRing || _tableViewModel.IsDumpTable));
        }

        public override void Hide()
        {
            DisposeTimer();

            base.Hide();
        }

        private void DisposeTimer()
        {
            if (_disposeTimer == null)
            {
                return;
            }

            _disposeTimer.Dispose();
            _disposeTimer = null;
        }

        public override void Initialize()
        {
            base.Initialize();

            DoInitialize();

            IsImportant = true;

            CloseButton.onClick.AsObservable().Subscribe(_ =>
            {
                OnCancel();
            }).AddTo(gameObject);

            CancelButton.onClick.AsObservable().Subscribe(_ =>
            {
                OnCancel();
            }).AddTo(gameObject);

            // OnCancel already hides, so this path calls Hide twice.
            _hideCheckTransformButton.onClick.AsObservable().Subscribe(_ =>
            {
                OnCancel();
                Hide();
            }).AddTo(gameObject);

            OkButton.onClick.AsObservable().Subscribe(_ =>
            {
                if (_buyInrequest.BuyinType.Equals(BuyinType.BuyIn))
                {
                    SendBuyin();
                }
                else
                {
                    SendAddChip();
                }
            }).AddTo(gameObject);

            // Minus and Plus jump straight to the ends of the range rather than stepping.
            MinusButton.onClick.AsObservable().Subscribe(_ =>
            {
                BuyInSlider.value = BuyInSlider.minValue;
            }).AddTo(gameObject);

            PlusButton.onClick.AsObservable().Subscribe(_ =>
            {
                BuyInSlider.value = BuyInSlider.maxValue;
            }).AddTo(gameObject);

            BuyInSlider.onValueChanged.AsObservable().Subscribe(value =>
            {
                // The float slider value goes through decimal and is cast to long, which drops any
                // fraction before formatting.
                BuyInText.text = _tableViewModel.IsVirtualChip
                    ? StringTableHelper.VirtualCurrencyFormatString((long)Convert.ToDecimal(value), CurrencyFormat.Contraction)
                    : StringTableHelper.CurrencyFormatString((long)Convert.ToDecimal(value), CurrencyFormat.Contraction);
            }).AddTo(gameObject);

            BuyinButton.onClick.AsObservable().Subscribe(_ =>
            {
                SetActiveInputField(true);
            }).AddTo(gameObject);

            BuyinInpuField.OnEndEdit.AsObservable().Subscribe(_ =>
            {
                SetActiveInputField(false);
            }).AddTo(gameObject);

            BuyinInpuField.OnDone.AsObservable().Subscribe(value =>
            {
                // Same bounds as SliderSetting. Example: LastSaveBalance 0, MinValue 100, MaxValue
                // -1, UserBalance 500 gives min 100 and max 500. Typing 50 closes the field and
                // leaves the slider unchanged, 900 becomes 500, and text that does not parse as a
                // long becomes 500.
                var inputMin = Math.Max(_buyInrequest.LastSaveBalance, _buyInrequest.MinValue);
                var inputMax = Math.Max(inputMin, _buyInrequest.MaxValue == -1 ? _buyInrequest.UserBalance : Math.Min(_buyInrequest.MaxValue, _buyInrequest.UserBalance));

                Debug.Log(string.Format("MinValue : {0} / MaxValue : {1}", inputMin, inputMax));
                var inputValue = 0L;
                if (!long.TryParse(value, out inputValue))
                {
                    inputValue = inputMax;
                }

                if (inputValue <= 0 || inputValue < inputMin)
                {
                    SetActiveInputField(false);
                    return;
                }

                if (inputValue > inputMax)
                {
                    inputValue = inputMax;
                }

                BuyInSlider.value = inputValue;

            }).AddTo(gameObject);
        }

        private void DoInitialize()
        {
            if (BuyinInpuField != null)
            {
                BuyinInpuField.SetValidateInput(OnValidateInput);
            }
        }

        /// <summary>
        /// Unity input validation hook: returning '\0' rejects the typed character, so only the
        /// digits 0 to 9 get through.
        /// </summary>
        private char OnValidateInput(string text, int textIndex, char addedChar)
        {
            // 숫자가 아니면 입력 취소.
            if (addedChar < '0' || addedChar > '9')
            {
                BuyinInpuField.text = text;
                addedChar = '\0';
            }
            return addedChar;
        }

        private void SliderSetting()
        {
            DisposeTimer();

            // BuyIn, and AddChip with the TimeBank flag, both use the buy-in title; any other
            // AddChip uses the add-chips title.
            TitleText.text = (_buyInrequest.BuyinType.Equals(BuyinType.BuyIn)) ?
                StringTableHelper.FromStringTable("OptionTabBuyIn") :
                (_buyInrequest.AutoActionFlag.Equals(AutoActionFlag.TimeBank)) ?
                    StringTableHelper.FromStringTable("OptionTabBuyIn") :
                    StringTableHelper.FromStringTable("HandSummaryAddChips");

            OkButtonText.text = (_buyInrequest.BuyinType.Equals(BuyinType.BuyIn)) ?
                StringTableHelper.FromStringTable("DataGridPlayersLabelStart") :
                StringTableHelper.FromStringTable("ButtonOK");

            // The minimum is the larger of the last saved balance and the request minimum, and
            // SmallBlindText shows it.
            var minValue = Math.Max(_buyInrequest.LastSaveBalance, _buyInrequest.MinValue);
            SmallBlindText.text = _tableViewModel.IsVirtualChip
                ? StringTableHelper.VirtualCurrencyFormatString(minValue, CurrencyFormat.Contraction)
                : StringTableHelper.CurrencyFormatString(minValue, CurrencyFormat.Contraction);

            BuyInSlider.minValue = minValue;

            // A MaxValue of -1 means no cap beyond UserBalance. Max is never below min: with min
            // 200, MaxValue 1000 and UserBalance 150, max is 200.
            var maxValue = Math.Max(minValue, _buyInrequest.MaxValue == -1 ? _buyInrequest.UserBalance : Math.Min(_buyInrequest.MaxValue, _buyInrequest.UserBalance));
            BuyInSlider.maxValue = maxValue;
            BigBlindText.text = _tableViewModel.IsVirtualChip
                ? StringTableHelper.VirtualCurrencyFormatString(maxValue, CurrencyFormat.Contraction)
                : StringTableHelper.CurrencyFormatString(maxValue, CurrencyFormat.Contraction);

            // BuyIn starts at the minimum and AddChip starts at the maximum.
            BuyInSlider.value = (_buyInrequest.BuyinType.Equals(BuyinType.BuyIn)) ? BuyInSlider.minValue : BuyInSlider.maxValue;

            // When min equals max there is nothing to choose, so the slider is dimmed and stops
            // receiving input.
            if (minValue.Equals(maxValue))
            {
                BuyInSliderGroup.alpha = 0.5f;
                BuyInSliderGroup.blocksRaycasts = false;
            }
            else
            {
                BuyInSliderGroup.alpha = 1f;
                BuyInSliderGroup.blocksRaycasts = true;
            }

            TimerObject.SetActive(_buyInrequest.BuyinType.Equals(BuyinType.BuyIn));

            if (!_buyInrequest.BuyinType.Equals(BuyinType.BuyIn))
            {
                return;
            }

            // Shows 10 at once. Interval first emits 0 after one second, so count + 1 counts up
            // from 1 and the tenth tick reaches 0 and submits.
            TimeUpdate(0);
            _disposeTimer = Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(count =>
            {
                TimeUpdate(count + 1);
            }).AddTo(gameObject);
        }

        /// <summary>
        /// Converts elapsed ticks into remaining seconds. At zero or below it submits the buy-in,
        /// which hides the popup and disposes the timer.
        /// </summary>
        private void TimeUpdate(long timeCount)
        {
            var time = TimeLimitSec - timeCount;

            TimerText.text = time.ToString();

            if (time > 0)
            {
                return;
            }

            SendBuyin();
        }

        private void SendBuyin()
        {
            // The percent is taken against the slider maximum before the MaxValue clamp below.
            // Example: 300 with a max of 500 gives 60.
            var value = Math.Min((long)BuyInSlider.value, _buyInrequest.UserBalance);
            var buyIn = (int)((value / BuyInSlider.maxValue) * 100);

            if (_buyInrequest.MaxValue != -1 && value > _buyInrequest.MaxValue)
            {
                value = _buyInrequest.MaxValue;
            }

            // Takes the seat with the chosen amount and the PostBlinds auto-action flag.
            _tableClientProtocolTableSender.TakeSeat(_buyInrequest.TableId, ManageObjectFacade.HeroModel.UserId, _buyInrequest.SeatIndex, value, AutoActionFlag.PostBlinds);

            // Stores the chosen share of the maximum on the table view model.
            _tableViewModel.BuyinPercent = buyIn;
            Hide();
        }

        private void SendAddChip()
        {
            var value = Math.Min((long)BuyInSlider.value, _buyInrequest.UserBalance);

            // When a cap exists and the slider sits at its maximum, MaxValue itself is sent in
            // place of the balance-clamped value.
            if (_buyInrequest.MaxValue != -1 && BuyInSlider.value.Equals(BuyInSlider.maxValue))
            {
                value = _buyInrequest.MaxValue;
            }

            _tableClientProtocolTableSender.BuyInChangeRequest(_buyInrequest.TableId, ManageObjectFacade.HeroModel.UserId, value);

            Hide();
        }

        /// <summary>
        /// The reserve-cancel request goes out only when a sender exists and the table id is not
        /// Guid.Empty; the popup hides either way.
        /// </summary>
        private void OnCancel()
        {
            if (_tableClientProtocolTableSender != null &&
                !_buyInrequest.TableId.Equals(Guid.Empty))
            {
                _tableClientProtocolTableSender.ReserveSeatCancel(_buyInrequest.TableId, ManageObjectFacade.HeroModel.UserId);
            }

            Hide();
        }

        /// <summary>
        /// Swaps the amount label and its button for the text field (true) or back (false). On
        /// opening, the field is cleared and focused. It does nothing if either the button or the
        /// field reference is missing.
        /// </summary>
        private void SetActiveInputField(bool value)
        {
            if (BuyinButton == null || BuyinInpuField == null)
            {
                return;
            }

            BuyinButton.gameObject.SetActive(!value);
            BuyInText.gameObject.SetActive(!value);
            BuyinInpuField.gameObject.SetActive(value);

            if (value)
            {
                BuyinInpuField.text = string.Empty;
                BuyinInpuField.Select();
            }
        }
    }
}
