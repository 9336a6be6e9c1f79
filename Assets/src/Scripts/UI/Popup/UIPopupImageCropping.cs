using System;
using Assets.Scripts.UI.Popup.PopupView;
using SA.Common.Models;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.UI.Popup
{
    /// <summary>
    /// Crops a picked picture: the picture can be zoomed (pinch) and turned by quarter turns
    /// under the crop frame, and Apply hands the part inside the frame to the caller. Show takes
    /// the texture, the completion callback and, optionally, a cancel callback.
    /// </summary>
    public class UIPopupImageCropping : PopupSub
    {
        [SerializeField] private ImageCroppingView _imageCroppingView;

        private Texture2D _texture;
        private Action<Texture2D> _onComplete;
        private Action _onCancel;

        public override void Initialize()
        {
            base.Initialize();

            _imageCroppingView.BackButton.OnClickAsObservable().Subscribe(_ => Cancel()).AddTo(gameObject);
            _imageCroppingView.CancelButton.OnClickAsObservable().Subscribe(_ => Cancel()).AddTo(gameObject);
            _imageCroppingView.RotateButton.OnClickAsObservable().Subscribe(_ =>
            {
                var angles = _imageCroppingView.PinchZoomTransform.localEulerAngles;
                _imageCroppingView.PinchZoomTransform.localEulerAngles = new Vector3(angles.x, angles.y, (angles.z + 90f) % 360f);
            }).AddTo(gameObject);
            _imageCroppingView.ApplyButton.OnClickAsObservable().Subscribe(_ =>
            {
                var cropped = Crop();
                Hide();
                if (_onComplete != null) _onComplete(cropped);
            }).AddTo(gameObject);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            _texture = data.Length > 0 ? data[0] as Texture2D : null;
            _onComplete = data.Length > 1 ? data[1] as Action<Texture2D> : null;
            _onCancel = data.Length > 2 ? data[2] as Action : null;

            // Each picture starts unzoomed and unturned.
            _imageCroppingView.PinchZoomTransform.localScale = Vector3.one;
            _imageCroppingView.PinchZoomTransform.localEulerAngles = Vector3.zero;
            _imageCroppingView.PinchZoom.Image.sprite = _texture == null ? null : _texture.ToSprite();
        }

        private void Cancel()
        {
            Hide();
            if (_onCancel != null) _onCancel();
        }

        /// <summary>
        /// Samples the picture at every pixel of the crop frame through the frame's and the
        /// image's transforms, so zoom, turn and position are all taken into account. Parts of
        /// the frame outside the picture come out clear.
        /// </summary>
        private Texture2D Crop()
        {
            var cropRect = _imageCroppingView.CropArea.rect;
            var imageTransform = _imageCroppingView.PinchZoom.Image.rectTransform;
            var imageRect = imageTransform.rect;
            var width = Math.Max(1, (int)Math.Round(cropRect.width));
            var height = Math.Max(1, (int)Math.Round(cropRect.height));
            var pixels = new Color[width * height];

            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    var local = new Vector3(cropRect.x + (x + 0.5f) * cropRect.width / width, cropRect.y + (y + 0.5f) * cropRect.height / height, 0f);
                    var onImage = imageTransform.InverseTransformPoint(_imageCroppingView.CropArea.TransformPoint(local));
                    var u = (onImage.x - imageRect.x) / imageRect.width;
                    var v = (onImage.y - imageRect.y) / imageRect.height;
                    var inside = _texture != null && u >= 0f && u <= 1f && v >= 0f && v <= 1f;
                    pixels[y * width + x] = inside ? _texture.GetPixelBilinear(u, v) : Color.clear;
                }
            }

            var cropped = new Texture2D(width, height);
            cropped.SetPixels(pixels);
            cropped.Apply();
            return cropped;
        }
    }
}
