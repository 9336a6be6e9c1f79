// Rules of the tourney view model and service, without a client: registration, rebuy/add-on levels, tourney kinds,
// blind level, places, prize pool; the service's lists, time windows, ordering and ticket names.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Services;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol;
using Norsatix.Services.Protocol.Account;
using UnityEngine;
using Weltador.Common;
using Xunit;

namespace Tests.Tourney
{
    public class TourneyRuleTests
    {
        /// <summary>
        /// Initialize runs only on a TimeZoneService made here; one the client already made is left
        /// as it is.
        /// </summary>
        public TourneyRuleTests()
        {
            // The globals the models read; when the client already runs in this process, its own.
            if (ManageObjectFacade.HeroModel == null) ManageObjectFacade.HeroModel = new HeroModel();
            if (ManageObjectFacade.TimeZoneService == null)
            {
                ManageObjectFacade.TimeZoneService = new TimeZoneService();
                ManageObjectFacade.TimeZoneService.Initialize();
            }
        }

        /// <summary>
        /// A tourney view model with a fresh id in the given status; the remaining arguments are
        /// fixed.
        /// </summary>
        static TourneyViewModel Model(TourneyEntryStatus status)
        {
            return new TourneyViewModel(Guid.NewGuid(), "T", null, 1, "Brand", TourneyType.Normal, status);
        }

        /// <summary>
        /// Levels 1..n with blinds scaled by the level and 10 minutes each. For example, level 3
        /// has blinds 30/60.
        /// </summary>
        static TourneyBlindStructureInformation Structure(int levels)
        {
            return new TourneyBlindStructureInformation
            {
                Items = Enumerable.Range(1, levels).Select(l => new TourneyBlindStructureItem { Level = l, SmallBlind = 10 * l, BigBlind = 20 * l, Duration = TimeSpan.FromMinutes(10) }).ToList(),
            };
        }

        /// <summary>
        /// The hero's relation to the tourney in each CanRegister case.
        /// </summary>
        public enum Hero { None, Registered, DroppedOut, Listed, InTheMoney }

        [Theory]
        [InlineData(TourneyEntryStatus.RegistrationStarted, true, 0, 0, Hero.None, true)]
        [InlineData(TourneyEntryStatus.RegistrationStarted, false, 0, 0, Hero.None, false)]
        [InlineData(TourneyEntryStatus.Announced, true, 0, 0, Hero.None, false)]
        [InlineData(TourneyEntryStatus.Completed, true, 4, 1, Hero.None, false)]
        [InlineData(TourneyEntryStatus.Running, true, 0, 1, Hero.None, false)]
        [InlineData(TourneyEntryStatus.Running, true, 4, 4, Hero.None, true)]
        [InlineData(TourneyEntryStatus.Running, true, 4, 5, Hero.None, false)]
        [InlineData(TourneyEntryStatus.RegistrationStarted, true, 0, 0, Hero.Registered, false)]
        [InlineData(TourneyEntryStatus.RegistrationStarted, true, 0, 0, Hero.DroppedOut, false)]
        [InlineData(TourneyEntryStatus.RegistrationStarted, true, 0, 0, Hero.Listed, false)]
        [InlineData(TourneyEntryStatus.Running, true, 4, 2, Hero.InTheMoney, false)]
        public void CanRegister_follows_status_server_flag_late_registration_and_the_hero(TourneyEntryStatus status, bool byServer, int lateLevel, int blindLevel, Hero hero, bool expected)
        {
            // Built in another status, so that the change to the real one recomputes the flag on the next frame.
            var model = Model(status == TourneyEntryStatus.Announced ? TourneyEntryStatus.Completed : TourneyEntryStatus.Announced);
            // CanRegister is seeded with the opposite of the expected value, so a pass proves the
            // flag was recomputed and not just left alone.
            model.CanRegister.Value = !expected;
            model.LateRegistration = lateLevel;
            model.BlindLevel.Value = blindLevel;
            model.CanRegisterByServer.Value = byServer;
            model.IsRegistered.Value = hero == Hero.Registered;
            model.IsDroppedOut.Value = hero == Hero.DroppedOut;
            model.IsInTheMoney.Value = hero == Hero.InTheMoney;
            // Listed puts the hero among AllPlayers without setting any of the hero's flags.
            if (hero == Hero.Listed)
                model.AllPlayers.Add(ManageObjectFacade.HeroModel.UserId, new TourneyPlayerViewModel { UserId = ManageObjectFacade.HeroModel.UserId });
            model.TourneyEntryStatus.Value = status;
            // The recompute happens on a frame, so one frame is run before the assert.
            PlayerLoop.RunFrame();
            // Rows: while Running, late level 4 allows registration at blind level 4 but not 5.
            // Late level 0 allows none. Completed never allows it. A registered, dropped-out,
            // listed or in-the-money hero never can.
            Assert.Equal(expected, model.CanRegister.Value);
        }

