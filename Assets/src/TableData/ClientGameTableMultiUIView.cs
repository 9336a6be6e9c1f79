/*
 * Holds a table's multi-table UI pieces, hides the add-table panel on wake, and looks up the
 * Canvas on the same object lazily.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.TableData
{
    public class ClientGameTableMultiUIView : MonoBehaviour
    {
        public GameObject EmptyTableGameObject;
        public GameObject AddTableUiGameObject;
        public GameObject MyTurnGameObject;
        public GameObject FrameBgGameObject;
        public GameObject TitleGameObject;

        public Button SelectTableButton;

        private Canvas _multiUICanvas;

        public GraphicRaycaster TableRaycaster { get; set; }

        public Canvas MultiUICanvas
        {
            // The first read fetches the Canvas component and caches it, and later reads reuse
            // that reference.
            get { return _multiUICanvas ?? (_multiUICanvas = GetComponent<Canvas>()); }
        }

        void Awake()
        {
            AddTableUiGameObject.SetActive(false);
        }
    }
}
