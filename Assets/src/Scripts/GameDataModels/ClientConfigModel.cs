/*
 * Holds the client configuration read from one JSON string, deserialized twice: as
 * DefaultConfigOrigin (versions, URLs, maintenance times, language list) and as ConfigOrigin
 * (notices, banners, shop items, icons, avatars, skins). SetConfigString reads the defaults, fixes
 * the country-code set and the saved country, and then runs the version check. On mobile, when an
 * upgrade dialog is raised, parsing of ConfigOrigin is deferred until VersionCheckState becomes
 * Complete. Otherwise it happens at once, localizing notices and banners and mapping skin keys.
 * InitShopItem is called separately, and Clear returns everything to the unloaded state; most
 * getters dereference the parsed objects and throw while those are null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UniRx;
using UnityEngine;
using Assets.Scripts.Common;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using Assets.Scripts.UI;
using Assets.Scripts.Billing;
using Assets.Scripts.PrefabsSource;
using Norsatix.Services.Protocol.Account;
using Weltador.Common;
using Newtonsoft.Json;
using Debug = Assets.Scripts.Util.Debug;


namespace Assets.Scripts.GameDataModels{


    public class ClientConfigModel : SimpleManageObject
    {
        /// <summary>
        /// Static, so shared by every instance: turned true at the end of each SetConfigString and
        /// false by Clear.
        /// </summary>
        public static readonly ReactiveProperty<bool> ConfigLoadComplete = new ReactiveProperty<bool>(false);

        /// <summary>
        /// Returned by DefaultAffiliateCode regardless of what the configuration contains.
        /// </summary>
        private const string DEFAULT_AFFILIATE_CODE = "HQ";

        public ReactiveProperty<bool> IgnorePingCheck = new ReactiveProperty<bool>(false);
        /// <summary>
        /// Written by NeedAnUpdateCheck, by the upgrade dialog callbacks and by ParseConfigOrigin
        /// on failure; the subscription made in SetConfigString parses the configuration when it
        /// becomes Complete.
        /// </summary>
        public ReactiveProperty<VersionCheckStates> VersionCheckState = new ReactiveProperty<VersionCheckStates>();
        /// <summary>
        /// Null until ParseConfigOrigin deserializes successfully, so Notices, Banners, PaidItems,
        /// Avatars, Skins and ItemIcons throw before that.
        /// </summary>
        private ConfigOrigin ConfigOrigin { get; set; }                     
        /// <summary>
        /// Set first in SetConfigString; every DefaultConfig getter and InitCountryCodeSet read
        /// through it.
        /// </summary>
        private DefaultConfigOrigin DefaultConfigOrigin { get; set; }       
        
        /// <summary>
        /// Counts parse failures since the last Clear: the first failure re-requests the
        /// configuration and later ones do not.
        /// </summary>
        private int _exceptionCnt;

        /// <summary>
        /// Kept so the pending deferred parse can be cancelled before a new string arrives or on
        /// Clear; otherwise an old subscription could still parse a stale string.
        /// </summary>
        private IDisposable _disposableVersionCheck;

        public ClientConfigModel()
        {
        }

        public void SetConfigString(string jsonString)
        {
            DisposeVersionCheck();

            DefaultConfigOrigin = JsonConvert.DeserializeObject<DefaultConfigOrigin>(jsonString);
            // Must run before ParseConfigOrigin, because InitNotices and InitBanners localize
            // using the GameOption country code fixed here.
            InitCountryCodeSet();

            // True means an upgrade dialog is pending, so parsing waits for the state to reach
            // Complete.
            if (NeedAnUpdateCheck(DefaultConfigOrigin))
            {

                // ObserveEveryValueChanged checks the value each frame; the subscription captures
                // jsonString and stays alive until DisposeVersionCheck, so every later change into
                // Complete parses that same string again.
                _disposableVersionCheck = VersionCheckState.ObserveEveryValueChanged(v => v.Value)
                    .Subscribe(state => {
                        if (state.Equals(VersionCheckStates.Complete))
                        {
                            ParseConfigOrigin(jsonString);
                        }        
                    });
            }
            else
            {
                ParseConfigOrigin(jsonString);
            } 
            // Set even when parsing is deferred, so ConfigOrigin can still be null when observers
            // see true.
            ConfigLoadComplete.Value = true;
        }

        /// <summary>
        /// Reads the same JSON string as SetConfigString; ConfigOrigin picks up the list keys while
        /// DefaultConfigOrigin picks up DefaultConfig.
        /// </summary>
        private void ParseConfigOrigin(string jsonString)
        {
            try
            {
                ConfigOrigin = JsonConvert.DeserializeObject<ConfigOrigin>(jsonString);
                
                // InitSkin only writes into each element and never replaces the array, so passing
                // the field by ref has no extra effect.
                InitSkin(ref ConfigOrigin.Skins);
                // A missing Notices or Banners array makes the foreach throw, which lands in the
                // catch below with ConfigOrigin already replaced.
                InitNotices();
                InitBanners();
            }
            catch (Exception ex)
            {
                // Reset to Checking so a later Complete counts as a new change for the
                // deferred-parse subscription.
                VersionCheckState.Value = VersionCheckStates.Checking;
                
                UnityEngine.Debug.LogException(ex);
                // Pre-increment: the first failure gives 1 and re-requests the config; the second
                // gives 2 and is either rethrown in the Custom environment or swallowed.
                if (++_exceptionCnt < 2)
                {
                    ManageObjectFacade.ClientConfigLoader.RequestConfig();
                }
                else if (ServiceProvider.Instance.Environment == ServerEnvironmentType.Custom)
                {
                    // Bare throw keeps the original stack trace for the Custom environment only.
                    throw;
                }
            }
        }

        /// <summary>
        /// Only mobile players compare versions; every other platform is marked Complete directly.
        /// Callers must not leave the state at Complete from an earlier load, because the dialog
        /// branches leave the state unchanged; Clear resets it to Checking.
        /// </summary>
        public bool NeedAnUpdateCheck( DefaultConfigOrigin defaultConfigOrigin )
        {
            if (Application.isMobilePlatform)
            {
                var currentVersionCode = Versioning.GetVersionCode(CurrentBundleVersion.version);
                int latestVersionCode, miniVersionCode;
                // A missing DefaultConfig or an unparsable version string falls back to the
                // installed Application.version for both bounds.
                try
                {
                    latestVersionCode = Versioning.GetVersionCode(defaultConfigOrigin.DefaultConfig.LatestAppVersion);
                    miniVersionCode = Versioning.GetVersionCode(defaultConfigOrigin.DefaultConfig.MinAppVersion);                    
                }
                catch (Exception ex)
                {
                    latestVersionCode = Versioning.GetVersionCode(Application.version);
                    miniVersionCode = Versioning.GetVersionCode(Application.version);
                }

                Debug.Log("current : " + CurrentBundleVersion.version);
                Debug.Log("latest : " + LatestAppVersion);
                Debug.Log("minimum : " + MinAppVersion);

                // Below the minimum, a modal dialog offers only Download, and its callback sets
                // Download whatever result it receives.
                if (currentVersionCode < miniVersionCode)
                {
                    SystemAlert.SetMessage("AlertLabel", "SystemForceUpgrade", ButtonType.Ok,
                        new[] { "ButtonDownload" }, (type, isTimeOut) =>
                        {
                            Debug.Log("[test] SystemForceUpgrade : " + type);
                            VersionCheckState.Value = VersionCheckStates.Download;
                        }).SetDialog(DialogType.Modal);
                }
                else if (currentVersionCode < latestVersionCode)
                {
                    SystemAlert.SetMessage("AlertLabel", "SystemUpgrade", ButtonType.All,
                        new[] { "ButtonNo", "ButtonDownload" }, (type, isTimeOut) =>
                        {
                            // ButtonType.Ok (Download) maps to Download. Every other result means skipping.
                            VersionCheckState.Value = ((type == ButtonType.Ok) ? VersionCheckStates.Download : VersionCheckStates.SkipUpgrade);
                        }).SetDialog(DialogType.Modal);
                }
                else
                {
                    VersionCheckState.Value = VersionCheckStates.Complete;
                }
            }
            else
            {
                VersionCheckState.Value = VersionCheckStates.Complete;
            }

            // True whenever a dialog branch was taken, since only the other branches set Complete
            // before returning.
            return !(VersionCheckState.Value.Equals(VersionCheckStates.Complete));
            
        }

        ///////////////////////////////////////////////////
        /// Getter
        public string LatestAppVersion
        {
            // The catch covers a null DefaultConfigOrigin or DefaultConfig, returning the
            // installed version; a null field value is returned as null.
            get
            {
                try
                {
                    return DefaultConfigOrigin.DefaultConfig.LatestAppVersion;
                }
                catch (Exception ex)
                {
                    return Application.version;
                }
            }
        }

        
        public string MinAppVersion
        {
            get
            {
                try
                {
                    return DefaultConfigOrigin.DefaultConfig.MinAppVersion;
                }
                catch (Exception ex)
                {
                    return Application.version;
                }
            }
        }

        /// <summary>
        /// nLine 2 puts the version on a second line; any other value keeps it on one, e.g.
        /// GetVersionText(1) gives "Version : " followed by the bundle version.
        /// </summary>
        public string GetVersionText(int nLine = 2)
        {
            if (2 == nLine)
                return string.Format("Version : \n{0}", CurrentBundleVersion.version);
            else
                return string.Format("Version : {0}", CurrentBundleVersion.version);
        }

        /// <summary>
        /// This and the following DefaultConfig getters have no fallback and throw while
        /// DefaultConfigOrigin is null.
        /// </summary>
        public int MaxMultiTableCount
        {
            get { return DefaultConfigOrigin.DefaultConfig.MaxMultiTableCount; }
        }

        public bool EnableMultiTableView
        {
            get { return DefaultConfigOrigin.DefaultConfig.EnableMultiTableView; }
        }

        //------------------------------------------------------------
        public string SignupUrl
        {
            get { return DefaultConfigOrigin.DefaultConfig.SignupUrl; }
        }
        public string TermsUrl
        {
            get { return DefaultConfigOrigin.DefaultConfig.TermsUrl; }
        }
        public string ForgotPasswordUrl
        {
            get { return DefaultConfigOrigin.DefaultConfig.ForgotPasswordUrl; }
        }
        public string ChangePasswordUrl
        {
            get { return DefaultConfigOrigin.DefaultConfig.ChangePasswordUrl; }
        }
        public bool EnableRegulation
        {
            get { return DefaultConfigOrigin.DefaultConfig.EnableRegulation; }
        }


        public string AppDownloadUrl
        {
            get { return DefaultConfigOrigin.DefaultConfig.AppDownloadUrl; }
        }


        public string AppArchiveUrl
        {
            get
            {
                string[] sArray = Regex.Split(DefaultConfigOrigin.DefaultConfig.AppArchiveUrl, "(?<=[^/])/(?=[^/])", RegexOptions.None);
                if (sArray.Length < 1)
                    return string.Empty;
                return string.Format("{0}/{1}/{2}/{3}/{4}/{5}/{6}", sArray[0], ServiceProvider.Instance.ProjectVersion, ServiceProvider.Instance.LoginBrandType, "Android", ServiceProvider.Instance.Environment, DefaultConfigOrigin.DefaultConfig.LatestAppVersion, string.Format("Poker_{0}.apk", ServiceProvider.Instance.Environment));
            }
        }

        public bool EnableAutoPatch
        {
            get { return DefaultConfigOrigin.DefaultConfig.EnableAutoPatch; }
        }

        //---configData Load from url-----------

        /// <summary> 점퓨터 점검 시작 시간 </summary>
        public DateTime MaintenanceStartTime
        {
            get
            {
                return DefaultConfigOrigin.DefaultConfig.MaintenanceStartTime;
            }
        }

        /// <summary> 점퓨터 점검 종료 시간 </summary>
        public DateTime MaintenanceEndTime
        {
            get
            {
                return DefaultConfigOrigin.DefaultConfig.MaintenanceEndTime;
            }
        }

        /// <summary> 시스템 점검 시작 시간 </summary>
        public DateTime SystemMaintenanceStartTime
        {
            get { return DefaultConfigOrigin.DefaultConfig.SystemMaintenanceStartTime; }
        }

        /// <summary> 시스테 점검 종료 시간 </summary>
        public DateTime SystemMaintenanceEndTime
        {
            get { return DefaultConfigOrigin.DefaultConfig.SystemMaintenanceEndTime; }
        }

        // 해당 브랜드가 인터로킹 서비스인지
        public bool IsInternalInterlocking
        {
            get
            {
                return (ServiceProvider.Instance.LoginBrandType == LoginBrandType.calmevik ||
                    ServiceProvider.Instance.LoginBrandType == LoginBrandType.calmevik_glb ||
                    ServiceProvider.Instance.LoginBrandType == LoginBrandType.apl ||
                    ServiceProvider.Instance.LoginBrandType == LoginBrandType.almebex);
            }
        }

        /// <summary>
        /// Decided only by login brand, not by anything in the loaded configuration; likewise
        /// IsWeChatOn.
        /// </summary>
        public bool IsFacebookOn
        {
            get { return ServiceProvider.Instance.LoginBrandType == LoginBrandType.calmevik_glb; }
        }

        public bool IsWeChatOn
        {
            get { return ServiceProvider.Instance.LoginBrandType == LoginBrandType.apl; }
        }

        /// <summary>
        /// These ConfigOrigin getters return the arrays themselves, already localized in place by
        /// ParseConfigOrigin.
        /// </summary>
        public Notice[] Notices
        {
            get
            {
                return ConfigOrigin.Notices;
            }
        }

        public Banner[] Banners
        {
            get
            {
                return ConfigOrigin.Banners;
            }
        }

        /// <summary>
        /// Null until InitShopItem runs; each call replaces the whole dictionary.
        /// </summary>
        public Dictionary<ItemMarketType, ShopItem[]> Items { get; private set; }

        public ShopItem[] PaidItems
        {
            get { return ConfigOrigin.PaidItems; }
        }

        public Avatar[] Avatars
        {
            get
            {
                return ConfigOrigin.Avatars;
            }
        }

        public Skin[] Skins
        {
            get
            {
                return ConfigOrigin.Skins;
            }
        }

        public ItemIcon[] ItemIcons
        {
            get
            {
                return ConfigOrigin.ItemIcons;
            }
        }

        /// <summary>
        /// Assigned only by InitCountryCodeSet, and holds at least one code once that method has
        /// returned.
        /// </summary>
        public CountryCode[] CountryCodeSet { get; private set; }


        public bool EnableAffiliateCode
        {
            get { return DefaultConfigOrigin.DefaultConfig.EnableAffiliateCode; }
        }
        public string DefaultAffiliateCode
        {
            get { return DEFAULT_AFFILIATE_CODE; }
        }
        /// <summary>
        /// Maps each skin's key to a SkinType; a null array is ignored. PC and mobile splash keys
        /// map to the same SkinType values.
        /// </summary>
        public static void InitSkin(ref Skin[] Skins)
        {
            if (null == Skins)
                return;
            Dictionary<string, SkinType> attributes = new Dictionary<string, SkinType>() { 
                {
                    "skin.login.bg",
                    SkinType.LoginBg
                },
                {
                    "skin.login.logo1",
                    SkinType.LoginLogo1
                },
                {
                    "skin.login.logo2",
                    SkinType.LoginLogo2
                },
                {
                    "skin.loading.splash.logo",
                    SkinType.LoadingSplashLogo
                },
                {
                    "skin.loading.splash.move",
                    SkinType.LoadingSplashMove
                },
                {
                    "skin.game.table.logo.main",
                    SkinType.GameTableLogoMain
                },
                {
                    "skin.game.table.logo.handhistory",
                    SkinType.GameTableLogoHandhistory
                },
                {
                    "pc.skin.game.table.logo.handhistory",
                    SkinType.PcGameTableLogoHandhistory
                },
                {
                    "pc.skin.game.table.logo.main",
                    SkinType.PcGameTableLogoMain
                },
                {
                    "pc.skin.loading.splash.logo",
                    SkinType.LoadingSplashLogo
                },
                {
                    "pc.skin.loading.splash.move",
                    SkinType.LoadingSplashMove
                },
                {
                    "pc.skin.lobby.logo",
                    SkinType.PcLobbyLogo
                },
                {
                    "skin.carddeck.normal",
                    SkinType.CardDeckNormal
                }
            };
            // TryGetValue writes straight into the field, so an unknown key resets SkinType to the
            // enum's default; a null element or null key throws.
            foreach (Skin skin in Skins)
                attributes.TryGetValue(skin.key, out skin.SkinType);
        }

        /// <summary>
        /// Applies the saved time-zone offset first, which InitNotices and InitBanners need when
        /// converting UpdatedAt. It then turns the comma-separated language list into country codes
        /// and makes sure the saved country is one of them.
        /// </summary>
        public void InitCountryCodeSet()
        {
            ManageObjectFacade.TimeZoneService.SetTimeZoneOffset(ManageObjectFacade.LastSettingInfoModel.GameOption.TimeZone);

            // A missing DefaultConfig, a null list or an empty list falls back to English only.
            if (null == DefaultConfigOrigin.DefaultConfig ||
                null == DefaultConfigOrigin.DefaultConfig.CountryCodeSet ||
                string.Empty == DefaultConfigOrigin.DefaultConfig.CountryCodeSet)
            {
                ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode = CountryCode.EN;
                CountryCodeSet = new CountryCode[] { CountryCode.EN };
                return;
            }

            // Entries are not trimmed, so each piece is passed to LocaleInfo exactly as written
            // between commas.
            string[] languagueCodeSet = DefaultConfigOrigin.DefaultConfig.CountryCodeSet.Split(',');
            // If the first entry maps to None, the whole list falls back to English, even when
            // later entries are valid.
            if (0 >= languagueCodeSet.Length ||
                LocaleInfo.CountryCodeByLanguageCode(languagueCodeSet[0]).Equals(CountryCode.None))
            {
                ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode = CountryCode.EN;
                CountryCodeSet = new CountryCode[] { CountryCode.EN };
                return;
            }


            CountryCodeSet = new CountryCode[languagueCodeSet.Length];
            for (int i = 0; i < languagueCodeSet.Length; ++i)
            {
                CountryCodeSet[i] = LocaleInfo.CountryCodeByLanguageCode(languagueCodeSet[i]);
            }

            // Unknown entries are dropped: for "a,b,c" with only b unknown, the set keeps the
            // codes for a and c in that order.
            CountryCodeSet = CountryCodeSet.Where(countryCode => !countryCode.Equals(CountryCode.None)).ToArray();

            // Cannot be empty here, because the first entry was checked to map to a real code.
            var defaultCountryCode = CountryCodeSet[0];

            var currentCountryCode = ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode;
            // A saved choice outside the set is replaced by its first entry: with set {X, Y} and
            // saved Z, the country becomes X.
            if (currentCountryCode.Equals(CountryCode.None) ||
                false == CountryCodeSet.Any(countryCode => countryCode.Equals(currentCountryCode)))
            {
                ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode = defaultCountryCode;
            }
            else
            {
                ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode = currentCountryCode;
            }
        }

        /// <summary>
        /// Overwrites banner fields in place with the entry for the saved country's language; empty
        /// localized values leave the base field unchanged.
        /// </summary>
        void InitBanners()
        {
            // Lowercased because the i18n dictionary, deserialized with default string comparison,
            // is case-sensitive.
            var languageCode = LocaleInfo.LanguageCodeByCountryCode(ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode).ToLower();

            foreach (Banner banner in Banners)
            {
                if (null == banner.i18n)
                    continue;

                if (banner.i18n.ContainsKey(languageCode))
                {
                    i18n i18n = banner.i18n[languageCode];
                    if (!string.IsNullOrEmpty(i18n.Title))
                        banner.Title = i18n.Title;

                    if (!string.IsNullOrEmpty(i18n.ImageUrl))
                    {
                        banner.ImageUrl = i18n.ImageUrl;
                    }

                    // Parsed with Convert.ToDateTime under the current culture, then shifted from
                    // server time by the offset set in InitCountryCodeSet.
                    if (!string.IsNullOrEmpty(i18n.UpdatedAt))
                        banner.UpdatedAt = ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(Convert.ToDateTime(i18n.UpdatedAt));
                }
            }
        }

        /// <summary>
        /// 공지사항
        /// </summary>
        void InitNotices()
        {
            // Same lookup as InitBanners; notices additionally take a localized description.
            var languageCode = LocaleInfo.LanguageCodeByCountryCode(ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode).ToLower();

            foreach (Notice notice in Notices)
            {
                if (null == notice.i18n)
                    continue;

                if (notice.i18n.ContainsKey(languageCode))
                {
                    i18n i18n = notice.i18n[languageCode];
                    if (!string.IsNullOrEmpty(i18n.Title))
                        notice.Title = i18n.Title;

                    if (!string.IsNullOrEmpty(i18n.ImageUrl))
                        notice.ImageUrl = i18n.ImageUrl;

                    if (!string.IsNullOrEmpty(i18n.Desc))
                        notice.Description = i18n.Desc;

                    if (!string.IsNullOrEmpty(i18n.UpdatedAt))
                        notice.UpdatedAt = ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(Convert.ToDateTime(i18n.UpdatedAt));
                }
            }
        }


        /// <summary>
        /// The countryCode argument only decides whether CNY pricing applies, while item names
        /// follow the saved GameOption country.
        /// </summary>
        public void InitShopItem(string countryCode)
        {
            ItemMarketType marketType;
            // Empty input is logged and treated as EN.
            if (string.IsNullOrEmpty(countryCode))
            {
                Debug.LogError(string.Format("[ClientConfigModel::InitShopItem] Invalid CountryCode - {0}", countryCode));
                countryCode = "EN";
            }
            // Uppercased because Enum.IsDefined with a string compares names case-sensitively;
            // "cn" becomes "CN" and enables CNY-only pricing.
            countryCode = countryCode.ToUpper();

            var includeCurrencyCodeCNY = false;
            // An unknown code is logged but still continues, with CNY pricing off.
            if (!Enum.IsDefined(typeof(CountryCode), countryCode))
            {
                Debug.LogError(string.Format("[ClientConfigModel::InitShopItem] Invalid CountryCode - {0}", countryCode));
            }
            else
            {
                includeCurrencyCodeCNY = ((CountryCode)Enum.Parse(typeof(CountryCode), countryCode)).Equals(CountryCode.CN);
            }
            var languageCode = LocaleInfo.LanguageCodeByCountryCode(ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode);
            var itemMarketTypes = (ItemMarketType[])Enum.GetValues(typeof(ItemMarketType));
            Array.Sort(itemMarketTypes, new ItemMarketTypeCompare());
            Items = new Dictionary<ItemMarketType, ShopItem[]>();
            // The apl brand picks Xmta markets (the Android one chosen by CNY); otherwise Android
            // uses GooglePlay, iPhone uses AppStore, and every other platform, including the
            // editor, uses Stripe.
            if (ServiceProvider.Instance.LoginBrandType.Equals(LoginBrandType.apl))
            {
                if (Application.platform == RuntimePlatform.Android)
                    marketType = includeCurrencyCodeCNY ? ItemMarketType.XmtaWMComplete : ItemMarketType.XmtaWM;
                else
                    marketType = ItemMarketType.Xmta;
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                marketType = ItemMarketType.GooglePlay;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                marketType = ItemMarketType.AppStore;
            }
            else
            {
                marketType = ItemMarketType.Stripe;
            }

            // The predicate also renames items as a side effect, so every paid item gets its
            // localized name even when filtered out. CNY mode keeps only CNY-priced items;
            // otherwise CNY items are excluded.
            var paidItems = ConfigOrigin
                .PaidItems.Where(item =>
                {
                    var name = item.Names.GetValueByLanguageCode(languageCode);
                    if (!string.IsNullOrEmpty(name))
                        item.Name = name;

                    return item.MarketType.Equals(marketType) &&
                           (includeCurrencyCodeCNY ? item.CurrencyCode == ItemCurrencyCode.CNY : item.CurrencyCode != ItemCurrencyCode.CNY);
                }).ToArray();

            // Game items need only the Platform market, with no currency rule.
            var gameItems = ConfigOrigin
                .GameItems.Where(item =>
                {
                    string name = item.Names.GetValueByLanguageCode(languageCode);
                    if (!string.IsNullOrEmpty(name))
                        item.Name = name;

                    return item.MarketType.Equals(ItemMarketType.Platform);
                }).ToArray();

            // A market key is added only when it has items, so consumers must check for it;
            // billing is initialized only when there is something to sell.
            if (0 < paidItems.Length)
            {
                Items.Add(marketType, paidItems);
                BillingProxy.Initialize(marketType, paidItems.ToList());
            }

            if (0 < gameItems.Length)
            {
                Items.Add(ItemMarketType.Platform, gameItems);
            }
        }

        /// <summary>
        /// Returns to the unloaded state: getters that dereference the parsed objects throw again
        /// until the next SetConfigString, and Checking lets the next version check return
        /// correctly.
        /// </summary>
        public void Clear()
        {
            DisposeVersionCheck();
            VersionCheckState.Value = VersionCheckStates.Checking;

            DefaultConfigOrigin = null;
            ConfigOrigin = null;
            ConfigLoadComplete.Value = false;
            _exceptionCnt = 0;
        }

        /// <summary>
        /// Safe to call repeatedly; clearing the reference makes the second call a no-op.
        /// </summary>
        private void DisposeVersionCheck()
        {
            if (_disposableVersionCheck != null)
            {
                _disposableVersionCheck.Dispose();
                _disposableVersionCheck = null;
            }
        }

        /// <summary>
        /// Reverses the comparison, ordering market types by descending underlying value: 1, 3, 2
        /// sorts to 3, 2, 1.
        /// </summary>
        private class ItemMarketTypeCompare : IComparer<ItemMarketType>
        {
            public ItemMarketTypeCompare()
            {
            }

            public int Compare(ItemMarketType type1, ItemMarketType type2)
            {
                return ((int)type2).CompareTo((int)type1);
            }
        }
    }

    /// <summary>
    /// Wrapper matching the top-level DefaultConfig object of the configuration JSON.
    /// </summary>
    public class DefaultConfigOrigin
    {
        public DefaultConfig DefaultConfig;
    }

    /// <summary>
    /// Each array stays null when its key is absent from the JSON.
    /// </summary>
    public class ConfigOrigin
    {
        public Notice[] Notices;
        public Banner[] Banners;
        public ShopItem[] PaidItems;
        public ShopItem[] GameItems;
        public ItemIcon[] ItemIcons;
        public Avatar[] Avatars;
        public Skin[] Skins;
    }

    public class DefaultConfig
    {
        public string LatestAppVersion;
        public string MinAppVersion;
        public int MaxMultiTableCount;
        public bool EnableMultiTableView;

        public string SignupUrl;
        public string TermsUrl;
        public string ForgotPasswordUrl;
        public string ChangePasswordUrl;
        public bool EnableRegulation;

        public string AppDownloadUrl;
        public string AppArchiveUrl;
        public bool EnableAutoPatch;



        public DateTime MaintenanceStartTime;
        public DateTime MaintenanceEndTime;

        public DateTime SystemMaintenanceStartTime;
        public DateTime SystemMaintenanceEndTime;

        public string DisplayName;
        public string AppName;

        public bool EnableAffiliateCode;
        /// <summary>
        /// Comma-separated language codes parsed by InitCountryCodeSet; the first entry decides the
        /// fallback.
        /// </summary>
        public string CountryCodeSet;
    }

    /// <summary>
    /// Name is overwritten by InitShopItem from Names, keyed by language code, when a non-empty
    /// translation exists.
    /// </summary>
    public class ShopItem
    {
        public int Id;
        public string Name;
        public Dictionary<string, string> Names;
        public string Description;

        public ItemStatus Status;       //(0:cancel 1:open 99:delete)

        public int IconId;
        public PlatformItemType ItemType;
        public long ItemAmount;

        public long ItemBonusAmount;


        public ItemMarketType MarketType;

        public string MarketProductId;
        public decimal SalesPrice;
        public decimal OriginalPrice;
        public ItemCurrencyCode CurrencyCode;
        public string CurrencySymbol;

        public ItemPaymentMethod MethodType;
    }

    /// <summary>
    /// ImageName is cached on first read as "ItemIcon_{Id}.{ext}", with ext the lowercased text
    /// after the last dot of Url: Id 7 and a Url ending ".PNG" give "ItemIcon_7.png". Later Url
    /// changes are ignored and a null Url throws.
    /// </summary>
    public class ItemIcon : IBrandImage
    {
        public int Id;
        public ItemIconType Type;

        public string Url { 
            get;
            set;
        }

        public DateTime UpdatedAt {
            get;
            set;

        }

        private string _imageName;


        public string ImageName
        {
            get
            {
                return (_imageName ?? (_imageName = String.Format("{0}_{1}.{2}", "ItemIcon", Id, Url.Split('.').Last().ToLower())));
            }
        }
    }

    /// <summary>
    /// Same cached naming as ItemIcon with the "Avatar" prefix, e.g. "Avatar_3.jpg".
    /// </summary>
    public class Avatar : IBrandImage
    {
        public int Id;
        public AvatarType Type;

        public DateTime ExpiredAt { get; set; }

        private string _imageName;
        
        public string Url { 
            get;
            set;
        }
        public DateTime UpdatedAt {
            get;
            set;
        }

        public string ImageName
        {
            get
            {
                return (_imageName ?? (_imageName = String.Format("{0}_{1}.{2}", "Avatar", Id, Url.Split('.').Last().ToLower())));
            }
        }
    }

    /// <summary>
    /// SkinType is overwritten by InitSkin from key. ImageName is key plus Url's lowercased
    /// extension, e.g. key "skin.login.bg" with a ".JPG" Url gives "skin.login.bg.jpg".
    /// </summary>
    public class Skin : IBrandImage
    {
        [SetByClient]
        public SkinType SkinType;

        public string key;
        private string _imageName;
        
        public string Url { get; set; }
        public DateTime UpdatedAt {
            get;
            set;
        }
        public string ImageName
        {
            get { return _imageName ?? (_imageName = String.Format("{0}.{1}", key, Url.Split('.').Last().ToLower())); }
        }
        public override string ToString()
        {
            // Reads ImageName, so it caches the name and throws when Url is null.
            return string.Format("[SkinType = {0}, key = {1}, Url = {2}, UpdatedAt = {3}, ImageName = {4}]", SkinType, key, Url, UpdatedAt, ImageName);
        }
    }

    /// <summary>
    /// Title, ImageUrl and UpdatedAt may be replaced by the localized entry from i18n; UpdatedAt is
    /// a DateTime while the i18n value is a string.
    /// </summary>
    public class Banner
    {
        public int Id;
        public string Title;
        public string ImageUrl;
        public DateTime UpdatedAt;
        public string ActionParam;
        public OpenType ActionType;
        public Dictionary<string, i18n> i18n;
    }

    /// <summary>
    /// Inherits Banner's fields and i18n map; InitNotices also applies the localized Desc to
    /// Description.
    /// </summary>
    public class Notice : Banner
    {
        public string Description;
        public AttributeType Attribute;
        public string Url;
        public AttrPeriod AttrPeriod;
        public AttrRepeat AttrRepeat;
    }

    /// <summary>
    /// All fields are strings; UpdatedAt is later parsed with Convert.ToDateTime.
    /// </summary>
    public class i18n
    {
        public string Title;       //타이틀
        public string Desc;        //내용
        public string ImageUrl;    //이미지 URL
        public string UpdatedAt;   //이미지갱신시간
    }
}
