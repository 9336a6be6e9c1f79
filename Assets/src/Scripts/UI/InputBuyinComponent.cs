/*
 * Toggles a numeric amount input field with a button and limits typed characters to digits.
 * Clicking the button flips the field's visibility, and finishing an edit hides it. Each time the
 * field is shown, its text is cleared and it gets focus.
 */
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{ 
    public class InputBuyinComponent : MonoBehaviour
    {
        public Button BuyInButton;
        public InputFieldExtension InputAmount;

        void Awake()
        {
            BuyInButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    SetActiveInputField(!InputAmount.gameObject.activeSelf);
                }).AddTo(gameObject);

            InputAmount.SetValidateInput(OnValidateInput);

            InputAmount.OnEndEdit.AsObservable()
                       .Subscribe(_ =>
                       {
                           SetActiveInputField(false);
                       }).AddTo(gameObject);
        }

        private char OnValidateInput(string text, int textIndex, char addedChar)
        {
            // Digits pass unchanged; any other character restores the field's text and returns the
            // null character.
            if (addedChar >= '0' && addedChar <= '9')
                return addedChar;

            InputAmount.text = text;
            addedChar = '\0';
            return addedChar;
        }

        public void SetActiveInputField(bool value)
        {
            if (InputAmount == null)
                return;
            
            InputAmount.gameObject.SetActive(value);
            if(value)
            {
                InputAmount.text = string.Empty;
                InputAmount.Select();
            }
            
        }
    }
}
