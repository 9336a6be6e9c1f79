/*
 * Keeps one TCP connection whose lifetime is tracked by the _client reference: every pool-thread
 * continuation compares its own TcpClient against _client and backs out once a newer Connect or a
 * Drop has replaced it. Connect results, disconnect results and received packets cross to the
 * caller's thread through single-shot slots and a concurrent queue. A slot is written with
 * Interlocked.Exchange and emptied back to NoResult by the Take methods, so each report is seen
 * once. _binders is a plain Dictionary that only BindProtocol and DispatchNext touch; the receive
 * loop never reads it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Assets.Scripts.Network.Tcp.Protocol;
using Assets.Scripts.Network.Tcp.Serialize;

namespace Assets.Scripts.Network.Tcp.Socket
{
    /// <summary>
    /// One TCP connection to a session or table server. Packets are read on a pool thread,
    /// reassembled from the header's body length and queued as ProtocolDispatchTasks; the owner
    /// (SocketConnector) takes the connect result, the tasks and the disconnect result on the main
    /// loop. Bindings outlive reconnects.
    /// </summary>
    public class ClientSocket
    {
        public delegate void DispatchEventFunctor(int result);

        /// <summary>
        /// Sentinel for an empty result slot; any other value, including 0 for success, is a
        /// pending report.
        /// </summary>
        private const int NoResult = int.MinValue;

        private readonly Dictionary<int, ISocketCallbackBinder> _binders = new Dictionary<int, ISocketCallbackBinder>();
        private readonly ConcurrentQueue<ProtocolDispatchTask> _tasks = new ConcurrentQueue<ProtocolDispatchTask>();
        private readonly object _sendLock = new object();
        /// <summary>
        /// Passed by ref to each binder's Dispatch, so a binder can replace the serializer used for
        /// later packets.
        /// </summary>
        private ISerializer _serializer = PacketCodec.Serializer;
        private TcpClient _client;
        /// <summary>
        /// Volatile because the connect continuation and Lost write it on pool threads while Send
        /// and IsConnected read it on the caller's thread.
        /// </summary>
        private volatile bool _connected;
        private int _connectResult = NoResult;
        private int _disconnectResult = NoResult;

        public void BindProtocol(int command, ISocketCallbackBinder binder)
        {
            // Binding the same command again replaces the earlier binder.
            _binders[command] = binder;
        }

        public void BindProtocol<T>(int command, SocketCallbackBinder<T>.CurrentDispatchFunctor functor, bool isNotify = false) where T : class
        {
            BindProtocol(command, new SocketCallbackBinder<T> { DispatchFunctor = functor, IsNotify = isNotify });
        }

        /// <summary>
        /// Drops any earlier connection without a disconnect report, then connects; the result (0
        /// or a SocketError code) comes through TakeConnectResult.
        /// </summary>
        public void Connect(string host, int port)
        {
            // Done first so that the old receive loop and any pending connect continuation see
            // _client changed and stop without queuing or reporting.
            Drop();
            // Discards packets of the previous connection so they are not dispatched as if they
            // belonged to the new one.
            while (_tasks.TryDequeue(out _)) { }
            // Clears stale reports, such as a disconnect of the old connection, so the caller sees
            // only results of this attempt.
            Interlocked.Exchange(ref _connectResult, NoResult);
            Interlocked.Exchange(ref _disconnectResult, NoResult);
            var client = new TcpClient { NoDelay = true };
            _client = client;
            client.ConnectAsync(host, port).ContinueWith(task =>
            {
                // A later Connect or Close replaced this client while it was connecting, so it is
                // closed quietly and no result is written.
                if (_client != client)
                {
                    client.Close();
                    return;
                }
                // GetBaseException unwraps the task's AggregateException; for example, a refused
                // connection yields (int)SocketError.ConnectionRefused. _client is cleared before
                // the result is published, so IsConnected is already false when the caller takes
                // it.
                if (task.Exception != null)
                {
                    _client = null;
                    client.Close();
                    Interlocked.Exchange(ref _connectResult, ErrorCode(task.Exception.GetBaseException()));
                    return;
                }
                // Set before result 0 is published, so a caller that takes the result can Send at
                // once.
                _connected = true;
                Interlocked.Exchange(ref _connectResult, 0);
                // Fire-and-forget: ReceiveAsync catches every exception and reports it through
                // Lost.
                _ = ReceiveAsync(client);
            }, TaskScheduler.Default);
        }

        public bool IsConnected()
        {
            // Read once into a local because another thread can null _client between the checks.
            var client = _client;
            return _connected && client != null && client.Connected;
        }

        /// <summary>
        /// Polls the socket: false once the peer has closed it.
        /// </summary>
        public bool CheckConnection()
        {
            try
            {
                // A null _client throws here and ends in false. A socket that polls readable with
                // zero bytes available has been closed by the peer; Poll(0) returns without
                // waiting.
                var socket = _client.Client;
                return !(socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sends one packet; does nothing while not connected. A failed write ends the connection.
        /// </summary>
        public void Send<T>(int command, T message) where T : class
        {
            // The local keeps a failure tied to this client, so a write error on an old socket
            // cannot tear down a newer connection.
            var client = _client;
            if (!_connected || client == null)
                return;
            // Encoded outside the lock so only the write itself is serialized.
            var packet = PacketCodec.Encode(command, message);
            try
            {
                // Keeps packets sent from different threads from interleaving their bytes on the
                // stream.
                lock (_sendLock)
                {
                    client.GetStream().Write(packet, 0, packet.Length);
                }
            }
            catch (Exception e)
            {
                Lost(client, ErrorCode(e));
            }
        }

        /// <summary>
        /// Closes the connection; an open one is reported as disconnected.
        /// </summary>
        public void Close()
        {
            // Drop returns true only for a connected client, so closing while idle or still
            // connecting reports nothing; Shutdown tells the owner the close was requested, not a
            // network error.
            if (Drop())
                Interlocked.Exchange(ref _disconnectResult, (int)SocketError.Shutdown);
        }

        public bool TakeConnectResult(out int result)
        {
            // Reads and empties the slot in one step, so a result written between a read and a
            // reset cannot be lost.
            result = Interlocked.Exchange(ref _connectResult, NoResult);
            return result != NoResult;
        }

        public bool TakeDisconnectResult(out int result)
        {
            result = Interlocked.Exchange(ref _disconnectResult, NoResult);
            return result != NoResult;
        }

        /// <summary>
        /// Hands the oldest received packet to the binder of its command (unbound commands are
        /// dropped); false when nothing is queued.
        /// </summary>
        public bool DispatchNext()
        {
            ProtocolDispatchTask task;
            if (!_tasks.TryDequeue(out task))
                return false;
            ISocketCallbackBinder binder;
            try
            {
                if (_binders.TryGetValue(task.Command, out binder))
                    binder.Dispatch(ref _serializer, task.Buffer);
            }
            finally
            {
                // Disposed in finally so the packet is released even when a binder throws; the
                // exception still reaches the caller and the packet counts as consumed.
                task.Dispose();
            }
            return true;
        }

        private async Task ReceiveAsync(TcpClient client)
        {
            // One StateObject per receive loop; its buffer is reused for the header and every body
            // chunk.
            var state = new StateObject();
            try
            {
                var stream = client.GetStream();
                while (true)
                {
                    await ReadAsync(stream, state.Buffer, PacketDefaultHeader.Size).ConfigureAwait(false);
                    state.Header = PacketDefaultHeader.Read(state.Buffer, 0);
                    // A negative or oversized length ends the connection through the catch below;
                    // InvalidDataException is not a SocketException, so the reported code is
                    // SocketError.SocketError.
                    if (state.Header.BodyLength < 0 || state.Header.BodyLength > SocketSetting.MaxAllowBlockSize)
                        throw new InvalidDataException("bad body length " + state.Header.BodyLength);

                    // Read in chunks of at most StateObject.MaxBuffSize through the shared buffer;
                    // if that were 4096, a 10000-byte body would arrive as 4096, 4096 and 1808. A
                    // zero length skips the loop and decodes an empty array.
                    var body = new byte[state.Header.BodyLength];
                    for (var read = 0; read < body.Length;)
                    {
                        var count = Math.Min(StateObject.MaxBuffSize, body.Length - read);
                        await ReadAsync(stream, state.Buffer, count).ConfigureAwait(false);
                        Buffer.BlockCopy(state.Buffer, 0, body, read, count);
                        read += count;
                    }
                    // Checked after the whole packet is read, so a replaced connection's packet is
                    // never queued for the new one; the loop ends without a report.
                    if (_client != client)
                        return;
                    _tasks.Enqueue(new ProtocolDispatchTask(state.Header.Command, PacketCodec.Decode(body)));
                }
            }
            catch (Exception e)
            {
                Lost(client, ErrorCode(e));
            }
        }

        /// <summary>
        /// Loops because NetworkStream.ReadAsync may return fewer bytes than asked. A zero-byte
        /// read means the peer closed, which is raised as ConnectionReset so Lost reports it.
        /// </summary>
        private static async Task ReadAsync(NetworkStream stream, byte[] buffer, int count)
        {
            for (var offset = 0; offset < count;)
            {
                var read = await stream.ReadAsync(buffer, offset, count - offset).ConfigureAwait(false);
                if (read == 0)
                    throw new SocketException((int)SocketError.ConnectionReset);
                offset += read;
            }
        }

        private void Lost(TcpClient client, int result)
        {
            // Only the first failure of the current client wins: if both Send and the receive loop
            // fail, one disconnect is reported, and failures of replaced clients report nothing.
            if (Interlocked.CompareExchange(ref _client, null, client) != client)
                return;
            _connected = false;
            client.Close();
            Interlocked.Exchange(ref _disconnectResult, result);
        }

        private bool Drop()
        {
            var client = Interlocked.Exchange(ref _client, null);
            // The Exchange above ensures only one caller closes a given client; returning
            // wasConnected keeps a cancelled pending connect from being reported as a disconnect.
            var wasConnected = _connected;
            _connected = false;
            if (client == null)
                return false;
            client.Close();
            return wasConnected;
        }

        private static int ErrorCode(Exception e)
        {
            // Looks one level into InnerException for the case where NetworkStream wraps a
            // SocketException in an IOException; anything else maps to the generic
            // SocketError.SocketError.
            var socketException = (e as SocketException) ?? (e.InnerException as SocketException);
            return socketException != null ? (int)socketException.SocketErrorCode : (int)SocketError.SocketError;
        }
    }
}
