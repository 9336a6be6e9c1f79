/*
 * Unity-side bridge to a Java WeChat plugin. Calls go out through Do* overrides, and results come
 * back as one-string callback methods that log the value and forward it to the base class's On*
 * handlers. Initialization is a chain: DoInitUnityPlayerActivity creates the Java class handle and
 * passes this object's name. When the plugin reports back through InitUnityPlayerActivity,
 * DoInitWeChatPlugin sends the app ID for the current server environment. Every Do* method returns
 * early unless the login brand type is apl, and _instance depends on _class having been set by
 * that first step.
 */
namespace Assets.Scripts.WeChat
{
    using UnityEngine;
    using Debug = Assets.Scripts.Util.Debug;
    using Assets.Scripts.Common;
    using Assets.Scripts.PrefabsSource;
    using Assets.Scripts.Util;


    public class AndroidWeChatManager : WechatManagerBase<AndroidWeChatManager>
    {
        // Android 클래스 인스턴스
        private static AndroidJavaClass _class;
        /// <summary>
        /// Each access fetches the plugin's static Instance field again through JNI. Before
        /// DoInitUnityPlayerActivity has set _class, this throws a NullReferenceException.
        /// </summary>
        private static AndroidJavaObject _instance
        {
            get { return _class.GetStatic<AndroidJavaObject>("Instance"); }
        }

        /// <summary>
        /// 유니티 액티비티와 연결 결과 
        /// </summary>
        public void InitUnityPlayerActivity(string result)
        {
            Debug.Log(string.Format("[AndroidWeChatManager::InitUnityPlayerActivity] Result - {0}", result));

            // The plugin step follows every activity callback, whatever the result string
            // contains.
            DoInitWeChatPlugin();
        }

        /// <summary>
        /// 위챗 SDK 연결 결과
        /// </summary>
        public void InitWeChatPlugin(string result)
        {
            Debug.Log(string.Format("[AndroidWeChatManager::InitWeChatPlugin] Result - {0}", result));

            OnInitWeChatPlugin(result);
        }

        /// <summary>
        /// 위챗 로그인 성공
        /// </summary>
        public void LoginWeChat(string result)
        {
            Debug.Log(string.Format("[AndroidWeChatManager::LoginWeChat] Result - {0}", result));

            OnLoginWeChat(result);
        }

        /// <summary>
        /// 위챗 로그인 실패
        /// </summary>
        public void LoginWeChatFailed(string result)
        {
            Debug.Log(string.Format("[AndroidWeChatManager::LoginWeChatFailed] Result - {0}", result));

            OnLoginWeChatFailed(result);
        }

        /// <summary>
        /// WX App 설치 여부
        /// </summary>
        /// <param name="result"></param>
        public void IsWxAppInstalled(string result)
        {
            Debug.Log(string.Format("[AndroidWeChatManager::IsWxAppInstalled] Result - {0}", result));

            bool hasWXApp = false;
            // bool.TryParse accepts "true" or "false" in any letter case. Any other string only
            // logs an error, so OnCheckAppInstalled is never called for that request.
            if (bool.TryParse(result, out hasWXApp))
            {
                OnCheckAppInstalled(hasWXApp);
                return;
            }

            Debug.LogError(string.Format("[AndroidWeChatManager::IsWxAppInstalled] Invalid Result String - {0}", result));
        }

        /// <summary>
        /// 디버그용 로그 호출
        /// </summary>
        public void LogMsg(string msg)
        {
            Debug.Log(string.Format("[iOSWeChatManager::LogMsg] Msg - {0}", msg));
        }

