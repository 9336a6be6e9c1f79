/*
 * Drives the client's shop, gift box, daily free chips and ruby-back popup end to end through the
 * shared ClientFixture. Each test starts at the lobby. It acts by opening popups through
 * FlowManager, clicking named UI objects with Do, or calling SocketClientProtocolSender. It then
 * polls with RunUntil until a model value, popup or alert shows up. All state lives in static
 * facades (HeroModel, ClientConfigModel, LobbyViewModel), so a test that switches platform, brand,
 * project version or config puts it back in a finally block. Purchase paths also reset
 * StatePurchase, so the next test starts from None.
 */
using System;
using System.Linq;
using System.Net.Http;
using Assets.Scripts.Billing;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.Platform;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Item;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Popup.PopupView;
using Assets.Scripts.Util;
using Newtonsoft.Json.Linq;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Shop
{
    /// <summary>The shop, gifts and free chips, driven through the lobby's popups and senders against the stand-in.</summary>
    [Collection("client")]
    public class ShopJobTests
    {
        readonly ClientFixture _f;
        /// <summary>
        /// xUnit makes a new instance for every test, so Home runs before each one and returns the
        /// shared client to the lobby, whatever the previous test left open.
        /// </summary>
        public ShopJobTests(ClientFixture f) { _f = f; _f.Home(); }

        /// <summary>
        /// These getters read the facade on every access instead of caching, so they always see
        /// whichever model the facade currently holds.
        /// </summary>
        static HeroModel Hero { get { return ManageObjectFacade.HeroModel; } }
        static ClientConfigModel Config { get { return ManageObjectFacade.ClientConfigModel; } }
        static Assets.Scripts.UI.LobbyViewModel Lobby { get { return ManageObjectFacade.LobbyViewModel; } }

        /// <summary>Runs the body as an Android build of the given brand (its shop items and billing), then puts the PC build back.</summary>
        static void AsAndroid(LoginBrandType brand, Action body)
        {
            // The PC brand is saved before the switch so the finally block can restore it.
            var pcBrand = ServiceEnvironmentDescriptions.Instance.LoginBrandType;
            Application.platform = RuntimePlatform.Android;
            ServiceEnvironmentDescriptions.Instance.LoginBrandType = brand;
            // InitShopItem is rerun after the switch because Config.Items is built from the
            // platform and brand in effect at that moment. On PC the keys are Stripe and Platform;
            // after the switch there is a GooglePlay list.
            try { Config.InitShopItem("EN"); body(); }
            finally
            {
                // Platform and brand are restored before InitShopItem so the PC item lists are
                // rebuilt. StatePurchase is cleared because a purchase in the body can leave
                // Success or a failure state behind for later tests to trip on.
                Application.platform = RuntimePlatform.WindowsPlayer;
                ServiceEnvironmentDescriptions.Instance.LoginBrandType = pcBrand;
                Config.InitShopItem("EN");
                Lobby.StatePurchase.Value = StatePurchase.None;
            }
        }

        /// <summary>
        /// Opens the purchase popup for the item directly, skipping the shop grid. Its condition
        /// never holds, so RunUntil only lets 0.6 s pass while the popup opens. Then it presses the
        /// popup's OK button to start the purchase.
        /// </summary>
        void Buy(ShopItem item)
        {
            ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PurchaseItem, item);
            _f.RunUntil(() => false, 0.6f);
            _f.Do("click _buttonOk");
        }

        [Fact]
        public void ShopListsTheBuildsItems()
        {
            // Assert.Equal compares the arrays in order, so the PC dictionary must enumerate
            // Stripe before Platform.
            Assert.Equal(new[] { ItemMarketType.Stripe, ItemMarketType.Platform }, Config.Items.Keys.ToArray());
            Assert.Equal(2, Config.Items[ItemMarketType.Stripe].Length);
            // Single throws unless the Android GooglePlay list holds exactly one item, and that
            // item's Id must be 3.
            AsAndroid(LoginBrandType.calmevik_glb, () => Assert.Equal(3, Config.Items[ItemMarketType.GooglePlay].Single().Id));
        }

        [Fact]
        public void UnpaidStorePurchaseShowsTheFailureAndCreditsNothing()
        {
            // The balance is read before AsAndroid and compared after it returns, so the check
            // also covers anything credited during the restore.
            var balance = Hero.Balance.Value;
            AsAndroid(LoginBrandType.calmevik_glb, () =>
            {
                // Unlike PaidStorePurchaseSendsTheReceipt, no result is queued with
                // AnswerNextPurchase first. The purchase is expected to end in the user-canceled
                // alert.
                Buy(Config.Items[ItemMarketType.GooglePlay][0]);
                Assert.True(_f.RunUntil(() => SystemAlert.GetSystemAlert("AlertLabel", "BILLING_RESPONSE_RESULT_USER_CANCELED") != null, 5));
                // The alert is destroyed so it doesn't stay over the lobby. The following second
                // lets any late state change land before asserting that the purchase did not
                // succeed.
                SystemAlert.GetSystemAlert("AlertLabel", "BILLING_RESPONSE_RESULT_USER_CANCELED").DestroyDialog();
                _f.RunUntil(() => false, 1);
                Assert.NotEqual(StatePurchase.Success, Lobby.StatePurchase.Value);
            });
            Assert.Equal(balance, Hero.Balance.Value);
        }

        [Fact]
        public void PaidStorePurchaseSendsTheReceipt()
        {
            AsAndroid(LoginBrandType.calmevik_glb, () =>
            {
                // Queues the result the next store purchase returns: a success carrying a purchase
                // info. The GUID makes the order id differ on every run.
                UM_InAppPurchaseManager.AnswerNextPurchase(new UM_PurchaseResult
                {
                    isSuccess = true,
                    Google_PurchaseInfo = new UM_GooglePurchaseInfo { OrderId = "GPA." + Guid.NewGuid(), Token = "purchase-token", OriginalJson = "{}" },
                });
                Buy(Config.Items[ItemMarketType.GooglePlay][0]);
                // Success is awaited for up to 10 s, since it depends on the receipt round trip
                // after the store answers.
                Assert.True(_f.RunUntil(() => Lobby.StatePurchase.Value == StatePurchase.Success, 10));
            });
        }

        [Fact]
        public void RubyExchangeCreditsTheChipsAndShowsTheMessage()
        {
            // The first Platform item is paid in rubies. For example, with SalesPrice 10,
            // ItemAmount 1000 and ItemBonusAmount 100, rubies drop by 10 and the balance rises by
            // 1100, as the asserts below check.
            var item = Config.Items[ItemMarketType.Platform][0];
            long ruby = Hero.Ruby.Value, balance = Hero.Balance.Value;
            // From the lobby's chip "+": the shop's grid, whose last tile is the ruby exchange.
            _f.Do("click ChipAddButton");
            // "show" dumps the visible UI text. The wait ends once the shop grid lists this item
            // by name.
            Assert.True(_f.RunUntil(() => _f.Do("show").Contains("ItemNameText: " + item.Name), 2));
            _f.Do("click m_Content/ShopItem/ShopItem");
            // Lets the purchase popup open before its OK button is clicked.
            _f.RunUntil(() => false, 0.6f);
            _f.Do("click _buttonOk");
            Assert.True(_f.RunUntil(() => Lobby.StatePurchase.Value == StatePurchase.Success, 10));
            Assert.Equal(ruby - (long)item.SalesPrice, Hero.Ruby.Value);
            Assert.Equal(balance + item.ItemAmount + item.ItemBonusAmount, Hero.Balance.Value);
            Assert.True(_f.RunUntil(() => _f.Do("show").Contains("_textDesc: " + StringTableHelper("ShopExchangeCompleteItem")), 3));
            _f.Do("click ConfirmOk");
            // Asserted at once, with no wait: pressing ConfirmOk itself puts StatePurchase back to
            // None.
            Assert.Equal(StatePurchase.None, Lobby.StatePurchase.Value);
        }

        /// <summary>
        /// The call is fully qualified because, inside this class, this method's own name hides the
        /// StringTableHelper type.
        /// </summary>
        static string StringTableHelper(string key) { return Assets.Scripts.Util.StringTableHelper.FromStringTable(key); }

        [Fact]
        public void RubyShortOfThePriceSendsNothing()
        {
            var item = Config.Items[ItemMarketType.Platform][0];
            // A copy of the exchange item priced one ruby above what the hero holds. For example,
            // 250 rubies gives a price of 251, so the balance check fails before anything is sent.
            var poor = new ShopItem { Id = item.Id, Name = item.Name, MarketType = ItemMarketType.Platform, MethodType = ItemPaymentMethod.RUBY, SalesPrice = Hero.Ruby.Value + 1, Names = item.Names };
            var ruby = Hero.Ruby.Value;
            Buy(poor);
            // The shortage shows up as the BALANCE_RUBY_NOT_ENOUGH alert, which is then destroyed
            // so it doesn't block later tests.
            Assert.True(_f.RunUntil(() => SystemAlert.GetSystemAlert("AlertLabel", "BALANCE_RUBY_NOT_ENOUGH") != null, 3));
            SystemAlert.GetSystemAlert("AlertLabel", "BALANCE_RUBY_NOT_ENOUGH").DestroyDialog();
            _f.RunUntil(() => false, 1);
            Assert.Equal(ruby, Hero.Ruby.Value);
            // This path doesn't go through AsAndroid, so it clears StatePurchase itself.
            Lobby.StatePurchase.Value = StatePurchase.None;
        }

        [Fact]
        public void GiftsAreTakenAndTheListFollows()
        {
            // A gift of alice's own, sent as any player's donation is (the chips leave her balance at the server).
            var balance = Hero.Balance.Value - 100;
            // The balance was read before the donation and already has the 100 taken off. After
            // every listed gift is taken, it must be that value plus all gift amounts. For
            // example, 5000 becomes 4900, then 5000 again if this is the only gift.
            SocketClientProtocolSender.Instance.DonateChips(Hero.UserId, 100);
            SocketClientProtocolSender.Instance.GetGiftList();
            // Other gifts may also be listed; the wait is only for the hero's own one, picked out
            // by its sender name.
            Assert.True(_f.RunUntil(() => Lobby.GiftBoxItems.Any(g => g.Sender == "Alice"), 5));
            var gifts = Lobby.GiftBoxItems.ToList();
            // Every listed gift is taken in one request, so the sum below covers all of them.
            SocketClientProtocolSender.Instance.TakeGift(gifts.Select(g => g.ItemId).ToArray());
            Assert.True(_f.RunUntil(() => Lobby.GiftBoxItems.Count == 0, 5));
            Assert.Equal(balance + gifts.Sum(g => g.Amount), Hero.Balance.Value);
            // Asking for the list again shows the server also holds no gifts, not just the local
            // list.
            SocketClientProtocolSender.Instance.GetGiftList();
            _f.RunUntil(() => false, 1);
            Assert.Empty(Lobby.GiftBoxItems);
        }

        [Fact]
        public void FreeChipsOpenTheBonusPopupOncePerDay()
        {
            var balance = Hero.Balance.Value;
            // The login's count of free chips left shows the button; taken, it goes.
            Assert.Contains("View/FreeChipButton", _f.Do("show"));
            // The first request of the day opens the bonus popup and credits at least 1000 chips.
            SocketClientProtocolSender.Instance.GetDailyBonus();
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.DailyBonus), 5));
            Assert.True(Hero.Balance.Value >= balance + 1000);
            Assert.True(_f.RunUntil(() => !_f.IsOpen(PopupStyle.DailyBonus), 5), "the bonus popup closes by itself");
            Assert.DoesNotContain("View/FreeChipButton", _f.Do("show"));
            // A second request the same day is answered with the ErrorAlreadyCompleted alert,
            // which is destroyed afterwards so it doesn't block later tests.
            SocketClientProtocolSender.Instance.GetDailyBonus();
            Assert.True(_f.RunUntil(() => SystemAlert.GetSystemAlert("AlertLabel", "ErrorAlreadyCompleted") != null, 5));
            SystemAlert.GetSystemAlert("AlertLabel", "ErrorAlreadyCompleted").DestroyDialog();
        }
    

        [Fact]
        public void GiftPopupTakesOneThenAll()
        {
            // Two chips gifts of alice's own, sent as any player's donation is.
            SocketClientProtocolSender.Instance.DonateChips(Hero.UserId, 100);
            SocketClientProtocolSender.Instance.DonateChips(Hero.UserId, 100);
            SocketClientProtocolSender.Instance.GetGiftList();
            // Other gifts may be present, so the wait counts only the hero's own two.
            Assert.True(_f.RunUntil(() => Lobby.GiftBoxItems.Count(g => g.Sender == "Alice") == 2, 5));
            _f.Do("click GiftButton");
            // Rows without a GiftBoxItem are skipped. The wait ends once some row is bound to a
            // gift.
            Assert.True(_f.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIItemGift>().Any(r => r.GiftBoxItem != null), 3));
            var row = UnityEngine.Object.FindObjectsOfType<UIItemGift>().First(r => r.GiftBoxItem != null);
            var taken = row.GiftBoxItem;
            // The take button is reached by the row's object name, so the click lands on that row.
            _f.Do("click " + row.name + "/TakeoutButton");
            Assert.True(_f.RunUntil(() => !Lobby.GiftBoxItems.Contains(taken), 5));
            // Taking a single gift leaves the popup open. The 0.2 s that follows lets that take's
            // reply update the balance before the expected total is computed.
            Assert.True(_f.IsOpen(PopupStyle.Gift));
            _f.RunUntil(() => false, 0.2f);
            // The balance the take's reply brought, plus the rest (the one before may be older than the server's).
            var expected = Hero.Balance.Value + Lobby.GiftBoxItems.Sum(g => g.Amount);
            // Take-all both empties the list and closes the popup, and the wait requires both.
            _f.Do("click ButtonTakeAll");
            Assert.True(_f.RunUntil(() => Lobby.GiftBoxItems.Count == 0 && !_f.IsOpen(PopupStyle.Gift), 5));
            Assert.Equal(expected, Hero.Balance.Value);
        }

        [Fact]
        public void RubyBackViewShowsTheLevelsAndTheHandsPlayed()
        {
            // The level and hand labels show the raw array values, so level index 2 reads 30 and
            // hand index 4 reads 100. The 40f appears formatted in CurrentHandText.
            var popup = (UIPopupRubyBack)ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.RubyBack, 100f, 40f, new long[] { 10, 20, 30, 40, 50 }, new long[] { 20, 40, 60, 80, 100 });
            Assert.Equal("30", popup.LevelPointArray[2].GetChild(0).GetComponent<TextExtension>().text);
            Assert.Equal("100", popup.HandPointArray[4].GetChild(0).GetComponent<TextExtension>().text);
            // The hand count only appears after a while, so it is awaited for up to 5 s before its
            // text is checked.
            Assert.True(_f.RunUntil(() => popup.HandCountObject.activeSelf, 5));
            Assert.Equal(Assets.Scripts.Util.StringTableHelper.FromStringTable("UIPopupRubyBackHandCount", 40f), popup.CurrentHandText.text);
            _f.Do("click UIPopupRubyBack/CloseButton");
            Assert.False(_f.IsOpen(PopupStyle.RubyBack));
        }

        [Fact]
        public void MobilePurchaseWithRegulationChecksTheMonthlyUsage()
        {
            string original;
            using (var http = new HttpClient())
                original = http.GetStringAsync(PlatformApiDefine.GetClientConfig(ServiceProvider.Instance.LoginBrandType, ServiceProvider.Instance.ProjectVersion)).Result;
            var json = JObject.Parse(original);
            json["DefaultConfig"]["EnableRegulation"] = true;
            var owner = new GameObject("MobileShop");
            // The config is swapped before AsAndroid. The finally block restores the fetched text
            // and destroys the popup's owner even when an assert fails.
            Config.SetConfigString(json.ToString());
            try
            {
                AsAndroid(LoginBrandType.calmevik_glb, () =>
                {
                    var item = Config.Items[ItemMarketType.GooglePlay][0];
                    // A copy of the first GooglePlay item priced at 500001, one above the 500000
                    // the limit text is expected to show.
                    var dear = new ShopItem { Id = item.Id, Name = item.Name, MarketType = item.MarketType, MethodType = item.MethodType, SalesPrice = 500001, Names = item.Names };
                    // The mobile build's popup (its own object, beside the PC one).
                    ServiceEnvironmentDescriptions.Instance.ProjectVersion = ProjectVersion.TwoaceM;
                    UIPopupPurchaseItem popup;
                    try { popup = (UIPopupPurchaseItem)ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PurchaseItem, owner, dear); }
                    finally { ServiceEnvironmentDescriptions.Instance.ProjectVersion = ProjectVersion.TwoacePc; }
                    var view = popup.GetComponentInChildren<PurchaseItemView>();
                    // OK starts disabled and becomes enabled within 5 s, once the popup has its
                    // limit text to show.
                    Assert.False(view.ButtonOk.enabled);
                    Assert.True(_f.RunUntil(() => view.ButtonOk.enabled, 5));
                    Assert.Equal(Assets.Scripts.Util.StringTableHelper.FromStringTable("UIPopupPurchaseItemPayLimited", Assets.Scripts.Util.StringTableHelper.CurrencyCommaString(500000, false)), view.TextPayLimited.text);
                    // Invoking onClick directly skips the clickable-object lookup. Over the limit,
                    // the purchase ends in ExceededTheLimit and a PurchaseMsg popup, which is then
                    // hidden.
                    view.ButtonOk.onClick.Invoke();
                    Assert.Equal(StatePurchase.ExceededTheLimit, Lobby.StatePurchase.Value);
                    Assert.True(_f.IsOpen(PopupStyle.PurchaseMsg));
                    ManageObjectFacade.PopupManager.Hide(PopupStyle.PurchaseMsg);
                });
            }
            finally
            {
                Config.SetConfigString(original);
                UnityEngine.Object.Destroy(owner);
            }
        }

        /// <summary>The PC shop's first tile, a store item picked by its place among the tiles: its Stripe checkout's address is opened (and printed); nothing is credited.</summary>
        [Fact]
        public void StoreTileOpensItsCheckoutAndCreditsNothing()
        {
            var balance = Hero.Balance.Value;
            // Console output is redirected only around the OK click, so printed holds just the
            // checkout's output. The finally block restores the writer even if the wait fails.
            var console = Console.Out;
            var printed = new System.IO.StringWriter();
            _f.Do("click ChipAddButton");
            Assert.True(_f.RunUntil(() => _f.Do("show").Contains("ItemNameText: " + Config.Items[ItemMarketType.Stripe][0].Name), 2));
            // The trailing 0 picks the first tile by its place among the tiles. That tile must be
            // the first Stripe item the wait above looked for.
            _f.Do("click m_Content/ShopItem/ShopItem 0");
            _f.RunUntil(() => false, 0.6f);
            Console.SetOut(printed);
            try
            {
                _f.Do("click _buttonOk");
                Assert.True(_f.RunUntil(() => printed.ToString().Contains("/stripe/"), 5));
            }
            finally { Console.SetOut(console); }
            // The printed line must be "open " plus the last URL recorded in
            // Application.OpenedUrls, which ties the output to the URL actually opened.
            Assert.Contains("open " + Application.OpenedUrls.Last(), printed.ToString());
            _f.RunUntil(() => false, 1);
            // One more second passes so a late credit would show before the balance is compared.
            Assert.Equal(balance, Hero.Balance.Value);
        }
    }
}
