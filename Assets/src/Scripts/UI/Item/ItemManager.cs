using Assets.Scripts.Util;
using UnityEngine;

namespace Assets.Scripts.UI.Item
{
    /// <summary>
    /// Item prefabs by component type: T comes from the prefab "UI/Item/{T's name}".
    /// </summary>
    public static class ItemManager
    {
        private const string ItemPathFormat = "UI/Item/{0}";

        /// <summary>
        /// The prefab's T, to be instantiated by the caller; null when there is no such prefab.
        /// </summary>
        public static T ItemFactory<T>() where T : Component
        {
            var prefab = ResourcesLoadExtensions.Load<GameObject>(string.Format(ItemPathFormat, typeof(T).Name));
            return prefab == null ? null : prefab.GetComponent<T>();
        }
    }
}
