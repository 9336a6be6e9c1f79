/*
 * Shows an explanatory popup for one table feature. Initialize finds the child
 * TableFeatureDescView and wires its close button to Hide. Show reads a FeatureTypes value from
 * data[0] and fills the view's image, title and description for that feature. Each case sets a
 * sprite, resizes the image to it, then reads the title and description text from the string table
 * by key. Initialize must run before Show, because Show writes through the view found there.
 */
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup.TableFeature;
using Assets.Scripts.Util;
using Assets.TableData;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupTableFeatureDesc : PopupSub
    {
        public Transform _hideCheckTransform;

        private TableFeatureDescView _tableFeatureDescView;

        public override void Initialize()
        {
            base.Initialize();
            this.SetHideCheckTransform(this._hideCheckTransform);
            // The view is looked up once here and cached. Show dereferences it without a check, so
            // calling Show before Initialize would fail.
            this._tableFeatureDescView = GetComponentInChildren<TableFeatureDescView>();

            this._tableFeatureDescView.CloseButton.onClick
                .AsObservable()
                .Subscribe(_ =>
                {
                    this.Hide();
                })
                .AddTo(gameObject);
            
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            
            // A null first argument closes the popup straight after base.Show has opened it.
            if (data[0] == null)
            {
                this.Hide();
                return;
            }

            // A value that matches no case leaves the view showing the image and text from the
            // previous Show.
            switch((FeatureTypes) data[0])
            {
                case FeatureTypes.Straddle:
                    this._tableFeatureDescView.FeatureImage.sprite = this._tableFeatureDescView.StraddleSprite;
                    // SetNativeSize resizes the Image to the pixel size of the sprite just
                    // assigned, so features whose sprites differ in size each display at their own
                    // size.
                    this._tableFeatureDescView.FeatureImage.SetNativeSize();
                    this._tableFeatureDescView.FeatureTitleText.text = StringTableHelper.FromStringTable("StraddleTitle");
                    this._tableFeatureDescView.FeatureDescText.text = StringTableHelper.FromStringTable("StraddleDesc");
                    break;
                case FeatureTypes.Sitout:
                    this._tableFeatureDescView.FeatureImage.sprite = this._tableFeatureDescView.SitoutSprite;
                    this._tableFeatureDescView.FeatureImage.SetNativeSize();
                    this._tableFeatureDescView.FeatureTitleText.text = StringTableHelper.FromStringTable("SitOutTitle");
                    this._tableFeatureDescView.FeatureDescText.text = StringTableHelper.FromStringTable("SitOutDesc");
                    break;
                // Both add-on variants use the same sprite and title key. They differ only in the
                // description key: AddOnToggleDesc here, AddOnDesc below.
                case FeatureTypes.AddOnToggle:
                    this._tableFeatureDescView.FeatureImage.sprite = this._tableFeatureDescView.AddOnSprite;
                    this._tableFeatureDescView.FeatureImage.SetNativeSize();
                    this._tableFeatureDescView.FeatureTitleText.text = StringTableHelper.FromStringTable("AddOnTitle");
                    this._tableFeatureDescView.FeatureDescText.text = StringTableHelper.FromStringTable("AddOnToggleDesc");
                    break;
                case FeatureTypes.AddOnButton:
                    this._tableFeatureDescView.FeatureImage.sprite = this._tableFeatureDescView.AddOnSprite;
                    this._tableFeatureDescView.FeatureImage.SetNativeSize();
                    this._tableFeatureDescView.FeatureTitleText.text = StringTableHelper.FromStringTable("AddOnTitle");
                    this._tableFeatureDescView.FeatureDescText.text = StringTableHelper.FromStringTable("AddOnDesc");
                  break;
                case FeatureTypes.Rebuy:
                    this._tableFeatureDescView.FeatureImage.sprite = this._tableFeatureDescView.RebuySprite;
                    this._tableFeatureDescView.FeatureImage.SetNativeSize();
                    this._tableFeatureDescView.FeatureTitleText.text = StringTableHelper.FromStringTable("RebuyTitle");
                    this._tableFeatureDescView.FeatureDescText.text = StringTableHelper.FromStringTable("RebuyDesc");
                    break;
            }
        }
    }
}
