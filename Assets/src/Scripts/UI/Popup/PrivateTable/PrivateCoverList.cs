/*
 * Shows table cover sprites in a recycled scroll list, five per row, and publishes the chosen
 * cover through SelectImage. SetData builds the sprite array, sizes the list and sets a first
 * selection. UpdateItem fills each row when the ReuseComponent asks for it. Clicks write
 * SelectIndex, which moves the highlight and updates SelectImage. In custom mode, slot 0 is an
 * empty entry: choosing it saves the previous selection. DelOpenFilePanel then loads a chosen
 * photo file and sends it to a cropping sub popup whose result becomes SelectImage, and a cancel
 * at either step restores the saved selection.
 */
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Item;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using SA.Common.Models;
using System.Linq;

namespace Assets.Scripts.UI.Popup.PrivateTable
{
    public class PrivateCoverList : MonoBehaviour
    {
        /// <summary>
        /// When true, SetData puts a null entry in slot 0 and item indexes equal array indexes.
        /// When false, item indexes are array index + 1, so index 0 never names a cover.
        /// </summary>
        public bool IsCustomImageDialog { get; set; }

        public ReuseComponent ReuseComponent;

        /// <summary>
        /// Only written for a SelectIndex above 0 or after a crop completes, so selecting slot 0
        /// keeps the last sprite.
        /// </summary>
        public ReactiveProperty<Sprite> SelectImage = new ReactiveProperty<Sprite>();

        private Sprite[] _coverSprites;

        private int _selectIndex;

        /// <summary>
        /// Saved when slot 0 is clicked, and used to restore the selection if the photo pick or the
        /// crop is cancelled.
        /// </summary>
        private int _prevSelectIndex;

        public int SelectIndex
        {
            get { return _selectIndex; }
            set
            {
                // Walks only rows the ReuseComponent has created and lights the image whose Index
                // matches. Value 0 clears every highlight; rows built later get theirs from
                // UpdateItem.
                for (var i = 0; i < ReuseComponent.AutoCreateCount; i++)
                {
                    var item = ReuseComponent.GetContext<UIItemImageColumn>(i);
                    if (item == null)
                        continue;
                    foreach (var itemImage in item.UIItemImages)
                    {
                        itemImage.SelectObject.SetActive(value > 0 && itemImage.Index == value);
                    }
                }

                // Maps the index to the array: e.g. index 3 is _coverSprites[3] with the custom
                // slot and _coverSprites[2] without it.
                if (value > 0)
                    SelectImage.Value = IsCustomImageDialog ? _coverSprites[value] : _coverSprites[value - 1];
                _selectIndex = value;
            }
        }

        /// <summary>
        /// 사진 앱 닫힘
        /// </summary>
        /// <param name="canceled">취소 여부</param>
        /// <param name="filePath">파일 경로</param>
        private void DelOpenFilePanel(bool canceled, string filePath)
        {
            Observable.NextFrame(FrameCountType.FixedUpdate).Subscribe(_ => //DelOpenFilePanel 종료 이후 즉시 다음 프레임에 패인 오픈
            {
                // A cancel restores the saved selection only if slot 0 is still selected and a
                // selection was saved.
                if (canceled)
                {
                    //취소일 경우 기존 이미지로 원복
                    if (SelectIndex == 0 && _prevSelectIndex != 0)
                        SelectIndex = _prevSelectIndex;
                    return;
                }
                //취소 아닐 경우 해당 이미지 로드후 대입
                LoadCoverImage("file:///" + filePath, (sprites) =>
                {
                    // The crop popup receives the loaded texture plus ImageCropComplete and
                    // ImageCropCancel as its result callbacks.
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.ImageCropping, sprites.texture, new System.Action<Texture2D>(ImageCropComplete), new System.Action(ImageCropCancel));
                });
            });
        }

        /// <summary>
        /// 이미지 자르기에서 취소시
        /// </summary>
        private void ImageCropCancel()
        {
            //기존 이미지로 원복
            if (SelectIndex == 0 && _prevSelectIndex != 0)
                SelectIndex = _prevSelectIndex;
        }

        /// <summary>
        /// 이미지 자르기 완료시
        /// </summary>
        /// <param name="texture">이미지</param>
        private void ImageCropComplete(Texture2D texture)
        {
            SelectImage.Value = texture.ToSprite(); //커버 이미지로 대입
        }

