/*
 * Runs a chat panel: typed text goes to MessageSender, and incoming chat, emoticons, notices and
 * history are copied from template items into a vertical layout. Live items are added at the end,
 * and a scroll position saved just before is restored one frame later. History items are placed at
 * the top without touching the scroll. Every created item is kept in _messageItems so ClearChat
 * can destroy it. On the TwoacePc project version the input auto-focuses, an expansion button
 * resizes the panel, and notice-flagged chat becomes a colored notice line instead of a bubble.
 */
namespace Assets.Scripts.UI
{
    using System;
    using Common;
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;
    using UniRx;
    using PrefabsSource;
    using Item;
    using Util;
    using Util.Display;

    public class ChattingView : MonoBehaviour
    {
        public delegate void MessageSenderDelegate(string message);

        public InputFieldExtension InputFieldExtension;
        public ScrollRect ScrollRect; 
        public Transform MessagesTransform; // Transform 컴포넌트만 갖고 있기 위해
        public Transform InputTransform; // Transform 컴포넌트만 갖고 있기 위해
        public Button SendButton;
        public Button CannotButton;
        public Button ViewExpansionButton;
        
        /// <summary>
        /// Templates copied for each entry; the Add methods read their gameObject without null
        /// checks, so they must be assigned.
        /// </summary>
        [SerializeField] UIItemChatMessage _messageItemPlayer;
        [SerializeField] UIItemChatMessage _messageItemOther;
        [SerializeField] UIItemChatNoti _messageItemNoti;
        [SerializeField] Transform _vLayoutTransform;
        [SerializeField]UnityEngine.UI.VerticalLayoutGroup _vLayout;
        /// <summary>
        /// Normalized scroll position recorded just before the latest live item was added.
        /// </summary>
        Vector2 _lastScrollPosition;

        public MessageSenderDelegate MessageSender { get; set; }
        public Transform VLayoutTransform { get { return _vLayoutTransform; } }
        public RectTransform VLayoutRectTransform { get { return _vLayoutRectTransform; } }

        public Color HeroNicknameColor;
        public Color OtherNicknameColor;
        RectTransform _vLayoutRectTransform;

        readonly List<MonoBehaviour> _messageItems = new List<MonoBehaviour>();
        public bool CanUpdateChatHistory = true;

        public GameObject TitleObject;
        public TextExtension RingGameName;
        public TextExtension BlindInfoText;

        /// <summary>
        /// Turning chat off hides the input and its placeholder, disables sending, shows
        /// CannotButton and disables this component. Turning it on reverses each step.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }

            set
            {
                InputFieldExtension.placeholder.gameObject.SetActive(value);
                InputFieldExtension.interactable = value;
                InputFieldExtension.gameObject.SetActive(value);
                if (SendButton != null)
                    SendButton.interactable = value;
                if (CannotButton != null)
                    CannotButton.gameObject.SetActive(!value);
                enabled = value;
            }
        }

        void Awake()
        {
            if (_vLayout != null)
            {
                _vLayoutRectTransform = _vLayout.GetComponent<RectTransform>();
            }
        }

        void Start()
        {
            // Submitting the input field and clicking SendButton both go through SendMessage.
            InputFieldExtension.OnDone.AsObservable().Subscribe(_ =>
            {
                SendMessage();
            }).AddTo(gameObject);

            if (SendButton != null)
            {
                SendButton.onClick.AsObservable().Subscribe(_ =>
                {
                    SendMessage();
                    
                }).AddTo(gameObject);
            }

            Enabled = true;

            if (NonMonoInstance<ServiceProvider>.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                InputFieldExtension.IsAutoFocus = true;
                if (ViewExpansionButton != null)
                {
                    ViewExpansionButton.onClick.AsObservable().Subscribe(_ =>
                    {
                        // Each click flips the top offset between 0 and 130, with anything above
                        // 50 counting as expanded. It also turns the button's first child by 180
                        // degrees to match.
                        GetComponent<RectTransform>().offsetMax = new Vector2(0, GetComponent<RectTransform>().offsetMax.y > 50 ? 0 : 130);
                        ViewExpansionButton.transform.GetChild(0).localEulerAngles = new Vector3(0, 0, ViewExpansionButton.transform.GetChild(0).localEulerAngles.z > 0 ? 0 : 180);
                    }).AddTo(gameObject);
                }
            }
        }

        public UIItemChatNoti AddNoti(string message)
        {
            var item = CreateMessageItem<UIItemChatNoti>(_messageItemNoti.gameObject);
            item.NotiMessage.text = message;

            _messageItems.Add(item);

            return item;
        }

