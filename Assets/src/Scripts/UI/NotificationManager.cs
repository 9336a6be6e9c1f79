/*
 * Loads the notification bar prefab from resources under this object at startup and passes
 * notifications on to its NotificationTopBar.
 */
using Assets.Scripts;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using UnityEngine;


namespace Assets.Scripts.UI
{
    public class NotificationManager : ManageObjectBehaviour
    {
        private NotificationTopBar _noticationTopBar;

        public override void Initialize()
        {
            base.Initialize();
            // If the prefab fails to load, _noticationTopBar stays null and AddNotification
            // ignores every call.
            var uiResource = ResourcesLoadExtensions.Load(string.Format("UI/NotificationManager")) as GameObject;
            if (uiResource != null)
            {
                GameObject uiGameObject = (GameObject) Instantiate(uiResource);
                uiGameObject.transform.SetParent(this.transform);
                uiGameObject.transform.localPosition = Vector3.zero;
                uiGameObject.transform.localScale = Vector3.one;
                _noticationTopBar = uiGameObject.GetComponent<NotificationTopBar>();
            }
        }

        public void AddNotification(NotificationData data)
        {
            if (_noticationTopBar != null)
            {
                _noticationTopBar.AddMsg(data);
            }
        }

        public override void UnInitialize()
        {
            base.UnInitialize();
            // Destroy(this) removes only this component, not its game object.
            Destroy(this);
        }
    }
}
