/*
 * Sets up the popup in Awake and fills its range sliders. ViewType should be set after Awake,
 * because Awake swaps PurchaseButtonText for the Text under CloseAndCreateButton, and ViewType
 * writes its label there. SetLayout shows or hides the game settings sections together. Each
 * slider wrapper passes a string array to SetSliderSetting, which hides the slider on null or
 * sizes and labels its points.
 */
using System;
using System.Linq;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI.Popup.PopupView;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Text = UnityEngine.UI.Text;
using Toggle = UnityEngine.UI.Toggle;

namespace Assets.Scripts.UI.Popup.PrivateTable
{
    public partial class PrivateTableSetting : MonoBehaviour
    {
        /// <summary>
        /// awake에서 초기화해줌
        /// </summary>
        private void Awake()
        {
            //방 생성 오픈시 팝업 버튼의 문자열 참조
            PurchaseButtonText = CloseAndCreateButton.GetComponentInChildren<Text>(); //방 생성 끝날시 팝업 버튼의 문자열 참조

            // Caps the title at 15 characters and the topic at 100; pressing done in the title
            // moves focus to the topic input.
            TitleInput.characterLimit = 15;
            TopicInput.characterLimit = 100;

            TitleInput.OnDone.AsObservable().Subscribe(_ => TopicInput.Select()).AddTo(gameObject);
            ApprovalToggle.OnValueChangedAsObservable().Subscribe(ApprovalDescUpdate).AddTo(gameObject);

            ApprovalDescUpdate(ApprovalToggle.isOn); //최초의 텍스트 표시를 위해 실행

            CustomImageObject.SetActive(true);
            TopicObject.gameObject.SetActive(true);
            ApprovalObject.gameObject.SetActive(true);
        }

        /// <summary>
        /// 개방, 승인별 텍스트 표시
        /// </summary>
        /// <param name="isOn">개방, 승인 체크</param>
        private void ApprovalDescUpdate(bool isOn)
        {
            //다국어 처리
            ApprovalDescText.text = isOn ? "PrivateTableApproval".FromStringTable() : "PrivateTableNotApproval".FromStringTable();
        }

        /// <summary>
        /// True shows game type, buy-in, fee, max players and time betting, and picks the blind row
        /// by level as LevelType does. False hides those and both blind rows but leaves Seats as it
        /// was.
        /// </summary>
        public void SetLayout(bool value)
        {
            GameTypeObject.SetActive(value); //홀덤, 료
            if (value)
            {
                var normal = _levelType.Equals(PrivateTableSettingLevelType.Normal);
                BlindLow.SetActive(normal); //표준 발급용 블라인드
                BlindHigh.SetActive(!normal); //커스텀 발급용 블라인드
                Seats.SetActive(!normal); //인원수-비 표준의 경우에만 보여짐
            }
            else
            {
                BlindLow.SetActive(false); //표준 발급용 블라인드
                BlindHigh.SetActive(false); //커스텀 발급용 블라인드
            }
            BuyInObject.SetActive(value); //슬라이드
            FeeObject.SetActive(value);
            MaxPlayerObject.SetActive(value);
            TimeBettingObject.SetActive(value);
        }

        /// <summary>
        /// A null array hides the slider and returns. Otherwise the slider is shown, and with
        /// recreate it gets one point per string. With recreate false the current count is kept, so
        /// only existing points are relabeled; missing point contexts are skipped.
        /// </summary>
        private void SetSliderSetting(RangeSlider slider, string[] dataList, bool recreate = true)
        {
            if (dataList == null)
            {
                slider.gameObject.SetActive(false);
                return;
            }
            slider.gameObject.SetActive(true);
            if (recreate)
            {
                slider.Count = dataList.Length;
            }
            for (var i = 0; i < dataList.Length; i++)
            {
                var data = dataList[i];
                var sliderPoint = slider.GetContext<SliderPoint>(i);
                if (sliderPoint != null)
                {
                    // Labels alternate: even points (0, 2, 4) sit upper-centred, odd points
                    // lower-centred.
                    sliderPoint.Text.alignment = i % 2 == 0 ? TextAnchor.UpperCenter : TextAnchor.LowerCenter;
                    sliderPoint.Text.text = data;
                }
            }
        }

        /// <summary>
        /// Always rebuilds the points, unlike the other wrappers, whose callers may keep the
        /// current count.
        /// </summary>
        public void SetBlindSlider(string[] values)
        {
            SetSliderSetting(BlindSlider, values);
        }

        public void SetBuyinAdvancedSlider(string[] values, bool recreate = true)
        {
            SetSliderSetting(BuyinAdvancedSlider, values, recreate);
        }

        public void SetFeeSlider(string[] values, bool recreate = true)
        {
            SetSliderSetting(FeeSlider, values, recreate);
        }

        public void SetMaxPlayersSlider(string[] values, bool recreate = true)
        {
            SetSliderSetting(MaxPlayersSlider, values, recreate);
        }


        public void SetTimeBettingSlider(string[] values, bool recreate = true)
        {
            SetSliderSetting(TimeBettingSlider, values, recreate);
        }
    }
}
