using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.PrivateTable
{
    public class MoreButtons : MonoBehaviour
    {
        /// <summary>
        /// 유저Guid
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// 바이인리셋, 좌석나가기, 밴유저리스트에서 제거 버튼
        /// </summary>
        public Button BuyinResetButton;
        public Button MemberLeaveSeatButton;
        public Button MemberIgnoreButton;

        private void Start()
        {
            // UpdateAsObservable only fires while this object is active. The check therefore runs
            // only while the menu is open, and stops once the menu hides itself.
            this.UpdateAsObservable().Subscribe(_ => CheckThisTouch()).AddTo(gameObject);
        }

        /// <summary>
        /// 프라이빗 룸 설정창의 자식을 클릭 시 비활성화
        /// </summary>
        /// <param name="position"></param>
        private void CheckPosition(Vector2 position)
        {
            // Any release hides the menu, wherever it lands.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 현재 클릭 확인
        /// </summary>
        private void CheckThisTouch()
        {
            // Mouse and first-touch checks both run. If a device reports both, the menu is hidden
            // twice, which changes nothing.
            if (Input.GetMouseButtonUp(0))
            {
                CheckPosition(Input.mousePosition);
            }
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    CheckPosition(Input.GetTouch(0).position);
                }
            }
        }
    }
}
