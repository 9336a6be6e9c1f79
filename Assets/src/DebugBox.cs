/*
 * Shows debug text: anything written to StrDebug is mirrored into the DescText label. LoadPrefab
 * creates the DebugBox prefab under a given parent at a local position.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class DebugBox : MonoBehaviour
{
    [SerializeField]
    private Text DescText;
    public StringReactiveProperty StrDebug = new StringReactiveProperty();

    void Awake()
    {
        if (DescText != null)
        {
            // Checks StrDebug.Value every frame and writes any change to the label; the
            // subscription ends with this GameObject.
            StrDebug.ObserveEveryValueChanged(str => str.Value).Subscribe(str => 
            {
                DescText.text = str;
            }).AddTo(gameObject);
        }
    }

    public static DebugBox LoadPrefab(GameObject obj, float x, float y)
    {
        GameObject debugBox = null;

        var prefab = Assets.Scripts.Util.ResourcesLoadExtensions.Load("UI/Debug/DebugBox");

        if (prefab != null)
        {
            debugBox = Instantiate(prefab) as GameObject;
            // When obj is null, the instance is still created but stays unparented.
            if(debugBox != null && obj != null)
            {
                debugBox.transform.SetParent(obj.transform);
                debugBox.transform.localPosition = new Vector3(x, y, 0);               
                debugBox.transform.localScale = Vector3.one;
            }
        }

        // Returns null when the prefab failed to load or has no DebugBox component.
        return debugBox != null ? debugBox.GetComponent<DebugBox>() : null;
    }
}
