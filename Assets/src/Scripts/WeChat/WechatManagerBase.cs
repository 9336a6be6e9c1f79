using UnityEngine;

namespace Assets.Scripts.WeChat
{
    /// <summary>
    /// Base of the platform WeChat managers. The native plugin sends its results to the object
    /// named after the manager's class, so the object takes that name; the app ids per server
    /// environment are set on the component.
    /// </summary>
    public abstract class WechatManagerBase<T> : WeChatManager where T : WechatManagerBase<T>
    {
        [SerializeField] protected string DevWeChatAppId;
        [SerializeField] protected string UatWeChatAppId;
        [SerializeField] protected string LiveWeChatAppId;
        [SerializeField] protected string LivewBepoWeChatAppId;

        protected virtual void Awake()
        {
            gameObject.name = typeof(T).Name;
        }

        protected abstract override void DoInitUnityPlayerActivity();

        protected abstract override void DoInitWeChatPlugin();

        protected abstract override void DoLoginWeChat();

        protected abstract override void DoCheckAppInstalled();
    }
}
