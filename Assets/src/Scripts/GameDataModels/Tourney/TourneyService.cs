/*
 * Keeps the client's list of tournaments in step with server responses and notifications, and
 * derives the ordered lists the lobby shows from it. Each tournament is a view model held in a
 * reactive dictionary keyed by its id. Handlers for list, brand, player, table and registration
 * messages add, update or remove these entries. Brand data is merged in separately, and
 * tournaments whose brand is not known yet are marked invalid until it arrives. The lists shown to
 * the player are rebuilt after one-frame batches of additions or removals, and after each status
 * change that the handlers apply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Common;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.UI;
using Assets.Scripts.Util;
using Assets.TableData;
using Norsatix.Services.Protocol;
using Weltador.Common;
using Weltador.Holdem;
using UniRx;
using UnityEngine;
using Debug = Assets.Scripts.Util.Debug;
using Facebook.Unity;
using Assets.Scripts.Platform;
using System.Text;
using Norsatix.Services.Protocol.Account;

namespace Assets.Scripts.GameDataModels.Tourney
{
    public class TourneyService : ManageObject.SimpleManageObject
    {
        /// <summary>
        /// Holds every known tournament keyed by its TourneyId, and is the single source for all
        /// the derived arrays below. Adding or removing an entry changes its count, which the
        /// subscription set up in Initialize listens for.
        /// </summary>
        private readonly ReactiveDictionary<Guid, TourneyViewModel> _tourneys = new ReactiveDictionary<Guid, TourneyViewModel>();
        /// <summary>
        /// Holds what the lobby list shows: the open tournaments, with the recent completed ones
        /// placed in front when IncludeCompletedTourney is true. It is null if
        /// IncludeCompletedTourney is true before the completed array has been built.
        /// </summary>
        public readonly ReactiveProperty<TourneyViewModel[]> SortedTourneys = new ReactiveProperty<TourneyViewModel[]>();
        /// <summary>
        /// Holds the tournaments open for entry that start within the 24-hour window, ordered by
        /// start time. UpdateCanRegistrationTourney rebuilds it.
        /// </summary>
        public readonly ReactiveProperty<TourneyViewModel[]> CanRegistrationTourneys = new ReactiveProperty<TourneyViewModel[]>();
        /// <summary>
        /// Is filled from outside this class; while it is null, GetTicketTemplateName returns an
        /// empty string.
        /// </summary>
        public List<TicketTemplate> TicketTemplastes;

        /// <summary>
        /// When this first becomes true, a one-time request for the tournament list with the
        /// completed flag is sent; later changes only recombine the arrays that already exist.
        /// </summary>
        public ReactiveProperty<bool> IncludeCompletedTourney = new ReactiveProperty<bool>();

        private TourneyViewModel[] _normalTourneys;
        private TourneyViewModel[] _completeTourneys;

        private CompositeDisposable _disposable = new CompositeDisposable();
        public ReactiveDictionary<int, TourneyBrand> TourneyBrands = new ReactiveDictionary<int, TourneyBrand>();
        /// <summary>
        /// Is set once the completed-inclusive list request has been sent, so toggling
        /// IncludeCompletedTourney again does not send the request again.
        /// </summary>
        private bool _isDoneRequestCompleted;
        /// <summary>
        /// Holds one entry per brand id and image type pair, as AddBrandImage enforces; the
        /// downloader started in StartDownloadBrand receives a copy of this list.
        /// </summary>
        public List<BrandImage> BrandImages = new List<BrandImage>();

        public IReadOnlyReactiveDictionary<Guid, TourneyViewModel> Tourneys { get { return _tourneys; } }
        /// <summary>
        /// Is a live view of the dictionary's values, not a snapshot, so any filter over it sees
        /// the current contents.
        /// </summary>
        private ICollection<TourneyViewModel> TourneyViewModels { get { return _tourneys.Values; } }

        public TourneyViewModel[] NormalTourneys
        {
            get { return _normalTourneys; }
        }

        public TourneyViewModel[] CompletedTourneys
        {
            get { return _completeTourneys; }
        }

        

        /// <summary>
        /// Finds the entry for the brand id and image type pair and loads its sprite by ImageName.
        /// It returns null when no entry matches, for example for a brand whose image URLs were all
        /// empty.
        /// </summary>
        private Sprite GetTourneyBrandIamge(int tourneyBrandId, TourneyBrandImageType tourneyBrnadImageType)
        {
            var foundImage = BrandImages.FirstOrDefault(image => image.Id.Equals(tourneyBrandId) && image.TourneyBrandImageType.Equals(tourneyBrnadImageType));
            return foundImage == null ? null : ResourceManager.LoadBrandSprite(foundImage.ImageName);
        }

        

        /// <summary>
        /// Picks the lobby image type that matches the running project version, PC or mobile; for
        /// any other version it returns null without a lookup.
        /// </summary>
        public Sprite GetTourneyLobbyBrandImage(int tourneyBrandId)
        {
            switch (ServiceProvider.Instance.ProjectVersion)
            {
                case ProjectVersion.TwoacePc:
                    return GetTourneyBrandIamge(tourneyBrandId, TourneyBrandImageType.LobbyPcImage);
                case ProjectVersion.TwoaceM:
                    return GetTourneyBrandIamge(tourneyBrandId, TourneyBrandImageType.LobbyMobileImage);
            }

            return null;
        }

        
        /// <summary>
        /// Works like GetTourneyLobbyBrandImage but picks the table image types.
        /// </summary>
        public Sprite GetTourneyTableBrandImage(int tourneyBrandId)
        {
            switch (ServiceProvider.Instance.ProjectVersion)
            {
                case ProjectVersion.TwoacePc:
                    return GetTourneyBrandIamge(tourneyBrandId, TourneyBrandImageType.TablePcImage);
                case ProjectVersion.TwoaceM:
                    return GetTourneyBrandIamge(tourneyBrandId, TourneyBrandImageType.TableMobileImage);
            }

            return null;
        }

        /// <summary>
        /// Resolves a ticket template's display name for the current game language, falling back to
        /// the template's default Name. It returns an empty string when the list is null or no
        /// template has the id.
        /// </summary>
        public string GetTicketTemplateName(int id)
        {
            if (TicketTemplastes == null)
            {
                return string.Empty;
            }

            var ticket = TicketTemplastes.Find(ticket1 => ticket1.Id.Equals(id));
            if (ticket != null)
            {
                if (ticket.Names != null)
                {
                    LocaleNameInfo fondName = null;
                    // Only four country codes pick a localized name; for any other code fondName
                    // stays null and the default Name is returned.
                    switch (ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode)
                    {
                        case Util.CountryCode.KR:
                            // Entries with a null code or name are skipped, and codes are
                            // lowercased before a substring test, so a code of "KO-KR" matches
                            // "ko".
                            fondName = ticket.Names.Where(name => name.CountryCode != null && name.Name != null).FirstOrDefault(name => name.CountryCode.ToLower().Contains("ko"));
                            break;
                        case Util.CountryCode.EN:
                            fondName = ticket.Names.Where(name => name.CountryCode != null && name.Name != null).FirstOrDefault(name => name.CountryCode.ToLower().Contains("en"));
                            break;
                        case Util.CountryCode.CN:
                            // Uses the full "zh-cn" and "zh-tw" tokens, so the two Chinese
                            // variants never match each other's entries.
                            fondName = ticket.Names.Where(name => name.CountryCode != null && name.Name != null).FirstOrDefault(name => name.CountryCode.ToLower().Contains("zh-cn"));
                            break;
                        case Util.CountryCode.TW:
                            fondName = ticket.Names.Where(name => name.CountryCode != null && name.Name != null).FirstOrDefault(name => name.CountryCode.ToLower().Contains("zh-tw"));
                            break;
                    }

                    return fondName == null ? ticket.Name : fondName.Name;
                }

                return ticket.Name;
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds a Guid whose first four bytes are the int's bytes in the platform's byte order
        /// and whose remaining twelve bytes are zero. Different ints therefore always give
        /// different Guids.
        /// </summary>
        public static Guid ToGuid(int value)
        {
            byte[] bytes = new byte[16];
            BitConverter.GetBytes(value).CopyTo(bytes, 0);
            return new Guid(bytes);
        }

        /// <summary>
        /// Rebuilds both the open and completed arrays from the dictionary and then republishes
        /// SortedTourneys. It must be called after any status change, because status changes do not
        /// alter the dictionary count.
        /// </summary>
        public void ResetSortedTourneys()
        {
            

            // Open tournaments are those Announced, RegistrationStarted or Running, sorted by
            // StartTime ascending.
            _normalTourneys = TourneyViewModels
                .Where(item =>
                    item.TourneyEntryStatus.Value == TourneyEntryStatus.Announced ||
                    item.TourneyEntryStatus.Value == TourneyEntryStatus.RegistrationStarted ||
                    item.TourneyEntryStatus.Value == TourneyEntryStatus.Running)
                .OrderBy(v => v.StartTime).ToArray();
            // Completed tournaments are kept only if they ended at most 168 hours before the
            // current server time. For example, one that ended 170 hours ago is dropped, while one
            // that ended 100 hours ago is kept.
            _completeTourneys =
                TourneyViewModels.Where(item => item.TourneyEntryStatus.Value == TourneyEntryStatus.Completed &&
                                                (ManageObjectFacade.TimeZoneService.GetServerDatetime() -
                                                 ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(item.EndTime))
                                                .TotalHours <= 168).OrderBy(v => v.StartTime).ToArray();

            ResetSortedTourneysByCompleted();
        }

        /// <summary>
        /// Republishes SortedTourneys from the two cached arrays without filtering the dictionary
        /// again.
        /// </summary>
        private void ResetSortedTourneysByCompleted()
        {
            if (IncludeCompletedTourney.Value)
            {
                // Completed entries come first, then the open ones, and each part keeps its own
                // StartTime order.
                SortedTourneys.Value =
                    _completeTourneys == null ? null : _completeTourneys.Concat(_normalTourneys).ToArray();
            }
            else
            {
                SortedTourneys.Value = _normalTourneys;
            }
        }

        /// <summary>
        /// Selects tournaments that are RegistrationStarted, or Running with CanRegister still
        /// true, and keeps only those whose span from GetTimeSpanByBetweenTime for StartTime is
        /// under 24 hours.
        /// </summary>
        public void UpdateCanRegistrationTourney()
        {
            CanRegistrationTourneys.Value = TourneyViewModels
                .Where(item =>
                    ((item.TourneyEntryStatus.Value == TourneyEntryStatus.RegistrationStarted) ||
                    (item.TourneyEntryStatus.Value == TourneyEntryStatus.Running && item.CanRegister.Value)) && 
                    ManageObjectFacade.TimeZoneService.GetTimeSpanByBetweenTime(item.StartTime).TotalHours < 24)
                .OrderBy(item => item.StartTime).ToArray();
        }

        /// <summary>
        /// Replaces the disposable container so that a later UnInitialize disposes exactly the
        /// subscriptions made here.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            _disposable = new CompositeDisposable();

            // ThrottleFrame(1) waits for a frame with no further count changes, so a list response
            // that adds many tournaments causes one rebuild instead of one per entry.
            _tourneys
                .ObserveCountChanged()
                .ThrottleFrame(1)
                .Subscribe(_ =>
                {
                    ResetSortedTourneys();
                    UpdateCanRegistrationTourney();
                })
                .AddTo(_disposable);

            // ObserveEveryValueChanged checks the value every frame and also emits the current
            // value when it subscribes. The first true value sends the request instead of
            // recombining the arrays; the tournaments added by the response then trigger the count
            // subscription, which rebuilds the lists.
            IncludeCompletedTourney.ObserveEveryValueChanged(v => v.Value).Subscribe(include =>
            {
                if (include && !_isDoneRequestCompleted)
                {
                    SocketClientProtocolSender.Instance.GetTourneyList(true);
                    _isDoneRequestCompleted = true;
                }
                else
                {
                    ResetSortedTourneysByCompleted();
                }
            })
            .AddTo(_disposable);
        }


        /// <summary>
        /// Disposes every view model before the dictionary is cleared, and then disposes
        /// SortedTourneys and all subscriptions made in Initialize.
        /// </summary>
        public override void UnInitialize()
        {
            ResetTourneys();
            SortedTourneys.Dispose();

            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
        }

        /// <summary>
        /// Disposes each view model before removing it, so the view models' own subscriptions are
        /// released as well.
        /// </summary>
        public void ResetTourneys()
        {
            foreach (var tourneyViewModel in TourneyViewModels)
            {
                tourneyViewModel.Dispose();
            }
            _tourneys.Clear();
        }

        /// <summary>
        /// Returns the tournament's name, or its brand name when the name is null, or null when the
        /// id is not known.
        /// </summary>
        public string GetTourneyName(Guid tourneyId)
        {
            TourneyViewModel tourneyViewModel;
            return _tourneys.TryGetValue(tourneyId, out tourneyViewModel) ? 
                tourneyViewModel.TourneyName ??
                    tourneyViewModel.TourneyBrandName : null;
        }

        public TourneyViewModel GetTourney(Guid tourneyId)
        {
            TourneyViewModel tourneyViewModel;
            return _tourneys.TryGetValue(tourneyId, out tourneyViewModel) ? tourneyViewModel : null;
        }

        /// <summary>
        /// Ignores ids that are already present, so repeated creation notices or list responses
        /// never replace an existing view model.
        /// </summary>
        private void AddTourney(TourneyEntryInformation entry)
        {
            if (_tourneys.ContainsKey(entry.Id))
            {
                return;
            }

            var tourney = entry.GetTourneyViewModel();
            // TourneyBrands is scanned by each value's TourneyBrandId rather than looked up by
            // key. When nothing matches, FirstOrDefault returns the default pair, whose Value is
            // null.
            var foundBrand = TourneyBrands.FirstOrDefault(brandPair => brandPair.Value.TourneyBrandId.Equals(tourney.TourneyBrandId));
            if (foundBrand.Value != null)
            {
                tourney.IsValidTourneyBrand = true;
                tourney.TourneyJoinType.Value = foundBrand.Value.JoinType;
                // A known brand marks the tournament valid and copies the brand's join type before
                // the entry is added.
                _tourneys.Add(tourney.TourneyId, tourney);
            }
            else
            {
                Debug.Log(string.Format("[AddTourney(TourneyEntryInformation)]\n[GetTourneyBrandList]\n[TourneyId : {2}][TourneyName : {3}]\n[TourneyBrandId : {0}][TourneyBrandName : {1}]", tourney.TourneyBrandId, tourney.TourneyBrandName, tourney.TourneyId, tourney.TourneyName));
                // When the brand is unknown, the tournament is still added but marked invalid, and
                // the brand list is requested. AddTourneyBrand later marks it valid and sets its
                // join type once that brand arrives.
                SocketClientProtocolSender.Instance.GetTourneyBrandList(false);
                tourney.IsValidTourneyBrand = false;
                _tourneys.Add(tourney.TourneyId, tourney);
            }
        }

        /// <summary>
        /// Works like the full-entry overload, except for one case: when the brand is not known,
        /// only Completed tournaments are added, and all others are dropped.
        /// </summary>
        private void AddTourney(BriefTourneyEntryInformation entry)
        {
            if (_tourneys.ContainsKey(entry.Id))
            {
                return;
            }

            var tourney = entry.GetTourneyViewModel();
            var foundBrand = TourneyBrands.FirstOrDefault(brandPair => brandPair.Value.TourneyBrandId.Equals(tourney.TourneyBrandId)); 
            if (foundBrand.Value != null)
            {
                tourney.IsValidTourneyBrand = true;
                tourney.TourneyJoinType.Value = foundBrand.Value.JoinType;
                _tourneys.Add(tourney.TourneyId, tourney);
            }
            else
            {
                if (tourney.TourneyEntryStatus.Value.Equals(TourneyEntryStatus.Completed))
                {
                    // Requests the brand list with the flag set to true here, while the full-entry
                    // overload passes false.
                    SocketClientProtocolSender.Instance.GetTourneyBrandList(true);
                    tourney.IsValidTourneyBrand = false;
                    _tourneys.Add(tourney.TourneyId, tourney);
                }
            }
        }

        /// <summary>
        /// Skips null brands and brand ids that are already stored, so the first copy of a brand is
        /// kept.
        /// </summary>
        private void AddTourneyBrand(TourneyBrand tourneyBrand)
        {
            if (tourneyBrand == null)
            {
                return;
            }

            if (TourneyBrands.ContainsKey(tourneyBrand.TourneyBrandId))
            {
                return;
            }

            TourneyBrands.Add(tourneyBrand.TourneyBrandId, tourneyBrand);

            // Marks as valid any tournaments that were added before this brand was known, and
            // gives each of them the brand's join type.
            if (TourneyViewModels.Count > 0)
            {
                var invalidTourneys = TourneyViewModels.Where(tourney =>
                  !tourney.IsValidTourneyBrand && tourney.TourneyBrandId.Equals(tourneyBrand.TourneyBrandId)).ToList();

                if (invalidTourneys.Count > 0)
                {
                    for (int i = 0; i < invalidTourneys.Count; i++)
                    {
                        var tourneyViewModel = invalidTourneys[i];
                        if (tourneyViewModel == null)
                        {
                            continue;
                        }

                        tourneyViewModel.IsValidTourneyBrand = true;
                        tourneyViewModel.TourneyJoinType.Value = tourneyBrand.JoinType;
                    }
                }
            }
        }

        /// <summary>
        /// Records the brand's default image URLs first, then overwrites them with the URLs from
        /// the entry matching the current language. Because AddBrandImage keeps one entry per id
        /// and type, the localized URL wins wherever it is not empty.
        /// </summary>
        private void AddTourneyBrandImage(TourneyBrand tourneyBrand)
        {
            if (tourneyBrand == null)
            {
                return;
            }

            AddBrandImage(tourneyBrand.LobbyPcImageUrl, TourneyBrandImageType.LobbyPcImage,
                tourneyBrand.TourneyBrandId);
            AddBrandImage(tourneyBrand.LobbyMobileImageUrl, TourneyBrandImageType.LobbyMobileImage, tourneyBrand.TourneyBrandId);
            AddBrandImage(tourneyBrand.TablePcImageUrl, TourneyBrandImageType.TablePcImage, tourneyBrand.TourneyBrandId);
            AddBrandImage(tourneyBrand.TableMobileImageUrl, TourneyBrandImageType.TableMobileImage, tourneyBrand.TourneyBrandId);

            if (tourneyBrand.Images == null)
            {
                return;
            }

            // Compares lowercased language codes, so letter case in the server's codes does not
            // matter.
            var countryCode = Util.LocaleInfo.LanguageCodeByCountryCode(ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode).ToLower();
            foreach (var info in tourneyBrand.Images)
            {
                // An entry with an empty country code ends the whole method, so entries after it
                // are never checked.
                if (string.IsNullOrEmpty(info.CountryCode))
                {
                    return;
                }

                var infoCountryCode = info.CountryCode.ToLower();

                if (infoCountryCode != countryCode)
                {
                    continue;
                }

                AddBrandImage(info.LobbyPcImageUrl, TourneyBrandImageType.LobbyPcImage, tourneyBrand.TourneyBrandId);
                AddBrandImage(info.LobbyMobileImageUrl, TourneyBrandImageType.LobbyMobileImage, tourneyBrand.TourneyBrandId);
                AddBrandImage(info.TablePcImageUrl, TourneyBrandImageType.TablePcImage, tourneyBrand.TourneyBrandId);
                AddBrandImage(info.TableMobileImageUrl, TourneyBrandImageType.TableMobileImage, tourneyBrand.TourneyBrandId);
            }
        }

        /// <summary>
        /// Adds or updates the single entry for a brand id and image type pair. Empty paths and the
        /// int.MaxValue default id are ignored, so an empty localized URL leaves the default one in
        /// place.
        /// </summary>
        private void AddBrandImage(string imagePath, TourneyBrandImageType tourneyBrandImageType, int tourneyBrandId = int.MaxValue)
        {
            if (tourneyBrandId.Equals(int.MaxValue) || string.IsNullOrEmpty(imagePath))
            {
                return;
            }

            var foundImage = BrandImages.FirstOrDefault(image => image.Id.Equals(tourneyBrandId) && image.TourneyBrandImageType.Equals(tourneyBrandImageType));
            if (foundImage == null)
            {
                BrandImages.Add(new BrandImage
                {
                    Id = tourneyBrandId,
                    TourneyBrandImageType = tourneyBrandImageType,
                    Url = imagePath
                });
            }
            else
            {
                foundImage.Url = imagePath;
            }
        }

        /// <summary>
        /// Disposes the view model before removing it; unknown ids are ignored.
        /// </summary>
        private void RemoveTourney(Guid tourneyId)
        {
            TourneyViewModel tourneyViewModel;
            if (_tourneys.TryGetValue(tourneyId, out tourneyViewModel))
            {
                tourneyViewModel.Dispose();
                _tourneys.Remove(tourneyId);
            }
        }

        /// <summary>
        /// Hands the downloader a copy of the current image list and checks once per frame until it
        /// reports done. It then hides the loading indicator that OnGetTourneyBrandList showed with
        /// the same owner.
        /// </summary>
        private IEnumerator StartDownloadBrand()
        {
            BrandImageDownloader.Init(BrandImages.ToArray());
            do
            {
                yield return null;
            } while (!BrandImageDownloader.IsDone);

            SystemLoading.Hide(this);
        }

        #region Event Handlers

        /// <summary>
        /// Adds each entry through AddTourney, which skips ids already known; the count
        /// subscription set up in Initialize rebuilds the sorted lists afterwards.
        /// </summary>
        public void OnGetTourneyList(GetTourneyListResponse response)
        {
            foreach (var entry in response.List)
            {
                AddTourney(entry);
            }
        }

        /// <summary>
        /// Shows a loading indicator with this service as its owner, and StartDownloadBrand hides
        /// it when the image download finishes.
        /// </summary>
        public void OnGetTourneyBrandList(TourneyBrandListResponse response)
        {
            SystemLoading.Show(SystemLoading.LoadingSize.Small, this);

            foreach (var tourneyBrand in response.TourneyBrands)
            {
                AddTourneyBrand(tourneyBrand);
                AddTourneyBrandImage(tourneyBrand);
            }

            // Rebuilds the lists at once, because marking tournaments valid does not change the
            // dictionary count.
            ResetSortedTourneys();
            UpdateCanRegistrationTourney();

            // The coroutine runs through MainThreadDispatcher because this class is not a
            // MonoBehaviour and cannot start coroutines itself.
            MainThreadDispatcher.StartCoroutine(StartDownloadBrand());
        }

        public void OnGetTourneyPlayers(TourneyGetPlayersResponse response)
        {
            var tourneyViewModel = GetTourney(response.TourneyId);
            if (tourneyViewModel == null)
            {
                return;
            }
            
            // Clears the roster first because this response holds the full player list. The
            // table-players handler below merges its players instead.
            tourneyViewModel.AllPlayers.Clear();
            foreach (var player in response.Players)
            {
                tourneyViewModel.UpdatePlayer(player);
            }
            // Places are recomputed after all players are updated, so the ranking reflects the
            // whole batch.
            tourneyViewModel.UpdateAllPlayersPlace();
        }

        /// <summary>
        /// Merges only the players of one table into the roster without clearing it, then
        /// recomputes places for everyone.
        /// </summary>
        public void OnGetTourneyTablePlayers(TourneyGetTablePlayersResponse response)
        {
            var tourneyViewModel = GetTourney(response.TourneyId);
            if (tourneyViewModel == null)
            {
                return;
            }

            foreach (var player in response.Players)
            {
                tourneyViewModel.UpdatePlayer(player);
            }
            tourneyViewModel.UpdateAllPlayersPlace();
        }

        public void OnRegisterTourneyEntry(TourneyRegistrationResponse response)
        {            
            var tourneyViewModel = GetTourney(response.TourneyId);
            if (tourneyViewModel == null)
            {
                return;
            }

            tourneyViewModel.IsRegistered.Value = true;
        }

        public void OnCanNotRegister(TourneyRegistrationResponse response)
        {
            var tourneyViewModel = GetTourney(response.TourneyId);
            if (tourneyViewModel == null)
            {
                return;
            }

            tourneyViewModel.CanRegister.Value = false;
        }

        public void OnUnregisterTourneyEntry(TourneyUnregistrationResponse response)
        {
            var tourneyViewModel = GetTourney(response.TourneyId);
            if (tourneyViewModel == null)
            {
                return;
            }

            tourneyViewModel.IsRegistered.Value = false;
            // Also removes the local player from the roster, so the player list agrees with the
            // registration flag.
            tourneyViewModel.RemovePlayer(ManageObjectFacade.HeroModel.UserId);
        }

        public void OnSubscribeTourney(TourneySubscribeResponse response)
        {
            var tourneyViewModel = GetTourney(response.TourneyId);
            if (tourneyViewModel == null)
            {
                return;
            }

            // The blind structure is optional in the response and is applied before the detailed
            // information.
            tourneyViewModel.IsSubscribing = true;
            if (response.BlindStructureInformation != null)
            {
                tourneyViewModel.UpdateFrom(response.BlindStructureInformation);
            }
            tourneyViewModel.UpdateFrom(response.DetailedInformation);

            // The break is applied only when both its start time and duration are present; if
            // either is missing, the break values stay unchanged.
            if (response.BreakStartTime == null || response.BreakDuration == null)
            {
                return;
            }

            tourneyViewModel.BreakStartTime.Value = response.BreakStartTime.Value;
            tourneyViewModel.BreakDuration.Value = response.BreakDuration.Value;
        }

        public void OnUnsubscribeTourney(TourneyUnsubscribeResponse response)
        {
            var tourneyViewModel = GetTourney(response.TourneyId);
            if (tourneyViewModel == null)
            {
                return;
            }
            tourneyViewModel.IsSubscribing = false;
        }

        public void OnGetTourneyTables(TourneyGetTablesResponse response)
        {
            var tourneyViewModel = GetTourney(response.TourneyId);
            if (tourneyViewModel == null)
            {
                return;
            }

            foreach (var table in response.Tables)
            {
                tourneyViewModel.AddTable(table);
            }
        }

        /// <summary>
        /// Restores state after a reconnect. Tournaments the player has dropped out of are only
        /// flagged, while those still in play are resubscribed, have their table and players
        /// fetched, and get a recovery join request.
        /// </summary>
        public void OnGetTourneyReconnectInformation(TourneyGetReconnectInformationResponse response)
        {
            if (response.Tables == null)
            {
                return;
            }

            // Counts the join requests made in this call, so at most MaxGameTableCount tables are
            // opened again. Tables beyond that limit are still added and subscribed, but they get
            // no join request.
            var migrationTableCount = 0;

            foreach (var tourneyIdWithPlace in response.TourneyIdAndPlaces)
            {
                var tourneyViewModel = GetTourney(tourneyIdWithPlace.Item1);
                if (tourneyViewModel == null)
                {
                    continue;
                }

                tourneyViewModel.IsRegistered.Value = true;
                // A non-null place in the second item means the player has already finished in
                // that tournament.
                if (tourneyIdWithPlace.Item2 != null)
                {
                    tourneyViewModel.IsDroppedOut.Value = true;
                }
                else
                {
                    
                    // Only the first table that belongs to this tournament is used.
                    var table = response.Tables.FirstOrDefault(t => t.TourneyId == tourneyViewModel.TourneyId);
                    if (table == null)
                    {
                        continue;
                    }

                    SocketClientProtocolSender.Instance.SubscribeTourney(tourneyViewModel.TourneyId);
                    tourneyViewModel.AddTable(table);
                    SocketClientProtocolSender.Instance.GetTourneyTablePlayers(tourneyViewModel.TourneyId, table.Id);

                    if (migrationTableCount < MultiTableManager.MaxGameTableCount)
                    {
                        migrationTableCount++;
                        
                        // SeatIndex -1 and IsRecovery true mark this as a rejoin of an existing
                        // seat rather than a new seat choice.
                        ManageObjectFacade.MultiTableManager.AddNewTableJoinRequest(new TableJoinRequesetItem
                        {
                            TableName = tourneyViewModel.TourneyName,
                            TourneyId = tourneyViewModel.TourneyId,
                            SeatIndex = -1,
                            TableForLobby = table.GetTableForLobby(),
                            IpAddress = table.ServiceConnectInfo.HostUrl.GetIPEndPointByDns(table.ServiceConnectInfo.HostPort).Address.ToString(),
                            Port = table.ServiceConnectInfo.HostPort,
                            JoinGameType = JoinGameType.Tourney,
                            IsRecovery = true
                        });
                    }
                }
            }
        }        

        #endregion Response Event Handlers

        #region Notify Event Handlers
        public void OnNotifyTourneyCreated(NotifyTourneyCreated notify)
        {
            // Goes through AddTourney, so a duplicate creation notice is ignored.
            AddTourney(notify.Entry);
        }

        public void OnNotifyTourneyRemoved(NotifyTourneyRemoved notify)
        {
            RemoveTourney(notify.TourneyId);
        }

        /// <summary>
        /// Only tournaments that are already known are updated; notices for unknown ids are
        /// dropped, and no entry is created from them.
        /// </summary>
        public void OnNotifyTourneyListingChanged(NotifyTourneyListingChanged notify)
        {
            var tourneyViewModel = GetTourney(notify.TourneyEntry.Id);
            if (tourneyViewModel == null)
            {
                return;
            }

            tourneyViewModel.UpdateFrom(notify);
        }

        public void OnNotifyTourneyDetailChanged(NotifyTourneyDetailChanged notify)
        {
            var tourneyViewModel = GetTourney(notify.TourneyId);
            if (tourneyViewModel == null)
            {
                return;
            }

            tourneyViewModel.UpdateFrom(notify);
        }

        public void OnNotifyTourneyNewHandStart(NotifyTourneyNewHandStart notify)
        {
            var tourneyViewModel = GetTourney(notify.TourneyId);
            if (tourneyViewModel == null)
            {
                return;
            }

            var tourneyTableViewModel = tourneyViewModel.GetTourneyTable(notify.TableId);
            if (tourneyTableViewModel == null)
            {
                return;
            }
            // Flips the flag instead of setting it to true, because a reactive property notifies
            // only when its value changes; each new hand therefore produces one notification.
            tourneyTableViewModel.NewHandStartedTrigger.Value = !tourneyTableViewModel.NewHandStartedTrigger.Value;
        }

        public void OnNotifyTourneyPlayersUpdated(NotifyTourneyPlayersUpdated notify)
        {
            var tourneyViewModel = GetTourney(notify.TourneyId);
            if (tourneyViewModel == null)
            {
                return;
            }

            // Deletions do not recompute places; only the update and add branch calls
            // UpdateAllPlayersPlace.
            if (notify.IsDeleted)
            {
                // remove case
                foreach (var player in notify.UpdatedPlayerInfoes)
                {
                    tourneyViewModel.RemovePlayer(player.UserId);
                }
            }
            else
            {
                // update, add case
                foreach (var updatePlayerInfo in notify.UpdatedPlayerInfoes)
                {
                    tourneyViewModel.UpdatePlayer(updatePlayerInfo);
                }
                tourneyViewModel.UpdateAllPlayersPlace();
            }
        }

        public void OnNotifyTourneyGameReady(NotifyTourneyGameReady notify)
        {
            var tourneyViewModel = GetTourney(notify.TourneyId);
            if (tourneyViewModel == null)
            {
                // Unlike the other handlers, an unknown id here is logged as an error, because a
                // join cannot be built without the tournament.
                Debug.LogError(string.Format("[OnNotifyTourneyGameReady] Invalid TourneyId - {0}", notify.TourneyId));
                return;
            }
            tourneyViewModel.AddTable(notify.Table);
            
            // An empty FromTableId means the tournament is starting for this player, so the
            // tournament is subscribed only then. A move between tables keeps the subscription
            // that already exists.
            if (notify.FromTableId == Guid.Empty)
            {
                SocketClientProtocolSender.Instance.SubscribeTourney(notify.TourneyId);
            }

            var requestItem = new TableJoinRequesetItem
            {
                TableName = tourneyViewModel.TourneyName,
                TourneyId = notify.TourneyId,
                FromTableId = notify.FromTableId,
                TableForLobby = notify.Table.GetTableForLobby(),
                IsTourneyStart = notify.FromTableId == Guid.Empty,
                IsImmigration = notify.FromTableId != Guid.Empty,
                IpAddress =
                    notify.Table.ServiceConnectInfo.HostUrl.GetIPEndPointByDns(
                        notify.Table.ServiceConnectInfo.HostPort).Address.ToString(),
                Port = notify.Table.ServiceConnectInfo.HostPort,
                JoinGameType = JoinGameType.Tourney
            };

            ManageObjectFacade.MultiTableManager.AddNewTableJoinRequest(requestItem);
        }

        public void OnNotifyTourneyDroppedOut(NotifyTourneyDroppedOut notify)
        {
            var tourneyViewModel = GetTourney(notify.TourneyId);
            if (tourneyViewModel == null)
            {
                return;
            }

            var tourneyPlayerViewModel = tourneyViewModel.GetTourneyPlayer(notify.UserId);
            if (tourneyPlayerViewModel == null)
            {
                return;
            }

            // Reflects the elimination on the player row: zero chips, the final place, and the
            // bounty and knockout counts from the notice.
            tourneyPlayerViewModel.Chips.Value = 0;
            tourneyPlayerViewModel.Place.Value = notify.Place;
            tourneyPlayerViewModel.IsDroppedOut.Value = true;
            tourneyPlayerViewModel.IsDroppedOutByNotify.Value = true;
            tourneyPlayerViewModel.Bounty.Value = notify.Bounty;
            tourneyPlayerViewModel.KoPlayerCount.Value = notify.KoPlayersCount;

            // Only the local player's elimination is copied to the tournament's own IsDroppedOut
            // flag.
            if (tourneyPlayerViewModel.UserId == ManageObjectFacade.HeroModel.UserId)
            {
                tourneyViewModel.IsDroppedOut.Value = tourneyPlayerViewModel.IsDroppedOut.Value;
            }
        }

        public void OnNotifyTourneyBreakTime(NotifyTourneyBreakTime notify)
        {
            var tourneyViewModel = GetTourney(notify.TourneyId);
            if (tourneyViewModel == null)
            {
                return;
            }
            
            if (notify.StartTime != null)
            {
                tourneyViewModel.BreakStartTime.Value = notify.StartTime.Value;
                // Forces a notification even if the flag is already true, so every break start
                // reaches subscribers.
                tourneyViewModel.IsStartBreakTime.SetValueAndForceNotify(true);
            }
            if (notify.Duration != null)
            {
                tourneyViewModel.BreakDuration.Value = notify.Duration.Value;
            }
        }

        public void OnNotifyTourneyBlindUp(NotifyTourneyBlindUpParameter notify)
        {
            var tourneyViewModel = GetTourney(notify.TourneyId);
            if (tourneyViewModel == null)
            {
                return;
            }

            tourneyViewModel.CurrentBlindStructure.Value = notify.CurrentBlindStructure;
            tourneyViewModel.BlindLevel.Value = notify.CurrentBlindStructure.Level;
        }

        public void OnNotifyTourneyLobbyPlayerChanged(NotifyTourneyLobbyPlayerChanged notify)
        {
            var tourneyViewModel = GetTourney(notify.TourneyId);
            if (tourneyViewModel == null)
            {
                return;
            }

            tourneyViewModel.PlayerCount.Value = notify.RegisteredPlayers;
            // Remaining players are registered players minus eliminated ones, for example 120
            // registered and 45 dropped out gives 75.
            tourneyViewModel.RemainingPlayerCount.Value = notify.RegisteredPlayers - notify.DroppedOutPlayers;
            tourneyViewModel.PrizeTicketSummaries.Value = notify.PrizeSummary.GauranteedTickets == null ? null : notify.PrizeSummary.GauranteedTickets.ToArray();
            tourneyViewModel.TotalPrizePool.Value = notify.CurrentPrizePool;
        }

        public void OnNotifyTourneyStartSeating(NotifyTourneyStartSeating notify)
        {
            var tourneyViewModel = GetTourney(notify.TourneyId);
            if (tourneyViewModel == null)
            {
                return;
            }
            // Forces a notification so each seating notice is delivered, even when the flag is
            // already true.
            tourneyViewModel.IsStartSeating.SetValueAndForceNotify(true);
        }

        public void OnNotifyTourneyRegistration(NotifyTourneyRegistration notify)
        {            
            var tourneyViewModel = GetTourney(notify.TourneyId);
            if (tourneyViewModel == null)
            {
                return;
            }

            // Sets both registration flags and the status, then rebuilds the lists directly,
            // because a status change does not trigger the count subscription.
            tourneyViewModel.CanRegister.Value = true;
            tourneyViewModel.CanRegisterByServer.Value = true;
            tourneyViewModel.TourneyEntryStatus.Value = TourneyEntryStatus.RegistrationStarted;

            ResetSortedTourneys();
            UpdateCanRegistrationTourney();
        }

        public void OnNotifyTourneyStopRegistration(NotifyTourneyStopRegistration notify)
        {
            var tourneyViewModel = GetTourney(notify.TourneyId);
            if (tourneyViewModel == null)
            {
                return;
            }
            
            // Also refreshes the prize summary and the pool, because they are final once
            // registration closes.
            tourneyViewModel.CanRegister.Value = false;
            tourneyViewModel.CanRegisterByServer.Value = false;
            tourneyViewModel.PrizeTicketSummaries.Value = notify.PrizeSummary.GauranteedTickets == null ? null : notify.PrizeSummary.GauranteedTickets.ToArray();
            tourneyViewModel.TotalPrizePool.Value = notify.CurrentPrizePool;

            ResetSortedTourneys();
            UpdateCanRegistrationTourney();
        }

        public void OnNotifyTourneyCompleted(NotifyTourneyCompleted notify)
        {
            var tourneyViewModel = GetTourney(notify.TourneyId);
            if (tourneyViewModel == null)
            {
                return;
            }
            
            tourneyViewModel.TourneyEntryStatus.Value = TourneyEntryStatus.Completed;
            // EndTime must be set before ResetSortedTourneys, because the 168-hour filter on
            // completed tournaments reads it.
            tourneyViewModel.EndTime = notify.CompletedTime;
            tourneyViewModel.UpdatePlayer(notify.Winner);

            ResetSortedTourneys();
            UpdateCanRegistrationTourney();
        }
        #endregion Notify Event Handlers
    }
}
