// Stands in for the game's servers as one program: the platform HTTP API, the session server and the table server on 127.0.0.1.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Assets.Scripts.Network.Tcp;
using Assets.Scripts.Network.Tcp.Crypt;
using Assets.Scripts.Network.Tcp.Protocol;
using Norsatix.Services.Protocol;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;

namespace GameServer
{
    public static class Program
    {
        /// <summary>GameServer HTTP_PORT SESSION_PORT TABLE_PORT; the socket AES key and IV come from the same
        /// base64 settings the client reads (POKER_SOCKET_AES_KEY, POKER_SOCKET_AES_IV).</summary>
        public static int Main(string[] args)
        {
            int http, session, table;
            if (args.Length != 3 || !int.TryParse(args[0], out http) || !int.TryParse(args[1], out session) || !int.TryParse(args[2], out table))
            {
                Console.Error.WriteLine("usage: GameServer HTTP_PORT SESSION_PORT TABLE_PORT  (with " + CryptAES.KeySetting + " and " + CryptAES.IvSetting + " set, base64)");
                return 2;
            }
            StandIn standIn;
            try { standIn = StandIn.Start(http, session, table); }
            catch (InvalidOperationException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            using (standIn)
            {
                Console.WriteLine("platform http://{0}:{1}/api/v2, session {0}:{2}, table {0}:{3}", IPAddress.Loopback, http, session, table);
                var quit = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
                quit.Wait();
            }
            return 0;
        }
    }

    /// <summary>
    /// The running stand-in; Dispose stops the listeners, the table loops and every connection.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        /// <summary>Scales every pause of the table (between hands, bot thinking, turn time-out); tests may shorten it.</summary>
        public static double Pace = 1;

        public readonly State State;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly List<TcpListener> _listeners = new List<TcpListener>();
        private readonly PlatformApi _http;

        private StandIn(int httpPort, int sessionPort, int tablePort)
        {
            // Loads the socket key and IV now, so that missing settings fail the start rather than the first packet.
            PacketCodec.Encode(0, new PingResponse());
            State = new State(IPAddress.Loopback.ToString(), tablePort);
            var session = new SessionServer(State);
            var tables = new TableServer(State);
            Listen(sessionPort, session.Handle, session.Closed);
            Listen(tablePort, tables.Handle, tables.Closed);
            _http = new PlatformApi(State, httpPort);
            foreach (var table in State.Tables.Values)
                table.Start(_stop.Token);
            State.StartTable = t => t.Start(_stop.Token);
        }

        public static StandIn Start(int httpPort, int sessionPort, int tablePort)
        {
            return new StandIn(httpPort, sessionPort, tablePort);
        }

        /// <summary>Sets the socket key and IV of the stand-in's copy of the wire code (the client reads its own copy).</summary>
        public static void SetSocketKey(byte[] key, byte[] iv)
        {
            CryptAES.Key = key;
            CryptAES.IV = iv;
        }

        private void Listen(int port, Action<Peer, int, byte[]> handle, Action<Peer> closed)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            _listeners.Add(listener);
            Task.Run(async () =>
            {
                while (!_stop.IsCancellationRequested)
                {
                    TcpClient client;
                    try { client = await listener.AcceptTcpClientAsync(); }
                    catch (Exception) { return; }
                    var peer = new Peer(client);
                    lock (State) State.Peers.Add(peer);
                    _ = peer.RunAsync((command, body) => { lock (State) handle(peer, command, body); },
                        () => { lock (State) { State.Peers.Remove(peer); closed(peer); } });
                }
            });
        }

