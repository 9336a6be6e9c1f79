namespace Assets.Scripts.UI.Popup
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using UniRx;
    using Assets.Scripts.Common;
    using Assets.Scripts.GameDataModels;
    using Assets.Scripts.ManageObject;
    using Assets.Scripts.PrefabsSource;
    using Assets.Scripts.Services;
    using Assets.Scripts.UI.Item;
    using Assets.Scripts.UI.Popup.PopupView;
    using Assets.Scripts.Util;
    using Norsatix.Services.Protocol.Account;
    using Norsatix.Services.Protocol.GameTable;
    using Weltador.Common;
    using UnityEngine;
    using UnityEngine.UI;
    using Avatar = Assets.Scripts.GameDataModels.Avatar;

    public class UIPopupPersonalSetting : PopupSub
    {
        private readonly ReactiveProperty<bool> _showLoading = new ReactiveProperty<bool>();
        private PopupView.PersonalSettingView _personalSettingView;

        private List<Avatar> _avatarList;

        [SerializeField]
        private Image _hideCheckBackground;

        private SettingType _settingType;
        private Action _onNickNameSet;

        public override void Initialize()
        {
            base.Initialize();

            SetHideCheckTransform(_hideCheckBackground.transform);
            _personalSettingView = GetComponentInChildren<PersonalSettingView>();
            _personalSettingView.AvatarScrollView.UpdateItem = UpdateItem;

            _personalSettingView.ApplyButton.onClick.AsObservable().Subscribe(_ =>
            {
                ShowLoading();
                ValidationCheckAndSend();
            }).AddTo(gameObject);

            _personalSettingView.BackButton.onClick.AsObservable().Subscribe(_ => 
            {
                Hide();
            }).AddTo(gameObject);

            _personalSettingView.NickNameField.OnDone.AsObservable().Subscribe().AddTo(gameObject);
            _personalSettingView.NickNameField.SetValidateInput(OnValidateInput);

            MessageBroker.Default.Receive<SetNickNameResponse>().Subscribe(response =>
            {
                HideLoading();
                if (response.Result == ResultCode.Success)
                {
                    // A new account's lobby starts once its nickname is set (the lobby passes its start in Show).
                    ManageObjectFacade.HeroModel.SetNickName(_personalSettingView.NickNameField.text);
                    ForceHide();
                    if (_onNickNameSet != null) _onNickNameSet();
                }
            }).AddTo(gameObject);

            MessageBroker.Default.Receive<UploadPlayerImageResponse>().Subscribe(response =>
            {
                HideLoading();
            }).AddTo(gameObject);

            MessageBroker.Default.Receive<GetAvailableAvatarListResponse>().Subscribe(response =>
            {
                SetAvatarList();
                HideLoading();
            }).AddTo(gameObject);

            _showLoading.ObserveEveryValueChanged(v => v.Value).Subscribe(isOn =>
            {
                if (isOn)
                {
                    SystemLoading.Show<UIPopupPersonalSetting>(SystemLoading.LoadingSize.Small, this);
                }
                else
                {
#if !UNITY_EDITOR
                    SystemLoading.Hide<UIPopupPersonalSetting>(this);
#endif
                }
            }).AddTo(gameObject);

            _personalSettingView.AffiliateCodeField.OnValueChanged.AsObservable().Subscribe(code =>
            {
                code = code.Trim();
                if (code.Equals(string.Empty))
                {
                    code = ManageObjectFacade.ClientConfigModel.DefaultAffiliateCode;
                }
            }).AddTo(gameObject);
        }

        private char OnValidateInput(string text, int textIndex, char addedChar)
        {
            return ValidationChecker.NickNameRegex.Match(addedChar.ToString()).Success ? addedChar : '\0';
        }

        private void ValidationCheckAndSend()
        {
            int avatarId = _avatarList[_personalSettingView.SelectAvatarIndex].Id;

            if (_settingType == SettingType.Normal)
            {
                SocketClientProtocolSender.Instance.UpdatePlayerImage(avatarId, _personalSettingView.SelfIntroductionField.text);
                Hide();
            }
            else
            {
                if (_personalSettingView.ValidationCheck())
                {
                    if (!BadWordTableHelper.CheckBadWord(_personalSettingView.NickNameField.text))
                    {
                        string affiliateCode = _personalSettingView.AffiliateCodeField.text.Trim();
                        if (affiliateCode.Equals(string.Empty))
                        {
                            affiliateCode = ManageObjectFacade.ClientConfigModel.DefaultAffiliateCode;
                        }
                        SocketClientProtocolSender.Instance.SetNickName(_personalSettingView.NickNameField.text, affiliateCode);
                        SocketClientProtocolSender.Instance.UpdatePlayerImage(avatarId, _personalSettingView.SelfIntroductionField.text);
                    }
                    else
                    {
                        SystemAlert.SetMessage("AlertLabel", "BadWordNickName", ButtonType.Ok).SetDialog(DialogType.Modal);
                        HideLoading();
                    }
                }
                else
                {
                    HideLoading();
                }
            }
        }

        private void GetAvailableAvatarList()
        {
            SocketClientProtocolSender.Instance.GetAvailableAvatarList();
        }

        private void ShowLoading()
        {
            _personalSettingView.ApplyButton.interactable = false;
            _showLoading.Value = true;
        }

        private void HideLoading()
        {
            _personalSettingView.ApplyButton.interactable = true;
            _showLoading.Value = false;
        }

        public override void Hide()
        {
            if (_settingType == SettingType.Inceptive)
            {
                return;
            }
            base.Hide();
        }

        private void ForceHide()
        {
            base.Hide();
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            if (data == null || data.Length < 1)
            {
                return;
            }
            _settingType = data[0].GetType() == typeof (SettingType) ? (SettingType) data[0] : SettingType.Normal;
            _onNickNameSet = data.Length > 1 ? data[1] as Action : null;
            if (_settingType.Equals(SettingType.Inceptive))
            {
                _personalSettingView.NickNameField.text = string.Empty;
                _personalSettingView.SetErrorText(_personalSettingView.NickNameField,
                    "NICKNAME_LENGTH_NOT_SATISFIABLE");
                _personalSettingView.NickNameGameObject.SetActive(true);
                _personalSettingView.BackButton.gameObject.SetActive(false);
                _hideCheckBackground.raycastTarget = false;
            }
            else
            {
                _personalSettingView.NickNameGameObject.SetActive(false);
                _personalSettingView.BackButton.gameObject.SetActive(true);
                _hideCheckBackground.raycastTarget = true;
            }
            if (_settingType.Equals(SettingType.Inceptive) && ManageObjectFacade.ClientConfigModel.EnableAffiliateCode &&
                !NonMonoInstance<ServiceProvider>.Instance.LoginPlatform.Equals(LoginPlatform.Normal))
            {
                _personalSettingView.AffiliateCodeObject.SetActive(true);
            }
            else
            {
                _personalSettingView.AffiliateCodeObject.SetActive(false);
            }
            _personalSettingView.SelfIntroductionField.text =
                ManageObjectFacade.HeroModel.AccountViewModel.Value.SelfIntroduction ?? string.Empty;
            GetAvailableAvatarList();
            HideLoading();
        }

        private void SetAvatarList()
        {
            _avatarList =
                ManageObjectFacade.ClientConfigModel.Avatars.Where(
                    avatar =>
                        (avatar.Id < 1000 ||
                         ManageObjectFacade.TimeZoneService.GetTimeSpanByBetweenTime(avatar.ExpiredAt) >
                         TimeSpan.Zero)).ToList();
            _personalSettingView.AvatarScrollView.SetCount(_avatarList.Count);
            int selectIndex =
                _avatarList.FindIndex(
                    avatar => avatar.Id.Equals(ManageObjectFacade.HeroModel.AccountViewModel.Value.AvatarId));
            _personalSettingView.AvatarScrollView.Index = selectIndex < 0 ? 0 : selectIndex;
        }

        public void UpdateItem(int index, GameObject go)
        {
            UIItemPersonalSettingAvatar uiItemPersonalSettingAvatar = go.GetComponent<UIItemPersonalSettingAvatar>();
            Avatar avatar = _avatarList[index];

            uiItemPersonalSettingAvatar.AvatarImage.sprite =
                ManageObjectFacade.SpritePool.GetAvatarSpriteById(avatar.Id);
            uiItemPersonalSettingAvatar.ExpireFieldGameObject.SetActive(false);

            AccountViewModel accountViewModel = ManageObjectFacade.HeroModel.AccountViewModel.Value;
            if (accountViewModel.AvatarId.Equals(avatar.Id))
            {
                uiItemPersonalSettingAvatar.CheckImage.SetActive(true);
            }
            else
            {
                uiItemPersonalSettingAvatar.CheckImage.SetActive(false);
            }
            if (avatar.Id > 1000)
            {
                TimeSpan remainingTimeSpan =
                        ManageObjectFacade.TimeZoneService.GetTimeSpanByBetweenTime(avatar.ExpiredAt);
                uiItemPersonalSettingAvatar.ExpireFieldGameObject.SetActive(true);
                uiItemPersonalSettingAvatar.ExpireText.text =
                    StringTableHelper.FromStringTable("AfterItemExpire", remainingTimeSpan.Days + 1);
            }
            else
            {
                uiItemPersonalSettingAvatar.ExpireFieldGameObject.SetActive(false);
            }
        }

        public enum SettingType
        {
            Inceptive,
            Normal
        }
    }
}
