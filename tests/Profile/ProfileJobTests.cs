/*
 * Drives the profile popups through the running client the way a player would. Clicks, typed text
 * and scrolls are sent by name through the fixture's Do, and RunUntil waits, within a time limit,
 * for the client to reach the expected state. The first test walks through the own profile, the
 * self introduction, the avatar choice, the leaderboard and another player's profile. The second
 * checks the change-password form against a local mismatch, a server refusal and a success.
 */
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Item;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.UI.Popup.SignUp;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Tests.Support;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Profile
{
    [Collection("client")]
    public class ProfileJobTests
    {
        readonly ClientFixture _f;
        public ProfileJobTests(ClientFixture f) { _f = f; }

        [Fact]
        public void OwnProfileMessageAvatarRankAndAnotherPlayersProfile()
        {
            // Own profile from the lobby's user info, once the lobby has wired its pages: tickets and extra info arrive.
            var main = Object.FindObjectOfType<SubPageMain>();
            // Five children under the sub-lobby mean the lobby has wired its pages; 0.2 more
            // seconds of running let it settle.
            Assert.True(_f.RunUntil(() => main.SubLobbyRectTransform.childCount == 5));
            _f.RunUntil(() => false, 0.2f);
            _f.Do("click UserInfo/Button");
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.Profile), 2));
            // Tickets have arrived once a Ticket0 name text shows in the screen dump.
            Assert.True(_f.RunUntil(() => _f.Do("show").Contains("Text Ticket0/NameText"), 2));
            Assert.Contains("Text View/Nickname: Alice", _f.Do("show"));

            // Edit: the message popup sends the text, which the profile shows when opened again.
            _f.Do("click EditButton");
            // The message popup opens at once, so no wait is needed.
            Assert.True(_f.IsOpen(PopupStyle.ProfileMessage));
            _f.Do("type SelfIntroductionField Hello table");
            _f.Do("click UIPopupProfileMessagePc/View/ApplyButton");
            // Applying closes the popup straight away; the saved text is checked only after the
            // profile is reopened.
            Assert.False(_f.IsOpen(PopupStyle.ProfileMessage));
            _f.Do("click View/CloseButton");
            _f.Do("click UserInfo/Button");
            // The account view model must carry the new introduction within three seconds.
            Assert.True(_f.RunUntil(() => ManageObjectFacade.HeroModel.AccountViewModel.Value.SelfIntroduction == "Hello table", 3));

            // Change avatar: the list's cells are picked and the choice shows it.
            _f.Do("click ChangeAvatarButton");
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.PersonalSetting), 2));
            // TargetObject_0 is the first row of the avatar list; its Avatar2 toggle matches the
            // item read below at index 2 of that row.
            _f.Do("toggle TargetObject_0/Avatar2/ToggleButton");
            var setting = Object.FindObjectOfType<UIPopupPersonalSettingPc>();
            var picked = setting.AvatarScrollView.GetContext<UIItemPersonalSettingAvatarList>(0).AvatarItemList[2];
            // The choice preview must show the same sprite the pool returns for the picked item's
            // AvatarId.
            Assert.True(_f.RunUntil(() => setting.ChoiceAvatar.AvatarImage.sprite == ManageObjectFacade.SpritePool.GetAvatarSpriteById(picked.AvatarId), 1));
            _f.Do("click UIPopupPersonalSettingPc/ApplyButton");
            Assert.False(_f.IsOpen(PopupStyle.PersonalSetting));
            _f.Do("click View/CloseButton");

            // The rank: the leaderboard's reply fills the places; a click on Bob's opens his profile, a buddy's.
            _f.Do("click RankButton");
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.Rank), 2));
            var rank = Object.FindObjectOfType<UIPopupRank>();
            // Rank rows fill in as the reply arrives; rows with no LeaderBoardUser are skipped.
            Assert.True(_f.RunUntil(() => rank.GetComponentsInChildren<UIItemRank>().Any(r => r.LeaderBoardUser != null && r.LeaderBoardUser.NickName == "Bob"), 3));
            var bob = rank.GetComponentsInChildren<UIItemRank>().First(r => r.LeaderBoardUser != null && r.LeaderBoardUser.NickName == "Bob");
            // The click path is built from the row's parent name and its own object name.
            _f.Do("click " + bob.transform.parent.name + "/" + bob.name);
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.OtherProfile), 2));
            Assert.Contains("Bob", _f.Do("show"));
            // The buddy button's label is the string-table text for "Hang Out Buddy".
            Assert.Contains("AddBuddyButton/Label: " + StringTableHelper.FromStringTable("Hang Out Buddy"), _f.Do("show"));
            _f.Do("click View/CloseButton");
            // Scrolled to its end, the list shows the last place, and each row there has a name.
            _f.Do("scroll RankListReuseComponent 1");
            // The fixed wait lets the scrolled list lay out its rows.
            _f.RunUntil(() => false, 0.2f);
            var shown = rank.GetComponentsInChildren<UIItemRank>().Where(r => r.LeaderBoardUser != null).ToList();
            // The last place shown equals the reuse list's Count plus 3; for example, Count 47
            // gives the text 50.
            Assert.Contains(shown, r => r.RankText.text == (rank.GetComponentInChildren<ReuseComponent>().Count + 3).ToString());
            Assert.DoesNotContain(shown, r => string.IsNullOrEmpty(r.NickNameText.text));
            _f.Do("click _rankView/ButtonClose");
            // Closing the rank view leaves none of the three popups open.
            Assert.False(_f.IsOpen(PopupStyle.OtherProfile) || _f.IsOpen(PopupStyle.Rank) || _f.IsOpen(PopupStyle.Profile));
        }
    

        /// <summary>
        /// Fills the three fields, presses OK, then runs the client a fixed 0.3 seconds; callers
        /// check the outcome themselves.
        /// </summary>
        void ChangePassword(string current, string next, string confirm)
        {
            _f.Do("type CurrentPasswordField " + current);
            _f.Do("type NewPasswordField " + next);
            _f.Do("type ConfirmPasswordField " + confirm);
            _f.Do("click View/OkButton");
            _f.RunUntil(() => false, 0.3f);
        }

        [Fact]
        public void PasswordIsCheckedThenChangedFromTheProfile()
        {
            Assert.True(_f.RunUntil(() => Object.FindObjectOfType<SubPageMain>().SubLobbyRectTransform.childCount == 5));
            _f.RunUntil(() => false, 0.2f);
            _f.Do("click UserInfo/Button");
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.Profile), 2));
            _f.Do("click ChangePasswordButton");
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.ChangePassword), 2));
            var view = Object.FindObjectOfType<ChangePasswordView>();

            // The confirmation differs: marked on the form, nothing sent.
            ChangePassword("alice123", "secret99", "secret98");
            // The Error child under the confirm field is active.
            Assert.True(view.ConfirmPasswordField.transform.Find("Error").gameObject.activeSelf);
            // No alert means no server reply, so nothing was sent.
            Assert.Null(SystemAlert.LastAlert());
            // A wrong current password: the server refuses and the form stays open.
            ChangePassword("wrong123", "secret99", "secret99");
            Assert.True(_f.RunUntil(() => SystemAlert.GetSystemAlert("AlertLabel", "ErrorAccountPasswordNotMatched") != null, 3));
            // The alert is closed, so the later checks of the form and of newer alerts are not
            // mixed up with it.
            SystemAlert.LastAlert().DestroyDialog();
            Assert.True(_f.IsOpen(PopupStyle.ChangePassword));
            ChangePassword("alice123", "secret99", "secret99");
            // On success the form closes.
            Assert.True(_f.RunUntil(() => !_f.IsOpen(PopupStyle.ChangePassword), 3));
            // The completion alert is dismissed so it does not linger into the next steps.
            SystemAlert.GetSystemAlert("AlertLabel", "PasswordChangeComplete").DestroyDialog();

            // And back, so the other tests' login still holds.
            _f.Do("click ChangePasswordButton");
            ChangePassword("secret99", "alice123", "alice123");
            Assert.True(_f.RunUntil(() => !_f.IsOpen(PopupStyle.ChangePassword), 3));
            SystemAlert.GetSystemAlert("AlertLabel", "PasswordChangeComplete").DestroyDialog();
            _f.Do("click View/CloseButton");
            Assert.False(_f.IsOpen(PopupStyle.Profile));
        }
    }
}
