using Tests.Support;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Buddy
{
    [Collection("client")]
    public class BuddyJobTests
    {
        readonly ClientFixture _f;
        readonly ITestOutputHelper _out;
        public BuddyJobTests(ClientFixture f, ITestOutputHelper o) { _f = f; _out = o; }

        [Fact]
        public void Smoke()
        {
            _f.RunUntil(() => false, 2);
            _out.WriteLine(_f.Do("show"));
        }
    }
}
