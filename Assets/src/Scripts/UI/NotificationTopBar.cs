/*
 * Shows queued notifications one at a time in an animated top bar. AddMsg appends to
 * _listNotifications, and a count change, throttled by a frame, runs ShowNotification, which fills
 * in the first item and fires PullDown. A tap runs the item's OnClick and, like the end of a drag,
 * fires Popup. When NotificationAni's state becomes PopupEnd, the bar hides, removes that item and
 * shows the next. The first item stays on screen until PopupEnd.
 */
using System;
using Assets.Scripts.ManageObject;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.Scripts.Util;
using UniRx;

namespace Assets.Scripts.UI
{
    public class NotificationTopBar : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        public delegate void OnTapCallBack();

        /// <summary>
        /// Acts as a first-in, first-out queue. Item 0 is the one shown, and it is removed only on
        /// PopupEnd.
        /// </summary>
        private ReactiveCollection<NotificationData> _listNotifications = new ReactiveCollection<NotificationData>();
        BoolReactiveProperty _onShow = new BoolReactiveProperty();

        [SerializeField]
        private GameObject _topBar;
        [SerializeField]
        private GameObject _iconObject;
        [SerializeField]
        private Image _iconImage;
        [SerializeField]
        private TextExtension _descText;
        [SerializeField]
        private Button _touchBox;

        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private NotificationAni _notificationAni;

        private OnTapCallBack _onTapCallBack;

        private NotificationData _currentNotification;
        private IDisposable _disposable;

        // ReSharper disable once InconsistentNaming
        private int AniHashPopup;

        private void Start()
        {
            this.gameObject.SetActive(false);

            // Several adds in one frame produce a single call one frame later. A count change
            // while an item is shown calls ShowNotification again for the same first item.
            _disposable = this._listNotifications.ObserveCountChanged()
                                .ThrottleFrame(1)
                                .Subscribe(ShowNotification)
                                .AddTo(this.gameObject);

            if (_touchBox != null)
            {
                _touchBox.onClick.AsObservable().Subscribe(_ =>
                {
                    Assets.Scripts.Util.Debug.Log("[test] _touchBox onClick ");
                    // OnClick is optional. The bar is dismissed either way.
                    if (_currentNotification != null && _currentNotification.OnClick != null)
                    {
                        _currentNotification.OnClick();                        
                    }
                    HideNotification();
                }).AddTo(this.gameObject);                
            }

            if (_notificationAni != null)
            {                
                // ObserveEveryValueChanged checks the value each frame and reports only changes,
                // and only a change to PopupEnd acts.
                _notificationAni.NotificationAniState.ObserveEveryValueChanged(v => v.Value).Subscribe(
                    state =>
                    {
                        if(state.Equals(NotificationAni.AniState.PopupEnd))
                        {
                            this.gameObject.SetActive(false);
                            // Removing the item also changes the count, so the throttled
                            // subscription calls ShowNotification again one frame later.
                            this._listNotifications.Remove(this._currentNotification);
                            _currentNotification = null;
                            ShowNotification();
                        }
                    }).AddTo(this.gameObject);
            }
        }

        public void AddMsg(NotificationData data)
        {
            this._listNotifications.Add(data);
        }

        /// <summary>
        /// count only matches the subscription's int value and is not read. With an empty list
        /// nothing happens and the bar stays hidden.
        /// </summary>
        private void ShowNotification(int count = 0)
        {
            if (this._listNotifications.Count > 0 )
            {
                this.gameObject.SetActive(true);
                _currentNotification = this._listNotifications[0];
                _descText.text = _currentNotification.Message;
                // Icon hides the icon object's own image and loads UI/Icon/{IconName}. Avatar
                // shows it and takes the sprite from the pool. Any other IconType keeps the
                // previous sprite.
                switch (_currentNotification.IconType)
                {
                    case NotificationIconType.Icon:
                        _iconObject.GetComponent<Image>().enabled = false;
                        _iconImage.sprite = ResourcesLoadExtensions.Load<Sprite>($"UI/Icon/{_currentNotification.IconName}");
                        break;
                    case NotificationIconType.Avatar:
                        _iconObject.GetComponent<Image>().enabled = true;
                        _iconImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(_currentNotification.AvatarId);
                        break;
                }
                // The icon area is hidden whenever no sprite was found.
                _iconObject.gameObject.SetActive(_iconImage.sprite != null);

                var rectTransform = _topBar.GetComponent<RectTransform>();
                if (rectTransform != null)
                {
                    _notificationAni.SetTrigger(NotificationAni.AniState.PullDown);
                }                
            }
        }

        private void HideNotification()
        {
            if (_currentNotification != null )
            {
                // This only starts the hide animation. Removal waits for the PopupEnd state.
                _notificationAni.SetTrigger(NotificationAni.AniState.Popup);
            }                      
        }

        private void TestLogic()
        {
            this.AddMsg(new NotificationData() { Message = "test notification", IconType = NotificationIconType.Avatar, IconName = "Avatar_11"});
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            var vectorTouchPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        }

        /// <summary>
        /// Ending any drag dismisses the current notification.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            HideNotification();
        }

        /// <summary>
        /// Left empty, this handler keeps the object a drag target so the begin and end drag events
        /// reach it.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
        }

    }
}
