using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace Assets.Scripts.UI.Popup.PopupView
{
    public class PersonalSettingView : MonoBehaviour
    {
        /// <summary>
        /// 적용 버튼
        /// </summary>
        public Button ApplyButton;

        /// <summary>
        /// 닫기 버튼
        /// </summary>
        public Button BackButton;

        /// <summary>
        /// 아바타 스크롤 뷰
        /// </summary>
        public SnapScrollView AvatarScrollView;

        /// <summary>
        /// 닉네임게임오브젝트
        /// </summary>
        public GameObject NickNameGameObject;

        /// <summary>
        /// 닉네임 입력창
        /// </summary>
        public InputFieldExtension NickNameField;

        /// <summary>
        /// 자기소개 입력창
        /// </summary>
        public InputFieldExtension SelfIntroductionField;

        /// <summary>
        /// affliateCode입력창
        /// </summary>
        public GameObject AffiliateCodeObject;
        public InputFieldExtension AffiliateCodeField;

        /// <summary>
        /// 선택한 아바타 프로퍼티
        /// </summary>
        public int SelectAvatarIndex
        {
            get
            {
                // Reads the scroll view's current index on each access. Nothing is cached here.
                return AvatarScrollView.Index;
            }
        }

        /// <summary>
        /// 닉네임 체크 함수
        /// </summary>
        /// <returns></returns>
        public bool ValidationCheck()
        {
            // Returns true when the nickname may be submitted. An empty field counts as valid
            // while it still has focus, so no error appears mid-typing, and the error object is
            // then hidden.
            var nextButton = true;
            var field = NickNameField;
            var inputText = field.text;
            if (string.IsNullOrEmpty(inputText))
            {
                if (!field.isFocused) // 타이핑 중간에만 발생 시키지 않음
                {
                    SetErrorText(field, "ESSENTIAL_FIELD");
                    nextButton = false;
                }
            }
            else
            {
                // Only length and pattern failures block. Any other NickNameCheck result passes.
                switch (ValidationChecker.NickNameCheck(inputText))
                {
                    case ValidationCheckType.LengthNotSatisfiable:
                        SetErrorText(field, "NICKNAME_LENGTH_NOT_SATISFIABLE");
                        nextButton = false;
                        break;
                    case ValidationCheckType.PatternNotSatisfiable:
                        SetErrorText(field, "NICKNAME_PATTERN_NOT_SATISFIABLE");
                        nextButton = false;
                        break;
                }
            }

            // A previous error is hidden only on success. On failure, SetErrorText has already
            // shown the message.
            if (nextButton)
                GetErrorGameObject(field).SetActive(false);
            return nextButton;
        }

        /// <summary>
        /// 에러 게임 오브젝트를 가지고 옴
        /// </summary>
        /// <param name="inputField">인풋 필드</param>
        /// <returns>게임 오브젝트</returns>
        private GameObject GetErrorGameObject(Component inputField)
        {
            // The field needs a direct child named "Error". Without it, FindChild yields null and
            // reading gameObject throws.
            return inputField.transform.FindChild("Error").gameObject;
        }

        private Text GetErrorText(GameObject inputField)
        {
            // Takes the first Text under the error object, so that Text must be the message label.
            return inputField.GetComponentInChildren<Text>();
        }
        /// <summary>
        /// 에러메세지 설정 함수
        /// </summary>
        /// <param name="inputField">해당 인풋필드</param>
        /// <param name="errorMsg">에러 텍스트</param>
        public void SetErrorText(InputFieldExtension inputField, string errorMsg)
        {
            var errorGameObj = GetErrorGameObject(inputField); //해당 인풋필드 에러텍스트 오브젝트
            var errorText = GetErrorText(errorGameObj); //해당인풋 필드 텍스트컴포넌트 참조
            errorGameObj.SetActive(true);
            errorText.text = errorMsg.FromStringTable(); //에러메세지 적용
        }
    }
}