        public UIItemChatMessage AddMessage(Guid userId, bool isLocal, string message, string nickName, Sprite avatarSprite, bool isNoti = false)
        {
            // On TwoacePc, a notice-flagged message becomes a notice line with the nickname
            // colored for the local or other player. The method then returns null, so callers
            // cannot assume they get an item.
            if (NonMonoInstance<ServiceProvider>.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                // isNoti 값이 true면 Noti 생성. 테이블 설정마다 달라짐
                if (isNoti)
                {
                    AddNoti(string.Format("<color={0}>{1} : </color><color=white>{2}</color>", DisplayExtensions.ToHexString(isLocal ? HeroNicknameColor : OtherNicknameColor, "#"), nickName, message));
                    return null;
                }
            }
            
            // Local messages use the player template; everyone else uses the other template.
            var item = CreateMessageItem<UIItemChatMessage>(isLocal ? _messageItemPlayer.gameObject : _messageItemOther.gameObject);
            item.UserId = userId;
            item.SetMessage(nickName, message, avatarSprite);

            _messageItems.Add(item);

            return item;
        }

        /// <summary>
        /// Emoticons always become a chat bubble; there is no notice path here.
        /// </summary>
        public UIItemChatMessage AddEmoticon(Guid userId, bool isLocal, Emoticon emoticon, string nickName, Sprite avatarSprite)
        {
            var item = CreateMessageItem<UIItemChatMessage>(isLocal ? _messageItemPlayer.gameObject : _messageItemOther.gameObject);
            item.UserId = userId;

            item.SetEmoticon(nickName, emoticon, avatarSprite);

            _messageItems.Add(item);

            return item;
        }

        public UIItemChatMessage AddHistoryMessage(Guid userId, bool isLocal, string message, string nickName, Sprite avatarSprite, bool isNoti = false)
        {
            if (NonMonoInstance<ServiceProvider>.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                // isNoti 값이 true면 Noti 생성. 테이블 설정마다 달라짐
                if (isNoti)
                {
                    // Moved to the top so history notices sit above the live chat.
                    var noti = AddNoti(string.Format("<color={0}>{1} : </color><color=white>{2}</color>", DisplayExtensions.ToHexString(isLocal ? HeroNicknameColor : OtherNicknameColor, "#"), nickName, message));
                    noti.transform.SetAsFirstSibling();
                    return null;
                }
            }

            // History items skip the scroll save and restore and are moved to the first place in
            // the layout, so each call puts its entry above everything added before.
            var item = CreateHistoryMessageItem<UIItemChatMessage>(isLocal ? _messageItemPlayer.gameObject : _messageItemOther.gameObject);
            item.transform.SetAsFirstSibling();
            item.UserId = userId;
            item.SetMessage(nickName, message, avatarSprite);

            _messageItems.Add(item);

            return item;
        }

        void CheckLastMessage()
        {
            if (ScrollRect != null)
            {
                if (_vLayout != null)
                {
                    // Restores only when the saved y is within 5 of zero. In a ScrollRect a
                    // normalized y of 0 is the bottom, where the newest items appear.
                    bool yCheck = Math.Abs(_lastScrollPosition.y) < 5;
                    if (yCheck)
                    {
                        // The restore waits one frame, until after the new item has been placed in
                        // the layout.
                        Observable.NextFrame().Subscribe(_ =>
                        {
                            ScrollRect.normalizedPosition = _lastScrollPosition;
                        }).AddTo(gameObject);
                    }
                }
            }
        }

        T CreateHistoryMessageItem<T>(UnityEngine.GameObject original)
        {
            var itemGameObject = Instantiate(original);
            itemGameObject.transform.SetParent(_vLayoutTransform);
            itemGameObject.transform.localScale = Vector3.one;
            itemGameObject.transform.localPosition = Vector3.zero;
            itemGameObject.SetActive(true);

            return itemGameObject.GetComponent<T>();
        }

        /// <summary>
        /// item 복사후 VLayout한테 던져주고 jump 위한 위치 조정
        /// </summary>
        T CreateMessageItem<T>(UnityEngine.GameObject instantiateTarget)
        {
            if (ScrollRect != null)
            {
                // Recorded before the new item changes the content size.
                _lastScrollPosition = ScrollRect.normalizedPosition;
            }

            var itemGameObject = Instantiate(instantiateTarget);
            itemGameObject.transform.SetParent(_vLayoutTransform);
            itemGameObject.transform.localScale = Vector3.one;
            itemGameObject.transform.localPosition = Vector3.zero;
            itemGameObject.SetActive(true);

            CheckLastMessage();

            return itemGameObject.GetComponent<T>();
        }


        void SendMessage()
        {
            var message = InputFieldExtension.text;
            // Empty input is ignored. Otherwise the text goes to MessageSender if one is set, and
            // the field is cleared either way.
            if (string.IsNullOrEmpty(message))
                return;

            if (MessageSender != null)
            {
                MessageSender(message);
            }

            InputFieldExtension.text = string.Empty;
        }

        public void ClearChat()
        {
            InputFieldExtension.text = string.Empty;
            // Only items created through the Add methods are destroyed; other children of the
            // layout stay.
            _messageItems.ForEach(item => Destroy(item.gameObject));
            _messageItems.Clear();
        }
    }
}
