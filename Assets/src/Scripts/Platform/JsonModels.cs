using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using Facebook.Unity;
using Newtonsoft.Json;
using Weltador.Common.Utilities;
using UniRx;
using UnityEngine;
using ButtonType = Assets.Scripts.PrefabsSource.ButtonType;
using DialogType = Assets.Scripts.PrefabsSource.DialogType;

namespace Assets.Scripts.Platform
{
		public class PlatformApiDefine
		{
				/// <summary>
				/// Callers build the path first and put it into the "{0}" slot. Path pieces are not
				/// URL-escaped here.
				/// </summary>
				private static string ApiBase {
						get{
								return ServiceProvider.Instance.PlatformApiUrl + "/{0}";
						}
				}

				private static string PlatformiBase {
						get{
								return ServiceProvider.Instance.PlatformUrl + "/{0}";
						}
				}

				/// <summary>
				/// Gets the default header.
				/// </summary>
				/// <returns>The default header.</returns>
				public static Dictionary<string, string> GetDefaultHeader ()
				{
						return GetDefaultHeader (ServiceProvider.Instance.Environment);
				}
		
				/// <summary>
				/// Environments the key based header.
				/// </summary>
				/// <returns>The key based header.</returns>
				public static Dictionary<string, string> GetDefaultHeader (ServerEnvironmentType environment)
				{
						// HTTP header names are case-insensitive, so "content-Type" still sets the
						// content type.
						var header = new Dictionary<string, string> { 
			{"content-Type", "application/json"}
		};
						// Any environment other than Live and Liveios, including values not listed
						// here, falls through to default and gets the dev key.
						switch (environment) {
						case ServerEnvironmentType.Dev:
						case ServerEnvironmentType.Uat:
						case ServerEnvironmentType.LiveBepo:
						case ServerEnvironmentType.Grac:
						default:
								header.Add ("Authorization", "YOUR_DEV_API_KEY");
								break;
						case ServerEnvironmentType.Live:
						case ServerEnvironmentType.Liveios:
								header.Add ("Authorization", "YOUR_LIVE_API_KEY");
								break;
						}
						return header;
				}

				/// <summary>
				/// Password reset.
				/// </summary>
				/// <returns>The reset.</returns>
				/// <param name="request">Request.</param>
				internal static string PasswordReset (CoreRequest request)
				{
						return string.Format (ApiBase, string.Format ("password/reset{0}", request.ToQueryString ()));
				}
		
				/// <summary>
				/// Account API
				/// </summary>
				internal static string Store ()
				{
						return string.Format (ApiBase, string.Format ("account/store"));
				}

				/// <summary>
				/// Gets the account token for platform auth.
				/// </summary>
				/// <returns>The account token for platform auth.</returns>
				/// <param name="clientToken">Client token.</param>
				internal static string GetAccountTokenForPlatformAuth (string clientToken, int? expireSecond = null)
				{
						if (!expireSecond.HasValue) {
								// The expireSecond query is added only when a value is given; null
								// leaves it off.
								return string.Format (ApiBase, string.Format ("account/token/{0}", clientToken));
						} else {
								return string.Format (ApiBase, string.Format ("account/token/{0}?expireSecond={1}", clientToken, expireSecond));
						}
				}

				/// <summary>
				/// Gets the account WeChat token platform auth.
				/// </summary>
				/// <returns>The account WeChat token platform auth.</returns>
				/// <param name="clientToken">Client token.</param>
				internal static string GetAccountWeChatTokenPlatformAuth (string clientToken)
				{
						return string.Format (ApiBase, string.Format ("account/wechat/token/{0}", clientToken));
				}

				/// <summary>
				/// Gets the fb access token.
				/// </summary>
				/// <returns>Facebook Access Token.</returns>
				/// <param name="reverseHashToken">Reverse hash token.</param>
				internal static string GetFbAccessToken (string reverseHashToken)
				{
						return string.Format (ApiBase, string.Format ("account/fb/{0}/accessToken", reverseHashToken));
				}

				/// <summary>
				/// Gets the WeChat access token.
				/// </summary>
				/// <returns>WeChat Access Token.</returns>
				/// <param name="reverseHashToken">Reverse hash token.</param>
				internal static string GetWeChatAccessToken (string reverseHashToken)
				{
						return string.Format (ApiBase, string.Format ("account/wx/{0}/accessToken", reverseHashToken));
				}

				/// <summary>
				/// Accounts the API.
				/// </summary>
				/// <returns>The API.</returns>
				internal static string AccountApi (AccountApiMethod accountApiMethod, LoginBrandType loginBrand)
				{
						// Enum member names go into the path as they are, so renaming a
						// LoginBrandType or AccountApiMethod member changes the URL.
						return string.Format (ApiBase, string.Format ("account/{0}/{1}", loginBrand, accountApiMethod));
				}

