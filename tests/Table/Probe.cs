extern alias server;
using System;
using System.Linq;
using System.Reflection;
using Assets.Scripts.ManageObject;
using Tests.Support;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Table
{
    [Collection("client")]
    public class Probe
    {
        readonly ClientFixture f; readonly ITestOutputHelper o;
        public Probe(ClientFixture f, ITestOutputHelper o) { this.f = f; this.o = o; }

        [Fact]
        public void Join()
        {
            AppDomain.CurrentDomain.UnhandledException += (s, e) => System.IO.File.WriteAllText("/tmp/htj/crash.txt", e.ExceptionObject.ToString());
            server::GameServer.StandIn.Pace = 0.2;
            var si = (server::GameServer.StandIn)typeof(ClientFixture).GetField("_standIn", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
            var t = si.State.Tables.Values.First(x => x.Info.Name.Id == "Lisbon");
            Application.logMessageReceivedThreaded += (text, stack, type) => { if (type != LogType.Log) o.WriteLine(type + ": " + text + "\n" + stack); };
            ManageObjectFacade.MultiTableManager.JoinTableForLobby(t.Info, 0);
            f.RunUntil(() => false, 3);
            o.WriteLine(f.Do("show"));
        }
    }
}
