using Assets.Scripts.Util.Display;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.PrivateTable
{
    /// <summary>
    /// Private table list: scroll and pull refresh for the normal list, a message for loading or no
    /// results, search input with its buttons, and the create controls.
    /// </summary>
    public class PrivateListView : MonoBehaviour
    {
        /// <summary>
        /// 일반리스트뷰의 스크롤 컴포넌트 
        /// </summary>
        public ScrollRect NormalScrollRect;

        /// <summary>
        /// 일반리스트뷰에서 출력할 메세지(로딩중/검색결과없음)
        /// </summary>
        public Text NormalNothingText;

        /// <summary>
        /// 새로고침 스크립트
        /// </summary>
        public ScrollRefresh ScrollRefresh;

        /// <summary>
        /// 일반 리스트 뷰의 ReuseComponent
        /// </summary>
        public ReuseComponent NormalListView;

        /// <summary>
        /// 검색하기위한 InputField와 근처의 버튼들
        /// </summary>
        public InputFieldEx SearchInput;
        public Button SearchCancelButton;
        public Button SearchButton;

        /// <summary>
        /// 프라이빗 테이블 생성
        /// </summary>
        public Button CreateButton;

        /// <summary>
        /// 프라이빗 테이블 생성에서 세부설정 ON/OFF를 해주는 토글버튼
        /// </summary>
        public Button ShowMoreButton;
    }
}