        [Theory]
        [InlineData(0, false, true, false)]
        [InlineData(1, true, true, false)]
        [InlineData(6, true, true, false)]
        [InlineData(7, false, false, false)]
        [InlineData(8, false, false, true)]
        public void Rebuy_and_add_on_levels_against_a_rebuy_period_of_six(int level, bool rebuy, bool addOnUnder, bool addOnOver)
        {
            var model = Model(TourneyEntryStatus.Running);
            model.RebuyPeriodLevel = 6;
            // With no current blind structure set, nothing counts as a rebuy level.
            Assert.False(model.IsRebuyLevel());
            model.CurrentBlindStructure.Value = new TourneyBlindStructureItem { Level = level };
            // With a period of 6: levels 1–6 are rebuy and add-on reserve levels, and 0–6 are
            // under the add-on level. Level 7 is neither under nor over, and from level 8 on is
            // over.
            Assert.Equal(rebuy, model.IsRebuyLevel());
            Assert.Equal(rebuy, model.IsAddOnReserveLevel());
            Assert.Equal(addOnUnder, model.IsAddOnUnderLevel());
            Assert.Equal(addOnOver, model.IsAddOnOverLevel());
        }

        [Theory]
        [InlineData(0, 0, PayOutType.EntryBase, 0, 0, true, false, false, false, false)]
        [InlineData(100, 0, PayOutType.Satellite, 0, 0, false, true, false, false, false)]
        [InlineData(0, 10, PayOutType.None, 3, 0, false, false, true, false, false)]
        [InlineData(100, 10, PayOutType.EntryBase, 3, 1500, false, false, true, true, false)]
        [InlineData(100, 10, PayOutType.EntryBase, 999, 1500, false, false, true, true, true)]
        [InlineData(100, 10, PayOutType.EntryBase, 0, 1500, false, false, false, false, false)]
        public void Tourney_kinds(long buyIn, long fee, PayOutType payOut, int rebuyCount, long addOnChips, bool freeroll, bool satellite, bool rebuy, bool addOn, bool unlimited)
        {
            var model = Model(TourneyEntryStatus.Announced);
            model.BuyIn = buyIn;
            model.EntranceFee = fee;
            model.PayOutType = payOut;
            model.RebuyCount = rebuyCount;
            model.AddOnChips = addOnChips;
            // Rows: a freeroll has buy-in and fee both 0. Satellite comes from PayOutType alone.
            // Rebuy needs RebuyCount > 0. Add-on needs AddOnChips with rebuys (1500 chips with no
            // rebuys gives false). A RebuyCount of 999 reads as unlimited while 3 does not.
            Assert.Equal(new[] { freeroll, satellite, rebuy, addOn, unlimited },
                new[] { model.IsFreeroll, model.IsSatellite, model.IsRebuyTourney, model.IsAddOnTourney, model.IsUnlimitedRebuyTourney });
        }

        [Theory]
        [InlineData(3, 3, true)]
        [InlineData(1, 1, true)]
        [InlineData(0, 0, false)]
        [InlineData(11, 0, false)]
        public void Blind_level_from_the_one_based_structure_id(int id, int expectedLevel, bool changes)
        {
            var start = new DateTime(2026, 1, 1, 12, 0, 0, DateTimeKind.Utc);
            var model = Model(TourneyEntryStatus.Running);
            model.StartTime = start;
            model.BlindStructureInformation.Value = Structure(10);
            // The id is one-based, so id 3 gives level 3. Ids 0 and 11, outside a 10-level
            // structure, change nothing: the level stays 0 and no structure is picked.
            model.UpdateFrom(new NotifyTourneyDetailChanged { CurrentBlindStructureId = id, StartTime = start.AddMinutes(40) });
            Assert.Equal(expectedLevel, model.BlindLevel.Value);
            Assert.Equal(changes, model.CurrentBlindStructure.Value != null);
            if (changes)
                // From level 2 on the next level counts from the current level's start, level 1 from the tourney's start.
                Assert.Equal((expectedLevel > 1 ? start.AddMinutes(40) : start).AddMinutes(10), model.NextBlindTime.Value);
        }

        [Theory]
        [InlineData(0, 1)]
        [InlineData(4, 4)]
        [InlineData(14, 10)]
        public void A_new_blind_structure_picks_the_current_level_clamped(int blindLevel, int expectedLevel)
        {
            var model = Model(TourneyEntryStatus.Running);
            model.BlindLevel.Value = blindLevel;
            model.UpdateFrom(Structure(10));
            // Level 0 is raised to 1, and 14 is capped at the last of 10 levels.
            Assert.Equal(expectedLevel, model.CurrentBlindStructure.Value.Level);
        }

