using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI;
using Tests.Support;
using Xunit;
using Assets.Scripts.UI.Popup.Option;
using Object = UnityEngine.Object;

namespace Tests.Options
{
    [Collection("client")]
    public class OptionJobTests
    {
        readonly ClientFixture _f;
        public OptionJobTests(ClientFixture f) { _f = f; }

        [Fact]
        public void OptionsChosenInTheLobbyPopupAreKeptForTheNextStart()
        {
            var timeZone = ManageObjectFacade.LastSettingInfoModel.GameOption.TimeZone;
            var offset = ManageObjectFacade.TimeZoneService.Offset;
            _f.Do("click OptionButton");
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.Option), 2));
            var deck = ManageObjectFacade.LastSettingInfoModel.GameOption.ColorDeckOn;
            _f.RunUntil(() => false, 0.2f);
            _f.Do("click OptionColorDeckOn");
            _f.Do("select TimeZone 3");
            var languages = Object.FindObjectOfType<OptionViewPc>().LanguageDropdown;
            int language = languages.value, other = (language + 1) % languages.options.Count;
            var country = ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode;
            _f.Do("select LanguageDropdown " + other);
            Assert.True(_f.RunUntil(() => ManageObjectFacade.SpritePool.Is4ColorDeck.Value != deck, 2));

            var restarted = new LastSettingInfoModel();
            restarted.Initialize();
            var kept = restarted.GameOption;
            Assert.Equal(!deck, kept.ColorDeckOn);
            Assert.Equal(3, kept.TimeZone);
            Assert.NotEqual(country, kept.CountryCode);
            _f.Do("select LanguageDropdown " + language);
            Assert.Equal(country, ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode);
            _f.Do("click ButtonClose");
            Assert.False(_f.IsOpen(PopupStyle.Option));
            ManageObjectFacade.LastSettingInfoModel.GameOption.ColorDeckOn = deck;
            ManageObjectFacade.LastSettingInfoModel.GameOption.TimeZone = timeZone;
            ManageObjectFacade.TimeZoneService.SetTimeZoneOffset(ManageObjectFacade.TimeZoneService.GetTimeZoneIndex(offset));
        }
    }
}
