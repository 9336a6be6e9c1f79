/*
 * Animates a drop-down container open and closed by easing its vertical scale toward 1 or 0 each
 * frame. Clicking any child button flips the open state, while CloseDropDown collapses the
 * container at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Assets.Scripts.UI.Popup.GameTable
{
    public class DropDownItem : MonoBehaviour
    {
        public Button DropDownButton;
        public RectTransform Container;

        private bool _isOpen;
        public float Velocity = 6;

        public Button[] ChildButtons = new Button[3];

        void Start()
        {
            for (int idx = 0; idx < ChildButtons.Length; idx++)
            {
                ChildButtons[idx]
                    .onClick
                    .AsObservable()
                    .Subscribe(v =>
                    {
                        OnDropDownButtonClicked();
                    })
                    .AddTo(gameObject);
            }
        }

        public void CloseDropDown()
        {
            Container.localScale = new Vector3(Container.localScale.x, 0, Container.localScale.z);
            _isOpen = false;
        }

        public void OnDropDownButtonClicked()
        {
            _isOpen = !_isOpen;
        }

        private void Update()
        {
            Vector3 scale = Container.localScale;
            // Lerp by deltaTime times Velocity: at 60 frames per second with Velocity 6 the factor
            // is 0.1, so opening from 0 gives 0.1 on the first frame and 0.19 on the second.
            scale.y = Mathf.Lerp(scale.y, _isOpen ? 1 : 0, Time.deltaTime * Velocity);
            Container.localScale = scale;
        }
    }
}
