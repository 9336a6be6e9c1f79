namespace Assets.Scripts.Network.Tcp.Socket
{
    /// <summary>
    /// Persistent keeps the connector's object across scene loads; DependentGameObject lives and
    /// dies with the object it is added to.
    /// </summary>
    public enum SocketLifeCycle
    {
        Persistent,
        DependentGameObject,
    }
}
