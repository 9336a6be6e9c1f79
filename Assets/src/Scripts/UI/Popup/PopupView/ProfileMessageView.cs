using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;

namespace Assets.Scripts.UI.Popup.PopupView
{
    public class ProfileMessageView : MonoBehaviour
    {
        /// <summary>
        /// 닫기 버튼
        /// </summary>
        public Button CloseButton;

        /// <summary>
        /// 적용 버튼
        /// </summary>
        public Button ApplyButton;

        /// <summary>
        /// 자기소개 입력창
        /// </summary>
        public InputFieldExtension SelfIntroductionField;

        /// <summary>
        /// 자기소개 체크 함수
        /// </summary>
        /// <returns></returns>
        public bool ValidationCheck()
        {
            // Never rejects the text. It only strips line breaks and always returns true.
            var nextButton = true;

            var field = SelfIntroductionField;
            var inputText = field.text;

            Regex whiteSpace = new Regex("\\s");
            // \s also matches spaces and tabs, so any whitespace starts the replace, but only
            // Environment.NewLine is removed. That string is platform dependent.
            if (whiteSpace.Match(inputText).Success)
            {
                SelfIntroductionField.text = Regex.Replace(inputText, System.Environment.NewLine, "");
            }

            return nextButton;
        }

        /// <summary>
        /// 에러 게임 오브젝트를 가지고 옴
        /// </summary>
        /// <param name="inputField">인풋 필드</param>
        /// <returns>게임 오브젝트</returns>
        private GameObject GetErrorGameObject(Component inputField)
        {
            // The field needs a direct child named "Error".
            return inputField.transform.FindChild("Error").gameObject;
        }

        private Text GetErrorText(GameObject inputField)
        {
            return inputField.GetComponentInChildren<Text>();
        }
        /// <summary>
        /// 에러메세지 설정 함수
        /// </summary>
        /// <param name="inputField">해당 인풋필드</param>
        /// <param name="errorMsg">에러 텍스트</param>
        public void SetErrorText(InputFieldEx inputField, string errorMsg)
        {
            var errorGameObj = GetErrorGameObject(inputField); //해당 인풋필드 에러텍스트 오브젝트
            var errorText = GetErrorText(errorGameObj); //해당인풋 필드 텍스트컴포넌트 참조
            errorGameObj.SetActive(true);
            errorText.text = errorMsg.FromStringTable(); //에러메세지 적용
        }
    }
}
