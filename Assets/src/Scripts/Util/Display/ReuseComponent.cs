using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Util.Display
{
    /// <summary>
    /// Fills the copy go with row index of a ReuseComponent.
    /// </summary>
    public delegate void UpdateItem(int index, GameObject go);

    /// <summary>
    /// A scroll list of Count rows drawn with a few recycled copies of TargetObject: enough to
    /// fill the view plus one on each side (AutoCreateCount), made once the layout is known
    /// (IsCreated). Row i sits in copy i % AutoCreateCount, and UpdateItem fills a copy whenever it
    /// takes another row. SetCount refills the rows at the frame's LateUpdate, after the caller has kept
    /// the data they show. With IsSuffixView, SuffixObject (a "more" row) follows the last row.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ReuseComponent : MonoBehaviour
    {
        /// <summary>
        /// Rows shown when the layout gives the view or the row no size.
        /// </summary>
        private const int DefaultViewItemCount = 10;

        public GameObject TargetObject;

        public GameObject SuffixObject;

        public UpdateItem UpdateItem;

        public bool IsSuffixView;

        public readonly ReactiveProperty<bool> IsCreated = new ReactiveProperty<bool>(false);

        private readonly List<GameObject> _items = new List<GameObject>();
        private readonly List<int> _itemIndexes = new List<int>();
        private ScrollRect _scrollRect;
        private bool _isDirty;

        public int AutoCreateCount { get; private set; }

        public int MaxViewItemCount { get; private set; }

        /// <summary>
        /// The size of one row.
        /// </summary>
        public Vector2 OnePointSize { get; private set; }

        public int Count { get; private set; }

        /// <summary>
        /// The first row in view.
        /// </summary>
        public int Index { get; private set; }

        public ScrollRect ScrollRect
        {
            get
            {
                if (_scrollRect == null)
                    _scrollRect = GetComponent<ScrollRect>() ?? GetComponentInParent<ScrollRect>();
                return _scrollRect;
            }
        }

        private bool IsVertical
        {
            get { return ScrollRect == null || ScrollRect.vertical; }
        }

        private RectTransform Content
        {
            get { return ScrollRect != null && ScrollRect.content != null ? ScrollRect.content : (RectTransform)transform; }
        }

        private void Start()
        {
            CreateItems();
            if (ScrollRect != null)
                ScrollRect.onValueChanged.AsObservable().Subscribe(_ => Refresh(false)).AddTo(gameObject);
        }

        private void CreateItems()
        {
            if (IsCreated.Value)
                return;

            TargetObject.SetActive(false);
            var itemTransform = TargetObject.transform as RectTransform;
            OnePointSize = itemTransform != null ? itemTransform.rect.size : Vector2.zero;

            var axis = IsVertical ? 1 : 0;
            // A scrolled content is laid from its top (or left) edge, where Refresh counts the
            // scroll offset and the rows from.
            if (ScrollRect != null && ScrollRect.content != null)
            {
                var edge = new Vector2(0.5f, 0.5f);
                edge[axis] = axis;
                Content.anchorMin = Content.anchorMax = Content.pivot = edge;
            }

            var viewport = ScrollRect != null && ScrollRect.viewport != null ? ScrollRect.viewport : (RectTransform)transform;
            MaxViewItemCount = OnePointSize[axis] > 0f && viewport.rect.size[axis] > 0f
                ? Mathf.CeilToInt(viewport.rect.size[axis] / OnePointSize[axis])
                : DefaultViewItemCount;
            AutoCreateCount = MaxViewItemCount + 2;

            for (var i = 0; i < AutoCreateCount; i++)
            {
                var item = Instantiate(TargetObject);
                item.name = string.Format("{0}_{1}", TargetObject.name, i);
                item.transform.SetParent(Content, false);
                item.transform.localScale = Vector3.one;
                _items.Add(item);
                _itemIndexes.Add(-1);
            }

            if (SuffixObject != null)
                SuffixObject.transform.SetParent(Content, false);

            IsCreated.Value = true;
            Refresh(true);
        }

        public void SetCount(int count)
        {
            Count = Mathf.Max(count, 0);
            _isDirty = true;
            Refresh(true);
        }

        private void LateUpdate()
        {
            if (!_isDirty)
                return;

            _isDirty = false;
            Refresh(true);
        }

        public void Clear()
        {
            SetCount(0);
        }

        /// <summary>
        /// Back to the first row.
        /// </summary>
        public void ResetPosition()
        {
            Content.anchoredPosition = Vector2.zero;
            Refresh(false);
        }

        /// <summary>
        /// The copy that shows row index (any copy for an index below AutoCreateCount), or null
        /// before the copies exist.
        /// </summary>
        public T GetContext<T>(int index) where T : class
        {
            if (_items.Count == 0 || index < 0)
                return null;

            return _items[index % _items.Count].GetComponent<T>();
        }

        /// <summary>
        /// Puts every copy on its row for the current scroll position; force refills copies that
        /// kept their row. After SetCount only the content is sized until LateUpdate refills the rows.
        /// </summary>
        private void Refresh(bool force)
        {
            var axis = IsVertical ? 1 : 0;
            var size = OnePointSize[axis];
            var rows = Count + (IsSuffixView && Count > 0 ? 1 : 0);

            var sizeDelta = Content.sizeDelta;
            sizeDelta[axis] = size * rows;
            Content.sizeDelta = sizeDelta;

            if (SuffixObject != null)
            {
                SuffixObject.SetActive(IsSuffixView && Count > 0);
                SuffixObject.transform.localPosition = RowPosition(Count);
            }

            if (!IsCreated.Value || _isDirty)
                return;

            // Scrolling down moves the content up (positive y); scrolling right moves it left.
            var offset = IsVertical ? Content.anchoredPosition.y : -Content.anchoredPosition.x;
            Index = size > 0f ? Mathf.Clamp(Mathf.FloorToInt(offset / size), 0, Mathf.Max(0, Count - AutoCreateCount)) : 0;

            for (var row = Index; row < Index + AutoCreateCount; row++)
            {
                var slot = row % AutoCreateCount;
                var item = _items[slot];
                if (row >= Count)
                {
                    item.SetActive(false);
                    _itemIndexes[slot] = -1;
                    continue;
                }

                item.transform.localPosition = RowPosition(row);
                item.SetActive(true);
                if (force || _itemIndexes[slot] != row)
                {
                    _itemIndexes[slot] = row;
                    if (UpdateItem != null)
                        UpdateItem(row, item);
                }
            }
        }

        private Vector3 RowPosition(int row)
        {
            return IsVertical ? new Vector3(0f, -OnePointSize.y * row) : new Vector3(OnePointSize.x * row, 0f);
        }
    }
}
