/*
 * Shows a long value on a Text or TextExtension label and, when the value changes, counts the
 * shown number toward it over _chargeTime seconds. Setting Value restarts the _mShowingEnergyTime
 * counter from the number on screen. Update then keeps redrawing from that counter while the shown
 * number differs from the target. Each shown number is also published through ObserverNumber, and
 * Init jumps straight to a value without counting.
 */
namespace Assets.Scripts.UI
{
    using UnityEngine;
    using UnityEngine.UI;
    using UniRx;
    using Util;
    using Arithmetic;

    public class ChargeNumber : MonoBehaviour
    {
        public enum NumberType
        {
            NoneFormat,
            CommaFormat,
            CurrencyFormat
        }

        public NumberType NumType { get { return this._type; } }

        [SerializeField] NumberType _type;
        [SerializeField] CurrencyFormat _currencyFormat = CurrencyFormat.Contraction;
        [SerializeField] TextExtension _textExtension;
        [SerializeField] Text _text;
        [SerializeField] float _chargeTime = 1.0f;

        public string PreDefaultString;


        public readonly ReactiveProperty<long> ObserverNumber = new ReactiveProperty<long>();

        private long _number;
        private long _currentNumber;
        /// <summary>
        /// Every write is pushed to ObserverNumber, so subscribers see each intermediate number as
        /// it is drawn.
        /// </summary>
        private long CurrentNumber
        {
            get { return this._currentNumber; }
            set
            {
                this._currentNumber = value;
                this.ObserverNumber.Value = this._currentNumber;
            }
        }

        private string _comment;
        public bool UseSignText;

        /// <summary>
        /// Components are looked up lazily when not assigned, and TextExtension takes precedence
        /// over Text in every accessor below.
        /// </summary>
        private TextExtension TextExtension { get { if (_textExtension == null) _textExtension = GetComponent<TextExtension>(); return _textExtension; } }
        private Text Text { get { if (_text == null) _text = GetComponent<Text>(); return _text; } }
        public Color Color
        {
            get
            {
                if (TextExtension != null)
                    return TextExtension.color;
                if (Text != null)
                    return Text.color;
                return Color.white;
            }
            set
            {
                if (TextExtension != null)
                    TextExtension.color = value;
                else if (Text != null)
                    Text.color = value;
            }
        }

        public long Value
        {
            get { return _number; }
            set
            {
                // The count starts from the number currently shown, so a change during a running
                // count continues from where it is instead of jumping.
                _mShowingEnergyTime.Start(this._chargeTime, _mShowingEnergyTime.current, value);
                this.CurrentNumber = _mShowingEnergyTime.current;
                this._number = value;
                this.SetViewEnergy();
            }
        }

        readonly GnIncreaseNumber<long, LongMath> _mShowingEnergyTime = new GnIncreaseNumber<long, LongMath>();

        void Update()
        {
            // Stops redrawing once the shown number reaches the target.
            if (this.CurrentNumber != this._number)
                this.SetViewEnergy();
        }

        public void Init(long value, string comment = "")
        {
            this._number = value;
            this._comment = comment;
            this.CurrentNumber = value;
            this.text = this._comment + this.GetNumberFormatText(this.CurrentNumber);
            // Starts the counter with value as both start and end, so nothing is left to count.
            this._mShowingEnergyTime.Start(0.001f, value, value);
        }

        void SetViewEnergy()
        {
            this.CurrentNumber = this._mShowingEnergyTime.current;
            this.text = this._comment + this.GetNumberFormatText(this.CurrentNumber);
        }

        /// <summary>
        /// Formats the number according to _type, then puts PreDefaultString in front. The comment
        /// and the plus sign are added by the callers and the text setter.
        /// </summary>
        public string GetNumberFormatText(long number)
        {
            var res = string.Empty;
            switch (this._type)
            {
                case NumberType.CommaFormat:
                    res = number.CurrencyCommaString();
                    break;
                case NumberType.CurrencyFormat:
                    res = number.CurrencyFormatString(this._currencyFormat);
                    break;
                default:
                    res = number.ToString();
                    break;
            }

            if (!string.IsNullOrEmpty(this.PreDefaultString))
                res = this.PreDefaultString + res;

            return res;
        }

        string text
        {
            get
            {
                if (TextExtension != null)
                    return TextExtension.text;
                if (Text != null)
                    return Text.text;
                // With no label component, this falls back to the target number, with the optional
                // sign.
                return this.UseSignText && this._number > 0 ? string.Format("+{0}", this._number.ToString()) : this._number.ToString();
            }

            set
            {
                // The plus sign depends on the target _number, not the shown one, and goes in
                // front of the comment too. For example, comment "Lv ", NoneFormat and number 5
                // give "+Lv 5".
                if (this.UseSignText && this._number > 0)
                    value = string.Format("+{0}", value);

                if (TextExtension != null)
                    TextExtension.text = value;
                else if (Text != null)
                    Text.text = value;
            }
        }
    }
}
