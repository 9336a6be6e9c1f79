// Stands in for the game's databases: accounts, tokens, buddies, tables, tourneys and shop items, kept in memory and seeded with a few of each.
using System;
using System.Collections.Generic;
using System.Linq;
using Norsatix.Services.Protocol;
using Norsatix.Services.Protocol.Account;
using Norsatix.Services.Protocol.Config;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using Weltador.Common.Utilities;
using AccountContract = Norsatix.Services.Protocol.Account.Account;
using C = Weltador.Client.Protocol.Enum.WeltadorClientSessionCallbackEnum;

namespace GameServer
{
    public class Account
    {
        public uint Number;
        public string Name, Password, Email, NickName, StatusText = string.Empty, CountryCode = "EN";
        public long Balance, Ruby;
        public int AvatarId = 1, Level = 1;
        public bool Bot;
        /// <summary>The platform's refusal of this account's login (ACCOUNT_SUSPENDED, NOT_FOUND_CERTIFICATION, ...), if any.</summary>
        public string LoginError;
        public UserOptionFlag Options;
        public long DailyWinLoss, MaxDailyLoss = 100000;
        public DateTime BonusDay;
        public readonly Dictionary<Guid, BuddyStatus> Buddies = new Dictionary<Guid, BuddyStatus>();
        /// <summary>The last chat message read, by buddy.</summary>
        public readonly Dictionary<Guid, int> LastRead = new Dictionary<Guid, int>();
        public readonly List<GiftBoxItem> Gifts = new List<GiftBoxItem>();
        public readonly List<Ticket> Tickets = new List<Ticket>();

        public Guid Id { get { return GuidHelper.GenerateGuid(GuidHelper.GuidType.Player, 0, 0, Number); } }

        public AccountContract Contract()
        {
            return new AccountContract
            {
                UserId = Id, NickName = NickName, IsNickNameExists = !string.IsNullOrEmpty(NickName), AvatarId = AvatarId,
                CountryCode = CountryCode, BrandId = 1, AvatarType = "DEFAULT",
            };
        }
    }

    /// <summary>A shop item of the platform config; paid items are bought in a store, game items with ruby.</summary>
    public class ShopItem
    {
        public int Id;
        public string Name, MarketType, ItemType, Method, Currency;
        public long Amount, Bonus;
        public decimal Price;
    }

    public class State
    {
        /// <summary>The client's protocol version registered with the session server.</summary>
        public const string ProtocolVersion = "09289c7b-5e8f-3b98-e713-b54b0e0840f1";

