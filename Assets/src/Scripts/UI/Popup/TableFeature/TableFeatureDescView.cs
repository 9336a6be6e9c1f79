/*
 * Only holds inspector references to a close button, title and description texts, an image and
 * four sprites; it has no logic of its own.
 */
namespace Assets.Scripts.UI.Popup.TableFeature
{
    using UnityEngine;
    using UnityEngine.UI;

    public class TableFeatureDescView : MonoBehaviour
    {
        public Button CloseButton;

        public Text FeatureTitleText;

        public Text FeatureDescText;

        public Image FeatureImage;

        public Sprite StraddleSprite;

        public Sprite SitoutSprite;

        public Sprite AddOnSprite;

        public Sprite RebuySprite;
    }
}
