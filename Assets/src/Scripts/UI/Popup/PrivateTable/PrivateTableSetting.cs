/*
 * Declares the inspector-wired controls of the private table create/settings popup. These are the
 * title and topic inputs and the section objects whose visibility LevelType, ViewType and
 * SetLayout switch. The rest are five range sliders filled by the Set…Slider methods, and the
 * buttons and toggles. The two enums pick the standard or higher-level blind layout and the create
 * or modify screen. The private fields back the LevelType and ViewType properties.
 */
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
        public const string PrefabPath = "UI/Popup/PrivateTable/PrivateTableSetting";

        /// <summary>
        /// 레벨에 따른 텍스트 변환을 위해 Text 컴포넌트 저장해둠
        /// </summary>
        [Header("Title Text(다국어 처리)")]
        public Text ApprovalDescText;

        [Header("Setting UI")]
        /// <summary>
        /// 커스텀,테이블이름,주제,개방타입,갬블타입,시트,블라인드,바이인,리벳or타임베팅,플레이어
        /// </summary>
        public Image CustomImage;

        public InputFieldEx TitleInput, TopicInput;
        public GameObject CustomImageObject,TitleObject,TopicObject,ApprovalObject,GameTypeObject,Seats,BlindLow,BlindHigh,BuyInObject,FeeObject,MaxPlayerObject,TimeBettingObject;

        /// <summary>
        /// 커스텀 테이블인 경우 lowBlind ~ highBlind 슬라이드, 기존 테이블인 경우 표준 lowBlind 슬라이드
        /// </summary>
        public RangeSlider BlindSlider;
        /// <summary>
        /// Holdem전용
        /// </summary>
        public RangeSlider BuyinAdvancedSlider;
        public RangeSlider FeeSlider;
        public RangeSlider MaxPlayersSlider;
        public RangeSlider TimeBettingSlider;

        /// <summary>
        /// 방설정에 적용버튼(테이블이미지+바이인+참가비+maxplayer+턴카운트 확인)
        /// </summary>
        public GameObject SettingButtonObject;

        public Button CameraButton;
        /// <summary>
        /// 설정완료버튼(닫기+방설정시) + 방설정 텍스트(다국어처리)
        /// </summary>
        public Button ApplyButton;
        public Button CloseAndCreateButton;
        /// <summary>
        /// Replaced in Awake by the Text under CloseAndCreateButton, so an inspector value does not
        /// survive; ViewType then writes the create or close label into it.
        /// </summary>
        public Text PurchaseButtonText;

        public Toggle ApprovalToggle;
        public ToggleGroup GameTypeToggleGroup, SeatsToggleGroup;

        /// <summary>
        /// Normal shows the BlindLow row; Vip and Vvip show BlindHigh and Seats instead.
        /// </summary>
        public enum PrivateTableSettingLevelType
        {
            Normal = 0,
            Vip = 1,
            Vvip = 2,
        }

        public enum PrivateTableSettingViewType
        {
            Create,
            MotifySetting
        }

        /// <summary>
        /// Backing fields: writing through LevelType or ViewType also updates visibility, direct
        /// writes do not.
        /// </summary>
        private PrivateTableSettingLevelType _levelType;

        private PrivateTableSettingViewType _viewType;
    }
}
