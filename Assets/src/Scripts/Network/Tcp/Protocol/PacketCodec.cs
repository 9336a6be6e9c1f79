using Assets.Scripts.Network.Tcp.PipesAndFilter;
using Assets.Scripts.Network.Tcp.Serialize;
using Assets.Scripts.Network.Tcp.Utils;

namespace Assets.Scripts.Network.Tcp.Protocol
{
    /// <summary>
    /// The wire format in one place, so that the client socket and a server speaking to it use the
    /// same code: body = protobuf, then gzip, then AES; packet = PacketDefaultHeader + body. The
    /// receiving side runs the sending steps in reverse.
    /// </summary>
    public static class PacketCodec
    {
        public static ISerializer Serializer = new ProtobufSerializer();

        private static readonly Pipeline<byte[]> SendPipeline = new Pipeline<byte[]>()
            .Register(new ZipCompressFilter())
            .Register(new AesEncryptFilter());

        private static readonly Pipeline<byte[]> ReceivePipeline = new Pipeline<byte[]>()
            .Register(new AesDecryptFilter())
            .Register(new ZipExtractFilter());

        /// <summary>
        /// Header and body of one packet, ready to write to the stream.
        /// </summary>
        public static byte[] Encode(int command, object message)
        {
            var body = SendPipeline.Execute(Serializer.Serialize(message));
            return ByteHelper.MergeBytes(new PacketDefaultHeader(command, body.Length).ToBytes(), body);
        }

        /// <summary>
        /// The serialized message inside a received body (the bytes after the header).
        /// </summary>
        public static byte[] Decode(byte[] body)
        {
            return ReceivePipeline.Execute(body);
        }
    }
}
