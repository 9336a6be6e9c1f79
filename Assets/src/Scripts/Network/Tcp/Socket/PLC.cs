using Weltador.Client.Protocol.Enum;

namespace Assets.Scripts.Network.Tcp.Socket
{
    /// <summary>
    /// Protocol ids the login bind uses.
    /// </summary>
    public enum PLC
    {
        LOGIN = (int)WeltadorClientSessionEnum.Login,
    }
}
