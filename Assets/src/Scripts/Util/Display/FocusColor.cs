using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Util.Display
{
    /// <summary>
    /// Tints a graphic with FocusedColor while its toggle is on and NormalColor otherwise, e.g. the
    /// texts of a selected list row.
    /// </summary>
    public class FocusColor : MonoBehaviour
    {
        public Toggle FocusToggle;
        public Graphic Target;
        public Color NormalColor = Color.white;
        public Color FocusedColor = Color.white;

        private void Start()
        {
            FocusToggle.OnValueChangedAsObservable()
                .Subscribe(isOn => Target.color = isOn ? FocusedColor : NormalColor)
                .AddTo(gameObject);
        }
    }
}