				/// <summary>
				/// Gets the client config.
				/// </summary>
				/// <returns>The client config.</returns>
				/// <param name="loginBrand">Login brand.</param>
				public static string GetClientConfig (LoginBrandType loginBrand, ProjectVersion projectversion)
				{
						// The device type is sent as its integer value. Renumbering or reordering
						// DeviceTypeForPlatform changes this URL and the deviceType field of
						// request bodies.
						return string.Format (ApiBase, string.Format ("provisioning/new/{0}/{1}", (int)GetDeviceTypeForPlatform (projectversion), loginBrand));
				}

				/// <summary>
				/// Override runtime platform.
				/// </summary>
				/// <returns>The client config.</returns>
				/// <param name="platform">Platform.</param>
				/// <param name="loginBrand">Login brand.</param>
				public static string GetClientConfig (RuntimePlatform platform, LoginBrandType loginBrand, ProjectVersion projectversion)
				{
						return string.Format (ApiBase, string.Format ("provisioning/new/{0}/{1}", (int)GetDeviceTypeForPlatform (projectversion, platform), loginBrand));
				}

				/// <summary>
				/// Return Item purchase url.
				/// </summary>
				/// <param name="marketType">Market type.</param>
				/// <param name="userId">User identifier.</param>
				/// <param name="paidItemId">Paid item identifier.</param>
				/// <param name="request">Request.</param>
				public static string GetItemPurchasePageUrl (ItemMarketType marketType, Guid userId, string paidItemId, string hashToken, PurchaseRequest request)
				{
						// This uses the platform web base, not the API base. The market type is
						// lowercased, and the request appends its own "?" query.
						return string.Format (PlatformiBase, string.Format ("{0}/{1}/{2}/{3}{4}", marketType.ToString ().ToLower (), userId.GetValue (), paidItemId, hashToken, request.ToQueryString ()));
				}
		
				/// <summary>
				/// Return Item purchase xmta url.
				/// </summary>
				/// <param name="marketType">Market type.</param>
				/// <param name="userId">User identifier.</param>
				/// <param name="paidItemId">Paid item identifier.</param>
				/// <param name="request">Request.</param>
				public static string GetItemPurchaseXmtaPageUrl (ItemMarketType marketType, Guid userId, string paidItemId, PurchaseXmtaRequest request)
				{
						// Same base and lowercasing as the purchase page, with an "order" segment
						// and no hash token.
						return string.Format (PlatformiBase, string.Format ("{0}/order/{1}/{2}{3}", marketType.ToString ().ToLower (), userId.GetValue (), paidItemId, request.ToQueryString ()));
				}

				/// <summary>
				/// Gets the device type for platform.
				/// </summary>
				/// <returns>The device type for platform.</returns>
				internal static DeviceTypeForPlatform GetDeviceTypeForPlatform (ProjectVersion projectversion)
				{
						var result = GetDeviceTypeForPlatform (projectversion, Application.platform);
						return result;
				}

				/// <summary>
				/// Gets the device type for platform.
				/// </summary>
				/// <returns>The device type for platform.</returns>
				/// <param name="platform">Platform.</param>
				private static DeviceTypeForPlatform GetDeviceTypeForPlatform (ProjectVersion projectversion, RuntimePlatform platform)
				{
						// Platforms not listed, the editor included, stay at all.
						var deviceType = DeviceTypeForPlatform.all;
						switch (platform) {
						case RuntimePlatform.IPhonePlayer:
								deviceType = DeviceTypeForPlatform.ios;
								break;
				
						case RuntimePlatform.Android:
								deviceType = DeviceTypeForPlatform.android;
								break;
				
						case RuntimePlatform.WindowsPlayer:
								// Windows players report android for ProjectVersion.TwoaceM and
								// unity otherwise.
								deviceType = projectversion.Equals (ProjectVersion.TwoaceM) ? DeviceTypeForPlatform.android : DeviceTypeForPlatform.unity;
								;
								break;
				
						case RuntimePlatform.OSXPlayer:
								deviceType = DeviceTypeForPlatform.osx;
								break;
						default:
								break;
						}
            
						return deviceType;
				}
		}

		/// <summary>
		/// Core request.
		/// </summary>
		[Serializable]
		public class CoreRequest
		{
				/// <summary>
				/// To the json string.
				/// </summary>
				/// <returns>The json string.</returns>
				internal string ToJsonString ()
				{
						// Newtonsoft writes every public field and includes nulls by default, so
						// unset fields still appear in the body.
						return JsonConvert.SerializeObject (this);
				}
		
