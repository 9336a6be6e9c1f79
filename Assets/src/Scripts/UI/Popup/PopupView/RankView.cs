using Assets.Scripts.UI.Item;
using Assets.Scripts.Util.Display;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace Assets.Scripts.UI.Popup.PopupView
{
    /// <summary>
    /// Ranks one to three go to the TopRank items. Rank four onward scrolls in
    /// RankListReuseComponent, which recycles row objects.
    /// </summary>
    public class RankView : MonoBehaviour
    {
        /// <summary>
        /// 닫기 버튼
        /// </summary>
        public Button ButtonClose;

        /// <summary>
        /// 1~3위까지 화면 출력 Item
        /// </summary>
        public UIItemRank[] TopRank;

        /// <summary>
        /// 4위 부터 리스트로 표시, Item 재사용 Component
        /// </summary>
        public ReuseComponent RankListReuseComponent;
    }
}
