// Stands in for the platform's HTTP API under /api/v2: client config, login tokens, sign-up, guest expiry, password reset, Facebook and WeChat sign-in tokens and store receipts; and the asset-bundle patch files under /AssetBundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace GameServer
{
    public sealed class PlatformApi : IDisposable
    {
        private const string Base = "/api/v2/";
        private const string BundleBase = "/AssetBundles/", PatchVersion = "1.0";
        /// <summary>A 1×1 picture served for every image the config names.</summary>
        private static readonly byte[] Picture = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

        private readonly State _s;
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>Platform-auth hash token → its reverse hash token, and reverse hash token → the account signed in
        /// with the provider (null while the provider's redirect has not come).</summary>
        private readonly Dictionary<string, string> _auth = new Dictionary<string, string>();
        private readonly Dictionary<string, Account> _linked = new Dictionary<string, Account>();

        public PlatformApi(State state, int port)
        {
            _s = state;
            _listener.Prefixes.Add("http://" + IPAddress.Loopback + ":" + port + "/");
            _listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = await _listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Serve(context));
                }
            });
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private sealed class Reply
        {
            public int Status = 200;
            public object Json;
            public byte[] Bytes;
        }

        private static Reply Fail(int status, string code, string message = null)
        {
            return new Reply { Status = status, Json = new { code, errorCode = code, message = message ?? code } };
        }

        private void Serve(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                string text;
                using (var reader = new StreamReader(context.Request.InputStream))
                    text = reader.ReadToEnd();
                JsonElement body = default(JsonElement);
                if (text.TrimStart().StartsWith("{"))
                    body = JsonDocument.Parse(text).RootElement;
                lock (_s)
                    reply = Route(context.Request, body);
            }
            catch (Exception e)
            {
                reply = Fail(500, "UNKNOWN", e.Message);
            }
            var bytes = reply.Bytes ?? Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply.Json));
            context.Response.StatusCode = reply.Status;
            context.Response.ContentType = reply.Bytes != null ? "image/png" : "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private Reply Route(HttpListenerRequest request, JsonElement body)
        {
            Func<string, string> value = name =>
            {
                JsonElement element;
                if (body.ValueKind == JsonValueKind.Object && body.TryGetProperty(name, out element) && element.ValueKind != JsonValueKind.Null)
                    return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
                return request.QueryString[name];
            };
            var path = request.Url.AbsolutePath;
            if (path.StartsWith(BundleBase))
                return Bundle(path.Substring(BundleBase.Length).Split('/'));
            if (!path.StartsWith(Base))
                return Fail(404, "UNKNOWN", "not found");
            var site = "http://" + request.Url.Authority;
            var seg = path.Substring(Base.Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var provider = seg.Length > 2 && (seg[1] == "fb" || seg[1] == "wx");
            if (seg.Length == 4 && seg[0] == "provisioning" && seg[1] == "new")
                return new Reply { Json = Config(site) };
            if (seg.Length == 2 && seg[0] == "files")
                return new Reply { Bytes = Picture };
            if (seg.Length == 2 && seg[0] == "password" && seg[1] == "reset")
                return ResetPassword(value);
            if (seg.Length == 2 && seg[0] == "account" && seg[1] == "store")
                return Store(value);
            if (seg.Length == 3 && seg[0] == "account")
                switch (seg[2])
                {
                    case "loginTokens": return LoginTokens(value);
                    case "signup": return SignUp(value);
                    case "expire": return Expire(value("username"));
                    case "refreshCertification":
                    case "updateCertification":
                        return _s.FindByName(value("username")) == null ? Fail(404, "ACCOUNT_NOT_FOUND") : new Reply { Json = new { } };
                    case "redirect":
                        if (provider) return Redirect(seg[1], request.QueryString["state"], request.QueryString["code"]);
                        break;
                    default:
                        if (seg[1] == "token") return AuthToken(seg[2]);
                        break;
                }
            if (seg.Length == 4 && seg[0] == "account" && seg[1] == "wechat" && seg[2] == "token")
                return AuthToken(seg[3]);
            if (seg.Length == 4 && seg[0] == "account" && provider && seg[3] == "accessToken")
                return AccessToken(seg[1], seg[2]);
            return Fail(404, "UNKNOWN", "not found");
        }

        /// <summary>The patch of app version 1.0 under {prefix}/{platform}/: PatchData/1.0/PatchList.txt lists one bundle
        /// "{prefix}_patch", PatchData/1.0/platformData and out/1.0/{bundle} are files (their own names as bytes).</summary>
        private static Reply Bundle(string[] seg)
        {
            var bundle = seg[0].ToLowerInvariant() + "_patch";
            if (seg.Length != 5 || seg[3] != PatchVersion)
                return Fail(404, "UNKNOWN", "not found");
            if (seg[2] == "PatchData" && seg[4] == "PatchList.txt")
                return new Reply { Json = new[] { new { AssetBundle = bundle, Revision = 1, Version = PatchVersion, IsZip = false } } };
            if ((seg[2] == "PatchData" && seg[4] == "platformData") || (seg[2] == "out" && seg[4] == bundle))
                return new Reply { Bytes = Encoding.UTF8.GetBytes(seg[4]) };
            return Fail(404, "UNKNOWN", "not found");
        }

        private object Config(string site)
        {
            var past = DateTime.UtcNow.Date.AddDays(-1);
            // The settings POKER_MAINTENANCE_START and POKER_MAINTENANCE_END (UTC) set the maintenance window.
            Func<string, DateTime, DateTime> time = (name, fallback) => Environment.GetEnvironmentVariable(name) == null ? fallback
                : DateTime.Parse(Environment.GetEnvironmentVariable(name), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal);
            Func<string, string> file = name => site + Base + "files/" + name;
            // A notice offers "not today" or "never again" (once), as its attribute says.
            Func<int, string, string, string, bool, object> notice = (id, title, text, page, once) => new
            {
                Id = id, Title = title, ImageUrl = file("notice_" + id + ".png"), UpdatedAt = past, ActionParam = "type=" + page, ActionType = "Page",
                i18n = new Dictionary<string, object> { { "en", new { Title = title, Desc = text } } },
                Description = text, Attribute = once ? "Once" : "Today", Url = site + "/notice/" + id, AttrPeriod = once ? "None" : "Today", AttrRepeat = once ? "Once" : "None",
            };
            Func<ShopItem, object> item = i => new
            {
                i.Id, i.Name, Names = new Dictionary<string, string> { { "en", i.Name } }, Description = i.Name, Status = "Open", IconId = 1, i.ItemType,
                ItemAmount = i.Amount, ItemBonusAmount = i.Bonus, i.MarketType, MarketProductId = "poker.item." + i.Id, SalesPrice = i.Price, OriginalPrice = i.Price,
                CurrencyCode = i.Currency, CurrencySymbol = "$", MethodType = i.Method,
            };
            return new
            {
                DefaultConfig = new
                {
                    LatestAppVersion = Environment.GetEnvironmentVariable("POKER_LATEST_APP_VERSION") ?? "1.0", MinAppVersion = Environment.GetEnvironmentVariable("POKER_MIN_APP_VERSION") ?? "1.0", MaxMultiTableCount = 4, EnableMultiTableView = true,
                    SignupUrl = site + "/signup", TermsUrl = site + "/terms", ForgotPasswordUrl = site + "/forgot", ChangePasswordUrl = site + "/password",
                    EnableRegulation = Environment.GetEnvironmentVariable("POKER_ENABLE_REGULATION") == "true", AppDownloadUrl = site + "/download", AppArchiveUrl = site + "/archive", EnableAutoPatch = false,
                    MaintenanceStartTime = time("POKER_MAINTENANCE_START", past), MaintenanceEndTime = time("POKER_MAINTENANCE_END", past.AddHours(2)), SystemMaintenanceStartTime = past, SystemMaintenanceEndTime = past.AddHours(2),
                    DisplayName = "Weltador Poker", AppName = "Weltador Poker", EnableAffiliateCode = true, CountryCodeSet = "en,ko",
                },
                Notices = new[] { notice(1, "Welcome to the tables", "Cash games run around the clock.", "Home", false), notice(2, "Hourly Turbo", "Registration is open.", "Tourney", true),
                    notice(3, "Chips on sale", "Every chip pack comes with a bonus.", "Shop", false) },
                Banners = new[]
                {
                    new { Id = 1, Title = "Shop", ImageUrl = file("banner_1.png"), UpdatedAt = past, ActionParam = "type=Shop", ActionType = "Page" },
                    new { Id = 2, Title = "Tourneys", ImageUrl = file("banner_2.png"), UpdatedAt = past, ActionParam = "type=Tourney", ActionType = "Page" },
                    new { Id = 3, Title = "News", ImageUrl = file("banner_2.png"), UpdatedAt = past, ActionParam = site + "/news", ActionType = "Link" },
                },
                PaidItems = _s.Items.Where(i => i.MarketType != "Platform").Select(item),
                GameItems = _s.Items.Where(i => i.MarketType == "Platform").Select(item),
                ItemIcons = new[] { new { Id = 1, Type = "None", Url = file("itemicon_1.png"), UpdatedAt = past } },
                Avatars = Enumerable.Range(1, 6).Select(i => new { Id = i, Type = "DEFAULT", Url = file("avatar_" + i + ".png"), UpdatedAt = past, ExpiredAt = past.AddYears(10) }),
                Skins = new object[0],
            };
        }

        /// <summary>Name and password; Facebook (unitTypeInt 20) by the Facebook user; WeChat (30) by a platform access
        /// token issued here or an auth code.</summary>
        private Reply LoginTokens(Func<string, string> value)
        {
            Account account;
            var accessToken = value("accessToken");
            switch (value("unitTypeInt"))
            {
                case "20":
                    if (string.IsNullOrEmpty(accessToken) || string.IsNullOrEmpty(value("username")))
                        return Fail(401, "EXTERNAL_ACCESS_TOKEN_NOT_VALID");
                    account = Social("fb:" + value("username"));
                    break;
                case "30":
                    if (!string.IsNullOrEmpty(accessToken))
                    {
                        if (!_s.Tokens.TryGetValue(accessToken, out account))
                            return Fail(401, "WECHAT_AUTH_FAILED");
                    }
                    else if (!string.IsNullOrEmpty(value("authCode")))
                        account = Social("wx:" + value("authCode"));
                    else
                        return Fail(400, "WECHAT_AUTH_CODE_INVALID");
                    break;
                default:
                    account = _s.FindByName(value("username"));
                    if (account == null)
                        return Fail(404, "ACCOUNT_NOT_FOUND");
                    if (account.Password == null || account.Password != value("password"))
                        return Fail(401, "INVALID_PASSWORD");
                    if (account.LoginError != null)
                        return Fail(403, account.LoginError);
                    break;
            }
            return new Reply { Json = new { countryCode = account.CountryCode, weltadorId = account.Number, token = _s.IssueToken(account), accessToken = _s.IssueToken(account), refreshToken = _s.IssueToken(account) } };
        }

        private Account Social(string name)
        {
            return _s.FindByName(name) ?? _s.AddAccount(name, null, null, 100000);
        }

        private Reply SignUp(Func<string, string> value)
        {
            var userId = value("userId");
            var password = value("password");
            var nickName = value("nickname");
            var affiliate = value("brandAffiliateCode");
            if (string.IsNullOrWhiteSpace(userId) || userId.Length < 4 || userId.Length > 64)
                return Fail(400, "USERID_LENGTH_NOT_SATISFIABLE");
            if (_s.FindByName(userId) != null)
                return Fail(409, "USER_ALREADY_REGISTED");
            if (password == null || password.Length < 6 || password.Length > 20)
                return Fail(400, "PASSWORD_LENGTH_NOT_SATISFIABLE");
            if (!string.IsNullOrEmpty(nickName) && _s.Accounts.Any(a => string.Equals(a.NickName, nickName, StringComparison.OrdinalIgnoreCase)))
                return Fail(409, "SCREENNAME_ALREADY_EXIST");
            if (!string.IsNullOrEmpty(affiliate) && affiliate != "HQ")
                return Fail(404, "BRAND_AFFILIATE_NOT_FOUND");
            var account = _s.AddAccount(userId, password, string.IsNullOrEmpty(nickName) ? null : nickName, 100000);
            account.Email = value("emailAddress") ?? userId;
            return new Reply { Json = new { username = userId } };
        }

        /// <summary>A guest account ends: it and its tokens go.</summary>
        private Reply Expire(string name)
        {
            var account = _s.FindByName(name);
            if (account == null)
                return Fail(404, "ACCOUNT_NOT_FOUND");
            _s.Accounts.Remove(account);
            foreach (var token in _s.Tokens.Where(t => t.Value == account).Select(t => t.Key).ToList())
                _s.Tokens.Remove(token);
            return new Reply { Json = new { } };
        }

        /// <summary>With userEmail the reset mail is asked for; with username the new password is set.</summary>
        private Reply ResetPassword(Func<string, string> value)
        {
            var email = value("userEmail");
            var account = _s.FindByName(email ?? value("username"));
            if (account == null)
                return Fail(404, "ACCOUNT_NOT_FOUND");
            if (email != null)
                return new Reply { Json = new { } };
            var password = value("password");
            if (password == null || password.Length < 6 || password.Length > 20)
                return Fail(400, "PASSWORD_LENGTH_NOT_SATISFIABLE");
            if (password == account.Password)
                return Fail(400, "ANOTHER_PASSWORD");
            account.Password = password;
            return new Reply { Json = new { } };
        }

        /// <summary>A store receipt: each order counts once; chips or ruby go to the buyer.</summary>
        private Reply Store(Func<string, string> value)
        {
            var item = _s.Items.FirstOrDefault(i => i.Id.ToString() == value("itemId") && i.MarketType == value("marketType"));
            var account = _s.Accounts.FirstOrDefault(a => !a.Bot && a.Number.ToString() == value("weltadorId"));
            if (item == null || account == null)
                return Fail(404, "UNKNOWN", "unknown item or account");
            if (string.IsNullOrEmpty(value("receipt")) || string.IsNullOrEmpty(value("orderId")))
                return Fail(400, "UNKNOWN", "no receipt");
            if (!_s.Orders.Add(item.MarketType + ":" + value("orderId")))
                return Fail(409, "ALREADY_PURCHASED_ORDER");
            if (item.ItemType == "Ruby")
                account.Ruby += item.Amount + item.Bonus;
            else
                account.Balance += item.Amount + item.Bonus;
            return new Reply { Json = new { balance = account.Balance, ruby = account.Ruby } };
        }

        private static string Sha256(string text)
        {
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.ASCII.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        /// <summary>The client's token for a browser sign-in gets a uuid; both hashes of the pair are remembered.</summary>
        private Reply AuthToken(string clientToken)
        {
            Guid parsed;
            if (!Guid.TryParse(clientToken, out parsed))
                return Fail(400, "UNKNOWN", "bad client token");
            var uuid = Guid.NewGuid().ToString();
            var reverse = Sha256(uuid + ":" + clientToken);
            _auth[Sha256(clientToken + ":" + uuid)] = reverse;
            _linked[reverse] = null;
            return new Reply { Json = new { uuid } };
        }

        /// <summary>Where the provider sends the browser back, with the hash token as state.</summary>
        private Reply Redirect(string provider, string state, string code)
        {
            string reverse;
            if (state == null || !_auth.TryGetValue(state, out reverse))
                return Fail(404, "UNKNOWN", "unknown state");
            _linked[reverse] = Social(provider + ":" + (code ?? state.Substring(0, 12)));
            return new Reply { Json = new { message = "signed in; return to the game" } };
        }

        /// <summary>Polled by the client: empty until the browser sign-in is done.</summary>
        private Reply AccessToken(string provider, string reverse)
        {
            Account account;
            if (!_linked.TryGetValue(reverse, out account))
                return Fail(404, "UNKNOWN", "unknown token");
            if (account == null)
                return new Reply { Json = new { } };
            var user = account.Name.Substring(3);
            if (provider == "fb")
                return new Reply { Json = new { accessToken = new { accessToken = _s.IssueToken(account), expires = DateTime.UtcNow.AddHours(2), tokenType = "bearer" }, userFbId = user } };
            return new Reply { Json = new { access_token = _s.IssueToken(account), refresh_token = _s.IssueToken(account), openid = user, unionid = user, expires_in = 7200, scope = "snsapi_login" } };
        }
    }
}
