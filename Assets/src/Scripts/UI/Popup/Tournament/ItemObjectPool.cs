/*
 * Keeps a growing list of ItemPrefab instances under ParentTransform. Awake fills it with
 * PooledAmount inactive copies. GetPooledObject activates and returns the first inactive one,
 * adding another batch when none is free. ResetPool deactivates them all so they can be handed out
 * again. Instances are never destroyed or removed from the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.UI.Popup.Tournament
{
    public class ItemObjectPool : MonoBehaviour
    {
        public GameObject ItemPrefab;
        public Transform ParentTransform;
        public int PooledAmount = 10;

        readonly List<GameObject> _items = new List<GameObject>();

        void Awake()
        {
            CreatePool();
        }

        void CreatePool()
        {
            var defaultCount = _items.Count;

            for (var i = 1; i <= PooledAmount; ++i)
            {
                var go = (GameObject)Instantiate(ItemPrefab);
                // Numbering continues across batches: with 10 items already, the next batch is
                // named _11 to _20.
                go.name = string.Format("{0}_{1}", ItemPrefab.name, i + defaultCount);
                go.transform.SetParent(ParentTransform);
                go.transform.localScale = Vector3.one;
                go.SetActive(false);

                _items.Add(go);
            }
        }

        public GameObject GetPooledObject()
        {
            GameObject pooledGo = null;
            while (pooledGo == null)
            {
                pooledGo = _items.Find(item => !item.activeInHierarchy);

                if (pooledGo == null)
                {
                    CreatePool();
                }
            }
            pooledGo.SetActive(true);
            return pooledGo;
        }

        public void ResetPool()
        {
            foreach (var pooledGo in _items)
            {
                pooledGo.SetActive(false);
            }
        }
    }
}
