/*
 * An Image that receives drag begin, drag and drag end events and logs each one; its pointer-down
 * subscription does nothing and is disposed along with the game object.
 */
using Assets.Scripts.Util;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = Assets.Scripts.Util.Debug;

namespace Assets.Scripts.UI.Popup.Lobby
{
    public class BannerImage : Image, IBeginDragHandler, IEndDragHandler, IDragHandler
    {

        private void Awake()
        {
            this.OnPointerDownAsObservable().Subscribe(_ =>
            {
            }).AddTo(this.gameObject);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            Debug.Log("[test] OnBeginDrag class: ");
        }

        public void OnEndDrag(PointerEventData eventData)
        {

            Debug.Log("[test] OnEndDrag class: ");

        }

        public void OnDrag(PointerEventData eventData)
        {
            Debug.Log("[test] OnDrag class: ");

           
        }
    }
}
