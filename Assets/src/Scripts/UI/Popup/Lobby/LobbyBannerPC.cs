/*
 * Runs a lobby banner carousel that downloads one texture per configured banner, slides two Image
 * slots past each other, and advances on a timer. Awake calls Initialize first, which starts the
 * downloads and sets the banner count, then wires the buttons, sizes the dot indicator and starts
 * the per-frame timer. MovePrev and MoveNext share _nextIndex, _selectIndex and _currentIndex, and
 * only animate once the target banner's texture has arrived. _isNext keeps the last chosen
 * direction, which auto-scroll repeats, and DotClick steps through MovePrev or MoveNext until the
 * clicked banner is shown.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Support;
using Assets.Scripts.Util.Display;
using SA.Common.Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.Lobby
{
    public class LobbyBannerPC : MonoBehaviour
    {
        public BannerCountPC DotsBannerCount;
        public RectTransform DotBackWidthSize;

        public float AutoScrollInterval = 3f;
        public float MoveTimer;
        public iTween.EaseType MoneEasyType;

        public Transform Center;
        public Transform Left;
        public Transform Right;

        public Button WebViewButton;
        public Button PrevButton;
        public Button NextButton;

        public List<Image> BannerList;
        int _currentIndex;
        /// <summary>
        /// When there is more than one banner this alternates between 0 and 1, naming the
        /// BannerList slot that slides in; _currentIndex holds the slot sliding out.
        /// </summary>
        int _selectIndex;

        /// <summary>
        /// Keyed by position in the config Banners array; a key exists only after its download
        /// returned a texture.
        /// </summary>
        readonly Dictionary<int, Texture2D> _webBannerTextureList = new Dictionary<int, Texture2D>();
        /// <summary>
        /// Index of the centred banner in the config array; reactive so the dot indicator follows
        /// each change.
        /// </summary>
        readonly IntReactiveProperty _nextIndex = new IntReactiveProperty();
        int _bannerCount;
        /// <summary>
        /// Set by every manual press and dot jump; the timer in Awake keeps moving in this
        /// direction.
        /// </summary>
        bool _isNext = true;
        float _timer;

        void Awake()
        {
            // Must run before the dot sizing below, because it sets _bannerCount.
            Initialize();

            PrevButton
                .onClick.AsObservable()
                .Subscribe(_ =>
                {
                    // Zeroing the timer gives a full interval before the next automatic move.
                    _timer = 0f;
                    MovePrev();
                    _isNext = false;
                }).AddTo(gameObject);

            NextButton
                .onClick.AsObservable()
                .Subscribe(_ =>
                {
                    _timer = 0f;
                    MoveNext();
                    _isNext = true;
                }).AddTo(gameObject);

            WebViewButton
                .onClick.AsObservable()
                .Subscribe(_ =>
                {
                    // Acts on the banner at _nextIndex, the one centred on screen.
                    Banner banner = ManageObjectFacade.ClientConfigModel.Banners[_nextIndex.Value];
                    switch (banner.ActionType)
                    {
                        case OpenType.None:
                            return;
                        case OpenType.Link:
                            if (string.IsNullOrEmpty(banner.ActionParam)) return;
                            Application.OpenURL(banner.ActionParam);
                            break;
                        default:
                            SupportBannerLink.BannerAction(banner.ActionType, banner.ActionParam);
                            break;
                    }
                }).AddTo(gameObject);


            // One dot spacing per banner plus one, at least 100; e.g. spacing 20 and 3 banners
            // gives 80, so 100 is used.
            float size = DotsBannerCount.DotBetweenSize * (_bannerCount + 1);
            DotBackWidthSize.sizeDelta = new Vector2(Math.Max(size, 100F), DotBackWidthSize.sizeDelta.y);
            DotsBannerCount.SetCount(_bannerCount);
            _nextIndex.ObserveEveryValueChanged(v => v.Value)
                .Subscribe(DotsBannerCount.SetIndex).AddTo(gameObject);

            this.UpdateAsObservable().Subscribe(_ =>
            {
                _timer += Time.deltaTime;
                if (_timer >= AutoScrollInterval)
                {
                    // Subtracting instead of zeroing carries any overshoot into the next interval.
                    _timer -= AutoScrollInterval;
                    if (_isNext)
                        MoveNext();
                    else
                        MovePrev();
                }
            }).AddTo(gameObject);
        }

        void Initialize()
        {
            foreach (Image image in BannerList)
                image.gameObject.SetActive(true);

            PrevButton.gameObject.SetActive(true);
            NextButton.gameObject.SetActive(true);

            _webBannerTextureList.Clear();
            // Downloads finish asynchronously and in any order, so early moves may find textures
            // missing.
            foreach (Banner banner in ManageObjectFacade.ClientConfigModel.Banners)
                LoadWebBannerImage(Array.IndexOf(ManageObjectFacade.ClientConfigModel.Banners, banner),
                    banner.ImageUrl);

            _bannerCount = ManageObjectFacade.ClientConfigModel.Banners.Length;
            DotsBannerCount.Dotclick = new BannerCountPC.DelegateDotClick(DotClick);
        }

        void OnDestroy()
        {
            BannerList.Clear();
        }

        void LoadWebBannerImage(int index, string url)
        {
            WWWTextureLoader wwwTextureLoader = WWWTextureLoader.Create();
            wwwTextureLoader.OnLoad += texture =>
            {
                // A failed load adds no entry, so moves to that banner roll back.
                if (texture == null) return;

                if (_webBannerTextureList.ContainsKey(index))
                    _webBannerTextureList[index] = texture;
                else
                    _webBannerTextureList.Add(index, texture);

                // Banners beyond the slot list stay only in the dictionary and are put into a slot
                // when moved to.
                if (BannerList.Count <= index) return;

                BannerList[index].sprite = texture.ToSprite();
                BannerList[index].gameObject.SetActive(true);
            };
            wwwTextureLoader.LoadTexture(url);
        }

        void MovePrev()
        {
            _currentIndex = _selectIndex;
            var shownIndex = _nextIndex.Value;

            if (_bannerCount > 1)
            {
                // Wraps backward; with 3 banners, 0 becomes 2.
                _nextIndex.Value = (_nextIndex.Value - 1) < 0 ? _bannerCount - 1 : _nextIndex.Value - 1;
                // Flips between slot 0 and 1 so the incoming image uses the slot not on screen.
                _selectIndex = _selectIndex == 0 ? _selectIndex + 1 : 0;
            }

            // If the target texture is not loaded yet, there is no animation, and both indices go
            // back to the banner still on screen.
            if (_webBannerTextureList.Count.Equals(0) ||
                !_webBannerTextureList.ContainsKey(_nextIndex.Value))
            {
                _nextIndex.Value = shownIndex;
                _selectIndex = _currentIndex;
                return;
            }

            // Disabling the buttons stops manual presses from starting overlapping slides; the
            // incoming tween's callback enables them again.
            PrevButton.enabled = false;
            NextButton.enabled = false;
            BannerList[_selectIndex].sprite = _webBannerTextureList[_nextIndex.Value].ToSprite();
            // For a backward move the shown slot leaves to the right while the new one enters from
            // the left.
            TweenUtil.MoveLocalToLocal(BannerList[_currentIndex].gameObject, Center.localPosition, Right.localPosition,
                    MoveTimer, 0, MoneEasyType);
            TweenUtil.MoveLocalToLocal(BannerList[_selectIndex].gameObject, Left.localPosition, Center.localPosition,
                    MoveTimer, 0, MoneEasyType)
                .SetCallback(() =>
                {
                    PrevButton.enabled = true;
                    NextButton.enabled = true;
                });
        }

        void MoveNext()
        {
            _currentIndex = _selectIndex;
            var shownIndex = _nextIndex.Value;

            if (_bannerCount > 1)
            {
                // Wraps forward; with 3 banners, 2 becomes 0.
                _nextIndex.Value = (_nextIndex.Value + 1) == _bannerCount ? 0 : _nextIndex.Value + 1;
                _selectIndex = _selectIndex == 0 ? _selectIndex + 1 : 0;
            }

            // Same rollback as in MovePrev: without a texture the move is undone and nothing
            // animates.
            if (_webBannerTextureList.Count.Equals(0) ||
                !_webBannerTextureList.ContainsKey(_nextIndex.Value))
            {
                _nextIndex.Value = shownIndex;
                _selectIndex = _currentIndex;
                return;
            }

            PrevButton.enabled = false;
            NextButton.enabled = false;
            BannerList[_selectIndex].sprite = _webBannerTextureList[_nextIndex.Value].ToSprite();
            // Mirror of MovePrev: the shown slot leaves left and the new one enters from the
            // right.
            TweenUtil.MoveLocalToLocal(BannerList[_currentIndex].gameObject, Center.localPosition, Left.localPosition,
                    MoveTimer, 0, MoneEasyType);
            TweenUtil.MoveLocalToLocal(BannerList[_selectIndex].gameObject, Right.localPosition, Center.localPosition,
                    MoveTimer, 0, MoneEasyType)
                .SetCallback(() =>
                {
                    PrevButton.enabled = true;
                    NextButton.enabled = true;
                });
        }

        public void DotClick(int index)
        {
            // leftLoop is the forward distance, rightLoop the wrap-around distance; e.g. 5
            // banners, at 1, target 4: 3 against 2, so it goes backward 1→0→4.
            if (_nextIndex.Value < index)
            {
                int leftLoop = index - _nextIndex.Value;
                int rightLoop = _bannerCount - leftLoop;
                _isNext = leftLoop <= rightLoop;
            }
            else if (_nextIndex.Value > index)
            {
                // Here leftLoop is the backward distance; e.g. 5 banners, at 4, target 1: 3
                // against 2, so it goes forward 4→0→1.
                int leftLoop = _nextIndex.Value - index;
                int rightLoop = _bannerCount - leftLoop;
                _isNext = leftLoop > rightLoop;
            }

            // Bounded by _bannerCount steps, so if a step rolls back for a missing texture the
            // loop ends instead of spinning.
            for (int i = 0; i < _bannerCount; i++)
            {
                // When the clicked dot is already shown, no step runs and _isNext is left
                // unchanged.
                if (index.Equals(_nextIndex.Value)) break;
                if (_isNext)
                    MoveNext();
                else
                    MovePrev();
            }
        }
    }
}
