/*
 * Shows the player's nickname and avatar in the asset bar: Awake clears the labels and caches the
 * hero model, and Start subscribes so that every change to the account view model redraws the name
 * and avatar.
 */
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.AssetBar
{
    public class AssetBarUserInfo : MonoBehaviour
    {
        public Text NameText;
        public Text LvText;
        public Image AvatarImage;
        public Button Button;

        private HeroModel _heroModel;

        private void Awake()
        {
            LvText.text = NameText.text = string.Empty;
            _heroModel = ManageObjectFacade.HeroModel;
        }

        private void Start()
        {
            _heroModel.AccountViewModel
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(AccountUpdated)
                .AddTo(gameObject);
        }

        private void AccountUpdated(AccountViewModel model)
        {
            // A null nickname shows as empty, and the avatar sprite is looked up by id in the
            // sprite pool.
            NameText.text = model.NickName??string.Empty;
            AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(model.AvatarId);
        }
    }
}
