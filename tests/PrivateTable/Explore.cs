using System.Linq;
using Assets.Scripts.ManageObject;
using Tests.Support;
using Xunit;
using Xunit.Abstractions;

namespace Tests.PrivateTable
{
    [Collection("client")]
    public class Explore
    {
        readonly ClientFixture f; readonly ITestOutputHelper o;
        public Explore(ClientFixture fixture, ITestOutputHelper output) { f = fixture; o = output; }

        [Fact]
        public void Look()
        {
            f.RunUntil(() => ManageObjectFacade.PrivateTableManager.Config != null, 10);
            o.WriteLine("config " + (ManageObjectFacade.PrivateTableManager.Config != null));
            o.WriteLine(Player.Host.Do("toggle HomeGameToggle"));
            f.RunUntil(() => false, 2);
            var s = Player.Host.Do("show");
            o.WriteLine(string.Join("\n", s.Split('\n').Where(l => l.Contains("Private") || l.Contains("Create") || l.Contains("popup") || l.Contains("Search") || l.Contains("Nothing"))));
            o.WriteLine(Player.Host.Do("click CreateButton"));
            f.RunUntil(() => false, 2);
            s = Player.Host.Do("show");
            o.WriteLine(s);
        }
    }
}
