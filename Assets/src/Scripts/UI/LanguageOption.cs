/*
 * Fills a dropdown with language names for the configured country codes, selects the saved one,
 * and on change writes the chosen code to the game option and reloads the flag sprite. A dropdown
 * index and a CountryCodes index point to the same language, so the order of CountryCodeSet
 * decides the order of the options.
 */
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Lets the user pick the language among the config's countries (ClientConfigModel.CountryCodeSet);
    /// the choice goes to the saved game option, which switches the string table.
    /// </summary>
    public class LanguageOption : MonoBehaviour
    {
        private const string FlagPathFormat = "UI/Flag/Flag{0}";

        /// <summary>
        /// Shows the flag of the chosen language.
        /// </summary>
        public Image FlagImage;

        /// <summary>
        /// Indexed by the CountryCode's integer value, so the entries must follow the enum's
        /// numbering; a code past the end of this array throws in SetLanguageList.
        /// </summary>
        private static readonly string[] LanguageNames = { "English", "한국어", "English", "简体中文", "繁體中文", "Tiếng Việt" };

        private static CountryCode[] CountryCodes
        {
            get
            {
                var countryCodes = ManageObjectFacade.ClientConfigModel == null ? null : ManageObjectFacade.ClientConfigModel.CountryCodeSet;
                // With no config or no set, only English is offered.
                return countryCodes ?? new[] { CountryCode.EN };
            }
        }

        public void InitLanguageFlagSet()
        {
            if (FlagImage != null)
                FlagImage.sprite = ResourcesLoadExtensions.Load<Sprite>(string.Format(FlagPathFormat, ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode));
        }

        public void SetLanguageList(Dropdown dropdown)
        {
            dropdown.ClearOptions();
            dropdown.AddOptions(CountryCodes.Select(countryCode => LanguageNames[(int)countryCode]).ToList());
            // IndexOf gives -1 when the saved code is not among those offered.
            dropdown.value = System.Array.IndexOf(CountryCodes, ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode);
        }

        public void BindingValueChanged(Dropdown dropdown)
        {
            // CountryCodes is read again on every change, and the range check keeps an index past
            // its end from throwing; AddTo ends the subscription with this GameObject, and each
            // call adds another one.
            dropdown.onValueChanged.AsObservable()
                .Where(index => index >= 0 && index < CountryCodes.Length)
                .Subscribe(index =>
                {
                    ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode = CountryCodes[index];
                    InitLanguageFlagSet();
                })
                .AddTo(gameObject);
        }
    }
}
