using System.Collections.Generic;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Util;
using System.Linq;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Options
{
    [Collection("client")]
    public class OptionRuleTests
    {
        /// <summary>The notice manager with its popup replaced by a list of what it opened.</summary>
        class Notices : NoticeManager
        {
            public readonly List<Notice> Opened = new List<Notice>();
            protected override void OpenNotice(Notice notice) { Opened.Add(notice); }
            public void Check(params Notice[] notices) { CheckNotice(notices); }
            public void Reply(Notice notice, bool today, bool once) { OnReceivedMessage(new UIPopupWebView.RecieveMessage { Url = notice.Url, IsToday = today, IsOnce = once }); }
        }

        /// <summary>The image notices' manager (UIPopupNotice saves its choices through it) with its popup replaced the same way.</summary>
        class Images : NoticeImageViewManager
        {
            public readonly List<Notice> Opened = new List<Notice>();
            protected override void OpenNotice(Notice notice) { Opened.Add(notice); }
            public void Check(params Notice[] notices) { CheckNotice(notices); }
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void AnImageNoticeAskedNotToShowAgainStaysAway(bool dontShowAgain, bool shownAgain)
        {
            var images = new Images();
            var before = ManageObjectFacade.NoticeImageViewManager;
            ManageObjectFacade.NoticeImageViewManager = images;
            try
            {
                images.Check(Once);
                images.SavePlayerPrefebs(Once, dontShowAgain);
                images.Check(Once);
                Assert.Equal(shownAgain, images.Opened.Count == 2);
            }
            finally { ManageObjectFacade.NoticeImageViewManager = before; images.DeleteKey(); }
        }

        /// <summary>The config's notices 1 (daily) and 2 (once), and one at notice 3's address without either rule.</summary>
        readonly Notice Daily, Once, Plain;

        public OptionRuleTests(ClientFixture f)
        {
            Daily = ManageObjectFacade.ClientConfigModel.Notices.Single(notice => notice.Id == 1);
            Once = ManageObjectFacade.ClientConfigModel.Notices.Single(notice => notice.Id == 2);
            Plain = new Notice { Id = 3, Url = ManageObjectFacade.ClientConfigModel.Notices.Single(notice => notice.Id == 3).Url };
            new Notices().DeleteKey();
        }

        [Fact]
        public void NoticesOpenOneAfterAnotherAsEachIsAnswered()
        {
            var notices = new Notices();
            notices.Check(Daily, Once, Plain);
            Assert.Equal(new[] { Daily }, notices.Opened);
            notices.Reply(Daily, false, false);
            notices.Reply(Once, false, false);
            Assert.Equal(new[] { Daily, Once, Plain }, notices.Opened);
        }

        [Theory]
        [InlineData(1, true, false, false)]    // "not today" hides a daily notice after a restart
        [InlineData(1, false, false, true)]    // closed without the box: shown again
        [InlineData(2, false, true, false)]    // "never again" hides a once notice
        [InlineData(2, false, false, true)]
        [InlineData(3, true, true, true)]      // a notice without either rule always shows
        public void TheSavedChoiceDecidesWhetherANoticeShowsAgain(int id, bool today, bool once, bool shownAgain)
        {
            var notice = new[] { Daily, Once, Plain }[id - 1];
            var first = new Notices();
            first.Check(notice);
            first.Reply(notice, today, once);

            var restarted = new Notices();
            restarted.Check(notice);
            Assert.Equal(shownAgain, restarted.Opened.Count == 1);
        }

        [Fact]
        public void ADayOfAnotherDateDoesNotHideADailyNotice()
        {
            var day = ManageObjectFacade.TimeZoneService.GetLocalToTimeZoneTime().Day % 28 + 1;
            PlayerPrefs.SetString("NoticeManagerData", "[{\"Url\":\"" + Daily.Url + "\",\"Day\":" + day + ",\"Once\":true}]");
            var notices = new Notices();
            notices.Check(Daily);
            Assert.Single(notices.Opened);
        }

        [Fact]
        public void AChoiceOfANoticeNoLongerListedIsDroppedAtTheNextSaveWhileAnotherPagesStays()
        {
            PlayerPrefs.SetString("NoticeManagerData", "[{\"Url\":\"http://notice/gone\",\"Day\":0,\"Once\":true}]");
            var notices = new Notices();
            notices.Check(Daily);
            notices.Reply(Daily, true, false);
            notices.Check(Once);
            notices.Reply(Once, false, true);
            Assert.DoesNotContain("http://notice/gone", PlayerPrefs.GetString("NoticeManagerData"));

            var restarted = new Notices();
            restarted.Check(Daily, Once);
            Assert.Empty(restarted.Opened);
        }

        [Theory]
        [InlineData("not json")]
        [InlineData("null")]
        public void UnreadableSavedChoicesCountAsNone(string saved)
        {
            PlayerPrefs.SetString("NoticeManagerData", saved);
            var notices = new Notices();
            notices.Check(Daily);
            Assert.Single(notices.Opened);
        }

        [Fact]
        public void OptionsComeBackAfterARestart()
        {
            var model = new LastSettingInfoModel();
            model.Initialize();
            var option = model.GameOption;
            var before = new object[] { option.BgmOn, option.SoundEffectOn, option.VibratorOn, option.ColorDeckOn, option.TimeZone, option.CountryCode, option.Volume };
            var language = StringTable.Language;
            try
            {
                option.BgmOn = !option.BgmOn;
                option.SoundEffectOn = !option.SoundEffectOn;
                option.VibratorOn = !option.VibratorOn;
                option.ColorDeckOn = !option.ColorDeckOn;
                option.TimeZone = option.TimeZone == 7 ? 8 : 7;
                option.CountryCode = option.CountryCode == CountryCode.KR ? CountryCode.EN : CountryCode.KR;
                option.Volume = option.Volume > 0.5f ? 0.2f : 0.8f;

                var restarted = new LastSettingInfoModel();
                restarted.Initialize();
                var again = restarted.GameOption;
                Assert.Equal(new object[] { option.BgmOn, option.SoundEffectOn, option.VibratorOn, option.ColorDeckOn, option.TimeZone, option.CountryCode, option.Volume },
                    new object[] { again.BgmOn, again.SoundEffectOn, again.VibratorOn, again.ColorDeckOn, again.TimeZone, again.CountryCode, again.Volume });
                Assert.NotEqual(before, new object[] { again.BgmOn, again.SoundEffectOn, again.VibratorOn, again.ColorDeckOn, again.TimeZone, again.CountryCode, again.Volume });
            }
            finally
            {
                option.BgmOn = (bool)before[0]; option.SoundEffectOn = (bool)before[1]; option.VibratorOn = (bool)before[2]; option.ColorDeckOn = (bool)before[3];
                option.TimeZone = (int)before[4]; option.CountryCode = (CountryCode)before[5]; option.Volume = (float)before[6];
                StringTable.SetLanguage(language);
            }
        }
    }
}
