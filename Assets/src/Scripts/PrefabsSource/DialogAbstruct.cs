/*
 * Base behaviour for UI dialogs: it parents a dialog under a shared container, can rewire its
 * canvas onto a game table camera, and can destroy other dialogs. The SetDialog overloads first
 * call the single-argument SetDialog, which subclasses can override, then may move the dialog onto
 * a table and clear others. The static _parentGameObject is shared by all dialogs and records the
 * container last used, either the "Dialogs" object or a BaseGameTable ancestor. ClearDialog and
 * CloseAllDialogs search that container. The prefab helpers instantiate a prefab and return a
 * required component or throw.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Config;
using Assets.Scripts.Util;
using UniRx;
using UniRx.Triggers;
using UnityEngine.Assertions;

namespace Assets.Scripts.PrefabsSource
{
    public enum DialogType
    {
        Modal,
        Modeless,
    }

    public abstract class DialogAbstruct : MonoBehaviour, IDialog
    {
        private const string BaseGameObjectName = "Dialogs";

        /// <summary>
        /// Shared across every dialog type; the most recent SetDialog or ChangeCanvasSetting call
        /// decides which container ClearDialog searches.
        /// </summary>
        private static GameObject _parentGameObject;

        /// <summary>
        /// Last camera-enabled state applied to the raycaster; starts false.
        /// </summary>
        private bool _onRaycast;

        /// <summary>
        /// 레이캐스팅(터치)와 관련한 캔버스 세팅 (BaseGameTable << Canvas << ???? <<DialogAbstruct)
        /// </summary>
        private void ChangeCanvasSetting(GameObject go)
        {
            var goTransform = go.transform;

            // Walks up to the nearest ancestor named BaseGameTable, or stops at the root if there
            // is none.
            while (!goTransform.Equals(goTransform.root))
            {
                if (goTransform.name.Equals("BaseGameTable")) break;
                goTransform = goTransform.parent;
            }

            var tableCamera = goTransform.GetComponentInChildren<UnityEngine.Camera>();
            // Without a camera the dialog stays where SetDialog(modalType) put it, under the
            // Dialogs container.
            if (tableCamera == null)
                return;

            _parentGameObject = goTransform.gameObject;
            transform.SetParent(goTransform);
            transform.localPosition = Vector3.zero;

            var canvas = GetComponentInChildren<Canvas>();
            canvas.renderMode = RenderMode.WorldSpace;
            canvas.worldCamera = tableCamera;
            canvas.planeDistance = 600;

            var rt = canvas.GetComponent<RectTransform>();
            rt.pivot = Vector2.zero;
            // With the pivot at the corner, offsetting by half the screen size centres the canvas
            // on the table; a 1920x1080 screen size puts it at (-960, -540, 1).
            rt.localPosition = new Vector3(ClientConstant.ScreenSize.x / -2f, ClientConstant.ScreenSize.y / -2f, 1f);
            rt.localScale = Vector3.one;
            rt.sizeDelta = ClientConstant.ScreenSize;

            var rayCast = canvas.GetComponent<GraphicRaycaster>();
            this.UpdateAsObservable().Subscribe(_ =>
            {
                // Each frame the raycaster follows the table camera's enabled state, so touches
                // reach the dialog only while that camera is on; it writes only on a change.
                if (!_onRaycast.Equals(tableCamera.enabled))
                    rayCast.enabled = _onRaycast = tableCamera.enabled;
            }).AddTo(gameObject);
        }

        public virtual void SetDialog(DialogType modalType, GameObject go, bool closeOhters)
        {
            // Order matters: the dialog is parented under Dialogs first, may then move to the
            // table, and only then are others cleared. ClearDialog therefore searches the
            // container this dialog ended up in.
            SetDialog(modalType);
            ChangeCanvasSetting(go);
            if (closeOhters)
                ClearDialog();
        }


        public virtual void SetDialog(DialogType modalType, GameObject go)
        {
            SetDialog(modalType);
            ChangeCanvasSetting(go);
        }

        public virtual void SetDialog(DialogType modalType, bool closeOhters)
        {
            SetDialog(modalType);
            if (closeOhters)
                ClearDialog();
        }

        public virtual void SetDialog(DialogType dialogType)
        {
            _parentGameObject =
                GameObject.Find(BaseGameObjectName) ??
                new GameObject(BaseGameObjectName);
            transform.SetParent(_parentGameObject.transform);
        }

        public virtual void DestroyDialog()
        {
            // Destroys at once, with asset destruction allowed, so the object is gone before the
            // caller continues.
            DestroyImmediate(gameObject, true);
        }

        private void ClearDialog(bool isExceptMe = true)
        {
            if (_parentGameObject == null)
                return;

            var iDialogs = _parentGameObject.GetComponentsInChildren<IDialog>();
            // With isExceptMe true, the default, the calling dialog is skipped; false includes it.
            foreach (var dialog in iDialogs.Where(dialog => !isExceptMe || !ReferenceEquals(dialog, this)))
            {
                dialog.DestroyDialog();
            }
        }

        protected static T LoadPrefabAndComponent<T>(string path)
        {
            return LoadPrefabAndComponent<T>(path.Load<GameObject>());
        }

        protected static T LoadPrefabAndComponent<T>(GameObject inst)
        {
            var go = (GameObject) Instantiate(inst);

            // Guards against a failed instantiate; a prefab without the component throws
            // separately below.
            if (go == null)
                throw new Exception(" Prefab이 준비되지 않았음.");

            var res = go.GetComponent<T>();

            if (res == null)
                throw new Exception("Component Add되지 않음.");

            return res;
        }

        public static void CloseAllDialogs(GameObject parant = null)
        {
            // Nothing to do when no container has been recorded and none is passed.
            if (_parentGameObject == null && parant == null)
                return;

            parant = parant ?? _parentGameObject;
            // An explicit parent wins over the shared container. GetComponentsInChildren without
            // includeInactive skips inactive objects, so a hidden dialog such as a deactivated
            // NetworkConnecting survives.
            var iDialogs = parant.GetComponentsInChildren<IDialog>();
            foreach (var dialog in iDialogs)
            {
                dialog.DestroyDialog();
            }
        }
    }
}
