/*
 * Drives a toggle-like visual from two reactive properties: IsOn shows or hides OnBox, and Label
 * writes its text to both Text elements when present. OnToggle and OffToggle only set IsOn. The
 * observers set up in Awake poll the values, apply each change, and stop when this object is
 * destroyed.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class ToggleGameObject : MonoBehaviour
    {
        public GameObject OnBox;
        public Text BackText;
        public Text ForwardText;

        public ReactiveProperty<bool> IsOn = new ReactiveProperty<bool>();
        public ReactiveProperty<string> Label = new ReactiveProperty<string>();

        public void OnToggle()
        {
            IsOn.Value = true;
        }

        public void OffToggle()
        {
            IsOn.Value = false;
        }

        public void Awake()
        {
            if (OnBox != null)
            {
                // OnBox starts hidden so nothing shows before the first observed value.
                OnBox.SetActive(false);
            }

            IsOn.ObserveEveryValueChanged(v => v.Value).Subscribe(_ =>
            {
                if (OnBox!=null)
                {
                    OnBox.SetActive(IsOn.Value);
                }
            }).AddTo(gameObject);

            Label.ObserveEveryValueChanged(v => v.Value).Subscribe(text =>
            {
                if (BackText!=null)
                {
                    BackText.text = text;
                }

                if (ForwardText!=null)
                {
                    ForwardText.text = text;
                }
            }).AddTo(gameObject);
        }
    }
}
