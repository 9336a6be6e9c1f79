using Assets.Scripts.GameDataModels;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.PopupView
{
    public class PurchaseItemView : MonoBehaviour
    {
        // 닫기 버튼
        public Button ButtonClose;

        // 확인 버튼
        public Button ButtonOk;

        // 취소 버튼
        public Button ButtonCancel;

        // 결제 텍스트 참조
        public Text TextPay;

        // 설명 텍스트
        public Text TextDesc;

        // 투어에이스 루비 표시
        public GameObject CurrencyRuby;

        // 투어에이스 칩 표시
        public GameObject CurrencyChip;

        // 심볼 텍스트
        public Text CurrencySimbolText;

        #region Limited Buy

        // 한정 판매 Item 표시
        public GameObject TextPayLimitedGameObject;

        // 로딩 표시
        public GameObject LoadingGameObject;

        //제한 판매 Item 필드
        public GameObject TextPayLimitedTextFields;

        // 월 표시
        public Text TextPayLimitedMonth;

        // 기간 표시
        public Text TextPayLimitedUsed;

        // 상품 가격 표시
        public Text TextPayLimited;

        #endregion

        /// <summary>
        /// 상품화 3사를 통해서 구매하는 경우, 화면에 표시되는 화폐 단위를 표시
        /// </summary>
        /// <param name="shopItem"></param>
        public void SetCurrency(ShopItem shopItem)
        {
            // Platform items show the ruby or chip icon chosen by MethodType and hide the symbol
            // text. A method that is neither leaves both icons hidden.
            if (shopItem.MarketType.Equals(ItemMarketType.Platform))
            {
                CurrencyRuby.SetActive(shopItem.MethodType == ItemPaymentMethod.RUBY);
                CurrencyChip.SetActive(shopItem.MethodType == ItemPaymentMethod.CHIP);
                CurrencySimbolText.gameObject.SetActive(false);
            }
            else
            {
                // Every other market type hides both icons and shows the item's own CurrencySymbol
                // text instead.
                CurrencyRuby.SetActive(false);
                CurrencyChip.SetActive(false);
                CurrencySimbolText.gameObject.SetActive(true);
                CurrencySimbolText.text = shopItem.CurrencySymbol;
            }
        }
    }
}
