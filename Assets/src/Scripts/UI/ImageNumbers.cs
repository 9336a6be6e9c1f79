using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    [AddComponentMenu("Numbers", 11)]
    public class ImageNumbers : MonoBehaviour
    {
        public enum Align
        {
            Left,
            Center,
            Right,
        }

        [SerializeField]
        [TextArea(1, 1)]
        private string _number;

        [SerializeField]
        private string _prefixNumberName = "Num";

        public BoolReactiveProperty BestFit = new BoolReactiveProperty(false);
        public ColorReactiveProperty Color = new ColorReactiveProperty();

        public Align NumberAnchor;

        private List<Image> _listNumbers = new List<Image>();

        private RectTransform _transAlign;

        private const string PathNumber = "UI/Number/";

        public float Size
        {
            get { return _transAlign.rect.width; }
        }

        private float _numberSize;

        private void Awake()
        {
            CreateAlign();

            BestFit.ObserveEveryValueChanged(v => v.Value).Subscribe(on =>
                                             {
                                                 UpdateBestFit(on, _numberSize);
                                             }).AddTo(gameObject);

            Color.ObserveEveryValueChanged(v => v.Value).Subscribe(UpdateColor).AddTo(gameObject);
        }

        private void CreateAlign()
        {
            if (_transAlign == null)
            {
                var goAlign = new GameObject();
                goAlign.transform.SetParent(transform);
                goAlign.name = "Align";
                goAlign.transform.localPosition = Vector3.zero;
                goAlign.transform.localScale = Vector3.one;
                _transAlign = goAlign.AddComponent<RectTransform>();
            }
        }

#if UNITY_EDITOR
        public void EditorUpdateNumber()
        {
        }
#endif
        private Image CreateNumber(Transform transParent)
        {
            var number = new GameObject();
            var image = number.AddComponent<Image>();

            var rectTrans = number.GetComponent<RectTransform>();
            rectTrans.anchorMin = new Vector2(1, 0.5f);
            rectTrans.anchorMax = new Vector2(1, 0.5f);
            rectTrans.pivot = new Vector2(1, 0.5f);

            number.transform.SetParent(transParent);
            number.transform.localPosition = Vector3.zero;
            number.transform.localScale = Vector3.one;

            if (image != null)
            {
                var sprite = GetNumberSprite('0');
                if (sprite == null)
                {
                    number.SetActive(false);
                }
                else
                {
                    image.sprite = sprite;
                }
            }

            return image;
        }


        public void SetNumber(string number)
        {
            CreateAlign();

            if(_listNumbers==null)
                _listNumbers = new List<Image>();

            _number = number;

            var arrNumber = number.ToCharArray();
            var numberCount= arrNumber.Length;

            if (_listNumbers.Count<numberCount)
            {
                var countCreate = numberCount - _listNumbers.Count;
                for (int i=0;i<countCreate;i++)
                {
                    var createNumber=CreateNumber(_transAlign);

                    if (createNumber != null)
                    {
                        _listNumbers.Add(createNumber);
                    }
                }
            }

            for (int i = 0; i < _listNumbers.Count; i++)
            {
                _listNumbers[i].gameObject.SetActive(false);
            }

            _numberSize = 0;

            int getNumber = 0;
            for(int i=0;i< numberCount;i++)
            {
                var n = numberCount-1-i;

                Sprite sprite = GetNumberSprite(arrNumber[n]);

                if (sprite != null)
                {
                    _listNumbers[getNumber].sprite = GetNumberSprite(arrNumber[n]);
                    _listNumbers[getNumber].name = arrNumber[n].ToString();
                    _listNumbers[getNumber].gameObject.SetActive(true);

                    _numberSize += _listNumbers[getNumber].sprite.rect.width;
                    getNumber++;
                }
                else
                {
                    _listNumbers[getNumber].gameObject.SetActive(false);
                }
            }

            UpdateBestFit(BestFit.Value, _numberSize);
            UpdateColor(Color.Value);
        }

        public void Refresh()
        {
            UpdateBestFit(BestFit.Value, _numberSize);
            UpdateColor(Color.Value);
        }

        private void UpdateColor(Color color)
        {
            if (_listNumbers.Count <= 0)
                return;

            var countAll = _listNumbers.Count;
            for (int i = 0; i < countAll; i++)
            {
                _listNumbers[i].color = color;
            }
        }

        private void UpdateBestFit(bool onBestFit, float numberWidth = 0)
        {
            var numberSize = Mathf.Abs(numberWidth);
            if (_listNumbers.Count <= 0)
                return;

            float factorAll = 1;
            if (onBestFit)
            {
                var rect = GetComponent<RectTransform>();
                var factorWidth = 1.0f;
                var factorHeight = 1.0f;
                if (rect.rect.width < numberSize)
                {
                    factorWidth = rect.rect.width / numberSize;
                }

                if (_listNumbers[0].sprite != null)
                {
                    if (rect.rect.height < _listNumbers[0].sprite.rect.height)
                    {
                        factorHeight = rect.rect.height / _listNumbers[0].sprite.rect.height;
                    }
                }

                factorAll = factorWidth < factorHeight ? factorWidth : factorHeight;
            }

            var countAll = _listNumbers.Count;
            _numberSize = 0;
            for (int i = 0; i < countAll; i++)
            {
                if (_listNumbers[i].gameObject.activeSelf)
                {
                    var rectNumber = _listNumbers[i].GetComponent<RectTransform>();

                    rectNumber.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _listNumbers[i].sprite.rect.width * factorAll);
                    rectNumber.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _listNumbers[i].sprite.rect.height * factorAll);

                    rectNumber.anchoredPosition = (Vector2)new Vector3(_numberSize, rectNumber.localPosition.y, rectNumber.localPosition.z);
                    _numberSize -= rectNumber.rect.width;
                }
            }

            if (_transAlign == null)
                return;

            _transAlign.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Abs(_numberSize));
            if (_listNumbers[0].sprite != null)
            {
                _transAlign.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _listNumbers[0].sprite.rect.height * factorAll);
            }

            UpdateAlign();
        }

        private void UpdateAlign()
        {
            float fAlignValue = 0;
            switch (NumberAnchor)
            {
                case Align.Left:
                    fAlignValue = 0f;
                    break;

                case Align.Center:
                    fAlignValue = 0.5f;
                    break;

                case Align.Right:
                    fAlignValue = 1f;
                    break;
            }

            _transAlign.anchorMin = new Vector2(fAlignValue, 0.5f);
            _transAlign.anchorMax = new Vector2(fAlignValue, 0.5f);
            _transAlign.pivot = new Vector2(fAlignValue, 0.5f);
        }

        private Sprite GetNumberSprite(char num = '0')
        {
            var spriteName = num.ToString();
            switch (num)
            {
                case ',':
                    spriteName = "Comma";
                    break;

                case '.':
                    spriteName = "Dot";
                    break;

                case '$':
                    spriteName = "USD";
                    break;

                case '万':
                case '만':
                    spriteName = "Man";
                    break;

                case '亿':
                case '억':
                    spriteName = "Eok";
                    break;

                case '兆':
                case '조':
                    spriteName = "Jo";
                    break;
            }

            if (_prefixNumberName.Equals(string.Empty))
                _prefixNumberName = "Num";

            if (ManageObjectFacade.SpritePool != null)
                return ManageObjectFacade.SpritePool.GetSprite(AtlasName.NumberUI, string.Format("{0}{1}", _prefixNumberName, spriteName));

            return null;
        }
    }
}
