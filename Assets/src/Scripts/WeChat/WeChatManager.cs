using System;
using Assets.Scripts.Login;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.WeChat
{
    /// <summary>
    /// The login scene's WeChat entry point. Platform managers (AndroidWeChatManager) derive from
    /// it through WechatManagerBase and talk to the native SDK; this plain component stands where
    /// there is none: login fails with ERR_UN_SUPPORT and the app counts as not installed.
    /// </summary>
    public class WeChatManager : MonoBehaviour
    {
        /// <summary>
        /// The SDK's response error codes; failures arrive as these names.
        /// </summary>
        public enum ErrCode
        {
            ERR_OK = 0,
            ERR_COMM = -1,
            ERR_USER_CANCEL = -2,
            ERR_SENT_FAILED = -3,
            ERR_AUTH_DENIED = -4,
            ERR_UN_SUPPORT = -5,
            ERR_BAN = -6,
        }

        /// <summary>
        /// The auth code of a successful WeChat login.
        /// </summary>
        public event Action<string> OnLoginWeChatAction;
        public event Action<string> OnLoginWeChatFailedAction;
        public event Action<bool> OnCheckAppInstalledAction;

        /// <summary>
        /// Null until the plugin has registered the app.
        /// </summary>
        public RegisteringResult RegisteringResult { get; private set; }

        protected virtual void Start()
        {
            DoInitUnityPlayerActivity();
        }

        public void LoginWeChat()
        {
            DoLoginWeChat();
        }

        public void CheckAppInstalled()
        {
            DoCheckAppInstalled();
        }

        protected virtual void DoInitUnityPlayerActivity()
        {
        }

        protected virtual void DoInitWeChatPlugin()
        {
        }

        protected virtual void DoLoginWeChat()
        {
            OnLoginWeChatFailed(ErrCode.ERR_UN_SUPPORT.ToString());
        }

        protected virtual void DoCheckAppInstalled()
        {
            OnCheckAppInstalled(false);
        }

        /// <summary>
        /// The plugin's registration result (RegisteringResult as JSON); auto login by WeChat may
        /// start after it.
        /// </summary>
        protected void OnInitWeChatPlugin(string result)
        {
            RegisteringResult = JsonConvert.DeserializeObject<RegisteringResult>(result);
            AutoLoginSystem.Instance.WeChatOnInitComplete();
        }

        protected void OnLoginWeChat(string result)
        {
            if (OnLoginWeChatAction != null)
                OnLoginWeChatAction(result);
        }

        protected void OnLoginWeChatFailed(string result)
        {
            if (OnLoginWeChatFailedAction != null)
                OnLoginWeChatFailedAction(result);
        }

        protected void OnCheckAppInstalled(bool isInstalled)
        {
            if (RegisteringResult != null)
                RegisteringResult.IsWXAppInstalled = isInstalled;
            if (OnCheckAppInstalledAction != null)
                OnCheckAppInstalledAction(isInstalled);
        }
    }
}
