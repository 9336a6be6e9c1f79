namespace Assets.Scripts.Services.HealthCheck
{
    /// <summary>
    /// How the last ping round trip rates (PingCheckManager), best first; NetworkReachablilityChanged
    /// when the network changed under it.
    /// </summary>
    public enum PingStatus
    {
        VeryGood,
        Good,
        Normal,
        Bad,
        VeryBad,
        Warning,
        Error,
        NetworkReachablilityChanged,
    }
}
