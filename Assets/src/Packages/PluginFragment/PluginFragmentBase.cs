using System;
using UnityEngine;

namespace Assets.Packages.PluginFragment
{
    /// <summary>
    /// Android Plugin封装基类
    /// </summary>
    public class PluginFragmentBase:MonoBehaviour
    {
        /// <summary>
        /// 实现插件的活动Class
        /// </summary>
        private AndroidJavaClass _class;

        /// <summary>
        /// 实现插件类
        /// </summary>
        protected AndroidJavaObject Instance
        {
            get
            {
                // Reads the Java static field "instance" on every access. _class stays null until
                // InitPlugin runs, so reading this earlier throws a NullReferenceException.
                return _class.GetStatic<AndroidJavaObject>("instance");
            }
        }

        /// <summary>
        /// 初始化插件
        /// </summary>
        /// <param name="activityName">活动(插件)全限定名称</param>
        /// <param name="gameObjectName">通讯GameObject名称</param>
        protected void InitPlugin(String activityName,string gameObjectName)
        {
            _class = new AndroidJavaClass(activityName);
            // The Java class must declare a static InitPlugin taking a string. The name passed
            // here is the GameObject that receives the plugin's SendMessage calls.
            _class.CallStatic("InitPlugin", gameObjectName);
        }

        //------------------------------------ Invoked in Java Plugin by SendMessage ------------------------------------

        protected void OnInstantCreate(String msg)
        {
        }
    }
}