        [Fact]
        public void Places_share_equal_stacks_and_dropped_players_keep_theirs()
        {
            var model = Model(TourneyEntryStatus.Running);
            var ids = Enumerable.Range(0, 5).Select(_ => Guid.NewGuid()).ToArray();
            var chips = new long?[] { 500, 300, 300, 100, 0 };
            for (var i = 0; i < ids.Length; i++)
                model.UpdatePlayer(new MutableTourneyPlayer { UserId = ids[i], Chips = chips[i], Place = i == 4 ? 9 : (int?)null, IsDroppedOut = i == 4 });
            model.UpdateAllPlayersPlace();
            // Chips 500, 300, 300, 100 give places 1, 2, 2, 4: tied stacks share a place and the
            // next one skips past them. The dropped player keeps the place 9 the update gave it.
            Assert.Equal(new[] { 1, 2, 2, 4, 9 }, ids.Select(id => model.GetTourneyPlayer(id).Place.Value));
        }

        [Fact]
        public void Prize_pool_counts_each_place_of_a_range_and_drops_fractions()
        {
            var model = Model(TourneyEntryStatus.Running);
            model.UpdateFrom(new NotifyTourneyDetailChanged
            {
                PrizePools = new List<TourneyPrizePoolItem>
                {
                    new TourneyPrizePoolItem { PlaceBegin = 1, PlaceEnd = 1, Award = "500" },
                    new TourneyPrizePoolItem { PlaceBegin = 2, PlaceEnd = 2, Award = "300" },
                    new TourneyPrizePoolItem { PlaceBegin = 3, PlaceEnd = 5, Award = "100.7" },
                    new TourneyPrizePoolItem { PlaceBegin = 6, PlaceEnd = 6, Award = "ticket" },
                },
            });
            // One entry per place from 1 to 6, the ticket place included.
            Assert.Equal(6, model.PrizePools.Value.Length);
            // Awards 500 + 300 + 3 × 100 (100.7 loses its fraction) = 1100. "ticket" is not a
            // number and adds nothing.
            Assert.Equal(1100, model.TotalPrizePool.Value);
        }

        /// <summary>
        /// Brand 1 is the only brand Service registers; the end time defaults when not given.
        /// </summary>
        static BriefTourneyEntryInformation Entry(string name, TourneyEntryStatus status, DateTime start, DateTime end = default(DateTime), bool canRegister = false, int brand = 1)
        {
            return new BriefTourneyEntryInformation
            {
                Id = Guid.NewGuid(), Name = name, TourneyBrandId = brand, Status = status, CanRegister = canRegister,
                Configuration = new TourneyConfiguration(), LifeCycleData = new TourneyLifeCycleData { StartTime = start, EndTime = end },
            };
        }

        static TourneyService Service(params BriefTourneyEntryInformation[] entries)
        {
            var service = new TourneyService();
            // Brand 1 is registered as Public before the list is fed in as a server reply.
            service.TourneyBrands.Add(1, new TourneyBrand { TourneyBrandId = 1, JoinType = TourneyJoinType.Public });
            service.OnGetTourneyList(new GetTourneyListResponse { List = entries.ToList() });
            return service;
        }

        [Fact]
        public void Lists_split_open_and_recently_completed_tourneys_each_by_start_time()
        {
            var now = DateTime.UtcNow;
            var service = Service(
                Entry("late", TourneyEntryStatus.RegistrationStarted, now.AddHours(3)),
                Entry("running", TourneyEntryStatus.Running, now.AddHours(-1)),
                Entry("announced", TourneyEntryStatus.Announced, now.AddHours(1)),
                Entry("old", TourneyEntryStatus.Completed, now.AddDays(-8), now.AddHours(-170)),
                Entry("week", TourneyEntryStatus.Completed, now.AddDays(-7), now.AddHours(-167)),
                Entry("today", TourneyEntryStatus.Completed, now.AddHours(-5), now.AddHours(-2)),
                // An open tourney of an unknown brand is not listed (a completed one asks for the brands).
                Entry("unbranded", TourneyEntryStatus.Running, now, brand: 7));

            service.ResetSortedTourneys();
            // Only open tourneys of a known brand are listed, by start time: running (−1 h),
            // announced (+1 h), late (+3 h).
            Assert.Equal(new[] { "running", "announced", "late" }, service.SortedTourneys.Value.Select(t => t.TourneyName));
            // "week", which ended 167 h ago, falls inside seven days (168 h) while "old", at 170
            // h, does not. The two kept are ordered by start time.
            Assert.Equal(new[] { "week", "today" }, service.CompletedTourneys.Select(t => t.TourneyName));

            service.IncludeCompletedTourney.Value = true;
            service.ResetSortedTourneys();
            // With completed tourneys included, they come before the open ones.
            Assert.Equal(new[] { "week", "today", "running", "announced", "late" }, service.SortedTourneys.Value.Select(t => t.TourneyName));
        }

