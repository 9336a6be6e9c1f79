/*
 * Keeps exactly one object of a list active, like a radio group, and publishes the active index
 * reactively. When the list is empty, Awake fills it from the transform's direct children in
 * order, then selects index 0.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.UI.Item
{
    public class RadioGroupGameObject : MonoBehaviour
    {
        public List<GameObject> RadioList;

        public ReactiveProperty<int> SelectIndex = new ReactiveProperty<int>();

        public void Awake()
        {
            if (RadioList == null || RadioList.Count == 0)
            {
                RadioList = new List<GameObject>();

                var childCount = transform.childCount;
                for (int i = 0; i < childCount; i++)
                {
                    RadioList.Add(transform.GetChild(i).gameObject);
                }
            }

            SetRadio(0);
        }

        public void SelectRadio(GameObject radioObject)
        {
            var index = RadioList.FindIndex(delegate(GameObject obj) { return obj.Equals(radioObject); });
            // Reselecting the current object does nothing, so SelectIndex subscribers see no
            // change.
            if (SelectIndex.Value != index)
            {
                SetRadio(index);
            }
        }

        public void SetRadio(int index)
        {
            // All items are turned off first, so only the one at the given index stays active.
            var countAll = RadioList.Count;
            for (int i = 0; i < countAll; i++)
            {
                RadioList[i].SetActive(false);
            }

            SelectIndex.Value = index;
            RadioList[SelectIndex.Value].SetActive(true);
        }
    }
}
