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
    using Assets.Scripts.Util;
    using Assets.Scripts.Util.Display;
    using Norsatix.Services.Protocol.Account;
    using Norsatix.Services.Protocol.GameTable;
    using Weltador.Common;
    using UnityEngine;
    using UnityEngine.UI;
    using Avatar = Assets.Scripts.GameDataModels.Avatar;

    public class UIPopupPersonalSettingPc : PopupSub
    {
        private readonly ReactiveProperty<bool> _showLoading = new ReactiveProperty<bool>();
        private readonly ReactiveProperty<int> _selectAvatarId = new ReactiveProperty<int>(1);
        private const int RowCount = 4;

        public UIItemPersonalSettingAvatarPc ChoiceAvatar;
        public Button ApplyButton;
        public Button CloseButton;
        public ReuseComponent AvatarScrollView;
        public GameObject NickNameGameObject;
        public InputField NickNameField;
        public InputFieldExtension AffiliateCodeField;

        [SerializeField]
        private Image _hideCheckBackground;

        private List<Avatar> _avatarList;

        private UIPopupPersonalSetting.SettingType _settingType;
        private Action _onNickNameSet;

        public override void Initialize()
        {
            base.Initialize();

            SetHideCheckTransform(_hideCheckBackground.transform);

            ApplyButton.OnClickAsObservable().Subscribe(_ =>
            {
                ShowLoading();
                ValidationCheckAndSend();
            }).AddTo(gameObject);

            CloseButton.OnClickAsObservable().Subscribe(_ => 
            {
                Hide();
            }).AddTo(gameObject);
            
            _selectAvatarId.ObserveEveryValueChanged(v => v.Value).Subscribe(id =>
            {
                if (_avatarList != null)
                {
                    int index = _avatarList.FindIndex(avatar => avatar.Id.Equals(id));
                    SetChoiceAvatar(index);
                }
            }).AddTo(gameObject);

            AvatarScrollView.UpdateItem = UpdateItem;

            MessageBroker.Default.Receive<SetNickNameResponse>().Subscribe(response =>
            {
                HideLoading();
                if (response.Result == ResultCode.Success)
                {
                    ManageObjectFacade.HeroModel.SetNickName(NickNameField.text);
                    ForceHide();
                    if (_onNickNameSet != null) _onNickNameSet();
                }
            }).AddTo(gameObject);

            MessageBroker.Default.Receive<UploadPlayerImageResponse>().Subscribe(response =>
            {
                HideLoading();
            }).AddTo(gameObject);

            _showLoading.ObserveEveryValueChanged(v => v.Value).Subscribe(isOn =>
            {
                if (isOn)
                {
                    SystemLoading.Show<UIPopupPersonalSettingPc>(SystemLoading.LoadingSize.Small, this);
                }
                else
                {
#if !UNITY_EDITOR
                    SystemLoading.Hide<UIPopupPersonalSettingPc>(this);
#endif
                }
            }).AddTo(gameObject);

            AvatarScrollView.IsCreated.ObserveEveryValueChanged(v => v.Value).Where(x => x).Take(1).Subscribe(notUsed =>
            {
                for (int i = 0; i < AvatarScrollView.AutoCreateCount; i++)
                {
                    UIItemPersonalSettingAvatarList uiItemPersonalSettingAvatarList =
                        AvatarScrollView.GetContext<UIItemPersonalSettingAvatarList>(i);

                    for (int j = 0, count = uiItemPersonalSettingAvatarList.AvatarItemList.Count; j < count; j++)
                    {
                        UIItemPersonalSettingAvatarPc uiItemPersonalSettingAvatar = uiItemPersonalSettingAvatarList.AvatarItemList[j];
                        uiItemPersonalSettingAvatar.ToggleButton.OnValueChangedAsObservable().Subscribe(isOn =>
                        {
                            if (isOn)
                            {
                                _selectAvatarId.Value = uiItemPersonalSettingAvatar.AvatarId;
                            }
                        }).AddTo(gameObject);
                    }
                }
            }).AddTo(gameObject);

            NickNameField.onValidateInput += OnValidateInput;

            AffiliateCodeField.OnValueChanged.AsObservable().Subscribe(code =>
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

        public override void Hide()
        {
            if (_settingType == UIPopupPersonalSetting.SettingType.Inceptive)
            {
                return;
            }
            base.Hide();
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            if (data == null || data.Length < 1)
            {
                return;
            }
            _settingType = data[0].GetType() == typeof (UIPopupPersonalSetting.SettingType) ? (UIPopupPersonalSetting.SettingType) data[0] : UIPopupPersonalSetting.SettingType.Normal;
            _onNickNameSet = data.Length > 1 ? data[1] as Action : null;
            if (_settingType.Equals(UIPopupPersonalSetting.SettingType.Inceptive))
            {
                NickNameField.text = string.Empty;
                SetErrorText(NickNameField, "NICKNAME_LENGTH_NOT_SATISFIABLE");
                NickNameGameObject.SetActive(true);
                CloseButton.gameObject.SetActive(false);
                _hideCheckBackground.raycastTarget = false;
                IsImportant = true;
            }
            else
            {
                NickNameGameObject.SetActive(false);
                CloseButton.gameObject.SetActive(true);
                _hideCheckBackground.raycastTarget = true;
                IsImportant = false;
            }
            if (_settingType.Equals(UIPopupPersonalSetting.SettingType.Inceptive) && ManageObjectFacade.ClientConfigModel.EnableAffiliateCode &&
                !NonMonoInstance<ServiceProvider>.Instance.LoginPlatform.Equals(LoginPlatform.Normal))
            {
                AffiliateCodeField.gameObject.SetActive(true);
            }
            else
            {
                AffiliateCodeField.gameObject.SetActive(false);
            }
            _avatarList =
                ManageObjectFacade.ClientConfigModel.Avatars.ToList().Where(avatar => avatar.Type.Equals(AvatarType.DEFAULT)).ToList();
            AvatarScrollView.SetCount(
                (int) Math.Ceiling((_avatarList.Count / (float) RowCount)));
            int index =
                _avatarList.FindIndex(
                    avatar => avatar.Id.Equals(ManageObjectFacade.HeroModel.AccountViewModel.Value.AvatarId));
            SetChoiceAvatar(index);
            AvatarScrollView.ResetPosition();
            HideLoading();
        }

        public void SetErrorText(InputField inputField, string errorMsg)
        {
            GameObject errorGameObject = GetErrorGameObject(inputField);
            errorGameObject.SetActive(true);
            Text errorText = GetErrorText(errorGameObject);
            errorText.text = StringTableHelper.FromStringTable(errorMsg);
        }

        private void ForceHide()
        {
            HideLoading();
            base.Hide();
        }

        public void UpdateItem(int index, GameObject go)
        {
            UIItemPersonalSettingAvatarList uiItemPersonalSettingAvatarList = go.GetComponent<UIItemPersonalSettingAvatarList>();
            var startIndex = index * RowCount;

            for (int i = 0; i < uiItemPersonalSettingAvatarList.AvatarItemList.Count; i++)
            {
                UIItemPersonalSettingAvatarPc uiItemPersonalSettingAvatar =
                    uiItemPersonalSettingAvatarList.AvatarItemList[i];

                if (startIndex + i >= _avatarList.Count)
                {
                    uiItemPersonalSettingAvatar.gameObject.SetActive(false);
                    continue;
                }

                uiItemPersonalSettingAvatar.gameObject.SetActive(true);

                Avatar avatar = _avatarList[startIndex + i];

                uiItemPersonalSettingAvatar.AvatarImage.sprite =
                    ManageObjectFacade.SpritePool.GetAvatarSpriteById(avatar.Id);
                uiItemPersonalSettingAvatar.AvatarId = avatar.Id;

                bool isSelectedAvatar = avatar.Id.Equals(ManageObjectFacade.HeroModel.AccountViewModel.Value.AvatarId);

                uiItemPersonalSettingAvatar.CheckImage.SetActive(isSelectedAvatar);
                if (isSelectedAvatar)
                {
                    uiItemPersonalSettingAvatar.ToggleButton.isOn = true;
                }
                uiItemPersonalSettingAvatar.ExpireFieldGameObject.SetActive(false);
            }
        }

        private GameObject GetErrorGameObject(Component inputField)
        {
            return inputField.transform.FindChild("Error").gameObject;
        }

        private Text GetErrorText(GameObject inputField)
        {
            return inputField.GetComponentInChildren<Text>();
        }

        private bool ValidationCheck()
        {
            ValidationCheckType validationCheckType = ValidationCheckType.Success;
            string nickName = NickNameField.text;

            if (string.IsNullOrEmpty(nickName))
            {
                if (!NickNameField.isFocused)
                {
                    validationCheckType = ValidationCheckType.IsNullOrEmpty;
                }
            }
            else
            {
                validationCheckType = ValidationChecker.NickNameCheck(nickName);
                switch (validationCheckType)
                {
                    case ValidationCheckType.LengthNotSatisfiable:
                        SetErrorText(NickNameField, "NICKNAME_LENGTH_NOT_SATISFIABLE");
                        break;
                    case ValidationCheckType.PatternNotSatisfiable:
                        SetErrorText(NickNameField, "NICKNAME_PATTERN_NOT_SATISFIABLE");
                        break;
                }
            }
            if (validationCheckType != ValidationCheckType.Success)
            {
                return false;
            }
            GetErrorGameObject(NickNameField).SetActive(false);
            return true;
        }

        private void ValidationCheckAndSend()
        {
            int avatarId =
                Mathf.Clamp(_selectAvatarId.Value, _avatarList.First().Id, _avatarList.Last().Id);

            if (_settingType == UIPopupPersonalSetting.SettingType.Normal)
            {
                SocketClientProtocolSender.Instance.UpdatePlayerImage(avatarId,
                    ManageObjectFacade.HeroModel.AccountViewModel.Value.SelfIntroduction);
                Hide();
            }
            else
            {
                if (ValidationCheck())
                {
                    if (!BadWordTableHelper.CheckBadWord(NickNameField.text))
                    {
                        string affiliateCode = AffiliateCodeField.text.Trim();
                        if (affiliateCode.Equals(string.Empty))
                        {
                            affiliateCode = ManageObjectFacade.ClientConfigModel.DefaultAffiliateCode;
                        }
                        SocketClientProtocolSender.Instance.SetNickName(NickNameField.text, affiliateCode);
                        SocketClientProtocolSender.Instance.UpdatePlayerImage(_selectAvatarId.Value,
                            ManageObjectFacade.HeroModel.AccountViewModel.Value.SelfIntroduction);
                        Hide();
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

        private void ShowLoading()
        {
            ApplyButton.interactable = false;
            _showLoading.Value = true;
        }

        private void HideLoading()
        {
            ApplyButton.interactable = true;
            _showLoading.Value = false;
        }

        private void SetChoiceAvatar(int index)
        {
            if (index < 0)
            {
                return;
            }
            
            Avatar avatar = _avatarList[index];

            ChoiceAvatar.AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(avatar.Id);
            ChoiceAvatar.ExpireFieldGameObject.SetActive(false);
        }
    }
}
