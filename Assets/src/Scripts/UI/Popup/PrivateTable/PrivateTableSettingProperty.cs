/*
 * Adds the two properties whose setters change the popup's visible controls before storing the
 * value. LevelType switches the blind and seat rows. ViewType switches the create/close label, the
 * apply-settings object, and the title and close-and-create visibility between the create and
 * modify screens. Getters only return the backing fields.
 */
using System;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI.Popup.PopupView;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Text = UnityEngine.UI.Text;
using Toggle = UnityEngine.UI.Toggle;

namespace Assets.Scripts.UI.Popup.PrivateTable
{
    public partial class PrivateTableSetting : MonoBehaviour
    {
        /// <summary>
        /// 테이블 타입 프로퍼티
        /// </summary>
        public PrivateTableSettingLevelType LevelType
        {
            get { return _levelType; }
            set
            {
                // Only Normal shows BlindLow; every other level shows BlindHigh and Seats.
                // SetLayout repeats this choice when it reshows the rows.
                var isNormal = value.Equals(PrivateTableSettingLevelType.Normal);
                BlindLow.SetActive(isNormal);
                BlindHigh.SetActive(!isNormal);
                Seats.SetActive(!isNormal);
                _levelType = value;
            }
        }

        /// <summary>
        /// 방생성 화면인지 방설정화면인지를 보여줄 타입 프로퍼티
        /// </summary>
        public PrivateTableSettingViewType ViewType
        {
            get { return _viewType; }
            set
            {
                if (value.Equals(PrivateTableSettingViewType.MotifySetting))
                {
                    CameraButton.interactable = true; //방설정에서는 사진 변경 가능
                    SettingButtonObject.SetActive(true);
                    PurchaseButtonText.text = "PrivateTableClose".FromStringTable();
                    // On the TwoaceM project version the title row and the close button stay
                    // hidden while editing; every other version shows them.
                    var notM = NonMonoInstance<ServiceProvider>.Instance.ProjectVersion.Equals(ProjectVersion.TwoaceM) ? false : true;
                    TitleObject.SetActive(notM);
                    CloseAndCreateButton.gameObject.SetActive(notM);
                }
                else
                {
                    CameraButton.interactable = true;
                    SettingButtonObject.SetActive(false);
                    PurchaseButtonText.text = "PrivateTableCreate".FromStringTable();
                    TitleObject.SetActive(true);
                    CloseAndCreateButton.gameObject.SetActive(true);
                }
                _viewType = value;
            }
        }
    }
}
