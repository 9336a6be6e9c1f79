using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI;
using Tests.Support;
using Xunit;

namespace Tests.Options
{
    [Collection("client")]
    public class NoticeJobTests
    {
        readonly ClientFixture _f;
        public NoticeJobTests(ClientFixture f) { _f = f; }

        [Fact]
        public void ANoticeFromTheConfigStaysAwayForTheDayWhenAskedTo()
        {
            ManageObjectFacade.NoticeWebViewManager.DeleteKey();
            ManageObjectFacade.NoticeWebViewManager.CheckNotice(OpenType.Page, OpenPageType.Home);
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.WebView), 2));
            Assert.Contains("Welcome to the tables", _f.Do("show"));
            _f.Do("toggle TodayToggle");
            _f.Do("click CloseButton");
            Assert.True(_f.RunUntil(() => !_f.IsOpen(PopupStyle.WebView), 2));

            ManageObjectFacade.NoticeWebViewManager.CheckNotice(OpenType.Page, OpenPageType.Home);
            _f.RunUntil(() => false, 0.5f);
            Assert.False(_f.IsOpen(PopupStyle.WebView));

            // The shop's own notice shows as the shop opens; its answer keeps the home notice's choice.
            _f.Do("click ChipAddButton");
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.WebView), 2));
            Assert.Contains("Chips on sale", _f.Do("show"));
            _f.Do("toggle TodayToggle");
            _f.Do("click CloseButton");
            Assert.True(_f.RunUntil(() => !_f.IsOpen(PopupStyle.WebView), 2));
            _f.Home();
            ManageObjectFacade.NoticeWebViewManager.CheckNotice(OpenType.Page, OpenPageType.Home);
            _f.RunUntil(() => false, 0.5f);
            Assert.False(_f.IsOpen(PopupStyle.WebView));
        }

        /// <summary>The home page's image notice opens where the lobby has loaded; its Today toggle keeps it shut at the next login.</summary>
        [Fact]
        public void TheHomeImageNoticeOpensAtLoginAndTodayKeepsItShut()
        {
            ManageObjectFacade.NoticeImageViewManager.DeleteKey();
            _f.LogIn("alice", "alice123", "Alice");
            Assert.True(_f.RunUntil(() => _f.Do("show").Contains("_noticeImageView/TitleText: Welcome to the tables"), 5));
            _f.Do("toggle _noticeImageView/TodayToggle");
            _f.Do("click _noticeImageView/CloseButton");
            _f.LogIn("alice", "alice123", "Alice");
            _f.RunUntil(() => false, 1);
            Assert.DoesNotContain("_noticeImageView", _f.Do("show"));
        }
    }
}
