using UnityEngine;

namespace Assets.Scripts.Util
{
    /// <summary>
    /// The version of the running build, under which its patch data is published.
    /// </summary>
    public static class CurrentBundleVersion
    {
        public static string version
        {
            get { return Application.version; }
        }
    }
}
