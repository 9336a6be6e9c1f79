using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.PopupView
{
    /// <summary>
    /// Holds the close button and one button per table type. The prefab's serialized array replaces
    /// the default size of four.
    /// </summary>
    public class MaxTableView : MonoBehaviour
    {
        /// <summary>
        /// 닫기 버튼
        /// </summary>
        public Button ButtonClose;

        /// <summary>
        /// 종류별 최대 참여 가능 테이블
        /// </summary>
        public Button[] TableButtons = new Button[4];
    }
}
