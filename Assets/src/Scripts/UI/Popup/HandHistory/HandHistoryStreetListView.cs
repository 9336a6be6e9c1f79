/*
 * Pools row views for one betting street of a hand-history sheet, cloning them from a template
 * GameObject. Init creates the pool on first use and only hides the existing rows on later calls;
 * AddStreet grows the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.UI.Popup.HandHistory
{
    public class HandHistoryStreetListView : MonoBehaviour
    {
        /// <summary>
        /// Set in the Inspector and exposed read-only through State.
        /// </summary>
        [SerializeField]
        private StreetType _state;

        /// <summary>
        /// Excluded from Unity serialization, so it stays null until Init builds the pool at
        /// runtime.
        /// </summary>
        [NonSerialized]
        public List<HandHistoryStreetView> ListBettingView;

        private GameObject _bettingView;

        public StreetType State
        {
            get { return _state; }
        }

        /// <summary>
        /// The count is used only the first time; later calls ignore it and reuse the pool, but
        /// still replace the template that AddStreet clones.
        /// </summary>
        public void Init(int count, GameObject bettingView)
        {
            _bettingView = bettingView;

            if (ListBettingView == null)
            {
                ListBettingView = new List<HandHistoryStreetView>();

                for (int i = 0; i < count; i++)
                {
                    ListBettingView.Add(AddItem());
                }
            }
            else
            {
                foreach (var view in ListBettingView)
                {
                    view.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Needs Init to have run first, since it uses both the pool list and the template.
        /// </summary>
        public void AddStreet(int count)
        {
            for (int i = 0; i < count; i++)
            {
                ListBettingView.Add(AddItem());
            }
        }

        private HandHistoryStreetView AddItem()
        {
            var view = GameObject.Instantiate(_bettingView.gameObject) as GameObject;
            // Clones are numbered by pool size plus one, so the third clone of a template named
            // Row becomes Row_3.
            view.name = string.Format("{0}_{1}", _bettingView.name, ListBettingView.Count + 1);
            view.transform.SetParent(this.transform);

            view.transform.localScale = Vector3.one;
            view.transform.localPosition = Vector3.zero;

            view.gameObject.SetActive(false);

            var viewTransform = view.GetComponent<RectTransform>();
            // Anchor and pivot sit at the top-left corner, so rows are positioned from the top of
            // the parent.
            viewTransform.anchorMin = new Vector2(0.0f, 1.0f);
            viewTransform.anchorMax = new Vector2(0.0f, 1.0f);
            viewTransform.pivot = new Vector2(0.0f, 1.0f);

            var result = view.GetComponent<HandHistoryStreetView>();
            return result;
        }
    }
}
