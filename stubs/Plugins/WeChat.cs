// Stands in for the WeChat SDK's Android plug-in, the Java class com.plugin.wechat.WeChatPlugin (reached through the
// engine's AndroidJavaClass by that name): a plain sign-in stand-in. It answers through the receiving object's methods,
// as the plug-in's UnitySendMessage does: the app registers with WeChat installed; a login gives the auth code set in
// WeChatPlugin.StandInCode (read from WECHAT_STANDIN_CODE), or is cancelled (ERR_USER_CANCEL) when none is set.
using System;
using UnityEngine;

namespace com.plugin.wechat
{
    public class WeChatPlugin
    {
        /// <summary>The plug-in's one instance, as the Java class's static Instance.</summary>
        public static readonly WeChatPlugin Instance = new WeChatPlugin();

        public static string StandInCode = Environment.GetEnvironmentVariable("WECHAT_STANDIN_CODE");

        static string s_Receiver;

        /// <summary>Takes the name of the object that receives the answers.</summary>
        public static void InitUnityPlayerActivity(string receiver)
        {
            s_Receiver = receiver;
            Send("InitUnityPlayerActivity", "Success");
        }

        /// <summary>Registers the app: a RegisteringResult as JSON.</summary>
        public void InitWeChatPlugin(string environment, string appId)
        {
            Send("InitWeChatPlugin", "{\"AppId\":\"" + appId + "\",\"IsWXAppInstalled\":true,\"WXAppInstallUrl\":\"\"}");
        }

        public void IsWXAppInstalled()
        {
            Send("IsWxAppInstalled", "true");
        }

        public void LoginWeChat(string scope, string state)
        {
            if (string.IsNullOrEmpty(StandInCode))
                Send("LoginWeChatFailed", "ERR_USER_CANCEL");
            else
                Send("LoginWeChat", StandInCode);
        }

        static void Send(string method, string message)
        {
            GameObject.Find(s_Receiver).SendMessage(method, message);
        }
    }
}
