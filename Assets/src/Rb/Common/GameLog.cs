namespace Rb.Common
{
    /// <summary>
    /// The health-check log (PingCheckManager and StatusCheckTimer alias it as Debug); it writes
    /// through the client's log.
    /// </summary>
    public static class GameLog
    {
        public static void Log(object message)
        {
            Assets.Scripts.Util.Debug.Log(message);
        }
    }
}
