/*
 * Grid popup for picking a custom image sprite, optionally led by a camera cell. Show takes the
 * sprites, a callback, the initially selected cell index and an optional camera flag that defaults
 * to true. With the camera cell present, cell indices are one higher than sprite indices. Clicking
 * a cell moves the selection marker, or opens the take-picture popup for the camera cell. Applying
 * passes a cell index and sprite to the callback and hides the popup.
 */
using System;
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Item;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.UI.Popup.PopupView;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.UI.Popup 
{
    public class UIPopupCustomImageSelect : LobbySub
    {
        [SerializeField] private Transform _hideCheckTransform;
        private CustomImageSelectView _customImageSelectView;

        /// <summary>
        /// Receives the chosen id and sprite; it is invoked once per apply, just before the popup
        /// hides.
        /// </summary>
        private Action<int, Sprite> _callBackFunc;
        private Sprite[] _customImageSprites;

        /// <summary>
        /// A cell index, not a sprite index, so it includes the camera shift when the camera cell
        /// is shown.
        /// </summary>
        private int _selectIndex;
        private bool _isCameraUse;


        #region IUIPopup implements

        public override void Initialize()
        {
            base.Initialize();
            SetHideCheckTransform(_hideCheckTransform);
            _customImageSelectView = GetComponentInChildren<CustomImageSelectView>();

            // Apply is ignored while the camera cell, index 0, is selected. With the camera cell
            // present, sprites are shifted by one, so index 3 maps to sprite 2.
            _customImageSelectView.ApplyButton.onClick.AsObservable().Where(_ => _selectIndex > 0 || !_isCameraUse).Subscribe(
                _ =>
                {
                    ApplySelect(_selectIndex, _customImageSprites[_isCameraUse ? _selectIndex - 1 : _selectIndex ]);
                }).AddTo(gameObject);

            _customImageSelectView.ImageReuseComponent.UpdateItem = UpdateImageItem;

            // Uses the first hovered object that carries a UIItemImage, and ignores clicks that
            // hit none.
            this.OnPointerClickAsObservable().Subscribe(
                eventData =>
                {
                    var target = eventData.hovered.Find(o => o.GetComponent<UIItemImage>() != null);

                    if (target == null)
                    {
                        return;
                    }

                    var item = target.GetComponent<UIItemImage>();

                    SelectIndex(item.Index);
                }).AddTo(gameObject);
        }

        #endregion

        private void SelectIndex(int index )
        {
            // With the camera cell, index 0 opens the take-picture popup instead of selecting, and
            // the photo is applied with id 0.
            if (index == 0 && _isCameraUse)
            {
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.TakePicture, new Action<Texture2D>(TakePictureComplete));
            }
            else
            {
                // Moves the selection marker from the previous cell to the clicked one before
                // recording the new index.
                var originItem = _customImageSelectView.ImageReuseComponent.GetContext<UIItemImage>(_selectIndex);
                var selectItem = _customImageSelectView.ImageReuseComponent.GetContext<UIItemImage>(index);

                originItem.SelectObject.SetActive(false);
                selectItem.SelectObject.SetActive(true);
                _selectIndex = index;
            }
        }

        private void TakePictureComplete(Texture2D textrue)
        {
            // The taken photo is turned into a sprite and applied with id 0.
            ApplySelect(0, textrue.ToSprite());
        }

        private void ApplySelect(int selectId, Sprite sprite)
        {
            _callBackFunc.Invoke(selectId, sprite);
            Hide();
        }

        public override void Hide()
        {
            base.Hide();
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            // Fewer than three arguments, a non-array first argument, a non-callback second
            // argument or a null third argument closes the popup at once.
            if (data.Length < 3 ||
                data[0] as Sprite[] == null ||
                data[1] as Action<int, Sprite> == null ||
                data[2] == null)
            {
                Hide();
                return;
            }

            var sprites = (Sprite[])data[0];
            // When the first entry is null, the array is rebuilt through Union, which keeps a
            // single null at the front and drops repeated entries; otherwise the array is used as
            // given.
            _customImageSprites = ((sprites)[0] == null) ? new Sprite[1].Union(sprites).ToArray() : sprites;

            _callBackFunc = (Action<int, Sprite>) data[1];
            // A fourth argument, when present, decides whether the camera cell is shown.
            _isCameraUse = (data.Length == 4)? (bool)data[3]:true;

            // The camera cell adds one to the cell count, so 5 sprites give 6 cells.
            _customImageSelectView.ImageReuseComponent.SetCount(_isCameraUse? _customImageSprites.Length + 1 : _customImageSprites.Length);
            _customImageSelectView.ImageReuseComponent.ResetPosition();

            _selectIndex = (int) data[2];
        }

        /// <summary>
        /// Fills one grid cell. The camera cell shows CameraSprite and never shows the selection
        /// marker. Any other cell shows the sprite one index lower when the camera cell is present
        /// (cell 1 shows sprite 0) and shows the marker when it matches _selectIndex.
        /// </summary>
        private void UpdateImageItem(int index, GameObject go)
        {
            var itemImage = go.GetComponent<UIItemImage>();

            itemImage.Index = index;

            if (index == 0 && _isCameraUse)
            {
                itemImage.Image.sprite = itemImage.CameraSprite;
                itemImage.Image.SetNativeSize();
                itemImage.SelectObject.SetActive(false);
                return;
            }

            itemImage.Image.sprite = _customImageSprites[_isCameraUse ? index-1 : index];
            itemImage.Image.SetNativeSize();
            itemImage.SelectObject.SetActive(_selectIndex == index);
        }
    }
}
