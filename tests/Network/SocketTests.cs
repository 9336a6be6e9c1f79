/*
 * Checks that the client socket rebuilds a framed message delivered in two writes and dispatches
 * it to the handler bound to its protocol id. The test plays the server side itself through a
 * TcpListener, and pumps DispatchNext until the handler has run or five seconds pass.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Assets.Scripts.Network.Tcp.Protocol;
using Assets.Scripts.Network.Tcp.Socket;
using Norsatix.Services.Protocol.Account;
using Weltador.Client.Protocol.Enum;
using Weltador.Common;
using Xunit;

namespace Tests.Network
{
    public class SocketTests
    {
        /// <summary>A derived response written in two pieces, split inside the header, arrives whole with its base Result.</summary>
        [Fact]
        public void FramedMessageSplitAcrossReadsIsReassembled()
        {
            string server, platform;
            using (Player.Host.StartStandIn(out server, out platform)) { }   // shares the socket key settings with the stand-in's
            // Port 0 lets the system pick a free port, read back from LocalEndpoint below.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var client = new ClientSocket();
            LoginResponse received = null;
            client.BindProtocol<LoginResponse>((int)WeltadorClientSessionEnum.Login, r => received = r);
            client.Connect(IPAddress.Loopback.ToString(), ((IPEndPoint)listener.LocalEndpoint).Port);
            using (var peer = listener.AcceptTcpClient())
            {
                var packet = PacketCodec.Encode((int)WeltadorClientSessionEnum.Login,
                    new LoginResponse { Result = ResultCode.ErrorNoTableUserContext, Balance = 1234, CurrentLevel = 7 });
                var stream = peer.GetStream();
                // The first ten bytes end inside the header; the sleep lets the client read them
                // alone before the rest arrives.
                stream.Write(packet, 0, 10);
                stream.Flush();
                Thread.Sleep(100);
                stream.Write(packet, 10, packet.Length - 10);

                var watch = Stopwatch.StartNew();
                // DispatchNext returns false when nothing is ready, and the loop then sleeps
                // briefly instead of spinning.
                while (received == null && watch.ElapsedMilliseconds < 5000)
                    if (!client.DispatchNext()) Thread.Sleep(10);
            }
            // Closed before the asserts so a failure does not leave the socket and listener open.
            client.Close();
            listener.Stop();

            Assert.NotNull(received);
            Assert.Equal(ResultCode.ErrorNoTableUserContext, received.Result);
            Assert.Equal(1234, received.Balance);
            Assert.Equal(7, received.CurrentLevel);
        }
    }
}
