/*
 * Collects the object's children once in Awake, then each frame rescales every child uniformly by
 * a random factor whose upper bound grows with the child's index.
 */
using System.Collections.Generic;
using UnityEngine;

public class BurnEffect : MonoBehaviour
{
    private List<GameObject> _listFire;

    void Awake()
    {
        if (_listFire == null)
        {
            _listFire = new List<GameObject>();
        }

        for (int i = 0, size = transform.childCount; i < size; i++)
        {
            var obj = transform.GetChild(i).gameObject;
            _listFire.Add(obj);
        }
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0, size = _listFire.Count; i < size; i++)
        {
            // Child 0 always gets 1.2, while child 2 gets between 1.2 and 2.4.
            float max = 0.2f + (i * 0.6f);
            var value = 1f + UnityEngine.Random.Range(0.2f, max);
            _listFire[i].transform.localScale = new Vector3(value, value, value);
        }
    }
}
