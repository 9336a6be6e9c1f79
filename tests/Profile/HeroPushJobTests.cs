// The hero's balance and avatar follow the server's session pushes.
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.UI.Popup.Profile;
using Tests.Support;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Profile
{
    [Collection("client")]
    public class HeroPushJobTests
    {
        readonly ClientFixture _f;
        /// <summary>
        /// Each test starts from the home screen.
        /// </summary>
        public HeroPushJobTests(ClientFixture f) { _f = f; _f.Home(); }

        [Fact]
        public void TheBalanceFollowsABuyInAndTheCashOut()
        {
            var hero = ManageObjectFacade.HeroModel;
            // Before joining, no chips may sit on tables, so the total equals the wallet balance.
            Assert.True(_f.RunUntil(() => hero.TotalBalance.Value == hero.Balance.Value));
            var before = hero.Balance.Value;
            // Joins seat 4 at Lisbon and enters a buy-in of 150 through the field's done event;
            // the OK click confirms it.
            _f.Join("Lisbon", 4).BuyinInpuField.OnDone.Invoke("150");
            _f.Do("click OkButton");
            // The wallet pays the buy-in and the table holds it: counted once in the lobby's chips.
            var table = ManageObjectFacade.MultiTableManager.OpenedTableList.Single();
            // Trace: with a wallet of 1000, the wallet drops to 850 and, with a stack of 150, the
            // total stays at 1000.
            Assert.True(_f.RunUntil(() => hero.Balance.Value == before - 150 && table.LocalPlayerViewModel.Value != null
                && hero.TotalBalance.Value == hero.Balance.Value + table.LocalPlayerViewModel.Value.Stack.Value));
            // Seated in a hand, leaving asks first.
            Assert.True(_f.RunUntil(() => table.TableActionViewModel.IsPlaying, 15));
            _f.Do("click LeaveTableButton");
            // Confirms the leave prompt.
            _f.Do("click OkButton");
            // The stack comes back to the wallet.
            Assert.True(_f.RunUntil(() => ManageObjectFacade.MultiTableManager.OpenTableCount == 0 && hero.Balance.Value > before - 150 && hero.TotalBalance.Value == hero.Balance.Value));
        }

        [Fact]
        public void ANewAvatarShowsInTheOwnersProfile()
        {
            // The lobby is ready once its sub-lobby holds five children; the extra 0.2 seconds let
            // it settle before clicking.
            Assert.True(_f.RunUntil(() => Object.FindObjectOfType<SubPageMain>().SubLobbyRectTransform.childCount == 5));
            _f.RunUntil(() => false, 0.2f);
            _f.Do("click UserInfo/Button");
            _f.Do("click ChangeAvatarButton");
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.PersonalSetting), 2));
            _f.Do("toggle Avatar2/ToggleButton");
            _f.Do("click ApplyButton");
            // The toggle named Avatar2 is expected to end as the sprite named Avatar3 in the
            // profile.
            Assert.True(_f.RunUntil(() => Object.FindObjectOfType<ProfileViewPc>().AvatarImage.sprite.name == "Avatar3", 3));
            _f.Do("click View/CloseButton");
        }
    }
}
