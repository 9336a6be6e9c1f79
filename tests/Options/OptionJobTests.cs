/*
 * Checks the game options: choices made in the lobby's option popup are saved and read back by a
 * fresh settings model, and a table's menu sets the time alarm and shows the loss limit. Both
 * tests save the values they change and put them back at the end, since the client and its saved
 * settings are shared with the rest of the "client" collection.
 */
using System.Linq;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.UI.Popup.GameTable;
using Assets.Scripts.UI.Popup.PopupView;
using Assets.Scripts.Util;
using Assets.TableData;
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
            // Saved so the end of the test can put the zone and offset back.
            var timeZone = ManageObjectFacade.LastSettingInfoModel.GameOption.TimeZone;
            var offset = ManageObjectFacade.TimeZoneService.Offset;
            // With no zone saved yet (a first start), the popup selects the device's offset.
            ManageObjectFacade.LastSettingInfoModel.GameOption.TimeZone = -1;
            _f.Do("click OptionButton");
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.Option), 2));
            // The popup's zone must be the index of the device's current UTC offset.
            Assert.Equal(ManageObjectFacade.TimeZoneService.GetTimeZoneIndex(System.TimeZoneInfo.Local.GetUtcOffset(System.DateTime.Now)), Object.FindObjectOfType<OptionViewPc>().TimeZone.value);
            var deck = ManageObjectFacade.LastSettingInfoModel.GameOption.ColorDeckOn;
            _f.RunUntil(() => false, 0.2f);
            _f.Do("click OptionColorDeckOn");
            _f.Do("select TimeZone 3");
            var languages = Object.FindObjectOfType<OptionViewPc>().LanguageDropdown;
            // Picks the next language, wrapping around: value 2 of 3 options gives 0.
            int language = languages.value, other = (language + 1) % languages.options.Count;
            var country = ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode;
            _f.Do("select LanguageDropdown " + other);
            // The sprite pool following the toggle shows the deck change was applied.
            Assert.True(_f.RunUntil(() => ManageObjectFacade.SpritePool.Is4ColorDeck.Value != deck, 2));

            // A new model initialized from the saved settings reads what a restart would.
            var restarted = new LastSettingInfoModel();
            restarted.Initialize();
            var kept = restarted.GameOption;
            Assert.Equal(!deck, kept.ColorDeckOn);
            Assert.Equal(3, kept.TimeZone);
            // The country code changes with the language.
            Assert.NotEqual(country, kept.CountryCode);
            _f.Do("select LanguageDropdown " + language);
            // Picking the first language again brings its country code back.
            Assert.Equal(country, ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode);
            _f.Do("click ButtonClose");
            Assert.False(_f.IsOpen(PopupStyle.Option));
            ManageObjectFacade.LastSettingInfoModel.GameOption.ColorDeckOn = deck;
            ManageObjectFacade.LastSettingInfoModel.GameOption.TimeZone = timeZone;
            // The offset is mapped back to its zone index and set, putting the device offset in
            // use again.
            ManageObjectFacade.TimeZoneService.SetTimeZoneOffset(ManageObjectFacade.TimeZoneService.GetTimeZoneIndex(offset));
        }
    

        [Fact]
        public void TimeAlarmAndLossLimitsFromATable()
        {
            _f.Join("Kyoto", 1);
            _f.Do("click CancelButton");
            var table = ManageObjectFacade.MultiTableManager.OpenedTableList.Single();
            // Menu choices are published as events on this broker, as the table menu does.
            var menu = table.GetComponentInChildren<GameTableMenuViewPC>().MessageBroker;

            // The alarm: 30, then 60, then none, each chosen in the popup and kept on the table.
            foreach (var choice in new[] { "Alrimi30Min", "Alrimi1Hour", "AlrimiNoUse" })
            {
                menu.Publish(new GameTableMenuEvent(MenuType.TimeAlrimi));
                Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.TimeAlrimi), 2));
                _f.Do("toggle " + choice);
                _f.Do("click View/OkButton");
                Assert.False(_f.IsOpen(PopupStyle.TimeAlrimi));
                // 30 and 60 minutes for the first two choices, 0 for no alarm.
                Assert.Equal(choice == "Alrimi30Min" ? 30 : choice == "Alrimi1Hour" ? 60 : 0, table.TableViewModel.AlrimiTimeInterval.Value);
            }

            // The loss limit: the table's reply gives the day's limit and result, the rest is their sum.
            var limit = ManageObjectFacade.HeroModel.MaxDailyLoss.Value;
            menu.Publish(new GameTableMenuEvent(MenuType.LossLimits));
            // The table's reply sets the daily limit to 100000.
            Assert.True(_f.RunUntil(() => ManageObjectFacade.HeroModel.MaxDailyLoss.Value == 100000, 3));
            var view = Object.FindObjectOfType<LossLimitsView>();
            // The remaining amount is the limit plus the day's result: a result of -25000 leaves
            // 75000, shown in the contracted currency format.
            var rest = 100000 + ManageObjectFacade.HeroModel.DailyWinLoss.Value;
            Assert.Equal(StringTableHelper.CurrencyFormatString(rest, CurrencyFormat.Contraction), view.RemainLossValueChargeNum.text);
            _f.Do("click _lossLimitsView/OkButton");
            Assert.False(_f.IsOpen(PopupStyle.LossLimits));
            // Closes the table and waits until none is open, so later tests start without it.
            ManageObjectFacade.MultiTableManager.TerminateOpenedTable();
            Assert.True(_f.RunUntil(() => ManageObjectFacade.MultiTableManager.OpenTableCount == 0));
            // Puts back the limit the reply replaced.
            ManageObjectFacade.HeroModel.MaxDailyLoss.Value = limit;
        }
    }
}
