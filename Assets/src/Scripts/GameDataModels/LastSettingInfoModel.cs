/*
 * Keeps the player's local settings and saved login data in Unity PlayerPrefs.
 * LastSettingInfoModel.Initialize builds a GameOption, a GuideViewOption and a WeChatLoginToken,
 * and each reads its stored values when constructed. It also starts an empty cache of SaveAccount
 * entries keyed by brand and guest flag. Keys are prefixed with the login brand, or for the token
 * with version, environment and package id, so separate brands or builds keep separate stored
 * values. Option setters write through to PlayerPrefs, while account records are written only by
 * SavePlayerPrefs.
 */
using Assets.Scripts.Common;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.GameDataModels {
    public class LastSettingInfoModel : SimpleManageObject {
        public GameOption GameOption { get; set; }

        public GuideViewOption GuideViewOption { get; set; }

        /// <summary>
        /// Cache of one account record per brand and guest/member pair. It is created in
        /// Initialize, so GetSaveAccount must not be called before it.
        /// </summary>
        public Dictionary<KeyValuePair<LoginBrandType, bool>, SaveAccount> Accounds { get; set; }

        public WeChatLoginToken WeChatLoginToken { get; set; }

        /// <summary>
        /// Returns the cached entry for the pair. On the first request it instead creates one,
        /// caches it and loads its stored values. Later calls for the same pair reuse that object
        /// and do not reload from PlayerPrefs.
        /// </summary>
        public SaveAccount GetSaveAccount(LoginBrandType brandType, bool isGuest) {
            SaveAccount result;
            var keyValuePair = new KeyValuePair<LoginBrandType, bool>(brandType, isGuest);
            if (Accounds.TryGetValue(keyValuePair, out result)) return result;
            Accounds.Add(keyValuePair, result = new SaveAccount(brandType, isGuest));
            result.LoadPlayerPrefs();
            return result;
        }
        public LastSettingInfoModel() { }

        /// <summary>
        /// The brand is read from ServiceProvider once here, so a later brand change is not
        /// reflected until Initialize runs again.
        /// </summary>
        public override void Initialize() {
            base.Initialize();
            GameOption = new GameOption(NonMonoInstance<ServiceProvider>.Instance.LoginBrandType);
            GuideViewOption = new GuideViewOption(NonMonoInstance<ServiceProvider>.Instance.LoginBrandType);
            Accounds = new Dictionary<KeyValuePair<LoginBrandType, bool>, SaveAccount>();
            WeChatLoginToken = new WeChatLoginToken(NonMonoInstance<ServiceProvider>.Instance.BundleIdentifier);
        }

        /// <summary>
        /// Uses the guest entry for the brand. Only Id, Password and IsRemember are updated, the
        /// other stored flags keep their loaded values, and the entry is saved at once.
        /// </summary>
        public void SaveGuestAccount(LoginBrandType brandType, bool isRemember, string id, string password) {
            var saveAccount = GetSaveAccount(brandType, true);
            saveAccount.Id = id;
            saveAccount.Password = password;
            saveAccount.IsRemember = isRemember;
            saveAccount.SavePlayerPrefs();
        }

        public void SaveAccount(LoginBrandType brandType, bool isRemember, string id, string password, LoginPlatform platformType) {
            // Passes isRememberId as false, so the result is all-or-nothing: with isRemember true
            // both id and password are stored, otherwise both are cleared.
            SaveAccount(brandType, false, isRemember, id, password, platformType);
        }

        /// <summary>
        /// Works on the member (non-guest) entry, and three cases decide what persists. Full
        /// remember keeps id and password, id-only remember keeps the id and blanks the password,
        /// and neither blanks both. For example isRemember false, isRememberId true and id "abc"
        /// store Id "abc", an empty Password, IsRememberId true and IsRemember false.
        /// </summary>
        public void SaveAccount(LoginBrandType brandType, bool isRememberId, bool isRemember, string id, string password, LoginPlatform platformType) {
            var saveAccount = GetSaveAccount(brandType, false);
            if (isRemember) {
                // Remembering the password implies remembering the id, so the stored flags never
                // claim a password without an id.
                isRememberId = true;
                saveAccount.Id = id;
                saveAccount.Password = password;
            }
            else if (isRememberId) {
                saveAccount.Id = id;
                saveAccount.Password = string.Empty;
            }
            else {
                saveAccount.Id = saveAccount.Password = string.Empty;
            }
            saveAccount.IsRememberId = isRememberId;
            saveAccount.IsRemember = isRemember;
            // The platform is stored as the enum's integer value, and SavePlayerPrefs then flushes
            // the record to disk and reloads it.
            saveAccount.LastLoginType = (int) platformType;
            saveAccount.SavePlayerPrefs();
        }
    }


    /// <summary>
    /// Remembers whether the game-table guide is shown, under a brand-prefixed key. The guide
    /// defaults to on when nothing is stored.
    /// </summary>
    public class GuideViewOption {
        private readonly string _gameTableGuideOnKey;
        private bool _gameTableGuideOn;

        internal GuideViewOption(LoginBrandType loginBrandType) {
            var keyFormat = string.Format("{0}", loginBrandType);
            _gameTableGuideOnKey = string.Format("{0}_gameTableGuideOnKey", keyFormat);
            _gameTableGuideOn = (1 == PlayerPrefs.GetInt(_gameTableGuideOnKey, 1));
        }

        public bool GameTableGuideOn {
            get { return _gameTableGuideOn; }
            set {
                // PlayerPrefs is written only when the value actually changes, while the field is
                // set either way.
                if (_gameTableGuideOn != value) {
                    PlayerPrefs.SetInt(_gameTableGuideOnKey, value ? 1 : 0);
                }
                _gameTableGuideOn = value;
            }
        }
    }

    /// <summary>
    /// Sound, vibration, ColorDeckOn, time zone and country settings for one brand, cached in
    /// fields and written through to PlayerPrefs by the setters.
    /// </summary>
    public class GameOption
    {
        private readonly string _volumeKey;
        private readonly string _bgmOnKey;
        private readonly string _soundEffectOnKey;
        private readonly string _vibratorOnKey;
        private readonly string _colorDeckOnKey;
        private readonly string _timeZoneKey;
        private readonly string _countryCodeKey;

        private float _volume;
        private bool _bgmOn;
        private bool _soundEffectOn;
        private bool _vibratorOn;
        private bool _colorDeckOn;
        private int _timeZone;
        private CountryCode _countryCode;

        /// <summary>
        /// Builds one key per setting from the brand name, so a brand named B gives "B_volumeKey",
        /// then loads all values.
        /// </summary>
        internal GameOption(LoginBrandType loginBrandType)
        {
            var keyFormat = string.Format("{0}", loginBrandType);
            _volumeKey = string.Format("{0}_volumeKey", keyFormat);
            _bgmOnKey = string.Format("{0}_bgmOnKey", keyFormat);
            _soundEffectOnKey = string.Format("{0}_soundEffectOnKey", keyFormat);
            _vibratorOnKey = string.Format("{0}_vibratorOnKey", keyFormat);
            _colorDeckOnKey = string.Format("{0}_colorDeckOnKey", keyFormat);
            _timeZoneKey = string.Format("{0}_timeZoneKey", keyFormat);
            _countryCodeKey = string.Format("{0}_countryCodeKey", keyFormat);

            LoadPlayerPrefs();
        }

        /// <summary>
        /// When a key is absent the defaults are volume 1, every toggle on, time zone -1 and
        /// country code 0. Booleans count as on only when stored as 1. Only the fields are set
        /// here, so loading does not apply language or currency.
        /// </summary>
        internal void LoadPlayerPrefs()
        {
            _volume = PlayerPrefs.GetFloat(_volumeKey, 1f);
            _bgmOn = (1 == PlayerPrefs.GetInt(_bgmOnKey, 1));
            _soundEffectOn = (1 == PlayerPrefs.GetInt(_soundEffectOnKey, 1));
            _vibratorOn = (1 == PlayerPrefs.GetInt(_vibratorOnKey, 1));
            _colorDeckOn = (1 == PlayerPrefs.GetInt(_colorDeckOnKey, 1));
            _timeZone = PlayerPrefs.GetInt(_timeZoneKey, -1);
            _countryCode = (CountryCode) PlayerPrefs.GetInt(_countryCodeKey, 0);
        }

        public float Volume
        {
            get { return _volume; }
            set
            {
                // The write is skipped only when the new float compares equal to the cached one.
                if (_volume != value)
                {
                    PlayerPrefs.SetFloat(_volumeKey, value);
                }
                _volume = value;
            }
        }

        /// <summary>
        /// Same write-on-change pattern as Volume, with the flag stored as 1 or 0.
        /// </summary>
        public bool BgmOn
        {
            get { return _bgmOn; }
            set
            {
                if (_bgmOn != value)
                {
                    PlayerPrefs.SetInt(_bgmOnKey, value ? 1 : 0);
                }
                _bgmOn = value;
            }
        }

        public bool SoundEffectOn
        {
            get { return _soundEffectOn; }
            set
            {
                if (_soundEffectOn != value)
                {
                    PlayerPrefs.SetInt(_soundEffectOnKey, value ? 1 : 0);
                }
                _soundEffectOn = value;
            }
        }

        public bool VibratorOn
        {
            get { return _vibratorOn; }
            set
            {
                if (_vibratorOn != value)
                {
                    PlayerPrefs.SetInt(_vibratorOnKey, value ? 1 : 0);
                }
                _vibratorOn = value;
            }
        }

        public bool ColorDeckOn
        {
            get { return _colorDeckOn; }
            set
            {
                if (_colorDeckOn != value)
                {
                    PlayerPrefs.SetInt(_colorDeckOnKey, value ? 1 : 0);
                }
                _colorDeckOn = value;
            }
        }

        /// <summary>
        /// A value of -1 is what loading yields when no time zone has been stored.
        /// </summary>
        public int TimeZone
        {
            get { return _timeZone; }
            set
            {
                if (_timeZone != value)
                {
                    PlayerPrefs.SetInt(_timeZoneKey, value);
                }
                _timeZone = value;
            }
        }

        public CountryCode CountryCode
        {
            get { return _countryCode; }
            // Unlike the other setters, this one always writes PlayerPrefs, even when the value is
            // unchanged. It also switches the string table language and currency setting for the
            // five listed codes, and any other code is only stored.
            set {
                switch (value) {
                    case CountryCode.KR:
                        StringTable.SetLanguage("ko");
                        CurrencyConverter.SetCurrency("ko");
                        break;
                    case CountryCode.EN:
                        StringTable.SetLanguage("en");
                        CurrencyConverter.SetCurrency("en");
                        break;
                    case CountryCode.CN:
                        StringTable.SetLanguage("zh-cn");
                        CurrencyConverter.SetCurrency("zh-cn");
                        break;
                    case CountryCode.TW:
                        StringTable.SetLanguage("zh-tw");
                        CurrencyConverter.SetCurrency("zh-tw");
                        break;
                    case CountryCode.VN:
                        StringTable.SetLanguage("vn");
                        CurrencyConverter.SetCurrency("vn");
                        break;
                }
                PlayerPrefs.SetInt(_countryCodeKey, (int)value);
                _countryCode = value;
            }
        }
    }

    /// <summary>
    /// One stored login record, keyed by brand and guest/member. Its setters are internal, so
    /// outside the assembly it is changed through LastSettingInfoModel.
    /// </summary>
    public class SaveAccount {
        private readonly string _idKeyFormat;
        private readonly string _isGuestFormat;
        private readonly string _passwordKeyFormat;
        private readonly string _rememberIdKeyFormat;
        private readonly string _rememberKeyFormat;
        private readonly string _lastLoginTypeFormat;

        internal SaveAccount(LoginBrandType loginBrandType, bool isGuest) {
            // Only the id key has an underscore before its suffix. A member record for brand B
            // uses "B_member_accountId" but "B_memberaccountPassword", and stored data is read
            // back under these exact strings.
            var keyFormat = string.Format("{0}_{1}", loginBrandType, isGuest ? "guest" : "member");
            _idKeyFormat = string.Format("{0}_accountId", keyFormat);
            _isGuestFormat = string.Format("{0}accountIsGuest", keyFormat);
            _passwordKeyFormat = string.Format("{0}accountPassword", keyFormat);
            _rememberIdKeyFormat = string.Format("{0}accountRememberId", keyFormat);
            _rememberKeyFormat = string.Format("{0}accountRemember", keyFormat);
            _lastLoginTypeFormat = string.Format("{0}accountLastLoginType", keyFormat);
        }

        public string Id { get; internal set; }
        public string Password { get; internal set; }
        public bool IsGuest { get; internal set; }
        public bool IsRememberId { get; internal set; }
        public bool IsRemember { get; internal set; }
        public int LastLoginType { get; internal set; }

        /// <summary>
        /// IsRemember must be loaded before IsRememberId, because a missing remember-id key falls
        /// back to the remember flag.
        /// </summary>
        internal void LoadPlayerPrefs() {
            Id = PlayerPrefs.GetString(_idKeyFormat, string.Empty);
            Password = PlayerPrefs.GetString(_passwordKeyFormat, string.Empty);
            IsGuest = 1.Equals(PlayerPrefs.GetInt(_isGuestFormat, 0));
            IsRemember = 1.Equals(PlayerPrefs.GetInt(_rememberKeyFormat, 0));
            IsRememberId = 1.Equals(PlayerPrefs.GetInt(_rememberIdKeyFormat, IsRemember ? 1 : 0));
            LastLoginType = PlayerPrefs.GetInt(_lastLoginTypeFormat, 0);
        }

        /// <summary>
        /// Writes every field, flushes to disk with PlayerPrefs.Save, then reloads so the
        /// properties mirror exactly what was stored.
        /// </summary>
        internal void SavePlayerPrefs() {
            PlayerPrefs.SetString(_idKeyFormat, Id);
            PlayerPrefs.SetString(_passwordKeyFormat, Password);
            PlayerPrefs.SetInt(_isGuestFormat, IsGuest ? 1 : 0);
            PlayerPrefs.SetInt(_rememberIdKeyFormat, IsRememberId ? 1 : 0);
            PlayerPrefs.SetInt(_rememberKeyFormat, IsRemember ? 1 : 0);
            PlayerPrefs.SetInt(_lastLoginTypeFormat, LastLoginType);
            PlayerPrefs.Save();
            LoadPlayerPrefs();
        }
    }

    /// <summary>
    /// Stored WeChat access and refresh tokens, keyed by project version, environment name and
    /// package id. A different version or environment therefore reads different keys and starts
    /// with empty tokens.
    /// </summary>
    public class WeChatLoginToken {
        private readonly string _accessTokenKeyFormat;
        private readonly string _refreshTokenKeyFormat;

        /// <summary>
        /// Uses the bundle identifier as the package id, giving the same keys that Initialize gets
        /// by passing BundleIdentifier to the other constructor.
        /// </summary>
        internal WeChatLoginToken() {
            var keyFormat = string.Format("{0}_{1}_{2}",
                NonMonoInstance<ServiceProvider>.Instance.ProjectVersion,
                NonMonoInstance<ServiceProvider>.Instance.EnvironmentName,
                NonMonoInstance<ServiceProvider>.Instance.BundleIdentifier);

            _accessTokenKeyFormat = string.Format("{0}_AccessToken", keyFormat);
            _refreshTokenKeyFormat = string.Format("{0}_RefreshToken", keyFormat);

            LoadPlayerPrefs();
        }

        internal WeChatLoginToken(string packageId)
        {
            var keyFormat = string.Format("{0}_{1}_{2}",
                NonMonoInstance<ServiceProvider>.Instance.ProjectVersion,
                NonMonoInstance<ServiceProvider>.Instance.EnvironmentName,
                packageId);

            _accessTokenKeyFormat = string.Format("{0}_AccessToken", keyFormat);
            _refreshTokenKeyFormat = string.Format("{0}_RefreshToken", keyFormat);

            LoadPlayerPrefs();
        }

        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }

        /// <summary>
        /// Absent keys load as empty strings.
        /// </summary>
        internal void LoadPlayerPrefs() {
            AccessToken = PlayerPrefs.GetString(_accessTokenKeyFormat, string.Empty);
            RefreshToken = PlayerPrefs.GetString(_refreshTokenKeyFormat, string.Empty);
        }

        /// <summary>
        /// Writes both tokens and reloads them so the properties match the stored strings.
        /// </summary>
        internal void SavePlayerPrefs() {
            PlayerPrefs.SetString(_accessTokenKeyFormat, AccessToken);
            PlayerPrefs.SetString(_refreshTokenKeyFormat, RefreshToken);
            LoadPlayerPrefs();
        }
    }
}
