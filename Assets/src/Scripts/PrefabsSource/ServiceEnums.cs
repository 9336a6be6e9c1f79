namespace Assets.Scripts.PrefabsSource
{
    /// <summary>
    /// The market a build is published for; the hc brand is Korea, every other brand Global.
    /// </summary>
    public enum PublishTarget
    {
        Korea,
        Global,
    }

    /// <summary>
    /// How the user signed in.
    /// </summary>
    public enum LoginPlatform
    {
        None,
        Normal,
        Facebook,
        WeChat,
    }

    /// <summary>
    /// Log levels, lowest first; named as LogThresholdType, from which the threshold is parsed.
    /// </summary>
    public enum LogInfo
    {
        Info,
        Exception,
        Error,
    }

    /// <summary>
    /// The threshold below which the client's logs (Util.Debug, GameLog) are dropped.
    /// </summary>
    public static class Logger
    {
        public static LogInfo Threshold = LogInfo.Info;

        public static bool IsLogged(LogInfo level)
        {
            return level >= Threshold;
        }
    }
}
