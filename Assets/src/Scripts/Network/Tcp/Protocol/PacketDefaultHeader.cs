using System;
using System.Buffers.Binary;

namespace Assets.Scripts.Network.Tcp.Protocol
{
    /// <summary>
    /// The 24-byte header in front of every packet, both ways, little-endian: bytes 0-3 the
    /// command (protocol id), bytes 4-7 the length of the body that follows (after the send
    /// pipeline), bytes 8-23 reserved and zero.
    /// </summary>
    public struct PacketDefaultHeader
    {
        public const int Size = 24;

        public int Command;
        public int BodyLength;

        public PacketDefaultHeader(int command, int bodyLength)
        {
            Command = command;
            BodyLength = bodyLength;
        }

        public byte[] ToBytes()
        {
            var bytes = new byte[Size];
            BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(0), Command);
            BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(4), BodyLength);
            return bytes;
        }

        public static PacketDefaultHeader Read(byte[] buffer, int offset)
        {
            return new PacketDefaultHeader(BinaryPrimitives.ReadInt32LittleEndian(buffer.AsSpan(offset)),
                BinaryPrimitives.ReadInt32LittleEndian(buffer.AsSpan(offset + 4)));
        }
    }
}
