/*
 * Converts a message to bytes and back; Deserialize is given the target type.
 */
using System;

namespace Assets.Scripts.Network.Tcp.Serialize
{
    public interface ISerializer
    {
        byte[] Serialize(object message);

        object Deserialize(byte[] payload, Type type);
    }
}