        public readonly string Host;
        public readonly int TablePort;
        public readonly List<Peer> Peers = new List<Peer>();
        public readonly List<Account> Accounts = new List<Account>();
        /// <summary>Platform login tokens and access tokens, each naming its account.</summary>
        public readonly Dictionary<string, Account> Tokens = new Dictionary<string, Account>();
        public readonly Dictionary<string, Tuple<Account, Guid>> TableTokens = new Dictionary<string, Tuple<Account, Guid>>();
        public readonly Dictionary<Guid, GameTable> Tables = new Dictionary<Guid, GameTable>();
        public readonly List<TableType> TableTypes = new List<TableType>();
        public readonly List<BriefTourneyEntryInformation> Tourneys = new List<BriefTourneyEntryInformation>();
        public readonly Dictionary<Guid, List<Account>> TourneyPlayers = new Dictionary<Guid, List<Account>>();
        /// <summary>The sessions following a tourney's pushes, a started tourney's table, and the tickets players entered with.</summary>
        public readonly Dictionary<Guid, List<Peer>> TourneyFollowers = new Dictionary<Guid, List<Peer>>();
        public readonly Dictionary<Guid, GameTable> TourneyTables = new Dictionary<Guid, GameTable>();
        public readonly Dictionary<Tuple<Guid, Guid>, Ticket> TourneyTickets = new Dictionary<Tuple<Guid, Guid>, Ticket>();
        /// <summary>The rebuys each player of a tourney took, and those who took its add-on, by (tourney, user).</summary>
        public readonly Dictionary<Tuple<Guid, Guid>, int> TourneyRebuys = new Dictionary<Tuple<Guid, Guid>, int>();
        public readonly HashSet<Tuple<Guid, Guid>> TourneyAddOns = new HashSet<Tuple<Guid, Guid>>();
        public readonly List<TourneyBrand> Brands = new List<TourneyBrand> { new TourneyBrand { TourneyBrandId = 1, JoinType = TourneyJoinType.Public } };
        public readonly List<TicketTemplate> TicketTemplates = new List<TicketTemplate>
        {
            new TicketTemplate { Id = 1, Name = "Daily Freeroll Ticket", Names = new List<LocaleNameInfo> { new LocaleNameInfo { CountryCode = "EN", Name = "Daily Freeroll Ticket" } } },
        };
        public readonly List<BuddyMessageInfo> Messages = new List<BuddyMessageInfo>();
        public readonly HashSet<string> Orders = new HashSet<string>();
        public readonly List<ShopItem> Items = new List<ShopItem>
        {
            new ShopItem { Id = 1, Name = "10,000 Chips", MarketType = "Stripe", ItemType = "Chips", Method = "CHIP", Currency = "USD", Amount = 10000, Bonus = 1000, Price = 0.99m },
            new ShopItem { Id = 2, Name = "100 Ruby", MarketType = "Stripe", ItemType = "Ruby", Method = "CHIP", Currency = "USD", Amount = 100, Price = 4.99m },
            new ShopItem { Id = 3, Name = "10,000 Chips", MarketType = "GooglePlay", ItemType = "Chips", Method = "CHIP", Currency = "USD", Amount = 10000, Price = 0.99m },
            new ShopItem { Id = 4, Name = "10,000 Chips", MarketType = "AppStore", ItemType = "Chips", Method = "CHIP", Currency = "USD", Amount = 10000, Price = 0.99m },
            new ShopItem { Id = 11, Name = "50,000 Chips", MarketType = "Platform", ItemType = "Chips", Method = "RUBY", Currency = "USD", Amount = 50000, Price = 10 },
        };
        public readonly PrivateTableConfig PrivateConfig = new PrivateTableConfig
        {
            Blinds = new List<PrivateTableBlind> { new PrivateTableBlind { Id = 1, SmallBlind = 1, BigBlind = 2 }, new PrivateTableBlind { Id = 2, SmallBlind = 5, BigBlind = 10 }, new PrivateTableBlind { Id = 3, SmallBlind = 25, BigBlind = 50 } },
            BuyIns = new List<PrivateTableBuyIn> { new PrivateTableBuyIn { Id = 1, Multiplier = 20, Available = PrivateTableAvailableLabel.Advanced }, new PrivateTableBuyIn { Id = 2, Multiplier = 50, Available = PrivateTableAvailableLabel.Advanced }, new PrivateTableBuyIn { Id = 3, Multiplier = 100, Available = PrivateTableAvailableLabel.Advanced }, new PrivateTableBuyIn { Id = 4, Multiplier = 200 } },
            Fees = new List<PrivateTableFee> { new PrivateTableFee { Id = 1, Value = 0 }, new PrivateTableFee { Id = 2, Value = 0.05f } },
            MaxPlayers = new List<PrivateTableMaxPlayer> { new PrivateTableMaxPlayer { Id = 1, Value = 2 }, new PrivateTableMaxPlayer { Id = 2, Value = 6 }, new PrivateTableMaxPlayer { Id = 3, Value = 7 }, new PrivateTableMaxPlayer { Id = 4, Value = 9 } },
            TimeBetting = new List<PrivateTableTimeBetting> { new PrivateTableTimeBetting { Id = 1, Value = 15 }, new PrivateTableTimeBetting { Id = 2, Value = 20 }, new PrivateTableTimeBetting { Id = 3, Value = 30 } },
            DecayTime = 24,
            ManagerInfo = new PrivateTableManagerInfo { MaxCreatePrivateTablePerUser = 3, MaxPrivateTablePlayers = 9 },
        };
        /// <summary>Starts the hand loop of a table made after start-up (private and practice tables).</summary>
        public Action<GameTable> StartTable = t => { };

