namespace Weltador.Common.Attributes
{
    /// <summary>
    /// Only one branch is defined, so every value of this type is Qualatix.
    /// </summary>
    public enum ExposeBranchType
    {
        Qualatix
    }

    public enum ExposeToClientType
    {
        /// <summary>
        /// Plain numbered targets, not bit flags, so only one target is held at a time.
        /// </summary>
        None = 0,
        Session = 1,
        Table = 2,
        PrivateLobby = 3
    }
}