        public void Dispose()
        {
            _stop.Cancel();
            _http.Dispose();
            foreach (var listener in _listeners)
                listener.Stop();
            lock (State)
                foreach (var peer in State.Peers.ToList())
                    peer.Close();
        }
    }

    /// <summary>
    /// One client connection, framed with the client's own PacketDefaultHeader and PacketCodec.
    /// </summary>
    public sealed class Peer
    {
        private readonly TcpClient _client;
        private readonly object _sendLock = new object();
        private long _sequence;

        public Account Account;
        public GameTable Table;
        public readonly List<DateTime> Bubbles = new List<DateTime>();

        public Peer(TcpClient client)
        {
            _client = client;
            _client.NoDelay = true;
        }

        public Guid UserId { get { return Account == null ? Guid.Empty : Account.Id; } }

        public async Task RunAsync(Action<int, byte[]> handle, Action closed)
        {
            var header = new byte[PacketDefaultHeader.Size];
            try
            {
                var stream = _client.GetStream();
                while (true)
                {
                    await ReadAsync(stream, header);
                    var head = PacketDefaultHeader.Read(header, 0);
                    if (head.BodyLength < 0 || head.BodyLength > SocketSetting.MaxAllowBlockSize)
                        break;
                    var body = new byte[head.BodyLength];
                    await ReadAsync(stream, body);
                    try { handle(head.Command, PacketCodec.Decode(body)); }
                    catch (Exception e) { Console.Error.WriteLine("command {0}: {1}", head.Command, e); }
                }
            }
            catch (Exception) { }
            Close();
            closed();
        }

        private static async Task ReadAsync(NetworkStream stream, byte[] buffer)
        {
            for (var offset = 0; offset < buffer.Length;)
            {
                var read = await stream.ReadAsync(buffer, offset, buffer.Length - offset);
                if (read == 0)
                    throw new SocketException((int)SocketError.ConnectionReset);
                offset += read;
            }
        }

        /// <summary>
        /// Table notifications are stamped with the table, the receiving user and this connection's sequence.
        /// </summary>
        public void Send(int command, object message)
        {
            var notify = message as NotifyTableParameter;
            if (notify != null)
            {
                notify.TableUserId = new TableUserId { TableId = Table == null ? Guid.Empty : Table.Id, TargetUserId = UserId };
                notify.Sequence = ++_sequence;
            }
            var packet = PacketCodec.Encode(command, message);
            try
            {
                lock (_sendLock)
                    _client.GetStream().Write(packet, 0, packet.Length);
            }
            catch (Exception)
            {
                Close();
            }
        }

        public void Close()
        {
            _client.Close();
        }
    }

    /// <summary>
    /// The reply side shared by the session and table servers: contracts looked up by the protocol's name,
    /// ids and texts of the request carried over by name, and list fields answered from the state.
    /// </summary>
    public static class Replies
    {
        private static readonly Dictionary<string, Type> Types = typeof(Response).Assembly.GetTypes()
            .Where(t => t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
            .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());

        /// <summary>Protocol names whose contracts carry another name.</summary>
        private static readonly Dictionary<string, string> Aliases = new Dictionary<string, string>
        {
            { "GetJackpotHistoryList", "JackpotHistory" }, { "UpdatePlayerImage", "UploadPlayerImage" },
            { "GetBuddyMessageHistory", "BuddyMessageHistory" }, { "GetTourneyBrandList", "TourneyBrandList" },
            { "GetTourneyPlayers", "TourneyGetPlayers" }, { "GetTourneyTablePlayers", "TourneyGetTablePlayers" },
            { "RegisterTourneyEntry", "TourneyRegistration" }, { "UnregisterTourneyEntry", "TourneyUnregistration" },
            { "SubscribeTourney", "TourneySubscribe" }, { "UnsubscribeTourney", "TourneyUnsubscribe" },
            { "GetTourneyTables", "TourneyGetTables" }, { "GetTourneyReconnectInformation", "TourneyGetReconnectInformation" },
            { "RegisterMegaSpinEntry", "MegaSpinRegistration" }, { "UnregisterMegaSpinEntry", "MegaSpinUnregistration" },
            { "UnregisterPrivateTableMember", "UnregisterTableMember" }, { "BuyInChangeRequest", "BuyIn" },
            { "SendBubbleMessage", "BubbleMessage" }, { "CashOutRequest", "CashOut" },
            { "SetAutoActionFlags", "SetPlayerAutoActionFlags" }, { "GetDailyLoss", "GetDailyWinLoss" }, { "PingCheck", "Ping" },
        };

        /// <summary>The contract of a protocol name with the given suffix ("Request"/"Response"); SitIn2 → SitInRequest2.</summary>
        public static Type Contract(string protocol, string suffix)
        {
            string name;
            if (!Aliases.TryGetValue(protocol, out name))
                name = protocol;
            var digits = name.Length - name.TrimEnd("0123456789".ToCharArray()).Length;
            Type type;
            return Types.TryGetValue(name.Substring(0, name.Length - digits) + suffix + name.Substring(name.Length - digits), out type) ? type : null;
        }

        public static object ReadRequest(string protocol, byte[] payload)
        {
            var type = Contract(protocol, "Request");
            return type == null ? null : PacketCodec.Serializer.Deserialize(payload, type);
        }

        /// <summary>
        /// Completes and sends a reply: the protocol's response contract when none is given (nothing is sent when
        /// 002 has none), the result, unset Guid and string fields named as in the request, and unset object and list
        /// fields from provide (by their type and the request).
        /// </summary>
        public static void Send(Peer peer, int command, string protocol, object request, Response response, ResultCode result, Func<Type, object, IEnumerable> provide)
        {
            if (response == null)
            {
                var type = Contract(protocol, "Response");
                if (type == null)
                {
                    Console.WriteLine("no response contract for {0} ({1}); nothing sent", protocol, command);
                    return;
                }
                response = (Response)Activator.CreateInstance(type);
            }
            if (result != ResultCode.Success)
                response.Result = result;
            foreach (var field in response.GetType().GetFields())
            {
                var value = field.GetValue(response);
                var requestField = request == null ? null : request.GetType().GetField(field.Name);
                if (requestField != null && requestField.FieldType == field.FieldType && (value == null || Guid.Empty.Equals(value)) && (field.FieldType == typeof(Guid) || field.FieldType == typeof(string)))
                    field.SetValue(response, value = requestField.GetValue(request));
                var element = field.FieldType.IsArray ? field.FieldType.GetElementType()
                    : field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>) ? field.FieldType.GetGenericArguments()[0] : null;
                if (element == null)
                {
                    if (value == null && field.FieldType.IsClass && field.FieldType != typeof(string))
                        field.SetValue(response, (provide(field.FieldType, request) ?? new object[0]).Cast<object>().FirstOrDefault());
                    continue;
                }
                if (value != null && ((IList)value).Count > 0)
                    continue;
                var items = (provide(element, request) ?? new object[0]).Cast<object>().ToList();
                IList list = field.FieldType.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(field.FieldType);
                for (var i = 0; i < items.Count; i++)
                {
                    if (list.IsFixedSize) list[i] = items[i];
                    else list.Add(items[i]);
                }
                field.SetValue(response, list);
            }
            peer.Send(command, response);
        }
    }
}