        private uint _nextNumber = 1001, _nextBot = 9001;

        public State(string host, int tablePort)
        {
            Host = host;
            TablePort = tablePort;
            var alice = AddAccount("alice", "alice123", "Alice", 100000);
            alice.Email = "alice@example.com";
            var bob = AddAccount("bob", "bob123", "Bob", 100000);
            alice.Buddies[bob.Id] = bob.Buddies[alice.Id] = BuddyStatus.Friends;
            AddAccount("carol", "carol123", "Carol", 100000);
            var dave = AddAccount("dave", "dave123", "Dave", 100000);
            alice.Buddies[dave.Id] = BuddyStatus.WaitingYouFriend;
            dave.Buddies[alice.Id] = BuddyStatus.SentfriendWaiting;
            var erin = AddAccount("erin", "erin123", "Erin", 100000);
            alice.Buddies[erin.Id] = BuddyStatus.WaitingYouFriend;
            erin.Buddies[alice.Id] = BuddyStatus.SentfriendWaiting;
            AddAccount("guest_user01", "guest01", null, 10000);
            // Under 100 chips (the free chips), with a second gift (take all).
            var frank = AddAccount("frank", "frank123", "Frank", 50);
            frank.Gifts.Add(new GiftBoxItem { ItemId = frank.Number * 10 + 1, GiftType = PlatformGiftType.Donate, ItemType = PlatformItemType.Chips, ItemName = "Chips", Amount = 500, Sender = "Alice", AcquisitionAt = DateTime.UtcNow, ExpiredDate = DateTime.UtcNow.AddDays(30) });
            AddAccount("fb:fb1001", null, "Fiona", 100000);
            foreach (var refused in new[] { "ACCOUNT_SUSPENDED", "NOT_FOUND_CERTIFICATION", "EXPIRED_CERTIFICATION" })
                AddAccount(refused.ToLowerInvariant(), "refused1", null, 0).LoginError = refused;
            Messages.Add(new BuddyMessageInfo { ChannelId = SessionServer.Channel(alice.Id, bob.Id), ChatSeq = 1, SenderUserId = bob.Id, Message = "Good game, you IDIOT!", ChatTime = DateTime.UtcNow.AddHours(-1) });
            AddTable(AddType(1, "NL Hold'em 1/2", GameType.Holdem, 6, 1, 2, TableInformationType.Ring), "Lisbon", true);
            AddTable(AddType(2, "NL Hold'em 5/10", GameType.Holdem, 9, 5, 10, TableInformationType.Ring), "Oslo", true);
            AddTable(AddType(3, "NL Hold'em 25/50", GameType.Holdem, 6, 25, 50, TableInformationType.Ring), "Kyoto", true);
            AddTable(AddType(4, "PL Omaha 10/20", GameType.Omaha, 6, 10, 20, TableInformationType.Ring), "Quito", true);
            var now = DateTime.UtcNow;
            AddPrivateTable(bob, "Bob Home Game", false);
            AddPrivateTable(bob, "Bob Invite Table", false).Members[alice.Id] = TableMemberState.Invited;
            AddPrivateTable(bob, "Bob Friday Game", false).Members[alice.Id] = TableMemberState.Invited;
            AddPrivateTable(alice, "Alice Home Game", false).Members[bob.Id] = TableMemberState.Joined;
            AddTourney("Sunday Million", TourneyEntryStatus.Announced, now.AddHours(2), 1000, 100);
            AddTourney("Hourly Turbo", TourneyEntryStatus.RegistrationStarted, now.AddMinutes(30), 100, 10);
            AddTourney("Daily Freeroll", TourneyEntryStatus.Running, now.AddMinutes(-20), 0, 0);
            AddTourney("Saturday Deepstack", TourneyEntryStatus.Completed, now.AddDays(-1), 500, 50);
            // Starts as soon as a second player joins the bot already in.
            var sprint = AddTourney("Heads-Up Sprint", TourneyEntryStatus.RegistrationStarted, now.AddMinutes(10), 50, 5);
            sprint.Configuration.MaxPlayers = 2;
            // Two rebuys in level 1, one add-on in level 2.
            sprint.RebuyCount = 2;
            sprint.RebuyPeriodLevel = 1;
            sprint.RebuyChips = sprint.AddOnChips = 1500;
            sprint.RebuyAmount = sprint.AddOnAmount = 50;
            sprint.RebuyFee = sprint.AddOnFee = 5;
            TourneyPlayers[sprint.Id].Add(AddBot());
            sprint.RegisteredPlayers = 1;
            // Another like it, without rebuys (for the max-table popup).
            var dash = AddTourney("Heads-Up Dash", TourneyEntryStatus.RegistrationStarted, now.AddMinutes(15), 50, 5);
            dash.Configuration.MaxPlayers = 2;
            TourneyPlayers[dash.Id].Add(AddBot());
            dash.RegisteredPlayers = 1;
        }

