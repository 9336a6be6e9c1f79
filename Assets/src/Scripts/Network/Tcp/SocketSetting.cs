namespace Assets.Scripts.Network.Tcp
{
    /// <summary>
    /// Values are const, so they are copied into calling code at compile time; changing one
    /// requires rebuilding every assembly that reads it. Allowed protocol ids run from 1 to 11000.
    /// </summary>
    public class SocketSetting
    {
        /// <summary>
        /// 1024 * 1024 bytes. Each 8 MB limit here is 8388608 bytes, which is 1024 blocks of
        /// SaeaBlockSize 8192.
        /// </summary>
        private const int MegaBytes = 1048576;

        /// <summary>
        /// Block Size.
        /// </summary>
        public const int SaeaBlockSize = 8192;

        /// <summary>
        /// Maximum allowed connections for this server.
        /// </summary>
        public const int MaxConnectionAllow = 3072;

        /// <summary>
        /// Each connection may use at maximum the size of this setting.Socket's connection will break once violate this rule.
        /// </summary>
        public const int MaxAllowBlockSize = MegaBytes * 8;

        /// <summary>
        /// Minimum protocol id number.
        /// </summary>
        public const int MinAllowProtocolId = 1;

        /// <summary>
        /// Maximum protocol id number.
        /// </summary>
        public const int MaxAllowProtocolId = 11000;

        /// <summary>
        /// MaximumNumberRequestsFlagOn Do log for each CommandId.
        /// </summary>
        public const bool LogDispatcher = true;

        /// <summary>
        /// MaximumNumberRequestsFlagOn We collect all requests from any IP and do disconnect if they grow above MaximumRequestsAllowedPerSecond.
        /// </summary>
        public const bool DisconnectTooFrequency = true;

        /// <summary>
        /// Count time for per seconds.This also known as Rate-Counter-precision in MaximumNumberRequestsFlagOn.
        /// </summary>
        public const int CountSecond = 5;

        /// <summary>
        /// Threshold will cause Socket's connection break.
        /// </summary>
        public const int RequestThreshold = 100;

        /// <summary>
        /// This is the default value for developer purpose.
        /// </summary>
        public const int DefaultRecvBuffSize = MegaBytes * 8;

        /// <summary>
        /// This is the default value for developer purpose.
        /// </summary>
        public const int DefaultSendBuffSize = MegaBytes * 8;
    }
}
