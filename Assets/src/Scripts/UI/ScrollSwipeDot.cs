using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// A row of page dots made from DotPrefab: one per page, the current page's dot on. Tapping a
    /// dot reports its page to OnClickSwipeDot.
    /// </summary>
    public class ScrollSwipeDot : MonoBehaviour
    {
        public delegate void DelegateDotClick(int index);

        public SwipeDot DotPrefab;

        /// <summary>
        /// Distance between the centres of two dots; 0 leaves the placing to a layout group.
        /// </summary>
        public float DotBetweenSize;

        public DelegateDotClick OnClickSwipeDot;

        private readonly List<SwipeDot> _dots = new List<SwipeDot>();

        private int _index;

        public void SetCount(int count)
        {
            DotPrefab.gameObject.SetActive(false);
            while (_dots.Count < count)
            {
                var dot = Instantiate(DotPrefab);
                var index = _dots.Count;
                dot.name = string.Format("{0}_{1}", DotPrefab.name, index);
                dot.transform.SetParent(transform, false);
                dot.DotButton.onClick.AsObservable().Subscribe(_ =>
                {
                    if (OnClickSwipeDot != null) OnClickSwipeDot(index);
                }).AddTo(dot.gameObject);
                _dots.Add(dot);
            }

            for (var i = 0; i < _dots.Count; i++)
            {
                _dots[i].gameObject.SetActive(i < count);
                // Centred on this object: with 3 dots 20 apart they sit at -20, 0 and 20.
                if (DotBetweenSize > 0)
                    _dots[i].transform.localPosition = new Vector3(DotBetweenSize * (i - (count - 1) / 2f), 0f);
            }

            SetIndex(_index);
        }

        public void SetIndex(int index)
        {
            _index = index;
            for (var i = 0; i < _dots.Count; i++)
            {
                _dots[i].SetDot(i == index);
            }
        }
    }
}
