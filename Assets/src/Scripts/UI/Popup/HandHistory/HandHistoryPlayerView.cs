/*
 * Holds Inspector references for one player's row in a hand-history view: avatar, dealer and
 * winner images, name, balance, earnings, pot amount, shown cards and sit-out markers, with no
 * logic.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.UI.Item;
using Assets.Scripts.Util;

namespace Assets.Scripts.UI.Popup.HandHistory
{
    public class HandHistoryPlayerView : MonoBehaviour
    {
        public Image Avatar;
        public Image Dealer;
        public Image Winner;
        public TextExtension NickName;
        public TextExtension Balance;
        public TextExtension TotalEarned;
        
        public GameObject PotGameObject;
        public TextExtension PotAmount;

        public UIItemShowCard ShowCard;
        
        public GameObject SitOutIcon;
        public GameObject SitOutText;
    }
}