				/// <summary>
				/// Gets the bytes.
				/// </summary>
				/// <returns>The bytes.</returns>
				internal byte[] GetBytes ()
				{
						return Encoding.UTF8.GetBytes (ToJsonString ());
				}
		
				/// <summary>
				/// Converts to querystring.
				/// </summary>
				/// <returns>The to querystring.</returns>
				public string ToQueryString ()
				{
						// Builds "?name=value&..." from the public fields of the runtime type, so
						// fields declared in subclasses are included. Only values are URL-escaped;
						// field names go in as written. A null value gives an empty entry such as
						// "di=". Reflection does not guarantee declaration order, so parameter
						// order may differ from the class layout. With no public fields the result
						// is just "?".
						return "?" + string.Join ("&", GetType ()
				                                  .GetFields ()
				                                  .Select (field => {
								object value = field.GetValue (this);
								return string.Format ("{0}={1}", field.Name, WWW.EscapeURL (value == null ? string.Empty : value.ToString ()));
						}).ToArray ());
				}
		}

		/// <summary>
		/// Request store.
		/// </summary>
		[Serializable]
		public class RequestStore : CoreRequest
		{
				public long itemId;
				public string marketType;
				public string orderId;
				public string originalJson;
				public string packageName;
				public string receipt;
				public uint weltadorId;

				/// <summary>
				/// Initializes a new instance of the <see cref="Assets.Scripts.Platform.RequestStore"/> class.
				/// </summary>
				/// <param name="itemId">Item identifier.</param>
				/// <param name="marketType">Market type.</param>
				/// <param name="orderId">Order identifier.</param>
				/// <param name="originalJson">Original json.</param>
				/// <param name="packageName">Package name.</param>
				/// <param name="receipt">Receipt.</param>
				/// <param name="weltadorId">Weltador identifier.</param>
				internal RequestStore (int itemId, string marketType, string orderId, string originalJson, string packageName, string receipt, uint weltadorId)
				{
						// itemId arrives as int and is widened to long.
						this.itemId = itemId;
						this.marketType = marketType;
						this.orderId = orderId;
						this.originalJson = originalJson;
						this.packageName = packageName;
						this.receipt = receipt;
						this.weltadorId = weltadorId;
				}
		}

		/// <summary>
		/// Request refresh certification.
		/// </summary>
		[Serializable]
		public class RequestRefreshCertification : CoreRequest
		{
				public string username;
				public string di;

				/// <summary>
				/// Initializes a new instance of the <see cref="Assets.Scripts.Platform.RequestRefreshCertification"/> class.
				/// </summary>
				/// <param name="username">Username.</param>
				/// <param name="di">Di.</param>
				internal RequestRefreshCertification (string username, string di)
				{
						this.username = username;
						this.di = di;
				}
		}

		/// <summary>
		/// Request token.
		/// </summary>
		[Serializable]
		public class RequestToken : CoreRequest
		{
				public string username;
				public string password;
				public string pushToken;
				public int deviceType;
				public string localeCode;

				/// <summary>
				/// Initializes a new instance of the <see cref="Assets.Scripts.Platform.RequestToken"/> class.
				/// </summary>
				/// <param name="username">Username.</param>
				/// <param name="password">Password.</param>
				/// <param name="deviceType">Device type.</param>
				/// <param name="localeCode">Locale code.</param>
				internal RequestToken (string username, string password, string pushToken, DeviceTypeForPlatform deviceType, string localeCode)
				{
						this.username = username;
						this.password = password;
						this.pushToken = pushToken;
						this.deviceType = (int)deviceType;
						this.localeCode = localeCode;
				}
		}

		/// <summary>
		/// Request token.
		/// </summary>
		[Serializable]
		public class RequestTokenFacebook : CoreRequest
		{
				public string accessToken;
				public string username;
				public string password;
				public string pushToken;
				public int deviceType;
				public int unitTypeInt;
				public string localeCode;

				/// <summary>
				/// Initializes a new instance of the <see cref="Assets.Scripts.Platform.RequestTokenFacebook"/> class.
				/// </summary>
				/// <param name="fbAccessToken">Fb access token.</param>
				/// <param name="username">Username.</param>
				/// <param name="pushToken">Push token.</param>
				/// <param name="deviceType">Device type.</param>
				/// <param name="localeCode">Locale code.</param>
				internal RequestTokenFacebook (string fbAccessToken, string username, string pushToken, DeviceTypeForPlatform deviceType, string localeCode)
				{
						// Facebook logins always send an empty password and the fb unit type. The
						// AccessToken overload passes the Facebook UserId as username.
						accessToken = fbAccessToken;
						this.username = username;
						password = string.Empty;
						unitTypeInt = (int)UnitTypeForPlatform.fb;
						this.pushToken = pushToken;
						this.deviceType = (int)deviceType;
						this.localeCode = localeCode;
				}

