extern alias server;
// A second player beside the in-process client: raw session and table connections to the stand-in, logged in through
// the platform, sending requests and waiting for their replies or pushes.
using System;
using System.Net.Http;
using System.Text.Json;
using Assets.Scripts.Network.Tcp.Socket;
using Norsatix.Services.Protocol;
using Norsatix.Services.Protocol.Account;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Client.Protocol.Enum;
using Xunit;

namespace Tests.Support
{
    public sealed class SecondClient : IDisposable
    {
        readonly ClientFixture f;
        public readonly ClientSocket Session = new ClientSocket(), Table = new ClientSocket();

        public SecondClient(ClientFixture fixture, string name, string password)
        {
            f = fixture;
            string token;
            using (var http = new HttpClient())
                token = JsonDocument.Parse(http.PostAsync(f.Platform + "/account/" + name + "/loginTokens?username=" + name + "&password=" + password, null)
                    .Result.Content.ReadAsStringAsync().Result).RootElement.GetProperty("token").GetString();
            Connect(Session, f.Server);
            Ask<LoginResponse>(Session, (int)WeltadorClientSessionEnum.Login, new LoginRequest { Token = token, ProtocolVersion = server::GameServer.State.ProtocolVersion });
        }

        /// <summary>Enters the table on the table connection, as a watcher.</summary>
        public void Enter(TableForLobby table)
        {
            var token = Ask<CreateTokenResponse>(Session, (int)WeltadorClientSessionEnum.CreateToken, new CreateTokenRequest { TableId = table.Id }).Token;
            Connect(Table, table.ServiceConnectInfo.HostUrl + ":" + table.ServiceConnectInfo.HostPort);
            Ask<LoginTableResponse>(Table, (int)WeltadorClientTableEnum.LoginTable, new LoginTableRequest { TokenId = token });
            Ask<EnterTableResponse>(Table, (int)WeltadorClientTableEnum.EnterTable, new EnterTableRequest { TableId = table.Id });
        }

        void Connect(ClientSocket socket, string address)
        {
            var parts = address.Split(':');
            socket.Connect(parts[0], int.Parse(parts[1]));
            Assert.True(f.RunUntil(socket.IsConnected));
        }

        /// <summary>Sends the request (if any) and waits for the reply or push of that id.</summary>
        public T Ask<T>(ClientSocket socket, int command, object request) where T : class
        {
            T reply = null;
            socket.BindProtocol<T>(command, r => reply = r, !typeof(Response).IsAssignableFrom(typeof(T)));
            if (request != null)
                socket.Send(command, request);
            Assert.True(f.RunUntil(() => { while (Session.DispatchNext() || Table.DispatchNext()) { } return reply != null; }), typeof(T).Name);
            return reply;
        }

        public void Dispose()
        {
            Table.Close();
            Session.Close();
        }
    }
}
