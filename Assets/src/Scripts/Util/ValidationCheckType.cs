namespace Assets.Scripts.Util
{
    /// <summary>
    /// Result of a ValidationChecker check.
    /// </summary>
    public enum ValidationCheckType
    {
        Success,
        IsNullOrEmpty,
        LengthNotSatisfiable,
        PatternNotSatisfiable,
        Unknown,
    }
}
