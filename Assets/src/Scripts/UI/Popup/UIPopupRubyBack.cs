using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Util;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.GameDataModels;
#if UNITY_ANDROID
#endif

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupRubyBack : PopupSub
    {
        private const float MAX_POINT = 10;


        public Transform HideCheckTransform;

        public Button CloseButton;

        public Transform CurrentPoint;
        public RectTransform DotLine;
        public Transform PointList;
        public Transform[] LevelPointArray = new Transform[5];
        public Transform[] HandPointArray = new Transform[5];
        public GameObject HandCountObject;
        public TextExtension CurrentHandText;

        public float StartXpos;
        public float Angle;
        float _multiplyDetailValue = 10;

        CompositeDisposable _dispose = new CompositeDisposable();

        public UIPopupRubyBack()
        {
        }

        #region Initialize

        public override void Initialize()
        {
            base.Initialize();

            CloseButton.OnClickAsObservable()
                .Subscribe(_ => 
                {
                    Hide();
                })
                .AddTo(this.gameObject);
            SetHideCheckTransform(HideCheckTransform);
        }
        #endregion

        public override void Hide()
        {
            CurrentPoint.gameObject.SetActive(false);
            Dispose();
            base.Hide();
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            if (data == null)
            {
                return;
            }

            var totalHandCountOfRubyBack = (float)data[0];         //루비적립 받는 총 핸드수
            var playHandCount = (float)data[1];            //현재까지 한 핸드수
            var rubyAmountList = (long[])data[2];
            var handAmountList = (long[])data[3];

            CheckPosition(rubyAmountList, handAmountList, playHandCount, totalHandCountOfRubyBack);
        }

        void CheckPosition(long[] rubyAmountList, long[] handAmountList, float playHandCount, float totalHandCount)
        {
            var _count = 0;
            for (var i = 1; i <= MAX_POINT; i++)
            {
                if ((i % 2) == 0)
                {
                    LevelPointArray[_count].localPosition = GetLocalPosition(i);
                    LevelPointArray[_count].GetChild(0).GetComponent<TextExtension>().text = rubyAmountList[_count].CurrencyCommaString(false);
                    LevelPointArray[_count].gameObject.SetActive(true);
                    
                    var pos = new Vector2(LevelPointArray[_count].localPosition.x,0);
                    HandPointArray[_count].localPosition = pos;
                    HandPointArray[_count].GetChild(0).GetComponent<TextExtension>().text = handAmountList[_count].CurrencyCommaString(false);
                    HandPointArray[_count].gameObject.SetActive(true);
                    
                    _count++;
                }
            }

            CurrentPointMoving(playHandCount, totalHandCount);
        }

        void CurrentPointMoving(float playHandCount, float totalHandCount)
        {
            float _checkMove = 0;
            var maxValue = (MAX_POINT * (playHandCount / totalHandCount));

            CurrentPoint.gameObject.SetActive(true);
            DotLine.gameObject.SetActive(false);
            HandCountObject.SetActive(false);
            Dispose();

            _dispose = new CompositeDisposable();
           _dispose.Add(Observable.EveryUpdate().Subscribe(_ => {
                if (_checkMove >= maxValue)
                {
                    CurrentPoint.localPosition = GetLocalPosition(maxValue);
                    DotLine.sizeDelta = new Vector2(DotLine.sizeDelta.x, CurrentPoint.localPosition.y - PointList.localPosition.y + 32);
                    DotLine.gameObject.SetActive(true);

                    HandCountObject.transform.localPosition = new Vector3(CurrentPoint.localPosition.x, HandCountObject.transform.localPosition.y, HandCountObject.transform.localPosition.z);
                    HandCountObject.SetActive(true);
                    CurrentHandText.text = StringTableHelper.FromStringTable("UIPopupRubyBackHandCount", playHandCount);
                    Dispose();
                }
                else
                {
                    CurrentPoint.localPosition = GetLocalPosition(_checkMove);
                    _checkMove += 0.2f;
                }

            }));
        }

        Vector2 GetLocalPosition(float value)
        {

            var _tempX = StartXpos / (MAX_POINT / value);
            _tempX = _tempX + (_multiplyDetailValue * value);
            var posX = StartXpos - _tempX;
            return new Vector2(posX, Angle / -posX * Mathf.Abs(_tempX));
        }

        void Dispose()
        {
            if (_dispose != null)
            {
                _dispose.Dispose();
                _dispose = null;
            }
        }
    }
}
