/*
 * Holds one top bar notification: its message, its icon or avatar source, and an optional tap
 * callback.
 */
namespace Assets.Scripts.UI
{
    public class NotificationData
    {
        public NotificationTopBar.OnTapCallBack OnClick { get; set; }

        public string Message { get; set; }

        public NotificationIconType IconType { get; set; }
        public string IconName { get; set; }
        public int AvatarId { get; set; }
    }
}
