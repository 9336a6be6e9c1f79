namespace Assets.Scripts.Util
{
    /// <summary>
    /// Errors the client finds itself; each name is its string table key (FromStringTableKey).
    /// </summary>
    public enum UnityClientError
    {
        ErrorNotEnoughBalance,
        ErrorAlreadyHaveEnoughChips,
        ErrorInviteeDeclined,
        ErrorLeaveTableBanPrivateTable,
        ErrorPrivateLimitExceeded,
    }
}
