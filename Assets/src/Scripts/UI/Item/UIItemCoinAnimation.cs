/*
 * Pools coin images and flies a burst of them from a start point to a coin or ruby target. Init
 * must run first: it clones _imgCoin into up to 20 hidden images under _gameObjectPool, wraps each
 * in a CoinItem, and mirrors each item's IsAnimation flag into AnimationList. StartAnimation
 * spawns one coin per interval. Each coin pops out to a random nearby point, then after a delay
 * eases to the target and hides itself. The spawn and delay timers share _disposableUpdate, so
 * Reset can cancel pending work and return every pooled item to its hidden state.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    // Base
    public class UIItemCoinAnimation : MonoBehaviour
    {
        // Constant
        private const int MaxPool = 20; // 最多 20 個 pool 出來

        // Serialize
        [SerializeField] private Image _imgCoin;
        [SerializeField] private Image _imgRuby;
        [SerializeField] private RectTransform _targetCoin;
        [SerializeField] private RectTransform _targetRuby;
        /// <summary>
        /// StartAnimation spawns this many coins per call; if every pooled image is busy on a tick,
        /// that tick spawns nothing.
        /// </summary>
        [SerializeField] private int _maxObject = 10; // 要出創建幾個 Coin
        [SerializeField] private float _createTimer = 0.3f; // 創建下一個 Coin 需要時間
        [SerializeField] private float _createPopTimer = 0.3f;
        [SerializeField] private float _delayTimer = 0.3f;
        /// <summary>
        /// Used as the pop duration and the move duration, and it sets the pause before moving
        /// (this plus 0.1 seconds).
        /// </summary>
        [SerializeField] private float _moveTimer = 0.3f; // Coin 移動時間
        [SerializeField] private Transform _gameObjectPool; // object Pool 存放處

        // Class Member
        private List<CoinItem> _listCoinPool = new List<CoinItem>(); // 存放 Coin Objects
        /// <summary>
        /// Stays null until Init creates it.
        /// </summary>
        public ReactiveCollection<CoinItem> AnimationList; // 只存放正在動畫的 Item
        private CompositeDisposable _disposableUpdate; // 生成與移動的計時器

        public UIItemCoinAnimation(Transform gameObjectPool)
        {
            _gameObjectPool = gameObjectPool;
        }

        /// <summary>
        /// 請先執行 Init 創建基本 pool
        /// </summary>
        public void Init()
        {
            _disposableUpdate = new CompositeDisposable();
            // Without a coin image nothing is pooled, so CreateCoin later finds no free item and
            // returns null.
            if (_imgCoin == null)
            {
                return;
            }

            if (_listCoinPool == null)
            {
                _listCoinPool = new List<CoinItem>();
            }

            AnimationList = new ReactiveCollection<CoinItem>();
            for (int i = 0; i < MaxPool; ++i)
            {
                var go = Instantiate(_imgCoin);
                if (go != null)
                {
                    go.gameObject.SetActive(false);
                    // The parent keeps the world position, so the local position and scale are
                    // reset right after.
                    go.transform.SetParent(_gameObjectPool);
                    go.transform.name = _imgCoin.name;
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localScale = Vector3.one;

                    var ci = new CoinItem
                    {
                        Sprite = go
                    };
                    _listCoinPool.Add(ci);

                    // ReactiveProperty only notifies on change, so an item is never added twice.
                    // The first value (false) is emitted on subscribe and just removes an absent
                    // item. AddTo ends the subscription with this component's GameObject.
                    ci.IsAnimation.Subscribe(isAni =>
                    {
                        if (isAni)
                        {
                            AnimationList.Add(ci);
                        }
                        else
                        {
                            AnimationList.Remove(ci);
                        }
                    }).AddTo(gameObject);
                }
            }
        }

        public void StartAnimation(Norsatix.Services.Protocol.Account.PlatformItemType type, Vector3 from)
        {
            // Other item types have no sprite or target here and are ignored.
            if (type != Norsatix.Services.Protocol.Account.PlatformItemType.Chips &&
                type != Norsatix.Services.Protocol.Account.PlatformItemType.Ruby)
            {
                return;
            }

            // The first tick comes after one interval. With the defaults, ten coins appear at 0.3,
            // 0.6, … 3.0 seconds.
            Observable.Interval(TimeSpan.FromSeconds(_createTimer)).Take(_maxObject)
                .Subscribe(count =>
                {
                    var coin = CreateCoin(type, from);
                    if (coin != null)
                    {
                        // The extra 0.1 seconds lets the pop, which lasts _moveTimer, finish
                        // before the move resets the start position. With the defaults, the pop
                        // ends at 0.3 s and the move starts at 0.4 s.
                        Observable.Timer(TimeSpan.FromSeconds(_moveTimer + 0.1f)).Subscribe(_ =>
                        {
                            MoveCoin(coin, type.Equals(Norsatix.Services.Protocol.Account.PlatformItemType.Chips) ? _targetCoin :
                                _targetRuby);
                        }).AddTo(gameObject).AddTo(_disposableUpdate);
                    }
                }).AddTo(gameObject).AddTo(_disposableUpdate);
        }

        /// <summary>
        /// Scans the pool from the end for an image whose GameObject is inactive, which marks it
        /// free; it returns null when all are in use.
        /// </summary>
        private CoinItem CreateCoin(Norsatix.Services.Protocol.Account.PlatformItemType type, Vector3 from)
        {
            if (_listCoinPool == null)
            {
                return null;
            }

            int count = _listCoinPool.Count;
            CoinItem item = null;
            for (int i = count - 1; i >= 0; i--)
            {
                if (!_listCoinPool[i].Sprite.gameObject.activeSelf)
                {
                    item = _listCoinPool[i];
                    break;
                }
            }

            if (item == null)
            {
                return null;
            }

            // The pop target is offset by up to ±50 on x and y, with z unchanged; for example,
            // from (100,200,0) it might land at (130,165,0).
            item.CreateCoin(_moveTimer, type.Equals(Norsatix.Services.Protocol.Account.PlatformItemType.Chips)
                    ? _imgCoin.sprite
                    : _imgRuby.sprite, from,
                new Vector3(from.x + UnityEngine.Random.Range(-50f, 50f), from.y + UnityEngine.Random.Range(-50f, 50f),
                    from.z));
            return item;
        }

        private void MoveCoin(CoinItem coin, RectTransform trans)
        {
            coin.StartMove(trans);
        }

        /// <summary>
        /// Stops the coins still to come and every coin in flight, and returns them to the pool.
        /// </summary>
        public void Reset()
        {
            // Disposes the pending spawn interval and move delays and removes them, so no new
            // coins appear or start moving. The CompositeDisposable stays usable for later calls.
            _disposableUpdate.Clear();
            if (_listCoinPool != null)
            {
                int count = _listCoinPool.Count;
                for (int i = 0; i < count; ++i)
                {
                    _listCoinPool[i].Reset();
                }
            }
        }

        /// <summary>
        /// One pooled image running a two-phase animation: a pop to a nearby point, then a move to
        /// the target.
        /// </summary>
        public class CoinItem
        {
            public Image Sprite;

            /// <summary>
            /// True from CreateCoin until the move finishes or Reset runs.
            /// </summary>
            public ReactiveProperty<bool> IsAnimation = new ReactiveProperty<bool>();

            private float _createTimer;
            private float _moveTimer;
            /// <summary>
            /// Both phases last this long.
            /// </summary>
            private float _maxTimer;

            private Vector3 _prevPos;
            private Vector3 _targetPos;

            private Rect _orginRect;

            private IDisposable _disposableCreate;
            private IDisposable _disposableMove;

            public CoinItem()
            {
            }

            public void CreateCoin(float maxTimer, Sprite sprite, Vector3 origin, Vector3 target)
            {
                Sprite.sprite = sprite;
                Sprite.transform.position = origin;

                _createTimer = 0;
                _maxTimer = maxTimer;
                _prevPos = Sprite.rectTransform.position;

                _orginRect = Sprite.rectTransform.rect;
                Sprite.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _orginRect.width);
                Sprite.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _orginRect.height);

                _targetPos = target;

                Sprite.gameObject.SetActive(true);
                IsAnimation.Value = true;

                if (_disposableCreate == null)
                {
                    _disposableCreate = Observable.EveryUpdate().Subscribe(_ =>
                    {
                        // Uses scaled frame time, so the animation follows Time.timeScale.
                        _createTimer += Time.deltaTime;
                        if (_createTimer >= _maxTimer)
                        {
                            // Clamping makes the last frame use progress 1, so t becomes 0 and the
                            // image lands exactly on the target.
                            _createTimer = _maxTimer;
                            if (_disposableCreate != null)
                            {
                                _disposableCreate.Dispose();
                            }

                            _disposableCreate = null;
                        }

                        // At half time, easeOutQuad(0.5) is 0.75, so t is 0.25 and the image sits
                        // 75% of the way from the start to the target.
                        var t = 1 - easeOutQuad((float)_createTimer / (float)_maxTimer);
                        // The z value comes from the start position, so depth never changes during
                        // the animation.
                        var d = new Vector3((_targetPos.x - _prevPos.x) * t, (_targetPos.y - _prevPos.y) * t, _prevPos.z);
                        Sprite.transform.position = new Vector3(_targetPos.x - d.x, _targetPos.y - d.y, _prevPos.z);
                    });
                }
            }

            public void StartMove(RectTransform target)
            {
                _moveTimer = 0;

                // Starts from wherever the pop left the image.
                _prevPos = Sprite.rectTransform.position;
                _targetPos = target.transform.position;

                _disposableMove = Observable.EveryUpdate().Subscribe(_ =>
                {
                    _moveTimer += Time.deltaTime;
                    if (_moveTimer >= _maxTimer)
                    {
                        _moveTimer = _maxTimer;
                        if (_disposableMove != null)
                        {
                            _disposableMove.Dispose();
                        }

                        _disposableMove = null;
                    }

                    // easeInOutQuad gives 0.125 at a quarter of the time and 0.5 at half, so the
                    // move speeds up and then slows down.
                    var t = 1 - easeInOutQuad((float)_moveTimer / (float)_maxTimer);
                    var d = new Vector3((_targetPos.x - _prevPos.x) * t, (_targetPos.y - _prevPos.y) * t, _prevPos.z);
                    Sprite.transform.position = new Vector3(_targetPos.x - d.x, _targetPos.y - d.y, _prevPos.z);

                    // Hiding the image and clearing IsAnimation removes it from AnimationList and
                    // marks it free for CreateCoin.
                    if (_moveTimer >= _maxTimer)
                    {
                        Sprite.gameObject.SetActive(false);
                        IsAnimation.Value = false;
                    }
                });
            }

            /// <summary>
            /// Cancels whichever phase is still running and hides the image, so it can be reused at
            /// once.
            /// </summary>
            public void Reset()
            {
                if (_disposableCreate != null)
                {
                    _disposableCreate.Dispose();
                    _disposableCreate = null;
                }

                if (_disposableMove != null)
                {
                    _disposableMove.Dispose();
                    _disposableMove = null;
                }

                Sprite.gameObject.SetActive(false);
                IsAnimation.Value = false;
            }

            /// <summary>
            /// Quadratic ease in and out. Inputs 0 to 0.5 give 2·v², and the rest mirror it, so 0
            /// maps to start, 0.5 to the midpoint and 1 to end.
            /// </summary>
            private float easeInOutQuad(float value, float start = 0, float end = 1)
            {
                value /= .5f;
                end -= start;
                if (value < 1) return end * .5f * value * value + start;
                value--;
                return -end * 0.5f * (value * (value - 2) - 1) + start;
            }

            /// <summary>
            /// Returns t(2−t), which starts fast and reaches 1 with zero slope at t = 1.
            /// </summary>
            private float easeOutQuad(float t)
            {
                return -1f * t * (t - 2);
            }
        }
    }
}
