namespace Assets.Scripts.Platform
{
    /// <summary>
    /// Platform account API methods; the member name is the last segment of
    /// account/{brand}/{method}.
    /// </summary>
    public enum AccountApiMethod
    {
        loginTokens,
        signup,
        expire,
        refreshCertification,
        updateCertification,
    }

    /// <summary>
    /// Error codes of the platform API, parsed by name from the error body's code/errorCode.
    /// </summary>
    public enum PlatformResultCode
    {
        UNKNOWN,
        ACCOUNT_NOT_FOUND,
        ACCOUNT_ALREADY_EXIST,
        ACCOUNT_SUSPENDED,
        INVALID_PASSWORD,
        ANOTHER_PASSWORD,
        USER_ALREADY_REGISTED,
        USERID_LENGTH_NOT_SATISFIABLE,
        USERID_PATTERN_NOT_SATISFIABLE,
        PASSWORD_LENGTH_NOT_SATISFIABLE,
        PASSWORD_PATTERN_NOT_SATISFIABLE,
        NICKNAME_LENGTH_NOT_SATISFIABLE,
        NICKNAME_PATTERN_NOT_SATISFIABLE,
        SCREENNAME_ALREADY_EXIST,
        EXCEEDED_USAGE,
        NOT_FOUND_CERTIFICATION,
        EXPIRED_CERTIFICATION,
        BRAND_AFFILIATE_SUSPENDED,
        BRAND_AFFILIATE_NOT_FOUND,
        EXTERNAL_ACCESS_TOKEN_NOT_VALID,
        ALREADY_PURCHASED_ORDER,
        HOLDEM_CLUB_INTERNAL_ERROR,
        HOLDEM_CLUB_LOGIN_FAILED_EXCEED,
        WECHAT_NOT_SUPPORT,
        WECHAT_ACCESS_SERVER_FAILED,
        WECHAT_EXCEPTION,
        WECHAT_AUTH_FAILED,
        WECHAT_OPEN_ID_INVALID,
        WECHAT_AUTH_CODE_INVALID,
        WECHAT_APP_ID_INVALID,
        WECHAT_ACCESS_TOKEN_INVALID,
        WECHAT_REFRESH_TOKEN_INVALID,
        WECHAT_TOKEN_TIMEOUT,
    }

    /// <summary>
    /// Device kind sent to the platform as its number (config URL, token requests).
    /// </summary>
    public enum DeviceTypeForPlatform
    {
        all = 0,
        ios = 1,
        android = 2,
        unity = 3,
        osx = 4,
    }

    /// <summary>
    /// Login unit sent as unitTypeInt (the WeChat requests send 30).
    /// </summary>
    public enum UnitTypeForPlatform
    {
        fb = 20,
    }

    /// <summary>
    /// The "result" argument of the authentication web page; 1 is success, as for the terms page.
    /// </summary>
    public enum AuthenticationResultCode
    {
        Fail = 0,
        Success = 1,
        AccounAlreadyExist = 2,
        UnderageError = 3,
        EncryptionErrors = 4,
        SitePasswordError = 5,
        InputDataError = 6,
        DecodingError = 7,
    }
}
