using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Common;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Opens popups by style. The popup of style X is the class UIPopupX, or UIPopupXPc in the PC
    /// build when that class exists; it comes from the prefab "UI/Popup/{class}" or, without one,
    /// from a new object with the class added. Change swaps the main screen (Lobby,
    /// GameTableMain); AddSubPopup opens one over it.
    /// </summary>
    public class FlowManager : ManageObjectBehaviour
    {
        private const string PopupPathFormat = "UI/Popup/{0}";

        private static readonly Dictionary<string, Type> PopupTypes = typeof(PopupBase).Assembly.GetTypes()
            .Where(type => type.IsSubclassOf(typeof(PopupBase)) && !type.IsAbstract)
            .GroupBy(type => type.Name)
            .ToDictionary(group => group.Key, group => group.First());

        private PopupBase _currentPopup;

        public PopupStyle CurStyle { get; private set; }

        private static bool IsPcBuild
        {
            get
            {
                var projectVersion = ServiceProvider.Instance.ProjectVersion;
                return projectVersion == ProjectVersion.TwoacePc || projectVersion == ProjectVersion.CalmevikPc;
            }
        }

        /// <summary>
        /// A GameObject in data[0] is the owner (a table's root): each owner has its own popup of
        /// the style, and data[0] is not passed on to Show.
        /// </summary>
        public PopupBase AddSubPopup(PopupStyle style, params object[] data)
        {
            GameObject owner = null;
            if (data != null && data.Length > 0 && data[0] is GameObject)
            {
                owner = (GameObject)data[0];
                data = data.Skip(1).ToArray();
            }

            var popup = GetOrCreatePopup(style, owner);
            popup.Show(data ?? new object[0]);
            return popup;
        }

        public void Change(PopupStyle style, params object[] data)
        {
            var popup = GetOrCreatePopup(style, null);
            if (_currentPopup != null && _currentPopup != popup && _currentPopup.IsActive)
            {
                _currentPopup.Hide();
            }

            CurStyle = style;
            _currentPopup = popup;
            popup.Show(data ?? new object[0]);
        }

        private PopupBase GetOrCreatePopup(PopupStyle style, GameObject owner)
        {
            var popupManager = ManageObjectFacade.PopupManager;
            var popup = popupManager.Get(style, owner);
            if (popup != null)
                return popup;

            var popupType = GetPopupType(style);
            var prefab = ResourcesLoadExtensions.Load<GameObject>(string.Format(PopupPathFormat, popupType.Name));
            var popupObject = prefab != null ? (GameObject)Object.Instantiate(prefab) : new GameObject(popupType.Name);
            popupObject.name = popupType.Name;
            popupObject.transform.SetParent(owner != null ? owner.transform : transform, false);

            popup = popupObject.GetComponent<PopupBase>();
            if (popup == null)
                popup = (PopupBase)popupObject.AddComponent(popupType);

            popup.InitializeOnce();
            popupManager.Add(style, owner, popup);
            return popup;
        }

        private static Type GetPopupType(PopupStyle style)
        {
            var name = "UIPopup" + style;
            Type popupType;
            if (IsPcBuild && PopupTypes.TryGetValue(name + "Pc", out popupType))
                return popupType;

            if (PopupTypes.TryGetValue(name, out popupType))
                return popupType;

            throw new InvalidOperationException(string.Format("No popup class for {0}", style));
        }

        public override void UnInitialize()
        {
            // The popups made here die with this object, so they are released first.
            if (ManageObjectFacade.PopupManager != null)
                ManageObjectFacade.PopupManager.ReleaseAll();

            base.UnInitialize();
        }
    }
}
