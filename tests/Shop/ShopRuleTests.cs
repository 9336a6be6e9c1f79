/*
 * Pins rules that need no client. Version strings convert to numeric codes and back, and step back
 * with PrevVersion. BillingProxy decides which markets are paid through a store. ApiException
 * picks its result code. CoreRequest subclasses turn their fields into an escaped query string.
 */
using Assets.Scripts.Billing;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.Platform;
using Assets.Scripts.Util;
using Xunit;

namespace Tests.Shop
{
    /// <summary>The rules the shop and the platform requests rest on.</summary>
    public class ShopRuleTests
    {
        [Theory]
        [InlineData("1.0", "1.0.0.0", 0)]
        [InlineData("1.1", "1.0.1", 1)]
        [InlineData("1.0.1", "1.0.0.9", 1)]
        [InlineData("2.0", "1.255.255", 1)]
        [InlineData("1.2.3", "1.2.4", -1)]
        public void VersionCodesCompareAsVersions(string a, string b, int sign)
        {
            Assert.Equal(sign, System.Math.Sign(Versioning.GetVersionCode(a).CompareTo(Versioning.GetVersionCode(b))));
        }

        [Theory]
        [InlineData("1.2.3", "1.2.3")]
        [InlineData("1.0", "1.0.0")]
        [InlineData("10.20.30.40", "10.20.30.40")]
        public void VersionCodeGivesTheVersionBack(string version, string back)
        {
            // A short version comes back with three parts ("1.0" gives "1.0.0"), while a four-part
            // version keeps all four.
            Assert.Equal(back, Versioning.GetVersion(Versioning.GetVersionCode(version)));
        }

        [Theory]
        [InlineData("1.0.3", 1, "1.0.2")]
        [InlineData("1.0.0", 1, "1.0.0")]
        [InlineData("1.2.3.4", 1, "1.2.3.3")]
        [InlineData("1.2.3.1", 1, "1.2.3")]
        [InlineData("1.2.3.0", 1, "1.2.2")]
        public void PrevVersionStepsBack(string version, int count, string prev)
        {
            Assert.Equal(prev, version.PrevVersion(count));
        }

        [Theory]
        [InlineData(ItemMarketType.GooglePlay, true)]
        [InlineData(ItemMarketType.AppStore, true)]
        [InlineData(ItemMarketType.Stripe, true)]
        [InlineData(ItemMarketType.Xmta, true)]
        [InlineData(ItemMarketType.XmtaWM, false)]
        [InlineData(ItemMarketType.Platform, false)]
        [InlineData(ItemMarketType.Game, false)]
        public void OnlyStoreMarketsArePaidFor(ItemMarketType market, bool enabled)
        {
            Assert.Equal(enabled, BillingProxy.IsEnablePurchase(market));
        }

        [Theory]
        [InlineData("ACCOUNT_SUSPENDED", "INVALID_PASSWORD", PlatformResultCode.ACCOUNT_SUSPENDED)]
        [InlineData("", "INVALID_PASSWORD", PlatformResultCode.INVALID_PASSWORD)]
        [InlineData(null, "EXPIRED_CERTIFICATION", PlatformResultCode.EXPIRED_CERTIFICATION)]
        [InlineData("account_suspended", null, PlatformResultCode.UNKNOWN)]
        [InlineData(null, null, PlatformResultCode.UNKNOWN)]
        public void ApiErrorsReadTheirResultCode(string code, string errorCode, PlatformResultCode expected)
        {
            // code wins when it names a result code exactly. An empty or null code falls back to
            // errorCode. A lowercase code with no errorCode gives UNKNOWN.
            Assert.Equal(expected, new ApiException { code = code, errorCode = errorCode }.ResultCode);
        }

        class Probe : CoreRequest
        {
            /// <summary>
            /// The '&amp;' and '@' must be escaped. The null di still appears, as "di=". Fields
            /// appear in declaration order.
            /// </summary>
            public string userEmail = "a&b@c.d";
            public string di;
            public int deviceType = 3;
        }

        [Fact]
        public void QueryStringCarriesEveryFieldEscaped()
        {
            Assert.Equal("?userEmail=a%26b%40c.d&di=&deviceType=3", new Probe().ToQueryString());
        }
    }
}