				/// <summary>
				/// Initializes a new instance of the <see cref="Assets.Scripts.Platform.RequestTokenFacebook"/> class.
				/// </summary>
				/// <param name="FacebookToken">Facebook token.</param>
				internal RequestTokenFacebook (AccessToken FacebookToken, string pushToken, DeviceTypeForPlatform deviceType, string localeCode) : this (FacebookToken.TokenString, FacebookToken.UserId, pushToken, deviceType, localeCode)
				{
				}
		}

		/// <summary>
		/// Request token we chat.
		/// </summary>
		[Serializable]
		public class RequestAccessTokenWeChat : CoreRequest
		{
				public string authCode;
				public string packageId;
				public string accessToken;
				public string refreshToken;
				public string localeCode;
				public int deviceType;
				public int unitTypeInt;

				internal RequestAccessTokenWeChat ()
				{
				}

				internal RequestAccessTokenWeChat (string authCode, string packageId, string accessToken, string refreshToken, string localeCode, DeviceTypeForPlatform deviceType, UnitTypeForPlatform unitType)
				{
						// The WeChatAccessToken overload passes that token's accessToken in as
						// authCode.
						this.authCode = authCode;
						this.packageId = packageId;
						this.accessToken = accessToken;
						this.refreshToken = refreshToken;
						this.localeCode = localeCode;
						this.deviceType = (int)deviceType;
						this.unitTypeInt = (int)unitType;
				}

				/// <summary>
				/// Initializes a new instance of the <see cref="Assets.Scripts.Platform.RequestAccessTokenWeChat"/> class.
				/// </summary>
				/// <param name="weChatAccessToken">WeChat access token.</param>
				internal RequestAccessTokenWeChat (WeChatAccessToken weChatAccessToken, string packageId, string accessToken, string refreshToken, string localeCode, DeviceTypeForPlatform deviceType, UnitTypeForPlatform unitType) : this (weChatAccessToken.accessToken, packageId, accessToken, refreshToken, localeCode, deviceType, unitType)
				{
				}
		}

		[Serializable]
		public class ResponseAccessTokenWeChat
		{
				/// <summary>
				/// Creates from json.
				/// </summary>
				/// <returns>The from json.</returns>
				/// <param name="jsonString">Json string.</param>
				internal static ResponseAccessTokenWeChat CreateFromJson (string jsonString)
				{
						return JsonConvert.DeserializeObject<ResponseAccessTokenWeChat> (jsonString);
				}
		
				public override string ToString ()
				{
						return JsonUtility.ToJson (this);
				}
		}

		[Serializable]
		public class WeChatAccessTokenResponse
		{
				public string access_token;
				public string errcode;
				public string errmsg;
				public int expires_in;
				public string nickname;
				public string openid;
				public string refresh_token;
				public string scope;
				public string unionid;

				/// <summary>
				/// Creates from json.
				/// </summary>
				/// <returns>The from json.</returns>
				/// <param name="jsonString">Json string.</param>
				internal static WeChatAccessTokenResponse CreateFromJson (string jsonString)
				{
						return JsonConvert.DeserializeObject<WeChatAccessTokenResponse> (jsonString);
				}
		
				public override string ToString ()
				{
						return JsonUtility.ToJson (this);
				}
		}

		/// <summary>
		/// Tokens.
		/// </summary>
		[Serializable]
		public class WeChatAccessToken
		{
				public string accessToken;
				public DateTime expires;
				public string tokenType;
		}

		/// <summary>
		/// Guests request.
		/// </summary>
		[Serializable]
		public class RequestGuestSignUp : CoreRequest
		{
				public string di;

				/// <summary>
				/// Initializes a new instance of the <see cref="Assets.Scripts.Platform.RequestGuestSignUp"/> class.
				/// </summary>
				/// <param name="di">Di.</param>
				internal RequestGuestSignUp (string di)
				{
						this.di = di;
				}
		}

		/// <summary>
		/// Create account request.
		/// </summary>
		[Serializable]
		public class RequestSignUp : CoreRequest
		{
				public string userId;
				public string password;
				public string nickname;
				public string di;
				public string name;
				public string birthDay;
				public string emailAddress;
				public string phoneNumber;
				public bool emailAgreement;
				public bool smsAgreement;
				public string localeCode;
				public string brandAffiliateCode;
		
