using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.PrivateTable
{
    /// <summary>
    /// Detail popup for one private table. FieldLoadingGameObject and FieldGameObject, and likewise
    /// CoverLoadingGameObject and CoverImage, are the loading and ready states of one area. The
    /// color initializers are defaults only; values saved on the prefab replace them.
    /// </summary>
    public class PrivateTableDetailView : MonoBehaviour
    {
        /// <summary>
        /// 닫기 버튼
        /// </summary>
        public Button CloseButton;

        /// <summary>
        /// 테이블 이름 적는 텍스트 창(프리/유료에 따라 색이 다름)
        /// </summary>
        public Util.TextExtension TitleText;

        /// <summary>
        /// 파일로드 중 표시될 로딩 이미지와 표시될 UI
        /// </summary>
        public GameObject FieldLoadingGameObject, FieldGameObject;

        /// <summary>
        /// 테이블 이미지
        /// </summary>
        [Header("Info")]
        public Image CoverImage;

        /// <summary>
        /// 밑에 테이블 정보에는 자리가 있으므로 로딩이 필요함
        /// </summary>
        public GameObject CoverLoadingGameObject;

        /// <summary>
        /// 주제
        /// </summary>
        public Util.TextExtension TopicText;

        /// <summary>
        /// 방장
        /// </summary>
        public Util.TextExtension OwnerText;

        /// <summary>
        /// 게임 타입
        /// </summary>
        public Util.TextExtension GameText;

        /// <summary>
        /// 플레이어
        /// </summary>
        public Util.TextExtension PlayerText;

        /// <summary>
        /// 개방/승인 여부 표시
        /// </summary>
        public Util.TextExtension ApprovalTypeText;

        /// <summary>
        /// 생성 시간
        /// </summary>
        public Util.TextExtension CreatedTimeText;

        /// <summary>
        /// 플레이 진행 횟수
        /// </summary>
        public Util.TextExtension HandCountText;

        /// <summary>
        /// 마지막 게임 시간
        /// </summary>
        public Util.TextExtension LastGameTimeText;

        /// <summary>
        /// 잠긴 표시(아바타의 왼쪽에 표시되며 개방/승인의 무관하게 비밀번호를 설정한경우 표시된다)
        /// </summary>
        public GameObject LockObject;

        /// <summary>
        /// 닫기버튼, 비밀방참여/나가기 버튼, 유료방충전/파란색 버튼, 방설정/빨간색 버튼
        /// </summary>
        [Header("Buttons")]
        public Button PrivateTableCloseButton, LeavePrivateMemberButton, BlueButton, RedButton;

        /// <summary>
        /// 프리/유료에 따른 텍스트 칼라
        /// </summary>
        public Color PublicColor = Color.green, PrivateColor = Color.red;

        /// <summary>
        /// 일시정지/시작에 따른 텍스트 칼라
        /// </summary>
        public Color PlayTextColor = Color.blue, PauseTextColor = Color.red;

    }
}
