/*
 * Runs the client in the shared "client" fixture through its buddy screens. Each test drives it
 * with the text commands of _f.Do ("toggle", "click", "type", and "show", which returns the
 * visible texts as "path: text" lines), waits on conditions with RunUntil, and checks both the
 * screen and the lists of ManageObjectFacade.BuddyManager. SecondClient opens a separate session
 * as another account, whose Ask calls send protocol requests straight to the server, so those
 * changes reach this client the way they would from another player. The tests rely on the
 * accounts' server-side buddy state: Bob as an offline friend with an unread message, and Dave and
 * Erin as pending requests. Each test ends by publishing the Home tab, so the next one starts from
 * the same screen.
 */
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Services;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.UI.Popup.Lobby.SubLobby;
using UniRx;
using Object = UnityEngine.Object;
using Norsatix.Services.Protocol.Account;
using Tests.Support;
using Weltador.Common;
using Xunit;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI.Popup.PopupView;
using Assets.Scripts.UI.Item;
using Weltador.Client.Protocol.Enum;

namespace Tests.Buddy
{
    [Collection("client")]
    public class BuddyJobTests
    {
        /// <summary>
        /// The fixture is shared by every test in the collection, so the logged-in account and the
        /// open screens carry over from one test to the next.
        /// </summary>
        readonly ClientFixture _f;
        public BuddyJobTests(ClientFixture f) { _f = f; }

        /// <summary>
        /// Returns null when no entry in BuddyList has the nickname; the tests read null as
        /// "removed" or "not yet known".
        /// </summary>
        static BuddyInformation Find(string nickName)
        {
            return ManageObjectFacade.BuddyManager.BuddyList.Values.FirstOrDefault(b => b.NickName == nickName);
        }

        /// <summary>The path of the shown row (a friend's or a request's) that holds the nickname.</summary>
        static string RowOf(string nickName)
        {
            // Last throws when no such text exists, so call this only after a wait has shown the
            // row on screen. The row is the text's parent, and the result is its parent's name
            // plus its own, the form that "click" takes.
            var row = Object.FindObjectsOfType<UnityEngine.UI.Text>().Last(t => t.name == "NickNameText" && t.text == nickName).transform.parent;
            return row.parent.name + "/" + row.name;
        }

        [Fact]
        public void BuddiesListChatSearchRequestAndAnswer()
        {
            var buddies = ManageObjectFacade.BuddyManager;
            // Waits until the subscription list has loaded and holds Bob, because the assertions
            // below read it at once.
            Assert.True(_f.RunUntil(() => buddies.SubscribedBuddyList.Value != null && buddies.SubscribedBuddyList.Value.Any(b => b.NickName == "Bob")));
            Assert.False(Find("Bob").IsOnline);
            Assert.Contains(buddies.InvitedBuddyList.Value, b => b.NickName == "Dave");

            // Bob's message waits unread; opening the chat shows it masked and marks it read.
            var chat = buddies.GetBuddyMessageModel(Find("Bob"));
            // The unread count has to reach 1 before the chat is opened, so that the drop to 0
            // below is caused by opening it.
            Assert.True(_f.RunUntil(() => chat.UnreadCount == 1));
            _f.Do("toggle FriendToggle");
            Assert.True(_f.RunUntil(() => _f.Do("show").Contains("TargetObject_0/NickNameText: Bob")));
            _f.Do("click " + RowOf("Bob"));
            // The condition is never true, so this simply lets the client run for the full 0.5 so
            // the chat can load before the screen is read.
            _f.RunUntil(() => false, 0.5f);
            var screen = _f.Do("show");
            // The message must appear with the word masked, and its unmasked capital form must not
            // appear anywhere on screen.
            Assert.Contains("Good game, you *****!", screen);
            Assert.DoesNotContain("IDIOT", screen);
            Assert.Equal(0, chat.UnreadCount);

            // Search, ask Carol, take the request back.
            _f.Do("click OnlinePlayerButton");
            _f.Do("type SearchInput caro");
            _f.Do("click SearchButton");
            Assert.True(_f.RunUntil(() => _f.Do("show").Contains("Player0/NickNameText: Carol")));
            _f.Do("click Player0");
            _f.Do("click AddBuddyButton");
            // The same AddBuddyButton sends the request here, and when it is pressed again below
            // it takes the request back, after which Carol leaves the list.
            Assert.True(_f.RunUntil(() => Find("Carol") != null && Find("Carol").BuddyStatus == BuddyStatus.SentfriendWaiting));
            _f.Do("click Player0");
            _f.Do("click AddBuddyButton");
            Assert.True(_f.RunUntil(() => Find("Carol") == null));
            _f.Do("type SearchInput zzzz");
            _f.Do("click SearchButton");
            // A keyword that matches nobody must give an empty result, not the previous search's
            // list.
            Assert.True(_f.RunUntil(() => buddies.SearchBuddyList.Value.Length == 0), "a name matching nobody lists someone");

            // Accept Dave's request, then remove him again.
            _f.Do("click AddFriendButton");
            // Gives the request list time to fill, because RowOf needs Dave's row on screen.
            _f.RunUntil(() => false, 0.3f);
            _f.Do("click " + RowOf("Dave"));
            // On a request row this button accepts, so Dave's status must turn to Friends.
            _f.Do("click AddBuddyButton");
            Assert.True(_f.RunUntil(() => Find("Dave") != null && Find("Dave").BuddyStatus == BuddyStatus.Friends));
            _f.RunUntil(() => false, 0.3f);
            // Now Dave's row is a friend's row, and clicking its avatar opens the profile, whose
            // AddBuddyButton removes him.
            _f.Do("click " + RowOf("Dave") + "/AvatarImage");
            _f.Do("click AddBuddyButton");
            Assert.True(_f.RunUntil(() => Find("Dave") == null));
            MessageBroker.Default.Publish(SubPageMain.SubMainTab.Home);
        }
    