        [Fact]
        public void Registrable_tourneys_are_open_or_late_registering_and_start_within_a_day()
        {
            var now = DateTime.UtcNow;
            var late = Entry("late", TourneyEntryStatus.Running, now.AddMinutes(-30), canRegister: true);
            var service = Service(
                Entry("tomorrow", TourneyEntryStatus.RegistrationStarted, now.AddHours(25), canRegister: true),
                Entry("soon", TourneyEntryStatus.RegistrationStarted, now.AddHours(2), canRegister: true),
                late,
                Entry("closed", TourneyEntryStatus.Running, now.AddMinutes(-40)),
                Entry("announced", TourneyEntryStatus.Announced, now.AddHours(1)));
            // The service's own view model gets the CanRegister flag as well.
            service.GetTourney(late.Id).CanRegister.Value = true;

            service.UpdateCanRegistrationTourney();
            // "tomorrow" starts 25 h out, past a day. "closed" is running with no registration and
            // "announced" is not open. The rest are ordered by start: late (−30 min), then soon
            // (+2 h).
            Assert.Equal(new[] { "late", "soon" }, service.CanRegistrationTourneys.Value.Select(t => t.TourneyName));
        }

        [Fact]
        public void A_tourney_whose_registration_opens_joins_the_registrable_list()
        {
            var soon = Entry("soon", TourneyEntryStatus.Announced, DateTime.UtcNow.AddHours(2));
            var service = Service(soon);
            service.UpdateCanRegistrationTourney();
            Assert.Empty(service.CanRegistrationTourneys.Value);

            service.OnNotifyTourneyRegistration(new NotifyTourneyRegistration { TourneyId = soon.Id });
            // The registration notice alone adds the tourney, with no further call to
            // UpdateCanRegistrationTourney.
            Assert.Equal(new[] { "soon" }, service.CanRegistrationTourneys.Value.Select(t => t.TourneyName));
        }

        [Theory]
        [InlineData(CountryCode.KR, 1, "Freeroll-Ticket KO")]
        [InlineData(CountryCode.EN, 1, "Freeroll Ticket")]
        [InlineData(CountryCode.CN, 1, "Freeroll CN")]
        [InlineData(CountryCode.TW, 1, "Freeroll Ticket")]
        [InlineData(CountryCode.VN, 1, "Freeroll Ticket")]
        [InlineData(CountryCode.EN, 2, "Plain")]
        [InlineData(CountryCode.EN, 3, "")]
        public void Ticket_template_name_by_the_game_country(CountryCode country, int id, string expected)
        {
            var service = new TourneyService();
            // With no templates loaded, any id gives an empty name.
            Assert.Equal(string.Empty, service.GetTicketTemplateName(1));
            service.TicketTemplastes = new List<TicketTemplate>
            {
                new TicketTemplate { Id = 1, Name = "Freeroll Ticket", Names = new List<LocaleNameInfo>
                {
                    new LocaleNameInfo { CountryCode = null, Name = "no code" },
                    new LocaleNameInfo { CountryCode = "ko-KR", Name = "Freeroll-Ticket KO" },
                    new LocaleNameInfo { CountryCode = "zh-CN", Name = "Freeroll CN" },
                    new LocaleNameInfo { CountryCode = "zh-TW", Name = null },
                } },
                new TicketTemplate { Id = 2, Name = "Plain" },
            };
            // A settings model is created only if none exists and is cleared again afterwards. The
            // country code is restored in the finally block either way.
            var created = ManageObjectFacade.LastSettingInfoModel == null;
            if (created)
            {
                ManageObjectFacade.LastSettingInfoModel = new LastSettingInfoModel();
                ManageObjectFacade.LastSettingInfoModel.Initialize();
            }
            var option = ManageObjectFacade.LastSettingInfoModel.GameOption;
            var before = option.CountryCode;
            try
            {
                option.CountryCode = country;
                // KR and CN find their locale names. TW's entry has a null name and VN has no
                // entry, so both fall back to Name. The entry with a null code is never chosen. Id
                // 2 has no Names and gives Name; id 3 is unknown and gives an empty string.
                Assert.Equal(expected, service.GetTicketTemplateName(id));
            }
            finally
            {
                option.CountryCode = before;
                if (created) ManageObjectFacade.LastSettingInfoModel = null;
            }
        }
    }
}