				/// <summary>
				/// Initializes a new instance of the <see cref="Assets.Scripts.Platform.RequestSignUp"/> class.
				/// </summary>
				/// <param name="userId">User identifier.</param>
				/// <param name="password">Password.</param>
				/// <param name="nickname">Nickname.</param>
				/// <param name="di">Di.</param>
				/// <param name="name">Name.</param>
				/// <param name="birthdate">Birthdate.</param>
				/// <param name="emailAddress">Email address.</param>
				/// <param name="phoneNumber">Phone number.</param>
				/// <param name="emailAgreement">If set to <c>true</c> email agreement.</param>
				/// <param name="smsAgreement">If set to <c>true</c> sms agreement.</param>
				/// <param name="localeCode">Locale code.</param>
				internal RequestSignUp (string userId, string password, string nickname, string di, string name, DateTime birthdate, string emailAddress, string phoneNumber, bool emailAgreement, bool smsAgreement, string localeCode)
				{
						// birthDay uses the invariant "s" pattern plus a literal Z, with no
						// time-zone conversion. For example, 1990-05-01 00:00 becomes
						// "1990-05-01T00:00:00Z".
						this.userId = userId;
						this.password = password;
						this.nickname = nickname;
						// A null or empty di falls back to userId.
						this.di = string.IsNullOrEmpty (di) ? userId : di;
						this.name = name;
						//yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'
						this.birthDay = birthdate.ToString ("s") + "Z";
						this.emailAddress = emailAddress;
						this.phoneNumber = phoneNumber;
						this.emailAgreement = emailAgreement;
						this.smsAgreement = smsAgreement;
						this.localeCode = localeCode;
				}
		
				internal RequestSignUp (string emailAddress, string password, string localeCode, string brandAffiliateCode, bool emailAgreement = true)
				{
						// This form uses the email as both userId and emailAddress. di, nickname,
						// name, birthDay and phoneNumber stay null, smsAgreement stays false, and
						// emailAgreement defaults to true.
						userId = this.emailAddress = emailAddress;
						this.password = password;
						this.localeCode = localeCode;
						this.brandAffiliateCode = brandAffiliateCode;
						this.emailAgreement = emailAgreement;
				}
		}

		/// <summary>
		/// Request reset password.
		/// </summary>
		[Serializable]
		public class RequestResetPassword : CoreRequest
		{
				public string di;
				public string username;
				public string password;

				/// <summary>
				/// Initializes a new instance of the <see cref="Assets.Scripts.Platform.RequestResetPassword"/> class.
				/// </summary>
				/// <param name="userId">User identifier.</param>
				/// <param name="password">Password.</param>
				/// <param name="di">Di.</param>
				internal RequestResetPassword (string userId, string password, string di)
				{
						username = userId;
						this.password = password;
						this.di = di;
				}
		}

		/// <summary>
		/// Request reset password send mail.
		/// </summary>
		[Serializable]
		public class RequestResetPasswordSendMail : CoreRequest
		{
				public string userEmail;
				public string brandCode;

				/// <summary>
				/// Initializes a new instance of the <see cref="Assets.Scripts.Platform.RequestResetPasswordSendMail"/> class.
				/// </summary>
				/// <param name="userEmail">User email.</param>
				/// <param name="brandCode">Brand code.</param>
				internal RequestResetPasswordSendMail (string userEmail, LoginBrandType brandCode)
				{
						this.userEmail = userEmail;
						// Sent as the enum member name.
						this.brandCode = brandCode.ToString ();
				}
		}

		/// <summary>
		/// Request renewal.
		/// </summary>
		[Serializable]
		public class RequestUpdateCertification : CoreRequest
		{
				public string di;
				public string username;
				public string password;
				public string name;
				public string birthDay;
				public string nickname;

				/// <summary>
				/// Initializes a new instance of the <see cref="Assets.Scripts.Platform.RequestUpdateCertification"/> class.
				/// </summary>
				/// <param name="userId">User identifier.</param>
				/// <param name="password">Password.</param>
				/// <param name="di">Di.</param>
				/// <param name="name">Name.</param>
				/// <param name="birthdate">Birthdate.</param>
				internal RequestUpdateCertification (string userId, string password, string di, string name, DateTime birthdate)
				{
						username = userId;
						this.password = password;
						this.di = di;
						this.name = name;
						//yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'
						birthDay = birthdate.ToString ("s") + "Z";
				}
		}

		[Serializable]
		public class ServerTraceInfo
		{
				public string exceptionMessage;
				public string stackTrace;

				public override string ToString ()
				{
						return string.Format ("[ServerTraceInfo::exceptionMessage={0}, stackTrace={1}]", exceptionMessage, stackTrace);
				}
		}