        protected override void DoInitUnityPlayerActivity()
        {
            // This brand guard is repeated in every Do* method. With another brand, nothing is
            // sent to Java, and no callback follows.
            if (NonMonoInstance<ServiceProvider>.Instance.LoginBrandType != LoginBrandType.apl)
            {
                Debug.LogError(string.Format("[AndroidWeChatManager::DoInitUnityPlayerActivity] Invalid LoginBrandType : {0}", NonMonoInstance<ServiceProvider>.Instance.LoginBrandType));
                return;
            }

            Debug.Log("[AndroidWeChatManager::DoInitUnityPlayerActivity] Started!!");

            // The class handle is kept in a static field for the later _instance calls. The string
            // passed tells the plugin which object's callbacks to target.
            _class = new AndroidJavaClass("com.plugin.wechat.WeChatPlugin");
            _class.CallStatic("InitUnityPlayerActivity", "AndroidWeChatManager");
        }

        protected override void DoInitWeChatPlugin()
        {
            if (NonMonoInstance<ServiceProvider>.Instance.LoginBrandType != LoginBrandType.apl)
            {
                Debug.LogError(string.Format("[AndroidWeChatManager::DoInitWeChatPlugin] Invalid LoginBrandType : {0}", NonMonoInstance<ServiceProvider>.Instance.LoginBrandType));
                return;
            }

            var wechatAppId = string.Empty;
            // Dev and Custom share one app ID, while Uat, Live and LiveBepo each use their own.
            // Any other environment logs an error and returns before calling the plugin, so the
            // InitWeChatPlugin callback never arrives.
            switch (NonMonoInstance<ServiceProvider>.Instance.Environment)
            {
                case ServerEnvironmentType.Dev:
                case ServerEnvironmentType.Custom:
                    {
                        wechatAppId = DevWeChatAppId;
                        break;
                    }

                case ServerEnvironmentType.Uat:
                    {
                        wechatAppId = UatWeChatAppId;
                        break;
                    }

                case ServerEnvironmentType.Live:
                    {
                        wechatAppId = LiveWeChatAppId;
                        break;
                    }

                case ServerEnvironmentType.LiveBepo:
                    {
                        wechatAppId = LivewBepoWeChatAppId;
                        break;
                    }

                default:
                    {
                        Debug.LogError(string.Format("[AndroidWeChatManager::DoInitWeChatPlugin] Invalid ServerEnvironmentType : {0}", NonMonoInstance<ServiceProvider>.Instance.Environment));
                        return;
                    }
            }

            Debug.Log("[AndroidWeChatManager::DoInitWeChatPlugin] Started!!");

            // Sends the environment enum's name as text alongside the selected app ID.
            _instance.Call("InitWeChatPlugin", NonMonoInstance<ServiceProvider>.Instance.Environment.ToString(), wechatAppId);
        }

        protected override void DoLoginWeChat()
        {
            if (NonMonoInstance<ServiceProvider>.Instance.LoginBrandType != LoginBrandType.apl)
            {
                Debug.LogError(string.Format("[AndroidWeChatManager::DoLoginWeChat] Invalid LoginBrandType : {0}", NonMonoInstance<ServiceProvider>.Instance.LoginBrandType));
                return;
            }

            Debug.Log("[AndroidWeChatManager::DoLoginWeChat] Started!!");

            // Requests a login with the "snsapi_userinfo" scope and an empty second argument. The
            // outcome arrives in LoginWeChat or LoginWeChatFailed.
            _instance.Call("LoginWeChat", "snsapi_userinfo", string.Empty);
        }

        protected override void DoCheckAppInstalled()
        {
            if (NonMonoInstance<ServiceProvider>.Instance.LoginBrandType != LoginBrandType.apl)
            {
                Debug.LogError(string.Format("[AndroidWeChatManager::DoCheckWXAppInstalled] Invalid LoginBrandType : {0}", NonMonoInstance<ServiceProvider>.Instance.LoginBrandType));
                return;
            }

            Debug.Log("[AndroidWeChatManager::DoCheckAppInstalled] Started!!");

            // The plugin answers asynchronously through IsWxAppInstalled with a string that must
            // parse as a bool.
            _instance.Call("IsWXAppInstalled");
        }
    }
}
