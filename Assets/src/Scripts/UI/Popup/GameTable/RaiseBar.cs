/*
 * Drives a poker raise control in which a float SnapSlider holds the bet. Pot-fraction buttons,
 * plus and minus steps, or a typed amount all move it by setting the slider value within its
 * range. Every change then flows through the slider's onValueChanged into ShowAndSnapValue, which
 * records the long amount read through Value and updates the amount text or all-in image. Call
 * SetPotBetAmount and SetBettingRange first, because the pot buttons and the clamping depend on
 * the stored call amount, the pot amount and the slider bounds. Many paths branch on whether
 * ServiceProvider reports ProjectVersion.TwoacePc, which picks the typed-input controls over the
 * plus and minus buttons.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Common;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Weltador.Common;

namespace Assets.Scripts.UI.Popup.GameTable
{
    public class RaiseBar : MonoBehaviour
    {
        public Button PotBy50PerButton;
        public Button PotBy75PerButton;
        public Button PotBy100PerButton;

        public Button AmountButton;
        public Button PlusButton;
        public Button MinusButton;

        public InputFieldExtension AmountInputField;
        public SnapSlider SnapRaiseSlide;

        public TextExtension AmountText;
        public TextExtension AllinText;

        public Image AllinImage;

        /// <summary>
        /// Call amount added on top of every pot-fraction raise in SetSliderValue; set by
        /// SetPotBetAmount.
        /// </summary>
        private long _flatCallAmount;
        /// <summary>
        /// Pot amount of which the pot buttons take a half, two thirds or all.
        /// </summary>
        private long _maxPotRaiseBetAmount;

        /// <summary>
        /// Exact maximum bet kept as a long. ShowAndSnapValue reports it when the slider sits at
        /// maxValue, because a float slider value can't hold every long; 16,777,217, for example,
        /// has no exact float form.
        /// </summary>
        private long _originMaxBetValue;
        /// <summary>
        /// Amount last recorded by ShowAndSnapValue and returned by Value.
        /// </summary>
        private long _sliderValue;
        /// <summary>
        /// Stored by SetBettingRange; for BLITZ the amount text stays visible at the maximum
        /// instead of the all-in image.
        /// </summary>
        private GameType _gameType;

        /// <summary>
        /// Only the TwoacePc branch of ShowAndSnapValue pushes new amounts here.
        /// </summary>
        public ReactiveProperty<long> SliderValue = new ReactiveProperty<long>();
        public ReactiveProperty<bool> OnlyCall = new ReactiveProperty<bool>();

        /// <summary>
        /// Invoked after a typed amount is accepted, so it must be assigned before the input field
        /// can be submitted.
        /// </summary>
        public DelegateActionRaise ActionRaise;
        
        /// <summary>
        /// Chooses the virtual-currency formatter for AmountText instead of the regular currency
        /// one.
        /// </summary>
        public bool IsVirtual { get; set; }

        public long Value
        {
            get { return _sliderValue; }
        }

        void Awake()
        {
            // Each pot button passes a pot fraction to SetValueByPot; AddTo ties the subscriptions
            // to this GameObject's lifetime.
            PotBy50PerButton.onClick.AsObservable().Subscribe(_ => { SetValueByPot(PotByPer.PotBy1Per2); }).AddTo(gameObject);
            PotBy75PerButton.onClick.AsObservable().Subscribe(_ => { SetValueByPot(PotByPer.PotBy2Per3); }).AddTo(gameObject);
            PotBy100PerButton.onClick.AsObservable().Subscribe(_ => { SetValueByPot(PotByPer.PotBy1); }).AddTo(gameObject);
            // Value changes made from code also arrive here, so the shown amount follows every
            // path that moves the slider.
            SnapRaiseSlide.onValueChanged.AsObservable().Subscribe(ShowAndSnapValue).AddTo(gameObject);

            // TwoacePc uses the typed amount field; other versions step by one big blind with the
            // plus and minus buttons.
            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                InputAmountBinding();
            }
            else
            {
                PlusButton.OnClickAsObservable().Subscribe(_ =>
                {
                    SetBigblindBettingAmount(true);
                }).AddTo(gameObject);
                MinusButton.OnClickAsObservable().Subscribe(_ =>
                {
                    SetBigblindBettingAmount(false);
                }).AddTo(gameObject);
            }
        }

        /// <summary>
        /// Steps the slider by one SnapRaiseSlide.BigBlind and clamps at the range ends; for
        /// example, value 900, big blind 200 and max 1000 give 1000. The local variable hides the
        /// _sliderValue field, so the field only changes through ShowAndSnapValue.
        /// </summary>
        private void SetBigblindBettingAmount(bool isPlus)
        {
            float _sliderValue = 0f;

            if (isPlus)
            {
                _sliderValue = SnapRaiseSlide.value + SnapRaiseSlide.BigBlind;
                SnapRaiseSlide.value = _sliderValue >= SnapRaiseSlide.maxValue ? SnapRaiseSlide.maxValue : _sliderValue;
            }
            else
            {
                _sliderValue = SnapRaiseSlide.value - SnapRaiseSlide.BigBlind;
                SnapRaiseSlide.value = _sliderValue <= SnapRaiseSlide.minValue ? SnapRaiseSlide.minValue : _sliderValue;
            }
        }

        /// <summary>
        /// AmountButton opens the field prefilled with Value. Each frame while it is focused, the
        /// parsed text moves the slider live, and OnDone applies the final value and raises. Text
        /// that fails long.TryParse is ignored on both paths.
        /// </summary>
        private void InputAmountBinding()
        {
            AmountInputField.SetCharacterValidation(InputField.CharacterValidation.Integer);

            AmountButton.OnClickAsObservable().Subscribe(_ =>
            {
                AmountInputField.gameObject.SetActive(true);
                AmountInputField.text = Value.ToString();
                AmountInputField.Select();
            }).AddTo(gameObject);

            AmountInputField.OnDone.AsObservable().Subscribe(value =>
            {
                long inputValue = 0;
                if (long.TryParse(value, out inputValue))
                {
                    // The flag is set before the slider value changes, so it is already in place
                    // when onValueChanged fires.
                    SnapRaiseSlide.IsInputValue = true;
                    AmountInputField.gameObject.SetActive(false);
                    SetInputAmountValue(inputValue);
                    // Raises with whatever the slider holds after the range clamp.
                    ActionRaise();
                }
            }).AddTo(gameObject);

            Observable.EveryUpdate().Where(_ => AmountInputField.isFocused).Subscribe(_ =>
            {
                long value = 0;
                if (long.TryParse(AmountInputField.text, out value))
                {
                    SnapRaiseSlide.IsInputValue = true;
                    SetInputAmountValue(value);
                }
            }).AddTo(gameObject);
        }

        /// <summary>
        /// Handles every slider change: at maxValue the stored exact maximum is used, and any other
        /// float is truncated to long.
        /// </summary>
        public void ShowAndSnapValue(float value)
        {
            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                if (value.Equals(SnapRaiseSlide.maxValue))
                {
                    _sliderValue = _originMaxBetValue;
                    SliderValue.Value = _originMaxBetValue;
                }
                else
                {
                    _sliderValue = (long)value;
                    SliderValue.Value = (long)value;
                }

                // TwoacePc shows the full amount (CurrencyFormat.All) and keeps the input field
                // open only while it is focused, so the live edits from the per-frame loop don't
                // close it.
                AmountText.text = IsVirtual
                    ? StringTableHelper.VirtualCurrencyFormatString(_sliderValue, CurrencyFormat.All)
                    : StringTableHelper.CurrencyFormatString(_sliderValue, CurrencyFormat.All);

                if (!AmountInputField.isFocused)
                {
                    AmountInputField.gameObject.SetActive(false);
                }
            }
            else
            {
                // Other versions use the contracted currency format and do not update SliderValue.
                AmountText.text = IsVirtual
                    ? StringTableHelper.VirtualCurrencyFormatString(_sliderValue, CurrencyFormat.Contraction)
                    : StringTableHelper.CurrencyFormatString(_sliderValue, CurrencyFormat.Contraction);

                if (value.Equals(SnapRaiseSlide.maxValue))
                {
                    _sliderValue = _originMaxBetValue;

                    // At the maximum, non-BLITZ games swap the amount text for the all-in image;
                    // the branch below a maximum value swaps them back.
                    if (_gameType != GameType.BLITZ)
                    {
                        AmountText.gameObject.SetActive(false);
                        AllinImage.gameObject.SetActive(true);
                    }
                    else
                    {
                        AmountText.text = IsVirtual ? StringTableHelper.VirtualCurrencyFormatString(_sliderValue, CurrencyFormat.Contraction) : StringTableHelper.CurrencyFormatString(_sliderValue, CurrencyFormat.Contraction);
                    }
                }
                else
                {
                    _sliderValue = (long)value;
                    AmountText.text = IsVirtual
                    ? StringTableHelper.VirtualCurrencyFormatString(_sliderValue, CurrencyFormat.Contraction)
                    : StringTableHelper.CurrencyFormatString(_sliderValue, CurrencyFormat.Contraction);


                    AmountText.gameObject.SetActive(true);
                    AllinImage.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Pot fractions chosen by the three pot buttons.
        /// </summary>
        private enum PotByPer
        {
            PotBy1Per2,
            PotBy2Per3,
            PotBy1
        }

        /// <summary>
        /// For a pot of 1000, the half is 500 and the full is 1000. The two-thirds case computes
        /// 1000/3*2 in decimal, giving 666.66…, which the long cast truncates to 666.
        /// SetSliderValue then adds the call amount and clamps.
        /// </summary>
        private void SetValueByPot(PotByPer potByPer)
        {
            switch (potByPer)
            {
                case PotByPer.PotBy1Per2:
                    SetSliderValue(_maxPotRaiseBetAmount / 2);
                    break;
                case PotByPer.PotBy2Per3:
                    SetSliderValue((long)(Convert.ToDecimal(_maxPotRaiseBetAmount) / 3 * 2));
                    break;
                case PotByPer.PotBy1:
                    SetSliderValue(_maxPotRaiseBetAmount);
                    break;
                default:
                    break;
            }

            // Closes the typed-amount field once a button has picked the amount.
            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                AmountInputField.gameObject.SetActive(false);
            }
        }

        private void SetSliderValue(long value)
        {
            // Set Value = Set Value Provided + Flat Call Amount; but if beyond the end of the Slider range it will be set at the end of the Slider range
            var amount = value + _flatCallAmount;

            // Example with range 300–1000: value 500 plus call 200 gives 700, while value 1000
            // plus call 200 gives 1200, which is clamped to 1000.
            var result = (float)Mathf.Clamp(amount, SnapRaiseSlide.minValue, SnapRaiseSlide.maxValue);

            SnapRaiseSlide.value = result;
        }

        /// <summary>
        /// Typed amounts are totals, so unlike SetSliderValue no call amount is added; only the
        /// range clamp applies.
        /// </summary>
        private void SetInputAmountValue(long value)
        {
            var result = (float)Mathf.Clamp(value, SnapRaiseSlide.minValue, SnapRaiseSlide.maxValue);

            SnapRaiseSlide.value = result;
        }

        /// <summary>
        /// Call this before the pot buttons are used, since both values feed SetValueByPot and
        /// SetSliderValue.
        /// </summary>
        public void SetPotBetAmount(long flatCallAmount, long maxPotRaiseBetAmount)
        {
            _flatCallAmount = flatCallAmount;
            _maxPotRaiseBetAmount = maxPotRaiseBetAmount;
        }

        /// <summary>
        /// Sets the slider range and snap step; a bigblind of 0 keeps the slider's existing
        /// BigBlind step.
        /// </summary>
        public void SetBettingRange(long minBetAmount, long maxBetAmount, long snapAmount, GameType gameType, long bigblind=0L)
        {
            _originMaxBetValue = maxBetAmount;
            _gameType = gameType;

            // When min equals max there is no choice: controls are disabled, the range becomes 0
            // to max and the slider goes to max. For example, min = max = 500 with a call of 100
            // gives 600, clamped to 500.
            if (minBetAmount.Equals(maxBetAmount))
            {
                SetInteractable(false);
                SnapRaiseSlide.minValue = 0;
                SnapRaiseSlide.maxValue = maxBetAmount;
                SnapRaiseSlide.SnapValue = snapAmount;

                if (bigblind != 0L)
                {
                    SnapRaiseSlide.BigBlind = bigblind;
                }
                
                SetSliderValue(maxBetAmount);
            }
            else
            {
                SetInteractable(true);
                SnapRaiseSlide.minValue = minBetAmount;
                SnapRaiseSlide.maxValue = maxBetAmount;
                SnapRaiseSlide.SnapValue = snapAmount;

                if (bigblind != 0L)
                {
                    SnapRaiseSlide.BigBlind = bigblind;
                }
            }

            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                AmountInputField.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Toggles the pot buttons and the slider, plus the version's own controls: AmountButton on
        /// TwoacePc, plus and minus elsewhere.
        /// </summary>
        public void SetInteractable(bool isEnable)
        {
            PotBy50PerButton.interactable = isEnable;
            PotBy75PerButton.interactable = isEnable;
            PotBy100PerButton.interactable = isEnable;

            SnapRaiseSlide.interactable = isEnable;

            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                AmountButton.interactable = isEnable;
            }
            else
            {
                PlusButton.interactable = isEnable;
                MinusButton.interactable = isEnable;
            }
        }

        /// <summary>
        /// Only non-TwoacePc versions recolour the amount text.
        /// </summary>
        public void SetColor(Color color)
        {
            if (!ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                AmountText.color = color;
            }
        }

        /// <summary>
        /// Parameterless callback type used for ActionRaise.
        /// </summary>
        public delegate void DelegateActionRaise();
    }
}
