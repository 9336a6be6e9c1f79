using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Toggle = UnityEngine.UI.Toggle;

namespace Assets.Scripts.UI.Popup.PrivateTable
{
    /// <summary>
    /// References for the host panel. Each tab toggle has a matching panel and, except settings, a
    /// matching scroll. Pause and PauseCancel are the confirm views. MoreButtons is a single shared
    /// options menu, not one per row.
    /// </summary>
    public class HostSettingsView : MonoBehaviour
    {
        /// <summary>
        /// 닫기버튼, 일시정지버튼, 일시정지 해제버튼
        /// </summary>
        public Button CloseButton, PauseButton, ResumeButton;

        /// <summary>
        /// 버튼 누르고 컨펌 메세지 뷰
        /// </summary>
        public GameObject Pause, PauseCancel;

        /// <summary>
        /// 유저, 설정, 요청, 초대, 밴유저 토글버튼
        /// </summary>
        public Toggle UsersToggle, SettingsToggle, RequestsToggle, InvitesToggle, BanlistToggle;

        /// <summary>
        /// 유저, 설정, 요청, 초대, 밴유저들의 옵션메뉴
        /// </summary>
        public MoreButtons MoreButtons;

        /// <summary>
        /// 유저, 설정, 요청, 초대, 밴유저 뷰
        /// </summary>
        public GameObject UsersPanel, SettingsPanel, RequestsPanel, InvitesPanel, BanListPanel;

        /// <summary>
        /// 설정 컨텐츠 부모
        /// </summary>
        public Transform SettingsContent;

        /// <summary>
        /// 유저, 요청, 초대, 밴유저 리스트 스크롤
        /// </summary>
        public ReuseComponent MemberScroll, RequestsScroll, InvitesScroll, BanlistScroll;

        /// <summary>
        /// 요청유저 카운트 관련 오브젝트
        /// </summary>
        public GameObject RequestCountObject;
        public TextExtension RequestCountText;

        /// <summary>
        /// 초대버튼
        /// </summary>
        public Button InviteButton;

        /// <summary>
        /// 요청, 초대, 밴유저 비어있을 때 표시할 텍스트
        /// </summary>
        public TextExtension RequestMemberEmpty, InviteMemberEmpty, BanMemberEmpty;
    }
}
