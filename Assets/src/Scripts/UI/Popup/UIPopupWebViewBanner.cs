namespace Assets.Scripts.UI.Popup
{
    /// <summary>
    /// The web view opened from banners and the terms link (PopupStyle.WebViewBanner).
    /// </summary>
    public class UIPopupWebViewBanner : UIPopupWebView
    {
    }
}
