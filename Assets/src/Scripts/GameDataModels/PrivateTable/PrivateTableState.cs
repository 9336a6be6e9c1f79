namespace Assets.Scripts.GameDataModels.PrivateTable
{
    /// <summary>
    /// The hero's relation to a private table, as the lists show it. MyRoom is the host's own
    /// table; Ban is a table the hero was banned from.
    /// </summary>
    public enum PrivateTableState
    {
        None,
        Default,
        Registered,
        Invited,
        Joined,
        MyRoom,
        Ban,
    }
}
