/*
 * Runs the lobby's banner carousel. Each configured banner's image is downloaded and cached by
 * banner index, and two image slots take turns at the center as banners slide left or right. Prev
 * and next skip banners whose image has not arrived and disable the buttons while the slide plays.
 * They also remember their direction, so the per-frame timer repeats it every AutoScrollInterval
 * seconds; any button press or touch restarts that timer. A click that was not a drag opens the
 * center banner's link in a web view popup or hands its action to SupportBannerLink.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Support;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Weltador.Common;
using SA.Common.Models;
using Debug = Assets.Scripts.Util.Debug;

namespace Assets.Scripts.UI.Popup.Lobby
{
    public class LobbyBanner : MonoBehaviour
    {
        /// <summary>
        /// Downloaded banner textures keyed by their index in the configured banner array; entries
        /// appear as downloads finish.
        /// </summary>
        private readonly Dictionary<int, Texture2D> _webBannerTextureList = new Dictionary<int, Texture2D>();
        /// <summary>
        /// Index of the banner now at the center; the page dots follow it.
        /// </summary>
        private readonly IntReactiveProperty _nextIndex = new IntReactiveProperty();
        private readonly ReactiveProperty<int> _bannerCount = new ReactiveProperty<int>();
        public float AutoScrollInterval = 3f;
        public float MoveTimer;
        public iTween.EaseType MoneEasyType;

        /// <summary>
        /// The move the auto-scroll timer repeats: MoveNext at start, then whichever move ran last.
        /// </summary>
        private Action _moveBannerAction;

        public GameObject Center;
        public GameObject Left;
        public GameObject Right;

        public DragButton WebViewButton;
        public Button PrevButton;
        public Button NextButton;
        public BannerCount DotsBannerCount;
        public List<Image> BannerList;
        private LobbyViewModel _lobbyViewModel;
        /// <summary>
        /// Slot in BannerList that held the center banner before the latest move.
        /// </summary>
        private int _currentIndex;
        /// <summary>
        /// Slot now at the center; it flips between 0 and 1, so BannerList needs at least two
        /// images for moves.
        /// </summary>
        private int _selectIndex; //온 오프를 체크한다.
        private IDisposable _disposable;
        [SerializeField]
        private int _webEdgeLeft = 0;
        [SerializeField]
        private int _webEdgeRight = 0;
        [SerializeField]
        private int _webEdgeTop = 0;
        [SerializeField]
        private int _webEdgeBottom = 0;
        private float _timer;

        private void Awake()
        {
            // Initialize runs first so that the banner count is set before the dots are sized
            // below.
            Initialize();
            this.PrevButton.onClick.AsObservable().Subscribe(_ =>
            {
                SetAutoScroll();
                MovePrev();
            }).AddTo(this.gameObject);

            this.NextButton.onClick.AsObservable().Subscribe(_ =>
            {
                SetAutoScroll();
                MoveNext();
            }).AddTo(this.gameObject);
            this.WebViewButton.OnPointerDownAsObservable().Subscribe(_ =>
            {
                SetAutoScroll();
            }).AddTo(this.gameObject);
            this.WebViewButton.OnPointerClickAsObservable().Subscribe(_ =>
            {
                // A press that turned into a drag is not treated as a click.
                if (this.WebViewButton.GetDragDirection.Equals(DragButton.DragDirection.None))
                {
                    // The banner is looked up in the configured array by the center index.
                    Banner banner = ManageObjectFacade.ClientConfigModel.Banners[this._nextIndex.Value];
                    switch (banner.ActionType)
                    {
                        case OpenType.None:
                            break;
                        case OpenType.Link:
                            // A link banner with no URL does nothing.
                            if (string.IsNullOrEmpty(banner.ActionParam)) return;
                            ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.WebViewBanner, new UIPopupWebView.WebViewData() {  SendUrl= banner.ActionParam, ReceivedMessage= OnReceivedMessage } );
                            break;
                        default:
                            SupportBannerLink.BannerAction(banner.ActionType, banner.ActionParam);
                            break;
                    }
                }
            }).AddTo(this.gameObject);

            this.DotsBannerCount.SetCount(_bannerCount.Value);
            this._nextIndex
                .ObserveEveryValueChanged(v => v.Value).Subscribe(this.DotsBannerCount.SetIndex)
                .AddTo(this.gameObject);

            // Auto-scroll adds frame time and subtracts the interval rather than zeroing it, so
            // leftover time carries over; with a 3 second interval, 2.9 plus a 0.2 second frame
            // fires a move and leaves 0.1.
            this.UpdateAsObservable().Subscribe(_ =>
            {
                _timer += Time.deltaTime;
                if (_timer >= AutoScrollInterval)
                {
                    _timer -= AutoScrollInterval;
                    if (this._moveBannerAction != null)
                    {
                        _moveBannerAction();
                    }
                }
            }).AddTo(this.gameObject);
        }

        /// <summary>
        /// Handles messages from the banner web view by path: "add" parses num1 and num2 and logs
        /// their sum, and "link" opens the given url in the system browser when one is supplied.
        /// Other paths are ignored.
        /// </summary>
        void OnReceivedMessage(UIPopupWebView.RecieveMessage uniWeb)
        {
            Debug.Log("message");
            if (uniWeb.Message.path == "add")
            {
                int num1 = 0;
                int num2 = 0;
                if (int.TryParse(uniWeb.Message.args["num1"], out num1) && int.TryParse(uniWeb.Message.args["num2"], out num2))
                {
                    int result = num1 + num2;
                    Debug.Log("[test] add" + num1 + " + " + num2 + " = " + result);
                }
                else
                {
                    Debug.Log("[test] Invalid Input");
                }
            }
            else if (uniWeb.Message.path == "link")
            {
                string url = string.Empty;
                if (uniWeb.Message.args.ContainsKey("url"))
                {
                     url = uniWeb.Message.args["url"];
                }
                Debug.Log("link url : " + url);
                if (!string.IsNullOrEmpty(url))
                {
                    Application.OpenURL(url);
                }
            }
        }
        
        /// <summary>
        /// 처음 배너 리스트를 받을때 로비뷰 모델을 셋팅한다.
        /// </summary>
        /// <param name="lobbyViewModel"></param>
        public void SetLobbyData(LobbyViewModel lobbyViewModel)
        {
            this._lobbyViewModel = lobbyViewModel;
        }

        /// <summary>
        /// Restarts the auto-scroll countdown from zero.
        /// </summary>
        public void SetAutoScroll()
        {
            this._timer = 0;
        }

        /// <summary>
        /// 자동스크롤 배너 스탑시 설정
        /// </summary>
        void StopAutoScroll()
        {
            // Disposing and then clearing the field lets a repeated call do nothing.
            if (this._disposable != null)
            {
                this._disposable.Dispose();
                this._disposable = null;
            }
        }

        /// <summary>
        /// 이전페이지
        /// </summary>
        public void MovePrev()
        {
            // With zero or one banner there is nothing to move to.
            if (this._bannerCount.Value <= 1)
            {
                return;
            }
            int nextIndex = this._nextIndex.Value;
            // Steps backward with wrap-around until it finds a loaded banner or comes back to the
            // start; with 4 banners at index 0 it tries 3, then 2, then 1.
            do nextIndex = nextIndex - 1 < 0 ? this._bannerCount.Value - 1 : nextIndex - 1;
            while (nextIndex != this._nextIndex.Value && !this._webBannerTextureList.ContainsKey(nextIndex));
            // The image must already be loaded for that index; banners whose image isn't loaded are
            // passed over. Textures arrive asynchronously, keyed by banner index.
            if (nextIndex == this._nextIndex.Value || this._webBannerTextureList.Count.Equals(0) || !this._webBannerTextureList.ContainsKey(nextIndex))
            {
                Debug.LogWarning("Invalid WebBanner Image");
                return;
            }
            // The old center slot becomes the outgoing one, and the other slot, given the new
            // banner's sprite, slides in.
            this._currentIndex = this._selectIndex;
            this._nextIndex.Value = nextIndex;
            this._selectIndex = this._selectIndex == 0 ? this._selectIndex + 1 : 0;

            // Buttons stay disabled until the incoming slide's callback, so a second move cannot
            // start mid-tween.
            this.PrevButton.enabled = false;
            this.NextButton.enabled = false;
            this.BannerList[this._selectIndex].sprite = this._webBannerTextureList[this._nextIndex.Value].ToSprite();
            // The outgoing banner slides from center to right while the incoming one slides from
            // left to center.
            TweenUtil.MoveLocalToLocal(
                        this.BannerList[this._currentIndex].gameObject,
                        this.Center.transform.localPosition,
                        this.Right.transform.localPosition, this.MoveTimer, 0f, this.MoneEasyType);
            TweenUtil.MoveLocalToLocal(
                        this.BannerList[this._selectIndex].gameObject,
                        this.Left.transform.localPosition,
                        this.Center.transform.localPosition, this.MoveTimer, 0f, this.MoneEasyType).SetCallback(() =>
                        {
                            this.PrevButton.enabled = true;
                            this.NextButton.enabled = true;
                        });
            // Auto-scroll goes on in the direction last used.
            _moveBannerAction = MovePrev;
        }

        /// <summary>
        /// 다음 배너
        /// </summary>
        public void MoveNext()
        {
            // With zero or one banner there is nothing to move to.
            if (this._bannerCount.Value <= 1)
            {
                return;
            }
            int nextIndex = this._nextIndex.Value;
            // Steps forward with wrap-around, skipping banners whose image is not loaded; with 3
            // banners at index 2 it tries 0 first.
            do nextIndex = nextIndex + 1 == this._bannerCount.Value ? 0 : nextIndex + 1;
            while (nextIndex != this._nextIndex.Value && !this._webBannerTextureList.ContainsKey(nextIndex));
            if (nextIndex == this._nextIndex.Value || this._webBannerTextureList.Count.Equals(0) || !this._webBannerTextureList.ContainsKey(nextIndex))
            {
                Debug.LogWarning("Invalid WebBanner Image");
                return;
            }
            this._currentIndex = this._selectIndex;
            this._nextIndex.Value = nextIndex;
            this._selectIndex = this._selectIndex == 0 ? this._selectIndex + 1 : 0;
            this.PrevButton.enabled = false;
            this.NextButton.enabled = false;
            this.BannerList[this._selectIndex].sprite = this._webBannerTextureList[this._nextIndex.Value].ToSprite();
            // This mirrors MovePrev: the outgoing banner leaves to the left and the incoming one
            // enters from the right.
            TweenUtil.MoveLocalToLocal(
                        this.BannerList[this._currentIndex].gameObject,
                        this.Center.transform.localPosition,
                        this.Left.transform.localPosition, this.MoveTimer, 0f, this.MoneEasyType);
            TweenUtil.MoveLocalToLocal(
                        this.BannerList[this._selectIndex].gameObject,
                        this.Right.transform.localPosition,
                        this.Center.transform.localPosition, this.MoveTimer, 0f, this.MoneEasyType).SetCallback(() =>
                        {
                            this.PrevButton.enabled = true;
                            this.NextButton.enabled = true;
                        });
            _moveBannerAction = MoveNext;

        }

        #region private method

        /// <summary>
        /// 초기화 작업
        /// </summary>
        void Initialize()
        {

            // All slots start hidden; a slot appears when the download for the banner with the
            // same index lands in it.
            for (int index = 0; index < this.BannerList.Count; index++)
            {
                this.BannerList[index].gameObject.SetActive(false);
            }

            // The arrow buttons depend on the number of slots, not on the number of banners.
            var isValidBannerCount = this.BannerList.Count > 1;
            this.PrevButton.gameObject.SetActive(isValidBannerCount);
            this.NextButton.gameObject.SetActive(isValidBannerCount);
            this._webBannerTextureList.Clear();
            foreach (Banner banner in ManageObjectFacade.ClientConfigModel.Banners)
            {
                // Each banner is loaded under its position in the configured array.
                this.LoadWebBannerImage(Array.IndexOf(ManageObjectFacade.ClientConfigModel.Banners, banner), banner.ImageUrl);
            }
            _bannerCount.Value = ManageObjectFacade.ClientConfigModel.Banners.Length;
            _moveBannerAction = MoveNext;
        }
        private void OnDestroy()
        {
            this.BannerList.Clear();
        }
        /// <summary>
        /// 서버에서 설정된 이미지 다운로드
        /// </summary>
        /// <param name="index"></param>
        /// <param name="url"></param>
        void LoadWebBannerImage(int index, string url)
        {
            // Each call creates its own loader, and the callback captures index, so results that
            // arrive in any order still land under the right key.
            WWWTextureLoader loader = WWWTextureLoader.Create();

            loader.OnLoad += texture =>
            {
                // A failed download leaves the index absent, so moves skip that banner.
                if (texture == null) return;
                if (this._webBannerTextureList.ContainsKey(index))
                {
                    this._webBannerTextureList[index] = texture;
                }
                else
                {
                    this._webBannerTextureList.Add(index, texture);
                }

                // Only a banner whose index also exists as a slot is shown right away; the others
                // stay cached for later moves.
                if (this.BannerList.Count <= index) return;
                this.BannerList[index].sprite = texture.ToSprite();
                this.BannerList[index].gameObject.SetActive(true);
            };

            loader.LoadTexture(url);
        }

        #endregion
    }
}
