using UnityEngine;

namespace Assets.Scripts.Util
{
    /// <summary>
    /// The one T of the running game: the one in the scene, or else a new one on its own object that
    /// outlives scene loads.
    /// </summary>
    public class MonoInstance<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance != null)
                    return _instance;

                _instance = FindObjectOfType<T>();
                if (_instance == null)
                {
                    var instanceObject = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(instanceObject);
                    _instance = instanceObject.AddComponent<T>();
                }

                return _instance;
            }
        }
    }

    /// <summary>
    /// The one T of the running game, made on first use.
    /// </summary>
    public class NonMonoInstance<T> where T : class, new()
    {
        private static T _instance;

        public static T Instance
        {
            get { return _instance ?? (_instance = new T()); }
        }
    }
}