		/// <summary>
		/// Weltador api exception.
		/// </summary>
		[Serializable]
		public class ApiException
		{
				public string code;
				public string errorCode;
				public string message;
				public string developerMessage;
				public string moreInfo;
				public ServerTraceInfo serverTraceInfo;

				/// <summary>
				/// Gets the result code.
				/// </summary>
				/// <value>The result code.</value>
				public PlatformResultCode ResultCode {
						// A non-empty code takes priority over errorCode. Enum.Parse is
						// case-sensitive and throws on null, empty or unknown names, and all of
						// these map to UNKNOWN. A numeric string parses to that number even if no
						// member has that value.
						get {
								try {
										if (string.IsNullOrEmpty (code)) {
												return (PlatformResultCode)Enum.Parse (typeof(PlatformResultCode), errorCode);
										} else {
												return (PlatformResultCode)Enum.Parse (typeof(PlatformResultCode), code);
										}
								} catch (Exception) {
										return PlatformResultCode.UNKNOWN;
								}
						}
				}
		
				/// <summary>
				/// Creates from json.
				/// </summary>
				/// <returns>The from json.</returns>
				/// <param name="jsonString">Json string.</param>
				internal static ApiException CreateFromJson (string jsonString)
				{
						return JsonConvert.DeserializeObject<ApiException> (jsonString);
				}

				/// <summary>
				/// Creates from json, or null when the body is empty or no json (e.g. no network).
				/// </summary>
				internal static ApiException TryCreateFromJson (string jsonString)
				{
						try {
								return CreateFromJson (jsonString);
						} catch (Exception) {
								return null;
						}
				}
		
				public override string ToString ()
				{
						return string.Format ("ResultCode={0}, message={1}, serverTraceInfo={2}", ResultCode, message, serverTraceInfo);
				}
		}

		/// <summary>
		/// Token.
		/// </summary>
		[Serializable]
		public class Token
		{
				public string countryCode;
				public int weltadorId;
				public string token;
				public string accessToken;
				public string refreshToken;
		
				/// <summary>
				/// Creates from json.
				/// </summary>
				/// <returns>The from json.</returns>
				/// <param name="jsonString">Json string.</param>
				internal static Token CreateFromJson (string jsonString)
				{
						return JsonConvert.DeserializeObject <Token> (jsonString);
				}
		
				public override string ToString ()
				{
						return string.Format ("Token={0}", token);
				}
		}

		/// <summary>
		/// Account.
		/// </summary>
		[Serializable]
		public class PlatformAccount
		{
				public string username;
				public string password;
			
				/// <summary>
				/// Creates from json.
				/// </summary>
				/// <returns>The from json.</returns>
				/// <param name="jsonString">Json string.</param>
				internal static PlatformAccount CreateFromJson (string jsonString)
				{
						return JsonConvert.DeserializeObject <PlatformAccount> (jsonString);
				}
		
				public override string ToString ()
				{
						return string.Format ("username={0}, password={1}", username, password);
				}
		}

		/// <summary>
		/// Platform Crash message.
		/// </summary>
		[Serializable]
		public class CrashMessage
		{
				public string deviceName;
				public string logLevel;
				public string errorMessage;
				public string timeStamp;
		
				public CrashMessage (string deviceName, string logLevel, string errorMessage)
				{
						this.deviceName = deviceName;
						this.logLevel = logLevel;
						this.errorMessage = errorMessage;
						// Seconds since app start as a float string, not wall-clock time.
						// PlatformCrashReport uses wall-clock time instead.
						timeStamp = Time.realtimeSinceStartup.ToString ();
				}

				public override string ToString ()
				{
						return JsonUtility.ToJson (this);
				}
		}
	
		/// <summary>
		/// Platform crash report request.
		/// </summary>
		[Serializable]
		public class PlatformCrashReport : CoreRequest
		{
				public string deviceName;
				public string logLevel;
				public string errorMessage;
				public string timeStamp;
		
				public PlatformCrashReport (string deviceName, string logLevel, string errorMessage)
				{
						this.deviceName = deviceName;
						this.logLevel = logLevel;
						this.errorMessage = errorMessage;
						// DateTime.Now to the second; the milliseconds are always written as
						// ".000".
						timeStamp = string.Format ("{0:yyyy-MM-ddTHH:mm:ss}.000Z", DateTime.Now);
				}
		}
	
		/// <summary>
		/// Purchase request.
		/// </summary>
		[Serializable]
		public class PurchaseRequest : CoreRequest
		{
				public string packageName;
		
				/// <summary>
				/// Initializes a new instance of the <see cref="Assets.Scripts.Platform.PurchaseRequest"/> class.
				/// </summary>
				/// <param name="packageName">Package name.</param>
				public PurchaseRequest (string packageName)
				{
						this.packageName = packageName;
				}
		}
		