        public Account AddAccount(string name, string password, string nickName, long balance)
        {
            var account = new Account { Number = _nextNumber++, Name = name, Password = password, Email = name, NickName = nickName, Balance = balance, Ruby = 50 };
            account.Gifts.Add(new GiftBoxItem { ItemId = account.Number * 10, GiftType = PlatformGiftType.RubyBackEvent, ItemType = PlatformItemType.Chips, ItemName = "Welcome chips", Amount = 5000, Sender = "Poker", Message = "Welcome!", AcquisitionAt = DateTime.UtcNow, ExpiredDate = DateTime.UtcNow.AddDays(30) });
            account.Tickets.Add(new Ticket { Id = Guid.NewGuid(), TicketTemplateId = 1, ExpirationTime = DateTime.UtcNow.AddDays(7) });
            Accounts.Add(account);
            return account;
        }

        public Account AddBot()
        {
            var bot = new Account { Number = _nextBot, Name = "bot" + _nextBot, NickName = "Robo" + (_nextBot++ - 9000), Bot = true, AvatarId = 2 };
            Accounts.Add(bot);
            return bot;
        }

        public Account Find(Guid id)
        {
            return Accounts.FirstOrDefault(a => a.Id == id);
        }

        public Account FindByName(string name)
        {
            return name == null ? null : Accounts.FirstOrDefault(a => !a.Bot && (string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(a.Email, name, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>The account's chips, ruby and level, pushed to its lobby sessions after its wallet changed.</summary>
        public void PushBalance(Account a)
        {
            Push(a, (int)C.NotifyBalance, new NotifyBalanceParameter { UserId = a.Id, Balance = a.Balance, Ruby = a.Ruby, CurrentLevel = a.Level, MaxLevel = 50 });
        }

        /// <summary>A push to the account's lobby sessions.</summary>
        public void Push(Account a, int id, object notify)
        {
            foreach (var p in Peers.Where(p => p.Account == a && p.Table == null).ToList())
                p.Send(id, notify);
        }

        public string IssueToken(Account account)
        {
            var token = Guid.NewGuid().ToString("N");
            Tokens[token] = account;
            return token;
        }

        /// <summary>The private tables a user is a member of, invited to or asking to join, each with that state.</summary>
        public List<UserTable> UserTables(Guid userId)
        {
            return Tables.Values.Where(t => !t.Closed && t.Info.TableForPrivate != null && t.Members.ContainsKey(userId)).Select(t => new UserTable { Table = t.Info, State = t.Members[userId] }).ToList();
        }

        public TableType AddType(uint id, string name, GameType gameType, uint maxPlayers, long smallBlind, long bigBlind, TableInformationType category)
        {
            var type = new TableType
            {
                Id = id, Name = name, GameType = gameType, GameBuyInType = GameBuyInType.Normal, MaxPlayers = maxPlayers, Category = category, JoinType = JoinGameType.Manual,
                // Each cash stake of a game type is a stage of its own (the lobby pairs Hold'em and Omaha by stage).
                StageId = category == TableInformationType.Ring ? TableTypes.Count(t => t.GameType == gameType) + 1 : 1,
                Stake = new Stake { SmallBlind = smallBlind, BigBlind = bigBlind, MinBuyIn = bigBlind * 20, MaxBuyIn = bigBlind * 100 },
            };
            if (category == TableInformationType.Ring)
                TableTypes.Add(type);
            return type;
        }

        public GameTable AddTable(TableType type, string name, bool withBot)
        {
            var table = new GameTable(this, type, name);
            Tables[table.Id] = table;
            if (withBot)
                table.SeatBot(AddBot());
            return table;
        }

        /// <summary>A private table of the owner's, 1/2 blinds, six seats.</summary>
        public GameTable AddPrivateTable(Account owner, string name, bool isAutoRegister)
        {
            var table = AddTable(AddType(0, "Private", GameType.Holdem, 6, 1, 2, TableInformationType.Private), name, false);
            table.Info.Topic = name + " topic";
            table.Info.TableForPrivate = new TableForPrivate { Owner = owner.Contract(), CoverImageId = 1, IsAutoRegister = isAutoRegister, TimeBetting = 15 };
            table.Members[owner.Id] = TableMemberState.Registered;
            table.Info.MemberCount = 1;
            return table;
        }

        private TourneyEntryInformation AddTourney(string name, TourneyEntryStatus status, DateTime start, long buyIn, long fee)
        {
            var tourney = new TourneyEntryInformation
            {
                Id = Guid.NewGuid(), Name = name, Names = new List<LocaleNameInfo> { new LocaleNameInfo { CountryCode = "EN", Name = name } },
                TourneyBrandId = 1, BrandName = "Weltador", Status = status, AllowBuyInTypes = TourneyBuyInType.Cash | TourneyBuyInType.Ticket, BuyIn = buyIn, EntranceFee = fee,
                TicketTemplateList = new List<int> { 1 }, CanRegister = status == TourneyEntryStatus.RegistrationStarted, Guaranteed = buyIn * 100, PrizeSummary = new PrizeSummary(),
                Configuration = new TourneyConfiguration { GameType = (int)GameType.Holdem, GameLimitType = (int)GameLimitType.NoLimit, StartingChips = 1500, MinPlayers = 2, MaxPlayers = 180 },
                LifeCycleData = new TourneyLifeCycleData { RegistrationTime = start.AddHours(-1), StartTime = start, EndTime = status == TourneyEntryStatus.Completed ? start.AddHours(3) : default(DateTime), SeatingDuration = TimeSpan.FromMinutes(5) },
            };
            Tourneys.Add(tourney);
            TourneyPlayers[tourney.Id] = new List<Account>();
            return tourney;
        }

        public TourneyBlindStructureInformation BlindStructure()
        {
            return new TourneyBlindStructureInformation
            {
                Items = Enumerable.Range(1, 10).Select(level => new TourneyBlindStructureItem { Level = level, SmallBlind = 10L << (level - 1), BigBlind = 20L << (level - 1), Ante = level > 3 ? 5L << (level - 1) : 0, Duration = TimeSpan.FromMinutes(10) }).ToList(),
                BreakInformation = new TourneyBreakInformation { Type = TourneyBreakType.Level, Level = 5, Duration = TimeSpan.FromMinutes(5) },
            };
        }
    }
}
