/*
 * Holds Inspector-assigned references for the table background: brand and tourney brand images
 * with a default sprite, remaining-hand text, left and right background images, and tourney blind
 * info.
 */
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Weltador.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.TableData
{
    public class ClientGameTableBgView : MonoBehaviour
    {
        public Image BrandImage;
        public Image TourneyBrandImage;
        public Sprite DefaultBrandImage;
        public TextExtension RemainHandText;
        public Image LeftBgImage;
        public Image RightBgImage;
        public GameObject TourneyBlindInfo;
        public TextExtension TourneyBlindInfoText;
    }
}