		/// <summary>
		/// Purchase xmta request.
		/// </summary>
		[Serializable]
		public class PurchaseXmtaRequest : CoreRequest
		{
				public string packageName;
				public string langCode;
		
				/// <summary>
				/// Initializes a new instance of the <see cref="Assets.Scripts.Platform.PurchaseXmtaRequest"/> class.
				/// </summary>
				/// <param name="packageName">Package name.</param>
				/// <param name="languageCode">Language code.</param>
				public PurchaseXmtaRequest (string packageName, string languageCode)
				{
						this.packageName = packageName;
						this.langCode = languageCode;
				}
		}
	
		/// <summary>
		/// Token for platform auth.
		/// </summary>
		[Serializable]
		public class TokenForPlatformAuth
		{
				public string uuid;
		
				/// <summary>
				/// Creates from json.
				/// </summary>
				/// <returns>The from json.</returns>
				/// <param name="jsonString">Json string.</param>
				internal static TokenForPlatformAuth CreateFromJson (string jsonString)
				{
						return JsonConvert.DeserializeObject <TokenForPlatformAuth> (jsonString);
				}
		
				public override string ToString ()
				{
						return JsonUtility.ToJson (this);
				}
		}
		
		/// <summary>
		/// Facebook access token response.
		/// </summary>
		[Serializable]
		public class FacebookAccessTokenResponse
		{
				public FacebookAccessToken accessToken;
				public string errorUserMsg;
				public string errorCode;
				public string userFbId;
		
				/// <summary>
				/// Creates from json.
				/// </summary>
				/// <returns>The from json.</returns>
				/// <param name="jsonString">Json string.</param>
				internal static FacebookAccessTokenResponse CreateFromJson (string jsonString)
				{
						return JsonConvert.DeserializeObject <FacebookAccessTokenResponse> (jsonString);
				}
		
				public override string ToString ()
				{
						return JsonUtility.ToJson (this);
				}
		}

		/// <summary>
		/// Facebook access token.
		/// </summary>
		[Serializable]
		public class FacebookAccessToken
		{
				public string accessToken;
				public DateTime expires;
				public string tokenType;
		}
	
		/// <summary>
		/// Fetches a one-time account token pair. Both fetch methods share one static disposable,
		/// so starting either one disposes the request and timer of any fetch still running. Only
		/// the latest call's subscriptions stay live.
		/// </summary>
		public static class PlatformTokenExtension
		{
				public delegate void OnCompletedAccountToken (string hashToken, string reverseHashToken);
		
				/// <summary>
				/// A normal disposable
				/// </summary>
				private static CompositeDisposable _disposable;
				
				/// <summary>
				/// Returns the SHA-256 digest as lowercase hex, two characters per byte, 64
				/// characters in all.
				/// </summary>
				private static string Sha256Hash (string data)
				{
						var sb = new StringBuilder ();  
						// ASCII encoding turns any character above 127 into '?', so two inputs
						// that differ only there hash the same. GUID text is always ASCII.
						byte[] dat = Encoding.ASCII.GetBytes (data);
						SHA256 sha = new SHA256Managed ();
						byte[] result = sha.ComputeHash (dat);
						foreach (byte b in result) {
								sb.AppendFormat ("{0:x2}", b);  
						}
						return sb.ToString ();
				}
		
				public class AccountToken
				{
						public AccountToken (string hashToken, string reverseHashToken)
						{
								HashToken = hashToken;
								ReverseHashToken = reverseHashToken;
						}
			
						public string HashToken { get; private set; }
			
						public string ReverseHashToken { get; private set; }
				}
		
