namespace Assets.Scripts.UI
{
    /// <summary>
    /// Icon of a top-bar notification: an icon sprite by name or a player's avatar.
    /// </summary>
    public enum NotificationIconType
    {
        Icon,
        Avatar,
    }
}
