using Assets.Scripts.Network.Tcp.Serialize;

namespace Assets.Scripts.Network.Tcp.Socket
{
    /// <summary>
    /// The handler bound to one protocol id: turns the received payload into its message type and
    /// calls back.
    /// </summary>
    public interface ISocketCallbackBinder
    {
        void Dispatch(ref ISerializer serializer, byte[] payload);
    }
}