				public static IObservable<AccountToken> GetAccountWeChatToken (int? expireSecond = null)
				{
						var submit = new Subject<AccountToken> ();
						// This must run before the new CompositeDisposable is assigned. Otherwise
						// the earlier fetch's request and timeout would stay subscribed and could
						// still push to their own subject.
						Dispose ();
						_disposable = new CompositeDisposable ();
						var clientTokenForPlatformAuth = Guid.NewGuid ();
						var endpoint = PlatformApiDefine.GetAccountWeChatTokenPlatformAuth (clientTokenForPlatformAuth.ToString ());
						// Take(1) keeps only the first response from the request.
						Observable.Take (ObservableWWW.Get (endpoint, PlatformApiDefine.GetDefaultHeader ()), 1).Subscribe (jsonString => {
								var response = TokenForPlatformAuth.CreateFromJson (jsonString);
								// Both hashes mix the client GUID with the server uuid, in
								// opposite orders. For GUID g and uuid u, hashToken is SHA-256 of
								// "g:u" and reverseHashToken is SHA-256 of "u:g". The GUID is
								// written in its default hyphenated 36-character form, so any
								// other side computing the same hash needs that exact text.
								var forHash = string.Format ("{0}:{1}", clientTokenForPlatformAuth, response.uuid);
								var reverseForHash = string.Format ("{0}:{1}", response.uuid, clientTokenForPlatformAuth); 
								var hashToken = Sha256Hash (forHash);
								var reverseHashToken = Sha256Hash (reverseForHash);
								submit.OnNext (new AccountToken (hashToken, reverseHashToken));
								// Disposing here also cancels the timeout timer, so a success is
								// never followed by a timeout error.
								Dispose ();
						}, ex => {
								string errorMessage;
								var wwwException = ex as WWWErrorException;
								if (wwwException != null) {
										// A WWW error body is parsed as an ApiException and its
										// message is shown. Any other exception shows its own
										// message.
										var response = ApiException.TryCreateFromJson (wwwException.WWW.text);
										errorMessage = response != null ? response.message : ex.Message;
								} else {
										errorMessage = ex.Message;
								}
								// The modal alert opens before the error is passed on, so
								// subscribers see the error after the dialog is already up.
								SystemAlert.SetMessage ("AlertLabel", errorMessage, ButtonType.Ok).SetDialog (DialogType.Modal, true);
								submit.OnError (ex);
								Dispose ();
						}, () => {
								submit.OnCompleted ();
								Dispose ();
						}).AddTo (_disposable);
						var timespan = expireSecond == null
		                                ? TimeSpan.FromMinutes (10)
		                                : TimeSpan.FromSeconds (expireSecond.Value);
						// Whichever finishes first wins. The timer raises a "timeout" error and
						// disposes the request, and a finished request disposes the timer. With
						// expireSecond 30 it waits 30 seconds; with null it waits 10 minutes.
						Observable.Take (Observable.Timer (timespan), 1).Subscribe (_ => {
								submit.OnError (new Exception ("timeout"));
								Dispose ();
						}).AddTo (_disposable);
						return submit;
				}
		
				public static IObservable<AccountToken> GetAccountToken (int? expireSecond = null)
				{
						var submit = new Subject<AccountToken> ();
						Dispose ();
						_disposable = new CompositeDisposable ();
						var clientTokenForPlatformAuth = Guid.NewGuid ();
						// Here expireSecond is also sent to the server as a query value, so one
						// number sets both the requested expiry and the client-side wait. In the
						// WeChat variant it only sets the wait.
						var endpoint = PlatformApiDefine.GetAccountTokenForPlatformAuth (clientTokenForPlatformAuth.ToString (), expireSecond);
						Observable.Take (ObservableWWW.Get (endpoint, PlatformApiDefine.GetDefaultHeader ()), 1).Subscribe (jsonString => {
								var response = TokenForPlatformAuth.CreateFromJson (jsonString);
								var forHash = string.Format ("{0}:{1}", clientTokenForPlatformAuth, response.uuid);
								var reverseForHash = string.Format ("{0}:{1}", response.uuid, clientTokenForPlatformAuth); 
								var hashToken = Sha256Hash (forHash);
								var reverseHashToken = Sha256Hash (reverseForHash);
								submit.OnNext (new AccountToken (hashToken, reverseHashToken));
								Dispose ();
						}, ex => {
								string errorMessage;
								var wwwException = ex as WWWErrorException;
								if (wwwException != null) {
										var response = ApiException.TryCreateFromJson (wwwException.WWW.text);
										errorMessage = response != null ? response.message : ex.Message;
								} else {
										errorMessage = ex.Message;
								}
								SystemAlert.SetMessage ("AlertLabel", errorMessage, ButtonType.Ok).SetDialog (DialogType.Modal, true);
								submit.OnError (ex);
								Dispose ();
						}, () => {
								submit.OnCompleted ();
								Dispose ();
						}).AddTo (_disposable);
						var timespan = expireSecond == null
		                                ? TimeSpan.FromMinutes (10)
		                                : TimeSpan.FromSeconds (expireSecond.Value);
						Observable.Take (Observable.Timer (timespan), 1).Subscribe (_ => {
								submit.OnError (new Exception ("timeout"));
								Dispose ();
						}).AddTo (_disposable);
						return submit;
				}
		
				/// <summary>
				/// Dispose instance.
				/// </summary>
				private static void Dispose ()
				{
						// This can be called when nothing is held. Clearing the field afterwards
						// means the next fetch finds no earlier disposable.
						if (_disposable != null) {
								_disposable.Dispose ();
						}
						_disposable = null;
				}
		}
}
