using System;
using Assets.Scripts.ManageObject;
using Tests.Support;
using Xunit;
using Xunit.Abstractions;

namespace Tests.CashLobby
{
    [Collection("client")]
    public class CashLobbyTests
    {
        readonly ClientFixture _f;
        readonly ITestOutputHelper _out;
        public CashLobbyTests(ClientFixture f, ITestOutputHelper o) { _f = f; _out = o; }

        [Fact]
        public void Explore()
        {
            _f.RunUntil(() => false, 3);
            _out.WriteLine("types " + (ManageObjectFacade.LobbyTableListModel.OriginTableTypesFromServer.Value?.Length ?? -1) + " tables " + ManageObjectFacade.LobbyTableListModel.OriginTableForLobbyFromServer.Count + " init " + ManageObjectFacade.LobbyViewModel.IsInitializedLobby.Value);
            _out.WriteLine(_f.Do("show"));
        }
    }
}