        [Fact]
        public void ChipsGoToABuddyOnlyFrom100Up()
        {
            Assert.True(_f.RunUntil(() => Find("Bob") != null));
            MessageBroker.Default.Publish(SubPageMain.SubMainTab.Friend);
            Assert.True(_f.RunUntil(() => _f.Do("show").Contains("NickNameText: Bob")));
            // The avatar opens Bob's profile, where the donate button is found.
            _f.Do("click " + RowOf("Bob") + "/AvatarImage");
            _f.Do("click DonateChipsButton");
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.DonateChips), 2));
            var view = Object.FindObjectOfType<DonateChipsView>();
            _f.Do("type DonateInputField 99");
            // An amount of 99 is below the floor of 100, so the OK button must stay disabled.
            Assert.False(view.OkButton.interactable);
            // An amount above the balance is cut to the balance, in what is asked and sent.
            var balance = ManageObjectFacade.HeroModel.Balance.Value;
            // The amount typed is 1000 above the balance, and the confirmation must offer exactly
            // the balance, written the same way the popup writes amounts.
            _f.Do("type DonateInputField " + (balance + 1000));
            _f.Do("click UIPopupDonateChips/View/OkButton");
            Assert.Contains("Give " + Assets.Scripts.Util.StringTableHelper.CurrencyFormatString(balance, Assets.Scripts.Util.CurrencyFormat.Contraction) + " to Bob?", _f.Do("show"));
            // Closes that confirmation without sending, so the field can be retyped.
            SystemAlert.LastClose();
            _f.Do("type DonateInputField 500");
            Assert.True(view.OkButton.interactable);
            _f.Do("click UIPopupDonateChips/View/OkButton");
            // The first OK asks for confirmation, and this second OK, on the alert, sends the
            // chips; the popup must then close within 3.
            _f.Do("click SystemAlert(Clone)/OkButton");
            Assert.True(_f.RunUntil(() => !_f.IsOpen(PopupStyle.DonateChips), 3));
            // The profile may still be open underneath, so it is closed if needed, which leaves
            // the next test at a bare screen.
            if (_f.IsOpen(PopupStyle.OtherProfile)) _f.Do("click View/CloseButton");
            Assert.False(_f.IsOpen(PopupStyle.OtherProfile));
            MessageBroker.Default.Publish(SubPageMain.SubMainTab.Home);
        }
    

        [Fact]
        public void ARequestIsDeclinedFromTheRequestList()
        {
            var buddies = ManageObjectFacade.BuddyManager;
            // Waits for Erin's request to be loaded, because Find is used below to get her user
            // id.
            Assert.True(_f.RunUntil(() => buddies.InvitedBuddyList.Value != null && buddies.InvitedBuddyList.Value.Any(b => b.NickName == "Erin")));
            MessageBroker.Default.Publish(SubPageMain.SubMainTab.Friend);
            Assert.True(_f.RunUntil(() => Object.FindObjectOfType<SubMainFriend>() != null));
            _f.Do("click AddFriendButton");
            var erin = Find("Erin").UserId;
            // Rows are matched by user id rather than by text, so the row must belong to Erin's
            // request.
            Assert.True(_f.RunUntil(() => Object.FindObjectsOfType<UIItemWaitingBuddy>().Any(r => r.UserId == erin), 2));
            Assert.Contains("Erin", _f.Do("show"));
            _f.Do("click " + RowOf("Erin") + "/DeclineButton");
            // The decline must remove her from BuddyList and also from the invited list.
            Assert.True(_f.RunUntil(() => Find("Erin") == null && buddies.InvitedBuddyList.Value.All(b => b.NickName != "Erin"), 3));
            MessageBroker.Default.Publish(SubPageMain.SubMainTab.Home);
        }

        /// <summary>
        /// Frank, Carol's new buddy, writes to her; at her login only his last message is held, and opening his chat loads the
        /// rest, which reads in the order sent. Alice logs in again after.
        /// </summary>
        [Fact]
        public void AFriendsHistoryReadsInTheOrderSentAtTheNextLogin()
        {
            // Both sessions are disposed when the using block ends, before the main client logs in
            // as Carol.
            using (var frank = new SecondClient(_f, "frank", "frank123"))
            using (var carol = new SecondClient(_f, "carol", "carol123"))
            {
                // Takes the first search hit as the account, so each keyword must find that player
                // first.
                var carolId = frank.Ask<SearchBuddyResponse>(frank.Session, (int)WeltadorClientSessionEnum.SearchBuddy, new SearchBuddyRequest { Keyword = "Carol" }).SearchList[0].UserId;
                var frankId = carol.Ask<SearchBuddyResponse>(carol.Session, (int)WeltadorClientSessionEnum.SearchBuddy, new SearchBuddyRequest { Keyword = "Frank" }).SearchList[0].UserId;
                frank.Ask<RequestAddBuddyResponse>(frank.Session, (int)WeltadorClientSessionEnum.RequestAddBuddy, new RequestAddBuddyRequest { TargetUserId = carolId });
                // A request followed by an acceptance makes Frank and Carol buddies before any
                // message is sent.
                carol.Ask<AcceptAddBuddyResponse>(carol.Session, (int)WeltadorClientSessionEnum.AcceptAddBuddy, new AcceptAddBuddyRequest { TargetUserId = frankId });
                // The messages are sent one at a time, and each waits for its response, so the
                // order sent is first, second, third.
                foreach (var text in new[] { "first", "second", "third" })
                    frank.Ask<SendBuddyMessageResponse>(frank.Session, (int)WeltadorClientSessionEnum.SendBuddyMessage, new SendBuddyMessageRequest { ReceiveUserId = carolId, Message = text });
            }
            _f.LogIn("carol", "carol123", "Carol");
            _f.Do("toggle FriendToggle");
            Assert.True(_f.RunUntil(() => _f.Do("show").Contains("TargetObject_0/NickNameText: Frank")));
            _f.Do("click " + RowOf("Frank"));
            var chat = Object.FindObjectOfType<ChattingZone>().ChattingView.VLayoutTransform;
            // The result is not asserted, because a wrong count also fails the equality check
            // below.
            _f.RunUntil(() => chat.GetComponentsInChildren<UIItemChatMessage>().Length == 3);
            // Takes the last Text in each message item as its message text.
            var texts = chat.GetComponentsInChildren<UIItemChatMessage>().Select(m => m.GetComponentsInChildren<UnityEngine.UI.Text>().Last().text).ToArray();
            MessageBroker.Default.Publish(SubPageMain.SubMainTab.Home);
            // Logs back in as Alice before asserting, so that a failed assertion still leaves the
            // fixture on the account the other tests expect.
            _f.LogIn("alice", "alice123", "Alice");
            Assert.Equal(new[] { "first", "second", "third" }, texts);
        }

        /// <summary>
        /// Carol, online beside Alice, asks her and takes it back, accepts her request and writes to her: each shows on her screen
        /// at once (the request count, the search's button, the open chat), without a new login. She removes her after.
        /// </summary>
        [Fact]
        public void AnOnlineBuddysRequestAnswerAndLineShowAtOnce()
        {
            using (var carol = new SecondClient(_f, "carol", "carol123"))
            {
                // Alice's own id, the target of all of Carol's requests.
                var alice = ManageObjectFacade.HeroModel.UserId;
                MessageBroker.Default.Publish(SubPageMain.SubMainTab.Friend);
                Assert.True(_f.RunUntil(() => _f.Do("show").Contains("FriendListZone/WaitingCountText")));
                // The pending count before Carol acts, the base for the count text checked below.
                var waiting = ManageObjectFacade.BuddyManager.InvitedBuddyList.Value.Length;
                carol.Ask<RequestAddBuddyResponse>(carol.Session, (int)WeltadorClientSessionEnum.RequestAddBuddy, new RequestAddBuddyRequest { TargetUserId = alice });
                // The count must rise by one with no new login, and must fall back once the
                // request is cancelled.
                Assert.True(_f.RunUntil(() => _f.Do("show").Contains("FriendListZone/WaitingCountText: " + (waiting + 1)), 3));
                carol.Ask<CancelAddBuddyResponse>(carol.Session, (int)WeltadorClientSessionEnum.CancelAddBuddy, new CancelAddBuddyRequest { TargetUserId = alice });
                Assert.True(_f.RunUntil(() => _f.Do("show").Contains("FriendListZone/WaitingCountText: " + waiting), 3));

                _f.Do("click OnlinePlayerButton");
                _f.Do("type SearchInput Car");
                _f.Do("click SearchButton");
                Assert.True(_f.RunUntil(() => _f.Do("show").Contains("Player0/NickNameText: Carol")));
                _f.Do("click Player0");
                _f.Do("click AddBuddyButton");
                // Alice's request is now waiting, and Carol accepts it from her own session.
                Assert.True(_f.RunUntil(() => Find("Carol") != null && Find("Carol").BuddyStatus == BuddyStatus.SentfriendWaiting));
                carol.Ask<AcceptAddBuddyResponse>(carol.Session, (int)WeltadorClientSessionEnum.AcceptAddBuddy, new AcceptAddBuddyRequest { TargetUserId = alice });
                _f.RunUntil(() => false, 0.5f);
                _f.Do("click Player0");
                // Once Carol has accepted, the same profile button must offer removal.
                Assert.Contains("AddBuddyButton/Label: Remove buddy", _f.Do("show"));
                _f.Do("click View/CloseButton");

                MessageBroker.Default.Publish(SubPageMain.SubMainTab.Friend);
                Assert.True(_f.RunUntil(() => _f.Do("show").Contains("NickNameText: Carol")));
                // Opens Carol's chat first, so her message has to reach the chat while it is
                // already open.
                _f.Do("click " + RowOf("Carol"));
                carol.Ask<SendBuddyMessageResponse>(carol.Session, (int)WeltadorClientSessionEnum.SendBuddyMessage, new SendBuddyMessageRequest { ReceiveUserId = alice, Message = "Still there?" });
                // The line must show as another player's message item within 3.
                Assert.True(_f.RunUntil(() => _f.Do("show").Contains("_messageItemOther(Clone)/_messageText: Still there?"), 3));
                carol.Ask<UnsubscribeBuddyResponse>(carol.Session, (int)WeltadorClientSessionEnum.UnsubscribeBuddy, new UnsubscribeBuddyRequest { TargetUserId = alice });
                // Carol's unsubscribe must take her out of BuddyList on this client by itself.
                Assert.True(_f.RunUntil(() => Find("Carol") == null, 3));
            }
            MessageBroker.Default.Publish(SubPageMain.SubMainTab.Home);
        }
    }
}
