namespace Assets.Scripts.WeChat
{
    /// <summary>
    /// WeChat Auth 응답 데이터
    /// </summary>
    public class WeChatAuthResponse
    {
        public string ErrCode;
        public string ErrString;
    }

    /// <summary>
    /// WeChat App 등록 응답 데이터
    /// </summary>
    public class RegisteringResult
    {
        public string AppId;
        /// <summary>
        /// Defaults to false until set. The string fields default to null.
        /// </summary>
        public bool IsWXAppInstalled;
        public string WXAppInstallUrl;
    }
}
