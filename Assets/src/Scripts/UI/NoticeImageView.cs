using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// The widgets of the image notice popup (UIPopupNotice).
    /// </summary>
    public class NoticeImageView : MonoBehaviour
    {
        public Button CloseButton;
        public Button CloseButtonBottom;
        public Button LinkButton;
        public Toggle TodayToggle;
        public Text TodayText;
        public Text TitleText;
        public RawImage FullScreenImage;

        /// <summary>
        /// Downloads the notice image and shows it; a failed download leaves the image as it was.
        /// </summary>
        public void LoadFullScreenImage(string url)
        {
            if (string.IsNullOrEmpty(url))
                return;

            StartCoroutine(LoadImage(url));
        }

        private IEnumerator LoadImage(string url)
        {
            using (var www = new WWW(url))
            {
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                    FullScreenImage.texture = www.texture;
                else
                    Debug.Log(string.Format("Notice image {0}: {1}", url, www.error));
            }
        }
    }
}