        /// <summary>
        /// 앨범 이미지 로드
        /// </summary>
        /// <param name="url">이미지 url</param>
        /// <param name="loadAction">대입후 실행할 행동</param>
        private void LoadCoverImage(string url, System.Action<Sprite> loadAction)
        {
            WWWTextureLoader wwwTextureLoader = WWWTextureLoader.Create();
            wwwTextureLoader.OnLoad += (texture) =>
            {
                // Drops the result if another slot was picked meanwhile (SelectIndex no longer 0)
                // or no texture was loaded.
                if (SelectIndex != 0 || texture == null) return;
                loadAction.Invoke(texture.ToSprite());
            };
            wwwTextureLoader.LoadTexture(url, false);
        }

        /// <summary>
        /// Placeholder for the null slot, taken once from the sprite the first item image shows
        /// before being given a null entry.
        /// </summary>
        private Sprite _coverAddSprite;

        private void Awake()
        {
            ReuseComponent.UpdateItem = UpdateItem;

            // Resets the scroll position once, the first time IsCreated turns true.
            ReuseComponent.IsCreated.ObserveEveryValueChanged(v => v.Value)
                .Where(v => v)
                .Take(1)
                .Subscribe(_ => ReuseComponent.ResetPosition())
                .AddTo(gameObject);

            this.OnPointerClickAsObservable().Subscribe(eventData =>
            {
                // Uses the first hovered object carrying a UIItemImage; clicks that hover none are
                // ignored.
                var hoverObject = eventData.hovered.Find(o => o.GetComponent<UIItemImage>());
                if (hoverObject == null)
                    return;
                var item = hoverObject.GetComponent<UIItemImage>();

                // Moving to slot 0 first saves the current selection for a later cancel.
                if (item.Index == 0)
                    _prevSelectIndex = SelectIndex;
                SelectIndex = item.Index;

            }).AddTo(gameObject);
        }

        public void SetData(Sprite[] coverList, int selectIndex = -1)
        {
            // Union also drops duplicate references, so a list holding the same sprite twice, or a
            // null, yields fewer slots than its length + 1.
            _coverSprites =
                IsCustomImageDialog
                    ? new Sprite[] { null }.Union(coverList).ToArray()
                    : coverList;
            // Rows of five: e.g. 11 covers in custom mode give 12 entries and ceil(12/5) = 3 rows.
            ReuseComponent.SetCount(Mathf.CeilToInt(_coverSprites.Length/5f));
            ReuseComponent.ResetPosition();

            if (selectIndex == -1)
            {
                // Integer Random.Range excludes the upper bound, so the pick runs from 1 to Length
                // - 1 and is never slot 0.
                selectIndex = Random.Range(1, _coverSprites.Length);
            }

            SelectIndex = selectIndex;
        }

        private void UpdateItem(int index, GameObject go)
        {
            var uiItemImageColumn = go.GetComponent<UIItemImageColumn>();
            var columnCount = uiItemImageColumn.UIItemImages.Length;
            // Row index times images per row gives the first entry, e.g. row 2 with 5 images shows
            // entries 10 to 14; entries past the array end are hidden.
            var startIndex = columnCount*index;
            for (var i = 0; i < columnCount; i++)
            {
                var uiItemImage = uiItemImageColumn.UIItemImages[i];
                var imageIndex = startIndex + i;

                if (imageIndex >= _coverSprites.Length)
                {
                    uiItemImage.gameObject.SetActive(false);
                    continue;
                }

                var sprite = _coverSprites[imageIndex];

                if (IsCustomImageDialog)
                {
                    uiItemImage.Index = imageIndex;
                }
                else
                {
                    uiItemImage.Index = imageIndex + 1;
                }

                if (sprite != null)
                {
                    uiItemImage.Image.sprite = sprite;
                }
                else
                {
                    if(_coverAddSprite == null)
                        _coverAddSprite = uiItemImage.Image.sprite;
                    uiItemImage.Image.sprite = _coverAddSprite;
                }
                // Lights only a match with a nonzero selection, the same rule the SelectIndex
                // setter applies.
                uiItemImage.SelectObject.SetActive(uiItemImage.Index == SelectIndex && SelectIndex != 0);
                uiItemImage.gameObject.SetActive(true);
            }
        }
    }
}
